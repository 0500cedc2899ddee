/*
 * Pans and zooms the XY view by turning pixel input (a drag offset, a zoom rectangle or a
 * right-to-left gesture) into new axis ranges. Panning writes candidate ranges into each axis's
 * nvkrt and nvkru; rectangle and revert zooming write them into nvkrr and nvkrs, and
 * ApplyZoomRange later passes those to SetRange. FireBeforePanning reports the pan candidates, so
 * it must run after PanInternal has filled them, while FirePanned reports the ranges currently in
 * force. Several entry points raise m_theBase.m_iDisableRenderingSafeness under m_criticalSection
 * on entry and lower it on exit, and these calls must stay paired.
 */
namespace ElvaRo.WinForms.Charting.Views.ViewXY {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.Maps;
    using System.Windows.Input;
    using System.Linq;

    public partial class ViewXY : View2D {

        /// <summary>
        /// Turns pixel offsets into candidate ranges for each pan-enabled axis in the given lists
        /// and stores them in nvkrt and nvkru instead of m_dMinimum and m_dMaximum. Numeric axes
        /// are shifted by PanCalc or rovox and keep their span. Logarithmic axes are mapped through
        /// pixel coordinates and held at m_dZeroLogClamp. It then calls urszq once and refreshes
        /// the moving data labels.
        /// </summary>
        [Description("Pan the view.")]
        internal void PanInternal(
            int iViewPanX,
            int iViewPanY,
            IList<AxisX> lisAxesX,
            IList<AxisY> lisAxesY,
            bool bPanFixedPixels = false)
        {
            // Returns before the safeness counter is raised, so there is nothing to lower again.
            if (m_theBase == null)
                return;

            // The counter is raised here and lowered at the end of the method. Any early return
            // added between the two must lower it as well, or it stays raised.
            lock (m_theBase.m_criticalSection) {
                m_theBase.m_iDisableRenderingSafeness++;
            }

            bool panX, panY;

            // The configured pan direction decides which axis lists are processed. For example,
            // Horizontal gives panX true and panY false, so the Y offset is ignored.
            panX = m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
            panY = m_zoomPanOptions.m_panDirection == PanDirection.Both ||
                m_zoomPanOptions.m_panDirection == PanDirection.Vertical;


            // Runs only when horizontal panning is allowed and the offset is non-zero. With a zero
            // offset the else branch below resets the candidates. When horizontal panning is not
            // allowed and the offset is non-zero, neither branch runs and nvkrt and nvkru keep
            // whatever they held before.
            if (panX && iViewPanX != 0)
            {
                // Check conditions
                foreach (AxisX axis in lisAxesX)
                {
                    // Axes with panning disabled are skipped entirely, so their candidate fields
                    // are left as they were.
                    if (axis.m_bPanningEnabled)
                    {
                        // Cleared on each pass. Only the logarithmic branch sets it again, when
                        // the minimum is clamped and the axis already sits at or below
                        // m_dZeroLogClamp.
                        axis.nvkry = false;
                        double currMin = axis.m_dMinimum;
                        double currMax = axis.m_dMaximum;
                        // The span is taken before PanCalc may move currMin and currMax. A range
                        // of 10 to 30 passes a width of 20, so PanCalc can keep that width while
                        // it shifts the range.
                        double dSpanWidth = currMax - currMin;

                        if (axis.m_scaleType == AxisScaleType.Numeric)
                        {
                            // In fixed-pixel mode the left margin comes from
                            // m_panStartXAxis_MarginLeft on the base. PanCalc may change it
                            // through ref, and the new value is written back so the next call
                            // continues from it.
                            if (bPanFixedPixels)
                            {
                                int iMarginTmp = (int)m_theBase.m_panStartXAxis_MarginLeft;
                                axis.PanCalc(
                                    this, iViewPanX,
                                    ref iMarginTmp,
                                    (int)m_theBase.m_panStartXAxis_MarginRight,
                                    (int)m_theBase.m_panStartXAxis_MarginRight,
                                    ref currMin, ref currMax, dSpanWidth);
                                m_theBase.m_panStartXAxis_MarginLeft = iMarginTmp;
                            }
                            else
                            {
                                // Otherwise the start margins come from the stored pan-start
                                // values: the X of m_panStartXAxis_AxisMargin is the left margin,
                                // and the X and Y of m_panStartXAxis_segment are passed as the
                                // right and top arguments.
                                Double2 panStartXAxis_AxisMargin = m_theBase.m_panStartXAxis_AxisMargin;
                                int iStartAxisMarginLeft = (int)panStartXAxis_AxisMargin.X;
                                Double2 panStartXAxis_segment = m_theBase.m_panStartXAxis_segment;
                                int iStartAxisMarginRight = (int)panStartXAxis_segment.X;
                                int iStartAxisMarginTop = (int)panStartXAxis_segment.Y;
                                axis.PanCalc(
                                    this, iViewPanX,
                                    ref iStartAxisMarginLeft,
                                    iStartAxisMarginRight,
                                    iStartAxisMarginTop,
                                    ref currMin, ref currMax, dSpanWidth);
                                // Only the X component, which PanCalc may have updated, is
                                // replaced; the stored Y component is kept.
                                m_theBase.m_panStartXAxis_AxisMargin = new Double2(iStartAxisMarginLeft, panStartXAxis_AxisMargin.Y);
                            }
                        }
                        else {
                            // Logarithmic...
                            float startMinView = axis.ValueToCoord(axis.nvkuw, true);
                            // The current nvkuw and nvkux are mapped to pixels, shifted by the pan
                            // offset and mapped back to values. If nvkuw sits at pixel 100 and
                            // iViewPanX is 20, currMin becomes the value at pixel 120. The float
                            // pixel is truncated to int before the offset is added.
                            float startMaxView = axis.ValueToCoord(axis.nvkux, true);
                            currMin = 0; currMax = 0;
                            axis.CoordToValue((int)startMinView + iViewPanX, out currMin, false, true);
                            axis.CoordToValue((int)startMaxView + iViewPanX,	out currMax, false, true);

                            // When either end converts to infinity, the conversion is retried with
                            // nvkvb, the last offset that worked. If that also gives infinity, the
                            // previous candidate range is kept, so the axis does not move on this
                            // call.
                            if (double.IsInfinity(currMax) || double.IsInfinity(currMin)) {
                                // Fallback - try previous panning increments. Any starting point is "infinitely far" from
                                // log scale starting point, thus restrict panning from left edge (use same offset).
                                axis.CoordToValue((int)startMinView + axis.nvkvb, out currMin, false, true);
                                axis.CoordToValue((int)startMaxView + axis.nvkvb, out currMax, false, true);
                                if (double.IsInfinity(currMin) || double.IsInfinity(currMax)) {
                                    currMin = axis.nvkrt;
                                    currMax = axis.nvkru;
                                }
                            }
                            else {
                                // Last panning result is usable.
                                axis.nvkvb = iViewPanX;
                            }

                            // A minimum below the log clamp is raised to the clamp, and the
                            // maximum becomes the value one graph-segment width to the right of
                            // the clamp's pixel. For example, with m_iMaxWidth 800, a left margin
                            // of 50 and a right margin of 30, the segment is 720 pixels wide.
                            if(currMin < axis.m_dZeroLogClamp) {
                                currMin = axis.m_dZeroLogClamp;
                                float currMinView = axis.ValueToCoord(currMin, true);
                                int segmentWidth = m_theBase.m_iMaxWidth - m_iMarginRight-m_iMarginLeft;

                                axis.CoordToValue((int)(currMinView + segmentWidth), out currMax, false, true);
                                // Sets nvkry only when the axis's current minimum is already at or
                                // below the clamp, that is, when a pan tries to go further past
                                // the clamp.
                                if (axis.m_dMinimum <= axis.m_dZeroLogClamp) {
                                    axis.nvkry = true;
                                }
                            }
                        }

                        // X axes always store the computed range, even when nvkry was just set;
                        // the Y branch skips the store in that case.
                        axis.nvkrt = currMin;
                        axis.nvkru = currMax;
                    }
                }
            }
            else if (iViewPanX == 0) {
                // A zero offset resets the candidates to the current range, so FireBeforePanning
                // then reports the new range as equal to the old one for these axes.
                foreach (AxisX axis2 in lisAxesX) {
                    axis2.nvkrt = axis2.m_dMinimum;
                    axis2.nvkru = axis2.m_dMaximum;
                }
            }

            if (panY && iViewPanY != 0)
            {
                // Check conditions
                foreach (AxisY axis in lisAxesY)
                {
                    if (axis.m_bPanningEnabled)
                    {
                        // Both nvkrq and nvkry are reset for each pan-enabled Y axis before the
                        // new range is computed.
                        axis.nvkrq = 0;
                        axis.nvkry = false;
                        if (axis.m_scaleType == AxisScaleType.Numeric)
                        {
                            // rovox turns the pixel offset into a value offset, and the span comes
                            // from the current range. For example, with nvkuw 0, an offset of 5
                            // and a span of 100, the candidate becomes 5 to 105. The start value
                            // is nvkuw, not m_dMinimum.
                            double dPanOffset = rovox(axis, 0, iViewPanY, -1, -1);
                            double currMin = axis.nvkuw;
                            double dSpanHeight = axis.m_dMaximum-axis.m_dMinimum;
                            axis.nvkrt = currMin + dPanOffset;
                            axis.nvkru = currMin + dPanOffset + dSpanHeight;
                        }
                        else {
                            // Logarithmic...
                            float graphSegTop, graphSegHeight;
                            // The logarithmic Y conversions umqea and umqeg work relative to the
                            // graph segment's top and height, so both are read once and passed to
                            // every conversion.
                            axis.GetGraphSegmentTopAndHeight(out graphSegTop, out graphSegHeight);

                            
                            float startMinView = axis.umqea(axis.nvkuw, graphSegTop, graphSegHeight);
                            float startMaxView = axis.umqea(axis.nvkux, graphSegTop, graphSegHeight);

                            // Here the offset is subtracted from the pixel positions, whereas the
                            // X branch adds it.
                            double currMin = axis.umqeg(startMinView - iViewPanY, graphSegTop, graphSegHeight);
                            double currMax = axis.umqeg(startMaxView - iViewPanY, graphSegTop, graphSegHeight);

                            if (double.IsInfinity(currMax) || double.IsInfinity(currMin)) {
                                // Fallback - try previous panning increments. Any starting point is "infinitely far" from
                                // log scale starting point, thus restrict panning from left edge (use same offset).
                                currMin = axis.umqeg((float)(int)startMinView - (float)axis.nvkvb, graphSegTop, graphSegHeight);
                                currMax = axis.umqeg((float)(int)startMaxView - (float)axis.nvkvb, graphSegTop, graphSegHeight);
                            }
                            else {
                                // Last panning result is usable.
                                axis.nvkvb = iViewPanY;

                            }

                            // Clamps the minimum as in the X branch, but measures one segment
                            // height from the clamp's pixel. The maximum is taken from the pixel
                            // above the clamp on a normal axis and from the pixel below it on a
                            // reversed one.
                            if(currMin < axis.m_dZeroLogClamp) {
                                currMin = axis.m_dZeroLogClamp;
                                float currMinView = axis.umqef(currMin);
                                int segmentHeight = m_theBase.m_iMaxHeight -
                                                    m_iMarginBottom - m_iMarginTop;
                                if (axis.m_bReversed)
                                    currMax = axis.umqeg(currMinView + segmentHeight, graphSegTop, graphSegHeight);
                                else
                                    currMax = axis.umqeg(
                                        currMinView - segmentHeight,
                                        graphSegTop, graphSegHeight);
                                if (axis.m_dMinimum <= axis.m_dZeroLogClamp) {
                                    axis.nvkry = true;
                                }
                            }
                            // When nvkry is set, the candidates are not updated and keep their
                            // earlier values, so the axis stops at the clamp instead of moving on.
                            if (!axis.nvkry) {
                                axis.nvkrt = currMin;
                                axis.nvkru = currMax;
                            }
                        }   // logarithmic axis
                    }   // Panning enabled
                } // foreach axis
            }
            else if (iViewPanY == 0) {
                // Same reset as for the X axes when there is no vertical offset.
                foreach (var axis in lisAxesY) {
                    axis.nvkrt = axis.m_dMinimum;
                    axis.nvkru = axis.m_dMaximum;
                }
            }

            // Called once, after the candidate ranges for both directions have been computed.
            urszq(false);

            if (m_autoLabelLocator != null)
                {   // Update moving data labels
                    // m_bUseSeriesTitleLocationsFromForm is switched off only for the duration of
                    // ontfy and then restored, so the caller's setting is unchanged afterwards.
                    bool bEnabled = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
                    m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
                    m_autoLabelLocator.ontfy();
                    m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = bEnabled;
                }

            lock (m_theBase.m_criticalSection) {
                // Lowers the counter raised at the start of the method.
                m_theBase.m_iDisableRenderingSafeness--;
            }

        }   // PanInternal()


        /// <summary>
        /// Builds one old-to-new entry for each pan-enabled axis, with the old range from
        /// m_dMinimum and m_dMaximum and the new range from nvkrt and nvkru. It raises nvjmm with
        /// these lists and keeps the handler's Cancel in nvjlu. If no handler is attached, nvjlu
        /// stays false. Null axis lists count as zero axes.
        /// </summary>
        private void FireBeforePanning() {
            int xAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            // The capacity is the full axis count, but only pan-enabled axes are added, so a list
            // can hold fewer entries or none.
            var rangesX = new List<RangeChangeInfo>(xAxisCount);
            for (int i = 0; i < xAxisCount; i++) {
                var axis = m_listXAxes[i];
                if (axis.m_bPanningEnabled) {
                    rangesX.Add(new RangeChangeInfo() {
                        Axis = axis,
                        OldMin = axis.m_dMinimum,
                        OldMax = axis.m_dMaximum,
                        NewMin = axis.nvkrt,
                        NewMax = axis.nvkru
                    });
                }
            }
            var rangesY = new List<RangeChangeInfo>(yAxisCount);
            for (int i = 0; i < yAxisCount; i++) {
                var axis = m_listYAxes[i];
                if (axis.m_bPanningEnabled) {
                    rangesY.Add(new RangeChangeInfo() {
                        Axis = axis,
                        OldMin = axis.m_dMinimum,
                        OldMax = axis.m_dMaximum,
                        NewMin = axis.nvkrt,
                        NewMax = axis.nvkru,
                    });
                }
            }
            // Reset before the event so that an earlier cancellation does not carry over. The
            // handler's answer replaces it below.
            nvjlu = false;
            if (nvjmm != null) {
                BeforePanningXYEventArgs beforePanningEventArgs = new BeforePanningXYEventArgs();
                beforePanningEventArgs.Cancel = nvjlu;
                beforePanningEventArgs.XRanges = rangesX;
                beforePanningEventArgs.YRanges = rangesY;
                nvjmm(this, beforePanningEventArgs);
                nvjlu = beforePanningEventArgs.Cancel;
            }
        }

        /// <summary>
        /// Reports the ranges now in force, taken from m_dMinimum and m_dMaximum, for pan-enabled
        /// axes only. The lists are built only when a handler is attached to nvjmo.
        /// </summary>
        private void FirePanned() {
            if (nvjmo != null) {
                int xAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
                int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
                var rangesX = new List<RangeInfo>(xAxisCount);
                // Fill
                for (int i = 0; i < xAxisCount; i++) {
                    var axis = m_listXAxes[i];
                    if (axis.m_bPanningEnabled) {
                        rangesX.Add(new RangeInfo() { Axis = axis, CurrentMin = axis.m_dMinimum, CurrentMax = axis.m_dMaximum });
                    }
                }
                var rangesY = new List<RangeInfo>(yAxisCount);
                for (int i = 0; i < yAxisCount; i++) {
                    var axis = m_listYAxes[i];
                    if (axis.m_bPanningEnabled) {
                        rangesY.Add(new RangeInfo() { Axis = axis, CurrentMin = axis.m_dMinimum, CurrentMax = axis.m_dMaximum });
                    }
                }
                nvjmo(this, new PannedXYEventArgs() { XRanges = rangesX, YRanges = rangesY });
            }
        }

        /// <summary>
        /// Raises the rendering-safeness counter around a single ZoomInternal call and lowers it
        /// afterwards. While Escape is held down (checked through System.Windows.Input.Keyboard),
        /// the zoom step is skipped and only the counter is raised and lowered.
        /// </summary>
        internal void PanningMouseMoveInternal(int iEndX, int iEndY, int startX, int startY,
            bool panningView, bool panningYView, bool m_bPanningX2, bool m_bPanningY2) {

            var src = m_theBase.m_criticalSection;
            lock (src) {
                m_theBase.m_iDisableRenderingSafeness++;
            }
            if (!Keyboard.IsKeyDown(Key.Escape))
                ZoomInternal(iEndX, iEndY, startX, startY, panningView, panningYView, m_bPanningX2, m_bPanningY2);

            src = m_theBase.m_criticalSection;
            lock (src) {
                m_theBase.m_iDisableRenderingSafeness--;
            }
        }

        /// <summary>
        /// Zooms the chart in or out. The input parameters in screen coordinates (pixels).
        /// </summary>
        /// <param name="startX">Screen X coordinate 1 (pixels).</param>
        /// <param name="startY">Screen Y coordinate 1 (pixels).</param>
        /// <param name="stopX">Screen X coordinate 2 (pixels).</param>
        /// <param name="stopY">Screen Y coordinate 2 (pixels).</param>
        [Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
        public void Zoom(int startX, int startY, int stopX, int stopY) {
            // All four negate flags are false, so both edges of the rectangle are mapped for every
            // zoomed axis.
            ZoomInternal(startX, startY, stopX, stopY,false, false, false, false);
        }

        /// <summary>
        /// Clear zoom stack.
        /// </summary>
        [Description("Clear zoom stack.")]
        public void ClearZoomStack() {
            // Does nothing when the stack has not been created.
            if (nvjlw != null) {
                nvjlw.Clear();
            }
        }

        /// <summary>
        /// Handles the end of a zoom gesture. rovna stores the rectangle and the gesture kind in
        /// nvjln. If that kind is whnom.koxex, the configured right-to-left action runs. If it is
        /// whnom.koxew, the rectangle is mapped to axis values, either freely or through the
        /// aspect-ratio reference axes. The candidates are applied only when nvjls is false after
        /// rovon returns.
        /// </summary>
        internal void ZoomInternal(
            int startX, int   startY, int endX, int endY,
            bool bXAxisNegate, bool bXAxisNegate2,
            bool bYAxisNegate, bool bYAxisNegate2) {
            // Remove zoom rectangle    
            FreeZoomDrawData();

            // These checks run after FreeZoomDrawData, so the zoom rectangle is released even when
            // no zoom happens.
            if (m_theBase == null || m_zoomPanOptions == null || m_zoomPanOptions.m_rectangleZoomingThreshold == null)
                return;

            bool bEndRightSideOfGraphSegment = endX == m_iMarginLeft + 1 || endX == m_theBase.m_iMaxWidth - m_iMarginRight - 1;
            // Must run first: the rest of the method reads the rectangle from nvjln (cglkq, cglkr,
            // cglks, cglkt) and the gesture kind from cglky, not from the parameters.
            rovna(startX, startY, endX, endY);

            // Applies only when the gesture kind is koxex and an action other than None is
            // configured.
            if(nvjln.cglky == whnom.koxex  && this.m_zoomPanOptions.m_rightToLeftZoomAction != RightToLeftZoomActionXY.None)
            {
                if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack)
                {
                    this.ZoomOutPopFromStack();
                    return;
                }
                else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit)
                {
                    this.ZoomToFit();
                    return;
                }
                else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn)
                {
                    // Changes the gesture kind to koxew so that the check below does not return
                    // and the rectangle zoom that follows runs.
                    this.nvjln.cglky = whnom.koxew;
                }
                else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut)
                {
                    bool zoomOutX = false, zoomOutY = false;

                    // A modifier bit counts only when its option is enabled. With neither or both
                    // counting, both directions zoom out. Shift alone zooms X only; Ctrl alone
                    // zooms Y only.
                    bool shiftDependencyEnabled = m_zoomPanOptions.m_bShiftEnabled && (m_theBase.qbtxg() & tcwxw.rbjmq) != 0;
                    
                    bool ctrlDependencyEnabled = m_zoomPanOptions.m_bCtrlEnabled && (m_theBase.qbtxg() & tcwxw.rbjmp) != 0;

                    if( ( !shiftDependencyEnabled && !ctrlDependencyEnabled) ||
                        ( shiftDependencyEnabled && ctrlDependencyEnabled) 
                    ) {
                        zoomOutX = true; zoomOutY = true;
                    }
                    else if (shiftDependencyEnabled)
                        zoomOutX = true;
                    else if (ctrlDependencyEnabled)
                        zoomOutY = true;

                    m_theBase.qbtro();

                    // Zooms about the stored mouse-down point by the inverse of the zoom factor. A
                    // factor of 2 passes 0.5.
                    this.rovoq(this.m_pnMouseDownCoord, 1.0 / m_zoomPanOptions.m_dZoomFactor, zoomOutX, zoomOutY, false, false);
                    this.ujtvj = RenderStates.Default;
                    this.rovog();
                    return;
                }
                else if (this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges)
                {
                    // Collects the axes that have both zooming and revert enabled, and gives them
                    // their revert range in ascending order. When the revert minimum equals the
                    // maximum, neither branch runs and the axis keeps its earlier nvkrr and nvkrs.
                    List<AxisX> lisXAxes = new List<AxisX>();
                    List<AxisY> lisYAxes = new List<AxisY>();
                    // Store current range info...

                    var xAxes = m_listXAxes;
                    foreach (AxisX axis in xAxes)
                    {
                        if (axis.m_bZoomingEnabled )
                        {
                            if (axis.m_bRevertEnabled) {
                                lisXAxes.Add(axis);
                                if (axis.m_dRangeRevertMinimum > axis.m_dRangeRevertMaximum) {
                                    axis.nvkrr = axis.m_dRangeRevertMaximum;
                                    axis.nvkrs = axis.m_dRangeRevertMinimum;
                                }
                                else if (axis.m_dRangeRevertMaximum > axis.m_dRangeRevertMinimum) {
                                    axis.nvkrr = axis.m_dRangeRevertMinimum;
                                    axis.nvkrs = axis.m_dRangeRevertMaximum;
                                }
                            }
                        }
                    }
                    var yAxes = m_listYAxes;
                    foreach (AxisY axis in yAxes)
                    {
                        if (axis.m_bZoomingEnabled)
                        {
                            if (axis.m_bRevertEnabled) {
                                lisYAxes.Add(axis);
                                if (axis.m_dRangeRevertMinimum > axis.m_dRangeRevertMaximum) {
                                    axis.nvkrr = axis.m_dRangeRevertMaximum;
                                    axis.nvkrs = axis.m_dRangeRevertMinimum;
                                }
                                else if (axis.m_dRangeRevertMaximum > axis.m_dRangeRevertMinimum) {
                                    axis.nvkrr = axis.m_dRangeRevertMinimum;
                                    axis.nvkrs = axis.m_dRangeRevertMaximum;
                                }
                            }

                        }
                    }

                    m_theBase.qbtro();

                    
                    // Only the collected axes are passed on. ApplyZoomRanges runs only when nvjls
                    // is false after rovon returns.
                    this.rovon(lisXAxes, lisYAxes, true, false);

                    if (!nvjls) {
                        // Inform about the zoom.
                        this.ApplyZoomRanges(lisXAxes, lisYAxes);
                        this.rovoo();
                    }

                    // Runs whether or not the ranges were applied.
                    this.rovog();

                }

                // Every right-to-left action except RectangleZoomIn ends here. RevertAxisRanges
                // reaches this point and returns as well.
                if(this.nvjln.cglky != whnom.koxew)
                    return;
            }

            if (this.nvjln.cglky == whnom.koxew) {

                RectangleZoomMode rectangleZoomMode = m_zoomPanOptions.m_rectangleZoomMode;

                int startXx = this.nvjln.cglkq;
                int startYy = this.nvjln.cglkr;
                int endXx = this.nvjln.cglks;
                int endYy = this.nvjln.cglkt;
                // Both sides of the rectangle must reach their thresholds. For example, with an X
                // threshold of 5, a drag 3 pixels wide returns without zooming, however tall it
                // is.
                if ( Math.Abs(startXx - endXx) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX ||
                    Math.Abs(startYy - endYy) < m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)  {
                    return;
                }

                // The Y axes layout decides below whether each Y axis maps the rectangle itself or
                // follows the rightmost axis.
                YAxesLayout yAxesLayout = m_axisLayout.m_YAxesLayout;
                    
                //Do rectangle zoom with combinations (without data point condition).
                if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == LockAspectRatio.None)
                {
                    // These record whether any axis got a rectangle range. If both stay false,
                    // nothing is applied and qbtrp is not called.
                    bool modXAxis = false;
                    bool modYAxis = false;
                    // X axes take part in these five modes only. In any other mode, for example
                    // Vertical, their candidates are left untouched and modXAxis stays false.
                    switch (rectangleZoomMode)  {
                        case RectangleZoomMode.Horizontal:  
                        case RectangleZoomMode.HorizontalAndVertical:
                        case RectangleZoomMode.AboutXYZoomOrigin:
                        case RectangleZoomMode.AboutXAxisZoomOrigin:
                        case RectangleZoomMode.AboutYAxisZoomOrigin:
                        {
                            foreach (AxisX axis in m_listXAxes) {

                                // Axes with zooming disabled pass their own current range to
                                // cyjex, so their candidates match what they show now.
                                double tempMin = axis.m_dMinimum;
                                double tempMax = axis.m_dMaximum;
                                
                                if (axis.m_bZoomingEnabled) {

                                    // A negate flag frees one edge so that it keeps its current
                                    // value. On a normal axis bXAxisNegate frees the minimum and
                                    // bXAxisNegate2 the maximum; on a reversed axis the roles
                                    // swap.
                                    bool liberateMin = (bXAxisNegate && !axis.m_bReversed) || (bXAxisNegate2 && axis.m_bReversed);
                                    bool liberateMax = (bXAxisNegate2 && !axis.m_bReversed) || (bXAxisNegate && axis.m_bReversed);

                                    modXAxis = true;

                                    // On a reversed axis the larger pixel maps to the minimum. For
                                    // a rectangle from x 100 to 300, a normal axis takes its
                                    // minimum from 100 and its maximum from 300, while a reversed
                                    // axis takes its minimum from 300.
                                    if (axis.m_bReversed) {
                                        if (!liberateMin)
                                            axis.ctlmm(Math.Max(startXx, endXx), out tempMin, false);
                                        if (!liberateMax)
                                            axis.ctlmm(Math.Min(startXx, endXx), out tempMax, false);

                                    } else {
                                        if (!liberateMin)
                                            axis.ctlmm(Math.Min(startXx, endXx), out tempMin, false);
                                        if (!liberateMax)
                                            axis.ctlmm(Math.Max(startXx, endXx), out tempMax, false);
                                    }
                                    // A NaN skips cyjex, so this axis keeps its previous
                                    // candidates, although modXAxis is already true.
                                    if (double.IsNaN(tempMin) || double.IsNaN(tempMax))
                                        continue;
                                }

                                ChartTools.cyjex(tempMin, tempMax, out axis.nvkrr, out axis.nvkrs);
                            }
                        }
                        break;
                    }

                    // In the Layered layout every zoom-enabled Y axis maps the rectangle through
                    // its own umqdy. Screen Y grows downward, so a normal axis takes its minimum
                    // from the larger pixel.
                    if (yAxesLayout == YAxesLayout.Layered) {
                        if (rectangleZoomMode == RectangleZoomMode.Vertical || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical || rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin) {
                            // And then, y-axes, if they share coordinate area.
                            foreach (AxisY axis in m_listYAxes) {
                                double tempMin = axis.m_dMinimum;
                                double tempMax = axis.m_dMaximum;
                                if (axis.m_bZoomingEnabled) {
                                    modYAxis = true;

                                    bool liberateMin = (bYAxisNegate2 && !axis.m_bReversed) || (bYAxisNegate && axis.m_bReversed);
                                    bool liberateMax = (bYAxisNegate && !axis.m_bReversed) || (bYAxisNegate2 && axis.m_bReversed);

                                    if (axis.m_bReversed) {
                                        if (!liberateMin)
                                            axis.umqdy(Math.Min(startYy, endYy), out tempMin);
                                        if (!liberateMax)
                                            axis.umqdy(Math.Max(startYy, endYy), out tempMax);
                                    }
                                    else {
                                        if (!liberateMin)
                                            axis.umqdy(Math.Max(startYy, endYy), out tempMin);
                                        if (!liberateMax)
                                            axis.umqdy(Math.Min(startYy, endYy), out tempMax);
                                    }
                                }
                                ChartTools.cyjex(tempMin, tempMax, out axis.nvkrr, out axis.nvkrs);
                            }
                        }
                    }
                    else {

                        // In the other layouts the rightmost axis stored in nvjln.cglkw is mapped
                        // first, and the other Y axes follow it through title linking or
                        // SetYAxisZoomRange. If cglkw is null, tempMin and tempMax stay NaN and
                        // the segment index stays 0.
                        if (rectangleZoomMode == RectangleZoomMode.Vertical || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical || rectangleZoomMode == RectangleZoomMode.AboutXYZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutXAxisZoomOrigin || rectangleZoomMode == RectangleZoomMode.AboutYAxisZoomOrigin) {
            
                            double tempMin = double.NaN;
                            double tempMax = double.NaN;
                            string sTitle = null;
                            int iSegmentIndexRight = 0;
                            // Find y-axis that is to updated first.
                            AxisY rightmostAxis = this.nvjln.cglkw;
                            if (rightmostAxis != null) {

                                iSegmentIndexRight = rightmostAxis.m_iSegmentIndex;
                                
                                tempMin = rightmostAxis.m_dMinimum;
                                tempMax = rightmostAxis.m_dMaximum;

                                bool liberateMin = (bYAxisNegate2 && !rightmostAxis.m_bReversed) || (bYAxisNegate && rightmostAxis.m_bReversed);
                                bool liberateMax = (bYAxisNegate && !rightmostAxis.m_bReversed) || (bYAxisNegate2 && rightmostAxis.m_bReversed);

                                if (rightmostAxis.m_bReversed) {
                                    if (!liberateMin)
                                        rightmostAxis.CoordToValue(Math.Min(startYy, endYy), out tempMin, false);
                                    if (!liberateMax)
                                        rightmostAxis.CoordToValue(Math.Max(startYy, endYy), out tempMax, false);
                                }
                                else {
                                    if (!liberateMin)
                                        rightmostAxis.CoordToValue(Math.Max(startYy, endYy), out tempMin, false);
                                    if (!liberateMax)
                                        rightmostAxis.CoordToValue(Math.Min(startYy, endYy), out tempMax, false);
                                }


                                // The two ends are swapped if needed so that nvkrr is never above
                                // nvkrs for this axis.
                                if (tempMax < tempMin) {
                                    double t = tempMax; tempMax = tempMin; tempMin = t;
                                }
                                // With unit linking, the rightmost axis's units title becomes the
                                // key; other axes with the same title get exactly the same range.
                                if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes) {
                                    sTitle = rightmostAxis.m_units.m_strTitleText;
                                }
                                rightmostAxis.nvkrr = tempMin;
                                rightmostAxis.nvkrs = tempMax;

                                modYAxis = true;
                            }
                            // When linking or HorizontalAndVertical is set, only the other
                            // zoom-enabled axes are visited. The else branch below visits every
                            // other axis, whether zooming is enabled or not.
                            if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes || rectangleZoomMode == RectangleZoomMode.HorizontalAndVertical) {
                                foreach (AxisY axis in m_listYAxes) {
                                    if ((object) rightmostAxis != (object)axis && axis.m_bZoomingEnabled) {
                                        if (m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes && axis.m_units.m_strTitleText == sTitle) {
                                            modYAxis = true;
                                            axis.nvkrr = tempMin;
                                            axis.nvkrs = tempMax;
                                        }
                                        else {
                                            // This is necessary to avoid unwanted zoom (if rectangle zoom mode is one that zooms y-axes as well)
                                            SetYAxisZoomRange(yAxesLayout, bYAxisNegate2, bYAxisNegate, startYy, endYy, iSegmentIndexRight, axis);
                                        }
                                    }
                                }
                            }
                            else {

                                foreach (AxisY axis in m_listYAxes) {
                                    if ((object) axis != (object)rightmostAxis) {
                                        // This is necessary to avoid unwanted zoom (if rectangle zoom mode is one that zooms y-axes as well)
                                        SetYAxisZoomRange(yAxesLayout, bYAxisNegate2, bYAxisNegate, startYy, endYy, iSegmentIndexRight, axis);
                                    }
                                }
                            }
                        }
                    }

                    // Applies the ranges only if at least one axis was mapped. The qbtro call here
                    // is matched by qbtrp(true) before the return.
                    if (modXAxis || modYAxis)  {
                        m_theBase.qbtro();
                            
                        this.rovon(this.m_listXAxes, this.m_listYAxes, true, false);

                        if (!nvjls){
                            if (modXAxis && modYAxis)
                                this.ApplyZoomRanges(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);
                            else if (modXAxis && !modYAxis)
                                this.ApplyZoomRanges(m_listXAxes != null ? new List<AxisX>(m_listXAxes) : null, null);
                            else if (!modXAxis && modYAxis)
                                this.ApplyZoomRanges(null, m_listYAxes != null ? new List<AxisY>(m_listYAxes) : null);

                            // These refresh steps run only when the ranges were applied;
                            // qbtrp(true) below runs in either case.
                            urszq(false);
                            yipqa();

                            // Update moving data labels
                            if (m_autoLabelLocator != null)	{
                                m_autoLabelLocator.ontfy();
                            }

                            this.rovoo();
                        }

                        m_theBase.qbtrp(true);

                        return;
                    }

                }
                else {

                    // Do fixed aspect ratio zoom (values forced from another axis).
                    AxisX refAxisX = m_listXAxes[m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
                    // The reference axes are chosen by index from the aspect-ratio settings. An
                    // index outside the list makes the List indexer throw
                    // ArgumentOutOfRangeException.
                    AxisY refAxisY = m_listYAxes[m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];

                    // The start and end pixels are mapped to values and stored in ascending order.
                    // For example, 8 and 2 become 2 to 8. This order is then kept or replaced as
                    // described below.
                    if (refAxisX.m_bZoomingEnabled) {
                        double tempMin, tempMax;
                        refAxisX.ctlmm(startXx, out tempMax, false);
                        refAxisX.ctlmm(endXx, out tempMin, false);
                        if (tempMax < tempMin)  {
                            refAxisX.nvkrr = tempMax;
                            refAxisX.nvkrs = tempMin;
                        }
                        else {
                            refAxisX.nvkrr = tempMin;
                            refAxisX.nvkrs = tempMax;
                        }
                        // With zoom about origin, the range mirrors one edge across the zoom
                        // origin: for origin 0 and an edge at 4, the range is 4 to -4, and the
                        // minimum may end up larger than the maximum. Otherwise the ordered
                        // values are kept.
                        if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin) {
                           refAxisX.nvkrr = tempMax;
                            refAxisX.nvkrs = refAxisX.m_dZoomOrigin + (refAxisX.m_dZoomOrigin - tempMax);
                        }
                        else {
                            refAxisX.nvkrr = Math.Min(tempMax, tempMin);
                            refAxisX.nvkrs = Math.Max(tempMax, tempMin);
                        }
                    }
                    else {
                        // A reference axis with zooming disabled keeps its current range as its
                        // candidates.
                        refAxisX.nvkrr = refAxisX.m_dMinimum;
                        refAxisX.nvkrs = refAxisX.m_dMaximum;
                    }
                    // Same steps for the Y reference axis, using umqdy.
                    if (refAxisY.m_bZoomingEnabled) {
                        double tempMin, tempMax;
                        refAxisY.umqdy(startYy, out tempMax);
                        refAxisY.umqdy(endYy, out tempMin);
                        if (tempMax < tempMin)  {
                            refAxisY.nvkrr = tempMax;
                            refAxisY.nvkrs = tempMin;
                        }
                        else {
                            refAxisY.nvkrr = tempMin;
                            refAxisY.nvkrs = tempMax;
                        }
                        if (m_zoomPanOptions.m_bRectangleZoomAboutOrigin) {
                            refAxisY.nvkrr = tempMax;
                            refAxisY.nvkrs = refAxisY.m_dZoomOrigin+(refAxisY.m_dZoomOrigin-tempMax);
                        }
                        else {
                            refAxisY.nvkrr = Math.Min(tempMax, tempMin);
                            refAxisY.nvkrs = Math.Max(tempMax, tempMin);
                        }
                    }
                    else {
                        refAxisY.nvkrr = refAxisY.m_dMinimum;
                        refAxisY.nvkrs = refAxisY.m_dMaximum;
                    }

                    // Set other axes.
                    foreach (AxisX axis in m_listXAxes) {
                        // Other zoom-enabled axes get their current range, so ApplyZoomRange finds
                        // no change and leaves them alone. Only the reference axes move. Disabled
                        // axes are skipped here and are never applied anyway.
                        if (axis != refAxisX && axis.m_bZoomingEnabled) {
                            axis.nvkrr = axis.m_dMinimum;
                            axis.nvkrs = axis.m_dMaximum;
                        }
                    }
                    foreach (AxisY axis in m_listYAxes) {
                        if (axis != refAxisY && axis.m_bZoomingEnabled) {
                            axis.nvkrr = axis.m_dMinimum;
                            axis.nvkrs = axis.m_dMaximum;
                        }
                    }

                    m_theBase.qbtro();

                    
                    this.rovon(this.m_listXAxes, this.m_listYAxes, true, false);

                    if (!nvjls) {
                        // Unlike the free zoom path, the live lists are passed directly, not
                        // copies.
                        this.ApplyZoomRanges(m_listXAxes, m_listYAxes);

                        urszq(false);
                        yipqa();

                        if (m_autoLabelLocator != null)	{
                            m_autoLabelLocator.ontfy();
                        }

                        this.rovoo();
                    }
                    
                    // Called whether or not nvjls stopped the zoom, which matches the qbtro call
                    // above.
                    m_theBase.qbtrp(true);
                }
            }
        }

        /// <summary>
        /// Sets the candidate range of one non-rightmost Y axis. In the Stacked layout, or when the
        /// axis is in a different segment from the rightmost axis, it keeps its current range.
        /// Otherwise it maps the rectangle the same way as the rightmost axis. For example, with
        /// the rightmost axis in segment 1, an axis in segment 0 is not zoomed.
        /// </summary>
        private static void SetYAxisZoomRange(
            YAxesLayout yAxesLayout, 
            bool bYAxisNegate2, bool bYAxisNegate, 
            int startYy, int endYy,
            int iSegmentIndexRightMost, 
            AxisY axis)   {
            if (yAxesLayout == YAxesLayout.Stacked) {
                axis.nvkrr = axis.m_dMinimum;
                axis.nvkrs = axis.m_dMaximum;
                return;
            }

            if (axis.m_iSegmentIndex != iSegmentIndexRightMost)  {
                axis.nvkrr = axis.m_dMinimum;
                axis.nvkrs = axis.m_dMaximum;
                return;
            }

            double tempMin = axis.m_dMinimum;
            double tempMax = axis.m_dMaximum;
            bool liberateMin = (bYAxisNegate2 && !axis.m_bReversed) || (bYAxisNegate && axis.m_bReversed);
            bool liberateMax = (bYAxisNegate && !axis.m_bReversed) || (bYAxisNegate2 && axis.m_bReversed);

            // Reversed axes take their minimum from the smaller pixel; normal axes take it from
            // the larger pixel, because screen Y grows downward.
            if (axis.m_bReversed) {
                if (!liberateMin)
                    axis.CoordToValue(Math.Min(startYy, endYy), out tempMin, false);
                if (!liberateMax)
                    axis.CoordToValue(Math.Max(startYy, endYy), out tempMax, false);
            }
            else {
                if (!liberateMin)
                    axis.CoordToValue(Math.Max(startYy, endYy), out tempMin, false);
                if (!liberateMax)
                    axis.CoordToValue(Math.Min(startYy, endYy), out tempMax, false);
            }
            // The ends are swapped so that the stored minimum is not above the maximum.
            if (tempMax < tempMin) {
                double t = tempMax; tempMax = tempMin; tempMin = t;
            }

            axis.nvkrr = tempMin;
            axis.nvkrs = tempMax;
        }

        /// <summary>
        /// Applies the stored candidates to each listed axis, X axes first and then Y axes. A null
        /// list is skipped, which lets callers zoom one direction only.
        /// </summary>
        private void ApplyZoomRanges(IList<AxisX> xAxesToZoom, IList<AxisY> yAxesToZoom) {
            // Check each axis, if it's required to zoom / include in zoom.
            if (xAxesToZoom != null) {
                foreach (var axis in xAxesToZoom) {
                    ApplyZoomRange(axis);
                }
            }
            if (yAxesToZoom != null) {
                foreach (var axis in yAxesToZoom) {
                    ApplyZoomRange(axis);
                }
            }
        }

        /// <summary>
        /// Skips axes with zooming disabled, and axes whose candidates exactly equal the current
        /// range. Otherwise it frees the axis draw data and calls rovpd or rovpe by axis type while
        /// m_dMinimum and m_dMaximum still hold the old range. It marks the map through nvkjg when
        /// the map refers to this axis, and finally calls SetRange with nvkrr and nvkrs.
        /// </summary>
        private void ApplyZoomRange(AxisXYBase axis) {
            if (axis.m_bZoomingEnabled) {
                // Check that range is changed..
                if (axis.m_dMinimum == axis.nvkrr && axis.m_dMaximum == axis.nvkrs)
                    return;

                axis.FreeDrawData();
                if (axis is AxisY) {
                    rovpd(axis as AxisY);
                }
                else if (axis is AxisX) {
                    rovpe(axis as AxisX, false);
                }
                if (m_map != null) {
                    // Reference comparison: the map is marked only when nvjql or nvjqm is this
                    // very axis object.
                    if ((object)m_map.nvjql == (object)axis || (object)m_map.nvjqm == (object)axis)
                        m_map.nvkjg = true;
                }
                axis.SetRange(axis.nvkrr, axis.nvkrs);
            }
        }

        /// <summary>
        /// Calls rovof on every X axis and then every Y axis. Both lists must be non-null, because
        /// foreach over a null list throws NullReferenceException.
        /// </summary>
        private void ResetZoomRanges() {
            // Reset ranges.
            foreach (var x in m_listXAxes) {
                rovof(x);
            }
            foreach (var y in m_listYAxes) {
                rovof(y);
            }
        }

    }
}

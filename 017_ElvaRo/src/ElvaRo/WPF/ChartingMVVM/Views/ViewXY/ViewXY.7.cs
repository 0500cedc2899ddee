/*
 * Handles ViewXY's panning and rectangle zooming in two phases. The first phase works out new axis
 * ranges and writes them into pending fields on each axis: mucsj/mucsk for panning and mucsh/mucsi
 * for zooming. The second phase commits them through SetRange, with mtyaj for panning and mtyah
 * for zooming. mtyab and mtyac raise the before-panning and panned events. mtyab builds old/new
 * range lists from the pending pan values and copies a subscriber's Cancel into mtxxj. mtyaa and
 * mtyad raise the counter mtqcj.mtuvg under the lock object mtqcj.mtutv on entry and lower it on
 * exit, so the counter is above zero while they run. Zoom, ClearZoomStack and mtyae are the zoom
 * entry points; after a zoom, mtyae refreshes labels through mtveg, mtvef and the auto label
 * locator.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        /// <summary>
        /// Turns a pixel pan offset into pending ranges (mucsj/mucsk) on the given axes without
        /// calling SetRange; the ranges are committed later by mtyai/mtyaj. Linear X axes delegate
        /// to muele, linear Y axes to mtybb, and logarithmic axes map values to pixels, shift them
        /// and map back, with a fallback and a zero-log clamp. A zero offset on an axis list resets
        /// its pending values to the current range.
        /// </summary>
        [global::System.ComponentModel.Description("Pan the view.")]
        internal void mtyaa(int panX, int panY, global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX> xAxes, global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY> yAxes, bool alternateOrigin = false)
        {
            // The early return happens before mtuvg is incremented, so the counter stays balanced
            // when there is no mtqcj.
            if ((this.mtqcj == null))
            {
                return;
            }

            bool panVertical;
            // mtuvg is only changed while holding mtutv; the matching decrement at the end of the
            // method uses the same lock.
            object syncRoot = this.mtqcj.mtutv;
            bool lockTaken = false;
            try
            {
                global::System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                this.mtqcj.mtuvg = (this.mtqcj.mtuvg + 1);
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(syncRoot);
                }
            }

            // The pan direction option gates each dimension separately. With
            // PanDirection.Horizontal, a nonzero panY falls through both vertical branches, so the
            // Y axes' pending values are left as they were.
            bool panHorizontal = ((this.m_zoomPanOptions.m_panDirection == PanDirection.Both) || (this.m_zoomPanOptions.m_panDirection == PanDirection.Horizontal));
            panVertical = ((this.m_zoomPanOptions.m_panDirection == PanDirection.Both) || (this.m_zoomPanOptions.m_panDirection == PanDirection.Vertical));
            if ((panHorizontal && (panX != 0)))
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in xAxes)
                {
                    // Axes with panning disabled are skipped, so their mucsj/mucsk keep whatever
                    // they held before this call.
                    if ((axisX.m_bPanningEnabled == true))
                    {
                        // mucsq is cleared on every pan step and only set again below when the
                        // zero-log clamp is hit while the current minimum already lies at or below
                        // the clamp.
                        axisX.mucsq = false;
                        double newMin = axisX.m_dMinimum;
                        double newMax = axisX.m_dMaximum;
                        double range = (newMax - newMin);
                        if ((axisX.m_scaleType == AxisScaleType.Linear))
                        {
                            // In both linear variants muele receives the current min/max and the
                            // range by ref/value and writes the shifted min/max back. It also
                            // updates the pixel position passed by ref, which is then stored back
                            // into mtqcj.
                            if (alternateOrigin)
                            {
                                // The alternate origin uses mtuvr as the reference position and
                                // passes mtuvt for both remaining coordinate arguments; the
                                // updated position is written back into mtuvr.
                                int position = (int)this.mtqcj.mtuvr;
                                axisX.muele(this, panX, ref position, (int)this.mtqcj.mtuvt, (int)this.mtqcj.mtuvt, ref newMin, ref newMax, range);
                                this.mtqcj.mtuvr = position;
                            }
                            else
                            {
                                // The default origin reads the start point mtutm and current point
                                // mtutn. Only the start X can be changed by muele; the start Y is
                                // kept when mtutm is rebuilt.
                                RenderingDefinitions.Double2 startCoord = this.mtqcj.mtutm;
                                int startX = (int)startCoord.X;
                                RenderingDefinitions.Double2 currentCoord = this.mtqcj.mtutn;
                                int currentX = (int)currentCoord.X;
                                int currentY = (int)currentCoord.Y;
                                axisX.muele(this, panX, ref startX, currentX, currentY, ref newMin, ref newMax, range);
                                this.mtqcj.mtutm = new RenderingDefinitions.Double2(startX, startCoord.Y);
                            }
                        }
                        else
                        {
                            // Non-linear (logarithmic) path: the pending values mudgc/mudgd are
                            // converted to pixels, moved by panX and converted back. Pixel space
                            // is even on a log axis, so the pan shifts by the same screen distance
                            // everywhere.
                            float minCoord = axisX.ValueToCoord(axisX.mudgc, true);
                            float maxCoord = axisX.ValueToCoord(axisX.mudgd, true);
                            newMin = 0;
                            newMax = 0;
                            axisX.CoordToValue((int)minCoord + panX, out newMin, false, true);
                            axisX.CoordToValue((int)maxCoord + panX, out newMax, false, true);
                            // If either converted end becomes infinite, the pan is retried with
                            // the last offset that worked, which is stored in mudgj. For example,
                            // if panX = 40 overflows but the previous step used 25, the axis is
                            // shifted by 25 instead.
                            if ((double.IsInfinity(newMax) || double.IsInfinity(newMin)))
                            {
                                axisX.CoordToValue((int)minCoord + axisX.mudgj, out newMin, false, true);
                                axisX.CoordToValue((int)maxCoord + axisX.mudgj, out newMax, false, true);
                                // If the remembered offset also overflows, the previous pending
                                // range mucsj/mucsk is kept, so the axis does not move in this
                                // step.
                                if ((double.IsInfinity(newMin) || double.IsInfinity(newMax)))
                                {
                                    newMin = axisX.mucsj;
                                    newMax = axisX.mucsk;
                                }
                            }
                            else
                            {
                                // Only a successful conversion updates mudgj, so mudgj always
                                // holds the last offset that produced finite values.
                                axisX.mudgj = panX;
                            }

                            // The minimum may not drop below m_dZeroLogClamp. When it would, the
                            // range is anchored at the clamp, and the maximum is taken one graph
                            // width to the right of the clamp's pixel so the visible span stays
                            // the same width on screen.
                            if ((newMin < axisX.m_dZeroLogClamp))
                            {
                                newMin = axisX.m_dZeroLogClamp;
                                float clampCoord = axisX.ValueToCoord(newMin, true);
                                // The graph width is mturc minus both horizontal margins; for
                                // example 800 - 20 - 60 = 720 pixels.
                                int graphWidth = ((this.mtqcj.mturc - this.m_iMarginRight) - this.m_iMarginLeft);
                                axisX.CoordToValue((int)(clampCoord + graphWidth), out newMax, false, true);
                                // mucsq marks that the axis was already at or below the clamp
                                // before this step. On X axes the clamped range is still stored
                                // below; only the Y path checks mucsq before storing.
                                if ((axisX.m_dMinimum <= axisX.m_dZeroLogClamp))
                                {
                                    axisX.mucsq = true;
                                }
                            }
                        }

                        // The linear, fallback and clamped cases all end here with the pending pan
                        // range for this axis.
                        axisX.mucsj = newMin;
                        axisX.mucsk = newMax;
                    }
                }
            }
            else if ((panX == 0))
            {
                // With no horizontal movement, every X axis in the list gets its current range as
                // its pending range, whether or not panning is enabled, so a later commit by mtyaj
                // leaves it unchanged.
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axis in xAxes)
                {
                    axis.mucsj = axis.m_dMinimum;
                    axis.mucsk = axis.m_dMaximum;
                }
            }

            if ((panVertical && (panY != 0)))
            {
                // yAxes may be null, unlike xAxes, which is enumerated without a check.
                if ((yAxes != null))
                {
                    foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in yAxes)
                    {
                        if ((axisY.m_bPanningEnabled == true))
                        {
                            axisY.mucsq = false;
                            if ((axisY.m_scaleType == AxisScaleType.Linear))
                            {
                                // For linear Y axes mtybb turns the pixel offset panY into a value
                                // offset. The new range starts at mudgc plus that offset and keeps
                                // the current width: mudgc 10, offset 2.5 and range 20 give 12.5
                                // to 32.5.
                                double offset = this.mtybb(axisY, 0, panY, -1, -1);
                                double startValue = axisY.mudgc;
                                double rangeY = (axisY.m_dMaximum - axisY.m_dMinimum);
                                axisY.mucsj = (startValue + offset);
                                axisY.mucsk = ((startValue + offset) + rangeY);
                            }
                            else
                            {
                                float segmentTop;
                                float segmentHeight;
                                // Logarithmic Y axes convert within their own graph segment, so
                                // the segment's top and height are passed to mucxg (value to
                                // pixel) and mucxh (pixel to value).
                                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                                float minCoordY = axisY.mucxg(axisY.mudgc, segmentTop, segmentHeight);
                                float maxCoordY = axisY.mucxg(axisY.mudgd, segmentTop, segmentHeight);
                                // The Y pixel positions are shifted by -panY, whereas the X path
                                // adds panX.
                                double newMinY = axisY.mucxh((minCoordY - panY), segmentTop, segmentHeight);
                                double newMaxY = axisY.mucxh((maxCoordY - panY), segmentTop, segmentHeight);
                                // On overflow the retry uses the last good offset mudgj. Unlike
                                // the X path, there is no further fallback to the previous pending
                                // range if that also overflows.
                                if ((double.IsInfinity(newMaxY) || double.IsInfinity(newMinY)))
                                {
                                    newMinY = axisY.mucxh(((int)minCoordY - axisY.mudgj), segmentTop, segmentHeight);
                                    newMaxY = axisY.mucxh(((int)maxCoordY - axisY.mudgj), segmentTop, segmentHeight);
                                }
                                else
                                {
                                    axisY.mudgj = panY;
                                }

                                // The zero-log clamp works as for X, but the maximum is one graph
                                // height away from the clamp's pixel. It is added for a reversed
                                // axis and subtracted otherwise, because the value grows in
                                // opposite screen directions in the two cases.
                                if ((newMinY < axisY.m_dZeroLogClamp))
                                {
                                    newMinY = axisY.m_dZeroLogClamp;
                                    float clampCoordY = axisY.mtyav(newMinY);
                                    // The graph height is mturb minus the top and bottom margins.
                                    int graphHeight = ((this.mtqcj.mturb - this.m_iMarginBottom) - this.m_iMarginTop);
                                    if (axisY.m_bReversed)
                                    {
                                        newMaxY = axisY.mucxh((clampCoordY + graphHeight), segmentTop, segmentHeight);
                                    }
                                    else
                                    {
                                        newMaxY = axisY.mucxh((clampCoordY - graphHeight), segmentTop, segmentHeight);
                                    }

                                    if ((axisY.m_dMinimum <= axisY.m_dZeroLogClamp))
                                    {
                                        axisY.mucsq = true;
                                    }
                                }

                                // A Y axis whose mucsq is set keeps its previous pending range, so
                                // a pan that runs into the clamp from an axis already at the clamp
                                // does not move it.
                                if ((axisY.mucsq == false))
                                {
                                    axisY.mucsj = newMinY;
                                    axisY.mucsk = newMaxY;
                                }
                            }
                        }
                    }
                }
            }
            else if (((panY == 0) && (yAxes != null)))
            {
                // Same reset as for X: a zero vertical offset copies every Y axis's current range
                // into its pending range.
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis in yAxes)
                {
                    axis.mucsj = axis.m_dMinimum;
                    axis.mucsk = axis.m_dMaximum;
                }
            }

            // The view refresh through mtveg and the label relocation run after all pending values
            // are written, whether or not anything changed.
            this.mtveg(false);
            if ((this.m_autoLabelLocator != null))
            {
                // m_bUseSeriesTitleLocationsFromForm is switched off only for the duration of
                // mtxps and then restored, so the caller's setting survives the pan.
                bool useFormLocations = this.m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
                this.m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
                this.m_autoLabelLocator.mtxps();
                this.m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = useFormLocations;
            }

            // Balances the increment made at the start of the method.
            syncRoot = this.mtqcj.mtutv;
            lockTaken = false;
            try
            {
                global::System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                this.mtqcj.mtuvg = (this.mtqcj.mtuvg - 1);
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Collects one RangeChangeInfo per panning-enabled axis, pairing the current range (Old)
        /// with the pending pan range mucsj/mucsk (New). It then raises mtxyb and stores the
        /// handler's Cancel in mtxxj. It must run after the pending values are computed, or the New
        /// values would be stale.
        /// </summary>
        private void mtyab()
        {
            int xCount = ((this.m_listXAxes != null) ? this.m_listXAxes.Count : 0);
            int yCount = ((this.m_listYAxes != null) ? this.m_listYAxes.Count : 0);
            // The lists are presized to the axis counts, though only panning-enabled axes are
            // added, so they may hold fewer entries.
            global::System.Collections.Generic.List<RangeChangeInfo> xRanges = new global::System.Collections.Generic.List<RangeChangeInfo>(xCount);
            global::System.Collections.Generic.List<RangeChangeInfo> yRanges = new global::System.Collections.Generic.List<RangeChangeInfo>(yCount);
            for (int xIndex = 0; (xIndex < xCount); xIndex++)
            {
                ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = this.m_listXAxes[xIndex];
                if ((axisX.m_bPanningEnabled == true))
                {
                    RangeChangeInfo xInfo;
                    xInfo = default(RangeChangeInfo);
                    xInfo.Axis = axisX;
                    xInfo.OldMin = axisX.m_dMinimum;
                    xInfo.OldMax = axisX.m_dMaximum;
                    xInfo.NewMin = axisX.mucsj;
                    xInfo.NewMax = axisX.mucsk;
                    xRanges.Add(xInfo);
                }
            }

            for (int yIndex = 0; (yIndex < yCount); yIndex++)
            {
                ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = this.m_listYAxes[yIndex];
                if ((axisY.m_bPanningEnabled == true))
                {
                    RangeChangeInfo yInfo;
                    yInfo = default(RangeChangeInfo);
                    yInfo.Axis = axisY;
                    yInfo.OldMin = axisY.m_dMinimum;
                    yInfo.OldMax = axisY.m_dMaximum;
                    yInfo.NewMin = axisY.mucsj;
                    yInfo.NewMax = axisY.mucsk;
                    yRanges.Add(yInfo);
                }
            }

            // mtxxj is reset first, so with no subscriber the pan counts as not cancelled. A
            // handler can set Cancel, and the value is read back after the call.
            this.mtxxj = false;
            if ((this.mtxyb != null))
            {
                BeforePanningXYEventArgs args = new BeforePanningXYEventArgs();
                args.Cancel = this.mtxxj;
                args.XRanges = xRanges;
                args.YRanges = yRanges;
                this.mtxyb(this, args);
                this.mtxxj = args.Cancel;
            }
        }

        /// <summary>
        /// Raises mtxmy after panning, reporting the current (committed) range of each
        /// panning-enabled axis. No lists are built when there is no subscriber.
        /// </summary>
        private void mtyac()
        {
            if ((this.mtxmy != null))
            {
                int xCount = ((this.m_listXAxes != null) ? this.m_listXAxes.Count : 0);
                int yCount = ((this.m_listYAxes != null) ? this.m_listYAxes.Count : 0);
                global::System.Collections.Generic.List<RangeInfo> xRanges = new global::System.Collections.Generic.List<RangeInfo>(xCount);
                global::System.Collections.Generic.List<RangeInfo> yRanges = new global::System.Collections.Generic.List<RangeInfo>(yCount);
                for (int xIndex = 0; (xIndex < xCount); xIndex++)
                {
                    ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX = this.m_listXAxes[xIndex];
                    if ((axisX.m_bPanningEnabled == true))
                    {
                        RangeInfo xInfo;
                        xInfo = default(RangeInfo);
                        xInfo.Axis = axisX;
                        xInfo.CurrentMin = axisX.m_dMinimum;
                        xInfo.CurrentMax = axisX.m_dMaximum;
                        xRanges.Add(xInfo);
                    }
                }

                for (int yIndex = 0; (yIndex < yCount); yIndex++)
                {
                    ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY = this.m_listYAxes[yIndex];
                    if ((axisY.m_bPanningEnabled == true))
                    {
                        RangeInfo yInfo;
                        yInfo = default(RangeInfo);
                        yInfo.Axis = axisY;
                        yInfo.CurrentMin = axisY.m_dMinimum;
                        yInfo.CurrentMax = axisY.m_dMaximum;
                        yRanges.Add(yInfo);
                    }
                }

                // The event reports m_dMinimum/m_dMaximum, so this is meaningful only after the
                // pending values have been applied with SetRange.
                this.mtxmy(this, new PannedXYEventArgs
                {
                    XRanges = xRanges,
                    YRanges = yRanges
                });
            }
        }

        /// <summary>
        /// Wraps mtyae with the same mtuvg increment/decrement under mtutv that mtyaa uses, and
        /// drops the zoom entirely if Escape is held when it runs. The four lock flags are passed
        /// through unchanged.
        /// </summary>
        internal void mtyad(int startX, int startY, int stopX, int stopY, bool lockLeft, bool lockRight, bool lockTop, bool lockBottom)
        {
            object syncRoot = this.mtqcj.mtutv;
            bool lockTaken = false;
            try
            {
                global::System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                this.mtqcj.mtuvg = (this.mtqcj.mtuvg + 1);
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(syncRoot);
                }
            }

            // Keyboard.IsKeyDown reads the live key state, so the check reflects the moment of the
            // call, not the moment the drag started.
            if ((global::System.Windows.Input.Keyboard.IsKeyDown(global::System.Windows.Input.Key.Escape) == false))
            {
                this.mtyae(startX, startY, stopX, stopY, lockLeft, lockRight, lockTop, lockBottom);
            }

            // Balances the increment at the start; it runs whether or not the zoom was skipped.
            syncRoot = this.mtqcj.mtutv;
            lockTaken = false;
            try
            {
                global::System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                this.mtqcj.mtuvg = (this.mtqcj.mtuvg - 1);
            }
            finally
            {
                if (lockTaken)
                {
                    global::System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }

        /// <summary>
        /// Public entry point for a rectangle zoom in pixel coordinates, with all edge locks off
        /// and without the Escape check or the mtuvg counting that mtyad adds.
        /// </summary>
        [global::System.ComponentModel.Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
        public void Zoom(int startX, int startY, int stopX, int stopY)
        {
            this.mtyae(startX, startY, stopX, stopY, false, false, false, false);
        }

        /// <summary>
        /// Does nothing when there is no zoom stack; otherwise all stored entries are removed.
        /// </summary>
        [global::System.ComponentModel.Description("Clear zoom stack.")]
        public void ClearZoomStack()
        {
            if ((this.mtxxl != null))
            {
                this.mtxxl.Clear();
            }
        }

        /// <summary>
        /// Performs a rectangle zoom from two pixel corners. First a right-to-left action may be
        /// run instead, or turned into a normal zoom in. Then the drag is rejected below the
        /// threshold, and new ranges are computed into mucsh/mucsi per axis, either freely or for
        /// one fixed aspect-ratio axis pair. Finally they are committed through mtyag unless mtxxh
        /// is set.
        /// </summary>
        internal void mtyae(int startX, int startY, int stopX, int stopY, bool lockLeft, bool lockRight, bool lockTop, bool lockBottom)
        {
            // The zoom rectangle's draw data is freed before the checks, so it is released even
            // when the method returns early.
            this.FreeZoomDrawData();
            if (((this.mtqcj == null) || ((this.m_zoomPanOptions == null) || (this.m_zoomPanOptions.m_rectangleZoomingThreshold == null))))
            {
                return;
            }

            // mtxzf runs with the raw coordinates before any of mtxxc's fields (mtydt, mtwtx,
            // mtydo, mtwty, mtydp, mtyds) are read below.
            this.mtxzf(startX, startY, stopX, stopY);
            // When mtxxc.mtydt is mtydn and a non-default RightToLeftZoomActionXY is set, the
            // configured action runs. PopFromZoomStack and ZoomToFit return at once,
            // RectangleZoomIn switches the state to mtydm and continues, and the others run and
            // then return at the check further down.
            if (((this.mtxxc.mtydt == ViewXY.yctdm.mtydn) && (this.m_zoomPanOptions.m_rightToLeftZoomAction != default(RightToLeftZoomActionXY))))
            {
                if ((this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.PopFromZoomStack))
                {
                    this.ZoomOutPopFromStack();
                    return;
                }
                else if ((this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomToFit))
                {
                    this.ZoomToFit();
                    return;
                }
                else if ((this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RectangleZoomIn))
                {
                    // Changing the state to mtydm is what lets the drag fall through to the normal
                    // rectangle zoom below.
                    this.mtxxc.mtydt = ViewXY.yctdm.mtydm;
                }
                else
                {
                    if ((this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.ZoomOut))
                    {
                        bool zoomX = false;
                        bool zoomY = false;
                        // mtvhu is tested against two jjkrp flags, each honoured only when its
                        // option is enabled. Shift alone zooms X only, Ctrl alone zooms Y only,
                        // and both or neither zoom both axes.
                        bool shiftDown = (this.m_zoomPanOptions.m_bShiftEnabled && ((this.mtqcj.mtvhu() & global::jjkrp.mttmz) != 0));
                        bool ctrlDown = (this.m_zoomPanOptions.m_bCtrlEnabled && ((this.mtqcj.mtvhu() & global::jjkrp.mttmy) != 0));
                        if (((shiftDown == false) && (ctrlDown == false)))
                        {
                            zoomX = true;
                            zoomY = true;
                        }

                        if (shiftDown)
                        {
                            zoomX = true;
                        }

                        if (ctrlDown)
                        {
                            zoomY = true;
                        }

                        // The zoom out uses the reciprocal of m_dZoomFactor about the mouse-down
                        // point: a factor of 2 gives a scale of 0.5.
                        this.mtqcj.mttkl();
                        this.mtyau(m_pnMouseDownCoord, (1 / this.m_zoomPanOptions.m_dZoomFactor), zoomX, zoomY, false, false);
                        this.mtxmr = View2D.ngahh.mtxmv;
                        this.mtyak();
                    }
                    else if ((this.m_zoomPanOptions.m_rightToLeftZoomAction == RightToLeftZoomActionXY.RevertAxisRanges))
                    {
                        // Only axes with both zooming and reverting enabled are collected and get
                        // their revert range as the pending zoom range. The other axes are passed
                        // to neither mtyar nor mtyag.
                        global::System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.Axes.AxisX> revertXAxes = new global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX>();
                        global::System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.Axes.AxisY> revertYAxes = new global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY>();
                        if ((this.m_listXAxes != null))
                        {
                            foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in this.m_listXAxes)
                            {
                                if ((axisX.m_bZoomingEnabled && axisX.m_bRevertEnabled))
                                {
                                    revertXAxes.Add(axisX);
                                    // The revert limits are ordered before use, so the pending
                                    // range always has its minimum first. If the two revert values
                                    // are equal, neither branch runs and mucsh/mucsi keep what
                                    // they held.
                                    if ((axisX.m_dRangeRevertMinimum > axisX.m_dRangeRevertMaximum))
                                    {
                                        axisX.mucsh = axisX.m_dRangeRevertMaximum;
                                        axisX.mucsi = axisX.m_dRangeRevertMinimum;
                                    }
                                    else if ((axisX.m_dRangeRevertMaximum > axisX.m_dRangeRevertMinimum))
                                    {
                                        axisX.mucsh = axisX.m_dRangeRevertMinimum;
                                        axisX.mucsi = axisX.m_dRangeRevertMaximum;
                                    }
                                }
                            }
                        }

                        if ((this.m_listYAxes != null))
                        {
                            foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in this.m_listYAxes)
                            {
                                if ((axisY.m_bZoomingEnabled && axisY.m_bRevertEnabled))
                                {
                                    revertYAxes.Add(axisY);
                                    if ((axisY.m_dRangeRevertMinimum > axisY.m_dRangeRevertMaximum))
                                    {
                                        axisY.mucsh = axisY.m_dRangeRevertMaximum;
                                        axisY.mucsi = axisY.m_dRangeRevertMinimum;
                                    }
                                    else if ((axisY.m_dRangeRevertMaximum > axisY.m_dRangeRevertMinimum))
                                    {
                                        axisY.mucsh = axisY.m_dRangeRevertMinimum;
                                        axisY.mucsi = axisY.m_dRangeRevertMaximum;
                                    }
                                }
                            }
                        }

                        // As in the rectangle path below, mttkl is called before the ranges change
                        // and mttkm is not called in this branch; mtyar is called and mtxxh is
                        // then read to decide whether to apply.
                        this.mtqcj.mttkl();
                        this.mtyar(revertXAxes, revertYAxes, true, false);
                        // When mtxxh is false, the collected axes get their revert ranges through
                        // mtyag and mtyas is then called; when it is true, the pending values stay
                        // unapplied.
                        if ((this.mtxxh == false))
                        {
                            this.mtyag(revertXAxes, revertYAxes);
                            this.mtyas();
                        }

                        this.mtyak();
                    }
                }

                // Every right-to-left action except RectangleZoomIn ends here, after its own work.
                if ((this.mtxxc.mtydt != ViewXY.yctdm.mtydm))
                {
                    return;
                }
            }

            if (this.mtxxc.mtydt == ViewXY.yctdm.mtydm)
            {
                RectangleZoomMode zoomMode = this.m_zoomPanOptions.m_rectangleZoomMode;
                int x1 = this.mtxxc.mtwtx;
                int y1 = this.mtxxc.mtydo;
                int x2 = this.mtxxc.mtwty;
                int y2 = this.mtxxc.mtydp;
                // A drag narrower or shorter than the threshold in either direction is ignored.
                // For a threshold of 4x4, dragging from (100,50) to (102,200) gives a width of 2
                // and returns without zooming.
                if (((global::System.Math.Abs((x1 - x2)) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iX) || (global::System.Math.Abs((y1 - y2)) < this.m_zoomPanOptions.m_rectangleZoomingThreshold.m_iY)))
                {
                    return;
                }

                YAxesLayout yLayout = this.m_axisLayout.m_YAxesLayout;
                // Without a fixed aspect ratio each axis is zoomed on its own. With one, only the
                // two axes named by the aspect-ratio indexes are zoomed, in the else branch below.
                if ((this.m_zoomPanOptions.m_aspectRatio.m_aspectRatio == ViewOrthogonalAspectRatio.Unspecified))
                {
                    bool xZoomed = false;
                    bool yZoomed = false;
                    // Every mode except Vertical touches the X axes, including the three
                    // About...ZoomOrigin modes.
                    bool zoomXAxes = ((zoomMode == RectangleZoomMode.Horizontal) || (zoomMode == RectangleZoomMode.HorizontalAndVertical) || (zoomMode == RectangleZoomMode.AboutXYZoomOrigin) || (zoomMode == RectangleZoomMode.AboutXAxisZoomOrigin) || (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin));
                    if ((zoomXAxes && (this.m_listXAxes != null)))
                    {
                        foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in this.m_listXAxes)
                        {
                            double newMin = axisX.m_dMinimum;
                            double newMax = axisX.m_dMaximum;
                            if (axisX.m_bZoomingEnabled)
                            {
                                // The locks name screen edges, so on a reversed axis they swap:
                                // lockLeft keeps the minimum of a normal axis but the maximum of a
                                // reversed one. Example: lockLeft on a reversed axis sets keepMax,
                                // so only newMin is read from the rectangle.
                                bool keepMin = ((lockLeft && (axisX.m_bReversed == false)) || (lockRight && axisX.m_bReversed));
                                bool keepMax = ((lockRight && (axisX.m_bReversed == false)) || (lockLeft && axisX.m_bReversed));
                                xZoomed = true;
                                // On a reversed X axis the right pixel edge (the larger x) maps to
                                // the minimum value; on a normal axis the left edge does.
                                if (axisX.m_bReversed)
                                {
                                    if ((keepMin == false))
                                    {
                                        axisX.muddw(global::System.Math.Max(x1, x2), out newMin, false);
                                    }

                                    if ((keepMax == false))
                                    {
                                        axisX.muddw(global::System.Math.Min(x1, x2), out newMax, false);
                                    }
                                }
                                else
                                {
                                    if ((keepMin == false))
                                    {
                                        axisX.muddw(global::System.Math.Min(x1, x2), out newMin, false);
                                    }

                                    if ((keepMax == false))
                                    {
                                        axisX.muddw(global::System.Math.Max(x1, x2), out newMax, false);
                                    }
                                }

                                // If the conversion gives NaN, the axis is skipped and its
                                // mucsh/mucsi keep their previous values.
                                if ((double.IsNaN(newMin) || double.IsNaN(newMax)))
                                {
                                    continue;
                                }
                            }

                            // Axes with zooming disabled also reach this line and pass their
                            // current range, so a later commit leaves them unchanged.
                            ChartTools.mtufh<double>(newMin, newMax, out axisX.mucsh, out axisX.mucsi);
                        }
                    }

                    // In the Layered layout every Y axis shares the same pixel span, so each
                    // zooming-enabled axis is converted straight from the rectangle's y edges with
                    // muddw.
                    if ((yLayout == YAxesLayout.Layered))
                    {
                        if (((zoomMode == RectangleZoomMode.Vertical) || (zoomMode == RectangleZoomMode.HorizontalAndVertical) || (zoomMode == RectangleZoomMode.AboutXYZoomOrigin) || (zoomMode == RectangleZoomMode.AboutXAxisZoomOrigin) || (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin)) && (this.m_listYAxes != null))
                        {
                            foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in this.m_listYAxes)
                            {
                                double newMinY = axisY.m_dMinimum;
                                double newMaxY = axisY.m_dMaximum;
                                if (axisY.m_bZoomingEnabled)
                                {
                                    yZoomed = true;
                                    // lockBottom guards the minimum of a normal Y axis and the
                                    // maximum of a reversed one, mirroring the X lock rules.
                                    bool keepMinY = ((lockBottom && (axisY.m_bReversed == false)) || (lockTop && axisY.m_bReversed));
                                    bool keepMaxY = ((lockTop && (axisY.m_bReversed == false)) || (lockBottom && axisY.m_bReversed));
                                    // Screen y grows downward, so on a normal Y axis the larger y
                                    // (lower edge) gives the minimum. A reversed axis uses the
                                    // smaller y for its minimum.
                                    if (axisY.m_bReversed)
                                    {
                                        if ((keepMinY == false))
                                        {
                                            axisY.muddw((float)global::System.Math.Min(y1, y2), out newMinY);
                                        }

                                        if ((keepMaxY == false))
                                        {
                                            axisY.muddw((float)global::System.Math.Max(y1, y2), out newMaxY);
                                        }
                                    }
                                    else
                                    {
                                        if ((keepMinY == false))
                                        {
                                            axisY.muddw((float)global::System.Math.Max(y1, y2), out newMinY);
                                        }

                                        if ((keepMaxY == false))
                                        {
                                            axisY.muddw((float)global::System.Math.Min(y1, y2), out newMaxY);
                                        }
                                    }
                                }

                                ChartTools.mtufh<double>(newMinY, newMaxY, out axisY.mucsh, out axisY.mucsi);
                            }
                        }
                    }
                    else if ((((zoomMode == RectangleZoomMode.Vertical) || (zoomMode == RectangleZoomMode.HorizontalAndVertical)) || (zoomMode == RectangleZoomMode.AboutXYZoomOrigin)) || (zoomMode == RectangleZoomMode.AboutXAxisZoomOrigin) || (zoomMode == RectangleZoomMode.AboutYAxisZoomOrigin))
                    {
                        // The non-layered layout uses one active Y axis, mtxxc.mtyds. It gets the
                        // zoomed range first, and the other Y axes then follow it by unit title or
                        // by segment.
                        double newMin = double.NaN;
                        double newMax = double.NaN;
                        string units = null;
                        int segmentIndex = 0;
                        // With no active axis, newMin/newMax stay NaN, units stays null and
                        // segmentIndex stays 0 for the loops below.
                        ElvaRo.WPF.ChartingMVVM.Axes.AxisY activeAxis = this.mtxxc.mtyds;
                        if ((activeAxis != null))
                        {
                            segmentIndex = activeAxis.m_iSegmentIndex;
                            newMin = activeAxis.m_dMinimum;
                            newMax = activeAxis.m_dMaximum;
                            bool keepMin = ((lockBottom && (activeAxis.m_bReversed == false)) || (lockTop && activeAxis.m_bReversed));
                            bool keepMax = ((lockTop && (activeAxis.m_bReversed == false)) || (lockBottom && activeAxis.m_bReversed));
                            if (activeAxis.m_bReversed)
                            {
                                if ((keepMin == false))
                                {
                                    activeAxis.CoordToValue(global::System.Math.Min(y1, y2), out newMin, false);
                                }

                                if ((keepMax == false))
                                {
                                    activeAxis.CoordToValue(global::System.Math.Max(y1, y2), out newMax, false);
                                }
                            }
                            else
                            {
                                if ((keepMin == false))
                                {
                                    activeAxis.CoordToValue(global::System.Math.Max(y1, y2), out newMin, false);
                                }

                                if ((keepMax == false))
                                {
                                    activeAxis.CoordToValue(global::System.Math.Min(y1, y2), out newMax, false);
                                }
                            }

                            // CoordToValue may return the ends in either order, so they are
                            // swapped to keep the minimum first.
                            if ((newMax < newMin))
                            {
                                double temp = newMax;
                                newMax = newMin;
                                newMin = temp;
                            }

                            // Only when unit linking is on does the active axis's unit title
                            // become the key that other Y axes are matched against.
                            if (this.m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes)
                            {
                                units = activeAxis.m_units.m_strTitleText;
                            }

                            activeAxis.mucsh = newMin;
                            activeAxis.mucsi = newMax;
                            yZoomed = true;
                        }

                        // With unit linking or HorizontalAndVertical mode, only zooming-enabled
                        // axes other than the active one are visited. Axes whose unit title
                        // matches copy the active axis's range, and the rest go through mtyaf.
                        if (((this.m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes || (zoomMode == RectangleZoomMode.HorizontalAndVertical)) && (this.m_listYAxes != null)))
                        {
                            foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in this.m_listYAxes)
                            {
                                if ((((activeAxis != axisY) && axisY.m_bZoomingEnabled)) == true)
                                {
                                    // A match copies the active axis's values as they are, rather
                                    // than converting the pixels on the matching axis's own scale.
                                    if (((this.m_zoomPanOptions.m_bRectangleZoomUnitsLinkYAxes && (axisY.m_units.m_strTitleText == units)) == true))
                                    {
                                        yZoomed = true;
                                        axisY.mucsh = newMin;
                                        axisY.mucsi = newMax;
                                    }
                                    else
                                    {
                                        // The axes that go through mtyaf here do not set yZoomed,
                                        // so they alone do not trigger the commit below.
                                        mtyaf(yLayout, lockTop, lockBottom, y1, y2, segmentIndex, axisY);
                                    }
                                }
                            }
                        }
                        else if ((this.m_listYAxes != null))
                        {
                            // In this branch every non-active Y axis goes through mtyaf, including
                            // axes with zooming disabled; mtyah later ignores those axes.
                            foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in this.m_listYAxes)
                            {
                                if ((axisY != activeAxis))
                                {
                                    mtyaf(yLayout, lockTop, lockBottom, y1, y2, segmentIndex, axisY);
                                }
                            }
                        }
                    }

                    // The commit runs only if some X axis or Y axis was flagged as zoomed. mttkl
                    // and mttkm(true) bracket the change even when mtxxh blocks applying the
                    // ranges.
                    if ((xZoomed | yZoomed))
                    {
                        this.mtqcj.mttkl();
                        this.mtyar(this.m_listXAxes, this.m_listYAxes, true, false);
                        if ((this.mtxxh == false))
                        {
                            if ((xZoomed & yZoomed))
                            {
                                // Each committed list is a new List built from the axis list, so
                                // mtyag iterates a copy. The side that was not zoomed is passed as
                                // null and left alone.
                                this.mtyag((this.m_listXAxes != null) ? new global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX>(((global::System.Collections.Generic.IEnumerable<ElvaRo.WPF.ChartingMVVM.Axes.AxisX>)this.m_listXAxes)) : null, (this.m_listYAxes != null) ? new global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY>(((global::System.Collections.Generic.IEnumerable<ElvaRo.WPF.ChartingMVVM.Axes.AxisY>)this.m_listYAxes)) : null);
                            }
                            else if ((xZoomed && (yZoomed == false)))
                            {
                                this.mtyag((this.m_listXAxes != null) ? new global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX>(((global::System.Collections.Generic.IEnumerable<ElvaRo.WPF.ChartingMVVM.Axes.AxisX>)this.m_listXAxes)) : null, null);
                            }
                            else if (((xZoomed == false) && yZoomed))
                            {
                                this.mtyag(null, (this.m_listYAxes != null) ? new global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY>(((global::System.Collections.Generic.IEnumerable<ElvaRo.WPF.ChartingMVVM.Axes.AxisY>)this.m_listYAxes)) : null);
                            }

                            // After the ranges are applied, mtveg, mtvef and the label locator
                            // refresh the view's layout and labels, and mtyas runs last.
                            this.mtveg(false);
                            this.mtvef();
                            if ((this.m_autoLabelLocator != null))
                            {
                                this.m_autoLabelLocator.mtxps();
                            }

                            this.mtyas();
                        }

                        this.mtqcj.mttkm(true);
                        return;
                    }
                }
                else
                {
                    double yStart;
                    double yStop;
                    double xStop;
                    double xStart;
                    // The aspect-ratio indexes are used directly into both axis lists to pick the
                    // one X and one Y axis that get the rectangle's ranges.
                    ElvaRo.WPF.ChartingMVVM.Axes.AxisX aspectXAxis = this.m_listXAxes[this.m_zoomPanOptions.m_aspectRatio.m_iXAxisIndex];
                    ElvaRo.WPF.ChartingMVVM.Axes.AxisY aspectYAxis = this.m_listYAxes[this.m_zoomPanOptions.m_aspectRatio.m_iYAxisIndex];
                    if (aspectXAxis.m_bZoomingEnabled)
                    {
                        aspectXAxis.muddw(x1, out xStart, false);
                        aspectXAxis.muddw(x2, out xStop, false);
                        if (xStart < xStop)
                        {
                            aspectXAxis.mucsh = xStart;
                            aspectXAxis.mucsi = xStop;
                        }
                        else
                        {
                            aspectXAxis.mucsh = xStop;
                            aspectXAxis.mucsi = xStart;
                        }

                        // With m_bRectangleZoomAboutOrigin, the range is mirrored about
                        // m_dZoomOrigin from the start value. With origin 10 and xStart 4 the
                        // range becomes 4 to 16, centred on the origin. Otherwise the two
                        // converted ends are ordered.
                        if (this.m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
                        {
                            aspectXAxis.mucsh = xStart;
                            aspectXAxis.mucsi = (aspectXAxis.m_dZoomOrigin + (aspectXAxis.m_dZoomOrigin - xStart));
                        }
                        else
                        {
                            aspectXAxis.mucsh = global::System.Math.Min(xStart, xStop);
                            aspectXAxis.mucsi = global::System.Math.Max(xStart, xStop);
                        }
                    }
                    else
                    {
                        // A non-zooming aspect axis gets its current range, so committing it
                        // changes nothing.
                        aspectXAxis.mucsh = aspectXAxis.m_dMinimum;
                        aspectXAxis.mucsi = aspectXAxis.m_dMaximum;
                    }

                    if (aspectYAxis.m_bZoomingEnabled)
                    {
                        aspectYAxis.muddw((float)y1, out yStart);
                        aspectYAxis.muddw((float)y2, out yStop);
                        if (yStart < yStop)
                        {
                            aspectYAxis.mucsh = yStart;
                            aspectYAxis.mucsi = yStop;
                        }
                        else
                        {
                            aspectYAxis.mucsh = yStop;
                            aspectYAxis.mucsi = yStart;
                        }

                        if (this.m_zoomPanOptions.m_bRectangleZoomAboutOrigin)
                        {
                            aspectYAxis.mucsh = yStart;
                            aspectYAxis.mucsi = (aspectYAxis.m_dZoomOrigin + (aspectYAxis.m_dZoomOrigin - yStart));
                        }
                        else
                        {
                            aspectYAxis.mucsh = global::System.Math.Min(yStart, yStop);
                            aspectYAxis.mucsi = global::System.Math.Max(yStart, yStop);
                        }
                    }
                    else
                    {
                        aspectYAxis.mucsh = aspectYAxis.m_dMinimum;
                        aspectYAxis.mucsi = aspectYAxis.m_dMaximum;
                    }

                    if ((this.m_listXAxes != null))
                    {
                        // All other zooming-enabled axes are pinned to their current range, so
                        // only the aspect-ratio pair changes in this mode.
                        foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in this.m_listXAxes)
                        {
                            if ((axisX != aspectXAxis))
                            {
                                if (axisX.m_bZoomingEnabled)
                                {
                                    axisX.mucsh = axisX.m_dMinimum;
                                    axisX.mucsi = axisX.m_dMaximum;
                                }
                            }
                        }
                    }

                    if ((this.m_listYAxes != null))
                    {
                        foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in this.m_listYAxes)
                        {
                            if ((axisY != aspectYAxis))
                            {
                                if (axisY.m_bZoomingEnabled)
                                {
                                    axisY.mucsh = axisY.m_dMinimum;
                                    axisY.mucsi = axisY.m_dMaximum;
                                }
                            }
                        }
                    }

                    // Same commit sequence as the free zoom, but mtyag receives the axis lists
                    // themselves instead of copies.
                    this.mtqcj.mttkl();
                    this.mtyar(this.m_listXAxes, this.m_listYAxes, true, false);
                    if ((this.mtxxh == false))
                    {
                        this.mtyag(this.m_listXAxes, this.m_listYAxes);
                        this.mtveg(false);
                        this.mtvef();
                        if ((this.m_autoLabelLocator != null))
                        {
                            this.m_autoLabelLocator.mtxps();
                        }

                        this.mtyas();
                    }

                    this.mtqcj.mttkm(true);
                }
            }
        }

        /// <summary>
        /// Sets the pending zoom range of one non-active Y axis. In the Stacked layout, or on a
        /// segment other than the active axis's segment, the axis keeps its current range.
        /// Otherwise the rectangle's y edges are converted on the axis's own scale, with the same
        /// lock and reversal rules as the active axis.
        /// </summary>
        private static void mtyaf(YAxesLayout layout, bool lockTop, bool lockBottom, int coord1, int coord2, int segmentIndex, ElvaRo.WPF.ChartingMVVM.Axes.AxisY axis)
        {
            // Stacked Y axes sit in separate screen bands, so the rectangle's pixels are not
            // converted on the other axes' scales.
            if ((layout == YAxesLayout.Stacked))
            {
                axis.mucsh = axis.m_dMinimum;
                axis.mucsi = axis.m_dMaximum;
                return;
            }

            // With no active axis the segment index is 0, so only axes in segment 0 are converted
            // from the rectangle.
            if ((axis.m_iSegmentIndex != segmentIndex))
            {
                axis.mucsh = axis.m_dMinimum;
                axis.mucsi = axis.m_dMaximum;
                return;
            }

            double newMin = axis.m_dMinimum;
            double newMax = axis.m_dMaximum;
            // lockBottom keeps the minimum of a normal axis and the maximum of a reversed one;
            // lockTop does the opposite.
            bool keepMin = ((lockBottom && (axis.m_bReversed == false)) || (lockTop && axis.m_bReversed));
            bool keepMax = ((lockTop && (axis.m_bReversed == false)) || (lockBottom && axis.m_bReversed));
            if (axis.m_bReversed)
            {
                if ((keepMin == false))
                {
                    axis.CoordToValue(global::System.Math.Min(coord1, coord2), out newMin, false);
                }

                if ((keepMax == false))
                {
                    axis.CoordToValue(global::System.Math.Max(coord1, coord2), out newMax, false);
                }
            }
            else
            {
                if ((keepMin == false))
                {
                    axis.CoordToValue(global::System.Math.Max(coord1, coord2), out newMin, false);
                }

                if ((keepMax == false))
                {
                    axis.CoordToValue(global::System.Math.Min(coord1, coord2), out newMax, false);
                }
            }

            // The ends are swapped if they came out inverted, so mucsh is never larger than mucsi.
            if ((newMax < newMin))
            {
                double temp = newMax;
                newMax = newMin;
                newMin = temp;
            }

            axis.mucsh = newMin;
            axis.mucsi = newMax;
        }

        /// <summary>
        /// Applies the pending zoom ranges to the given axes through mtyah. Either list may be null
        /// to leave that dimension alone.
        /// </summary>
        private void mtyag(global::System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.Axes.AxisX> xAxes, global::System.Collections.Generic.IList<ElvaRo.WPF.ChartingMVVM.Axes.AxisY> yAxes)
        {
            if ((xAxes != null))
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in xAxes)
                {
                    this.mtyah(axisX);
                }
            }

            if ((yAxes != null))
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in yAxes)
                {
                    this.mtyah(axisY);
                }
            }
        }

        /// <summary>
        /// Commits one axis's pending zoom range mucsh/mucsi. Axes with zooming disabled or an
        /// unchanged range are skipped, so no draw data is freed needlessly.
        /// </summary>
        private void mtyah(ElvaRo.WPF.ChartingMVVM.Axes.AxisXYBase axis)
        {
            if ((axis.m_bZoomingEnabled == true))
            {
                // Exact equality with the current range means nothing to do; for example, axes
                // pinned to m_dMinimum/m_dMaximum above return here.
                if (((axis.m_dMinimum == axis.mucsh) && (axis.m_dMaximum == axis.mucsi)))
                {
                    return;
                }

                // Draw data is freed and the type-specific hook runs (mtybg for Y, mtybh with
                // false for X) before the new range is set.
                axis.FreeDrawData();
                if ((axis is ElvaRo.WPF.ChartingMVVM.Axes.AxisY))
                {
                    this.mtybg(axis as ElvaRo.WPF.ChartingMVVM.Axes.AxisY);
                }
                else if ((axis is ElvaRo.WPF.ChartingMVVM.Axes.AxisX))
                {
                    this.mtybh(axis as ElvaRo.WPF.ChartingMVVM.Axes.AxisX, false);
                }

                // If the map refers to this axis as mtywy or mtywz, its mublj flag is raised.
                if ((this.m_map != null))
                {
                    if (((this.m_map.mtywy == axis) || (this.m_map.mtywz == axis)))
                    {
                        this.m_map.mublj = true;
                    }
                }

                // SetRange is the only step here that changes the axis's committed minimum and
                // maximum.
                axis.SetRange(axis.mucsh, axis.mucsi);
            }
        }

        /// <summary>
        /// Commits the pending pan ranges of every X and Y axis in the view's own lists.
        /// </summary>
        private void mtyai()
        {
            if ((this.m_listXAxes != null))
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in this.m_listXAxes)
                {
                    this.mtyaj(axisX);
                }
            }

            if ((this.m_listYAxes != null))
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in this.m_listYAxes)
                {
                    this.mtyaj(axisY);
                }
            }
        }

        /// <summary>
        /// Same as the parameterless overload but limited to the given lists; a null list skips
        /// that dimension.
        /// </summary>
        private void mtyai(global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisX> xAxes, global::System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Axes.AxisY> yAxes)
        {
            if ((xAxes != null))
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX in xAxes)
                {
                    this.mtyaj(axisX);
                }
            }

            if ((yAxes != null))
            {
                foreach (ElvaRo.WPF.ChartingMVVM.Axes.AxisY axisY in yAxes)
                {
                    this.mtyaj(axisY);
                }
            }
        }

        /// <summary>
        /// Commits one axis's pending pan range mucsj/mucsk. Axes with panning disabled or no
        /// change are skipped. Unlike mtyah, no draw data is freed and no map flag is set.
        /// </summary>
        private void mtyaj(ElvaRo.WPF.ChartingMVVM.Axes.AxisXYBase axis)
        {
            if ((axis.m_bPanningEnabled == true))
            {
                // After a zero pan, mucsj/mucsk equal the current range, so those axes return here
                // without calling SetRange.
                if (((axis.m_dMinimum == axis.mucsj) && (axis.m_dMaximum == axis.mucsk)))
                {
                    return;
                }

                axis.SetRange(axis.mucsj, axis.mucsk);
            }
        }
    }
}

/*
 * Pans and zooms the XY view's axes in response to mouse and touch input. PreparePan gathers the
 * axes to move and, when a gesture starts, records each axis's current range as its pan-start
 * range. DoPan turns pixel deltas into candidate ranges, which it stores in each axis's
 * m_dBeforePanMin and m_dBeforePanMax. PanTouch runs the whole sequence: compute candidates, raise
 * BeforePanning so a handler can cancel, then commit through SetAxisMinMaxAfterSuccessfullPan and
 * raise Panned unless cancelled. Zoom and ZoomNoRefresh delegate to DoZoom, and ClearZoomStack
 * empties the stored zoom history.
 */
using AxisScaleType = ElvaRo.WPF.BindableCharting.ScaleType; // m_scaleType's enum under another name
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    public partial class ViewXY
    {

        #region Pan Touch

        /// <summary>
        /// Pans the specified XAxis with the specified offset (touch coordinates)
        /// </summary>
        [Description("Pan the view by touch.")]
        internal void PanTouch(int startX, int startY, int deltaX, int deltaY, bool updateStart, List<AxisX> listXAxes, List<AxisY> listYAxes)
        {
            /// Nothing to do
            if (deltaX == 0 && deltaY == 0) return;

            /// Check that the point is within the graph area
            if (!IsPositionOverGraphArea((int)(startX / m_chart.m_fDPIXCoeff), (int)(startY / m_chart.m_fDPIXCoeff))) return;

            /// Do pan
            ZoomPanState = ZoomPanState2D.BeforePan;
            // The state moves from BeforePan to Panning with no work in between, so only the final
            // value stays set while DoPan runs.
            ZoomPanState = ZoomPanState2D.Panning;
            // Passing true for useTouch makes linear X axes read the touch coordinates stored on
            // m_chart instead of the mouse coordinates.
            DoPan(deltaX, deltaY, listXAxes, listYAxes, true);
            // This must follow DoPan, because the event reports the candidate ranges that DoPan
            // has just written.
            FireBeforePanningEvent();
            if (m_bCancelPanning == false)
            {
                // Copies of the caller's lists are passed, so the commit step works on a list
                // separate from the caller's own list objects.
                SetAxisMinMaxAfterSuccessfullPan(new List<AxisX>(listXAxes), new List<AxisY>(listYAxes));
                ZoomPanState = ZoomPanState2D.Panned;
                FirePannedEvent();
            }
            // Idle is set both after a cancelled pan and after a committed one.
            ZoomPanState = ZoomPanState2D.Idle;

        }
        #endregion

        #region Prepare Pan

        /// <summary>
        /// Prepare for panning
        /// </summary>
        /// <param name="listXAxes"></param>
        /// <param name="listYAxes"></param>
        /// <param name="updateStart"></param>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        internal void PreparePan(List<AxisX> listXAxes, List<AxisY> listYAxes, bool updateStart = false, int startX = 0, int startY = 0)
        {
            
            // StartPanning runs before the snapshots below are taken, with the same start point
            // and flag.
            if (updateStart == true)
            {
                StartPanning(startX, startY, updateStart);
            }

            // When a zoomed axis is set, only that axis is panned, and its m_bPanningEnabled flag
            // is not checked here. Otherwise every axis with panning enabled is collected.
            if ((m_zoomedXAxis != null) || (m_zoomedYAxis !=null ))
            {
                if(m_zoomedXAxis !=null)
                {
                    if(updateStart == true)
                    {
                         // The pan-start range is the fixed origin that non-linear X and Y panning
                         // and linear Y panning offset from on every move of one gesture. In this
                         // branch the before-pan range is not reset.
                         m_zoomedXAxis.m_dPanStartMin = m_zoomedXAxis.m_dMinimum;
                         m_zoomedXAxis.m_dPanStartMax = m_zoomedXAxis.m_dMaximum;
                        m_zoomedXAxis.m_iMouseDownX = startX;
                        m_zoomedXAxis.m_iMouseDownY = startY;
                    }
                    // Axes are appended to the caller's lists, which are never cleared here, so
                    // reusing a filled list would add the same axis twice.
                    listXAxes.Add(m_zoomedXAxis);
                }
                if (m_zoomedYAxis != null)
                {
                    if (updateStart == true)
                    {
                        m_zoomedYAxis.m_dPanStartMin = m_zoomedYAxis.m_dMinimum;
                        m_zoomedYAxis.m_dPanStartMax = m_zoomedYAxis.m_dMaximum;
                        m_zoomedYAxis.m_iMouseDownX = startX;
                        m_zoomedYAxis.m_iMouseDownY = startY;
                    }
                    listYAxes.Add(m_zoomedYAxis);
                }
            }
            else
            {
                // A null axis list is skipped rather than treated as an error.
                if (m_listXAxes != null)
                {
                    foreach (AxisX ax in m_listXAxes)
                    {
                        if (updateStart == true)
                        {
                            // The before-pan range is also set to the current range, so a
                            // BeforePanning event raised before any movement reports no change.
                            ax.m_dPanStartMin = ax.m_dMinimum;
                            ax.m_dPanStartMax = ax.m_dMaximum;
                            ax.m_dBeforePanMin = ax.m_dMinimum;
                            ax.m_dBeforePanMax = ax.m_dMaximum;
                            ax.m_iMouseDownX = startX;
                            ax.m_iMouseDownY = startY;
                        }
                        // Snapshots are taken for every axis in the view, but only axes with
                        // panning enabled are returned for DoPan to move.
                        if (ax.m_bPanningEnabled)
                            listXAxes.Add(ax);
                    }
                }

                if (m_listYAxes != null)
                {
                    foreach (AxisY ay in m_listYAxes)
                    {
                        if (updateStart == true)
                        {
                            ay.m_dPanStartMin = ay.m_dMinimum;
                            ay.m_dPanStartMax = ay.m_dMaximum;
                            ay.m_dBeforePanMin = ay.m_dMinimum;
                            ay.m_dBeforePanMax = ay.m_dMaximum;
                            ay.m_iMouseDownX = startX;
                            ay.m_iMouseDownY = startY;
                        }
                        if (ay.m_bPanningEnabled)
                            listYAxes.Add(ay);
                    }
                }
            }
        }

        #endregion

        #region DoPan

        /// <summary>
        /// Pans by given pixel amounts
        /// </summary>
        /// <param name="deltaX"></param>
        /// <param name="deltaY"></param>
        /// <param name="listXAxes"></param>
        /// <param name="listYAxes"></param>
        /// <param name="useTouch"></param>
        [Description("Pan the view.")]
        internal void DoPan(int deltaX, int deltaY, List<AxisX> listXAxes, List<AxisY> listYAxes, bool useTouch = false)
        {
            // Without a chart there is no lock, size or coordinate data, so nothing is panned.
            if (m_chart == null)
                return;

            // The update counter is raised under the chart's rendering lock and lowered under the
            // same lock at the end, bracketing all range and label recalculation.
            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount++;
            // The two flags allow only the directions that m_panDirection permits; Both enables
            // each of them.
            bool bPanHor = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Horizontal;
            bool bPanVer = m_zoomPanOptions.m_panDirection == PanDirection.Both || m_zoomPanOptions.m_panDirection == PanDirection.Vertical;

            // X axes are moved only when horizontal panning is allowed and the horizontal delta is
            // not zero.
            if (bPanHor && deltaX != 0)
            {
                foreach (AxisX xAxis in listXAxes)
                {
                    if (xAxis.m_bPanningEnabled)
                    {
                        // The flag is cleared on every pass; the log-clamp step below may set it
                        // again.
                        xAxis.m_bDontUpdateOnPan = false;
                        double dStart = xAxis.m_dMinimum;
                        double dStop = xAxis.m_dMaximum;
                        double dRange = dStop - dStart;

                        // Linear axes hand the work to PanLinear, which receives the current min,
                        // max and span by reference.
                        if (xAxis.m_scaleType == AxisScaleType.Linear)
                        {
                            if (useTouch)
                            {
                                // The touch-down X is passed by reference and written back, so
                                // PanLinear can move that anchor. The touch-move X is passed as
                                // both move coordinates.
                                int iTouchDownX = (int)m_chart.m_fTouchDownX;
                                xAxis.PanLinear(this, deltaX, ref iTouchDownX, (int)m_chart.m_fTouchMoveX, (int)m_chart.m_fTouchMoveX, ref dStart, ref dStop, dRange);
                                m_chart.m_fTouchDownX = iTouchDownX;
                            }
                            else
                            {
                                // The mouse path writes back only a new down X; the down Y is kept
                                // from the stored coordinate.
                                Double2 touchDownCoords = m_chart.m_d2UserInteractiveDeviceDownEventCoord;
                                int iTouchDownX = (int)touchDownCoords.X;
                                Double2 touchMoveCoords = m_chart.m_d2UserInteractiveDeviceEventCoord;
                                int iTouchMoveX = (int)touchMoveCoords.X;
                                int iTouchMoveY = (int)touchMoveCoords.Y;
                                xAxis.PanLinear(this, deltaX, ref iTouchDownX, iTouchMoveX, iTouchMoveY, ref dStart, ref dStop, dRange);
                                m_chart.m_d2UserInteractiveDeviceDownEventCoord = new Double2(iTouchDownX, touchDownCoords.Y);
                            }
                        }
                        else
                        {
                            // Non-linear axes map the pan-start min and max to pixels, shift both
                            // by deltaX and map them back. For example, if they sit at 100 and 600
                            // px, a deltaX of 20 reads values at 120 and 620 px.
                            float fMinimumCoord = xAxis.ValueToCoord(xAxis.m_dPanStartMin, true);
                            float fMaximumCoord = xAxis.ValueToCoord(xAxis.m_dPanStartMax, true);
                            dStart = 0;
                            dStop = 0;

                            xAxis.CoordToValue((int)fMinimumCoord + deltaX, out dStart, false, true);
                            xAxis.CoordToValue((int)fMaximumCoord + deltaX, out dStop, false, true);

                            // An infinite result falls back first to the last delta that gave
                            // finite values. If that also fails, the previous candidate range is
                            // kept. A finite result records deltaX as the new last valid delta.
                            if (double.IsInfinity(dStop) || double.IsInfinity(dStart))
                            {
                                xAxis.CoordToValue((int)fMinimumCoord + xAxis.m_iLastValidDiff, out dStart, false, true);
                                xAxis.CoordToValue((int)fMaximumCoord + xAxis.m_iLastValidDiff, out dStop, false, true);

                                if (double.IsInfinity(dStart) || double.IsInfinity(dStop))
                                {
                                    dStart = xAxis.m_dBeforePanMin;
                                    dStop = xAxis.m_dBeforePanMax;
                                }
                            }
                            else
                                xAxis.m_iLastValidDiff = deltaX;

                            // A start below m_dZeroLogClamp is pinned to the clamp value. The stop
                            // is then read one full plot width further right, where the width is
                            // the client width minus the left and right margins; for example, 800
                            // − 50 − 30 gives 720 px.
                            if (dStart < xAxis.m_dZeroLogClamp)
                            {
                                dStart = xAxis.m_dZeroLogClamp;
                                float fStartPosCoord = xAxis.ValueToCoord(dStart, true);

                                int iDiffXTotal = m_chart.m_iClientSizeW - this.m_iMarginRight - this.m_iMarginLeft;

                                xAxis.CoordToValue((int)(fStartPosCoord + iDiffXTotal), out dStop, false, true);

                                // m_bDontUpdateOnPan is set only when the live minimum already
                                // sits at or below the clamp. For X axes the candidate below is
                                // stored either way.
                                if (xAxis.m_dMinimum <= xAxis.m_dZeroLogClamp)
                                    xAxis.m_bDontUpdateOnPan = true;
                            }
                        }

                        // The candidate range written here is what FireBeforePanningEvent reports
                        // as NewMin and NewMax.
                        xAxis.m_dBeforePanMin = dStart;
                        xAxis.m_dBeforePanMax = dStop;
                    }
                }
            }
            else if (deltaX == 0)
            {
                // With no horizontal delta, the candidate equals the live range. With a nonzero
                // delta but horizontal panning off, no branch runs and the values left by
                // PreparePan stay.
                foreach (AxisX ax in listXAxes)
                {
                    ax.m_dBeforePanMin = ax.m_dMinimum;
                    ax.m_dBeforePanMax = ax.m_dMaximum;
                }
            }

            if (bPanVer && deltaY != 0)
            {
                // A null Y list is treated as empty here, though the X loops above do not guard
                // against null.
                foreach (AxisY yAxis in listYAxes ?? new List<AxisY>())
                {

                    if (yAxis.m_bPanningEnabled)
                    {
                        // The cached value-label size is reset to zero whenever this axis pans
                        // vertically.
                        yAxis.m_fValueLabelMaxSize = 0;
                        yAxis.m_bDontUpdateOnPan = false;

                        if (yAxis.m_scaleType == AxisScaleType.Linear)
                        {
                            // Linear Y converts the pixel delta to a value delta and adds it to
                            // the pan-start minimum, keeping the current span. For example, a
                            // start of 10, span 50 and dDiff 5 give 15 to 65.
                            double dDiff = PixelRangeToValueRange(yAxis, 0, deltaY, -1, -1);
                            double dStart = yAxis.m_dPanStartMin;
                            double dRange = yAxis.m_dMaximum - yAxis.m_dMinimum;

                            yAxis.m_dBeforePanMin = dStart + dDiff;
                            yAxis.m_dBeforePanMax = dStart + dDiff + dRange;
                        }
                        else
                        {
                            // Non-linear Y maps within the graph segment's top and height, and
                            // subtracts deltaY where the X branch adds deltaX.
                            float fMinimumCoord, fMaximumCoord;
                            yAxis.GetGraphSegmentTopAndHeight(out fMinimumCoord, out fMaximumCoord);
                            float fStartCoord = yAxis.ValueToCoord(yAxis.m_dPanStartMin, fMinimumCoord, fMaximumCoord);
                            float fEndCoord = yAxis.ValueToCoord(yAxis.m_dPanStartMax, fMinimumCoord, fMaximumCoord);

                            double dStart = yAxis.CoordToValue(fStartCoord - deltaY,fMinimumCoord,fMaximumCoord);
                            double dStop = yAxis.CoordToValue(fEndCoord - deltaY, fMinimumCoord, fMaximumCoord);

                            // Unlike X, there is only one fallback, to the last valid delta, and
                            // the result is not checked again.
                            if (double.IsInfinity(dStop) || double.IsInfinity(dStart))
                            {
                                dStart = yAxis.CoordToValue((int)fStartCoord - yAxis.m_iLastValidDiff, fMinimumCoord, fMaximumCoord);
                                dStop = yAxis.CoordToValue((int)fEndCoord - yAxis.m_iLastValidDiff, fMinimumCoord, fMaximumCoord);
                            }
                            else
                                yAxis.m_iLastValidDiff = deltaY;

                            // The clamped start is paired with a stop one full plot height away,
                            // that is, client height minus the top and bottom margins. The
                            // direction of the offset follows m_bReversed.
                            if (dStart < yAxis.m_dZeroLogClamp)
                            {
                                dStart = yAxis.m_dZeroLogClamp;
                                float fStartPosCoord = yAxis.ValueToCoordNonDPI(dStart);

                                int iDiffYTotal = m_chart.m_iClientSizeH - this.m_iMarginBottom - this.m_iMarginTop;

                                if (yAxis.m_bReversed)
                                    dStop = yAxis.CoordToValue(fStartPosCoord + iDiffYTotal,fMinimumCoord,fMaximumCoord);
                                else
                                    dStop = yAxis.CoordToValue(fStartPosCoord - iDiffYTotal,fMinimumCoord,fMaximumCoord);

                                if (yAxis.m_dMinimum <= yAxis.m_dZeroLogClamp)
                                    yAxis.m_bDontUpdateOnPan = true;
                            }

                            // Unlike X, a Y axis flagged at the clamp keeps its previous candidate
                            // instead of the clamped one.
                            if (!yAxis.m_bDontUpdateOnPan)
                            {
                                yAxis.m_dBeforePanMin = dStart;
                                yAxis.m_dBeforePanMax = dStop;
                            }
                        }
                    }
                }
            }
            else if (deltaY == 0)
            {
                // Same as for X: no vertical delta means the candidate equals the live range.
                foreach (AxisY ay in listYAxes ?? new List<AxisY>())
                {
                    ay.m_dBeforePanMin = ay.m_dMinimum;
                    ay.m_dBeforePanMax = ay.m_dMaximum;
                }
            }
            // Series drawing data is released after the candidate ranges are computed and before
            // the label positions are recalculated.
            FreeAllSeriesDrawData(false);

            if (m_autoLabelLocator != null)
            {
                // Series-title locations from the form are turned off only for this full
                // recalculation, and the saved setting is restored afterwards.
                bool bUseSeriesTitles = m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm;
                m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = false;
                m_autoLabelLocator.FullRecalculatePositions();
                m_autoLabelLocator.m_bUseSeriesTitleLocationsFromForm = bUseSeriesTitles;
            }


            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount--;
        }



        /// <summary>
        /// Fire BeforePanning Event (used only to control)
        /// </summary>
        /// <returns></returns>
        private void FireBeforePanningEvent()
        {
            /// Collect axes
            int iXAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            // Ranges are gathered from the view's full axis lists, not from the lists given to
            // DoPan, so every axis with panning enabled is reported.
            int iYAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            List<RangeChangeInfo> xRanges = new List<RangeChangeInfo>(iXAxesCount);
            List<RangeChangeInfo> yRanges = new List<RangeChangeInfo>(iYAxesCount);

            for (int i = 0; i < iXAxesCount; i++)
            {
                AxisX axisX = m_listXAxes[i];
                if (axisX.m_bPanningEnabled)
                {
                    RangeChangeInfo rangeInfo = new RangeChangeInfo();
                    rangeInfo.Axis = axisX;
                    rangeInfo.OldMin = axisX.m_dMinimum;
                    rangeInfo.OldMax = axisX.m_dMaximum;
                    rangeInfo.NewMin = axisX.m_dBeforePanMin;
                    rangeInfo.NewMax = axisX.m_dBeforePanMax;

                    xRanges.Add(rangeInfo);
                }
            }

           
            for (int i = 0; i < iYAxesCount; i++)
            {
                AxisY axisY = m_listYAxes[i];
                if (axisY.m_bPanningEnabled)
                {
                    RangeChangeInfo rangeInfo = new RangeChangeInfo();
                    rangeInfo.Axis = axisY;
                    rangeInfo.OldMin = axisY.m_dMinimum;
                    rangeInfo.OldMax = axisY.m_dMaximum;
                    rangeInfo.NewMin = axisY.m_dBeforePanMin;
                    rangeInfo.NewMax = axisY.m_dBeforePanMax;

                    yRanges.Add(rangeInfo);
                }
            }

            // Cancel is reset before each event. With no subscriber it stays false, so the pan
            // proceeds.
            m_bCancelPanning = false;
            if (BeforePanning != null)
            {
                BeforePanningXYEventArgs args = new BeforePanningXYEventArgs();
                args.Cancel = m_bCancelPanning;
                args.XRanges = xRanges;
                args.YRanges = yRanges;
                BeforePanning(this, args);
                // The handler's Cancel choice is copied back, and PanTouch reads it to decide
                // whether to commit.
                m_bCancelPanning = args.Cancel;
            }
        }

        private void FirePannedEvent()
        {
            // With no subscriber the method returns before building any range lists.
            if (Panned == null)
                return;

            int iXAxesCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            int iYAxesCount = m_listYAxes != null ? m_listYAxes.Count : 0;

            List<RangeInfo> xRangeInfo = new List<RangeInfo>(iXAxesCount);
            List<RangeInfo> yRangeInfo = new List<RangeInfo>(iYAxesCount);

            

            for (int i = 0; i < iXAxesCount; i++)
            {
                AxisX axisX = m_listXAxes[i];
                if (axisX.m_bPanningEnabled)
                {
                    RangeInfo rangeInfo = new RangeInfo();
                    rangeInfo.Axis = axisX;
                    // These are the live values, which after a committed pan already hold the new
                    // range.
                    rangeInfo.CurrentMin = axisX.m_dMinimum;
                    rangeInfo.CurrentMax = axisX.m_dMaximum;
                    xRangeInfo.Add(rangeInfo);
                }
            }

            
            for (int i = 0; i < iYAxesCount; i++)
            {
                AxisY axisY = m_listYAxes[i];
                if (axisY.m_bPanningEnabled)
                {
                    RangeInfo rangeInfo = new RangeInfo();
                    rangeInfo.Axis = axisY;
                    rangeInfo.CurrentMin = axisY.m_dMinimum;
                    rangeInfo.CurrentMax = axisY.m_dMaximum;
                    yRangeInfo.Add(rangeInfo);
                }
            }

            // Like BeforePanning, this reports every axis with panning enabled from the view's own
            // lists, not only the axes that were moved.
            Panned(this, new PannedXYEventArgs { XRanges = xRangeInfo, YRanges = yRangeInfo });
           
            
        }


        #endregion

        #region Zoom

        /// <summary>
        /// Do Zoom without any refreshing
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="stopX"></param>
        /// <param name="stopY"></param>
        /// <param name="limitLeft"></param>
        /// <param name="limitRight"></param>
        /// <param name="limitTop"></param>
        /// <param name="limitBottom"></param>
        internal void ZoomNoRefresh(int startX, int startY, int stopX, int stopY, bool limitLeft, bool limitRight, bool limitTop, bool limitBottom)
        {
            // The update counter is held raised for the whole zoom and lowered again even when the
            // zoom is skipped.
            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount++;

            // Holding Escape at the moment of the call skips the zoom entirely.
            if (!Keyboard.IsKeyDown(Key.Escape))
                DoZoom(startX, startY, stopX, stopY, limitLeft, limitRight, limitTop, limitBottom);

            lock (m_chart.m_renderingStateLock)
                m_chart.m_iBeginEndUpdateCount--;
        }

        /// <summary>
        /// Zoom given area in pixel coordinates. If the pixel coordinate is not within the accepted zoom area for
        /// an axis, the zoom value is clamped for that axis.
        /// </summary>
        /// <param name="startX">Pixel X start coordinate.</param>
        /// <param name="startY">Pixel Y start coordinate.</param>
        /// <param name="stopX">Pixel X end coordinate.</param>
        /// <param name="stopY">Pixel Y end coordinate.</param>
        [Description("Zoom the chart in or out. The input parameters in screen coordinates (pixels).")]
        public void Zoom(int startX, int startY, int stopX, int stopY)
        {
            // The public call applies no edge limits and, unlike ZoomNoRefresh, leaves the update
            // counter alone.
            DoZoom(startX, startY, stopX, stopY, false, false, false, false);
        }


        #endregion

        #region Zoom Stack

        /// <summary>
        /// Empties the current zoom stack so the view will be as "zoomed out".
        /// </summary>
        [Description("Clear zoom stack.")]
        public void ClearZoomStack()
        {
            // A null stack is ignored; otherwise all stored zoom ranges are removed at once.
            if (m_stackOfZoomAxisRanges != null)
            {
                m_stackOfZoomAxisRanges.Clear();
            }
        }
        #endregion
    }
}

/*
 * Handles pointer and wheel input for an XY chart view. Device events go to the X axes, which may
 * pick a drag-and-drop cursor. Wheel turns become axis pan or zoom, or a view-wide zoom. Map lines
 * and regions under the pointer are hit-tested, and axes are panned by pixel deltas. WheelScrolled
 * tries per-axis wheel actions over the Y axes, then the X axes, before falling through to the
 * view-wide zoom through mtyau. Handlers store the object they acted on in mtxni.mtsbb. Pan steps
 * mtxmr through mtxmw, mtxmx and mtxmy and always leaves it at mttov, which muehj later tests.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Gradients;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Stats;
using ElvaRo.WPF.ChartingMVVM.TimeAxes;
using ElvaRo.WPF.ChartingMVVM.Tools;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Newtonsoft.Json;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Protected methods.

        #region Eventhandlers.


        #region Mouse.

        /// <summary>
        /// Sends the event to the X axes, records the last axis that reports an interaction state,
        /// and sets a cursor while a series is being dragged. It returns true when any axis reports
        /// a non-zero state or a drop is accepted. The loop can overwrite mtxni.mtsbb, so the type
        /// checks after it see whichever object was stored last.
        /// </summary>
        private bool OnUserInteractiveDeviceXAxes(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, bool bState)
        {
            // Without mtqcj there is no pointer position for the cursor hit tests, so the event is
            // declined.
            if (mtqcj == null)
            {
                return false;
            }

            bool bHandled = false;

            bool bDropAllowed = false;
            bool bDropDenied = false;
            if (m_listXAxes != null)
            {
                foreach (AxisX ax in m_listXAxes)
                {
                    // The axis held in mtxnj is skipped only while its own mtwlw state is zero;
                    // once it has a state, it gets the event like the others.
                    if (mtxnj == ax && ax.mtwlw == 0)
                    {
                        continue;
                    }
                    ax.muegv(eventArgs, eventType, jjkro.mttmw, true, bState, false);

                    // Each axis votes on the drop. It accepts only if it allows series drag-drop,
                    // its mudfw equals peyju.mudhk, and it is not the series' current axis mtwmv.
                    // bDropAllowed is tested first below, so one accepting axis outweighs any
                    // number of rejecting ones.
                    if (mtxni.mtsbb is SeriesBaseXY)
                    {
                        SeriesBaseXY ser = mtxni.mtsbb as SeriesBaseXY;
                        if (ser.mtwlw == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (ax.m_bAllowSeriesDragDrop && ax.mudfw == AxisXYBase.peyju.mudhk && ax != ser.mtwmv)
                            {
                                bDropAllowed = true;
                            }
                            else
                            {
                                bDropDenied = true;
                            }
                        }
                    }

                    // Any non-zero state claims the event. Later axes overwrite mtxni.mtsbb, so
                    // the last such axis in list order is kept.
                    if (ax.mtwlw != 0)
                    {
                        mtxni.mtsbb = ax;
                        bHandled = true;
                        // A non-zero mucpz or an active drag also raises the map's mublj flag.
                        // This happens only when a map exists.
                        if (ax.mucpz != 0 || ax.mtwlw == UserInteractiveObject.InteractionState.Drag)
                        {


                            if (m_map != null)
                            {
                                m_map.mublj = true;
                            }
                        }
                    }
                }
            }
            if (bDropAllowed)
            {
                SetChartCursor(MouseCursors.Hand);
                bHandled = true;
            }
            else if (bDropDenied)
            {
                // The stored pointer position is truncated to whole pixels for the IsPositionOver
                // hit tests.
                Double2 pointerPos = mtqcj.mtutn;
                int xint = (int)pointerPos.X;
                int yint = (int)pointerPos.Y;

                // A constant line under the pointer gets the split cursor, and a band chooses its
                // own. Neither case changes bHandled.
                if (mtxni.mtsbb is ConstantLine)
                {
                    bool bOver = mtqcj.IsPositionOver(xint, yint);
                    if (bOver)
                    {
                        SetChartCursor(MouseCursors.HSplit);
                    }
                }
                else if (mtxni.mtsbb is Band)
                {
                    bool bOver = mtqcj.IsPositionOver(xint, yint);
                    if (bOver)
                    {
                        (mtxni.mtsbb as Band).SetProperCursor();
                    }
                }
                else
                {
                    // Any other dragged object shows the No cursor. A series is the exception: it
                    // shows that cursor only when its dragging is disabled.
                    UserInteractiveObject interactiveObject = mtxni.mtsbb as UserInteractiveObject;

                    if (interactiveObject != null)
                    {
                        if (interactiveObject.mtwlw == UserInteractiveObject.InteractionState.Drag)
                        {
                            if (interactiveObject is SeriesBaseXY)
                            {
                                if ((interactiveObject as SeriesBaseXY).m_bDisableDragging)
                                {
                                    SetChartCursor(MouseCursors.No);
                                }
                            }
                            else
                            {
                                SetChartCursor(MouseCursors.No);
                            }
                        }
                    }

                }
            }

            return bHandled;
        }

        #endregion

        #region Mouse - wheel.

        /// <summary>
        /// Works in two stages. First, the configured wheel action may pan or zoom individual axes
        /// under the pointer. Then the view-wide zoom runs, driven by the WheelZooming mode, the
        /// modifier flags and the aspect-ratio setting. The first stage returns early only in the
        /// single-axis modes.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (mtqcj == null || m_zoomPanOptions == null)
            {
                return false;
            }

            // The converted pixel point is written back to mtqcj.mtutn, and the view-wide zoom
            // below reads it again from there.
            PointInt pnti = jjkrh.mttld(mtqcj.mtvgo(eventArguments, false), jjkrs.mtrvz);
            mtqcj.mtutn = new Double2(pnti.X, pnti.Y);


            #region MouseWheelAction - Pan/Zoom.

            // Pan and Zoom act only on the axis under the pointer and return after the first hit.
            // PanAll and ZoomAll act on every eligible axis whenever the pointer is over any axis
            // of that list. For example, PanAll gives bPanAny true and bPanIndividual false.
            if (m_zoomPanOptions.m_mouseWheelAction != AxisWheelAction.None)
            {
                bool bPanIndividual = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan;
                bool bZoomIndividual = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom;
                bool bPanAny = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Pan || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.PanAll;
                bool bZoomAny = m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.Zoom || m_zoomPanOptions.m_mouseWheelAction == AxisWheelAction.ZoomAll;

                int x = pnti.X;
                int y = pnti.Y;
                // A positive delta means zoom in; the same flag is passed to the pan as the
                // wheel-up direction.
                bool bZoomIn = 0.0 < eventArguments.Delta;
                // This first pass only finds out whether the pointer lies on any visible,
                // interactive Y axis. The All modes need that answer before acting on every axis.
                bool bOverAnyY = false;
                if (m_listYAxes != null)
                {
                    foreach (AxisY ax in m_listYAxes)
                    {
                        if (ax.m_bVisible && ax.m_bUserInteraction)
                        {
                            if (ax.muelf(x, y))
                            {
                                bOverAnyY = true;
                                break;
                            }
                        }
                    }
                }

                if (m_listYAxes != null)
                {
                    foreach (AxisY ax in m_listYAxes)
                    {
                        if (ax.m_bVisible == false)
                        {
                            continue;
                        }

                        if (ax.m_bUserInteraction == false)
                        {
                            continue;
                        }
                        if (bPanAny == true && ax.m_bPanningEnabled == true)
                        {
                            // Reads as: act when (individual mode and over this axis) or (All mode
                            // and over any Y axis). The continue also skips the zoom test for this
                            // axis. That loses nothing, because one wheel action value never makes
                            // both bPanAny and bZoomAny true.
                            if ((bPanIndividual == false || ax.muelf(x, y) == false) && (bPanIndividual == true || bOverAnyY == false))
                            {
                                continue;
                            }
                            else
                            {
                                OnMouseWheelPanAxis(bZoomIn, ax);
                                mtxni.mtsbb = ax;
                                if (bPanIndividual)
                                {
                                    return true;
                                }
                            }
                        }
                        if (bZoomAny == true && ax.m_bZoomingEnabled == true)
                        {
                            if ((bZoomIndividual == true && ax.muelf(x, y)) || (bZoomIndividual == false && bOverAnyY == true))
                            {
                                // Y axes can sit in separate graph segments, so the segment top
                                // and height are fetched. They are used to turn the pointer's
                                // pixel y into the value that stays fixed during the zoom.
                                float gstop;
                                float gsheight;
                                ax.GetGraphSegmentTopAndHeight(out gstop, out gsheight);
                                double yValue = ax.mucxh(y, gstop, gsheight);
                                OnMouseWheelZoomAxis(bZoomIn, ax, y, yValue, gstop, gsheight);
                                mtxni.mtsbb = ax;
                                if (bZoomIndividual)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                // X axes are reached only when no single-axis Y action returned. In the All modes
                // both lists are walked, and each acts only when the pointer is over one of its
                // own axes.
                bool bOverAnyX = false;
                if (m_listXAxes != null)
                {
                    foreach (AxisX ax in m_listXAxes)
                    {
                        if (ax.m_bVisible && ax.m_bUserInteraction)
                        {
                            if (ax.muelf(x, y))
                            {
                                bOverAnyX = true;
                                break;
                            }
                        }
                    }
                }
                if (m_listXAxes != null)
                {
                    foreach (AxisX ax in m_listXAxes)
                    {
                        if (ax.m_bVisible == false)
                        {
                            continue;
                        }

                        if (ax.m_bUserInteraction == false)
                        {
                            continue;
                        }
                        if (bPanAny == true && ax.m_bPanningEnabled == true)
                        {
                            if ((bPanIndividual == false || ax.muelf(x, y) == false) && (bPanIndividual == true || bOverAnyX == false))
                            {
                                continue;
                            }
                            else
                            {
                                OnMouseWheelPanAxis(bZoomIn, ax);
                                mtxni.mtsbb = ax;
                                if (bPanIndividual)
                                {
                                    return true;
                                }
                            }
                        }
                        if (bZoomAny == true && ax.m_bZoomingEnabled == true)
                        {
                            if ((bZoomIndividual == true && ax.muelf(x, y)) || (bZoomIndividual == false && bOverAnyX == true))
                            {
                                // The X overload receives just the pointer x; it derives the
                                // anchor value and plot width itself.
                                OnMouseWheelZoomAxis(bZoomIn, ax, x);
                                mtxni.mtsbb = ax;
                                if (bZoomIndividual)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

            }

            #endregion



            #region Normal Mouse - wheel zooming.

            // Also reached after All-mode actions, since only the single-axis modes return early.
            // The base handler's result is not used.
            base.WheelScrolled(eventArguments, chart);

            double zf = m_zoomPanOptions.m_dZoomFactor;

            // The mtvhu flag set is handed to mtxyx. The same set is tested below for the mttmz
            // and mttmy bits, which gate bShiftZoom and bCtrlZoom.
            jjkrp eMouseButton = mtqcj.mtvhu();
            mtxyx(eMouseButton);

            // Any aspect mode other than Free forces both directions to zoom together further
            // down. That overrides both the wheel-zooming mode and the modifier flags.
            bool bAspectFixed = false;
            if (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != AspectRatioFixing.Free)
            {
                bAspectFixed = true;
            }

            bool bShiftZoom = (m_zoomPanOptions.m_bShiftEnabled == true && (mtqcj.mtvhu() & jjkrp.mttmz) != 0);
            bool bCtrlZoom = (m_zoomPanOptions.m_bCtrlEnabled == true && (mtqcj.mtvhu() & jjkrp.mttmy) != 0);

            // The view-wide zoom needs wheel zooming switched on, mtqcj.mturx null and a non-zero
            // delta; otherwise the method returns false.
            if ((m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.None) && (mtqcj.mturx == null) && eventArguments.Delta != 0)
            {


                bool bZoomX = (bAspectFixed == false && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Horizontal || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical));
                // With only the mttmy-gated flag, X zoom is dropped; with only the mttmz-gated
                // flag, Y zoom is dropped. Both or neither leave the mode's choice unchanged.
                if (bCtrlZoom == true && bShiftZoom == false)
                {
                    bZoomX = false;
                }
                bool bZoomY = (bAspectFixed == false && (m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.Vertical || m_zoomPanOptions.m_mouseWheelZooming == WheelZooming.HorizontalAndVertical));

                if (bCtrlZoom == false && bShiftZoom == true)
                {
                    bZoomY = false;
                }

                PointInt pointInt1 = jjkrh.mttld(mtqcj.mtutn, jjkrs.mtrvz);


                if (bAspectFixed == true)
                {
                    bZoomX = true;
                    bZoomY = true;
                }


                // If no axis at all has zooming enabled, nothing is zoomed and false is returned.
                if (IsAnyAxisZoomingEnabled())
                {
                    if (eventArguments.Delta > 0)
                    {
                        // Example: zf 1 and delta 120 give 1.12. The factor caps at 8, which takes
                        // delta 7000 at zf 1.
                        double zoomInFactor = 1 + zf * eventArguments.Delta / 1000.0;
                        if (zoomInFactor > 8)
                        {
                            zoomInFactor = 8;
                        }
                        mtyau(pointInt1, zoomInFactor, bZoomX, bZoomY, false, true);
                        mtxmr = ngahh.mttov;
                        return mtxxi;
                    }
                    else if (eventArguments.Delta < 0)
                    {

                        // Example: zf 1 and delta -120 give 0.88, which is not the reciprocal of
                        // 1.12, so an in-out pair leaves about 98.6% of the zoom. The floor 0.125
                        // is reached at delta -875 with zf 1.
                        double zoomOutFactor = 1 - zf * (-eventArguments.Delta) / 1000.0;
                        if (zoomOutFactor < 0.125) { zoomOutFactor = 0.125; }
                        mtyau(pointInt1, zoomOutFactor, bZoomX, bZoomY, false, true);
                        // After zooming, mtxmr is reset to mttov, and the result comes from mtxxi
                        // rather than a fixed true.
                        mtxmr = ngahh.mttov;
                        return mtxxi;
                    }
                }

            }

            #endregion

            return false;
        }


        /// <summary>
        /// Tests only the zooming flag; it does not look at visibility or user-interaction
        /// settings.
        /// </summary>
        private bool IsAnyAxisZoomingEnabled()
        {
            if (m_listXAxes != null)
            {
                foreach (AxisX ax in m_listXAxes)
                {
                    if (ax.m_bZoomingEnabled)
                    {
                        return true;
                    }
                }
            }
            if (m_listYAxes != null)
            {
                foreach (AxisY ax in m_listYAxes)
                {
                    if (ax.m_bZoomingEnabled)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Shifts the range by one step in the wheel direction. Wheel up gives -1, and a reversed
        /// axis flips it. Linear axes move 1% of the range or of the plot width; log axes move by
        /// two powers of the base. mucua receives the range as it was before the change.
        /// </summary>
        private void OnMouseWheelPanAxis(bool bWheelUp, AxisBase axis)
        {
            int direction = bWheelUp ? -1 : 1;
            if (axis is AxisXYBase)
            {
                if ((axis as AxisXYBase).m_bReversed)
                {
                    direction = -direction;
                }
            }
            if (axis.m_scaleType == AxisScale.Linear)
            {
                double range = axis.m_dMaximum - axis.m_dMinimum;
                double oldMinimum = axis.m_dMinimum;
                double oldMaximum = axis.m_dMaximum;
                AxisX axisX = axis as AxisX;
                double newMinimum;
                double newMaximum;
                // When muddt holds, the shift is computed in pixels. Example: mturc 800 with
                // margins 50 and 30 gives 718 pixels. Multiplying by direction and dividing by 100
                // truncates to 7 or -7, so the new ends are read at pixels 57 and 777.
                if (axisX != null && axisX.muddt())
                {
                    int shift = direction * ((mtqcj.mturc - m_iMarginLeft) - m_iMarginRight - 2) / 100;
                    newMinimum = axisX.muden(m_iMarginLeft + shift);
                    newMaximum = axisX.muden(mtqcj.mturc - m_iMarginRight + shift);
                }
                else
                {
                    // Example: range 0 to 100 with wheel down, not reversed, becomes 1 to 101; the
                    // width stays 100.
                    newMinimum = axis.m_dMinimum + direction * range / 100.0;
                    newMaximum = newMinimum + range;
                }
                axis.SetRange(newMinimum, newMaximum);
                axis.mucua(oldMinimum, oldMaximum);
                return;
            }
            // Example: base 10 with direction 1 gives a factor of 100, so 1 to 1000 becomes 100 to
            // 100000.
            double factor = Math.Pow(axis.m_dLogBase, direction * 2.0);
            double logMinimum = axis.m_dMinimum * factor;
            double logMaximum = axis.m_dMaximum * factor;
            // If the new minimum drops below m_dZeroLogClamp, only m_dMinimum is set to the clamp.
            // SetRange and mucua are skipped, and the maximum stays unchanged.
            if (logMinimum < axis.m_dZeroLogClamp)
            {
                axis.m_dMinimum = axis.m_dZeroLogClamp;
                return;
            }
            // An overflowing end leaves the range untouched.
            if (double.IsInfinity(logMinimum) || double.IsInfinity(logMaximum))
            {
                return;
            }
            double previousMinimum = axis.m_dMinimum;
            double previousMaximum = axis.m_dMaximum;
            axis.SetRange(logMinimum, logMaximum);
            axis.mucua(previousMinimum, previousMaximum);
        }

        /// <summary>
        /// Zooms an X axis around the value under pixel coordX, so that value keeps its screen
        /// position. Zoom in divides the span by m_dZoomFactor, and zoom out multiplies it. A NaN
        /// anchor value leaves the range unchanged.
        /// </summary>
        private void OnMouseWheelZoomAxis(bool bZoomIn, AxisX axis, int coordX)
        {
            double zoomFactor = this.m_zoomPanOptions.m_dZoomFactor;
            double xVal = 0.0;
            axis.CoordToValue(coordX, out xVal, true, false);
            if (axis.m_scaleType == AxisScale.Linear)
            {
                if (!double.IsNaN(xVal))
                {
                    // diff is the plot width in pixels; leftPart and rightPart are the pointer's
                    // pixel distances from the plot's left and right edges.
                    int diff = this.mtqcj.mturc - this.m_iMarginRight - this.m_iMarginLeft;
                    int leftPart = coordX - this.m_iMarginLeft;
                    int rightPart = (this.mtqcj.mturc - this.m_iMarginRight) - coordX;
                    // Example for this pixel-based branch: margin 50, diff 700 and coordX 400 give
                    // parts of 350 each. Zooming in by 2 gives newWidth 350, so the new ends are
                    // read at pixels 225 and 575.
                    if (axis.mudds(0))
                    {
                        double newWidth = bZoomIn ? ((1.0 / zoomFactor) * diff) : (zoomFactor * diff);
                        int coordMin = (int)(coordX - ((newWidth * leftPart) / ((double)diff)));
                        // Each end uses its own pixel share, so the pointer coordinate stays
                        // fixed.
                        int coordMax = (int)(coordX + ((newWidth * rightPart) / ((double)diff)));
                        double valueMin;
                        axis.CoordToValue(coordMin, out valueMin, true, false);
                        double valueMax;
                        axis.CoordToValue(coordMax, out valueMax, true, false);
                        // If either end converts to NaN, no range is set. Because a reversed axis
                        // converts to descending values, the two ends are ordered before SetRange.
                        if (!double.IsNaN(valueMin) && !double.IsNaN(valueMax))
                        {
                            if (valueMin < valueMax)
                            {
                                axis.SetRange(valueMin, valueMax);
                                return;
                            }
                            axis.SetRange(valueMax, valueMin);
                            return;
                        }
                    }
                    else
                    {
                        // Example: range 100, xVal 40 and equal parts, zooming in by 2, give
                        // newRange 50 and a new range of 15 to 65.
                        double range = axis.m_dMaximum - axis.m_dMinimum;
                        double newRange = bZoomIn ? ((1.0 / zoomFactor) * range) : (zoomFactor * range);
                        // On a reversed axis larger values lie to the left, so the right-hand
                        // pixel share sets the distance below xVal and the left share the distance
                        // above.
                        if (axis.m_bReversed)
                        {
                            axis.SetRange(xVal - (((newRange * rightPart) / ((double)diff))), xVal + (((newRange * leftPart) / ((double)diff))));
                        }
                        else
                        {
                            axis.SetRange(xVal - (((newRange * leftPart) / ((double)diff))), xVal + (((newRange * rightPart) / ((double)diff))));
                        }
                    }
                }
                return;
            }
            // For non-linear scales the pixel distances are scaled and converted back to values,
            // so equal screen fractions are kept on the log scale. A reversed axis gets the ends
            // swapped.
            if (!double.IsNaN(xVal))
            {
                int leftPart = coordX - this.m_iMarginLeft;
                int rightPart = (this.mtqcj.mturc - this.m_iMarginRight) - coordX;
                double pnp = bZoomIn ? (1.0 / zoomFactor) : zoomFactor;
                double leftDistance = pnp * leftPart;
                double rightDistance = pnp * rightPart;
                double valueLeft;
                axis.CoordToValue(coordX - ((int)leftDistance), out valueLeft, false, false);
                double valueRight;
                axis.CoordToValue(coordX + ((int)rightDistance), out valueRight, false, false);
                if (axis.m_bReversed)
                {
                    axis.SetRange(valueRight, valueLeft);
                    return;
                }
                axis.SetRange(valueLeft, valueRight);
            }
        }

        /// <summary>
        /// Zooms a Y axis around valueY at pixel coordY inside its graph segment. topPart and
        /// bottomPart are the pixel distances to the segment's top and bottom edges.
        /// </summary>
        private void OnMouseWheelZoomAxis(bool bZoomIn, AxisY axis, float coordY, double valueY, float segmentTop, float segmentHeight)
        {
            double zoomFactor = this.m_zoomPanOptions.m_dZoomFactor;
            double topPart = coordY - segmentTop;
            double bottomPart = (segmentTop + segmentHeight) - coordY;
            if (axis.m_scaleType == AxisScale.Linear)
            {
                double range = axis.m_dMaximum - axis.m_dMinimum;
                double newRange = bZoomIn ? ((1.0 / zoomFactor) * range) : (zoomFactor * range);
                if (axis.m_bReversed)
                {
                    axis.SetRange(valueY - ((newRange * topPart) / ((double)segmentHeight)), valueY + ((newRange * bottomPart) / ((double)segmentHeight)));
                }
                else
                {
                    // Unreversed values grow upward, so the bottom share lies below valueY.
                    // Example: segment top 100 and height 400 with coordY 200 give parts of 100
                    // and 300. Range 80 zoomed in by 2 gives 40, so valueY 50 yields 20 to 60.
                    axis.SetRange(valueY - ((newRange * bottomPart) / ((double)segmentHeight)), valueY + ((newRange * topPart) / ((double)segmentHeight)));
                }
            }
            else
            {
                // Log branch: both distances are scaled in pixels, and the new ends are read back
                // through mucxh. The pair is swapped on a reversed axis.
                double scale = bZoomIn ? (1.0 / zoomFactor) : zoomFactor;
                double topDistance = scale * topPart;
                double bottomDistance = scale * bottomPart;
                double valueTop = axis.mucxh((float)(coordY - topDistance), segmentTop, segmentHeight);
                double valueBottom = axis.mucxh((float)(coordY + bottomDistance), segmentTop, segmentHeight);
                if (axis.m_bReversed)
                {
                    axis.SetRange(valueTop, valueBottom);
                }
                else
                {
                    axis.SetRange(valueBottom, valueTop);
                }
            }
        }




        #endregion

        /// <summary>
        /// Handles the eventhandling when mouse moves over the Map.
        /// </summary>
        /// <param name="eventArguments">The event arguments.</param>
        /// <returns>
        /// True if view reacted to the event and chart control should refresh, otherwise false.
        /// </returns>
        private bool OnUserInteractiveDeviceOverMap(UserInteractiveDeviceEventArgs eventArguments)
        {
            // Finds the map line or region under the pointer and sets the map's hover state. It
            // returns true when a new item is hit or the hovered item changes, which includes
            // moving off an item.
            if (mtqcj == null || m_map == null)
            {
                return false;
            }

            // The previous hover item is kept and the current one cleared first. The early returns
            // below therefore leave m_map.mublr null.
            MapItem mapItem1 = m_map.mublr;
            m_map.mublr = null;

            Double2 doublePoint2 = mtqcj.mtutn;

            int x = (int)doublePoint2.X;

            int y = (int)doublePoint2.Y;

            if (!m_map.m_bMouseInteraction)
            {
                return false;
            }
            // A pointer inside the margins, outside the plot area, is ignored.
            if ((x < m_iMarginLeft) || (this.mtqcj.mturc - m_iMarginRight < x) || (y < m_iMarginTop) || (this.mtqcj.mturb - m_iMarginBottom < y))
            {
                return false;
            }
            // Only non-Individual map types are hit-tested. mtxxy is indexed with the same i as
            // mtxxx, so it must have at least as many entries.
            if ((m_map.m_mapType != Map.MapType.Individual) && (mtxxx != null))
            {
                float pointX = x;
                float pointY = y;
                for (int i = 0; i < mtxxx.Length; i++)
                {
                    if ((this.mtxxx[i] == null) && (this.mtxxy[i] == null))
                    {
                        continue;
                    }

                    // Within each layer index, lines are tested before regions, and the first hit
                    // in layer order wins and returns.
                    if (mtxxy[i] != null)
                    {
                        for (int lineCount = mtxxy[i].Length, lineIndex = 0; lineIndex < lineCount; lineIndex++)
                        {
                            Line line = mtxxy[i][lineIndex];

                            if (line != null && line.mtypg != null)
                            {
                                for (int j = line.mtypg.Length, k = 0; k < j; k++)
                                {
                                    // A line counts as hit if any of its mtypg parts passes mueay
                                    // at the pointer, and only if the map has a layer at index i.
                                    if ((mtqcj.m_rd.mueay(line.mtypg[k], pointX, pointY)) && (this.m_map.mubla[i] != null))
                                    {
                                        m_map.mublr = line;

                                        m_map.m_iMouseOverMapItemLayer = i;
                                        m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, i);
                                        this.m_map.mubls = this.m_map.mubla[i];

                                        bool bFillVisible = false;
                                        bool bLineVisible = false;
                                        // Fill and line visibility come from the layer type's
                                        // option group. River and Road take only a line flag,
                                        // based on their draw style.
                                        switch (m_map.mubls.m_layerType)
                                        {
                                            case MapLayer.LayerType.Lake:
                                                bFillVisible = m_map.m_lakeOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_lakeOptions.m_bShowLine;
                                                break;
                                            case MapLayer.LayerType.Land:
                                                bFillVisible = m_map.m_landOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_landOptions.m_bShowLine;
                                                break;
                                            case MapLayer.LayerType.River:
                                                bLineVisible = ((m_map.mubls as LineLayer).m_lineDrawStyle != Map.DrawStyle.None);
                                                break;
                                            case MapLayer.LayerType.Road:
                                                bLineVisible = ((m_map.mubls as LineLayer).m_lineDrawStyle != Map.DrawStyle.None);
                                                break;
                                            case MapLayer.LayerType.Other:
                                                bFillVisible = m_map.m_otherOptions.m_bFillVisible;
                                                bLineVisible = m_map.m_otherOptions.m_bShowLine;
                                                break;
                                        }
                                        // An Individual line draw style on a region or line layer
                                        // forces the line flag on, whatever the option group says.
                                        if (m_map.mubls is RegionLayer)
                                        {
                                            if ((m_map.mubls as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                            {
                                                bLineVisible = true;
                                            }
                                        }
                                        else if (m_map.mubls is LineLayer)
                                        {
                                            if ((m_map.mubls as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
                                            {
                                                bLineVisible = true;
                                            }
                                        }

                                        this.m_map.mublt = bFillVisible;
                                        this.m_map.mublu = bLineVisible;

                                        mtxni.mtsbb = line;
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                    if (mtxxx[i] != null)
                    {
                        for (int itemCount = mtxxx[i].Length, itemIndex = 0; itemIndex < itemCount; itemIndex++)
                        {
                            Region region = this.mtxxx[i][itemIndex] as Region;

                            // A region is rejected cheaply by its drawn bounding box before its
                            // rectangles and its mubrw shape are tested.
                            if (region == null || region.DrawMinX > pointX || pointX > region.DrawMaxX || region.DrawMinY > pointY || pointY > region.DrawMaxY || region.mubry == null)
                            {
                                continue;
                            }

                            RectangleRD[] rects = region.mubry;

                            for (int j = 0; j < rects.Length; j++)
                            {
                                RectangleRD rect = rects[j];
                                if (((rect.Left <= pointX) && (pointX <= rect.Right)) && ((rect.Top <= pointY) && (pointY <= rect.Bottom)) && (this.mtqcj.m_rd.mueay(region.mubrw, pointX, pointY)) && (this.m_map.mubla[i] != null))
                                {
                                    m_map.mublr = region;

                                    m_map.m_iMouseOverMapItemLayer = i;
                                    m_map.SetCurrentValue(Map.UserInteractiveDeviceOverMapItemLayerProperty, i);
                                    this.m_map.mubls = this.m_map.mubla[i];
                                    bool flag1 = false;
                                    bool flag2 = false;
                                    // This switch has no River or Road cases, so for those layer
                                    // types both flags stay false unless the Individual style sets
                                    // the line flag.
                                    switch (this.m_map.mubls.m_layerType)
                                    {
                                        case MapLayer.LayerType.Lake:
                                            flag1 = this.m_map.m_lakeOptions.m_bFillVisible;
                                            flag2 = this.m_map.m_lakeOptions.m_bShowLine;
                                            break;

                                        case MapLayer.LayerType.Land:
                                            flag1 = this.m_map.m_landOptions.m_bFillVisible;
                                            flag2 = this.m_map.m_landOptions.m_bShowLine;
                                            break;
                                        case MapLayer.LayerType.Other:
                                            flag1 = this.m_map.m_otherOptions.m_bFillVisible;
                                            flag2 = this.m_map.m_otherOptions.m_bShowLine;
                                            break;
                                    }
                                    if (this.m_map.mubls is RegionLayer)
                                    {
                                        if ((this.m_map.mubls as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual) { flag2 = true; }
                                    }
                                    else if (this.m_map.mubls is LineLayer && (this.m_map.mubls as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual) { flag2 = true; }
                                    this.m_map.mublt = flag1;
                                    this.m_map.mublu = flag2;

                                    mtxni.mtsbb = region;
                                    return true;
                                }
                            }
                        }
                    }
                }
            }



            // Nothing was hit. A change from the previous item, such as leaving an item, is still
            // reported so the stored object becomes null.
            if (mapItem1 != m_map.mublr)
            {
                mtxni.mtsbb = m_map.mublr;
                return true;
            }
            return false;
        }

        #endregion

        #endregion


        #region Interface methods.


        #region Internal.


        #region Data - handling.

        /// <summary>
        /// True whenever mtxmr holds a non-zero underlying enum value.
        /// </summary>
        internal override bool muehj()
        {
            return (uint)(int)mtxmr != 0u;
        }
        #endregion


        #region Interactive functions.


        #region Panning & zooming.

        /// <summary>
        /// Returns at once when both deltas are zero. Otherwise it collects the axes to pan without
        /// storing a start state, then steps mtxmr through mtxmw, mtxmx and mtxmy around mtxze,
        /// mtyaa, mtyab, mtyai and mtyac. When mtxxj is set, mtyai and mtyac are skipped. mtyai
        /// receives new lists holding the same axes, so it cannot alter the collected ones. mtxmr
        /// always ends at mttov.
        /// </summary>
        [Description("Pan the view.")]
        public void Pan(int deltaX, int deltaY)
        {
            if (deltaX == 0 && deltaY == 0)
            {
                return;
            }
            List<AxisX> listXPanned = new List<AxisX>(1);
            List<AxisY> listYPanned = new List<AxisY>(1);
            CollectPanAxes(listXPanned, listYPanned);
            mtxmr = ngahh.mtxmw;
            mtxze();
            mtxmr = ngahh.mtxmx;
            mtyaa(deltaX, deltaY, listXPanned, listYPanned, false);
            mtyab();
            if (!mtxxj)
            {
                mtyai(new List<AxisX>(listXPanned), new List<AxisY>(listYPanned));
                mtxmr = ngahh.mtxmy;
                mtyac();
            }
            mtxmr = ngahh.mttov;
        }

        /// <summary>
        /// Pan the view by touch.
        /// </summary>
        [Description("Pan the view by touch.")]
        internal void PanByTouch(int x, int y, int deltaX, int deltaY, bool bTouch, List<AxisX> listXPanned, List<AxisY> listYPanned)
        {
            if (deltaX == 0 && deltaY == 0)
            {
                return;
            }
            // The touch position is divided by mtqcj.mtuui before the graph-area test, so touches
            // outside the plot pan nothing.
            if (!IsPositionOverGraphArea((int)(x / this.mtqcj.mtuui), (int)(y / this.mtqcj.mtuui)))
            {
                return;
            }
            // Unlike Pan, this skips CollectPanAxes and mtxze and uses the caller's axis lists.
            // mtxmw is overwritten at once by mtxmx, and true is passed as mtyaa's last argument.
            this.mtxmr = ngahh.mtxmw;
            this.mtxmr = ngahh.mtxmx;
            this.mtyaa(deltaX, deltaY, listXPanned, listYPanned, true);
            this.mtyab();
            if (!this.mtxxj)
            {
                this.mtyai(new List<AxisX>(listXPanned), new List<AxisY>(listYPanned));
                this.mtxmr = ngahh.mtxmy;
                this.mtyac();
            }
            this.mtxmr = ngahh.mttov;
        }


        /// <summary>
        /// Collects the axes to be panned and optionally stores their ranges and the start position.
        /// </summary>
        internal void CollectPanAxes(List<AxisX> listXPanned, List<AxisY> listYPanned, bool bStoreStart = false, int startX = 0, int startY = 0)
        {
            // The lists are only appended to, never cleared. If mtxws or mtxwr is set, only those
            // axes are added, whatever their panning flag. Otherwise every axis with panning
            // enabled is added.
            if (bStoreStart) { mtxzd(startX, startY, bStoreStart); }

            if (mtxws != null || mtxwr != null)
            {
                if (mtxws != null)
                {
                    // With bStoreStart, each axis keeps its current range in mudgc and mudgd and
                    // the start point in mtwmb and mtwmc.
                    if (bStoreStart == true)
                    {
                        mtxws.mudgc = mtxws.m_dMinimum;
                        mtxws.mudgd = mtxws.m_dMaximum;
                        mtxws.mtwmb = startX;
                        mtxws.mtwmc = startY;
                    }

                    listXPanned.Add(mtxws);
                }
                if (mtxwr != null)
                {

                    if (bStoreStart == true)
                    {
                        mtxwr.mudgc = mtxwr.m_dMinimum;
                        mtxwr.mudgd = mtxwr.m_dMaximum;
                        mtxwr.mtwmb = startX;
                        mtxwr.mtwmc = startY;
                    }
                    listYPanned.Add(mtxwr);
                }
            }
            else
            {
                if (m_listXAxes != null)
                {
                    foreach (AxisX ax in m_listXAxes)
                    {
                        if (bStoreStart == true)
                        {
                            // The full-list path also copies the range into mucsj and mucsk. Start
                            // state is stored for every axis here, even those later left out
                            // because panning is disabled.
                            ax.mudgc = ax.m_dMinimum;
                            ax.mudgd = ax.m_dMaximum;

                            ax.mucsj = ax.m_dMinimum;
                            ax.mucsk = ax.m_dMaximum;
                            ax.mtwmb = startX;
                            ax.mtwmc = startY;

                        }
                        if (ax.m_bPanningEnabled == true)
                        {
                            listXPanned.Add(ax);
                        }
                    }
                }
                if (m_listYAxes != null)
                {
                    foreach (AxisY ax in m_listYAxes)
                    {
                        if (bStoreStart == true)
                        {
                            ax.mudgc = ax.m_dMinimum;
                            ax.mudgd = ax.m_dMaximum;

                            ax.mucsj = ax.m_dMinimum;
                            ax.mucsk = ax.m_dMaximum;
                            ax.mtwmb = startX;
                            ax.mtwmc = startY;
                        }
                        if (ax.m_bPanningEnabled == true)
                        {
                            listYPanned.Add(ax);
                        }
                    }
                }
            }
        }

        #endregion


        #endregion
        #endregion
        #endregion
    }
}

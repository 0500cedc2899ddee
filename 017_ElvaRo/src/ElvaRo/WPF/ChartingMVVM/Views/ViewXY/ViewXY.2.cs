/*
 * Handles a pointing-device button release for the XY view by passing it, in a fixed order, to the
 * title, scroll bars, legend boxes, annotations, axis titles and units, cursors, axes, and chart
 * and series event markers. The state in mtxmr picks the path: the hit chain through cursors, axes
 * and markers runs only in ngahh.mttov, ngahh.mtxmt applies a pending zoom from the mouse-down
 * point, and ngahh.mtxmx notifies m_map. Every handler shares two ref flags: bNotBlock, which
 * starts true and turns false once an object has claimed the release, and bLightRedraw, which ends
 * up as the return value. The private helpers each walk one collection from last to first and hand
 * each visible item to HandleDeviceButtonUpAction with those flags.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region Device Events

        /// <summary>
        /// Returns false at once when mtqcj is null. Otherwise it returns true early on a legend
        /// hit, a series drop or a redraw request, and else returns the accumulated bLightRedraw.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (mtqcj == null)
                return false;

            // bOverGraph is the negation of m_bUserInteractiveDeviceIsOverGraph and is passed
            // unchanged to every handler below.
            var bOverGraph = !m_bUserInteractiveDeviceIsOverGraph;
            // As the axis loop shows, bNotBlock false means an earlier object has already claimed
            // this release; bLightRedraw collects whether anything asked for a repaint.
            var bNotBlock = true;
            var bLightRedraw = false;

            #region Device settings

            // While mtxmr is ngahh.mtxmt, the title, legends and every title-like item are
            // skipped, so in that state the release reaches only the scroll bars and the zoom
            // branch at the end.
            if (mtxmr != ngahh.mtxmt)
            {
                if (mtqcj.m_title != null && mtqcj.m_title.m_bVisible && mtqcj.m_title.m_bUserInteraction)
                    HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, mtqcj.m_title);
            }
            // Scroll bars get the release in every state, including ngahh.mtxmt.
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw);

            // The position is truncated to whole pixels. iX and iY serve as the legend hit point,
            // as the drop point passed to mucou and as the zoom end point, where mtxzp may move
            // them.
            var location = mtqcj.mtutn;
            var iX = (int)location.X;
            var iY = (int)location.Y;

            #endregion Device settings

            #region Legend box

            if (mtxmr != ngahh.mtxmt)
            {
                if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
                {
                    // Legend boxes are visited from last to first, so where boxes overlap the
                    // later one in the list is tested first and can end the method with true.
                    for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                    {
                        LegendBoxXY legend = m_listLegendBoxes[i];
                        if (legend != null && legend.m_bVisible)
                        {
                            if (legend.m_bUserInteraction)
                            {
                                // The bounds are inclusive, so a point lying exactly on Right or
                                // Bottom of mtxfx still counts as inside.
                                if (iX >= legend.mtxfx.X && iX <= legend.mtxfx.Right && iY >= legend.mtxfx.Y && iY <= legend.mtxfx.Bottom)
                                {
                                    // The series list is fetched only when the point lies inside
                                    // this legend.
                                    var series = GetAll2DSeries();

                                    // Reset last states
                                    legend.mtxgc = null;
                                    // Both fields are cleared before the hit tests, so a non-null
                                    // mtxgb after a hit can only have been set during this
                                    // release's tests.
                                    legend.mtxgb = null;

                                    if (legend.m_bShowCheckboxes == true)
                                    {
                                        // The first series whose legend entry reports a hit ends
                                        // the whole method, and later series are not tested.
                                        foreach (SeriesBaseXY s in series)
                                        {
                                            if (((LegendBoxObject)s).mtxkn(iX, iY, legend, this))
                                            {
                                                if (legend.mtxgb != null)
                                                {
                                                    // The field and the dependency property are both
                                                    // updated. SetCurrentValue keeps any binding on
                                                    // VisibleProperty instead of replacing it with a
                                                    // local value.
                                                    s.m_bVisible = !s.m_bVisible;
                                                    s.SetCurrentValue(SeriesBaseXY.VisibleProperty, s.m_bVisible);
                                                }

                                                // mtybe() runs for bar series on any hit, even
                                                // without a toggle, and every hit series has its
                                                // draw data freed before the release is reported as
                                                // handled.
                                                if (s is ElvaRo.WPF.ChartingMVVM.SeriesXY.BarSeries)
                                                    mtybe();

                                                s.FreeDrawData(false);
                                                return true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without checkboxes, series entries are tested with mtxko
                                        // only when m_bMoveFromSeriesTitle is false, and a hit
                                        // returns true at once.
                                        if (legend.m_bMoveFromSeriesTitle == false)
                                            foreach (SeriesBaseXY s in series)
                                            {
                                                if (((LegendBoxObject)s).mtxko(iX, iY, legend, this))
                                                    return true;
                                            }
                                    }
                                }
                                // These two calls run for every visible interactive legend,
                                // whether or not the pointer lies inside its rectangle.
                                HandleDeviceButtonUpOnLegendBoxScrollBars(legend, eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw);
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, legend);
                            }
                        }
                    }
                }
            }

            #endregion Legend box

            #region Annotations and titles

            // This count is reused by every later HandleAnnotationsDeviceButtonUp call, which
            // reads that many entries of mtqcj.mtuyk.
            var iNumberOfAnnotations = mtqcj.mtuyk.Count;

            // Only in ngahh.mttov are annotations that are neither behind nor rendered behind axes
            // tested here, ahead of every title, axis, cursor and marker.
            if (mtxmr == ngahh.mttov)
            {
                if (0 < iNumberOfAnnotations)
                    HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, iNumberOfAnnotations, false, false);
            }

            // mtxnm, mtxxd and mtxxg are each walked from last to first, and only entries with a
            // non-null mtsoc are passed on, cast to TitleBase.
            var iNumberOfAnnotationsOverCurves = mtxnm.Count;

            if (mtxmr != ngahh.mtxmt)
            {
                if (0 < iNumberOfAnnotationsOverCurves)
                {
                    for (int i = iNumberOfAnnotationsOverCurves - 1; 0 <= i; i--)
                    {
                        if (mtxnm[i].mtsoc != null)
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, mtxnm[i].mtsoc as TitleBase);
                    }
                }
            }

            var iNumberOfTopAnnotations = mtxxd.Count;

            if (mtxmr != ngahh.mtxmt)
            {
                if (0 < iNumberOfTopAnnotations)
                {
                    for (int i = iNumberOfTopAnnotations - 1; 0 <= i; i--)
                    {
                        if (mtxxd[i].mtsoc != null)
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, mtxxd[i].mtsoc as TitleBase);
                    }
                }
            }

            var iNumberOfBottomAnnotations = mtxxg.Count;

            if (mtxmr != ngahh.mtxmt)
            {
                if (0 < iNumberOfBottomAnnotations)
                {
                    for (int i = iNumberOfBottomAnnotations - 1; 0 <= i; i--)
                    {
                        if (mtxxg[i].mtsoc != null)
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, mtxxg[i].mtsoc as TitleBase);
                    }
                }
            }

            // Y axis titles are handled before Y axis units, and both before the X axis ones. Each
            // pass runs from the last axis down and skips hidden axes as well as hidden or
            // non-interactive text.
            var nNumberOfYAxes = m_listYAxes != null ? m_listYAxes.Count : 0;

            if (mtxmr != ngahh.mtxmt)
            {
                if (0 < nNumberOfYAxes)
                {
                    for (int i = nNumberOfYAxes - 1; i >= 0; i--)
                    {
                        if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                        {
                            var title = m_listYAxes[i].m_title;
                            if (title.m_bVisible)
                            {
                                if (title.m_bUserInteraction)
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, title);
                            }
                        }
                    }

                    for (int i = nNumberOfYAxes - 1; i >= 0; i--)
                    {
                        if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                        {
                            var title = m_listYAxes[i].m_units;
                            if (title.m_bVisible)
                            {
                                if (title.m_bUserInteraction)
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, title);
                            }
                        }
                    }
                }
            }

            var nNumberOfXAxes = m_listXAxes != null ? m_listXAxes.Count : 0;

            if (mtxmr != ngahh.mtxmt)
            {
                if (nNumberOfXAxes > 0)
                {
                    for (int i = nNumberOfXAxes - 1; 0 <= i; i--)
                    {
                        if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                        {
                            var title = m_listXAxes[i].m_title;
                            if (title.m_bVisible)
                            {
                                if (title.m_bUserInteraction)
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, title);
                            }
                        }
                    }

                    for (int i = nNumberOfXAxes - 1; 0 <= i; i--)
                    {
                        if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                        {
                            var title = m_listXAxes[i].m_units;
                            if (title.m_bVisible)
                            {
                                if (title.m_bUserInteraction)
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, title);
                            }
                        }
                    }
                }
            }

            #endregion

            #region User interaction

            // The rest of the hit chain runs only in ngahh.mttov; the zoom and mtxmx states are
            // finished in the branches below.
            if (mtxmr == ngahh.mttov)
            {
                // Next come annotations that are not behind but are rendered behind axes, then
                // cursors that are not behind, taken in list order.
                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, iNumberOfAnnotations, false, true);
                // The cursor count is read once here and reused by both behind-cursor passes
                // further down.
                var nNumberOfCursors = m_listCursors != null ? m_listCursors.Count : 0;

                if (nNumberOfCursors > 0)
                {
                    for (int i = 0; i < nNumberOfCursors; i++)
                    {
                        if (m_listCursors[i].m_bBehind == false)
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, m_listCursors[i]);
                    }
                }


                // A held mtxwm that has dragging disabled is dropped here, so the release takes
                // the normal path instead of the drop path.
                if (mtxwm != null)
                {
                    if (mtxwm.m_bDisableDragging)
                    {
                        mtxwm = null;
                    }
                }


                #region Get all event markers

                // Collected once and shared by the series marker handler and every mtxyz call
                // below.
                var listSeriesWithEventMarkers = mtybl();

                #endregion Get all event markers

                #region Get axes for series marker dragging

                // Y axes are added before X axes, so an index below m_listYAxes.Count addresses a
                // Y axis. With 2 Y axes and 3 X axes, indices 0 and 1 are Y axes and 2 to 4 are X
                // axes. The drop loop stores this combined index as AssignYAxisIndex.
                var axes = new List<AxisXYBase>(20);
                axes.AddRange(m_listYAxes);
                axes.AddRange(m_listXAxes);

                #endregion Get axes for series marker dragging

                // With nothing held, axes, then chart event markers, then series event markers are
                // tested, in that order.
                if (mtxwm == null)
                {
                    #region Axes

                    for (int i = 0; i < axes.Count; i++)
                    {
                        AxisXYBase axis = axes[i];
                        if (axis != null && axis.m_bVisible)
                        {
                            // The axis already stored in mtxni.mtsbb forces a redraw even if it
                            // reports no hit now.
                            bLightRedraw |= mtxni.mtsbb == axis;
                            // On a hit, the first axis to claim the release becomes mtxni.mtsbb.
                            // Any later axis that also hits finds bNotBlock false and is set back
                            // to idle instead.
                            if (axis.muegv(eventArguments, eventType, jjkro.mttmw, true, bOverGraph, false))
                            {
                                if (bNotBlock == false)
                                {
                                    SetInteractiveObjectToIdle(axis);
                                }
                                else
                                    mtxni.mtsbb = axis;

                                bNotBlock = false;
                                bLightRedraw = true;
                            }

                            // mucsq is set on every visible axis, whether it was hit or not.
                            axis.mucsq = true;
                        }
                    }

                    #endregion Axes

                    #region Cursors, charteventmarkers

                    HandleChartEventMarkersDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw);

                    #endregion

                    #region Series custom and label event markers

                    HandleSeriesEventMarkersDeviceButtonUp(eventArguments, eventType, listSeriesWithEventMarkers, bOverGraph, ref bNotBlock, ref bLightRedraw);

                    #endregion Series custom and label event markers

                    // A redraw request ends the method here, after the behind annotations get the
                    // release; otherwise control falls through to mtxyz and the behind cursors
                    // below.
                    if (bLightRedraw)
                    {
                        HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, iNumberOfAnnotations, true, true);
                        return true;
                    }
                }
                else
                {
                    #region Move series to another Y axis when mouse button is released

                    // Every non-null axis gets the release, hidden or not. The first one whose
                    // mudfw is peyju.mudhk and that allows series drag-drop takes the drop.
                    for (int i = 0; i < axes.Count; i++)
                    {
                        AxisXYBase axis = axes[i];
                        if (axis != null)
                        {
                            axis.muegv(eventArguments, eventType, jjkro.mttmw, true, bOverGraph, false);
                            if (axis.mudfw == AxisXYBase.peyju.mudhk && axis.m_bAllowSeriesDragDrop)
                            {
                                // Reassignment and its notification happen only when the target
                                // index differs, so a drop on the current axis just ends the drag.
                                if (mtxwm.m_iAssignYAxisIndex != i)
                                {
                                    mtxwm.AssignYAxisIndex = i;
                                    // After the index changes, muehf() runs and mtxwm is set idle
                                    // before muegl is told of the change.
                                    muehf();

                                    mtxwm.mtwlw = UserInteractiveObject.InteractionState.Idle;
                                    ((IChartNodeInt)mtqcj).muegl(this, mtxwm, 1u, "");
                                }

                                if (mtqcj.m_chartManager != null)
                                    mtqcj.m_chartManager.mucow(mtqcj, this, mtxwm);

                                // In both cases mtxwm goes idle, its draw data is freed, the drop
                                // axis becomes mtxni.mtsbb and mtxwm is cleared before the method
                                // returns true.
                                mtxwm.mtwlw = UserInteractiveObject.InteractionState.Idle;
                                mtxwm.FreeDrawData(false);
                                mtxwm = null;
                                mtxni.mtsbb = axis;
                                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, iNumberOfAnnotations, true, true);
                                return true;
                            }

                            // An axis whose mucpz is anything other than gdsvk.mclzf also ends the
                            // method early, and mtxwm stays held.
                            if (axis.mucpz != gdsvk.mclzf)
                            {
                                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, iNumberOfAnnotations, true, true);
                                return true;
                            }
                        }
                    }

                    #endregion Move series to another Y axis when mouse button is released

                    // When no axis took the drop, the chart manager receives the drop point and
                    // mtxwm is released. Without a chart manager, mtxwm stays set and is handled
                    // in the redraw block below.
                    if (mtqcj.m_chartManager != null)
                    {
                        mtqcj.m_chartManager.mucou(mtqcj, this, mtxwm, new PointFloatXY(iX, iY));
                        mtxwm = null;
                    }

                    #region Cursors, charteventmarkers

                    HandleChartEventMarkersDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw);

                    #endregion

                    #region Series custom and label event markers

                    HandleSeriesEventMarkersDeviceButtonUp(eventArguments, eventType, listSeriesWithEventMarkers, bOverGraph, ref bNotBlock, ref bLightRedraw);

                    #endregion Series custom and label event markers

                    // Here behind cursors come first, then the still-held mtxwm or, when it is
                    // null, the series marker test.
                    if (bLightRedraw == true)
                    {
                        if (mtxmr != ngahh.mtxmt && 0 < nNumberOfCursors)
                        {
                            // Behind cursors are to receive events after bars and all other plots and 2DAnnots.
                            for (int i = 0; i < nNumberOfCursors; i++)
                            {
                                if (m_listCursors[i].m_bBehind == true)
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, m_listCursors[i]);
                            }
                        }


                        if (mtxwm != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, mtxwm);

                            // If a different object was the current one, it is set idle and mtxwm
                            // takes over as Selected with a Release state.
                            if (mtxni.mtsbb != null && mtxni.mtsbb != mtxwm)
                            {
                                SetInteractiveObjectToIdle(mtxni.mtsbb as UserInteractiveObject);
                                mtxwm.mtwlx = UserInteractiveObject.InteractionState.Selected;
                                mtxwm.mtwlw = UserInteractiveObject.InteractionState.Release;
                            }

                            mtxni.mtsbb = mtxwm;
                        }
                        else
                        {
                            // Do not test, if the series marker is already being interacted with
                            mtxyz(eventArguments, eventType, bOverGraph, ref bNotBlock, listSeriesWithEventMarkers);
                        }

                        HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, iNumberOfAnnotations, true, true);
                        return true;
                    }
                }

                #region Series custom and label event markers

                // Reached from either branch when no earlier return happened, and the result of
                // mtxyz is OR-ed into the redraw flag.
                bLightRedraw |= mtxyz(eventArguments, eventType, bOverGraph, ref bNotBlock, listSeriesWithEventMarkers);

                #endregion Series custom and label event markers


                // Behind cursors, and after them the behind annotations rendered behind axes, are
                // the last to see the release.
                if (mtxmr != ngahh.mtxmt && 0 < nNumberOfCursors)
                {
                    // Behind cursors are to receive events after bars and all other plots and 2DAnnots.
                    for (int i = 0; i < nNumberOfCursors; i++)
                    {
                        if (m_listCursors[i].m_bBehind == true)
                            HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, m_listCursors[i]);
                    }
                }

                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, iNumberOfAnnotations, true, true);

                // With no redraw request, control goes on to the final return, which then yields
                // false.
                if (bLightRedraw == true)
                    return true;
            }
            else if (mtxmr == ngahh.mtxmt)
            {
                // Zoom graph
                if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom || m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                {
                    // The override flags stay false unless m_bRectangleZoomLimitInsideGraph lets
                    // mtxzp adjust iX and iY and report which limits it overrode.
                    var mrecOverridenAxisLimits = false;
                    var mrecOverridenAxisLimitXRight = false;
                    var mrecOverridenAxisLimitYBottom = false;
                    var mrecOverridenAxisLimitYTop = false;

                    if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                        mtxzp(ref iX, ref iY, out mrecOverridenAxisLimits, out mrecOverridenAxisLimitXRight, out mrecOverridenAxisLimitYBottom, out mrecOverridenAxisLimitYTop);

                    // The zoom spans from the stored mouse-down point to the release point, after
                    // any adjustment.
                    mtyad(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iX, iY, mrecOverridenAxisLimits, mrecOverridenAxisLimitXRight, mrecOverridenAxisLimitYBottom, mrecOverridenAxisLimitYTop);

                    SetInteractiveObjectToIdle(mtxni.mtsbb as UserInteractiveObject);
                    bLightRedraw = true;
                }

                // These resets run whether or not any button is set to zoom, so the view leaves
                // ngahh.mtxmt on every release in that state.
                mtxmk = RectangleRD.Empty;
                mtxml = RectangleRD.Empty;
                mtxmr = ngahh.mttov;
                mtxxc.mtydw();
            }
            else if (mtxmr == ngahh.mtxmx)
            {
                // In ngahh.mtxmx the map, if present, is notified, and the state goes back to
                // ngahh.mttov.
                if (m_map != null)
                    m_map.mubnr();

                mtxmr = ngahh.mttov;

                // mtxxu is a one-shot flag: when it is set, it is cleared and the release reports
                // true regardless of bLightRedraw.
                if (mtxxu)
                {
                    mtxxu = false;
                    return true;
                }
            }

            #endregion User interaction

            // Reached from the ngahh.mttov path only without a redraw request, or after the zoom
            // and mtxmx branches. The zoom branch sets bLightRedraw only when some button action
            // is Zoom.
            return bLightRedraw;
        }

        /// <summary>
        /// Walks chart event markers from last to first, and a null list gives no iterations. Each
        /// visible marker is handled before its visible label, and the label of a hidden marker is
        /// skipped.
        /// </summary>
        private void HandleChartEventMarkersDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bOverGraph, ref bool bNotBlock, ref bool bLightRedraw)
        {
            for (int i = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; i >= 0; i--)
            {
                if (m_listChartEventMarkers[i].m_bVisible)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, m_listChartEventMarkers[i]);

                    if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                        HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, m_listChartEventMarkers[i].m_label);
                }
            }
        }

        /// <summary>
        /// Walks the first annotationCount entries of mtqcj.mtuyk in reverse and passes on only
        /// visible ones whose m_bBehind equals behind and whose m_bRenderBehindAxes equals
        /// renderBehindAxes. DeviceButtonUp calls it with (false,false), then (false,true), then
        /// (true,true), so each group sees the release in that order.
        /// </summary>
        private void HandleAnnotationsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bOverGraph, ref bool bNotBlock, ref bool bLightRedraw, int annotationCount, bool behind, bool renderBehindAxes)
        {
            if (annotationCount > 0)
            {
                for (int i = annotationCount - 1; 0 <= i; i--)
                {
                    AnnotationXY anno = mtqcj.mtuyk[i];

                    if (anno.m_bVisible && anno.m_bBehind == behind && anno.m_bRenderBehindAxes == renderBehindAxes)
                        HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, anno);
                }
            }
        }

        /// <summary>
        /// Finds each series' marker list by type, checked as block, point-line, stock, then
        /// high-low, and skips other series types; seriesList itself must not be null. Markers run
        /// from last to first, each marker before its label, and a visible label is handled even
        /// when its marker is hidden.
        /// </summary>
        private void HandleSeriesEventMarkersDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, IList<SeriesBaseXY> seriesList, bool bOverGraph, ref bool bNotBlock, ref bool bLightRedraw)
        {
            if (0 < seriesList.Count)
            {
                foreach (var series in seriesList)
                {
                    IList<SeriesEventMarker> markers = null;
                    if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase)
                        markers = (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.BlockSeriesBase).m_listSeriesEventMarkers;
                    else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase)
                        markers = (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase).m_listSeriesEventMarkers;
                    else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries)
                        markers = (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries).m_listSeriesEventMarkers;
                    else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase)
                        markers = (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.HighLowSeriesBase).m_listSeriesEventMarkers;

                    if (markers != null)
                    {
                        for (int i = markers.Count - 1; 0 <= i; i--)
                        {
                            if (markers[i].m_bVisible)
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, markers[i]);

                            if (markers[i].m_label != null && markers[i].m_label.m_bVisible)
                                HandleDeviceButtonUpAction(eventArguments, eventType, bOverGraph, ref bNotBlock, ref bLightRedraw, markers[i].m_label);
                        }
                    }
                }
            }
        }

        #endregion
    }
}

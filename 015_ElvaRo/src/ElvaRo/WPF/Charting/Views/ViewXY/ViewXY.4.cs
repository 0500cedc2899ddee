/*
 * Routes a pointer button press in the XY view to the first chart element that claims it. Elements
 * are hit-tested in a fixed priority order, and the first handler that returns true ends the
 * search. If nothing claims the press and it falls inside the plot area, the press starts a
 * one-step zoom, a zoom rectangle or a pan, chosen by the button and modifier keys. The pan start
 * point is recorded through rblwf, which stores the point in rbemg and forwards it to every X and
 * Y axis. rblwg copies each axis's current minimum and maximum into rbqlo and rbqlp.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.Grids;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Background;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Legend;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.ConstantLines;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Calculators;
using ElvaRo.WPF.Charting.EventMarkers;

namespace ElvaRo.WPF.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Interaction

        /// <summary>
        /// Returns true as soon as a handler consumes the press, so later elements in the order
        /// never see it. The order is: the rbemg title, scroll bars, legend boxes, front
        /// annotations, the title lists, axis titles and units, the first group of behind
        /// annotations, front cursors, event markers, axes, series, behind cursors, the last group
        /// of annotations, and finally zoom or pan. The same negated over-graph flag is passed to
        /// every handler.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            // With no rbemg the press is rejected before the base class sees it.
            if (rbemg == null) return false;
            
            // The base result is ignored, so the base handling never ends processing here.
            base.DeviceButtonDown(eventArguments, eventType, chart);
            
            bool bUserInteractiveDeviceIsOverActiveArea = !m_bUserInteractiveDeviceIsOverGraph;
            // Both flags are cleared on every press before any element is tested.
            rbluw = false;
            rblue.rblzn = false;

            // The rbemg title is tested first, ahead of scroll bars and every other element.
            if (rbemg.m_title != null && rbemg.m_title.m_bVisible && rbemg.m_title.m_bUserInteraction) if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, rbemg.m_title)) return true;

            // Both scroll-bar handlers run before the check, so the vertical bars still receive
            // the press when the horizontal bars have already taken it.
            bool isUserInteractedWithHorizontalScrollBar = HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bUserInteractiveDeviceIsOverActiveArea);
            bool isUserInteractedWithVericalScrollBar = HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bUserInteractiveDeviceIsOverActiveArea);

            if (isUserInteractedWithHorizontalScrollBar || isUserInteractedWithVericalScrollBar) return true;

            // The pointer position is truncated to whole pixels, for example 120.7 becomes 120,
            // and these integers drive every rectangle test below.
            Double2 pointMouseDown = rbemg.rbizo;
            int mouseX = (int)pointMouseDown.X;
            int mouseY = (int)pointMouseDown.Y;
            int iAnnotationCount, iTitleCount, iSelectableTitleCount, iAxisterCount, iAxisXCount, iYAxisCount, iCursorCount;

            if (m_listLegendBoxes != null && m_listLegendBoxes.Count > 0)
            {
                // Iterating backwards gives later legend boxes priority over earlier ones.
                for (int i = m_listLegendBoxes.Count - 1; i >= 0; i--)
                {
                    LegendBoxXY legendBoxTheTemp = m_listLegendBoxes[i];
                    if (legendBoxTheTemp != null && legendBoxTheTemp.m_bVisible && legendBoxTheTemp.m_bUserInteraction)
                    {
                        // The hit test is inclusive on all four edges of rblix.
                        if (mouseX >= legendBoxTheTemp.rblix.X && mouseX <= legendBoxTheTemp.rblix.Right && mouseY >= legendBoxTheTemp.rblix.Y && mouseY <= legendBoxTheTemp.rblix.Bottom)
                        {
                            IList<Charting.SeriesXY.SeriesBaseXY> listSerieses = GetAll2DSeries();
                            // rbljb and rbljc are cleared before the series are asked, so a stale
                            // value from an earlier press cannot remain.
                            legendBoxTheTemp.rbljb = null;
                            legendBoxTheTemp.rbljc = null;

                            // With checkboxes shown, each series is tested through rblmo,
                            // otherwise through rblmp. The first series that reports a hit ends
                            // processing.
                            if (legendBoxTheTemp.m_bShowCheckboxes)
                            {
                                foreach (Charting.SeriesXY.SeriesBaseXY seriesTheTemp in listSerieses)
                                {
                                    if (seriesTheTemp.rblmo(mouseX, mouseY, legendBoxTheTemp, this)) return true;
                                }
                            }
                            else
                            {
                                foreach (Charting.SeriesXY.SeriesBaseXY seriesTheTemp in listSerieses)
                                {
                                    if (seriesTheTemp.rblmp(mouseX, mouseY, legendBoxTheTemp, this)) return true;
                                }
                            }
                        }

                        // This call and the next run for every visible interactive box, even when
                        // the pointer lies outside rblix.
                        if (HandleDeviceButtonDownOnLegendBoxScrollBars(legendBoxTheTemp, eventArguments, eventType, bUserInteractiveDeviceIsOverActiveArea)) return true;

                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, legendBoxTheTemp)) return true;
                    }
                }
            }

            #region AnnotationsXY

            // This count is also used by the two later annotation passes.
            iAnnotationCount = rbemg.m_listDrawedAnnotations.Count;
            // Annotations are skipped entirely while rblnu equals fifsw.rblnw, the state that the
            // zoom branches below set.
            if (rblnu != fifsw.rblnw && iAnnotationCount > 0)
            {
                for (int i = iAnnotationCount - 1; i >= 0; i--)
                {
                    AnnotationXY annotationXYTemp = rbemg.m_listDrawedAnnotations[i];
                    if (annotationXYTemp.m_bVisible && !annotationXYTemp.m_bBehind && !annotationXYTemp.m_bRenderBehindAxes)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, annotationXYTemp)) return true;
                    }
                }
            }

            #endregion

            #region Titles

            // rblop, rbluf and rblui are walked in that order, each one from its last entry back
            // to its first.
            iTitleCount = rblop.Count;
            if (0 < iTitleCount)
            {
                for (int i = iTitleCount - 1; 0 <= i; i--)
                {
                    if (rblop[i].rbgxi != null)
                    {
                        // The as cast passes null for any rbgxi that is not a TitleBase.
                        TitleBase title = rblop[i].rbgxi as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, title)) return true;
                    }
                }
            }

            iSelectableTitleCount = rbluf.Count;
            if (0 < iSelectableTitleCount)
            {
                for (int i = iSelectableTitleCount - 1; 0 <= i; i--)
                {
                    if (rbluf[i].rbgxi != null)
                    {
                        TitleBase title = rbluf[i].rbgxi as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, title)) return true;
                    }
                }
            }

            iAxisterCount = rblui.Count;
            if (0 < iAxisterCount)
            {
                for (int i = iAxisterCount - 1; 0 <= i; i--)
                {
                    if (rblui[i].rbgxi != null)
                    {
                        TitleBase title = rblui[i].rbgxi as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, title)) return true;
                    }
                }
            }

            #endregion

            // For the Y axes, every title is tried before any units label, and the Y axes come
            // before the X axes.
            iYAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            if (iYAxisCount > 0)
            {
                for (int i = iYAxisCount - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                    {
                        TitleBase title = m_listYAxes[i].m_title;
                        if (title.m_bVisible && title.m_bUserInteraction && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, title)) return true;
                    }
                }
                for (int i = iYAxisCount - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                    {
                        TitleBase title = m_listYAxes[i].m_units;
                        if (title.m_bVisible && title.m_bUserInteraction && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, title)) return true;
                    }
                }
            }

            iAxisXCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            if (iAxisXCount > 0)
            {
                for (int i = iAxisXCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        TitleBase title = m_listXAxes[i].m_title;
                        if (title.m_bVisible && title.m_bUserInteraction && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, title)) return true;
                    }
                }
                for (int i = iAxisXCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        TitleBase title = m_listXAxes[i].m_units;
                        if (title.m_bVisible && title.m_bUserInteraction && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, title)) return true;
                    }
                }
            }

            #region AnnotationsBehind

            if (rblnu != fifsw.rblnw && iAnnotationCount > 0)
            {
                // The XOR selects annotations with exactly one of the two flags set. For example,
                // m_bBehind true with m_bRenderBehindAxes false is tested here.
                for (int i = iAnnotationCount - 1; i >= 0; i--) if (rbemg.m_listDrawedAnnotations[i].m_bVisible && (rbemg.m_listDrawedAnnotations[i].m_bBehind ^ rbemg.m_listDrawedAnnotations[i].m_bRenderBehindAxes) && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, rbemg.m_listDrawedAnnotations[i])) return true;
            }

            #endregion

            #region Cursors

            iCursorCount = m_listCursors != null ? m_listCursors.Count : 0;
            for (int i = 0; i < iCursorCount; i++)
                if (!m_listCursors[i].m_bBehind) if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, m_listCursors[i])) return true;

            #endregion

            #region Markers

            // For each marker, the marker itself is tried before its label, and the label only
            // when it exists and is visible.
            for (int i = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; i >= 0; i--)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, m_listChartEventMarkers[i]))
                    return true;

                if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, m_listChartEventMarkers[i].m_label))
                    return true;
            }

            // The series list from rblyn is reused by the series hit test further down.
            List<SeriesBaseXY> listSeries = rblyn();
            foreach (SeriesBaseXY series in listSeries)
            {
                IList<SeriesEventMarker> svermarkers = null;

                // The first matching base type supplies the markers. Series of any other type
                // contribute no markers.
                if (series is BlockSeriesBase)
                    svermarkers = (series as BlockSeriesBase).m_listSeriesEventMarkers;
                else
                    if (series is PointLineSeriesBase)
                        svermarkers = (series as PointLineSeriesBase).m_listSeriesEventMarkers;
                    else
                        if (series is Charting.SeriesXY.StockSeries)
                            svermarkers = (series as Charting.SeriesXY.StockSeries).m_listSeriesEventMarkers;
                        else
                            if (series is HighLowSeriesBase)
                                svermarkers = (series as HighLowSeriesBase).m_listSeriesEventMarkers;

                if (svermarkers != null)
                {
                    for (int i = svermarkers.Count - 1; i >= 0; i--)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, svermarkers[i]))
                            return true;

                        if (svermarkers[i].m_label != null && svermarkers[i].m_label.m_bVisible && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, svermarkers[i].m_label))
                            return true;
                    }
                }
            }

            #endregion

            #region PanZoomAxisters

            if (m_listYAxes != null)
            {
                foreach (AxisY axis in m_listYAxes)
                {
                    // rbqlv is reset just before each axis is tested. Because the loop returns on
                    // the first axis that handles the press, axes after it keep their old rbqlv.
                    axis.rbqlv = 0;
                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, axis)) return true;
                }
            }
            if (m_listXAxes != null)
            {
                foreach (AxisX axis in m_listXAxes)
                {
                    axis.rbqlv = 0;
                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, axis)) return true;
                }
            }

            #endregion

            bool bIsLastActiveSeriesANonActiveBand = false;
            List<SeriesBaseXY> listNonActiveSeries = new List<SeriesBaseXY>(listSeries.Count);
            Band bandActive = null;
            SeriesBaseXY seriesActive = null;
            foreach (SeriesBaseXY seriesTheTemp in listSeries)
            {
                // Every series is asked, and each one that handles the press is sorted into the
                // active band, the active series, or the remainder.
                if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, seriesTheTemp))
                {
                    bIsLastActiveSeriesANonActiveBand = true;

                    // The first handled Band whose rbnbn is true and whose state is not NotActive
                    // wins outright and stops the loop. This applies even when an earlier series
                    // already became seriesActive.
                    if (bandActive == null && seriesTheTemp is Band && (seriesTheTemp as Band).rbnbn && seriesTheTemp.rbkpi != UserInteractiveObject.InteractionState.NotActive)
                    {
                        bandActive = seriesTheTemp as Band;
                        break;
                    }
                    if (seriesActive == null) seriesActive = seriesTheTemp;
                    // A series in the Selecting state is reported to the chart manager through
                    // rbpyj, when a manager exists.
                    if (seriesTheTemp.rbkpi == UserInteractiveObject.InteractionState.Selecting && rbemg.m_chartManager != null) rbemg.m_chartManager.rbpyj(rbemg, this, seriesTheTemp);

                    if (seriesTheTemp != seriesActive && seriesTheTemp != bandActive) listNonActiveSeries.Add(seriesTheTemp);
                }
            }
            // The band takes precedence. For example, if series A handles the press first and
            // active band B follows, B breaks the loop and A is reset to idle here together with
            // every other series.
            if (bandActive != null)
            {
                foreach (SeriesBaseXY series in listSeries) if (series != bandActive) ViewBase.SetInteractiveObjectToIdle(series);
                return true;
            }

            if (seriesActive != null)
            {
                // Otherwise, the first series that handled the press stays in its state and every
                // other series is set idle.
                foreach (SeriesBaseXY series in listSeries) if (series != seriesActive) ViewBase.SetInteractiveObjectToIdle(series);
                return true;
            }

            if (bIsLastActiveSeriesANonActiveBand) return true;

            // A SeriesBaseXY held in rblol.rbgkq also consumes the press, before the behind
            // cursors, the remaining annotations and zoom or pan get it.
            if (rblol.rbgkq is SeriesBaseXY) return true;

            #region CursorsBehind

            for (int i = 0; i < iCursorCount; i++)
                if (m_listCursors[i].m_bBehind) if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, m_listCursors[i])) return true;

            #endregion

            #region Annotations

            if (rblnu != fifsw.rblnw && iAnnotationCount > 0)
            {
                for (int i = iAnnotationCount - 1; i >= 0; i--) if (rbemg.m_listDrawedAnnotations[i].m_bVisible && rbemg.m_listDrawedAnnotations[i].m_bBehind && rbemg.m_listDrawedAnnotations[i].m_bRenderBehindAxes) if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, rbemg.m_listDrawedAnnotations[i])) return true;
            }

            #endregion

            #region MapSettings, PanAndZoom, MapDragging

            // Any aspect-ratio mode other than None makes a modifier zoom act on both axes.
            bool aspectX = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != EqualRatioMode.None);

            bool leftMouseButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool middleMouseButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool rightMouseButton = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            // A modifier counts only when its option is enabled and its bit is set in
            // rbemg.rbjnw().
            bool shifted = m_zoomPanOptions.m_bShiftEnabled && (rbemg.rbjnw() & tawas.rbhvt) != 0;
            bool ctrled = m_zoomPanOptions.m_bCtrlEnabled && (rbemg.rbjnw() & tawas.rbhvs) != 0;

            // rblwz runs for every press that reaches this point, before the map and zoom/pan
            // checks.
            rblwz(eventArguments);

            // map settings
            if (m_map != null && m_map.rbosm != null && leftMouseButton)
                m_map.rbotv(m_map.rbosm, m_map.m_iMouseOverMapItemLayer);

            // zoom in/out one step
            if ((rightMouseButton || leftMouseButton) && (shifted || ctrled))
            {
                // Each zoom/pan branch clears rblol.rbgkq before its bounds check.
                rblol.rbgkq = null;
                // The bounds are strict, so a point exactly on a margin line is outside. For
                // example, with rbixd 800, m_iMarginLeft 50 and m_iMarginRight 20, x must be from
                // 51 to 779.
                if (mouseX > m_iMarginLeft &&
                    mouseX < rbemg.rbixd - m_iMarginRight &&
                    mouseY > m_iMarginTop &&
                    mouseY < rbemg.rbixc - m_iMarginBottom)
                {
                    bool bZoomX = false;
                    bool bZoomY = false;

                    // Shift zooms X and Ctrl zooms Y. An aspect-ratio mode forces both axes.
                    if (aspectX) { bZoomX = true; bZoomY = true; }
                    if (shifted) bZoomX = true;
                    if (ctrled) bZoomY = true;

                    if (bZoomX || bZoomY)
                    {
                        rblnu = fifsw.rblnw;
                        // The zoom is centred on m_pnMouseDownCoord. A left press passes
                        // m_dZoomFactor and a right press passes its reciprocal, so a factor of 2
                        // gives 0.5. rblnu is set first, and rblno and rblnp are cleared
                        // afterwards.
                        rblxw(m_pnMouseDownCoord, leftMouseButton ? m_zoomPanOptions.m_dZoomFactor : (1.0 / m_zoomPanOptions.m_dZoomFactor), bZoomX, bZoomY, false, false);
                        rblno = RectangleRD.Empty;
                        rblnp = RectangleRD.Empty;
                        return true;
                    }
                }
            }

            // user wants to zoom in/out by setting mouse button here as zoom
            if ((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && leftMouseButton) ||
                (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && middleMouseButton) ||
                (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && rightMouseButton))
            {
                rblol.rbgkq = null;
                // Unlike the step-zoom and pan checks, the left and top bounds here are inclusive.
                // A press exactly at m_iMarginLeft starts a zoom but not a pan.
                if (mouseX >= m_iMarginLeft &&
                    mouseX < rbemg.rbixd - m_iMarginRight &&
                    mouseY >= m_iMarginTop &&
                    mouseY < rbemg.rbixc - m_iMarginBottom)
                {
                    bool bShouldServiceZoomingActions = true;
                    // rbemg.rbjew is made interactive only for this one hit test. Its interaction
                    // flag, rbkpl and selected state are then reset to off and Idle whether or not
                    // it was hit.
                    if (rbemg.rbjew != null)
                    {
                        AnnotationXY annotationXYTemp = rbemg.rbjew;
                        annotationXYTemp.m_bUserInteraction = true;
                        // If that annotation takes the press, the cross cursor and the zoom state
                        // are not set, but the press is still consumed below.
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverActiveArea, annotationXYTemp)) bShouldServiceZoomingActions = false;
                        annotationXYTemp.m_bUserInteraction = false;
                        annotationXYTemp.rbkpl = false;
                        annotationXYTemp.rbqqq = AnnotationBase.SelectedState.Idle;
                    }
                    if (bShouldServiceZoomingActions)
                    {
                        SetChartCursor(MouseCursors.Cross);
                        rblnu = fifsw.rblnw;
                    }
                    rblno = RectangleRD.Empty;
                    rblnp = RectangleRD.Empty;
                    return true;
                }
            }

            // user wants to pan
            if ((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && leftMouseButton) ||
                (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && middleMouseButton) ||
                (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && rightMouseButton))
            {
                rblol.rbgkq = null;
                if (mouseX > m_iMarginLeft &&
                    mouseX < rbemg.rbixd - m_iMarginRight &&
                    mouseY > m_iMarginTop &&
                    mouseY < rbemg.rbixc - m_iMarginBottom)
                {
                    // The pan start is kept in m_pointPanStart, passed to rblwf as a combined
                    // point, and handed to the map. rblnu moves to fifsw.rbloa.
                    m_pointPanStart = new PointInt(mouseX, mouseY);
                    rblwf(mouseX, mouseY, false);
                    rblnu = fifsw.rbloa;

                    if (m_map != null)
                        m_map.rbmey(m_pointPanStart);

                    return true;
                }
            }

            #endregion

            // Reached when no element took the press and no zoom or pan started, for example a
            // press outside the plot area with no action assigned to the button.
            return false;
        }

        /// <summary>
        /// With bStoreSeparately, X and Y go into rbemg.rbjbs and rbemg.rbjbt. Otherwise they go
        /// into rbemg.rbizn as one Double2. The axes are updated even when rbemg is null.
        /// </summary>
        internal void rblwf(int iX, int iY, bool bStoreSeparately = false)
        {
            if (rbemg != null)
            {
                if (bStoreSeparately)
                {
                    rbemg.rbjbs = iX;
                    rbemg.rbjbt = iY;
                }
                else
                    rbemg.rbizn = new RenderingDefinitions.Double2(iX, iY);
            }

            // All X axes receive the point before any Y axis, each called with this view.
            if (m_listXAxes != null)
            {
                foreach (AxisX axis in m_listXAxes)
                    axis.rblwf(this, iX, iY);
            }

            if (m_listYAxes != null)
            {
                foreach (AxisY axis in m_listYAxes)
                    axis.rblwf(this, iX, iY);
            }
        }

        /// <summary>
        /// Copies each axis's current range into rbqlo and rbqlp, X axes first, then Y axes. For
        /// example, an axis spanning 0 to 100 gets rbqlo 0 and rbqlp 100.
        /// </summary>
        internal void rblwg()
        {
            if (m_listXAxes != null)
            {
                foreach (AxisX axis in m_listXAxes)
                {
                    // Null axis lists are skipped, and each axis's pair is written together,
                    // minimum into rbqlo and maximum into rbqlp.
                    axis.rbqlo = axis.m_dMinimum;
                    axis.rbqlp = axis.m_dMaximum;
                }
            }

            if (m_listYAxes != null)
            {
                foreach (AxisY axis in m_listYAxes)
                {
                    axis.rbqlo = axis.m_dMinimum;
                    axis.rbqlp = axis.m_dMaximum;
                }
            }
        }

        #endregion
    }
}

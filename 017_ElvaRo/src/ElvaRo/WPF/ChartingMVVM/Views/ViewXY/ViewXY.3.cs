/*
 * Routes a device button press in the XY view to the first interactive element that claims it,
 * testing candidates in a fixed order: title, scroll bars, legend boxes, three annotation passes
 * with titles and axis titles between them, cursors, event markers, axes, series, then zoom and
 * pan by button. DeviceButtonDown returns true as soon as any handler claims the press, so later
 * candidates are never tested. Series hits are settled so that only one series stays non-idle.
 * SetPointerPosition pushes a pointer position to the chart and every axis, and StoreAxisRanges
 * copies each axis's current minimum and maximum into mudgc and mudgd.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.EventMarkers;
    using ElvaRo.WPF.ChartingMVVM.Maps;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.WPF.ChartingMVVM.Titles;

    public partial class ViewXY : View2D
    {
        #region User interaction

        /// <summary>
        /// Returns true when some element or zoom/pan action consumes the press and false
        /// otherwise; the base handler always runs first once mtqcj is present.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            // Without mtqcj nothing can be hit-tested, so the press is reported as unhandled and
            // the base handler is not called.
            if (mtqcj == null)
                return false;

            base.DeviceButtonDown(eventArguments, eventType, chart);

            // bHitGraph is the inverse of m_bUserInteractiveDeviceIsOverGraph and is passed
            // unchanged to every HandleDeviceButtonDownAction call below.
            var bHitGraph = !m_bUserInteractiveDeviceIsOverGraph;
            // These two flags are cleared on every press before any hit test, so no value from an
            // earlier press carries over.
            mtxxu = false;
            mtxxc.mtydu = false;

            //Chart title
            if ((mtqcj.m_title != null) && mtqcj.m_title.m_bVisible && mtqcj.m_title.m_bUserInteraction)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, mtqcj.m_title))
                    return true;
            }

            //Scroll bars
            bool bHorizontalScrollBarHit = HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bHitGraph);
            // Both scroll bar handlers run before the check, so a hit on a horizontal bar does not
            // stop the vertical handler from also seeing the press.
            bool bVerticalScrollBarHit = HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bHitGraph);
            if (bHorizontalScrollBarHit || bVerticalScrollBarHit)
                return true;

            // The pointer position is truncated toward zero, so a device coordinate of 12.7
            // becomes 12 for all the integer bounds tests that follow.
            Double2 deviceCoord = mtqcj.mtutn;
            int iMouseX = (int)deviceCoord.X;
            int iMouseY = (int)deviceCoord.Y;

            //Handle clicking on series under legend boxes
            if ((null != m_listLegendBoxes) && (0 < m_listLegendBoxes.Count))
            {
                // Legend boxes are tested from the last in the list to the first, so the last box
                // that claims the press wins.
                for (int iOrder = m_listLegendBoxes.Count - 1; 0 <= iOrder; iOrder--)
                {
                    LegendBoxXY legendBoxXY = m_listLegendBoxes[iOrder];
                    // The negated property pattern also skips null entries, not only hidden or
                    // non-interactive boxes.
                    if (legendBoxXY is not { m_bVisible: true, m_bUserInteraction: true })
                        continue;

                    // All four bounds are inclusive, so a point exactly on Right or Bottom counts
                    // as inside the box.
                    if ((iMouseX >= legendBoxXY.mtxfx.X) && (iMouseX <= legendBoxXY.mtxfx.Right) && (iMouseY >= legendBoxXY.mtxfx.Y) && (iMouseY <= legendBoxXY.mtxfx.Bottom))
                    {
                        IList<SeriesBaseXY> a2DSeries = GetAll2DSeries();

                        // mtxgb and mtxgc are cleared before the per-series tests inside this box
                        // run.
                        legendBoxXY.mtxgb = null;
                        legendBoxXY.mtxgc = null;

                        // With checkboxes shown each series is tested with mtxkl, otherwise with
                        // mtxkm; the first series that returns true ends the whole method.
                        if (legendBoxXY.m_bShowCheckboxes)
                        {
                            foreach (SeriesBaseXY series in a2DSeries)
                            {
                                if (((LegendBoxObject)series).mtxkl(iMouseX, iMouseY, legendBoxXY, this))
                                    return true;
                            }
                        }
                        else
                        {
                            foreach (var series in a2DSeries)
                            {
                                if (((LegendBoxObject)series).mtxkm(iMouseX, iMouseY, legendBoxXY, this))
                                    return true;
                            }
                        }
                    }

                    // The box's scroll bars and the box itself are tested even when the pointer
                    // lies outside the rectangle checked above, since these calls sit outside that
                    // test.
                    if (HandleDeviceButtonDownOnLegendBoxScrollBars(legendBoxXY, eventArguments, eventType, bHitGraph))
                        return true;

                    if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, legendBoxXY))
                        return true;
                }
            }

            // The annotation count is read once and reused by all three annotation passes.
            int annotationsCount = mtqcj.mtuyk.Count;

            //Handle clicking on annotations of -
            //I) - Chart layer - Annotations that stay infront of titles, legendboxes and series should be thereby iterated first 

            if ((mtxmr != View2D.ngahh.mtxmt) && (0 < annotationsCount))
            {
                // All three annotation passes are skipped while mtxmr equals View2D.ngahh.mtxmt,
                // the value the zoom branches below assign.
                for (int iOrder = annotationsCount - 1; 0 <= iOrder; iOrder--)
                {
                    AnnotationXY annotationXY = mtqcj.mtuyk[iOrder];
                    // This first pass takes annotations with both m_bBehind and
                    // m_bRenderBehindAxes false; the second pass takes those where exactly one is
                    // true and the third those where both are true, so each visible annotation is
                    // tested in exactly one pass.
                    if (annotationXY is { m_bVisible: true, m_bBehind: false, m_bRenderBehindAxes: false })
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, annotationXY))
                            return true;
                    }
                }
            }

            //II) - Chart layer - Titles
            int titleMaxCount = mtxnm.Count;
            if (0 < titleMaxCount)
            {
                for (int iOrder = titleMaxCount - 1; 0 <= iOrder; iOrder--)
                {
                    // Title lists mtxnm, mtxxd and mtxxg are each walked from last to first,
                    // skipping entries whose mtsoc is null.
                    if (mtxnm[iOrder].mtsoc != null)
                    {
                        TitleBase titleMax = mtxnm[iOrder].mtsoc as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, titleMax))
                            return true;
                    }
                }
            }

            //III) - Chart layer - Titles
            int titleTopCount = mtxxd.Count;
            if (0 < titleTopCount)
            {
                for (int iOrder = titleTopCount - 1; 0 <= iOrder; iOrder--)
                {
                    if (mtxxd[iOrder].mtsoc != null)
                    {
                        TitleBase titleTop = mtxxd[iOrder].mtsoc as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, titleTop))
                            return true;
                    }
                }
            }

            //IV) - Chart layer - Titles
            int titleBottomCount = mtxxg.Count;
            if (0 < titleBottomCount)
            {
                for (int iOrder = titleBottomCount - 1; 0 <= iOrder; iOrder--)
                {
                    if (mtxxg[iOrder].mtsoc != null)
                    {
                        TitleBase titleBottom = mtxxg[iOrder].mtsoc as TitleBase;
                        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, titleBottom))
                            return true;
                    }
                }
            }

            //V) - Chart layer - Y Axes 
            int yAxesCount = m_listYAxes?.Count ?? 0;
            if (0 < yAxesCount)
            {
                //Hit Y axis titles
                for (int iOrder = yAxesCount - 1; iOrder >= 0; iOrder--)
                {
                    // Every Y axis title is tested before any Y axis units title; an axis is
                    // skipped when it is hidden or has no title.
                    if (m_listYAxes[iOrder] is { m_bVisible: true, m_title: not null })
                    {
                        TitleBase title = m_listYAxes[iOrder].m_title;
                        if (title is { m_bVisible: true, m_bUserInteraction: true })
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, title))
                                return true;
                        }
                    }
                }

                //Y axes units titles
                for (int iOrder = yAxesCount - 1; iOrder >= 0; iOrder--)
                {
                    if (m_listYAxes[iOrder] is { m_bVisible: true, m_units: not null })
                    {
                        TitleBase units = m_listYAxes[iOrder].m_units;
                        if (units is { m_bVisible: true, m_bUserInteraction: true })
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, units))
                                return true;
                        }
                    }
                }
            }

            //Titles of X axis
            int xAxesCount = m_listXAxes?.Count ?? 0;
            // X axis titles and units follow the same two-loop pattern, after all Y axis entries.
            if (0 < xAxesCount)
            {
                for (int iOrder = xAxesCount - 1; iOrder >= 0; iOrder--)
                {
                    if (m_listXAxes[iOrder] is { m_bVisible: true, m_title: not null })
                    {
                        TitleBase title = m_listXAxes[iOrder].m_title;
                        if (title is { m_bVisible: true, m_bUserInteraction: true })
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, title))
                                return true;
                        }
                    }
                }

                //X axes units titles
                for (int iOrder = xAxesCount - 1; iOrder >= 0; iOrder--)
                {
                    if (m_listXAxes[iOrder] is { m_bVisible: true, m_units: not null })
                    {
                        TitleBase units = m_listXAxes[iOrder].m_units;
                        if (units is { m_bVisible: true, m_bUserInteraction: true })
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, units))
                                return true;
                        }
                    }
                }
            }

            //Handle clicking on annotations that are either behind or rendered behind axes
            if ((mtxmr != View2D.ngahh.mtxmt) && (0 < annotationsCount))
            {
                for (int iOrder = annotationsCount - 1; 0 <= iOrder; iOrder--)
                {
                    AnnotationXY annotationXY = mtqcj.mtuyk[iOrder];
                    if (annotationXY is { m_bVisible: true } && (annotationXY.m_bBehind != annotationXY.m_bRenderBehindAxes))
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, annotationXY))
                            return true;
                    }
                }
            }

            //VI) - Chart layer - Cursors that are not behind
            int cursorsCount = (null != m_listCursors) ? m_listCursors.Count : 0;
            // Cursors are walked from first to last, unlike the other lists; only cursors not
            // marked m_bBehind are tested here, the rest come after the series.
            for (int iOrder = 0; iOrder < cursorsCount; iOrder++)
            {
                if (!m_listCursors[iOrder].m_bBehind)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, m_listCursors[iOrder]))
                        return true;
                }
            }

            //VII) ChartEventMarkers
            int arLength = m_listChartEventMarkers?.Count ?? 0;
            // For each chart event marker the marker itself is tested before its label, and the
            // label only when visible.
            for (int i = arLength - 1; 0 <= i; --i)
            {
                //a) ChartEventMarkers
                if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, m_listChartEventMarkers[i]))
                    return true;

                //b) The label of ChartEventMarker
                if (m_listChartEventMarkers[i].m_label is { m_bVisible: true })
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, m_listChartEventMarkers[i].m_label))
                        return true;
                }
            }
            
            //VIII) - Chart layer - Series
            IList<SeriesBaseXY> seriesList = mtybl();

            // Series event markers are tested for every series before any series body is
            // hit-tested; series not of the four listed kinds leave svs null and are skipped.
            foreach (SeriesBaseXY series in seriesList)
            {
                IList<SeriesEventMarker> svs = null;
                //Event markers of the series
                if (series is BlockSeriesBase)
                {
                    svs = (series as BlockSeriesBase).m_listSeriesEventMarkers;
                }
                else if (series is PointLineSeriesBase)
                {
                    svs = (series as PointLineSeriesBase).m_listSeriesEventMarkers;
                }
                else if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries)
                {
                    svs = (series as ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries).m_listSeriesEventMarkers;
                }
                else if (series is HighLowSeriesBase)
                {
                    svs = (series as HighLowSeriesBase).m_listSeriesEventMarkers;
                }

                if (svs != null)
                {
                    for (int i = svs.Count - 1; 0 <= i; --i)
                    {
                        //a) SeriesEventMarkers
                        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, svs[i]))
                            return true;

                        //b) The label of SeriesEventMarkers
                        if (svs[i].m_label is { m_bVisible: true })
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, svs[i].m_label))
                                return true;
                        }
                    }
                }
            }

            //Y axes
            if (null != m_listYAxes)
            {
                foreach (AxisY axisY in m_listYAxes)
                {
                    // mudgj is reset to 0 just before each axis is tested; axes after one that
                    // claims the press keep their earlier value because the method returns.
                    axisY.mudgj = 0;
                    if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, axisY))
                        return true;
                }
            }

            //X axes
            if (null != m_listXAxes)
            {
                foreach (AxisX axisX in m_listXAxes)
                {
                    axisX.mudgj = 0;
                    if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, axisX))
                        return true;
                }
            }

            // Example: for series [A, B, C] where A is hit, then B, a Band with mtzoh set, is hit
            // and not idle, the loop breaks at B, so C is never tested; B becomes the only
            // non-idle series. Without such a band, A stays the first hit and every other series
            // is set idle.
            bool bClickedOnSeries = false;
            var hittingSeries = new List<SeriesBaseXY>(seriesList.Count);
            Band bandXY = null;
            SeriesBaseXY firstSeries = null;
            foreach (SeriesBaseXY series in seriesList)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, series))
                {
                    bClickedOnSeries = true;

                    //Gives the priority to Band that is selected when clicked with cursor
                    if ((null == bandXY) && (series is Band band) && (band.mtzoh) && (series.mtwlw != UserInteractiveObject.InteractionState.Idle))
                    {
                        bandXY = series as Band;
                        // Breaking here keeps later series from receiving the press at all.
                        break; //Click for only one series
                    }

                    if (null == firstSeries)
                        firstSeries = series;

                    if (series.mtwlw == UserInteractiveObject.InteractionState.Selecting)
                    {
                        // When a hit series reaches the Selecting state, mtqcj's chart manager, if
                        // any, is told through mucot.
                        mtqcj.m_chartManager?.mucot(mtqcj, this, series);
                    }

                    if ((series != firstSeries) && (series != bandXY))
                        hittingSeries.Add(series);
                }
            }

            if (null != bandXY)
            {
                // Every series other than the chosen band is forced idle so only one series keeps
                // an interaction state.
                foreach (SeriesBaseXY series in seriesList)
                {
                    if (series != bandXY)
                        ViewBase.SetInteractiveObjectToIdle(series);
                }

                return true;
            }

            if (null != firstSeries)
            {
                foreach (SeriesBaseXY series in seriesList)
                {
                    if (series != firstSeries)
                        ViewBase.SetInteractiveObjectToIdle(series);
                }

                return true;
            }

            if (bClickedOnSeries)
                return true;

            //When a series is already the active object
            if (mtxni.mtsbb is SeriesBaseXY)
                return true;

            //Cursors that are behind
            for (int iOrder = 0; iOrder < cursorsCount; iOrder++)
            {
                // Cursors marked m_bBehind get the press only when no series and no active series
                // took it.
                if (m_listCursors[iOrder].m_bBehind)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, m_listCursors[iOrder]))
                        return true;
                }
            }


            //Handle clicking on annotations that are behind and rendered behind axes
            if ((mtxmr != View2D.ngahh.mtxmt) && (0 < annotationsCount))
            {
                for (int iOrder = annotationsCount - 1; 0 <= iOrder; iOrder--)
                {
                    var annotationXY = mtqcj.mtuyk[iOrder];
                    // The last annotation pass covers annotations with both m_bBehind and
                    // m_bRenderBehindAxes set.
                    if (annotationXY is { m_bVisible: true, m_bBehind: true, m_bRenderBehindAxes: true })
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, annotationXY))
                            return true;
                    }
                }
            }

            //====Mouse Buttons==========
            bool bAspectRatioEnabled = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off);

            bool bButtonPrimary = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bButtonMiddle = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool bButtonSecondary = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // Each flag needs its enable option and the matching bit from mtqcj.mtvhu(); with the
            // option off the bit is ignored.
            bool bOppositeZoomAxisX = m_zoomPanOptions.m_bShiftEnabled && ((mtqcj.mtvhu() & jjkrp.mttmz) != 0);
            bool bOppositeZoomAxisY = m_zoomPanOptions.m_bCtrlEnabled && ((mtqcj.mtvhu() & jjkrp.mttmy) != 0);

            // mtxzx runs for every press that reaches this point, before any map, zoom or pan
            // branch.
            mtxzx(eventArguments);

            // A primary press with a map item under the pointer passes that item and
            // m_iMouseOverMapItemLayer to mubna; this does not end the method.
            if ((null != m_map) && (null != m_map.mublr) && bButtonPrimary)
            {
                m_map.mubna(m_map.mublr, m_map.m_iMouseOverMapItemLayer);
            }

            //a) Zoom with mouse RIGHT Button (Zoom whole chart in or out)
            //b) Zoom with mouse LEFT Button (Zoom whole chart in or out)
            if ((bButtonSecondary || bButtonPrimary) && (bOppositeZoomAxisX || bOppositeZoomAxisY))
            {
                // The active object is cleared as soon as this branch is entered, even when the
                // pointer is then found outside the plot area.
                mtxni.mtsbb = null;

                // Bounds are strict on all sides; with mturc 800 and left and right margins 50, x
                // must lie in 51..749, while the zoom-area branch below also accepts x equal to
                // 50.
                if ((iMouseX > this.m_iMarginLeft) && (iMouseX < this.mtqcj.mturc - this.m_iMarginRight) && (iMouseY > this.m_iMarginTop) && (iMouseY < this.mtqcj.mturb - this.m_iMarginBottom))
                {
                    // An enabled aspect ratio forces both axes to zoom; otherwise only the axes
                    // whose flag was set take part.
                    bool zoomAxisX = false;
                    bool zoomAxisY = false;
                    if (bAspectRatioEnabled)
                    {
                        zoomAxisX = true;
                        zoomAxisY = true;
                    }

                    if (bOppositeZoomAxisX)
                        zoomAxisX = true;
                    if (bOppositeZoomAxisY)
                        zoomAxisY = true;

                    if (zoomAxisX || zoomAxisY)
                    {
                        mtxmr = View2D.ngahh.mtxmt;
                        // A primary press passes m_dZoomFactor and a secondary press its
                        // reciprocal, so a factor of 2 gives 2 and 0.5 respectively; the zoom
                        // centres on m_pnMouseDownCoord.
                        mtyau(m_pnMouseDownCoord, bButtonPrimary ? m_zoomPanOptions.m_dZoomFactor : 1.0 / m_zoomPanOptions.m_dZoomFactor, zoomAxisX, zoomAxisY, false, false);
                        //Cancel zooming selected field
                        this.mtxmk = RectangleRD.Empty;
                        // Both stored rectangles are emptied so no earlier selection remains after
                        // the whole-chart zoom.
                        this.mtxml = RectangleRD.Empty;
                        return true;
                    }
                }
            }

            //c) Zoom with mouse LEFT Button (Zoom only selected area)
            //d) Zoom with mouse RIGHT Button ("Zoom out" from the area that was selected)
            //e) Zoom with mouse MIDDLE Button ("Zoom out" from the area that was selected)
            if (((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) && bButtonPrimary) ||
               ((m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom) && bButtonMiddle) ||
               ((m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom) && bButtonSecondary))
            {
                mtxni.mtsbb = null;

		        if ((iMouseX >= this.m_iMarginLeft) && (iMouseX < this.mtqcj.mturc - this.m_iMarginRight) && (iMouseY >= this.m_iMarginTop) && (iMouseY < this.mtqcj.mturb - this.m_iMarginBottom))
		        {
                    // The warning annotation is made interactive only for this one hit test; if it
                    // claims the press, zooming is not started but the press is still consumed.
                    bool canZoom = true;

			        var warning = mtqcj.mtuyv;
			        if (warning != null)
			        {
                        warning.m_bUserInteraction = true;
				        if (HandleDeviceButtonDownAction(eventArguments, bHitGraph, warning))
                            canZoom = false;
				        // Its interaction flag, mtwlz and mudmh are reset right after the test so
				        // the warning stays non-interactive between presses.
				        warning.m_bUserInteraction = false;
                        warning.mtwlz = false;
                        warning.mudmh = AnnotationBase.lbsgh.mttov;
			        }

                    if (canZoom)
                    {
                        // The cross cursor is shown and mtxmr is set to the same value as the
                        // whole-chart zoom, which also disables the annotation passes while it
                        // holds.
                        SetChartCursor(MouseCursors.Cross);
                        mtxmr = View2D.ngahh.mtxmt;
                    }

                    //Cancel zooming selected field
                    this.mtxmk = RectangleRD.Empty;
                    this.mtxml = RectangleRD.Empty;
			        // Returns true whether or not zooming began, since the press landed inside the
			        // plot area.
			        return true;
		        }
            }

            //e) Pan with mouse LEFT Button
            //f) Pan with mouse RIGHT Button
            //g) Pan with mouse MIDDLE Button
            if (((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan) && bButtonPrimary) ||
               ((m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan) && bButtonMiddle) ||
               ((m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan) && bButtonSecondary))
            {
                mtxni.mtsbb = null;

                // Pan uses the same strict bounds as the whole-chart zoom, so a press exactly on a
                // margin edge falls through and returns false.
                if ((iMouseX > this.m_iMarginLeft) && (iMouseX < this.mtqcj.mturc - this.m_iMarginRight) && (iMouseY > this.m_iMarginTop) && (iMouseY < this.mtqcj.mturb - this.m_iMarginBottom))
                {
                    // The pan start point is stored and pushed to the chart and axes through
                    // SetPointerPosition before mtxmr is switched to mtxmx.
                    m_pointPanStart = new PointInt(iMouseX, iMouseY);
                    SetPointerPosition(iMouseX, iMouseY, false);
                    mtxmr = View2D.ngahh.mtxmx;

                    if (this.m_map != null)
                    {
                        // The map, when present, receives the same start point through mtykb.
                        this.m_map.mtykb(m_pointPanStart);
                    }

                    return true;
                }
            }

            // Reached when no element and no zoom or pan action accepted the press.
            return false;
        }

        /// <summary>
        /// With isDouble true the values go to mtuvr and mtuvs, otherwise they are stored together
        /// in mtutm; every axis gets mtxzd with the same values even when mtqcj is null.
        /// </summary>
        internal void SetPointerPosition(int xValue, int yValue, bool isDouble = false)
        {
            if (mtqcj != null)
            {
                if (isDouble)
                {
                    mtqcj.mtuvr = xValue;
                    mtqcj.mtuvs = yValue;
                }
                else
                    mtqcj.mtutm = new Double2(xValue, yValue);
            }

            if (null != m_listXAxes)
            {
                foreach (AxisX axisX in m_listXAxes)
                {
                    axisX.mtxzd(this, xValue, yValue);
                }
            }

            if (null != m_listYAxes)
            {
                foreach (AxisY axisY in m_listYAxes)
                {
                    axisY.mtxzd(this, xValue, yValue);
                }
            }
        }

        /// <summary>
        /// Copies each axis's current m_dMinimum and m_dMaximum into mudgc and mudgd; null axis
        /// lists are skipped, and a second call overwrites the stored values.
        /// </summary>
        internal void StoreAxisRanges()
        {
            if (null != m_listXAxes)
            {
                foreach (AxisX axisX in m_listXAxes)
                {
                    axisX.mudgc = axisX.m_dMinimum;
                    axisX.mudgd = axisX.m_dMaximum;
                }
            }

            if (null != m_listYAxes)
            {
                foreach (AxisY axisY in m_listYAxes)
                {
                    axisY.mudgc = axisY.m_dMinimum;
                    axisY.mudgd = axisY.m_dMaximum;
                }
            }
        }
    }
    #endregion User interaction
}

/*
 * Routes a pointer-button press on an XY view through a fixed chain of hit tests, in priority
 * order: chart title, scroll bars, legend boxes, annotations, series/polygon/band titles, axis
 * titles and units, event markers, axes, series selection, cursors, map items, and finally zoom or
 * pan start. Each candidate goes through HandleDeviceButtonDownAction, and the first one that
 * takes the press ends the search with true. Later entries in most lists are tested first. The
 * zoom and pan branches set the shared anabi state that the annotation passes check.
 * SetPanStartCoordinates and SetMinMaxForPan record the start pixel and start range on every axis
 * for a pan or zoom.
 */
using System;
using System.Collections.Generic;
using Axes=ElvaRo.WinForms.Charting.Axes;
using EventMarkers=ElvaRo.WinForms.Charting.EventMarkers;
using SeriesXY=ElvaRo.WinForms.Charting.SeriesXY;
using Titles=ElvaRo.WinForms.Charting.Titles;
using Maps = ElvaRo.WinForms.Charting.Maps;
using RD=ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region --- DeviceButtonDown ---

        /// <summary>
        /// Handling mouse events
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="chart"></param>
        /// <returns></returns>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, ElvaRo.WinForms.Charting.LightningChart chart)
        {
            // Without a chart there is nothing to hit-test, so the press is reported as not
            // handled and no state below is touched.
            if(m_Chart == null)
            {
                return false;
            }

            // The base result is ignored. Only the hit tests below decide what this override
            // returns.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            bool bUserInteractiveDeviceIsOverGraphNow;

            // Holds the inverse of the stored over-graph flag. The same value goes unchanged to
            // every handler below.
            bUserInteractiveDeviceIsOverGraphNow = !m_bUserInteractiveDeviceIsOverGraph;

            // Both resets run before any hit test, so they are cleared even when the chart title
            // or a scroll bar takes the press and the method returns early.
            natrj = false;
            m_zoomingInfo.IsActive = false;

            #region Title UserInteraction
            // The chart title is tested only when it exists, is visible and allows user
            // interaction. It has the highest priority after the base call.
            if (m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, m_Chart.m_title))
            {
                return true;
            }
            #endregion

            #region ScrollBars UserInteraction
            // Both scroll-bar handlers are called before either result is checked. A press caught
            // by the horizontal bars still reaches the vertical handler.
            bool bWasCaughtHorizontalScrollBarsOperation = HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphNow);
            bool bWasCaughtVerticalScrollBarsOperation = HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bUserInteractiveDeviceIsOverGraphNow);
            if (bWasCaughtHorizontalScrollBarsOperation || bWasCaughtVerticalScrollBarsOperation)
            {
                return true;
            }
            #endregion

            // The press position is truncated to whole pixels. For example, 12.7 becomes 12. These
            // x and y values feed the legend test and the margin checks of the zoom and pan
            // branches.
            RD.Double2 vNow = m_Chart.lmtfd;
            int x = (int)vNow.X;
            int y = (int)vNow.Y;

            #region LegendsBoxes
            if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                // Boxes are scanned from the end of the list. When two boxes overlap at the
                // pointer, the later one gets the press.
                for (int i = m_listLegendBoxes.Count - 1; 0 <= i; --i)
                {
                    LegendBoxXY legendBox = m_listLegendBoxes[i];
                    if (legendBox != null)
                    {
                        // The legend entries are rebuilt from all 2D series for each non-null box.
                        // A fresh enumerator is then handed to the legend handler.
                        IList<LegendBoxObject> seriesList = ChartExtensions.ToLegendBoxObjects<SeriesXY.SeriesBaseXY>(GetAll2DSeries());

                        if (HandleMouseButtonDownOnLegend(x, y, legendBox, seriesList.GetEnumerator(), eventArguments, eventType, bUserInteractiveDeviceIsOverGraphNow))
                        {
                            return true;
                        }
                    }
                }
            }
            #endregion

            int numAnnotations = m_Chart.m_listDrawedAnnotations.Count;
            
            #region first annotations
            // Visible annotations are split across three passes by the two flags m_bBehind and
            // m_bRenderBehindAxes. This first pass takes those with neither flag set. All three
            // passes are skipped while anabi equals trkou.anabk.
            if (anabi != trkou.anabk && numAnnotations > 0)
            {
                for (int i = numAnnotations - 1; 0 <= i; --i)
                {
                    ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation = m_Chart.m_listDrawedAnnotations[i];
                    if (annotation.m_bVisible && !annotation.m_bBehind && !annotation.m_bRenderBehindAxes)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, annotation))
                        {
                            return true;
                        }
                    }
                }
            }
            #endregion

            #region first visible titles
            // Series titles, then polygon-series titles, then band titles are tested, each list
            // from its end. An entry with no related title is passed over.
            for (int i = m_listSeriesTitles.Count - 1; 0 <= i; --i)
            {
                if (m_listSeriesTitles[i].m_titleRelated != null)
                {
                    // as gives null when m_titleRelated is not a TitleBase, and that null is passed to
                    // the handler.
                    Titles.TitleBase titleBase = m_listSeriesTitles[i].m_titleRelated as Titles.TitleBase;

                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, titleBase))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region second visible titles
            for (int i = m_listPolygonSeriesTitles.Count - 1; 0 <= i; --i)
            {
                if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                {
                    Titles.TitleBase titleBase = m_listPolygonSeriesTitles[i].m_titleRelated as Titles.TitleBase;

                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, titleBase))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region third visible titles
            for (int i = m_listBandTitles.Count - 1; 0 <= i; --i)
            {
                if (m_listBandTitles[i].m_titleRelated != null)
                {
                    Titles.TitleBase titleBase = m_listBandTitles[i].m_titleRelated as Titles.TitleBase;

                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, titleBase))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region left Y Axes
            // A null Y-axis list counts as zero axes. All Y-axis titles are tested before any
            // Y-axis units label, so a title wins over a units label at the same spot.
            int numAxisY = m_listYAxes != null ? m_listYAxes.Count : 0;
            if (numAxisY > 0)
            {
                // An axis is considered only if it is visible. Its title must also be visible and
                // allow user interaction.
                for (int i = numAxisY - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                    {
                        Titles.TitleBase titleBase = m_listYAxes[i].m_title;
                        if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, titleBase))
                            {
                                return true;
                            }
                        }
                    }
                }
                // This second pass repeats the same checks for the units label of each Y axis.
                for (int i = numAxisY - 1; i >= 0; i--)
                {
                    if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                    {
                        Titles.TitleBase titleBase = m_listYAxes[i].m_units;
                        if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, titleBase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            #endregion

            #region bottom X Axes
            // X-axis titles and units follow the same two-pass order as the Y axes. They come
            // after all Y-axis labels.
            int numAxisX = m_listXAxes != null ? m_listXAxes.Count : 0;
            if (numAxisX > 0)
            {
                for (int i = numAxisX - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        Titles.TitleBase titleBase = m_listXAxes[i].m_title;
                        if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, titleBase))
                            {
                                return true;
                            }
                        }
                    }
                }
                for (int i = numAxisX - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        Titles.TitleBase titleBase = m_listXAxes[i].m_units;
                        if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, titleBase))
                            {
                                return true;
                            }
                        }

                    }
                }
            }
            #endregion

            #region ann over series
            // This second annotation pass takes visible annotations with exactly one of m_bBehind
            // and m_bRenderBehindAxes set, for example m_bBehind true and m_bRenderBehindAxes
            // false. Annotations with both flags set wait for the pass after series selection.
            if (anabi != trkou.anabk && numAnnotations > 0)
            {
                for (int i = numAnnotations - 1; 0 <= i; --i)
                {
                    ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation = m_Chart.m_listDrawedAnnotations[i];
                    if (annotation.m_bVisible && annotation.m_bBehind ^ annotation.m_bRenderBehindAxes)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, annotation))
                        {
                            return true;
                        }
                    }
                }
            }
            #endregion

            #region first cursors
            // Cursors are scanned from the start of the list, unlike the other lists here. This
            // pass covers only cursors with m_bBehind false. Cursors with m_bBehind true are
            // tested after series selection.
            int numCursors = m_listCursors != null ? m_listCursors.Count : 0;
            for (int i = 0; i < numCursors; ++i)
            {
                if (!m_listCursors[i].m_bBehind && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, m_listCursors[i]))
                {
                    return true;
                }
            }
            #endregion

            #region event markers
            // A null marker list gives a count of 0, so the loop starts at -1 and does not run.
            for (int i = (m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0) - 1; i >= 0; i--)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, m_listChartEventMarkers[i]))
                {
                    return true;
                }
                else if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                {
                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, m_listChartEventMarkers[i].m_label))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region series
            // This list is reused by the selection pass below, so both passes see the same series
            // in the same order.
            IList<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY> all2DSeries = this.GetAll2DSeries();

            foreach(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY sb in all2DSeries)
            {
                IList<ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker> all = null;

                // Only these four series kinds supply event markers. Any other series leaves the
                // list null and is skipped.
                if (sb is ElvaRo.WinForms.Charting.SeriesXY.BlockSeriesBase)
                {
                    all = (sb as ElvaRo.WinForms.Charting.SeriesXY.BlockSeriesBase).m_listSeriesEventMarkers;
                }
                else if (sb is ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase)
                {
                    all = (sb as ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase).m_listSeriesEventMarkers;
                }
                else if (sb is ElvaRo.WinForms.Charting.SeriesXY.StockSeries)
                {
                    all = (sb as ElvaRo.WinForms.Charting.SeriesXY.StockSeries).m_listSeriesEventMarkers;
                }
                else if (sb is ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase)
                {
                    all = (sb as ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase).m_listSeriesEventMarkers;
                }

                if (all != null)
                {
                    // Each series' markers are tested from the end of its list. A marker is tested
                    // first, then its visible label.
                    for (int i = all.Count - 1; 0 <= i; --i)
                    {
                        ElvaRo.WinForms.Charting.EventMarkers.SeriesEventMarker sem = all[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, sem))
                        {
                            return true;
                        }
                        if (sem.m_label != null && sem.m_label.m_bVisible)
                        {
                            if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, sem.m_label))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            #endregion

            #region axes y
            if (m_listYAxes != null)
            {
                foreach (ElvaRo.WinForms.Charting.Axes.AxisY ayh in m_listYAxes)
                {
                    // The last pan difference (m_iLastValidDiff) is reset just before each axis's hit test. Axes after the
                    // one that takes the press keep their old count.
                    ayh.m_iLastValidDiff = 0;
                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, ayh))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region axes x
            if (m_listXAxes != null)
            {
                // X axes get the same per-axis reset as the Y axes above. Because Y axes come
                // first, an X axis is not reset when a Y axis takes the press.
                foreach (ElvaRo.WinForms.Charting.Axes.AxisX ayh in m_listXAxes)
                {
                    ayh.m_iLastValidDiff = 0;
                    if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, ayh))
                    {
                        return true;
                    }
                }
            }
            #endregion

            #region handle selection, but not current selected series
            bool bHandledSelected = false;
            List<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY> listNotSelectedToDeselect =
                new List<ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY>(all2DSeries.Count);
            ElvaRo.WinForms.Charting.SeriesXY.Band currentSelectedSeriesBand = null;
            ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY currentSelectedSeries = null;
            // Every series is hit-tested in list order, unless a band resize hit breaks the loop.
            // Several series can therefore report a hit on one press.
            foreach(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY seriesItem in all2DSeries)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, seriesItem))
                {
                    bHandledSelected = true;

                    // A band hit on its resize edge that is no longer Idle after its hit test ends the scan,
                    // so series later in the list are not hit-tested at all.
                    if(currentSelectedSeriesBand == null && seriesItem is ElvaRo.WinForms.Charting.SeriesXY.Band && (seriesItem as ElvaRo.WinForms.Charting.SeriesXY.Band).m_bIsOverBorder && seriesItem.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                    {
                        //Series band was hit first at both subseries (UpperSeries, LowerSeries), then take band sub-series as hit object
                        currentSelectedSeriesBand = seriesItem as ElvaRo.WinForms.Charting.SeriesXY.Band;
                        break;
                    }

                    // The first series that reports a hit becomes the one kept selected. For
                    // example, if series A and C both report hits, A stays and C is later set back
                    // to Idle.
                    if (currentSelectedSeries == null)
                    {
                        currentSelectedSeries = seriesItem;
                    }

                    // The drag-start notification is raised during the scan, for each hit series
                    // that is in the Selecting state. This happens before the loop below idles the
                    // other series.
                    if (seriesItem.m_eInteraction == UserInteractiveObject.InteractionState.Selecting && m_Chart.m_chartManager != null)
                    {
                        m_Chart.m_chartManager.OnSeriesDragStarted(m_Chart, this, seriesItem);
                    }

                    if (seriesItem != currentSelectedSeries && seriesItem != currentSelectedSeriesBand)
                    {
                        listNotSelectedToDeselect.Add(seriesItem);
                    }
                }
            }

            // A band resize hit takes precedence over any ordinary series hit. Every other series
            // is set back to Idle, and the press counts as handled.
            if (currentSelectedSeriesBand != null)
            {
                //Deselect all series, band was hit before
                foreach(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY seriesItem in all2DSeries)
                {
                    if(seriesItem != currentSelectedSeriesBand)
                    {
                        ViewBase.SetInteractiveObjectToIdle(seriesItem);
                    }
                }
                return true;
            }

            // Keeps only the first hit series active by setting every other series, hit or not,
            // back to Idle.
            if(currentSelectedSeries != null)
            {
                //Deselect all series except currentSelectedSeries
                foreach(ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY seriesItem in all2DSeries)
                {
                    if (seriesItem != currentSelectedSeries)
                    {
                        ViewBase.SetInteractiveObjectToIdle(seriesItem); //Deselect others
                    }
                }
                return true;
            }

            if (bHandledSelected)
            {
                return true;
            }
            #endregion

            #region in graph series check
            // A series that is already the highlighted item ends the search, even though no
            // handler took the press on this call.
            if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is ElvaRo.WinForms.Charting.SeriesXY.SeriesBaseXY)
            {
                return true;
            }
            #endregion

            #region second cursors
            // These are the cursors with m_bBehind true that the earlier cursor pass skipped. They
            // are tested only after series, so a series under the pointer wins over them.
            for (int i = 0; i < numCursors; ++i)
            {
                if (m_listCursors[i].m_bBehind && HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, m_listCursors[i]))
                {
                    return true;
                }
            }
            #endregion

            #region annotations under series
            // This third annotation pass takes visible annotations with both m_bBehind and
            // m_bRenderBehindAxes set. They have the lowest priority of all hit-testable objects.
            if (anabi != trkou.anabk && numAnnotations > 0)
            {
                for (int i = numAnnotations - 1; 0 <= i; --i)
                {
                    ElvaRo.WinForms.Charting.Annotations.AnnotationXY annotation = m_Chart.m_listDrawedAnnotations[i];
                    if (annotation.m_bVisible && annotation.m_bBehind && annotation.m_bRenderBehindAxes)
                    {
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, annotation))
                        {
                            return true;
                        }
                    }
                }
            }
            #endregion

            #region left Mouse button - Zoom
            // True for every aspect ratio except Off. In that case both axes zoom together,
            // whatever modifier is held.
            bool bZoomHorizontal = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            bool bLeftMB = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bMiddleMB = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool bRightMB = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            // A modifier counts only when its option in the zoom/pan settings is enabled. For
            // example, a held Shift key with m_bShiftEnabled false leaves bShift false.
            bool bShift = m_zoomPanOptions.m_bShiftEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0;
            bool bCtrl = m_zoomPanOptions.m_bCtrlEnabled && (m_Chart.GetModifierKeys() & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0;
            // Map items are hit-tested here, before the map check below and before any zoom or pan
            // branch.
            HitTestMapItems(eventArguments);

            #region Map handling
            // A left press over a map item raises its mouse-down event, whether or not a zoom or pan follows.
            if (m_map != null && m_map.nvkjn != null && bLeftMB)
            {
                m_map.sqrzb(m_map.nvkjn, m_map.m_iMouseOverMapItemLayer);
            }
            #endregion

            #region MB2/MB3 zoom
            // Modifier zoom needs the primary or secondary button together with an enabled Shift
            // or Ctrl. At least one of bZoomX and bZoomY is therefore always true inside.
            if ((bRightMB || bLeftMB) && (bShift || bCtrl))
            {
                // The highlighted item is cleared as soon as this branch is entered, even if the
                // pointer then lies outside the plot area and the method falls through.
                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;

                // The pointer must lie strictly inside the plot margins. For example, with a chart
                // width of 800 and a right margin of 20, x must be below 780.
                if (
                    x > this.m_iMarginLeft && x < m_Chart.Width - this.m_iMarginRight
                    && y > this.m_iMarginTop && y < m_Chart.Height - this.m_iMarginBottom)
                {
                    bool bZoomX = false;
                    bool bZoomY = false;

                    if (bZoomHorizontal)
                    {
                        bZoomX = true;
                        bZoomY = true;
                    }
                    // Shift adds X zoom and Ctrl adds Y zoom on top of the aspect-ratio setting.
                    // With the aspect ratio Off and only Ctrl held, only Y zooms.
                    if (bShift)
                    {
                        bZoomX = true;
                    }
                    if (bCtrl)
                    {
                        bZoomY = true;
                    }

                    if (bZoomX || bZoomY)
                    {
                        anabi = trkou.anabk;
                        // The primary button zooms by the configured factor and the secondary
                        // button by its reciprocal. For example, a factor of 2 gives 2 for the
                        // primary button and 0.5 for the secondary. The zoom is centred on
                        // m_pnMouseDownCoord.
                        Zoom(m_pnMouseDownCoord, bLeftMB ? m_zoomPanOptions.m_dZoomFactor : 1d / m_zoomPanOptions.m_dZoomFactor,
                                            bZoomX, bZoomY, false, false);
                        // Both rectangles are emptied so that no zoom or selection rectangle from
                        // an earlier drag is left behind.
                        m_rctZoomRectangle = RD.RectangleRD.Empty;
                        m_rctCanvasSelectRect = RD.RectangleRD.Empty;

                        return true;
                    }
                }
            }
            #endregion            

            #region Left MB Zoom
            # region mouse zoom
            // Any button whose configured action is Zoom enters here. This includes a primary or
            // secondary press that fell through the modifier branch because the pointer was
            // outside the margins.
            if ((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom && bLeftMB)
                || (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom && bMiddleMB)
                || (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom && bRightMB))
            {
                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                // The left and top margins are inclusive here, unlike in the modifier-zoom and pan
                // branches. For example, x equal to m_iMarginLeft passes here but not there.
                if (x >= this.m_iMarginLeft && x < m_Chart.Width - this.m_iMarginRight
                    && y >= this.m_iMarginTop && y < m_Chart.Height - this.m_iMarginBottom)
                {
                    bool bSetCrossAndenableZoom = true;
                    #region Annotations new interaction check
                    // The annotation referenced by m_annotationMapPowered has user interaction
                    // turned on only for its own hit test. Afterwards it is turned off, the
                    // annotation is deselected and navfj is set to shtrq.hkqpp, whether or not it
                    // took the press.
                    if (m_Chart.m_annotationMapPowered != null)
                    {
                        ElvaRo.WinForms.Charting.Annotations.AnnotationXY current = m_Chart.m_annotationMapPowered;

                        current.m_bUserInteraction = true;
                        if (HandleDeviceButtonDownAction(eventArguments, bUserInteractiveDeviceIsOverGraphNow, current))
                        {
                            // When that annotation takes the press, the cross cursor and the anabi
                            // change are skipped. The rectangles are still cleared and the press
                            // is still reported as handled.
                            bSetCrossAndenableZoom = false;
                        }
                        current.m_bUserInteraction = false;
                        current.m_bSelected = false;
                        current.navfj = ElvaRo.WinForms.Charting.Annotations.AnnotationBase.shtrq.hkqpp;
                    }
                    #endregion

                    if (bSetCrossAndenableZoom)
                    {
                        SetChartCursor(MouseCursors.Cross);
                        anabi = trkou.anabk;
                    }
                    m_rctZoomRectangle = RD.RectangleRD.Empty;
                    m_rctCanvasSelectRect = RD.RectangleRD.Empty;

                    return true;
                }
            }
            #endregion

            #region mouse pan
            // Any button whose configured action is Pan starts a pan, but only strictly inside the
            // plot margins.
            if ((m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Pan && bLeftMB)
                    || (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Pan && bMiddleMB)
                    || (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Pan && bRightMB))
            {
                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                if (
                    x > this.m_iMarginLeft && x < m_Chart.Width - this.m_iMarginRight
                    && y > this.m_iMarginTop && y < m_Chart.Height - this.m_iMarginBottom)
                {
                    // The pan start point is stored here, then passed to every axis through
                    // SetPanStartCoordinates, and to the map when one exists.
                    m_pointPanStart = new PointInt(x, y);

                    SetPanStartCoordinates(x, y, false);
                    // anabi is set to trkou.anabo for a pan, not the trkou.anabk value set by both
                    // zoom branches.
                    anabi = trkou.anabo;

                    if (m_map != null)
                    {
                        m_map.sqrzt(m_pointPanStart);
                    }

                    return true;
                }
            }
            #endregion

            #endregion

            #endregion
            // Reached only when no object, zoom or pan branch took the press.
            return false;
        }

        #region --- SetPanStartCoordinates ---

        /// <summary>
        ///     All of the axis start pan coordinates are set to current mouse position in view
        /// </summary>
        /// <param name="viewCoordinateX"></param>
        /// <param name="viewCoordinateY"></param>
        /// <param name="zoomStart"></param>
        internal void SetPanStartCoordinates(int viewCoordinateX, int viewCoordinateY, bool zoomStart = false)
        {
            // Only the chart-level fields depend on the chart. The axes are still updated when
            // m_Chart is null.
            if (m_Chart != null)
            {
                // With zoomStart true, the position goes into the previous touch-centre fields.
                // Otherwise it becomes the chart's current mouse-down position. The axes get the
                // same coordinates in both cases.
                if (zoomStart)
                {
                    m_Chart.globalTouchCenterXPrev = viewCoordinateX;
                    m_Chart.globalTouchCenterYPrev = viewCoordinateY;
                }
                else
                {
                    m_Chart.m_currentMouseDownPosition = new RD.Double2(viewCoordinateX, viewCoordinateY);
                }
            }

            // Every X axis and then every Y axis receives both view coordinates through svngg. A
            // null axis list is skipped.
            if (m_listXAxes != null)
            {
                foreach (ElvaRo.WinForms.Charting.Axes.AxisX ax in m_listXAxes)
                {
                    ax.svngg(this, viewCoordinateX, viewCoordinateY);
                }
            }

            if (m_listYAxes != null)
            {
                foreach (ElvaRo.WinForms.Charting.Axes.AxisY ax in m_listYAxes)
                {
                    ax.svngg(this, viewCoordinateX, viewCoordinateY);
                }
            }
        }
        #endregion

        #region --- SetMinMaxForPan ---

        /// <summary>
        /// Copies each axis's current range into its pan-start fields. For example, an X axis
        /// showing 10 to 50 gets m_dPanStartMin 10 and m_dPanStartMax 50. Null axis lists are
        /// skipped.
        /// </summary>
        internal void SetMinMaxForPan()
        {
            if (m_listXAxes != null)
            {
                foreach (ElvaRo.WinForms.Charting.Axes.AxisX ax in m_listXAxes)
                {
                    ax.m_dPanStartMin = ax.m_dMinimum;
                    ax.m_dPanStartMax = ax.m_dMaximum;
                }
            }

            // The Y axes are copied independently of the X axes, so a null X-axis list does not
            // stop the Y axes from being set.
            if (m_listYAxes != null)
            {
                foreach (ElvaRo.WinForms.Charting.Axes.AxisY ay in m_listYAxes)
                {
                    ay.m_dPanStartMin = ay.m_dMinimum;
                    ay.m_dPanStartMax = ay.m_dMaximum;
                }
            }
        }
        #endregion


        #endregion



    }


}

/*
 * Routes a pointer button event through the XY view's interactive objects in a fixed priority
 * order and stops once one of them takes the interaction. The object stored in
 * m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem gets the event first. After it
 * come the chart title, scroll bars, legend boxes, annotations, series, polygon and band titles,
 * axis titles and units, front line series cursors, event markers, axes, series, behind cursors,
 * behind annotations and finally map items. An object that leaves Idle is usually stored as
 * HighlightedItem, so the next event reaches it first. ZoomingIntent and PanningIntent pick the
 * chart cursor from the zoom/pan options and the modifier keys, and
 * HandleSeriesXYDeviceButtonClicked settles which of several reacting series keeps the
 * interaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
        {
		#region GetAll2DSeries
        /// <summary>
        /// Filters GetAll2DSeries down to the series whose m_iLegendBoxIndex equals the argument,
        /// in the same enumeration order. When nothing matches, the result is an empty list rather
        /// than null.
        /// </summary>
        internal IList<SeriesBaseXY> GetAllSeriesWithLegendBoxIndex(int iLegendBoxIndex)
        {
            List<SeriesBaseXY> series = new List<SeriesBaseXY>();
            foreach (SeriesBaseXY s in this.GetAll2DSeries())
            {
                // Null entries from GetAll2DSeries are skipped here, so callers never receive null
                // items.
                if (s != null && s.m_iLegendBoxIndex == iLegendBoxIndex)
                {
                    series.Add(s);
                }
            }
            return series;
        }

        #endregion GetAll2DSeries
		
		/// <summary>
		/// Shift asks for X zoom only when m_bShiftEnabled is set, and Control asks for Y zoom only
		/// when m_bCtrlEnabled is set. Any aspect ratio setting other than Off turns off both key
		/// zooms. Example: aspect Off, both keys enabled, Shift+Control held gives zoomX and zoomY,
		/// so the ZoomXY cursor is set and the method returns true.
		/// </summary>
		internal bool ZoomingIntent(ElvaRo.Common.InternalEnums.ModKeys ModifierKeys)
        {
            bool zoomIntent = false;
            bool aspectRatioFixed = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            bool zoomX = !aspectRatioFixed && m_zoomPanOptions.m_bShiftEnabled && ((ModifierKeys & ElvaRo.Common.InternalEnums.ModKeys.Shift) != 0);
            bool zoomY = !aspectRatioFixed && m_zoomPanOptions.m_bCtrlEnabled && ((ModifierKeys & ElvaRo.Common.InternalEnums.ModKeys.Control) != 0);
            if (zoomX && zoomY)
            {
                this.SetChartCursor(MouseCursors.ZoomXY);
                zoomIntent = true;
            }
            else if (zoomX)
            {
                this.SetChartCursor(MouseCursors.ZoomX);
                zoomIntent = true;
            }
            else if (zoomY)
            {
                this.SetChartCursor(MouseCursors.ZoomY);
                zoomIntent = true;
            }
            else
            {
                // With no zoom key active, the cursor is reset to Default only if it currently
                // shows one of the three zoom cursors, so a pan or other cursor set elsewhere is
                // left untouched.
                if (ChartExtensions.IsValid(m_Chart, false))
                {
                    if (m_Chart.Cursor == MouseCursors.ZoomX || m_Chart.Cursor == MouseCursors.ZoomY || m_Chart.Cursor == MouseCursors.ZoomXY)
                    {
                        this.SetChartCursor(MouseCursors.Default);
                    }
                }
            }
            // The result is also true when anabi equals trkou.anabk, even if no modifier key
            // produced a zoom cursor.
            return (zoomIntent || anabi == trkou.anabk);
        }

        /// <summary>
        /// The cursor follows m_panDirection alone: Both gives Pan, Horizontal gives PanX and
        /// Vertical gives PanY, and any other value leaves the cursor as it is.
        /// </summary>
        internal bool PanningIntent(ElvaRo.Common.InternalEnums.ModKeys ModifierKeys)
        {
            if (this.m_zoomPanOptions.m_panDirection == PanDirection.Both)
            {
                this.SetChartCursor(MouseCursors.Pan);
            }
            else if (this.m_zoomPanOptions.m_panDirection == PanDirection.Horizontal)
            {
                this.SetChartCursor(MouseCursors.PanX);
            }
            else if (this.m_zoomPanOptions.m_panDirection == PanDirection.Vertical)
            {
                this.SetChartCursor(MouseCursors.PanY);
            }

            // The return value does not depend on which cursor branch ran; it compares only anabi
            // with trkou.anabo.
            return (anabi == trkou.anabo);
        }
        #region Mouse Policy

        /// <summary>
        /// Zoom cursor feedback follows key up/press events (KeyStateChanged), only when no object
        /// holds the interaction. It also requires that some button or the wheel is configured to
        /// zoom.
        /// </summary>
        internal void CheckMouseConditionsBeforeMotion(ElvaRo.Common.InternalEnums.CommonKey eventArguments, ElvaRo.Common.InternalEnums.ModKeys ModifierKeys, ElvaRo.Common.InternalEnums.KeyEventType eventType)
        {
            // Without a chart there is no cursor to update, so key events are ignored.
            if (m_Chart == null)
            {
                return;
            }

            // Zoom cursor feedback is wanted if any one of the three mouse buttons is configured
            // to zoom.
            bool actionZoomNeeded = (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom
                || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom
                || m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom);

            if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
            {
                if (eventType == ElvaRo.Common.InternalEnums.KeyEventType.Up || eventType == ElvaRo.Common.InternalEnums.KeyEventType.Press)
                {
                    // Wheel zooming that is not Off also qualifies. ZoomingIntent is called here
                    // only for its cursor change, and its return value is discarded.
                    if (actionZoomNeeded || m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Off)
                    {
                        this.ZoomingIntent(ModifierKeys);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The bounds are inclusive on all four sides. Example: left margin 50, right margin 20 and
        /// m_Chart.lmtct 800 accept X from 50 through 780. Y is checked the same way against the
        /// top margin and m_Chart.lmtcs minus the bottom margin.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            if (m_Chart == null)
            {
                return false;
            }
            
            return ((coord.X >= this.m_iMarginLeft &&
                        coord.X <= m_Chart.lmtct - this.m_iMarginRight) &&
                       (   coord.Y >= this.m_iMarginTop &&
                           coord.Y <= m_Chart.lmtcs - this.m_iMarginBottom));
        }
        #region Device Button handling

        /// <summary>
        /// Returns true when some object consumed the event and false when the event fell through
        /// to map hit testing. The base handler runs after the chart null check and before any
        /// XY-specific object sees the event.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_Chart == null)
            {
                return false;
            }
            base.DeviceButtonClicked(eventArguments, eventType, chart);
            bool bShortCutUsed = false;

            // bOverGraph is set to the negation of m_bUserInteractiveDeviceIsOverGraph and is
            // forwarded unchanged to most ProcessUserInteraction calls below.
            bool bOverGraph = !m_bUserInteractiveDeviceIsOverGraph;
            // The position from m_Chart.lmtfd is truncated to whole pixels, and x and y are used
            // only by the legend box hit test.
            Double2 coordOriginal = m_Chart.lmtfd;
            int x = (int) coordOriginal.X;
            int y = (int) coordOriginal.Y;

            //handle the object that holds the interaction first
            if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != null)
            {
                // The object that already holds the interaction gets the event before any other.
                // If it stays non-Idle, the chain ends here. If it returns to Idle, or
                // HighlightedItem is not a UserInteractiveObject, the normal order continues and a
                // later object may replace it.
                UserInteractiveObject shortcutInteractionObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                if (shortcutInteractionObject != null)
                {
                    shortcutInteractionObject.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                    if (shortcutInteractionObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }
            //Title

            if (m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                // Unlike most objects below, the chart title is only asked when it is visible and
                // has m_bUserInteraction set.
                m_Chart.m_title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bOverGraph, false);
                if (m_Chart.m_title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    // Storing the title as HighlightedItem sends the following events straight to
                    // it through the first block of this method.
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = m_Chart.m_title;
                    return true;
                }
            }

            // Both scroll bar handlers run before either result is checked, so the vertical bars
            // still see the event when the horizontal ones have already handled it.
            bool bSBRetVal = this.HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bOverGraph);
            bool bVSBRetVal = this.HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bOverGraph);
            if (bSBRetVal || bVSBRetVal)
            {
                return true;
            }

            if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                // Legend boxes are tried from last to first. For each box, the series list is
                // reversed and converted into a fresh enumerator of legend box objects, and the
                // first box that handles the click ends the chain.
                for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                {
                    LegendBoxXY legend = m_listLegendBoxes[i];
                    if (legend != null && HandleMouseButtonClickedOnLegend(x, y, legend, ChartExtensions.ToLegendBoxObjects<SeriesBaseXY>(this.GetAll2DSeries().Reverse().ToList()).GetEnumerator(), eventArguments, eventType, bOverGraph))
                    {
                        return true;
                    }
                }
            }

            // This count is reused by the annotation loop that follows the axis titles and is read
            // again before the behind-annotation loop.
            int numAnnotations = m_Chart.m_listDrawedAnnotations.Count;
            // Front annotations (neither m_bBehind nor m_bRenderBehindAxes) are all given the
            // event with bOverGraph passed as false. Their resulting state is not checked, so none
            // of them stops the chain or becomes HighlightedItem here.
            if (anabi != trkou.anabk && 0 < numAnnotations)
            {
                for (int i = numAnnotations - 1; 0 <= i; i--)
                {
                    AnnotationXY annotation = m_Chart.m_listDrawedAnnotations[i];
                    if (annotation.m_bVisible && !annotation.m_bBehind && !annotation.m_bRenderBehindAxes)
                    {
                        annotation.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown,
                                false, false, false);
                    }
                }
            }
            // The map-powered annotation has interaction enabled only for this call. A reaction
            // triggers ClickOnAttributionText. Afterwards the annotation is made non-interactive
            // again, deselected and its navfj reset to AnnotationBase.shtrq.hkqpp, so it never
            // stays as the held item.
            if (anabi != trkou.anabk && m_Chart.m_annotationMapPowered != null)
            {
                AnnotationXY oAnn = m_Chart.m_annotationMapPowered;
                oAnn.m_bUserInteraction = true;
                oAnn.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bOverGraph,
                        false);
                if (oAnn.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_Chart.ClickOnAttributionText(oAnn, eventArguments);
                }
                oAnn.m_bUserInteraction = false;
                oAnn.m_bSelected = false;
                oAnn.navfj = AnnotationBase.shtrq.hkqpp;
            }
            // Series titles are tried from last to first, and the first related title that leaves
            // Idle becomes HighlightedItem and ends the chain.
            int iSeriesTitleCount = m_listSeriesTitles.Count;
            if (iSeriesTitleCount > 0)
            {
                for (int i = iSeriesTitleCount - 1; 0 <= i; i--)
                {
                    if (m_listSeriesTitles[i].m_titleRelated != null)
                    {
                        // m_titleRelated is reached through a cast to TitleBase, so the entries in
                        // this list are expected to relate to TitleBase instances.
                        TitleBase title = m_listSeriesTitles[i].m_titleRelated as TitleBase;
                        title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = title;
                            return true;
                        }
                    }
                }
            }
            // Polygon series titles follow the same last-to-first, first-reaction-wins rule as the
            // series titles above.
            int iNatqrCount = m_listPolygonSeriesTitles.Count;
            if (iNatqrCount > 0)
            {
                for (int i = iNatqrCount - 1; 0 <= i; i--)
                {
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        TitleBase title = m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase;
                        title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = title;
                            return true;
                        }
                    }
                }
            }

            // Band titles follow the same rule and come after series and polygon titles in
            // priority.
            int iNatquCount = m_listBandTitles.Count;
            if (iNatquCount > 0)
            {
                for (int i = iNatquCount - 1; 0 <= i; i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        TitleBase title = m_listBandTitles[i].m_titleRelated as TitleBase;
                        title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = title;
                            return true;
                        }
                    }
                }
            }

            //Axis Titles

            int numYAxes = m_listYAxes != null ? m_listYAxes.Count : 0;
            // Axis labels are tried in this order: Y axis titles, Y axis units, X axis titles,
            // then X axis units, each from last axis to first. A label counts only when its axis
            // is visible, the label is visible and it has m_bUserInteraction set.
            for (int i = numYAxes - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                {
                    TitleBase ab = m_listYAxes[i].m_title;
                    if (ab.m_bVisible && ab.m_bUserInteraction)
                    {
                        ab.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (ab.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = ab;
                            return true;
                        }
                    }
                }
            }

            for (int i = numYAxes - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                {
                    TitleBase ab = m_listYAxes[i].m_units;
                    if (ab.m_bVisible && ab.m_bUserInteraction)
                    {
                        ab.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (ab.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = ab;
                            return true;
                        }
                    }
                }
            }
            // The X axis blocks are skipped entirely when there are no X axes or the list is null.
            int numXAxes = m_listXAxes != null ? m_listXAxes.Count : 0;
            if (numXAxes > 0)
            {
                for (int i = numXAxes - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        TitleBase ab = m_listXAxes[i].m_title;
                        if (ab.m_bVisible && ab.m_bUserInteraction)
                        {
                            ab.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                            if (ab.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = ab;
                                return true;
                            }
                        }
                    }
                }
                for (int i = numXAxes - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        TitleBase ab = m_listXAxes[i].m_units;
                        if (ab.m_bVisible && ab.m_bUserInteraction)
                        {
                            ab.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                            if (ab.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = ab;
                                return true;
                            }
                        }
                    }
                }
            }

            // This loop takes annotations where exactly one of m_bBehind and m_bRenderBehindAxes
            // is set. Those with both set wait until after the series and behind cursors, and
            // those with neither were handled without capture above.
            for (int i = numAnnotations - 1; i >= 0; i--)
            {
                AnnotationXY annotation = m_Chart.m_listDrawedAnnotations[i];
                if (annotation.m_bVisible && annotation.m_bBehind ^ annotation.m_bRenderBehindAxes)
                {
                    annotation.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false,
                                           bOverGraph, false);
                    if (annotation.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = annotation;
                        // Selecting this annotation deselects every other selected annotation in
                        // m_listAnnotations and frees its draw data. A repaint is requested only
                        // if at least one other annotation changed.
                        if (annotation.m_bSelected)
                        {
                            bool bDiisFoo = false;
                            if (m_listAnnotations != null)
                            {
                                foreach (AnnotationXY annot in m_listAnnotations)
                                {
                                    if (annot != annotation && annot.m_bSelected)
                                    {
                                        annot.m_bSelected = false;
                                        annot.FreeDrawData(FreeDrawDataReason.MouseEvent);
                                        bDiisFoo = true;
                                    }
                                }
                                if (bDiisFoo)
                                {
                                    //repaint diagram
                                    ExecPropertyChanged(this, this, 0, "");
                                }
                            }
                        }                        
                        return true;

                    }
                }
            }

            //Line Series Cursors 

            int numCursors = m_listCursors != null ? m_listCursors.Count : 0;
            // Holds the cursor that should keep drag priority. It is shared by the front cursor
            // loop, both event marker blocks and the behind cursor loop.
            LineSeriesCursor oDraggedCursor = null;
            // Every front cursor gets the event and the loop never stops early. HighlightedItem
            // ends up as the last cursor that reacted, while oDraggedCursor keeps the one that was
            // dragging or the first that reacted.
            for (Int16 i = 0; i < numCursors; i++)
            {
                LineSeriesCursor oLineSeriesCursor = m_listCursors[i];
                if (!oLineSeriesCursor.m_bBehind)
                {
                    // The cursor that was already dragging before this event is remembered before
                    // ProcessUserInteraction runs. That way it keeps priority over a cursor that only starts
                    // reacting now. If none was dragging, the first cursor that reacts becomes the
                    // dragged one.
                    if (oLineSeriesCursor.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                    {
                        oDraggedCursor = oLineSeriesCursor;
                    }
                    oLineSeriesCursor.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                    if (oLineSeriesCursor.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = oLineSeriesCursor;
                        if (oDraggedCursor == null)
                        {
                            oDraggedCursor = oLineSeriesCursor;
                        }
                        // A reacting cursor does not end the chain at once. The event markers
                        // below still run, and then the method returns at the bShortCutUsed check.
                        bShortCutUsed = true;
                    }
                }
            }

            // Example: cursor A at index 0 was dragging and cursor B at index 1 also reacts.
            // HighlightedItem becomes B and oDraggedCursor stays A, so A is stored in
            // m_oDraggedLineSeriesCursor.
            if (oDraggedCursor != null && oDraggedCursor != m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem)
            {
                //draw below the cursor being positioned by user
                m_oDraggedLineSeriesCursor = oDraggedCursor;
            }

            //list of series
            List<SeriesBaseXY> series = GetSeriesInDrawingOrder();

            int numEventMarkers = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            #region Chart Event Marker
            for (int i = numEventMarkers - 1; i >= 0; i--)
            {
                //check only the topmost one, even if overlapping
                ChartEventMarker eventmarker = m_listChartEventMarkers[i];	
                // This OR-assigns the ProcessUserInteraction result, so any marker that reports handling sets
                // bShortCutUsed even while its status stays Idle.
                bShortCutUsed |= eventmarker.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                // Once a chart event marker reacts, the method returns true in every branch. A
                // marker without m_bUserInteraction is reset to Idle first. A user-interactive
                // dragged cursor takes precedence over the marker, which is reset to Idle.
                if (eventmarker.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    if (!eventmarker.m_bUserInteraction)
                    {
                        SetInteractiveObjectToIdle(eventmarker);
                    }
                    else
                    {
                        if (oDraggedCursor != null && oDraggedCursor.m_bUserInteraction)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = oDraggedCursor;
                            SetInteractiveObjectToIdle(eventmarker);
                            return true;
                        }
                        else
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = eventmarker;
                        }
                    }
                    return true;
                }
                else
                {
                    // The label is tried only when its marker stayed Idle. A reacting label does
                    // not return; it sets bShortCutUsed, so the remaining markers and the series
                    // markers still get the event.
                    if (eventmarker.m_label != null && eventmarker.m_label.m_bVisible)
                    {
                        eventmarker.m_label.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (eventmarker.m_label.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            if (!eventmarker.m_label.m_bUserInteraction)
                            {
                                SetInteractiveObjectToIdle(eventmarker.m_label);
                            }
                            else
                            {
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = eventmarker.m_label;
                                bShortCutUsed = true;
                            }
                        }
                    }
                }
            }
            #endregion



            //series event marker
            foreach (SeriesBaseXY sbxy in series)
            {
                // Only these four series families carry event markers, and any other series type
                // is skipped with eventMarkers left null.
                System.Collections.Generic.IList<SeriesEventMarker> eventMarkers = null;
                if (sbxy is BlockSeriesBase)
                {
                    eventMarkers = (sbxy as BlockSeriesBase).m_listSeriesEventMarkers;
                }
                else if (sbxy is PointLineSeriesBase)
                {
                    eventMarkers = (sbxy as PointLineSeriesBase).m_listSeriesEventMarkers;
                }
                else if (sbxy is StockSeries)
                {
                    eventMarkers = (sbxy as StockSeries).m_listSeriesEventMarkers;
                }
                else if (sbxy is HighLowSeriesBase)
                {
                    eventMarkers = (sbxy as HighLowSeriesBase).m_listSeriesEventMarkers;
                }
                if (eventMarkers != null)
                {
                    for (int i = eventMarkers.Count - 1; 0 <= i; i--)
                    {
                        SeriesEventMarker eventmarker = eventMarkers[i];
                        if (eventmarker.m_bVisible)
                        {
                            eventmarker.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                            // Unlike chart event markers, a reacting series marker returns early
                            // only when a user-interactive dragged cursor takes precedence.
                            // Otherwise it sets bShortCutUsed and the loops go on.
                            if (eventmarker.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                            {
                                if (!eventmarker.m_bUserInteraction)
                                {
                                    SetInteractiveObjectToIdle(eventmarker);
                                }
                                else
                                {
                                    if (oDraggedCursor != null && oDraggedCursor.m_bUserInteraction)
                                    {
                                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = oDraggedCursor;
                                        SetInteractiveObjectToIdle(eventmarker);
                                        return true;
                                    }
                                    else
                                    {
                                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = eventmarker;
                                    }
                                }
                                bShortCutUsed = true;
                            }
                            else
                            {
                                if (eventmarker.m_label != null && eventmarker.m_label.m_bVisible)
                                {
                                    eventmarker.m_label.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                                    if (eventmarker.m_label.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                                    {
                                        if (!eventmarker.m_label.m_bUserInteraction)
                                        {
                                            SetInteractiveObjectToIdle(eventmarker.m_label);
                                        }
                                        else
                                        {
                                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = eventmarker.m_label;
                                            bShortCutUsed = true;
                                        }
                                    }

                                }
                            }

                        }
                    }
                }


            }

            // Any cursor, marker or label reaction above stops the chain here, so axes, series and
            // behind objects do not see this event.
            if (bShortCutUsed)
            {
                //do no more operations on this round
                return true;
            }

            {
                // Y axes are added before X axes, so Y axes get the event first. Every visible
                // axis is processed, and the last one that reacts ends up as HighlightedItem.
                List<AxisXYBase> lAxes = new List<AxisXYBase>(20);

                //list of y axes
                lAxes.AddRange(m_listYAxes);
                lAxes.AddRange(m_listXAxes);

                for (int a = 0; a < lAxes.Count; a++)
                {
                    AxisXYBase axis = lAxes[a];
                    if (axis != null && axis.m_bVisible)
                    {
                        //shortcut request from tick/tick label
                        axis.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bOverGraph, false);
                        if (axis.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            bShortCutUsed = true;
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = axis;
                        }
                    }
                }

                //third level: Cursors, THESE can not prevent action on the second level, thouh they can hit earlier
               bool bSetShortCut = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null;

                // The ref flag lets HandleSeriesXYDeviceButtonClicked claim HighlightedItem at
                // most once, and only when nothing held it before the series ran.
                bShortCutUsed |= HandleSeriesXYDeviceButtonClicked(eventArguments, eventType, bOverGraph, ref bSetShortCut, series);

                if (bShortCutUsed)
                {
                    return true;
                }

                //cursors, behind, i.e. on top of the area
                for (Int16 i = 0; i < numCursors; i++)
                {
                    LineSeriesCursor oLineSeriesCursor = m_listCursors[i];
                    if (oLineSeriesCursor.m_bBehind)
                    {
                        if (oLineSeriesCursor.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                        {
                            oDraggedCursor = oLineSeriesCursor;
                        }
                        oLineSeriesCursor.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (oLineSeriesCursor.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = oLineSeriesCursor;
                            if (oDraggedCursor == null)
                            {
                                oDraggedCursor = oLineSeriesCursor;
                            }
                            bShortCutUsed = true;
                        }
                    }
                }

                // m_oDraggedLineSeriesCursor is updated only when the dragged cursor differs from
                // the held item, the same rule as after the front cursor loop.
                if (oDraggedCursor != null && oDraggedCursor != m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem)
                {
                    //draw below the cursor being positioned by user
                    m_oDraggedLineSeriesCursor = oDraggedCursor;
                }

                if (bShortCutUsed)
                {
                    return true;
                }

                // The annotation count is read again here instead of reusing the value captured
                // earlier.
                numAnnotations = m_Chart.m_listDrawedAnnotations.Count;

                for (int i = numAnnotations - 1; i >= 0; i--)
                {
                    AnnotationXY annotation = m_Chart.m_listDrawedAnnotations[i];
                    // Only visible annotations with both m_bBehind and m_bRenderBehindAxes set are
                    // tried here, after the series and cursors.
                    if (annotation.m_bVisible && annotation.m_bBehind && annotation.m_bRenderBehindAxes)
                    {
                        annotation.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bOverGraph, false);
                        if (annotation.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = annotation;
                            if (annotation.m_bSelected)
                            {
                                bool bDiisFoo = false;
                                if (m_listAnnotations != null)
                                {
                                    foreach (AnnotationXY annot in m_listAnnotations)
                                    {
                                        if (annot != annotation && annot.m_bSelected)
                                        {
                                            annot.m_bSelected = false;
                                            annot.FreeDrawData(FreeDrawDataReason.MouseEvent);
                                            bDiisFoo = true;
                                        }
                                    }
                                    if (bDiisFoo)
                                    {
                                        //repaint diagram
                                        ExecPropertyChanged(this, this, 0, "");
                                    }
                                }
                            }
                            return true;

                        }
                    }
                }

                // This is reached only when nothing above consumed the event. The map item under the mouse is found
                // first (GetItemUnderMouse). A map item click is raised only for the primary button while an item is
                // under the mouse.
                HitTestMapItems(eventArguments);
                if (m_map != null && m_map.nvkjn != null && eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary))
                {
                    m_map.sqrzb(m_map.nvkjn, m_map.m_iMouseOverMapItemLayer);
                }

                // False tells the caller that no chart object consumed the event.
                return false;
            }
        }

        #region Handle series based on mouse movement
        /// <summary>
        /// Every series in the list gets the event in order. The first reacting Band whose
        /// m_bIsOverBorder is set wins immediately, and the loop breaks, so later series are not
        /// processed. Otherwise the first reacting series is kept as normal and later ones are
        /// collected for reset. The flag is passed by ref so the caller knows whether
        /// HighlightedItem was claimed.
        /// </summary>
        private bool HandleSeriesXYDeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bOverGraph, ref bool bSetShorCut, List<SeriesBaseXY> series)
        {
            List<SeriesBaseXY> sbxyRetarded = new List<SeriesBaseXY>(series.Count);
            ElvaRo.WinForms.Charting.SeriesXY.Band oBand = null;
            SeriesBaseXY normal = null;
            bool bfoo = false;
            for (int i = 0; i < series.Count; i++)
            {
                SeriesBaseXY sbxy = series[i];
                sbxy.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bOverGraph, false);
                if (sbxy.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    bfoo = true;
                    // A band that reacts away from its border is treated like any other series and
                    // can only become normal.
                    if (oBand == null && sbxy is ElvaRo.WinForms.Charting.SeriesXY.Band && (sbxy as ElvaRo.WinForms.Charting.SeriesXY.Band).m_bIsOverBorder)
                    {
                        oBand = sbxy as ElvaRo.WinForms.Charting.SeriesXY.Band;
                        break;
                    }
                    if (normal == null)
                    {
                        normal = sbxy;
                    }
                    else if (sbxy.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                    {
                        sbxyRetarded.Add(sbxy);
                    }
                }
            }
            if (oBand != null)
            {
                // If nothing is held, the band claims HighlightedItem. A held series is reset to
                // Idle and replaced by the band. A held object of any other type keeps the
                // interaction, and the band is reset instead. Example: series [S0 idle, S1 reacts,
                // S2 reacts, band B over border] gives B as the winner, while S1 and S2 are reset
                // to Idle.
                if (bSetShorCut)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = oBand;
                    bSetShorCut = false;
                }
                else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != oBand)
                {
                    if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY);
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = oBand;
                    }
                    else
                    {
                        SetInteractiveObjectToIdle(oBand);
                    }
                }
                foreach (SeriesBaseXY sbxy in sbxyRetarded)
                {
                    SetInteractiveObjectToIdle(sbxy);
                }
                if (normal != null)
                {
                    SetInteractiveObjectToIdle(normal);
                }
            }
            else if (normal != null)
            {
                if (bSetShorCut)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = normal;
                    bSetShorCut = false;
                }
                else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem != normal)
                {
                    // A held series is replaced by normal. A held UserInteractiveObject is
                    // replaced when it is Idle, and on ButtonUp the dragged cursor is also
                    // cleared. A dragging holder without m_bUserInteraction is reset and replaced.
                    // In any other state, or for a holder of another type, normal is reset to Idle
                    // and the holder keeps the interaction.
                    if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseXY)
                    {
                        SetInteractiveObjectToIdle(m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as SeriesBaseXY);
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = normal;
                    }
                    else if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is UserInteractiveObject)
                    {
                        UserInteractiveObject gggggg = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                        if (gggggg.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                            {
                                m_oDraggedLineSeriesCursor = null;
                            }
                            m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = normal;
                        }
                        else if (gggggg.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                        {
                            if(!gggggg.m_bUserInteraction)
                            {
                                SetInteractiveObjectToIdle(gggggg);
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = normal;
                            }
                            else
                            {
                                SetInteractiveObjectToIdle(normal);
                            }
                        }
                        else
                        {
                            SetInteractiveObjectToIdle(normal);
                        }
                    }
                    else
                    {
                        SetInteractiveObjectToIdle(normal);
                    }
                }
                // Series that reacted after the first one never keep the interaction, so only one
                // series stays non-Idle.
                foreach (SeriesBaseXY sbxy in sbxyRetarded)
                {
                    SetInteractiveObjectToIdle(sbxy);
                }
            }
            else
            {
                // No series reacted, so only the held item is adjusted. An Idle holder clears
                // m_oDraggedLineSeriesCursor on ButtonUp. A dragging holder without
                // m_bUserInteraction is reset. Otherwise, if the holder is not the remembered
                // dragged cursor, that cursor is reset to Idle.
                UserInteractiveObject aaa = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
                if (aaa != null)
                {
                    if (aaa.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
                    {
                        if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                        {
                            m_oDraggedLineSeriesCursor = null;
                        }
                    }
                    else if (aaa.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
                    {
                        if(!aaa.m_bUserInteraction)
                        {
                            SetInteractiveObjectToIdle(aaa);
                        }
                        else if(aaa != m_oDraggedLineSeriesCursor)
                        {
                            SetInteractiveObjectToIdle(m_oDraggedLineSeriesCursor as UserInteractiveObject);
                        }
                    }
                    else if (aaa != m_oDraggedLineSeriesCursor)
                    {
                        SetInteractiveObjectToIdle(m_oDraggedLineSeriesCursor as UserInteractiveObject);
                    }
                }

            }
            // True when any series left Idle during processing, even if this method then reset it
            // to Idle.
            return bfoo;
        }
        #endregion
        #endregion

 

    }

}

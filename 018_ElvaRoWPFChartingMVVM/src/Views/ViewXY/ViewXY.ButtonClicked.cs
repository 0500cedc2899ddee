/*
 * Routes pointer-device button events on an XY view through its chart elements in a fixed priority
 * order, and keeps the zoom and pan pointers in step with modifier keys. DeviceButtonClicked
 * offers the event to one group of elements after another, starting with the object captured
 * earlier in m_mousedObject.Item, then the chart title, scrollbars, legend boxes, titles,
 * annotations, cursors, event markers, axes and series, and finally the map. When an element
 * leaves the Idle interaction state, it is usually stored in m_mousedObject.Item and the method
 * returns true, so the groups after it never see the event. GetAll2DSeries gives a fixed type
 * order, and the legend box hit tests follow that order. UpdateCursorOnInputEvent calls
 * UpdateZoomCursor after key events when nothing is captured.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        #region methods
        /// <summary>
        /// Builds a new list on each call by appending every series list in a fixed type order,
        /// with image layers last. A null list adds nothing, so the result is empty, never null,
        /// when no series exist. The order matters to callers: the legend box handling below stops
        /// at the first series in this order that reports a hit.
        /// </summary>
        [Description("Gets all series")]
        public IList<SeriesBaseXY> GetAll2DSeries()
        {
            List<SeriesBaseXY> list = new List<SeriesBaseXY>();

            // Each count is read once before its loop, and a null list counts as zero.
            int count = m_listFreeformPointLineSeries != null ? m_listFreeformPointLineSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listFreeformPointLineSeries[i]);

            count = m_listPointLineSeries != null ? m_listPointLineSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listPointLineSeries[i]);

            count = m_listSampleDataSeries != null ? m_listSampleDataSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listSampleDataSeries[i]);

            count = m_listLineCollections != null ? m_listLineCollections.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listLineCollections[i]);

            count = m_listConstantLineSeries != null ? m_listConstantLineSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listConstantLineSeries[i]);

            count = m_listBarSeries != null ? m_listBarSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listBarSeries[i]);

            count = m_listBands != null ? m_listBands.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listBands[i]);

            count = m_listStockStickSeries != null ? m_listStockStickSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listStockStickSeries[i]);

            count = m_listHighLowSeries != null ? m_listHighLowSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listHighLowSeries[i]);

            count = m_listAreaSeries != null ? m_listAreaSeries.Count : 0;
            for (int i = 0; i < count; i++)
                list.Add(m_listAreaSeries[i]);

            int intensityGridCount = m_listIntensityGridSeries != null ? m_listIntensityGridSeries.Count : 0;
            for (int i = 0; i < intensityGridCount; i++)
                list.Add(m_listIntensityGridSeries[i]);

            int intensityMeshCount = m_listIntensityMeshSeries != null ? m_listIntensityMeshSeries.Count : 0;
            for (int i = 0; i < intensityMeshCount; i++)
                list.Add(m_listIntensityMeshSeries[i]);

            int polygonSeriesCount = m_listPolygonSeries != null ? m_listPolygonSeries.Count : 0;
            for (int i = 0; i < polygonSeriesCount; i++)
                list.Add(m_listPolygonSeries[i]);

            int sampleDataBlockSeriesCount = m_listSampleDataBlockSeries != null ? m_listSampleDataBlockSeries.Count : 0;
            for (int i = 0; i < sampleDataBlockSeriesCount; i++)
                list.Add(m_listSampleDataBlockSeries[i]);

            int liteSeriesCount = m_listLiteLineSeries != null ? m_listLiteLineSeries.Count : 0;
            for (int i = 0; i < liteSeriesCount; i++)
                list.Add(m_listLiteLineSeries[i]);

            int liteFreeformSeriesCount = m_listLiteFreeformLineSeries != null ? m_listLiteFreeformLineSeries.Count : 0;
            for (int i = 0; i < liteFreeformSeriesCount; i++)
                list.Add(m_listLiteFreeformLineSeries[i]);

            int digitalSeriesCount = m_listDigitalLineSeries != null ? m_listDigitalLineSeries.Count : 0;
            for (int i = 0; i < digitalSeriesCount; i++)
                list.Add(m_listDigitalLineSeries[i]);

            // Image layers last.
            int imageLayerCount = m_listImageLayers != null ? m_listImageLayers.Count : 0;
            for (int i = 0; i < imageLayerCount; i++)
                list.Add(m_listImageLayers[i]);

            return list;
        }

        /// <summary>
        /// Filters GetAll2DSeries by m_iLegendBoxIndex, keeping that method's type order. Null
        /// entries are skipped, and the result is a new list that is empty when no series uses the
        /// given index.
        /// </summary>
        internal IList<SeriesBaseXY> GetSeriesByLegendBoxIndex(int legendBoxIndex)
        {
            List<SeriesBaseXY> list = new List<SeriesBaseXY>();

            foreach (SeriesBaseXY series in GetAll2DSeries())
            {
                if (series != null && series.m_iLegendBoxIndex == legendBoxIndex)
                    list.Add(series);
            }

            return list;
        }

        /// <summary>
        /// Chooses the zoom pointer from the Shift and Control keys. Example: with both keys
        /// enabled in m_zoomPanOptions and both held, the pointer becomes ZoomXY. Shift alone gives
        /// ZoomX and Control alone gives ZoomY.
        /// </summary>
        internal bool UpdateZoomCursor(ModKeys modifierKeys)
        {
            // When an aspect ratio mode is active, both key flags are forced false, so only the
            // reset branch below can run.
            bool xyAspectRatio = m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off;
            bool shiftDown = !xyAspectRatio && m_zoomPanOptions.m_bShiftEnabled && (modifierKeys & ModKeys.Shift) != 0;
            bool ctrlDown = !xyAspectRatio && m_zoomPanOptions.m_bCtrlEnabled && (modifierKeys & ModKeys.Control) != 0;

            bool pointerSetToZoom = false;

            // Both keys are tested before either one alone, so holding both never falls through to
            // the single-axis pointers.
            if (shiftDown && ctrlDown)
            {
                SetChartCursor(MouseCursors.ZoomXY);
                pointerSetToZoom = true;
            }
            else if (shiftDown)
            {
                SetChartCursor(MouseCursors.ZoomX);
                pointerSetToZoom = true;
            }
            else if (ctrlDown)
            {
                SetChartCursor(MouseCursors.ZoomY);
                pointerSetToZoom = true;
            }
            else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
            {
                if (m_chart.Cursor == MouseCursors.ZoomX || m_chart.Cursor == MouseCursors.ZoomY ||
                    m_chart.Cursor == MouseCursors.ZoomXY)
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }

            // True when a zoom pointer was set, or whenever ZoomPanState is trkou.anabk, whatever the
            // keys.
            return pointerSetToZoom || ZoomPanState == ZoomPanState2D.Zooming;
        }

        /// <summary>
        /// Sets the pan pointer from m_zoomPanOptions.m_panDirection: Both gives Pan, Horizontal
        /// gives PanX and Vertical gives PanY. Any other direction leaves the current pointer
        /// unchanged.
        /// </summary>
        internal bool UpdatePanCursor(ModKeys modifierKeys)
        {
            if (m_zoomPanOptions.m_panDirection == PanDirection.Both)
                SetChartCursor(MouseCursors.Pan);
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Horizontal)
                SetChartCursor(MouseCursors.PanX);
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Vertical)
                SetChartCursor(MouseCursors.PanY);
            // The result depends only on ZoomPanState, not on the pointer set above.
            return ZoomPanState == ZoomPanState2D.Panning;
        }

        /// <summary>
        /// Refreshes the zoom pointer after a key event, but only when the view has an owner, no
        /// object is captured, and the event is Up or Press. Key Down events never change the
        /// pointer here.
        /// </summary>
        internal void UpdateCursorOnInputEvent(CommonKey inputEvent, ModKeys modifierKeys, KeyEventType eventType)
        {
            if (m_owner == null)
                return;

            // True when any of the left, middle or right buttons is mapped to Zoom. Either this or
            // wheel zooming not being Off is needed before the zoom pointer is updated.
            bool userInteractionLMBMW = m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom ||
                                                    m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
                                                    m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom;

            if (m_mousedObject.Item == null)
            {
                if (eventType == KeyEventType.Up || eventType == KeyEventType.Press)
                {
                    if (userInteractionLMBMW || m_zoomPanOptions.m_mouseWheelZooming != WheelZooming.Off)
                    {
                        UpdateZoomCursor(modifierKeys);
                    }
                }
            }
        }

        /// <summary>
        /// Inclusive bounds test against the plot area inside the margins. Example: with client
        /// width 800, left margin 50 and right margin 20, X passes from 50 to 780, both ends
        /// included. Without a chart the result is false.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            if (m_chart == null) return false;
            return (coord.X >= m_iMarginLeft && coord.X <= m_chart.m_iClientSizeW -
                m_iMarginRight && coord.Y >= m_iMarginTop && coord.Y <=
                m_chart.m_iClientSizeH - m_iMarginBottom);
        }

        /// <summary>
        /// Returns true when some element took the event, and false after the map handling at the
        /// end when none did. The group order below sets the priority, so moving a block changes
        /// which element wins overlapping hits.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_chart == null)
                return false;

            // The base class handles the event first, and its return value is not used.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            bool anyScrollbarInvolved = false;
            // Holds the negation of m_bUserInteractiveDeviceIsOverGraph. This value is passed to
            // the InteractiveDeviceStateChanged calls below as their fifth argument.
            bool mouseCursorOverGraph = !m_bUserInteractiveDeviceIsOverGraph;

            ElvaRo.RenderingDefinitions.Double2 xyPosition = m_chart.m_d2UserInteractiveDeviceEventCoord;

            // The casts truncate toward zero (12.7 becomes 12), and these integer pixels are used
            // in the legend box hit tests.
            int mousePositionX_pixels = (int)xyPosition.X;
            int mousePositionY_pixels = (int)xyPosition.Y;

            // The object captured by an earlier event gets this event first. If it stays non-Idle,
            // nothing else is tested. If it went Idle, it stays in m_mousedObject.Item and
            // processing goes on.
            if (m_mousedObject.Item != null)
            {
                if (m_mousedObject.Item is UserInteractiveObject)
                {
                    (m_mousedObject.Item as UserInteractiveObject).InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                    if ((m_mousedObject.Item as UserInteractiveObject).m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }

            // The chart title is tried only when it is visible and has user interaction enabled.
            // It is captured when it leaves Idle.
            if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, mouseCursorOverGraph, false);
                if (m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = m_chart.m_title;
                    return true;
                }
            }
          
            // Both scrollbar handlers run before the result is checked, so the vertical scrollbars
            // see the event even when a horizontal one took it.
            bool horizontalScrollBarDeviceButtonClicked = HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, mouseCursorOverGraph);
            bool verticalScrollBarDeviceButtonClicked = HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, mouseCursorOverGraph);
            if (horizontalScrollBarDeviceButtonClicked || verticalScrollBarDeviceButtonClicked)
            {
                return true;
            }

            // user interactions on legend boxes
            if (m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                // Legend boxes are walked from the last index to the first. For each box, the
                // series hit tests run only when the pointer is inside m_borderRect, with the
                // Right and Bottom edges included.
                for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                {
                    LegendBoxXY legendBox = m_listLegendBoxes[i];
                    if (mousePositionX_pixels >= legendBox.m_borderRect.X && mousePositionX_pixels <= legendBox.m_borderRect.Right &&
                        mousePositionY_pixels >= legendBox.m_borderRect.Y && mousePositionY_pixels <= legendBox.m_borderRect.Bottom) // hit test for legend box
                    {
                        var all2dSeries = GetAll2DSeries();

                        // Both fields are reset to null on every hit, before any series is tested.
                        legendBox.mtxgb = null;
                        legendBox.mtxgc = null;

                        // With checkboxes shown, every series gets the checkbox hit test.
                        // Otherwise series get the title test only when m_bMoveFromSeriesTitle is false.
                        // The first series in GetAll2DSeries order that reports a hit ends
                        // processing.
                        if (legendBox.m_bShowCheckboxes)
                        {
                            // The cast to LegendBoxObject requires that every series in the list
                            // be one. A series that is not would throw InvalidCastException here.
                            foreach (SeriesBaseXY xy in all2dSeries)
                            {
                                if (((LegendBoxObject)xy).HandleDeviceButtonClickedOnLegendBox(mousePositionX_pixels, mousePositionY_pixels, legendBox, this))
                                {
                                    return true;
                                }
                            }
                        }
                        else
                        if (!legendBox.m_bMoveFromSeriesTitle)
                        {
                            foreach (SeriesBaseXY xy in all2dSeries)
                            {
                                if (((LegendBoxObject)xy).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(mousePositionX_pixels, mousePositionY_pixels, legendBox, this))
                                {
                                    return true;
                                }
                            }
                        }
                    }

                    // LegendBox scrollbars
                    if (HandleDeviceButtonClickedOnLegendBoxScrollBars(legendBox, eventArguments, eventType, mouseCursorOverGraph))
                    {
                        return true;
                    }

                    // Let the legend box handle input if the previous checks did not set anything & the cursor is
                    // hovering over the legend box.
                    legendBox.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, mouseCursorOverGraph, false);
                    if (legendBox.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = legendBox;
                        return true;
                    }
                }
            }

            // Annotations with neither m_bBehind nor m_bRenderBehindAxes receive the event here,
            // but their state is not checked, so processing always continues past this loop. The
            // loop is skipped when ZoomPanState is trkou.anabk.
            int annotationCount = m_chart.m_listDrawedAnnotations.Count;
            // This front pass passes false as the fifth argument, unlike the later passes, which
            // pass mouseCursorOverGraph.
            if (ZoomPanState != ZoomPanState2D.Zooming && annotationCount > 0)
            {
                for (int i = annotationCount - 1; 0 <= i; i--)
                {
                    AnnotationXY annotation = m_chart.m_listDrawedAnnotations[i];
                    if (annotation.Visible && !annotation.m_bBehind && !annotation.m_bRenderBehindAxes)
                    {
                        annotation.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, false, false);
                    }
                }
            }

            // m_annotationMapPowered gets user interaction enabled only for this call. Afterwards
            // its interaction flag, m_bKeepCurrentState and m_eSelectedState are always reset.
            // Even when it left Idle and amxvq ran, the method does not return here.
            if (ZoomPanState != ZoomPanState2D.Zooming && m_chart.m_annotationMapPowered != null)
            {
                AnnotationXY annotationDragTarget = m_chart.m_annotationMapPowered;

                annotationDragTarget.m_bUserInteraction = true;
                annotationDragTarget.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, mouseCursorOverGraph, false);
                if (annotationDragTarget.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_chart.amxvq(annotationDragTarget, eventArguments);
                }

                annotationDragTarget.m_bUserInteraction = false;
                annotationDragTarget.m_bKeepCurrentState = false;
                annotationDragTarget.m_eSelectedState = AnnotationBase.SelectedState.Idle;

            }

            // Series titles, then polygon series titles, then band titles are each walked from the
            // last index. Only entries with a non-null m_titleRelated are tried, and the first
            // title that leaves Idle is captured.
            int titleCount = m_listSeriesTitles.Count;
            if (titleCount > 0)
            {
                for (int i = titleCount - 1; 0 <= i; i--)
                {
                    if (m_listSeriesTitles[i].m_titleRelated != null)
                    {
                        var current = m_listSeriesTitles[i].m_titleRelated as TitleBase;
                        current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                        if (current.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = current;

                            return true;
                        }
                    }
                }
            }

            TitleBase unitsTitle;
            TitleBase axisTitle;

            int listTitlesTopCount = m_listPolygonSeriesTitles.Count;
            if (listTitlesTopCount > 0)
            {
                for (int i = listTitlesTopCount - 1; 0 <= i; i--)
                {
                    if (m_listPolygonSeriesTitles[i].m_titleRelated != null)
                    {
                        var current = m_listPolygonSeriesTitles[i].m_titleRelated as TitleBase;
                        current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                        if (current.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = current;
                            return true;
                        }
                    }
                }
            }
              
            
            int listTitlesBottomCount = m_listBandTitles.Count;
            if (listTitlesBottomCount > 0)
            {
                for (int i = listTitlesBottomCount - 1; 0 <= i; i--)
                {
                    if (m_listBandTitles[i].m_titleRelated != null)
                    {
                        var current = m_listBandTitles[i].m_titleRelated as TitleBase;
                        current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                        if (current.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = current;
                            return true;
                        }
                    }
                }
            }
               
            
            // All Y-axis titles are tried before any Y-axis units. Both loops reuse this count,
            // walk from the last axis, and skip null, hidden or untitled axes.
            int yAxisCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            for (int i = yAxisCount - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                {
                    TitleBase current = m_listYAxes[i].m_title;

                    if (current.m_bVisible && current.m_bUserInteraction)
                    {
                        current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                        if (current.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = current;
                            return true;
                        }
                    }
                }
            }

            for (int i = yAxisCount - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                {
                    unitsTitle = m_listYAxes[i].m_units;
                    if (unitsTitle.m_bVisible && unitsTitle.m_bUserInteraction)
                    {
                        unitsTitle.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                        if (unitsTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_mousedObject.Item = unitsTitle;
                            return true;
                        }
                    }
                }
            }

            
            // The X-axis title and units loops run only when X axes exist, following the same
            // rules as the Y-axis loops.
            int xAxisCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            if (xAxisCount > 0)
            {
                for (int i = xAxisCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        TitleBase current = m_listXAxes[i].m_title;

                        if (current.m_bVisible && current.m_bUserInteraction)
                        {
                            current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                            if (current.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = current;
                                return true;
                            }
                        }
                    }

                }

                for (int i = xAxisCount - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        axisTitle = m_listXAxes[i].m_units;
                        if (axisTitle.m_bVisible && axisTitle.m_bUserInteraction)
                        {
                            axisTitle.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                            if (axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mousedObject.Item = axisTitle;
                                return true;
                            }
                        }
                    }
                }
            }


            // Picks annotations with exactly one of m_bBehind and m_bRenderBehindAxes set.
            // Example: m_bBehind true with m_bRenderBehindAxes false passes. With both true it is
            // skipped here and handled in the last annotation pass. With neither set it got the
            // earlier front pass.
            for (int i = annotationCount - 1; i >= 0; i--)
            {
                AnnotationXY annotation = m_chart.m_listDrawedAnnotations[i];
                if (annotation.Visible && annotation.m_bBehind ^ annotation.m_bRenderBehindAxes)
                {
                    annotation.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                    if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = annotation;

                        // Only one annotation can hold an editing focus at a time since
                        // keyboard input is tracked by a single editing focus variable.
                        // If the Annotation we clicked on indicates that it can hold
                        // editing focus after mouse click, remove that focus from other
                        // annotations.
                        if (annotation.m_bKeepCurrentState)
                        {
                            bool broughtToTop = false;
                            // A null annotation list is treated as empty. broughtToTop turns true
                            // when at least one other annotation lost its kept state, and
                            // ChildPropertyChanged is then raised once after the loop, not once
                            // per annotation.
                            foreach (AnnotationXY annot in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
                            {
                                if (annot != annotation && annot.m_bKeepCurrentState)
                                {
                                    annot.m_bKeepCurrentState = false;
                                    annot.FreeDrawData(FreeDrawDataReason.MouseEvent);
                                    broughtToTop = true;
                                }
                            }
                            if (broughtToTop)
                            {
                                ChildPropertyChanged(this, this, 0u, "");
                            }
                        }

                        return true;
                    }
                }
            }

            // Front cursors (m_bBehind false) are walked in index order without an early return,
            // so every front cursor gets the event. The last one left non-Idle becomes
            // m_mousedObject.Item. dragTrgtCursor ends as the last cursor found in Drag state
            // before its call, or, if there is none, the first cursor left non-Idle.
            int cursorCount = m_listCursors != null ? m_listCursors.Count : 0;
            LineSeriesCursor dragTrgtCursor = null;
            for (int i = 0; i < cursorCount; i++)
            {
                LineSeriesCursor cursor = m_listCursors[i];
                if (!cursor.m_bBehind)
                {
                    if (cursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        dragTrgtCursor = cursor;
                    cursor.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                    if (cursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = cursor;

                        if (dragTrgtCursor == null)
                            dragTrgtCursor = cursor;

                        // A non-Idle cursor only sets the flag here. The return waits until after
                        // the event markers, so the markers still get the event and may pass
                        // priority back to the drag cursor.
                        anyScrollbarInvolved = true;

                    }
                }
            }

            // A drag cursor that is not the captured object is kept in m_prevMousedObject.
            if (dragTrgtCursor != null && dragTrgtCursor != m_mousedObject.Item)
                m_prevMousedObject = dragTrgtCursor;


            // The same ordered list feeds both the series event marker pass and
            // DeviceButtonUpOverSeries below.
            IList<SeriesBaseXY> seriesList = BuildSeriesDrawOrder();

            int markerCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            // Chart event markers are walked from the last index. The value returned by each
            // marker's state call is ORed into the flag.
            for (int i = markerCount - 1; i >= 0; i--)
            {
                ChartEventMarker current = m_listChartEventMarkers[i];

                anyScrollbarInvolved |= current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);

                // A non-Idle marker always ends the method. If the pointer is not over it, it is
                // reset to Idle first. If the pointer is over both it and the drag cursor, the
                // cursor is captured and the marker is reset.
                if (current.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    if (!current.m_bMouseIsOver)
                    {
                        ViewBase.SetInteractiveObjectToIdle(current);
                    }
                    else
                    {
                        if (dragTrgtCursor != null && dragTrgtCursor.m_bMouseIsOver)
                        {
                            m_mousedObject.Item = dragTrgtCursor;
                            ViewBase.SetInteractiveObjectToIdle(current);
                            return true;
                        }

                        m_mousedObject.Item = current;
                    }

                    return true;
                }
                else
                {
                    // A marker's label is tried only when the marker itself stayed Idle. A label
                    // taking the event sets the flag without returning, so lower-index markers
                    // still get the event.
                    if (current.m_label != null && current.m_label.m_bVisible)
                    {
                        current.m_label.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                        {
                            if (current.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                if (!current.m_label.m_bMouseIsOver)
                                {
                                    ViewBase.SetInteractiveObjectToIdle(current.m_label);
                                }
                                else
                                {
                                    m_mousedObject.Item = current.m_label;
                                    anyScrollbarInvolved = true;
                                }
                            }
                        }
                    }
                }
            }

            foreach (SeriesBaseXY seriesBase in seriesList)
            {
                IList<SeriesEventMarker> markerList = null;
                // The marker list comes from the first matching base type in this chain. A series
                // of none of these types contributes no markers.
                if (seriesBase is BlockSeriesBase)
                    markerList = (seriesBase as BlockSeriesBase).m_listSeriesEventMarkers;
                else if (seriesBase is PointLineSeriesBase)
                    markerList = (seriesBase as PointLineSeriesBase).m_listSeriesEventMarkers;
                else if (seriesBase is StockSeries)
                    markerList = (seriesBase as StockSeries).m_listSeriesEventMarkers;
                else if (seriesBase is HighLowSeriesBase)
                    markerList = (seriesBase as HighLowSeriesBase).m_listSeriesEventMarkers;


                if (markerList != null)
                {
                    // Series markers follow the chart marker rules, except that a non-Idle marker
                    // only sets the flag. The early return happens only when the drag cursor wins.
                    for (int i = markerList.Count - 1; 0 <= i; i--)
                    {
                        SeriesEventMarker current = markerList[i];
                        if (current.m_bVisible)
                        {

                            current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                            if (current.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                if (!current.m_bMouseIsOver)
                                {
                                    ViewBase.SetInteractiveObjectToIdle(current);
                                }
                                else
                                {
                                    if (dragTrgtCursor != null && dragTrgtCursor.m_bMouseIsOver)
                                    {
                                        m_mousedObject.Item = dragTrgtCursor;
                                        ViewBase.SetInteractiveObjectToIdle(current);
                                        return true;
                                    }

                                    m_mousedObject.Item = current;
                                }

                                anyScrollbarInvolved = true;
                            }
                            else
                            {
                                if (current.m_label != null && current.m_label.m_bVisible)
                                {
                                    current.m_label.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                                    {
                                        if (current.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                                        {
                                            if (!current.m_label.m_bMouseIsOver)
                                            {
                                                ViewBase.SetInteractiveObjectToIdle(current.m_label);
                                            }
                                            else
                                            {
                                                m_mousedObject.Item = current.m_label;
                                                anyScrollbarInvolved = true;
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Stops here if any cursor, event marker or marker label took the event, so the axes
            // and series below are not offered it.
            if (anyScrollbarInvolved)
                return true;

            // Y axes come first, then X axes, in index order. Every visible axis gets the event,
            // and capture depends on m_eOverlapState rather than on the interaction state. The
            // last overlapping axis ends up in m_mousedObject.Item.
            List<AxisXYBase> axisList = new List<AxisXYBase>(20);
            axisList.AddRange(m_listYAxes);
            axisList.AddRange(m_listXAxes);

            for (int i = 0; i < axisList.Count; i++)
            {
                AxisXYBase current = axisList[i];
                if (current != null && current.m_bVisible)
                {
                    current.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, mouseCursorOverGraph, false);
                    if (current.m_eOverlapState != AxisXYBase.OverlapState.NotOver)
                    {
                        anyScrollbarInvolved = true;
                        m_mousedObject.Item = current;
                    }
                }
            }

            // True only when nothing has been captured so far. It is passed by reference, so the
            // series handler may change it.
            bool pointerInInteractiveZone = m_mousedObject.Item == null;
            // The cast requires that BuildSeriesDrawOrder return a List<SeriesBaseXY>. Any other
            // IList implementation would throw InvalidCastException.
            anyScrollbarInvolved |= DeviceButtonUpOverSeries(eventArguments, eventType, mouseCursorOverGraph, ref pointerInInteractiveZone, (List<SeriesBaseXY>)seriesList);

            if (anyScrollbarInvolved)
                return true;

            // Behind cursors are reached only when no front element, axis or series took the
            // event. They follow the front cursor rules and carry on with the dragTrgtCursor value
            // from that pass.
            for (int i = 0; i < cursorCount; i++)
            {
                LineSeriesCursor cursor = m_listCursors[i];
                if (cursor.m_bBehind)
                {
                    if (cursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        dragTrgtCursor = cursor;
                    cursor.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                    if (cursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = cursor;

                        if (dragTrgtCursor == null)
                            dragTrgtCursor = cursor;

                        anyScrollbarInvolved = true;
                    }
                }
            }


            if (dragTrgtCursor != null && dragTrgtCursor != m_mousedObject.Item)
                m_prevMousedObject = dragTrgtCursor;

            if (anyScrollbarInvolved)
                return true;


            // The count is read again here for the last pass, which takes only annotations that
            // have both m_bBehind and m_bRenderBehindAxes set.
            annotationCount = m_chart.m_listDrawedAnnotations.Count;
            for (int i = annotationCount - 1; i >= 0; i--)
            {
                AnnotationXY annotation = m_chart.m_listDrawedAnnotations[i];
                if (annotation.Visible && annotation.m_bBehind && annotation.m_bRenderBehindAxes)
                {
                    annotation.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseCursorOverGraph, false);
                    if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = annotation;

                        // Only one annotation can hold an editing focus at a time since
                        // keyboard input is tracked by a single editing focus variable.
                        // If the Annotation we clicked on indicates that it can hold
                        // editing focus after mouse click, remove that focus from other
                        // annotations.
                        if (annotation.m_bKeepCurrentState)
                        {
                            bool broughtToTop = false;
                            foreach (AnnotationXY annot in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
                            {
                                if (annot != annotation && annot.m_bKeepCurrentState)
                                {
                                    annot.m_bKeepCurrentState = false;
                                    annot.FreeDrawData(FreeDrawDataReason.MouseEvent);
                                    broughtToTop = true;
                                }
                            }
                            if (broughtToTop)
                            {
                                ChildPropertyChanged(this, this, 0u, "");
                            }
                        }

                        return true;
                    }
                }
            }

            // The map is the lowest-priority target and runs only when no other element took the
            // event. A pressed primary button over a hovered map item also triggers its
            // button-down handling, yet the method still returns false.
            HandleMapMouseMove(eventArguments);

            if (m_map != null && m_map.m_mouseOverItem != null && eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary))
                m_map.OnButtonDownOnMapItem(m_map.m_mouseOverItem, m_map.m_iMouseOverMapItemLayer);

            return false;
        }
        #endregion
    }
}

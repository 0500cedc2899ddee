/*
 * Gathers every XY series held by the view, picks mouse cursors for zoom and pan, tests whether a
 * point lies inside the margins, and routes each pointing-device button event through the view's
 * interactive objects. DeviceButtonClicked offers the event to one kind of object after another in
 * a fixed priority order, and most stages stop at the first object whose interaction state leaves
 * Idle. The winner is stored in m_context.m_activeUserInteractiveObject, and the next event offers
 * it the event first. Dragged cursors are also tracked through m_exclusiveCursorInteraction.
 * Unclaimed events reach axes, the background, cursors and annotations drawn behind, and finally
 * the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Helpers;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.EventMarkers;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Maps.Layers;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// XY graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
    {
        #region Utilities for internal use

        /// <summary>
        /// Gets all the series created to this View
        /// The series are in order of creation
        /// </summary>
        /// <returns>All the series</returns>
        [Description("Gets all series")]
        public IList<SeriesBaseXY> GetAll2DSeries()
        {
            // A new list is built on each call, so adding to or removing from the result does not
            // change the view's per-type lists.
            List<SeriesBaseXY> allSeries = new List<SeriesBaseXY>();

            // Series are grouped by type in this fixed sequence, freeform point-line first and
            // digital line last, and keep their list order within each type. A null per-type list
            // adds nothing. For example, two bar series created before one point-line series still
            // come after it in the result.
            int iSeriesCount_Utility_FreeformPointLine = (m_listFreeformPointLineSeries != null) ? m_listFreeformPointLineSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_FreeformPointLine; i++)
            {
                allSeries.Add(m_listFreeformPointLineSeries[i]);
            }
            int iSeriesCount_Utility_PointLine = (m_listPointLineSeries != null) ? m_listPointLineSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_PointLine; i++)
            {
                allSeries.Add(m_listPointLineSeries[i]);
            }
            int iSeriesCount_Utility_SampleData = (m_listSampleDataSeries != null) ? m_listSampleDataSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_SampleData; i++)
            {
                allSeries.Add(m_listSampleDataSeries[i]);
            }
            int iSeriesCount_Utility_LineCollection = (m_listLineCollections != null) ? m_listLineCollections.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_LineCollection; i++)
            {
                allSeries.Add(m_listLineCollections[i]);
            }
            int iSeriesCount_Utility_ConstantLine = (m_listConstantLineSeries != null) ? m_listConstantLineSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_ConstantLine; i++)
            {
                allSeries.Add(m_listConstantLineSeries[i]);
            }
            int iSeriesCount_Utility_BarSeries = (m_listBarSeries != null) ? m_listBarSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_BarSeries; i++)
            {
                allSeries.Add(m_listBarSeries[i]);
            }
            int iSeriesCount_Utility_Band = (m_listBands != null) ? m_listBands.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_Band; i++)
            {
                allSeries.Add(m_listBands[i]);
            }
            int iSeriesCount_Utility_StockStickSeries = (m_listStockStickSeries != null) ? m_listStockStickSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_StockStickSeries; i++)
            {
                allSeries.Add(m_listStockStickSeries[i]);
            }
            int iSeriesCount_Utility_HighLow = (m_listHighLowSeries != null) ? m_listHighLowSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_HighLow; i++)
            {
                allSeries.Add(m_listHighLowSeries[i]);
            }
            int iSeriesCount_Utility_Area = (m_listAreaSeries != null) ? m_listAreaSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_Area; i++)
            {
                allSeries.Add(m_listAreaSeries[i]);
            }
            int iSeriesCount_Utility_IntensityGridSeries = (m_listIntensityGridSeries != null) ? m_listIntensityGridSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_IntensityGridSeries; i++)
            {
                allSeries.Add(m_listIntensityGridSeries[i]);
            }
            int iSeriesCount_Utility_IntensityMeshSeries = (m_listIntensityMeshSeries != null) ? m_listIntensityMeshSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_IntensityMeshSeries; i++)
            {
                allSeries.Add(m_listIntensityMeshSeries[i]);
            }
            int iSeriesCount_Utility_PolygonSeries = (m_listPolygonSeries != null) ? m_listPolygonSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_Utility_PolygonSeries; i++)
            {
                allSeries.Add(m_listPolygonSeries[i]);
            }
            int iSeriesCount_SampleDataBlockSeries = (m_listSampleDataBlockSeries != null) ? m_listSampleDataBlockSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_SampleDataBlockSeries; i++)
            {
                allSeries.Add(m_listSampleDataBlockSeries[i]);
            }
            int iSeriesCount_LiteLineSeries = (m_listLiteLineSeries != null) ? m_listLiteLineSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_LiteLineSeries; i++)
            {
                allSeries.Add(m_listLiteLineSeries[i]);
            }
            int iSeriesCount_LiteFreeformLineSeries = (m_listLiteFreeformLineSeries != null) ? m_listLiteFreeformLineSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_LiteFreeformLineSeries; i++)
            {
                allSeries.Add(m_listLiteFreeformLineSeries[i]);
            }
            int iSeriesCount_DigitalLineSeries = (m_listDigitalLineSeries != null) ? m_listDigitalLineSeries.Count : 0;
            for (int i = 0; i < iSeriesCount_DigitalLineSeries; i++)
            {
                allSeries.Add(m_listDigitalLineSeries[i]);
            }

            // Utility_GetSeriesWithLegendBoxIndex and the legend-box click handling below both
            // walk the series in this type-grouped order.
            return allSeries;
        }

        /// <summary>
        /// Returns the series whose legend box index equals iLegendBoxIndex, in GetAll2DSeries
        /// order. The result is an empty list, not null, when none match. For example, with three
        /// series indexed 0, 1 and 1, asking for 1 returns the last two.
        /// </summary>
        internal IList<SeriesBaseXY> Utility_GetSeriesWithLegendBoxIndex(int iLegendBoxIndex)
        {
            List<SeriesBaseXY> lState = new List<SeriesBaseXY>();
            foreach (SeriesBaseXY seriesBaseXY in GetAll2DSeries())
            {
                // Null entries are skipped rather than dereferenced, and the index is compared
                // exactly with no range check.
                if ((seriesBaseXY != null) && (seriesBaseXY.m_iLegendBoxIndex == iLegendBoxIndex))
                {
                    lState.Add(seriesBaseXY);
                }
            }
            return lState;
        }

        /// <summary>
        /// Chooses a zoom cursor from the modifier keys in mouseEvent and reports whether the view
        /// is in a zooming mode. Single-axis and combined zoom cursors are offered only when the
        /// aspect ratio setting is None.
        /// </summary>
        internal bool ViewXY_SetZoomCursors(MouseEventFlags_t mouseEvent)
        {
            // Shift selects X and Ctrl selects Y, each only when that key is enabled in the zoom
            // options and its flag bit is set. For example, with both keys enabled and only Shift
            // down, X is true, Y is false, and the ZoomX cursor is set.
            bool isXZoomCursor = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == RenderingDefinitions.KeepAspectRatio.None)
                && (m_zoomPanOptions.m_bShiftEnabled && (mouseEvent & MouseEventFlags_t.KeyboardShiftDown) == MouseEventFlags_t.KeyboardShiftDown);
            bool isYZoomCursor = (m_zoomPanOptions.m_aspectRatio.m_aspectRatio == RenderingDefinitions.KeepAspectRatio.None)
                && (m_zoomPanOptions.m_bCtrlEnabled && (mouseEvent & MouseEventFlags_t.KeyboardCtrlDown) == MouseEventFlags_t.KeyboardCtrlDown);

            bool zoomCursorSet = false;
            // Both keys down gives the combined ZoomXY cursor. This test has to come before the
            // single-axis ones, or one of them would win instead.
            if (isXZoomCursor && isYZoomCursor)
            {
                SetChartCursor(MouseCursors.ZoomXY);
                zoomCursorSet = true;
            }
            else if (isXZoomCursor)
            {
                SetChartCursor(MouseCursors.ZoomX);
                zoomCursorSet = true;
            }
            else if (isYZoomCursor)
            {
                SetChartCursor(MouseCursors.ZoomY);
                zoomCursorSet = true;
            }
            else if (IsViewXY_zoomBandEnabled(false))
            {
                // With no modifier active, a zoom cursor left from an earlier event is reset to
                // Default, but only when IsViewXY_zoomBandEnabled(false) returns true. Any other
                // current cursor is left untouched.
                if ((m_chart.Cursor == MouseCursors.ZoomX)
                    || (m_chart.Cursor == MouseCursors.ZoomY)
                    || (m_chart.Cursor == MouseCursors.ZoomXY)
                    )
                {
                    SetChartCursor(MouseCursors.Default);
                }
            }

            // True when a zoom cursor was set during this call or when the rubber-band state says
            // zooming is enabled. Setting the cursor is enough on its own to return true, whatever
            // that state is.
            return zoomCursorSet || m_interactiveDeviceIfZoomRubberbandActiveState == InteractiveDeviceIfZoomRubberbandActiveState_t.SwitchToZoomingEnabled;
        }

        /// <summary>
        /// Sets the pan cursor that matches the configured pan direction. For any other direction
        /// value the cursor is not changed. The modifier flags are not consulted.
        /// </summary>
        internal bool ViewXY_SetPanCursors(MouseEventFlags_t mouseEvent)
        {
            if (m_zoomPanOptions.m_panDirection == PanDirection.Both) // => Pan X and Y
            {
                SetChartCursor(MouseCursors.Pan);
            }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Horizontal) // => Pan X only
            {
                SetChartCursor(MouseCursors.PanX);
            }
            else if (m_zoomPanOptions.m_panDirection == PanDirection.Vertical) // => Pan Y only
            {
                SetChartCursor(MouseCursors.PanY);
            }

            // The result depends only on the rubber-band state, not on which cursor was chosen.
            return m_interactiveDeviceIfZoomRubberbandActiveState == InteractiveDeviceIfZoomRubberbandActiveState_t.SwitchToPanningEnabled;
        }

        /// <summary>
        /// Updates zoom cursors only for button-down and move events. Other event types, and any
        /// event while an interactive object is active, leave the cursor as it is.
        /// </summary>
        internal void ViewXY_SetMouseEventCursors(MouseEventDetails_t eventDetails, MouseEventFlags_t eventFlags, MouseEventType_t mouseEvent)
        {
            // Nothing is done until margin sizes have been cached.
            if (m_cachedMarginSizes == null)
            {
                return;
            }

            // Zoom cursors matter when any of the three mouse buttons is mapped to Zoom, or when
            // wheel zooming is not disabled; the wheel case is checked below.
            bool isUserInteractionEnabled = (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom) || (m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom) || (m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom);

            if (m_context.m_activeUserInteractiveObject == null) // An active interactive object keeps its own mouse cursor.
            {

                if (mouseEvent == MouseEventType_t.MouseButtonDown || mouseEvent == MouseEventType_t.MouseMove)
                {
                    if (isUserInteractionEnabled || m_zoomPanOptions.m_mouseWheelZooming != MouseWheelZooming.Disabled)
                    {
                        // Only the cursor side effect is wanted here, so the returned flag is
                        // ignored.
                        ViewXY_SetZoomCursors(eventFlags);
                    }
                }

            }
        }

        #endregion Utilities for internal use


        /// <summary>
        /// Mouse monitoring helping function. Returns whether the position is inside the graph area between the margins.
        /// </summary>
        /// <param name="coord">Position in chart coordinates</param>
        /// <returns>True if the position is over the graph area</returns>
        override protected bool PositionOverGraph(CoordXY coord)
        {
            // Without a chart there are no dimensions to compare against, so no position counts as
            // over the graph.
            if (null == m_chart)
            {
                return false;
            }

            // All four bounds are inclusive. For example, with ChartWidth 800, left margin 60 and
            // right margin 20, X from 60 to 780 counts as inside, and X = 781 does not.
            return (
               (coord.X >= this.m_iMarginLeft) &&
               (coord.X <= m_chart.ChartWidth - this.m_iMarginRight) &&
               (coord.Y >= this.m_iMarginTop) &&
               (coord.Y <= m_chart.ChartHeight - this.m_iMarginBottom)
            );
        }

        /// <summary>
        /// Returns true when some object of this view took the event, and false when it fell
        /// through to the background and the map. The order of the stages below is the priority
        /// order, so changing it changes which object wins where hits overlap.
        /// </summary>
        override protected bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // A view with no chart handles nothing and does not even call the base handler.
            if (m_chart == null)
            {
                return false;
            }
            // The base handler always runs first, and its result is not used.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            bool userInteractionHandled = false;

            // Computed once from the view's over-graph flag and passed to every object below, so
            // each can react to clicks outside the graph area.
            bool isDeviceOutsideGraph = !m_bUserInteractiveDeviceIsOverGraph;

            global::ElvaRo.RenderingDefinitions.Double2 lPos = m_chart.m_mousePosition;
            // The mouse position is truncated to whole pixels for the legend-box rectangle tests.
            int mouseX = (int)lPos.X;
            int mouseY = (int)lPos.Y;

            // The object that was active after the previous event gets this event first, so an
            // interaction in progress keeps going even if the pointer is now over another object.
            // It keeps priority only while it stays out of Idle; otherwise the normal order below
            // runs, and the old reference is not cleared here.
            if (m_context.m_activeUserInteractiveObject != null)
            {
                UserInteractiveObject uiObject = m_context.m_activeUserInteractiveObject as UserInteractiveObject;

                if (uiObject != null)
                {
                    uiObject.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                    if (uiObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }
            // ****************************************
            // Graph title user interaction processing.
            if (this.m_chart.m_title != null && this.m_chart.m_title.m_bVisible && this.m_chart.m_title.m_bUserInteraction)
            {
                // The chart title is offered the event next, but only when it exists, is visible
                // and allows user interaction.
                this.m_chart.m_title.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, true, isDeviceOutsideGraph, false);
                if (this.m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    // Recording the title as active gives it first refusal on the next event.
                    m_context.m_activeUserInteractiveObject = this.m_chart.m_title;
                    return true;
                }
            }

            // ****************************************
            // Handle ScrollBars DeviceButtonClicked for XAxes
            bool wasHandlingScrollBarHorizontal = HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, isDeviceOutsideGraph);

            // ****************************************
            // Handle ScrollBars DeviceButtonClicked for YAxes
            bool wasHandlingScrollBarVertical = HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, isDeviceOutsideGraph);

            // ****************************************
            if (wasHandlingScrollBarHorizontal || wasHandlingScrollBarVertical)
            {
                // Processing given to ScrollBars
                return true;
            }

            // *****************************************
            // Legend boxes - DeviceButtonClicked.
            if (this.m_listLegendBoxes != null && 0 < this.m_listLegendBoxes.Count)
            {
                // Horizontal and vertical scroll bars have already had the event, and processing
                // ended if either claimed it. Legend boxes are then scanned from last to first, so
                // a box later in the list wins where boxes overlap.
                for (int i = this.m_listLegendBoxes.Count - 1; 0 <= i; i--)
                {
                    LegendBoxXY legendBoxXY = m_listLegendBoxes[i];

                    // The item hit tests run only when the pointer is inside the box outline, with
                    // all four edges inclusive.
                    if (mouseX >= legendBoxXY.m_rectOutline.X)
                    {
                        if (mouseX <= legendBoxXY.m_rectOutline.Right)
                        {
                            if (mouseY >= legendBoxXY.m_rectOutline.Y)
                            {
                                if (mouseY <= legendBoxXY.m_rectOutline.Bottom)
                                {

                                    IList<SeriesBaseXY> allSeries = GetAll2DSeries();
                                    // The scroll hover and pressed items are cleared on every
                                    // click inside the box, before the series get their turn.
                                    legendBoxXY.m_legendBoxItem_InteractionScrollMouseOver = null;
                                    legendBoxXY.m_legendBoxItem_InteractionScrollPressed = null;

                                    // With checkboxes shown, each series tests its custom label
                                    // area. Otherwise series titles are tested, and only when the
                                    // box is not set to move from the series title. The first
                                    // series that reports a hit ends processing.
                                    if (legendBoxXY.m_bShowCheckboxes)
                                    {
                                        foreach (SeriesBaseXY seriesBase in allSeries)
                                        {
                                            if (seriesBase.DeviceButtonClicked_SeriesCustomLabel(mouseX, mouseY, legendBoxXY, this))
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (!legendBoxXY.m_bMoveFromSeriesTitle)
                                        {
                                            foreach (SeriesBaseXY seriesBase in allSeries)
                                            {
                                                if (seriesBase.DeviceButtonClicked_SeriesTitle(mouseX, mouseY, legendBoxXY, this))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // This call and the box's own call below sit outside the outline test, so they
                    // run for every legend box wherever the pointer is.
                    if (HandleDeviceButtonClickedOnLegendBoxScrollBars(legendBoxXY, eventArguments, eventType, isDeviceOutsideGraph))
                    {
                        return true;
                    }

                    legendBoxXY.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, true, isDeviceOutsideGraph, false);
                    if (legendBoxXY.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_context.m_activeUserInteractiveObject = legendBoxXY;
                        return true;
                    }
                }
            }

            // This count is also reused by the annotation pass that follows the axis titles.
            int annotationCount_Clickable = m_chart.Annotations.Count;
            // While the rubber band is switched to zooming, annotations are skipped at this stage,
            // and so is the temporary annotation below.
            if (m_interactiveDeviceIfZoomRubberbandActiveState != InteractiveDeviceIfZoomRubberbandActiveState_t.SwitchToZoomingEnabled && annotationCount_Clickable > 0)
            {
                for (int i = annotationCount_Clickable - 1; 0 <= i; i--)
                {
                    AnnotationXY annotationXY = m_chart.Annotations[i];

                    // Only visible annotations that have neither the behind flag nor the
                    // render-behind-axes flag are forwarded here. Their state is not checked in
                    // this pass, so none of them becomes active and processing continues.
                    if (annotationXY.m_bVisible && !annotationXY.m_bBehind)
                    {
                        if (!annotationXY.m_bRenderBehindAxes)
                        {
                            annotationXY.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, false, false);
                        }
                    }
                }
            }

            // The temporary annotation gets the event with user interaction forced on for this one
            // call.
            if (m_interactiveDeviceIfZoomRubberbandActiveState != InteractiveDeviceIfZoomRubberbandActiveState_t.SwitchToZoomingEnabled && m_chart.m_temporaryAnnotation != null)
            {
                AnnotationXY annotationXY = m_chart.m_temporaryAnnotation;

                annotationXY.m_bUserInteraction = true;
                annotationXY.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, true, isDeviceOutsideGraph, false);

                if (annotationXY.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    // If the call moved it out of Idle, it is handed to the chart, together with
                    // the event arguments, through AddAnnotation.
                    m_chart.AddAnnotation(annotationXY, eventArguments);
                }

                // These resets run whether or not it was added, so the temporary object ends
                // inactive, non-interactive and anchored at the top-left corner. Processing then
                // continues rather than returning.
                annotationXY.m_bUserInteraction = false;
                annotationXY.m_isActivated = false;
                annotationXY.m_drawingReferenceCorner = AnnotationBase.DrawingReferenceCorner_t.TopLeft;
            }

            // Axis title panels come next, in three lists each scanned from last to first:
            // m_listYAxisTitlePanels, nvjlo and nvjlr. Entries without a panel object are skipped,
            // and the first title that leaves Idle becomes active and ends processing.
            int axisYTitlePanelCount = m_listYAxisTitlePanels.Count;
            if (axisYTitlePanelCount > 0)
            {
                for (int i = axisYTitlePanelCount - 1; 0 <= i; i--)
                {
                    if (m_listYAxisTitlePanels[i].AxisTitlePanelObject != null)
                    {
                        TitleBase titleBase = m_listYAxisTitlePanels[i].AxisTitlePanelObject as TitleBase;
                        titleBase.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                        if (titleBase.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_context.m_activeUserInteractiveObject = titleBase;
                            return true;
                        }
                    }
                }
            }
            int axisXTitlePanelCount = nvjlo.Count;
            if (axisXTitlePanelCount > 0)
            {
                for (int i = axisXTitlePanelCount - 1; 0 <= i; i--)
                {
                    if (nvjlo[i].AxisTitlePanelObject != null)
                    {
                        TitleBase titleBase = nvjlo[i].AxisTitlePanelObject as TitleBase;
                        titleBase.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                        if (titleBase.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_context.m_activeUserInteractiveObject = titleBase;
                            return true;
                        }
                    }
                }
            }

            int axisYTitlePanelPrecalculatedCount = nvjlr.Count;
            if (axisYTitlePanelPrecalculatedCount > 0)
            {
                for (int i = axisYTitlePanelPrecalculatedCount - 1; 0 <= i; i--)
                {
                    if (nvjlr[i].AxisTitlePanelObject != null)
                    {
                        TitleBase titleBase = nvjlr[i].AxisTitlePanelObject as TitleBase;
                        titleBase.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                        if (titleBase.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_context.m_activeUserInteractiveObject = titleBase;
                            return true;
                        }
                    }
                }
            }

            #region Y Axis real titles
            // Y axis titles come first, then Y axis units, then X axis titles and X axis units.
            // Each one is considered only when its axis is visible and the title itself is visible
            // and allows user interaction.
            int axisYCount_Clickable = m_listYAxes != null ? m_listYAxes.Count : 0;
            for (int i = axisYCount_Clickable - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_title != null)
                {
                    TitleBase titleBase = m_listYAxes[i].m_title;
                    if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                    {
                        titleBase.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                        if (titleBase.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_context.m_activeUserInteractiveObject = titleBase;
                            return true;
                        }
                    }
                }
            }
            #endregion

            #region Y Axis units
            int axisYCount_Clickable2 = m_listYAxes != null ? m_listYAxes.Count : 0;
            for (int i = axisYCount_Clickable2 - 1; i >= 0; i--)
            {
                if (m_listYAxes[i] != null && m_listYAxes[i].m_bVisible && m_listYAxes[i].m_units != null)
                {
                    TitleBase titleBase = m_listYAxes[i].m_units;
                    if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                    {
                        titleBase.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                        if (titleBase.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_context.m_activeUserInteractiveObject = titleBase;
                            return true;
                        }
                    }
                }
            }
            #endregion

            #region X Axis real titles
            int axisXCount_Clickable = m_listXAxes != null ? m_listXAxes.Count : 0;
            // This guard wraps both X passes; the region markers inside it do not change the block
            // structure.
            if (axisXCount_Clickable > 0)
            {
                for (int i = axisXCount_Clickable - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_title != null)
                    {
                        TitleBase titleBase = m_listXAxes[i].m_title;
                        if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                        {
                            titleBase.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                            if (titleBase.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_context.m_activeUserInteractiveObject = titleBase;
                                return true;
                            }
                        }
                    }
                }
            #endregion

                #region X Axis units
                for (int i = axisXCount_Clickable - 1; i >= 0; i--)
                {
                    if (m_listXAxes[i] != null && m_listXAxes[i].m_bVisible && m_listXAxes[i].m_units != null)
                    {
                        TitleBase titleBase = m_listXAxes[i].m_units;
                        if (titleBase.m_bVisible && titleBase.m_bUserInteraction)
                        {
                            titleBase.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                            if (titleBase.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                this.m_context.m_activeUserInteractiveObject = titleBase;
                                return true;
                            }
                        }
                    }
                }
                #endregion
            }

            // Visible annotations with exactly one of the two behind flags set are tested here,
            // after all titles. The loop uses the count read before the temporary annotation step.
            for (int i = annotationCount_Clickable - 1; i >= 0; i--)
            {
                AnnotationXY annotationXY = m_chart.Annotations[i];
                if (annotationXY.m_bVisible)
                {
                    if (annotationXY.m_bBehind != annotationXY.m_bRenderBehindAxes)
                    {
                        annotationXY.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);

                        if (annotationXY.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            m_context.m_activeUserInteractiveObject = annotationXY;
                            // Activating one annotation deactivates every other activated
                            // annotation in m_listAnnotations and frees its drawing data. A forced
                            // render is requested only if something actually changed. A null list
                            // is treated as empty.
                            if (annotationXY.m_isActivated)
                            {
                                bool anyChanged = false;
                                foreach (AnnotationXY ann in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
                                {
                                    if (ann != annotationXY && ann.m_isActivated)
                                    {
                                        ann.m_isActivated = false;
                                        ann.FreeDrawData(DrawingDevice.MainsDevice);
                                        anyChanged = true;
                                    }
                                }
                                if (anyChanged)
                                {
                                    FireViewXYForceRenderEvent(this, this, MouseEventFlags_t.None, "");
                                }
                            }

                            return true;
                        }
                    }
                }
            }

            // Cursors not drawn behind are processed in list order, and unlike earlier stages a
            // hit does not stop the loop. A cursor already in Drag before its call is recorded as
            // the exclusive one; otherwise the first cursor that leaves Idle is. Each hit cursor
            // overwrites the active object, so the last one hit wins.
            int cursorCount_AfterSeries = m_listCursors != null ? m_listCursors.Count : 0;
            LineSeriesCursor exclusiveCursorInteraction = null;
            for (int i = 0; i < cursorCount_AfterSeries; i++)
            {
                LineSeriesCursor cursor = m_listCursors[i];
                if (!cursor.m_bBehind)
                {
                    if (cursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        exclusiveCursorInteraction = cursor;
                    }
                    cursor.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                    if (cursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_context.m_activeUserInteractiveObject = cursor;
                        if (exclusiveCursorInteraction == null)
                        {
                            exclusiveCursorInteraction = cursor;
                        }
                        userInteractionHandled = true;
                    }
                }
            }
            // m_exclusiveCursorInteraction is updated only when the exclusive cursor differs from
            // the active object. For example, if A was dragging and B is also hit, B becomes
            // active and A is stored; if only A is hit, the field keeps its previous value.
            if (exclusiveCursorInteraction != null)
            {
                if (exclusiveCursorInteraction != m_context.m_activeUserInteractiveObject)
                {
                    m_exclusiveCursorInteraction = exclusiveCursorInteraction;
                }
            }

            // Fetched once and shared by the series event marker pass and the background handler
            // below.
            List<SeriesBaseXY> all2DSeries = GetAll2DSeriesForInteraction();

            #region Event marker interaction
            int chartWithSeries_Event_MarkersCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            // Chart event markers are scanned from last to first.
            for (int i = chartWithSeries_Event_MarkersCount - 1; i >= 0; i--)
            {
                ChartEventMarker eMarker = m_listChartEventMarkers[i];
                // Each marker's return value is OR-ed into userInteractionHandled even when its
                // state stays Idle.
                userInteractionHandled |= eMarker.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                // A marker hit always ends processing. A marker with interaction disabled is reset
                // to Idle. An enabled marker yields to an interaction-enabled exclusive cursor,
                // which becomes active instead; otherwise the marker becomes active itself.
                if (eMarker.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    if (!eMarker.m_bUserInteractionEnabled)
                    {
                        SetInteractiveObjectToIdle(eMarker);
                    }
                    else
                    {
                        if (exclusiveCursorInteraction != null && exclusiveCursorInteraction.m_bUserInteractionEnabled)
                        {
                            m_context.m_activeUserInteractiveObject = exclusiveCursorInteraction;
                            SetInteractiveObjectToIdle(eMarker);
                            return true;
                        }
                        else
                        {
                            m_context.m_activeUserInteractiveObject = eMarker;
                        }
                    }
                    return true;
                }
                else
                {
                    // A label is tried only when its marker stayed Idle. A label hit does not
                    // return, so a label on a marker checked later can replace it as the active
                    // object.
                    if (eMarker.m_label != null && eMarker.m_label.m_bVisible)
                    {
                        eMarker.m_label.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                        if (eMarker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                        {
                            if (!eMarker.m_label.m_bUserInteractionEnabled)
                            {
                                SetInteractiveObjectToIdle(eMarker.m_label);
                            }
                            else
                            {
                                m_context.m_activeUserInteractiveObject = eMarker.m_label;
                                userInteractionHandled = true;
                            }
                        }
                    }
                }
            }

            // Each series' marker list is taken from the first type in this order that matches.
            // Series of any other type contribute no markers.
            foreach (SeriesBaseXY seriesBase in all2DSeries)
            {
                IList<SeriesEventMarker> listSeriesEventMarker = null;

                if (seriesBase is BlockSeriesBase) listSeriesEventMarker = (seriesBase as BlockSeriesBase).m_listSeriesEventMarkers;
                else if (seriesBase is PointLineSeriesBase) listSeriesEventMarker = (seriesBase as PointLineSeriesBase).m_listSeriesEventMarkers;
                else if (seriesBase is StockSeries) listSeriesEventMarker = (seriesBase as StockSeries).m_listSeriesEventMarkers;
                else if (seriesBase is HighLowSeriesBase) listSeriesEventMarker = (seriesBase as HighLowSeriesBase).m_listSeriesEventMarkers;

                if (listSeriesEventMarker != null)
                {
                    for (int i = listSeriesEventMarker.Count - 1; 0 <= i; i--) // Iterating in reverse to emulate ZOrder
                    {
                        SeriesEventMarker eMarker = listSeriesEventMarker[i];
                        if (eMarker.m_bVisible)
                        {
                            eMarker.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                            // Same rules as for chart markers, except that a hit returns only when
                            // an exclusive cursor takes over. The hit also marks the event handled
                            // even when the marker is reset to Idle because its interaction is
                            // disabled.
                            if (eMarker.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                            {
                                if (!eMarker.m_bUserInteractionEnabled)
                                {
                                    SetInteractiveObjectToIdle(eMarker);
                                }
                                else
                                {
                                    if (exclusiveCursorInteraction != null && exclusiveCursorInteraction.m_bUserInteractionEnabled)
                                    {
                                        m_context.m_activeUserInteractiveObject = exclusiveCursorInteraction;
                                        SetInteractiveObjectToIdle(eMarker);
                                        return true;
                                    }
                                    else
                                    {
                                        m_context.m_activeUserInteractiveObject = eMarker;
                                    }
                                }
                                userInteractionHandled = true;
                            }
                            else
                            {
                                if (eMarker.m_label != null && eMarker.m_label.m_bVisible)
                                {
                                    eMarker.m_label.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                                    if (eMarker.m_label.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                                    {
                                        if (!eMarker.m_label.m_bUserInteractionEnabled)
                                        {
                                            SetInteractiveObjectToIdle(eMarker.m_label);
                                        }
                                        else
                                        {
                                            m_context.m_activeUserInteractiveObject = eMarker.m_label;
                                            userInteractionHandled = true;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
            #endregion

            // Any cursor, marker or label hit ends processing before the axes are considered.
            if (userInteractionHandled)
            {
                return true;
            }

            bool anyAxisInteractionHandled = false;

            // Y axes are offered before X axes, and 20 is only the starting capacity. Every
            // visible axis gets the event, and the last one reporting an interaction becomes
            // active.
            List<AxisXYBase> allAxes = new List<AxisXYBase>(20);
            allAxes.AddRange(m_listYAxes);
            allAxes.AddRange(m_listXAxes);

            for (int i = 0; i < allAxes.Count; i++)
            {
                AxisXYBase axis = allAxes[i];
                if (axis != null && axis.m_bVisible)
                {
                    axis.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, true, isDeviceOutsideGraph, false);
                    if (axis.m_interactionOccurred != AxisXYBase.InteractionState_t.DoNothing)
                    {
                        anyAxisInteractionHandled = true;
                        m_context.m_activeUserInteractiveObject = axis;
                    }
                }
            }

            // Counts as a background click only if no object is recorded as active. That includes
            // an object left active from before this event that did not claim it above.
            bool isBackgroundClicked = m_context.m_activeUserInteractiveObject == null;

            // The background handler may change isBackgroundClicked through the ref argument. Its
            // result is OR-ed with the axis result, and a true value ends processing.
            anyAxisInteractionHandled |= ViewXYDeviceButtonClickedBackground(eventArguments, eventType, isDeviceOutsideGraph, ref isBackgroundClicked, all2DSeries);

            if (anyAxisInteractionHandled)
            {
                return true;
            }

            // Cursors drawn behind get the same treatment as in the front pass, but only after the
            // axes and the background. exclusiveCursorInteraction carries over from the front
            // pass.
            for (int i = 0; i < cursorCount_AfterSeries; i++)
            {
                LineSeriesCursor cursor = m_listCursors[i];
                if (cursor.m_bBehind)
                {
                    if (cursor.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        exclusiveCursorInteraction = cursor;
                    }
                    cursor.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);
                    if (cursor.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_context.m_activeUserInteractiveObject = cursor;
                        if (exclusiveCursorInteraction == null)
                        {
                            exclusiveCursorInteraction = cursor;
                        }
                        userInteractionHandled = true;
                    }
                }
            }
            if (exclusiveCursorInteraction != null)
            {
                if (exclusiveCursorInteraction != m_context.m_activeUserInteractiveObject)
                {
                    m_exclusiveCursorInteraction = exclusiveCursorInteraction;
                }
            }
            if (userInteractionHandled)
            {
                return true;
            }

            // The count is read again so this pass covers the annotation list as it stands now.
            // Only visible annotations with both behind flags set are tested here, and activation
            // is handled as in the earlier pass.
            annotationCount_Clickable = m_chart.Annotations.Count;
            for (int i = annotationCount_Clickable - 1; i >= 0; i--)
            {
                AnnotationXY annotationXY = m_chart.Annotations[i];
                if (annotationXY.m_bVisible && annotationXY.m_bBehind && annotationXY.m_bRenderBehindAxes)
                {
                    annotationXY.DeviceButtonClicked(eventArguments, eventType, UserInteractiveObject.MouseBoundsExtension.LayoutMaximum, false, isDeviceOutsideGraph, false);

                    if (annotationXY.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_context.m_activeUserInteractiveObject = annotationXY;
                        if (annotationXY.m_isActivated)
                        {
                            bool anyChanged = false;
                            foreach (AnnotationXY ann in m_listAnnotations ?? Enumerable.Empty<AnnotationXY>())
                            {
                                if (ann != annotationXY && ann.m_isActivated)
                                {
                                    ann.m_isActivated = false;
                                    ann.FreeDrawData(DrawingDevice.MainsDevice);
                                    anyChanged = true;
                                }
                            }
                            if (anyChanged)
                            {
                                FireViewXYForceRenderEvent(this, this, MouseEventFlags_t.None, "");
                            }
                        }
                        return true;
                    }
                }
            }

            // Once nothing above has claimed the event, the map background handler always runs.
            ViewXYDeviceButtonClickedBackgroundMap(eventArguments);

            if (m_map != null && m_map.m_contextMenu != null)
            {
                // The map's context menu is shown for the primary button, and the map layer under
                // the mouse is passed along.
                if (eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary))
                {
                    m_map.ShowContextMenu(m_map.m_contextMenu, m_map.m_iMouseOverMapItemLayer);
                }
            }

            // False tells the caller that the view itself did not consume the event, even if the
            // map reacted to it.
            return false;
        }
    }
}

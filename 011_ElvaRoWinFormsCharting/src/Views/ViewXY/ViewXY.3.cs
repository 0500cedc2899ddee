/*
 * Handles a pointing-device button release in an XY view by offering it, in a fixed order, to the
 * chart title, scroll bars, legend boxes, annotations, titles, axis titles and units, axes, event
 * markers, cursors and series. The release may end a zoom rectangle or a map drag, or finish
 * dragging a series onto an axis or to another view. Two flags are passed by reference through
 * every handler call and shared by all of them. bCheckForIdleObjects records whether an object has
 * already claimed the release in the click state machine's current object.
 * bUserInteractiveObjectHasChanged records whether any object reacted. The series pass picks one
 * hit series, giving a band with hit priority precedence, and sets the other hit series to idle.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.ChartStructures;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Titles;



namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    /// <summary>
    /// Xy graph view. Allows super-fast data visualization in XY graph.
    /// </summary>
    public partial class ViewXY : View2D
	{

        #region methods

        #region private methods

        /// <summary>
        /// Button has been released from the device.
        /// </summary>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="chart"></param>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LanneRen chart)
        {
            // With no chart attached there is nothing to hit-test against, so the release is
            // reported as not handled.
            if (chartAttachedToThis == null) return false;

            // Objects are treated as all idle when the pointer is not over the graph. This value
            // is passed unchanged to every handler below.
            bool bAllObjectsIdle = !m_bUserInteractiveDeviceIsOverGraph;
            // bCheckForIdleObjects starts true and is turned false once an object takes the click.
            // After that, a later object that also accepts the release is set back to idle instead
            // of taking over.
            bool bCheckForIdleObjects = true;
            bool bUserInteractiveObjectHasChanged = false;

            #region button up event for title
            // Title, legend box and axis title passes are all skipped while a zoom rectangle is
            // being released, so the zoom branch at the end owns that release.
            if (m_viewState != ViewState.Zooming) //chart title
            {
                if (chartAttachedToThis.m_title != null && chartAttachedToThis.m_title.m_bVisible && chartAttachedToThis.m_title.m_bUserInteraction)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, chartAttachedToThis.m_title);
                }
            }
            #endregion button up event for title


            #region scroll bars

            // Scroll bars are offered the release before any legend box, title or axis, regardless
            // of view state.
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged);

            #endregion scroll bars


            // The mouse position is cut to whole pixels for every hit test below, for example
            // 120.7 becomes 120.
            Double2 mouseCoord = chartAttachedToThis.m_mouseCoordinates;
            int iMouseX = (int)mouseCoord.X;
            int iMouseY = (int)mouseCoord.Y;



            #region action for legend boxes

            if (m_viewState != ViewState.Zooming && m_listLegendBoxes != null && 0 < m_listLegendBoxes.Count)
            {
                // Legend boxes are walked from the last list entry to the first, so later entries
                // get the release before earlier ones.
                for (int i = m_listLegendBoxes.Count - 1; 0 <= i; i--)
                {
                    LegendBoxXY legendBox = m_listLegendBoxes[i];
                    if (legendBox != null && legendBox.m_bVisible && legendBox.m_bUserInteraction)
                    {
                        // The bounds test is inclusive on all four edges. With X = 10 and a width
                        // of 100, Right is 110, and a release at x = 110 still counts as inside.
                        if (iMouseX >= legendBox.m_rectangleBounds.X && iMouseX <= legendBox.m_rectangleBounds.Right &&
                            iMouseY >= legendBox.m_rectangleBounds.Y && iMouseY <= legendBox.m_rectangleBounds.Bottom)
                        {
                            IList<SeriesBaseXY> listSeries = GetAll2DSeries();

                            //init
                            legendBox.m_hitCheckbox = null;
                            // The hit fields are cleared before testing so that a value left over
                            // from an earlier click cannot carry into this one.
                            legendBox.m_hitBoxForAction = null;

                            // In checkbox mode only checkboxes are hit-tested. Otherwise the
                            // series titles are tested, and only when m_bMoveFromSeriesTitle is
                            // false.
                            if (legendBox.m_bShowCheckboxes)
                            {
                                foreach (SeriesBaseXY seriesBase in listSeries)
                                {
                                    #region checkboxes
                                    // The first series whose checkbox passes the hit test ends the
                                    // whole handler with true. No later legend box, title, axis or
                                    // series sees this release.
                                    if (((LegendBoxObject)seriesBase).OnHitTestCheckbox(iMouseX, iMouseY, legendBox, this))
                                    {
                                        // Visibility is toggled only when the hit test left
                                        // m_hitCheckbox set. A hit that leaves it null still
                                        // returns true, but changes nothing.
                                        if (legendBox.m_hitCheckbox != null)
                                            seriesBase.m_bVisible = !seriesBase.m_bVisible;

                                        // Bar layout is recomputed in pixels before the draw data
                                        // is freed. This lets the next render of a bar series use
                                        // the updated layout.
                                        if (seriesBase is BarSeries)
                                            UpdateBarSeriesLayoutWithBarWidthInPixels();

                                        seriesBase.FreeDrawData(false);

                                        //leave function..we found the checkbox series 
                                        return true;
                                    }
                                    #endregion checkboxes
                                }
                            }
                            else
                            {
                                //SERIES TITLES INSIDE LEGENDBOX 
                                if (!legendBox.m_bMoveFromSeriesTitle)
                                {
                                    // A hit on a series title returns true at once, with the same
                                    // early exit as a checkbox hit.
                                    foreach (SeriesBaseXY seriesBase in listSeries)
                                    {

                                        #region check for series titles
                                        if (((LegendBoxObject)seriesBase).OnHitTestTitle(iMouseX, iMouseY, legendBox, this))
                                        {
                                            return true;
                                        }
                                        #endregion 

                                    }

                                }
                            }// not checkbox
                        }

                        // These two calls sit outside the bounds check, so every visible
                        // interactive legend box gets its scroll bars and itself offered the
                        // release even when the pointer is outside its rectangle.
                        HandleDeviceButtonUpOnLegendBoxScrollBars(legendBox, eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged);

                        HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, legendBox);
                    }
                }
            }
            #endregion


            // The annotation count is read once here and reused by every annotation pass below, so
            // all passes walk the same index range.
            int i2AnnotationsBehindCount = chartAttachedToThis.m_listAnnotations.Count;

            #region annotations (behind data)
            // First annotation pass: only annotations with both m_bBehind and m_bRenderBehindAxes
            // false, and only when the view is over the graph.
            if (m_viewState == ViewState.OverGraph)
            {
                if (0 < i2AnnotationsBehindCount)
                {
                    HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, i2AnnotationsBehindCount, false, false);
                }
            }
            #endregion annotations


            #region titles
            // Each legend box entry offers its m_potentialUIO, cast with as to TitleBase, in
            // reverse list order.
            int i_legendBoxes_2DgAllCount = m_legendBoxes_2DgAll.Count;
            if (m_viewState != ViewState.Zooming)
            {
                if (0 < i_legendBoxes_2DgAllCount)
                {
                    for (int i = i_legendBoxes_2DgAllCount - 1; 0 <= i; i--)
                    {
                        if (m_legendBoxes_2DgAll[i].m_potentialUIO != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, m_legendBoxes_2DgAll[i].m_potentialUIO as TitleBase);
                        }
                    }
                }
            }
            // The same reverse walk is applied to the m_potentialUIO of each entry in nvjlo.
            int iAxesTitles = nvjlo.Count;
            if (m_viewState != ViewState.Zooming)
            {
                if (0 < iAxesTitles)
                {
                    for (int i = iAxesTitles - 1; 0 <= i; i--)
                    {
                        if (nvjlo[i].m_potentialUIO != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged,
                                nvjlo[i].m_potentialUIO as TitleBase);
                        }
                    }
                }
            }
            // The same reverse walk is applied to the m_potentialUIO of each entry in nvjlr.
            int iAxesUnits = nvjlr.Count;
            if (m_viewState != ViewState.Zooming)
            {
                if (0 < iAxesUnits)
                {
                    for (int i = iAxesUnits - 1; 0 <= i; i--)
                    {
                        if (nvjlr[i].m_potentialUIO != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged,
                                nvjlr[i].m_potentialUIO as TitleBase);
                        }
                    }
                }
            }
            #endregion titles

            #region axes title and units
            // A null Y axis list counts as zero axes, so both the title loop and the unit loop are
            // skipped.
            int iYCount = m_listYAxes != null ? m_listYAxes.Count : 0;
            if (m_viewState != ViewState.Zooming)
            {
                #region axis title

                // Titles of Y axes are offered in reverse order. An axis must be visible, and its
                // title must be visible and allow user interaction.
                if (0 < iYCount)
                {
                    for (int i = iYCount - 1; i >= 0; i--)
                    {
                        AxisY axisY = m_listYAxes[i];
                        if (axisY != null && axisY.m_bVisible && axisY.m_title != null)
                        {
                            TitleBase axisTitle = axisY.m_title;

                            if (axisTitle.m_bVisible && axisTitle.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, axisTitle);
                            }
                        }
                    }
                }
                #endregion axis title

                #region axis unit
                // Units of Y axes go through a second reverse loop after all Y titles, with the
                // same visibility and interaction checks.
                if (0 < iYCount)
                {
                    for (int i = iYCount - 1; i >= 0; i--)
                    {
                        AxisY axisY = m_listYAxes[i];
                        if (axisY != null && axisY.m_bVisible && axisY.m_units != null)
                        {
                            TitleBase axisUnit = axisY.m_units;

                            if (axisUnit.m_bVisible && axisUnit.m_bUserInteraction)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, axisUnit);
                            }
                        }
                    }
                }

                #endregion axis unit

            }

            // X axes follow the same scheme as Y axes: all titles first, then all units, both in
            // reverse order. A null list counts as zero.
            int iXCount = m_listXAxes != null ? m_listXAxes.Count : 0;
            if (m_viewState != ViewState.Zooming && 0 < iXCount)
            {
                #region axis title

                for (int i = iXCount - 1; 0 <= i; i--)
                {
                    AxisX axisX = m_listXAxes[i];
                    if (axisX != null && axisX.m_bVisible && axisX.m_title != null)
                    {
                        TitleBase axisTitle = axisX.m_title;

                        if (axisTitle.m_bVisible && axisTitle.m_bUserInteraction)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, axisTitle);
                        }
                    }
                }
                #endregion axis title

                #region axis unit
                for (int i = iXCount - 1; 0 <= i; i--)
                {
                    AxisX axisX = m_listXAxes[i];
                    if (axisX != null && axisX.m_bVisible && axisX.m_units != null)
                    {
                        TitleBase axisUnit = axisX.m_units;

                        if (axisUnit.m_bVisible && axisUnit.m_bUserInteraction)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, axisUnit);
                        }
                    }
                }

                #endregion axis unit
            }


            #endregion axes title and units
            // Everything below, up to the zoom branch, runs only while the pointer state is over
            // the graph.
            if (m_viewState == ViewState.OverGraph)
            {


                // Second annotation pass: annotations not behind the data but rendered behind
                // axes.
                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, i2AnnotationsBehindCount, false, true);


                #region cursors that are not behind the chart


                // Cursors with m_bBehind false are handled here in forward order. Cursors behind
                // the chart get a later pass.
                int iCursorCount = m_listCursors != null ? m_listCursors.Count : 0;
                if (0 < iCursorCount)
                {
                    for (int i = 0; i < iCursorCount; i++)
                    {
                        if (m_listCursors[i].m_bBehind == false)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, m_listCursors[i]);
                        }
                    }
                }
                #endregion cursors


                // A dragged object whose dragging is disabled is cleared from nvjkz, so this
                // release takes the path used when nothing is dragged.
                if (nvjkz != null && nvjkz.m_bDisableDragging)
                {
                    nvjkz = null;
                }

                // The interactive series list is built once. It is shared by the series event
                // marker pass and the series hit pass.
                List<SeriesBaseXY> listSeries4D = GetInteractiveSeriesList();

                // Y axes are added before X axes, so an index below iYCount always refers to a Y
                // axis. The drop logic below relies on this order.
                List<AxisXYBase> listYX = new List<AxisXYBase>(20);
                listYX.AddRange(m_listYAxes);
                listYX.AddRange(m_listXAxes);

                if (nvjkz == null)
                {
                    #region axes (no series dragging)
                    // No drag in progress: each visible axis, Y axes first, is offered the release
                    // as an edit action.
                    for (int i = 0; i < listYX.Count; i++)
                    {
                        AxisXYBase axis = listYX[i];
                        if (axis != null && axis.m_bVisible)
                        {
                            // The flag becomes true when this axis is already the click state
                            // machine's current object, even if the axis does not accept the
                            // release.
                            bUserInteractiveObjectHasChanged |= m_nStateMachineClick.m_currentObject == axis;

                            // An accepting axis takes m_currentObject only if nothing claimed the
                            // click earlier. Otherwise it is set back to idle.
                            if (axis.ProcessDeviceButtonAction(eventArguments, eventType, UserInteractiveActionType.Edit, true, bAllObjectsIdle, false))
                            {
                                if (!bCheckForIdleObjects)
                                {
                                    //User has pressed button over some object and that object has already changed it's state to idle.
                                    //HandleDeviceButtonUpAction() has not been called for that object since call for it is skipped after bCheckForIdleObjects is changed to false. 
                                    //Remember set that object to be Idle since it will be overloaded by the following call.
                                    ViewBase.SetInteractiveObjectToIdle(axis);
                                }
                                else
                                {
                                    m_nStateMachineClick.m_currentObject = axis;
                                }

                                bCheckForIdleObjects = false;
                                bUserInteractiveObjectHasChanged = true;
                            }

                            // Every visible axis is marked as checked for this release, whether or
                            // not it accepted it.
                            axis.m_bButtonUpChecked = true;
                        }
                    }
                    // Chart event markers and then series event markers get the release after the
                    // axes.
                    HandleEventMarkersDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged);
                    HandleSeriesEventMarkersDeviceButtonUp(eventArguments, eventType, listSeries4D, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged);

                    // If any object reacted, the series, behind cursors and final pass are
                    // skipped. Only the behind annotation pass runs before returning true.
                    if (bUserInteractiveObjectHasChanged)
                    {
                        HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, i2AnnotationsBehindCount, true, true);
                        return true;
                    }
                    #endregion axes (no series dragging)
                }
                else
                {
                    #region series in drag action

                    #region axes
                    // A drag is in progress: every non-null axis is processed, visible or not, to
                    // see whether it received the dropped series.
                    for (int i = 0; i < listYX.Count; i++)
                    {
                        AxisXYBase axis = listYX[i];

                        if (axis != null)
                        {
                            axis.ProcessDeviceButtonAction(eventArguments, eventType, UserInteractiveActionType.Edit, true, bAllObjectsIdle, false);
                            // A drop counts only when the axis reports Dropped and allows series
                            // drag and drop.
                            if (axis.m_dragDropState == AxisXYBase.DragDropState.Dropped && axis.m_bAllowSeriesDragDrop)
                            {
                                // i indexes the combined Y-then-X list, so only a drop on a Y axis
                                // reassigns the series' Y axis.
                                if (i < iYCount && nvjkz.m_iAssignYAxisIndex != i)
                                {
                                    // Example: with 2 Y axes and 3 X axes, a drop on index 1 moves
                                    // the series to Y axis 1, while a drop on index 3 (an X axis)
                                    // changes no axis assignment.
                                    nvjkz.AssignYAxisIndex = i;

                                    // The visual structure is rebuilt after the new Y axis is
                                    // assigned. The series is then set idle before the parent node
                                    // is told that this child changed.
                                    ChangeSeriesVisualStructureForRendering();

                                    nvjkz.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                                    ((IChartNodeInt)chartAttachedToThis).OnChildNodeChanged(this, nvjkz, 1u, "");

                                }
                                // The chart manager is notified of every accepted drop, including
                                // one that left the Y axis index unchanged.
                                if (chartAttachedToThis.m_chartManager != null)
                                {
                                    chartAttachedToThis.m_chartManager.SeriesDroppedOnAxis(chartAttachedToThis, this, nvjkz);
                                }

                                // The drag is ended by setting the object idle and freeing its
                                // draw data. nvjkz is cleared last because the calls above still
                                // need it.
                                nvjkz.m_interactionState = UserInteractiveObject.InteractionState.Idle;
                                nvjkz.FreeDrawData(false);
                                nvjkz = null;

                                // The receiving axis becomes the current object, and the handler
                                // ends after the behind annotation pass.
                                m_nStateMachineClick.m_currentObject = axis;
                                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, i2AnnotationsBehindCount, true, true);
                                return true;
                            }

                            // An axis that is itself in a drag state also ends the handler here,
                            // so no series or marker handling follows.
                            if (axis.m_dragState != AxisXYBase.AxisDragState.None)
                            {
                                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, i2AnnotationsBehindCount, true, true);
                                return true;
                            }

                        }
                    }
                    #endregion
                    //drag&drop to another view, if defined (chartmanager)
                    if (chartAttachedToThis.m_chartManager != null)
                    {
                        // If no axis took the drop, a chart manager is handed the series and the
                        // pointer position, and nvjkz is cleared. Without a manager, nvjkz stays
                        // set and is handled below.
                        chartAttachedToThis.m_chartManager.SeriesDropped(chartAttachedToThis, this, nvjkz, new PointFloatXY(iMouseX, iMouseY));
                        nvjkz = null;
                    }

                    HandleEventMarkersDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged);
                    HandleSeriesEventMarkersDeviceButtonUp(eventArguments, eventType, listSeries4D, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged);

                    // Behind cursors are handled inside this branch only when something already
                    // reacted. The handler then returns true.
                    if (bUserInteractiveObjectHasChanged)
                    {
                        if (m_viewState != ViewState.Zooming && 0 < iCursorCount)
                        {
                            for (int i = 0; i < iCursorCount; i++)
                            {
                                if (m_listCursors[i].m_bBehind)
                                {
                                    HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, m_listCursors[i]);
                                }
                            }
                        }

                        // A series still being dragged takes the release. Any other current object
                        // is set idle, and the series goes to Release with Selected as its
                        // previous state.
                        if (nvjkz != null)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, nvjkz);
                            if (m_nStateMachineClick.m_currentObject != null && m_nStateMachineClick.m_currentObject != (object)nvjkz)
                            {
                                ViewBase.SetInteractiveObjectToIdle(m_nStateMachineClick.m_currentObject as UserInteractiveObject);
                                nvjkz.m_previousState = UserInteractiveObject.InteractionState.Selected;
                                nvjkz.m_interactionState = UserInteractiveObject.InteractionState.Release;
                            }
                            m_nStateMachineClick.m_currentObject = nvjkz;
                        }
                        else
                        {
                            // Without a dragged series, normal series hit handling runs. Its
                            // return value is not used here because this branch returns true
                            // anyway.
                            HandleSeriesDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, listSeries4D);
                        }

                        HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, i2AnnotationsBehindCount, true, true);
                        return true;
                    }
                    #endregion series in drag action
                }

                #region series
                // The series pass runs after the axis and marker passes, so a series claims the
                // click only if nothing above did.
                bUserInteractiveObjectHasChanged |= HandleSeriesDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, listSeries4D);
                #endregion series

                #region cursors behind the chart
                // Cursors marked behind are handled after the series, in forward order, and never
                // while zooming.
                if (m_viewState != ViewState.Zooming && 0 < iCursorCount)
                {
                    for (int i = 0; i < iCursorCount; i++)
                    {
                        if (m_listCursors[i].m_bBehind)
                        {
                            HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, m_listCursors[i]);
                        }
                    }
                }
                #endregion

                // Last annotation pass: annotations both behind the data and behind axes, checked
                // after all other objects.
                HandleAnnotationsDeviceButtonUp(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, i2AnnotationsBehindCount, true, true);

                if (bUserInteractiveObjectHasChanged)
                {
                    return true;
                }
            }
            else if(m_viewState == ViewState.Zooming)
            {
                #region button up event for zooming
                // The release ends a zoom only when at least one of the left, middle or right
                // buttons is mapped to zoom.
                if (m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction.Zoom || m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction.Zoom ||
                    m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction.Zoom)
                {
                    #region zoom or reset zoom by using mouse coordinates
                    bool xMinOver = false;
                    bool xMaxOver = false;
                    bool yMinOver = false;
                    bool yMaxOver = false;
                    // When zoom is limited to the graph, the mouse position may be adjusted
                    // through the ref parameters, and the four flags report which edges it went
                    // past. Otherwise all four flags stay false.
                    if (m_zoomPanOptions.m_bRectangleZoomLimitInsideGraph)
                    {
                        GetXScaleAndOutsideOverStates(ref iMouseX, ref iMouseY, out xMinOver, out xMaxOver, out yMinOver, out yMaxOver);
                    }
                    // The zoom rectangle runs from the stored button-down position to the possibly
                    // adjusted release position.
                    ZoomOrResetZoomInsideGraph(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y, iMouseX, iMouseY, xMinOver, xMaxOver, yMinOver, yMaxOver);

                    ViewBase.SetInteractiveObjectToIdle(m_nStateMachineClick.m_currentObject as UserInteractiveObject);
                    bUserInteractiveObjectHasChanged = true;
                    #endregion zoom or reset zoom by using mouse coordinates
                }


                // The selector rectangles are cleared and the state returns to over-graph even
                // when no button is mapped to zoom.
                rectangleSelectorStart    = RectangleRD.Empty;
                rectangleSelectorEnd = RectangleRD.Empty;
                m_viewState = ViewState.OverGraph;
                nvjln.TimerTick();
                #endregion button up event for zooming
            }
            else if(m_viewState == ViewState.DragMap)
            {
                // Ending a map drag switches the map viewport back to the primary one.
                if (m_map != null)
                    m_map.ChangeViewportBackToPrimary();

                m_viewState = ViewState.OverGraph;

                // nvjmf is consumed once: it is reset and makes this release report handled.
                if (nvjmf)
                {
                    nvjmf = false;
                    return true;
                }
            }
            // Returns true if any object reacted to the release in the title, scroll bar, legend
            // box or axis passes, or in the zoom branch.
            return bUserInteractiveObjectHasChanged;
        }

        /// <summary>
        /// Offers the release to each interactive series as an edit action and picks one winner
        /// among those that end up not idle. The first band with hit priority wins and stops the
        /// loop, so series after it are not processed at all. Otherwise the first non-idle series
        /// wins. The winner takes the current object if no object has claimed the click yet, or if
        /// the current object is another series. It is set idle when some other object already
        /// holds the click. Every other hit series is set idle. Returns whether any series was hit.
        /// </summary>
        private bool HandleSeriesDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bAllObjectsIdle, ref bool bCheckForIdleObjects, List<SeriesBaseXY> listSeries4D)
        {
            // Capacity matches the series count, since at most every series can be hit.
            List<SeriesBaseXY> listOtherHitSeries = new List<SeriesBaseXY>(listSeries4D.Count);
            Band hitBand = null;
            SeriesBaseXY firstHitSeries = null;
            bool b_seriesWasHit = false;

            for (int i = 0; i < listSeries4D.Count; i++)
            {
                SeriesBaseXY seriesBase = listSeries4D[i];

                seriesBase.ProcessDeviceButtonAction(eventArguments, eventType, UserInteractiveActionType.Edit, true, bAllObjectsIdle, false);
                // A series left idle after processing was not hit and takes no part in choosing
                // the winner.
                if (seriesBase.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    continue;
                }

                b_seriesWasHit = true;

                Band band = seriesBase as Band;
                // Example: for series A (hit), B (priority band, hit) and C, A becomes
                // firstHitSeries, B becomes hitBand and the loop breaks, so C is never processed
                // and A is set idle below.
                if (hitBand == null && band != null && band.m_bHitPriority)
                {
                    hitBand = band;
                    break;
                }

                if (firstHitSeries == null)
                {
                    firstHitSeries = seriesBase;
                }
                else
                {
                    listOtherHitSeries.Add(seriesBase);
                }
            }

            if (hitBand != null)
            {
                // No object has claimed the click yet, so the band takes it and the flag is turned
                // off.
                if (bCheckForIdleObjects)
                {
                    m_nStateMachineClick.m_currentObject = hitBand;
                    bCheckForIdleObjects = false;
                }
                else if (m_nStateMachineClick.m_currentObject != (object)hitBand)
                {
                    // Another series holding the click gives way to the band, while a non-series
                    // holder keeps it and the band is set idle.
                    if (m_nStateMachineClick.m_currentObject is SeriesBaseXY)
                    {
                        ViewBase.SetInteractiveObjectToIdle(m_nStateMachineClick.m_currentObject as SeriesBaseXY);
                        m_nStateMachineClick.m_currentObject = hitBand;
                    }
                    else
                    {
                        ViewBase.SetInteractiveObjectToIdle(hitBand);
                    }
                }

                foreach (SeriesBaseXY otherSeries in listOtherHitSeries)
                {
                    ViewBase.SetInteractiveObjectToIdle(otherSeries);
                }

                // A series hit before the priority band loses to it and is set idle.
                if (firstHitSeries != null)
                {
                    ViewBase.SetInteractiveObjectToIdle(firstHitSeries);
                }
            }
            else if (firstHitSeries != null)
            {
                // The same rules apply to the first hit series as to a priority band, with extra
                // rules for a non-series current object.
                if (bCheckForIdleObjects)
                {
                    m_nStateMachineClick.m_currentObject = firstHitSeries;
                    bCheckForIdleObjects = false;
                }
                else if (m_nStateMachineClick.m_currentObject != (object)firstHitSeries)
                {
                    if (m_nStateMachineClick.m_currentObject is SeriesBaseXY)
                    {
                        ViewBase.SetInteractiveObjectToIdle(m_nStateMachineClick.m_currentObject as SeriesBaseXY);
                        m_nStateMachineClick.m_currentObject = firstHitSeries;
                    }
                    else if (m_nStateMachineClick.m_currentObject is UserInteractiveObject)
                    {
                        UserInteractiveObject currentObject = m_nStateMachineClick.m_currentObject as UserInteractiveObject;
                        // An idle non-series holder gives the click to the series. On a button-up
                        // event the last active object is also cleared.
                        if (currentObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                        {
                            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                            {
                                m_lastActiveObject = null;
                            }
                            m_nStateMachineClick.m_currentObject = firstHitSeries;
                        }
                        else if (currentObject.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // A non-persistent drag is ended in favour of the series. A persistent
                            // drag keeps the click, and the series is set idle instead.
                            if (!currentObject.m_bDragPersistent)
                            {
                                ViewBase.SetInteractiveObjectToIdle(currentObject);
                                m_nStateMachineClick.m_currentObject = firstHitSeries;
                            }
                            else
                            {
                                ViewBase.SetInteractiveObjectToIdle(firstHitSeries);
                            }
                        }
                        else
                        {
                            ViewBase.SetInteractiveObjectToIdle(firstHitSeries);
                        }
                    }
                    else
                    {
                        ViewBase.SetInteractiveObjectToIdle(firstHitSeries);
                    }
                }

                foreach (SeriesBaseXY otherSeries in listOtherHitSeries)
                {
                    ViewBase.SetInteractiveObjectToIdle(otherSeries);
                }
            }
            else
            {
                // No series was hit: only the current non-series holder and the last active object
                // may be updated.
                UserInteractiveObject currentObject = m_nStateMachineClick.m_currentObject as UserInteractiveObject;
                if (currentObject != null)
                {
                    if (currentObject.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        if (eventType == UserInteractiveDeviceEventType.ButtonUp)
                        {
                            m_lastActiveObject = null;
                        }
                    }
                    else if (currentObject.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        // A non-persistent drag ends here. A persistent drag stays, but a
                        // different last active object is set idle.
                        if (!currentObject.m_bDragPersistent)
                        {
                            ViewBase.SetInteractiveObjectToIdle(currentObject);
                        }
                        else if ((object)currentObject != m_lastActiveObject)
                        {
                            ViewBase.SetInteractiveObjectToIdle(m_lastActiveObject as UserInteractiveObject);
                        }
                    }
                    else if ((object)currentObject != m_lastActiveObject)
                    {
                        // A holder in any other non-idle state keeps the click, and a last active
                        // object other than it is set idle.
                        ViewBase.SetInteractiveObjectToIdle(m_lastActiveObject as UserInteractiveObject);
                    }
                }
            }

            return b_seriesWasHit;
        }

        /// <summary>
        /// Offers the release to the chart event markers in reverse list order, skipping hidden
        /// ones. After each visible marker, its label is offered if it exists and is visible. A
        /// hidden marker's label is skipped together with the marker.
        /// </summary>
        private void HandleEventMarkersDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bAllObjectsIdle, ref bool bCheckForIdleObjects, ref bool bUserInteractiveObjectHasChanged)
        {
            #region markers
            int iCount = m_listChartEventMarkers != null ? m_listChartEventMarkers.Count : 0;
            for (int i = iCount - 1; i >= 0; i--)
            {
                if (m_listChartEventMarkers[i].m_bVisible == false)
                {
                    continue;
                }

                HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, m_listChartEventMarkers[i]);

                if (m_listChartEventMarkers[i].m_label != null && m_listChartEventMarkers[i].m_label.m_bVisible)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, m_listChartEventMarkers[i].m_label);
                }
            }
            #endregion
        }

        /// <summary>
        /// Offers the release to the chart annotations whose visibility, m_bBehind and
        /// m_bRenderBehindAxes match the given flags, walking the first i2AnnotationsBehindCount
        /// entries from last to first. The calls in this file use three combinations: false/false,
        /// false/true and true/true.
        /// </summary>
        private void HandleAnnotationsDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bAllObjectsIdle, ref bool bCheckForIdleObjects, ref bool bUserInteractiveObjectHasChanged, int i2AnnotationsBehindCount, bool bBehind, bool bRenderBehindAxes)
        {
            #region annotations
            if (0 < i2AnnotationsBehindCount)
            {
                for (int i = i2AnnotationsBehindCount - 1; 0 <= i; i--)
                {
                    AnnotationXY annotation = chartAttachedToThis.m_listAnnotations[i];
                    if (annotation.m_bVisible && annotation.m_bBehind == bBehind && annotation.m_bRenderBehindAxes == bRenderBehindAxes)
                    {
                        HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle,
                            ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, annotation);
                    }
                }
            }
            #endregion annotations

        }

        /// <summary>
        /// Offers the release to the event markers owned by each series, in series list order and
        /// each marker list from last to first. The marker list is taken from the first matching
        /// type among block, point-line, stock and high-low series, and a series of any other type
        /// adds no markers. A marker's label is checked on its own, so a visible label is offered
        /// even when its marker is hidden.
        /// </summary>
        private void HandleSeriesEventMarkersDeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, List<SeriesBaseXY> listSeries4D, bool bAllObjectsIdle, ref bool bCheckForIdleObjects, ref bool bUserInteractiveObjectHasChanged)
        {
            if (0 < listSeries4D.Count)
            {
                foreach (SeriesBaseXY seriesBase in listSeries4D)
                {
                    IList<SeriesEventMarker> listMarkers = null;
                    if (seriesBase is BlockSeriesBase)
                    {
                        listMarkers = (seriesBase as BlockSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (seriesBase is PointLineSeriesBase)
                    {
                        listMarkers = (seriesBase as PointLineSeriesBase).m_listSeriesEventMarkers;
                    }
                    else if (seriesBase is StockSeries)
                    {
                        listMarkers = (seriesBase as StockSeries).m_listSeriesEventMarkers;
                    }
                    else if (seriesBase is HighLowSeriesBase)
                    {
                        listMarkers = (seriesBase as HighLowSeriesBase).m_listSeriesEventMarkers;
                    }

                    if (listMarkers != null)
                    {
                        for (int i = listMarkers.Count - 1; 0 <= i; i--)
                        {
                            if (listMarkers[i].m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, listMarkers[i]);
                            }
                            if (listMarkers[i].m_label != null && listMarkers[i].m_label.m_bVisible)
                            {
                                HandleDeviceButtonUpAction(eventArguments, eventType, bAllObjectsIdle, ref bCheckForIdleObjects, ref bUserInteractiveObjectHasChanged, listMarkers[i].m_label);
                            }
                        }
                    }
                }
            }
        }

        #endregion private methods

        #endregion methods
    }
}

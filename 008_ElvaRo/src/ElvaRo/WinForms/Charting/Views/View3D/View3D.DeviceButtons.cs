/*
 * Routes pointer-button events for the 3D view through a fixed priority chain: the chart title,
 * the horizontal and vertical scroll bars, the legend, annotations from last to first, axis
 * titles, and finally the 3D object hit by a pick ray cast from the pointer. On button-down, if
 * nothing in that chain claims the event, the view starts a rotate, pan or zoom drag. The action
 * comes from the per-button mapping in the zoom/pan options, and zooms limited to the graph are
 * first checked by casting the stored ray against the axis planes. On button-up, a pending zoom
 * box is finished by writing new ranges to the primary and secondary axes; otherwise every element
 * settles its interaction state and the camera drag is ended. Each handler returns true when it
 * consumes the event, and the shared field m_mibMouseButtonDownMovedOrButtonClickedOverGraph
 * records which object took it. Camera-view and dimension change notifications are also raised
 * here, but only when a handler is attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Axes;
using System.Xml.Serialization;
using SharpDX.Direct3D9;
using SharpDX;
using System.Drawing.Imaging;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Annotations;
using System.Drawing.Drawing2D;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D11;
using System.Windows.Media.Media3D;
using WpfColor = System.Windows.Media.Color;
using WpfPoint = System.Windows.Point;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region Methods (9)

        // Protected Methods (5)

        /// <summary>
        /// Device button clicked.
        /// </summary>
        /// <param name="eventArguments">Parameters for the event (mouse position, pressed key etc)</param>
        /// <param name="eventType">Action that caused user interactive device event.</param>
        /// <returns></returns>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base handling runs first and its return value is discarded, so the result of
            // this method depends only on the checks below.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // Every handler below receives the negation of m_bUserInteractiveDeviceIsOverGraph, so
            // this flag is true exactly when that field is false.
            var mouseOverMainChart = !(m_bUserInteractiveDeviceIsOverGraph);
            var mousePoint = m_Chart.lmtfd;
            // The casts truncate toward zero, so a pointer at (120.7, 45.2) becomes (120, 45) for
            // both the legend test and the pick ray.
            int x = (int)mousePoint.X, y = (int)mousePoint.Y;

            // The title is offered the click only when it is both visible and interactive. If it
            // leaves the Idle state, it is recorded as the clicked item and the event ends, so
            // scroll bars, legend, annotations and 3D objects never see this click.
            if (m_Chart.m_title.m_bVisible == true && m_Chart.m_title.m_bUserInteraction == true)
            {
                m_Chart.m_title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, mouseOverMainChart, false);
                if (m_Chart.m_title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = m_Chart.m_title;
                    return true;
                }
            }

            // Horizontal scroll bars are asked before vertical ones, and the first that reports
            // handling ends the chain.
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, mouseOverMainChart))
                return true;
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, mouseOverMainChart))
                return true;
            // The legend test runs only when a legend exists. It is given every 3D series,
            // enumerated as legend box objects.
            if (m_legendBox3D != null)
            {
                if (HandleMouseButtonClickedOnLegend(x, y, m_legendBox3D, GetAll3DSeries().Cast<LegendBoxObject>().GetEnumerator(), eventArguments, eventType, mouseOverMainChart))
                    return true;
            }

            // Annotations are walked from the end of the list, so a later annotation gets the
            // first chance. The first one that leaves Idle takes the click and stops the walk.
            for (int i=m_listAnnotations.Count - 1; i >= 0; i--)
            {
                var anno = m_listAnnotations[i];
                anno.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseOverMainChart, false);

                if (anno.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = anno;

                    // When the clicked annotation ends up selected, every other selected
                    // annotation is cleared and its draw data freed. After this block the clicked
                    // one is the only selected annotation.
                    if (anno.m_bSelected)
                    {
                        bool otherAnnotationDeactivated = false;
                        foreach (var anno2 in m_listAnnotations)
                        {
                            if (anno2 != anno && anno2.m_bSelected == true)
                            {
                                anno2.m_bSelected = false;
                                anno2.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None); // deselect loop: FreeDrawData(None)
                                otherAnnotationDeactivated = true;
                            }
                        }
                        // The property-changed notification is raised only if at least one other
                        // annotation was actually deselected, with 0u and an empty string as its
                        // last two arguments.
                        if (otherAnnotationDeactivated == true)
                            ExecPropertyChanged(this, this, 0u, "");
                    }
                    return true;
                }
            }

            // Axis titles are tried in the order GetAxisTitlesInDescendingPriority returns them,
            // and the first that leaves Idle takes the click.
            foreach (AxisTitle3D tmpTitle in GetAxisTitlesInDescendingPriority(null))
            {
                tmpTitle.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, mouseOverMainChart, false);
                if (tmpTitle.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = tmpTitle;

                    return true;
                }
            }

            // The ray is stored in m_pickRay so the hit object's own handler receives the same
            // ray. The "as" cast yields null if HitTest returns something that is not a
            // UserInteractiveObject.
            m_pickRay = CreatePickRay(new Vector2(x, y));
            UserInteractiveObject skipObject = HitTest(eventArguments, m_pickRay) as UserInteractiveObject;

            if (skipObject != null)
            {
                // Dispatch is by runtime type, and each kind of 3D object has its own entry point.
                // A hit object of any other type gets no call here, but its interaction state is
                // still checked below.
                if (skipObject is Axis3DBase)
                {
                    (skipObject as Axis3DBase).HandleUserInteraction(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (skipObject is WallBase)
                {
                    (skipObject as WallBase).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (skipObject is SeriesBase3D)
                {
                    (skipObject as SeriesBase3D).DoMouseMove(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (skipObject is MeshModel)
                {
                    (skipObject as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (skipObject is VolumeModel)
                {
                    (skipObject as VolumeModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (skipObject is Rectangle3D)
                {
                    (skipObject as Rectangle3D).GenerateMouseEvent(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));

                }

                else if (skipObject is Polygon3D)
                {
                    (skipObject as Polygon3D).HandleDeviceButtonUp(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));

                }
                // The click counts as consumed only when the hit object has left the Idle state
                // after its handler ran.
                if (skipObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = skipObject;

                    return true;
                }
            }

            // Reaching here means no element in the chain claimed the click.
            return false;
        }

        /// <summary>
        /// Device button in up state.
        /// </summary>
        /// <param name="eventArguments">Parameters for the event (mouse position, pressed key etc)</param>
        /// <param name="eventType">Action that caused user interactive device event.</param>
        /// <returns></returns>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without a parent view, nothing is processed and the event is reported as unhandled.
            if (m_Parent == null)
                return false;
            var mouseOverMainChart = !(m_bUserInteractiveDeviceIsOverGraph);
            // These two accumulators start as "all idle" and "nothing handled" and are passed by
            // reference through every handler below, which can update them.
            bool allInteractiveObjectsIdle = true;
            bool anyInteractionHandled = false;

            // natxl is a ZoomBoxStyle field. Its value is captured so the return value can report
            // whether a zoom-box state was ended during this call.
            ZoomBoxStyle prevState = natxl;

            // A pending zoom box consumes the whole button-up. The title, scroll bars, legend,
            // annotations and 3D objects are not visited, and the camera drag is not ended on this
            // path.
            if (natxl != ZoomBoxStyle.None)
            {
                // The two box corners are combined with per-axis Min and Max so the drag direction
                // does not matter. For example, corner X coordinates of 30 and -10 give -10 as the
                // low end and 30 as the high end, each converted through the X axis with the view
                // width.
                if (natxl == ZoomBoxStyle.In)
                {
                    // Should proceed with the zoom select by rectangle.
                    this.m_ptSeriesBoundingBoxMin.X = m_XAxisPrimary3D.CoordToAxisValue(Math.Min(this.m_v3FrontTopLeft.X, this.m_v3BackBottomRight.X), this.m_dimensions.m_dWidth);
                    // The converted values are also kept in m_ptSeriesBoundingBoxMin and
                    // m_ptSeriesBoundingBoxMax, not just passed to the axes.
                    this.m_ptSeriesBoundingBoxMin.Y = m_YAxisPrimary3D.CoordToAxisValue(Math.Min(this.m_v3FrontTopLeft.Y, this.m_v3BackBottomRight.Y), this.m_dimensions.m_dHeight);
                    this.m_ptSeriesBoundingBoxMin.Z = m_ZAxisPrimary3D.CoordToAxisValue(Math.Min(this.m_v3FrontTopLeft.Z, this.m_v3BackBottomRight.Z), this.m_dimensions.m_dDepth);
                    this.m_ptSeriesBoundingBoxMax.X = m_XAxisPrimary3D.CoordToAxisValue(Math.Max(this.m_v3FrontTopLeft.X, this.m_v3BackBottomRight.X), this.m_dimensions.m_dWidth);
                    this.m_ptSeriesBoundingBoxMax.Y = m_YAxisPrimary3D.CoordToAxisValue(Math.Max(this.m_v3FrontTopLeft.Y, this.m_v3BackBottomRight.Y), this.m_dimensions.m_dHeight);
                    this.m_ptSeriesBoundingBoxMax.Z = m_ZAxisPrimary3D.CoordToAxisValue(Math.Max(this.m_v3FrontTopLeft.Z, this.m_v3BackBottomRight.Z), this.m_dimensions.m_dDepth);
                    // The primary axes take the box as their new ranges. Each SetRange receives
                    // min before max.
                    this.m_XAxisPrimary3D.SetRange(this.m_ptSeriesBoundingBoxMin.X, this.m_ptSeriesBoundingBoxMax.X);
                    this.m_YAxisPrimary3D.SetRange(this.m_ptSeriesBoundingBoxMin.Y, this.m_ptSeriesBoundingBoxMax.Y);
                    this.m_ZAxisPrimary3D.SetRange(this.m_ptSeriesBoundingBoxMin.Z, this.m_ptSeriesBoundingBoxMax.Z);

                    // The secondary axes convert the same box coordinates through their own
                    // scales, so both axis sets end up covering the same spatial region. These
                    // values are kept only in locals.
                    double secondaryX1 = m_XAxisSecondary3D.CoordToAxisValue(Math.Min(this.m_v3FrontTopLeft.X, this.m_v3BackBottomRight.X), this.m_dimensions.m_dWidth);
                    double secondaryY1 = m_YAxisSecondary3D.CoordToAxisValue(Math.Min(this.m_v3FrontTopLeft.Y, this.m_v3BackBottomRight.Y), this.m_dimensions.m_dHeight);
                    double secondaryZ1 = m_ZAxisSecondary3D.CoordToAxisValue(Math.Min(this.m_v3FrontTopLeft.Z, this.m_v3BackBottomRight.Z), this.m_dimensions.m_dDepth);
                    double secondaryX2 = m_XAxisSecondary3D.CoordToAxisValue(Math.Max(this.m_v3FrontTopLeft.X, this.m_v3BackBottomRight.X), this.m_dimensions.m_dWidth);
                    double secondaryY2 = m_YAxisSecondary3D.CoordToAxisValue(Math.Max(this.m_v3FrontTopLeft.Y, this.m_v3BackBottomRight.Y), this.m_dimensions.m_dHeight);
                    double secondaryZ2 = m_ZAxisSecondary3D.CoordToAxisValue(Math.Max(this.m_v3FrontTopLeft.Z, this.m_v3BackBottomRight.Z), this.m_dimensions.m_dDepth);

                    m_XAxisSecondary3D.SetRange(secondaryX1, secondaryX2);
                    m_YAxisSecondary3D.SetRange(secondaryY1, secondaryY2);
                    m_ZAxisSecondary3D.SetRange(secondaryZ1, secondaryZ2);
                }
                else if (natxl == ZoomBoxStyle.Out)
                {
                    // Zoom out
                    var zoomOutFactor = m_zoomPanOptions.m_dAxisZoomOutFactor;
                    // Which axes zoom out depends on the action recorded when the drag started.
                    // Each zoomed dimension affects its primary and secondary axis together. A
                    // start action outside these six zoom kinds changes no axis.
                    if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomXY)
                    {
                        this.HandleDeviceButtonUp_ZoomOut(m_XAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_YAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_XAxisSecondary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_YAxisSecondary3D, zoomOutFactor);

                    }
                    else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                    {
                        this.HandleDeviceButtonUp_ZoomOut(m_XAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_XAxisSecondary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_ZAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_ZAxisSecondary3D, zoomOutFactor);
                    }
                    else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                    {
                        this.HandleDeviceButtonUp_ZoomOut(m_ZAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_YAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_YAxisSecondary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_ZAxisSecondary3D, zoomOutFactor);
                    }
                    else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomX)
                    {
                        this.HandleDeviceButtonUp_ZoomOut(m_XAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_XAxisSecondary3D, zoomOutFactor);
                    }
                    else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomY)
                    {
                        this.HandleDeviceButtonUp_ZoomOut(m_YAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_YAxisSecondary3D, zoomOutFactor);
                    }
                    else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomZ)
                    {
                        this.HandleDeviceButtonUp_ZoomOut(m_ZAxisPrimary3D, zoomOutFactor);
                        this.HandleDeviceButtonUp_ZoomOut(m_ZAxisSecondary3D, zoomOutFactor);
                    }

                    // The recorded start action is cleared only after a zoom-out. The zoom-in
                    // branch leaves it as it was.
                    m_userInteractiveDeviceActionStart = UserInteractiveDeviceButtonAction3D.None;
                }

                // This branch is entered only when natxl was not None, so after the reset the
                // returned comparison is true.
                natxl = ZoomBoxStyle.None;
                return prevState != natxl;
            }

            // These are the truncated pointer coordinates used for the legend test and the pick
            // ray.
            var mousePoint = m_Chart.lmtfd;
            int x = (int)mousePoint.X, y = (int)mousePoint.Y;
            if (m_Chart.m_title.m_bVisible == true
                && m_Chart.m_title.m_bUserInteraction == true)
            {
                // Unlike the click handler, the button-up steps generally do not stop early.
                // Title, scroll bars, annotations and axis titles are all visited so each can
                // leave its pressed state.
                HandleDeviceButtonUpAction(eventArguments, eventType, mouseOverMainChart, ref allInteractiveObjectsIdle, ref anyInteractionHandled, m_Chart.m_title);
            }

            // Both scroll-bar groups are always visited and fold their results into the shared
            // accumulators.
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, mouseOverMainChart, ref allInteractiveObjectsIdle, ref anyInteractionHandled);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, mouseOverMainChart, ref allInteractiveObjectsIdle, ref anyInteractionHandled);

            // The legend is the only step that ends the button-up early. When it reports handling,
            // annotations, axis titles, the 3D hit object and the camera drag end are all skipped.
            if (m_legendBox3D != null)
            {
                if (HandleLegendMouseButtonUp(x, y, m_legendBox3D, GetAll3DSeries().GetEnumerator(), eventArguments, eventType, mouseOverMainChart, ref allInteractiveObjectsIdle, ref anyInteractionHandled))
                {
                    return true;
                }
            }

            int clientAnnotationCount = m_listAnnotations.Count;
            if (clientAnnotationCount > 0)
            {
                // This is the same value as mouseOverMainChart, passed in the same argument
                // position the other calls use.
                bool skipRendering = mouseOverMainChart;
                // IMPORTANT: Interactive Objects are handled from LAST TO FIRST. The LAST interactive objects is usually top-level object in 2D.
                for (int loopIndex = clientAnnotationCount - 1; 0 <= loopIndex; loopIndex--)
                {
                    var interactiveObj = m_listAnnotations[loopIndex];
                    // Every annotation receives the button-up, last to first, with no early exit.
                    HandleDeviceButtonUpAction(eventArguments, eventType, skipRendering, ref allInteractiveObjectsIdle, ref anyInteractionHandled, interactiveObj);
                }
            }

            // Titles
            foreach (AxisTitle3D tmpTitle in GetAxisTitlesInDescendingPriority(null))
            {
                // Each title gets a fresh flag so that the highlighted-item check below runs
                // before the title's result is merged.
                bool tmpbool = false;
                HandleDeviceButtonUpAction(eventArguments, eventType, mouseOverMainChart, ref allInteractiveObjectsIdle, ref tmpbool, tmpTitle);
                if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == tmpTitle)
                {
                    // A clicked axis title stays recorded as the clicked object only while the
                    // pointer is still over it.
                    if (tmpTitle.m_bMouseOverItem == false)
                    {
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
                    }
                }
                // The per-title results are combined with OR, so a single handled title makes the
                // method report handling.
                anyInteractionHandled |= tmpbool;
            }

            // The ray is rebuilt at the current pointer position, which can differ from where the
            // button went down.
            m_pickRay = CreatePickRay(new Vector2(x, y));
            UserInteractiveObject idleObject = HitTest(eventArguments, m_pickRay) as UserInteractiveObject;
            // The camera's pointer drag (rotation) is ended on every ordinary button-up that
            // reaches this point.
            m_camera.EndPointerDrag();
            // This flag stays false when nothing is hit or when the hit object is none of the
            // listed types.
            bool mouseInside3DObject = false;

            // Unlike the click path, each type's handler returns whether the pointer is inside the
            // object, and that result drives the bookkeeping below.
            if (idleObject != null)
            {
                if (idleObject is Axis3DBase)
                {
                    mouseInside3DObject = (idleObject as Axis3DBase).HandleUserInteraction(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (idleObject is WallBase)
                {
                    mouseInside3DObject = (idleObject as WallBase).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (idleObject is SeriesBase3D)
                {
                    mouseInside3DObject = (idleObject as SeriesBase3D).DoMouseMove(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (idleObject is MeshModel)
                {
                    mouseInside3DObject = (idleObject as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (idleObject is VolumeModel)
                {
                    mouseInside3DObject = (idleObject as VolumeModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (idleObject is Rectangle3D)
                {
                    mouseInside3DObject = (idleObject as Rectangle3D).GenerateMouseEvent(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                else if (idleObject is Polygon3D)
                {
                    mouseInside3DObject = (idleObject as Polygon3D).HandleDeviceButtonUp(eventArguments, eventType, m_pickRay, default(ElvaRo.Common.InternalEnums.PositionOverStatus));
                }
                if (mouseInside3DObject)
                {
                    // If an earlier handler left some object non-idle, the hit object is passed to
                    // SetInteractiveObjectToIdle.
                    if (allInteractiveObjectsIdle == false)
                        SetInteractiveObjectToIdle(idleObject);
                    // The hit object becomes the recorded item only when nothing earlier in the
                    // chain claimed that slot, so a title or annotation recorded before it takes
                    // precedence.
                    if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
                        m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = idleObject;
                    allInteractiveObjectsIdle = false;
                    anyInteractionHandled = true;
                }
            }

            // The loop body runs only with two or more render items, and it starts at index 1, so
            // item 0 is never reset here. With three items, items 1 and 2 have their moused object
            // passed to SetInteractiveObjectToIdle.
            int surfaceGridProjCount = m_listSeriesRenderItems.Count;
            if (1 < surfaceGridProjCount)
            {
                for (int loopSurface = 1; loopSurface < surfaceGridProjCount; loopSurface++)
                {
                    SetInteractiveObjectToIdle(m_listSeriesRenderItems[loopSurface].moused as UserInteractiveObject);
                }
            }

            // On this path prevState is None, so the second term is true only if natxl was changed
            // by one of the handlers above.
            return anyInteractionHandled || prevState != natxl;
        }

        /// <summary>
        /// Occurs when device button is in down state.
        /// </summary>
        /// <param name="eventArguments">Parameters for the event (mouse position, pressed key etc)</param>
        /// <param name="eventType">Action that caused user interactive device event.</param>
        /// <returns></returns>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Both the parent view and the chart argument must be present; otherwise nothing
            // starts and the event is reported as unhandled.
            if (m_Parent == null || chart == null)
                return false;

            // The base handling runs before anything else and its result is not used.
            base.DeviceButtonDown(eventArguments, eventType, chart);
            
            // This ray is built from m_pnMouseDownCoord rather than the current pointer.
            // Mouse3DOnPanOrZoomArea later intersects this stored ray with the axis planes.
            this.m_rayRayCastingStart = CreatePickRay(new Vector2((float)(m_pnMouseDownCoord.X), (float)(m_pnMouseDownCoord.Y)));

            var mouseOverMainChart = !(m_bUserInteractiveDeviceIsOverGraph);
            // Two pointer positions are read. The truncated one from m_Chart feeds the legend test
            // and StartPanZoom, while the one from the chart argument feeds the pick ray and
            // rotation.
            var mousePoint = m_Chart.lmtfd;
            int x = (int)mousePoint.X, y = (int)mousePoint.Y;
            var mousePointParent = chart.lmtfd;
            
            // Short-circuit evaluation means the title handler runs only when the title is visible
            // and interactive. A claim there ends the event.
            if (m_Chart.m_title.m_bVisible == true && m_Chart.m_title.m_bUserInteraction == true && HandleDeviceButtonDownAction(eventArguments, mouseOverMainChart, m_Chart.m_title))
                return true;

            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, mouseOverMainChart))
                return true;
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, mouseOverMainChart))
                return true;


            if (m_legendBox3D != null)
            {
                // Here the series are collected into a list before enumeration, whereas the click
                // handler enumerates them lazily.
                IList<LegendBoxObject> serieses3D = GetAll3DSeries().Cast<LegendBoxObject>().ToList();
                if (HandleMouseButtonDownOnLegend(x, y, m_legendBox3D, serieses3D.GetEnumerator(), eventArguments, eventType, mouseOverMainChart))
                    return true;
            }

            // Annotations are tried last to first, and the first one to claim the press ends the
            // event.
            int clientAnnotationCount = m_listAnnotations.Count;
            if (clientAnnotationCount > 0)
            {
                // IMPORTANT: Interactive Objects are handled from LAST TO FIRST. The LAST interactive objects is usually top-level object in 2D.
                for (int loopIndex = clientAnnotationCount - 1; 0 <= loopIndex; loopIndex--)
                {
                    var annotation = m_listAnnotations[loopIndex];
                    if (HandleDeviceButtonDownAction(eventArguments, mouseOverMainChart, annotation))
                        return true;
                }
            }

            // Axis titles come after annotations, in the order GetAxisTitlesInDescendingPriority
            // returns them.
            foreach (AxisTitle3D tmpTitle in GetAxisTitlesInDescendingPriority(null))
            {
                if (HandleDeviceButtonDownAction(eventArguments, mouseOverMainChart, tmpTitle))
                    return true;
            }

            // Here the ray uses the chart argument's pointer position without integer truncation.
            m_pickRay = CreatePickRay(new Vector2((float)mousePointParent.X, (float)mousePointParent.Y));
            UserInteractiveObject skipObject = HitTest(eventArguments, m_pickRay) as UserInteractiveObject;

            if (skipObject != null)
            {
                // A 3D object that claims the press prevents any rotate, pan or zoom from
                // starting.
                if (HandleDeviceButtonDownAction(eventArguments, mouseOverMainChart, skipObject))
                    return true;
            }

            // These read device buttons, not keys. They hold the Primary, Tertiary and Secondary
            // button states, passed in that order to match the left, middle and right mappings in
            // GetUserInteractionAction.
            bool shiftPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool ctrlPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool anyOtherPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            var action = GetUserInteractionAction(shiftPressed, ctrlPressed, anyOtherPressed);

            // Rotation keeps the camera's target, location, view and projection matrices and three
            // angles as they stood at press time. Later moves can then rotate relative to this
            // start rather than accumulating per-event errors.
            if (action == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                // The pointer id is passed so the camera drag is tied to the pointer that pressed.
                RotateCamera(mousePointParent, eventArguments.PointerId);
                this.m_userInteractiveDeviceLastPositionForTouch = ChartExtensions.ToPointInt(mousePointParent, gtaww.rcjfj);
                this.m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                this.m_vPanZoomStartCamLocation = this.m_camera.relativeViewPos;
                this.m_matPanZoomStartCamRotation = this.m_camera.matView;
                this.m_matPanZoomStartProjection = this.m_camera.matProjection;
                this.m_dCamRotationXOnStart = this.m_camera.m_dRotationX;
                this.m_dCamRotationYOnStart = this.m_camera.m_dRotationY;
                this.m_dCamRotationZOnStart = this.m_camera.m_dRotationZ;
                return true;
            }
            else if (action == UserInteractiveDeviceButtonAction3D.Pan)
            {
                // Free panning starts immediately, with no plane hit test.
                StartPanZoom(x, y, action);
                return true;
            }

            // The plane test runs before the action is checked. It writes
            // m_vec3RayCastingStartForRotate, and for single-axis zooms also m_activeButtonAction,
            // even when its result is not used. For None it matches no branch and returns false.
            bool bIsZoomOrPanAreaHit = Mouse3DOnPanOrZoomArea(action);
            // Plane-constrained panning starts whether or not the stored ray hit its plane inside
            // the graph.
            if (action == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || action == UserInteractiveDeviceButtonAction3D.PanPrimaryXY || action == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                StartPanZoom(x, y, action);
                return true;
            }
            else if (action == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                action == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                action == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                action == UserInteractiveDeviceButtonAction3D.ZoomX ||
                action == UserInteractiveDeviceButtonAction3D.ZoomY ||
                action == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // The condition reduces to "not limited, or hit". For example, with the limit on
                // and the ray landing outside the plane rectangle, no zoom starts.
                if (!m_zoomPanOptions.m_bLimitZoomInsideGraph || m_zoomPanOptions.m_bLimitZoomInsideGraph && bIsZoomOrPanAreaHit)
                {
                    StartPanZoom(x, y, action);
                    return true;
                }
                else
                {
                    // Both the start action and the current action are cleared, so a later
                    // button-up finds no zoom to finish.
                    m_userInteractiveDeviceActionStart = m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;
                }
            }
            // Reaching here means the press started nothing, including when no pressed button maps
            // to any action.
            return false;
        }

        /// <summary>
        /// Actions are checked in a fixed priority: Rotate, Pan, the three plane pans, the three
        /// two-axis zooms, then the single-axis zooms. For each action, any pressed button mapped
        /// to it wins. For example, with left mapped to ZoomXY and right to Rotate, pressing both
        /// gives Rotate.
        /// </summary>
        private UserInteractiveDeviceButtonAction3D GetUserInteractionAction(bool bPrimaryActionPressed, bool bTertiaryActionPressed, bool bSecondaryActionPressed)
        {
            // Because && binds tighter than ||, each clause pairs one button's pressed state with
            // that button's mapping. The inner parentheses do not change the grouping.
            if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Rotate ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Rotate ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Rotate))
            {
                return UserInteractiveDeviceButtonAction3D.Rotate;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Pan ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Pan ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Pan))
            {
                return UserInteractiveDeviceButtonAction3D.Pan;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
               (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
               bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXY))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXY;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXZ;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomYZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomYZ;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomX ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomX ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomX))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomX;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomY ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomY ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomY;
            }
            else if (bPrimaryActionPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomZ ||
                (bTertiaryActionPressed && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomZ ||
                bSecondaryActionPressed && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomZ;
            }


            // None results when no pressed button is mapped to any of the listed actions, which
            // includes the case of no buttons pressed.
            return UserInteractiveDeviceButtonAction3D.None;
        }

        /// <summary>
        /// This function calculates ray cast from mouse position to the XZ, XY or YZ-axis Panes that
        /// depends on the zooming enabling using the main X, Y and Z axes. 
        /// </summary>
        /// <param name="zoomAction"> Zooming action to define the axes. Cannot be UserInteractiveDeviceButtonAction3D.None.</param>
        /// <returns>Returns true if the ray cast is hit the current zooming panes. Return false
        /// if the zooming panes is not current.</returns>
        private bool Mouse3DOnPanOrZoomArea(UserInteractiveDeviceButtonAction3D zoomAction)
        {
            // The intersection point lands in m_vec3RayCastingStartForRotate and is tested against
            // extents centred on the origin. With width 100 and height 60, a hit at (40, -25) is
            // inside, while (55, 0) is outside.
            if (zoomAction == UserInteractiveDeviceButtonAction3D.ZoomXY || zoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
            {
                if (RayZoomPlaneIntersectionZ3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    float halfWidth = (float)(this.m_dimensions.m_dWidth / 2);
                    float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                    if (-halfWidth <= this.m_vec3RayCastingStartForRotate.X && this.m_vec3RayCastingStartForRotate.X <= halfWidth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                        return true;
                }
            }
            else if (zoomAction == UserInteractiveDeviceButtonAction3D.ZoomXZ || zoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
            {
                // The RayZoomPlaneIntersectionY3D result is checked on X against half the width
                // and on Z against half the depth.
                if (RayZoomPlaneIntersectionY3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    float halfWidth = (float)(this.m_dimensions.m_dWidth / 2);
                    float halfDepth = (float)(this.m_dimensions.m_dDepth / 2);
                    if (-halfWidth <= this.m_vec3RayCastingStartForRotate.X && this.m_vec3RayCastingStartForRotate.X <= halfWidth && -halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth)
                        return true;
                }
            }
            else if (zoomAction == UserInteractiveDeviceButtonAction3D.ZoomYZ || zoomAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                // The RayZoomPlaneIntersectionX3D result is checked on Y against half the height
                // and on Z against half the depth.
                if (RayZoomPlaneIntersectionX3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                    float halfDepth = (float)(this.m_dimensions.m_dDepth / 2);
                    if (-halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight && -halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth)
                        return true;
                }
            }
            else if (zoomAction == UserInteractiveDeviceButtonAction3D.ZoomX)
            {
                // Single-axis zooms try two planes that contain the axis. m_activeButtonAction
                // records the plane pair last intersected and keeps that value even when the point
                // falls outside and false is returned.
                m_activeButtonAction = UserInteractiveDeviceButtonAction3D.None;
                if (RayZoomPlaneIntersectionY3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    float halfWidth = (float)(this.m_dimensions.m_dWidth / 2);
                    float halfDepth = (float)(this.m_dimensions.m_dDepth / 2);
                    // If the first plane is hit but the point lies outside, the second plane is
                    // tried before giving up.
                    if (-halfWidth <= this.m_vec3RayCastingStartForRotate.X && this.m_vec3RayCastingStartForRotate.X <= halfWidth && -halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth)
                        return true;
                    else if (RayZoomPlaneIntersectionZ3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                    {
                        m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomXY;
                        float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                        if (-halfWidth <= this.m_vec3RayCastingStartForRotate.X && this.m_vec3RayCastingStartForRotate.X <= halfWidth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                            return true;
                    }
                }
                else if (RayZoomPlaneIntersectionZ3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomXY;
                    float halfWidth = (float)(this.m_dimensions.m_dWidth / 2);
                    float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                    if (-halfWidth <= this.m_vec3RayCastingStartForRotate.X && this.m_vec3RayCastingStartForRotate.X <= halfWidth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                        return true;
                }
            }
            else if (zoomAction == UserInteractiveDeviceButtonAction3D.ZoomY)
            {
                // For a Y zoom the XY plane is tried first and then the YZ plane, with the same
                // fallbacks as the X zoom.
                m_activeButtonAction = UserInteractiveDeviceButtonAction3D.None;
                if (RayZoomPlaneIntersectionZ3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomXY;
                    float halfWidth = (float)(this.m_dimensions.m_dWidth / 2);
                    float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                    if (-halfWidth <= this.m_vec3RayCastingStartForRotate.X && this.m_vec3RayCastingStartForRotate.X <= halfWidth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                        return true;
                    else if (RayZoomPlaneIntersectionX3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                    {
                        m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        float halfDepth = (float)(this.m_dimensions.m_dDepth / 2);
                        if (-halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                            return true;
                    }
                }
                else if (RayZoomPlaneIntersectionX3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                    float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                    float halfDepth = (float)(this.m_dimensions.m_dDepth / 2);
                    if (-halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                        return true;
                }
            }
            else if (zoomAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                // For a Z zoom the XZ plane is tried first and then the YZ plane.
                m_activeButtonAction = UserInteractiveDeviceButtonAction3D.None;
                if (RayZoomPlaneIntersectionY3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomXZ;
                    float halfWidth = (float)(this.m_dimensions.m_dWidth / 2);
                    float halfDepth = (float)(this.m_dimensions.m_dDepth / 2);
                    if (-halfWidth <= this.m_vec3RayCastingStartForRotate.X && this.m_vec3RayCastingStartForRotate.X <= halfWidth && -halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth)
                        return true;
                    else if (RayZoomPlaneIntersectionX3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                    {
                        m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                        float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                        if (-halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                            return true;
                    }
                }
                else if (RayZoomPlaneIntersectionX3D(ref this.m_rayRayCastingStart, out this.m_vec3RayCastingStartForRotate))
                {
                    m_activeButtonAction = UserInteractiveDeviceButtonAction3D.ZoomYZ;
                    float halfHeight = (float)(this.m_dimensions.m_dHeight / 2);
                    float halfDepth = (float)(this.m_dimensions.m_dDepth / 2);
                    if (-halfDepth <= this.m_vec3RayCastingStartForRotate.Z && this.m_vec3RayCastingStartForRotate.Z <= halfDepth && -halfHeight <= this.m_vec3RayCastingStartForRotate.Y && this.m_vec3RayCastingStartForRotate.Y <= halfHeight)
                        return true;
                }
            }
            // This is also the result for any action not handled above. The two-axis branches
            // never change m_activeButtonAction.
            return false;
        }

        /// <summary>
        /// Any scale type other than Linear goes down the logarithmic branch.
        /// </summary>
        private void HandleDeviceButtonUp_ZoomOut(Axis3DBase axis, double zoomOutFactor)
        {
            if (axis.m_scaleType == ScaleType.Linear)
            {
                // The half-span is scaled around the centre. For example, with min 0, max 10 and
                // factor 2, the interval is 5 and the centre is 5, and the new range is -5 to 15.
                // With factor 1 nothing changes and SetRange is skipped.
                double interval = (axis.m_dMaximum - axis.m_dMinimum) / 2;
                double center = axis.m_dMinimum + interval;

                interval *= zoomOutFactor;

                double min = center - interval;
                double max = center + interval;

                if (axis.m_dMinimum != min || axis.m_dMaximum != max)
                    axis.SetRange(min, max);
            }
            else
            {
                // Logarithmic
                double newMin = Math.Log(axis.m_dMinimum, axis.m_dLogBase);
                // The exponent of the minimum is scaled toward lower values for factors above one:
                // negative exponents are multiplied and positive ones divided. In base 10 with
                // factor 2, a minimum of 100 (exponent 2) becomes 10, a minimum of 0.01 becomes
                // 0.0001, and a minimum of 1 stays 1.
                newMin = newMin < 0 ? newMin * zoomOutFactor : newMin / zoomOutFactor;
                double newMinValue = Math.Pow(axis.m_dLogBase, newMin);

                newMin = Math.Log(axis.m_dMaximum, axis.m_dLogBase);
                // The maximum's exponent is scaled the opposite way, and the variable is reused
                // for it. In base 10 with factor 2, a maximum of 1000 (exponent 3) becomes
                // 1,000,000.
                newMin = newMin < 0 ? newMin / zoomOutFactor : newMin * zoomOutFactor;
                double newMaxValue = Math.Pow(axis.m_dLogBase, newMin);
                // An exponent too large for Pow gives infinity, which is replaced with the largest
                // finite double.
                if (Double.IsInfinity(newMaxValue))
                {
                    newMaxValue = Double.MaxValue;
                }

                // The new minimum is never allowed below the axis's m_dZeroLogClamp.
                if (newMinValue < axis.m_dZeroLogClamp)
                    newMinValue = axis.m_dZeroLogClamp;

                // SetRange is called only when either end actually changed.
                if (axis.m_dMinimum != newMinValue || axis.m_dMaximum != newMaxValue)
                    axis.SetRange(newMinValue, newMaxValue);
            }
        }

        /// <summary>
        /// The event is raised only when a handler is attached. It goes through the chart's
        /// RaiseChartEvent with the camera, this view and the parent as arguments.
        /// </summary>
        protected override void RaiseCameraViewChangedEvent()
        {
            if (this.m_cameraViewChangedHandler != null)
                this.m_Chart.RaiseChartEvent(this.m_cameraViewChangedHandler,
                    new object[] { this.m_camera, this, this.m_Parent });
        }

        /// <summary>
        /// The event is raised only when a handler is attached. Its arguments are width, height and
        /// depth, followed by this view and the parent.
        /// </summary>
        protected override void RaiseDimensionsChangedEvent()
        {
            if (this.m_dimensionsChangedHandler != null)
                this.m_Chart.RaiseChartEvent(this.m_dimensionsChangedHandler,
                    new object[] { this.m_dimensions.m_dWidth, this.m_dimensions.m_dHeight, this.m_dimensions.m_dDepth, this, this.m_Parent });
        }

        #endregion Methods
    }
}

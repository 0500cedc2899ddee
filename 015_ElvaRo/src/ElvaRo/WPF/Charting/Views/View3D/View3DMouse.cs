/*
 * Handles pointer input for the 3D chart view: it tests whether a screen point lies over the
 * graph, and it routes button down, click and release events to chart objects. Down and click
 * events go through a fixed order: title, chart scroll bars, legend box, annotations from last to
 * first, axis titles, and finally the 3D object found by casting a pick ray from the pointer. The
 * first object that leaves Idle takes the event, and it is recorded in mibMouseOn.Item. A button
 * down that no object claims is mapped through the configured button actions to rotate, pan or
 * zoom. Release first applies and clears any zoom-box action left in m_eZoomBoxStyle, and only
 * otherwise passes the release through the same order. The handlers share m_rayPointer,
 * mibMouseOn, m_eZoomBoxStyle and m_deviceButtonActionZoomed, so the order of down, move and up
 * calls matters.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        #region Methods - Protected

        /// <summary>
        /// Returns true only if the point is inside the margin-bounded viewport and a pick ray from
        /// it meets one of three axis planes within the view frame. The bounds are plus or minus
        /// half of each dimension, so the frame is treated as centred on the origin.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // The incoming coordinate is converted to an integer point once, and both the margin
            // test and the pick ray use that integer position.
            var gcCoord = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(new Double2(coord.X, coord.Y), global::ElvaRo.Common.InternalEnums.RoundingType.Direct);
            int x = gcCoord.X;
            int y = gcCoord.Y;

            // Check viewport bounds.
            if(!(m_iMarginLeft <= x && x <= m_Chart.rbixd - m_iMarginRight && m_iMarginTop <= y && y <= m_Chart.rbixc - m_iMarginBottom))
            {
                // A point outside the margins returns false before any ray is built, so no picking
                // happens off the plot area.
                return false;
            }

            // The ray starts at the pointer position, and each plane test below writes its hit
            // point into the same result variable.
            Ray ray = CreatePickRay(new Vector2(x, y));
            Vector3 result;

            // View frame sides.
            float width = (float)(m_dimensions.m_dWidth / 2.0);
            float height = (float)(m_dimensions.m_dHeight / 2.0);
            float depth = (float)(m_dimensions.m_dDepth / 2.0);

            // The planes are tried in the order XY, XZ, YZ, and the first hit inside its two
            // bounding extents ends the search. A plane the ray misses, or hits outside the frame,
            // falls through to the next test.
            if (GetXYPlaneIntersectPoint(ref ray, out result))
            {
                if (-width <= result.X && result.X <= width
                    && -height <= result.Y && result.Y <= height)
                {
                    return true;
                }
            }
            if (GetXZPlaneIntersectPoint(ref ray, out result))
            {
                if (-width <= result.X && result.X <= width
                    && -depth <= result.Z && result.Z <= depth)
                {
                    return true;
                }
            }
            if (GetYZPlaneIntersectPoint(ref ray, out result))
            {
                if (-height <= result.Y && result.Y <= height
                    && -depth <= result.Z && result.Z <= depth)
                {
                    return true;
                }
            }

            // The ray met no plane inside the frame, so the point counts as not over the graph.
            return false;
        }

        #endregion Methods - Protected

        #region Methods - Protected - Override
        /// <summary>
        /// The base handler runs first, then each stage below is tried in order. The method returns
        /// true at the first object whose interaction state is no longer Idle after being told of
        /// the click, and that object is stored in mibMouseOn.Item. It returns false when nothing
        /// claimed the click.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // Tooltips are allowed only while m_bUserInteractiveDeviceIsOverGraph is false. This
            // flag is passed unchanged to every object notified below.
            bool bToolTipOn = !m_bUserInteractiveDeviceIsOverGraph;
            // The pointer position is cast to int, which truncates the fractional part. A value of
            // 12.7 becomes pixel 12, and this pixel is used for both the rectangle tests and the
            // pick ray.
            Double2 point = m_Chart.rjped;
            int wx = (int)point.X;
            int wy = (int)point.Y;

            // Title
            if ( m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction )
            {
                m_Chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, bToolTipOn, false);
                // Any state other than Idle means the title reacted to the click. The chain stops
                // here, so nothing behind the title sees the event.
                if (m_Chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = m_Chart.m_title;
                    return true;
                }
            }

            // Scroll bars
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bToolTipOn))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bToolTipOn))
            {
                return true;
            }

            // LegendBox3D
            if (m_legendBox3D != null &&
                m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // The legend rectangle test includes all four edges. Only a pointer inside it can
                // hit a series entry.
                if (wx >= m_legendBox3D.m_rectLegendBox.X && wx <= m_legendBox3D.m_rectLegendBox.Right &&
                    wy >= m_legendBox3D.m_rectLegendBox.Y && wy <= m_legendBox3D.m_rectLegendBox.Bottom)
                {
                    // mouse is over the legend box
                    List<SeriesBase3D> listSeriesToCheck = GetAll3DSeries();

                    // Both change fields are cleared before the series entries are asked. Any
                    // value found in them afterwards therefore comes from this click.
                    m_legendBox3D.m_seriesTitleMouseStateChanged = null;
                    m_legendBox3D.m_seriesVisibleStateChanged = null;
                    // check if any series is clicked (only visibility able to be controlled by user interaction)
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        // With checkboxes shown, each series entry is tested on its checkbox and
                        // title. Otherwise only the title text is tested. The first entry that
                        // reports a hit ends the method.
                        foreach (SeriesBase3D series in listSeriesToCheck)
                        {
                            if (((LegendBoxObject)series).HandleButtonDownOrClickCheckBoxAndTitle(wx, wy, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D series in listSeriesToCheck)
                        {
                            if (((LegendBoxObject)series).HandleButtonDownOrClickTitleText(wx, wy, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }
                // The legend scroll bars and the legend box itself are tested even when the
                // pointer is outside the legend rectangle. They are skipped only when the legend
                // is missing, hidden or not interactive.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bToolTipOn))
                {
                    return true;
                }
                m_legendBox3D.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bToolTipOn, false);
                if (m_legendBox3D.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = m_legendBox3D;
                    return true;
                }
            }

            // Annotations
            for (int i = m_listAnnotations.Count - 1; i >= 0; i--)
            {
                Annotation3D annotation = m_listAnnotations[i];
                annotation.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bToolTipOn, false);
                if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = annotation;

                    // Only one annotation stays selected: when the clicked one is selected, every
                    // other selected annotation is cleared and its draw data freed.
                    if (annotation.m_bSelected)
                    {
                        bool bFireRepaint = false;
                        foreach (Annotation3D anno in m_listAnnotations)
                        {
                            if ((anno != annotation) && (anno.m_bSelected))
                            {
                                anno.m_bSelected = false;
                                anno.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
                                bFireRepaint = true;
                            }
                        }
                        // The property change is raised once, and only when at least one other
                        // annotation was actually deselected.
                        if (bFireRepaint)
                        {
                            OnPropertyChanged(this, this, 0, "");
                        }
                    }

                    return true;
                }
            }

            // Axes titles.
            List<AxisTitle3D> listAxisTitles3D = GetInteractiveAxisTitles(null);
            foreach (AxisTitle3D axisTitle3D in listAxisTitles3D)
            {
                axisTitle3D.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bToolTipOn, false);
                if (axisTitle3D.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = axisTitle3D;
                    return true;
                }
            }

            // Series, etc.
            Ray ray = CreatePickRay(new Vector2(wx, wy));
            m_rayPointer = ray;

            // Any result that is not a UserInteractiveObject becomes null and skips the block
            // below.
            UserInteractiveObject uioNearest = FindClosestObjectUnderPointer(eventArguments, ray) as UserInteractiveObject;
            // Only the seven listed types get InteractiveObjectStateChanged with the ray and an
            // IsOver status. Any other object is not called, but its existing state is still
            // checked at the end.
            if (uioNearest != null)
            {
                // Do not call HandleDeviceButtonClicked() on UIO item since it would cause
                // scanning mouse font color.

                if (uioNearest is Axis3DBase)
                {
                    (uioNearest as Axis3DBase).InteractiveObjectStateChanged(eventArguments,  eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is WallBase)
                {
                    (uioNearest as WallBase).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is SeriesBase3D)
                {
                    (uioNearest as SeriesBase3D).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is MeshModel)
                {
                    (uioNearest as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if(uioNearest is VolumeModel)
                {
                    (uioNearest as VolumeModel).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is Rectangle3D)
                {
                    (uioNearest as Rectangle3D).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is Polygon3D)
                {
                    (uioNearest as Polygon3D).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }

                // The picked object claims the click only if the call left it in a non-Idle state.
                if (uioNearest.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    mibMouseOn.Item = uioNearest;
                    return true;
                }
            }

            // No title, scroll bar, legend, annotation, axis title or picked object took the
            // click.
            return false;
        }


        /// <summary>
        /// Returns false at once when the view has no parent. A pending zoom-box action takes
        /// priority over everything else. Otherwise every stage gets the release through the ref
        /// flags bStatesIdle and bHandled, and the method does not stop at the first object, except
        /// for a legend series hit, which returns at once.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_Parent == null)
            {
                return false;
            }
            bool bToolTipOn = !m_bUserInteractiveDeviceIsOverGraph;
            bool bStatesIdle = true;
            bool bHandled = false;
            // The zoom-box style at entry is kept so the return values can report whether this
            // call changed it.
            global::ElvaRo.RenderingDefinitions.ZoomBoxStyle deviceButtonActionModeOrigin = m_eZoomBoxStyle;
            // A drag action left over from button down or move (m_eZoomBoxStyle) takes priority on release.
            // It is applied, then cleared, and none of the object hit testing below runs for this
            // release.
            if (m_eZoomBoxStyle != global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.None)
            {
                switch (m_eZoomBoxStyle)
                {
                    case global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.In:
                        {
                            #region Zoom to selected area
                            // Zoom in: on each axis the smaller of the two stored coordinates in
                            // rbmro and rbmrp becomes the start value and the larger becomes the
                            // end value, each converted with that axis's dimension. For example, X
                            // coordinates 30 and -10 give start -10 and end 30 before conversion,
                            // so the box can be dragged in any direction.
                            m_valueZoomStart.X = m_XAxisPrimary3D.CoordinateToValue((float)Math.Min(rbmro.X, rbmrp.X), m_dimensions.m_dWidth);
                            m_valueZoomStart.Y = m_YAxisPrimary3D.CoordinateToValue((float)Math.Min(rbmro.Y, rbmrp.Y), m_dimensions.m_dHeight);
                            m_valueZoomStart.Z = m_ZAxisPrimary3D.CoordinateToValue((float)Math.Min(rbmro.Z, rbmrp.Z), m_dimensions.m_dDepth);
                            m_valueZoomEnd.X = m_XAxisPrimary3D.CoordinateToValue((float)Math.Max(rbmro.X, rbmrp.X), m_dimensions.m_dWidth);
                            m_valueZoomEnd.Y = m_YAxisPrimary3D.CoordinateToValue((float)Math.Max(rbmro.Y, rbmrp.Y), m_dimensions.m_dHeight);
                            m_valueZoomEnd.Z = m_ZAxisPrimary3D.CoordinateToValue((float)Math.Max(rbmro.Z, rbmrp.Z), m_dimensions.m_dDepth);

                            // The primary axes take the converted box as their new ranges.
                            m_XAxisPrimary3D.SetRange(m_valueZoomStart.X, m_valueZoomEnd.X);
                            m_YAxisPrimary3D.SetRange(m_valueZoomStart.Y, m_valueZoomEnd.Y);
                            m_ZAxisPrimary3D.SetRange(m_valueZoomStart.Z, m_valueZoomEnd.Z);

                            // The secondary axes convert the same coordinates through their own
                            // scales, so both axis sets show the same region of the box.
                            double min = m_XAxisSecondary3D.CoordinateToValue((float)Math.Min(rbmro.X, rbmrp.X), m_dimensions.m_dWidth);
                            double min1 = m_YAxisSecondary3D.CoordinateToValue((float)Math.Min(rbmro.Y, rbmrp.Y), m_dimensions.m_dHeight);
                            double min2 = m_ZAxisSecondary3D.CoordinateToValue((float)Math.Min(rbmro.Z, rbmrp.Z), m_dimensions.m_dDepth);
                            double max = m_XAxisSecondary3D.CoordinateToValue((float)Math.Max(rbmro.X, rbmrp.X), m_dimensions.m_dWidth);
                            double max1 = m_YAxisSecondary3D.CoordinateToValue((float)Math.Max(rbmro.Y, rbmrp.Y), m_dimensions.m_dHeight);
                            double max2 = m_ZAxisSecondary3D.CoordinateToValue((float)Math.Max(rbmro.Z, rbmrp.Z), m_dimensions.m_dDepth);
                            m_XAxisSecondary3D.SetRange(min, max);
                            m_YAxisSecondary3D.SetRange(min1, max1);
                            m_ZAxisSecondary3D.SetRange(min2, max2);
                            #endregion
                        }
                        break;
                    case global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.Out:
                        {
                            #region Zooming
                            // Zoom out uses the option's factor. It widens only the axes that
                            // belong to the zoom action remembered in m_deviceButtonActionZoomed,
                            // on both the primary and the secondary side. An unlisted action
                            // widens no axis.
                            double axisZoomOutFactor = m_zoomPanOptions.m_dAxisZoomOutFactor;
                            if (m_deviceButtonActionZoomed == UserInteractiveDeviceButtonAction3D.ZoomXY)
                            {
                                Zoom(m_XAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_YAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_XAxisSecondary3D, axisZoomOutFactor);
                                Zoom(m_YAxisSecondary3D, axisZoomOutFactor);
                            }
                            else if (m_deviceButtonActionZoomed == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                            {
                                Zoom(m_XAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_XAxisSecondary3D, axisZoomOutFactor);
                                Zoom(m_ZAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_ZAxisSecondary3D, axisZoomOutFactor);
                            }
                            else if (m_deviceButtonActionZoomed == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                            {
                                Zoom(m_ZAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_YAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_YAxisSecondary3D, axisZoomOutFactor);
                                Zoom(m_ZAxisSecondary3D, axisZoomOutFactor);
                            }
                            else if (m_deviceButtonActionZoomed == UserInteractiveDeviceButtonAction3D.ZoomX)
                            {
                                Zoom(m_XAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_XAxisSecondary3D, axisZoomOutFactor);
                            }
                            else if (m_deviceButtonActionZoomed == UserInteractiveDeviceButtonAction3D.ZoomY)
                            {
                                Zoom(m_YAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_YAxisSecondary3D, axisZoomOutFactor);
                            }
                            else if (m_deviceButtonActionZoomed == UserInteractiveDeviceButtonAction3D.ZoomZ)
                            {
                                Zoom(m_ZAxisPrimary3D, axisZoomOutFactor);
                                Zoom(m_ZAxisSecondary3D, axisZoomOutFactor);
                            }
                            // The remembered zoom action is reset so a later release cannot widen
                            // the same axes again.
                            m_deviceButtonActionZoomed = UserInteractiveDeviceButtonAction3D.None;
                            #endregion
                        }
                        break;
                }
                m_eZoomBoxStyle = global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.None;
                // m_eZoomBoxStyle has just been set to None, so this returns true whenever a mode other than
                // None was active.
                return deviceButtonActionModeOrigin != m_eZoomBoxStyle;
            }

            #region Title.
            
            // From here on m_eZoomBoxStyle was None at entry. The pointer pixel is truncated to
            // int as in the click handler.
            Double2 pntPointer = m_Chart.rjped;
            int wx = (int)pntPointer.X;
            int wy = (int)pntPointer.Y;
            if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                // HandleDeviceButtonUpAction updates the shared flags: it can clear bStatesIdle
                // and set bHandled, and the result of every stage adds up into those two flags.
                HandleDeviceButtonUpAction(eventArguments, eventType, bToolTipOn, ref bStatesIdle, ref bHandled, m_Chart.m_title);
            }

            #endregion

            // Both chart scroll bars always receive the release through the same two flags,
            // whatever the title did.
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bToolTipOn, ref bStatesIdle, ref bHandled);

            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bToolTipOn, ref bStatesIdle, ref bHandled);

            // LegendBox3D
            if (m_legendBox3D != null &&
                m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                if (wx >= m_legendBox3D.m_rectLegendBox.X && wx <= m_legendBox3D.m_rectLegendBox.Right &&
                    wy >= m_legendBox3D.m_rectLegendBox.Y && wy <= m_legendBox3D.m_rectLegendBox.Bottom)
                {
                    // mouse is over the legend box
                    m_legendBox3D.m_seriesVisibleStateChanged = null;
                    m_legendBox3D.m_seriesTitleMouseStateChanged = null;
                    List<SeriesBase3D> listSeriesToCheck = this.GetAll3DSeries();

                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D series in listSeriesToCheck)
                        {
                            // check if any series is clicked (only visibility able to be controlled by user interaction)
                            if (((LegendBoxObject)series).HandleButtonUpCheckBoxAndTitle(wx, wy, m_legendBox3D, this))
                            {
                                // After a checkbox or title hit, a non-null visibility change
                                // flips the series' m_bVisible. For example, a visible BarSeries3D
                                // becomes hidden, and this also triggers freeing the bar-series
                                // memory.
                                bool bShouldRepaint = false;
                                if (m_legendBox3D.m_seriesVisibleStateChanged != null)
                                {
                                    series.m_bVisible = !series.m_bVisible;
                                    bShouldRepaint |= series is BarSeries3D;
                                }
                                if (bShouldRepaint)
                                {
                                    FreeMemoryOnlyBarSeries3D();
                                }
                                // A legend series hit ends the release at once, so annotations,
                                // axis titles and picked objects do not see it.
                                return true;
                            }
                        }                        
                    }
                    else
                    {
                        foreach (SeriesBase3D series in listSeriesToCheck)
                        {
                            // check if any series is clicked (only visibility able to be controlled by user interaction)
                            if (((LegendBoxObject)series).HandleButtonUpTitle(wx, wy, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // The legend scroll bars and the legend box get the release even when the pointer
                // is outside the legend rectangle.
                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bToolTipOn, ref bStatesIdle, ref bHandled);
                HandleDeviceButtonUpAction(eventArguments, eventType, bToolTipOn, ref bStatesIdle, ref bHandled, m_legendBox3D);
            }

            // Annotations
            int count = m_listAnnotations.Count;
            // Every annotation gets the release, from the last index down, and all of them feed
            // the shared flags.
            if (count > 0)
            {
                for (int i = count - 1; 0 <= i; i--)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bToolTipOn, ref bStatesIdle, ref bHandled, m_listAnnotations[i]);
                }
            }

            // Axes titles.
            List<AxisTitle3D> listAxisTitles3D = this.GetInteractiveAxisTitles(null);
            foreach (AxisTitle3D axisTitle3D in listAxisTitles3D)
            {
                // Each axis title gets its own repaint flag. That flag is ORed into bHandled
                // afterwards.
                bool bRepaint = false;
                HandleDeviceButtonUpAction(eventArguments, eventType, bToolTipOn, ref bStatesIdle, ref bRepaint, axisTitle3D);
                // The title is dropped as the recorded pointer target if it is still recorded but
                // the pointer is no longer over it. Another recorded object is left alone.
                if (mibMouseOn.Item == axisTitle3D && axisTitle3D.m_bMouseIsOver == false)
                {
                    mibMouseOn.Item = null;
                }
                bHandled |= bRepaint;
            }

            #region Find out if we are somewhere else and look for series, etc.

            // Series, etc.
            Ray ray = CreatePickRay(new Vector2(wx, wy));
            // The release ray replaces m_rayPointer in the same way as on click and button down.
            m_rayPointer = ray;
            UserInteractiveObject uioNearest = FindClosestObjectUnderPointer(eventArguments, ray) as UserInteractiveObject;
            // Pointer rotation of the camera is ended on every release that reaches this point,
            // whether or not any object is picked.
            m_camera.EndPointerRotation();

            // The flag holds what the picked object's state-change call returned. It stays false
            // when the object is not one of the seven listed types.
            bool bUioHandledErrors = false;
            if (uioNearest != null)
            {
                // Do not call HandleDeviceButtonUp() on UIO item since it would cause
                // scanning mouse font color.

                if (uioNearest is Axis3DBase)
                {
                    bUioHandledErrors = ((Axis3DBase)uioNearest).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is WallBase)
                {
                    bUioHandledErrors = ((WallBase)uioNearest).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is SeriesBase3D)
                {
                    bUioHandledErrors = ((SeriesBase3D)uioNearest).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is MeshModel)
                {
                    bUioHandledErrors = ((MeshModel)uioNearest).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is VolumeModel)
                {
                    bUioHandledErrors = ((VolumeModel)uioNearest).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is Rectangle3D)
                {
                    bUioHandledErrors = ((Rectangle3D)uioNearest).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }
                else if (uioNearest is Polygon3D)
                {
                    bUioHandledErrors = ((Polygon3D)uioNearest).InteractiveObjectStateChanged(eventArguments, eventType, ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
                }

                // When the picked object reports true, it is set back to Idle if an earlier stage
                // already left bStatesIdle false. It becomes the recorded target only if no target
                // is recorded yet, and the release then counts as handled.
                if (bUioHandledErrors)
                {
                    if (!bStatesIdle)
                    {
                        ViewBase.SetInteractiveObjectToIdle(uioNearest);
                    }
                    if (mibMouseOn.Item == null)
                    {
                        mibMouseOn.Item = uioNearest;
                    }
                    bStatesIdle = false;
                    bHandled = true;
                }
            }

            // Every entry after index 0 in m_listNearestMousedObjects is forced to Idle. Index 0
            // keeps its state, and a list of zero or one entry is left unchanged.
            int countKeyValueList = m_listNearestMousedObjects.Count;
            if (1 < countKeyValueList)
            {
                for (int i = 1; i < countKeyValueList; i++)
                {
                    ViewBase.SetInteractiveObjectToIdle(m_listNearestMousedObjects[i].UserInteractiveObject as UserInteractiveObject);
                }
            }

            #endregion

            // Even when nothing handled the release, a change of m_eZoomBoxStyle still counts as handled.
            if (!bHandled)
            {
                return deviceButtonActionModeOrigin != m_eZoomBoxStyle;
            }

            // Some stage handled the release.
            return true;
        }

        #region Zooming

        /// <summary>
        /// Widens or narrows an axis around its current centre. A factor above 1 widens the range,
        /// and a factor below 1 narrows it. For a linear axis with range 0..100 and factor 2, the
        /// half range 50 becomes 100 around centre 50, giving -50..150. Any other scale type takes
        /// the exponent path below.
        /// </summary>
        private void Zoom(Axis3DBase axis, double zoomFactor)
        {
            if (axis.m_scaleType == ScaleType.Linear)
            {
                double range = (axis.m_dMaximum - axis.m_dMinimum) / 2;
                double oldCenter = axis.m_dMinimum + range;
                range *= zoomFactor;

                double newMin = oldCenter - range;
                double newMax = oldCenter + range;

                // The axis is not updated when the range is unchanged, for example when the factor
                // is 1.
                if (axis.m_dMinimum != newMin || axis.m_dMaximum != newMax)
                {
                    axis.SetRange(newMin, newMax);
                }
            }
            else
            {
                // Log axes scale the exponents instead of the values. A non-negative minimum
                // exponent is divided and a non-negative maximum exponent is multiplied; a negative
                // exponent goes the other way, so both ends move outward. Example: base 10, range
                // 10..1000, factor 2 gives exponents 0.5 and 6, so the new range is about 3.16..1e6.
                double logValue = Math.Log(axis.m_dMinimum, axis.m_dLogBase);
                logValue = logValue < 0 ? logValue * zoomFactor : logValue / zoomFactor;
                double newMin = Math.Pow(axis.m_dLogBase, logValue);

                logValue = Math.Log(axis.m_dMaximum, axis.m_dLogBase);
                logValue = logValue < 0 ? logValue / zoomFactor : logValue * zoomFactor;
                double newMax = Math.Pow(axis.m_dLogBase, logValue);

                // Round to infinity.
                if (double.IsInfinity(newMax))
                {
                    // A maximum whose power overflows to infinity is held at double.MaxValue, so
                    // the axis range stays finite.
                    newMax = double.MaxValue;
                }

                // The minimum is not allowed below m_dZeroLogClamp.
                if (newMin < axis.m_dZeroLogClamp)
                {
                    newMin = axis.m_dZeroLogClamp;
                }

                // As in the linear case, SetRange runs only when one of the ends actually changes.
                if (axis.m_dMinimum != newMin || axis.m_dMaximum != newMax)
                {
                    axis.SetRange(newMin, newMax);
                }
            }
        }

        #endregion Zooming

        /// <summary>
        /// The event is raised through the chart only when rbmkj is set. It carries the camera,
        /// this view and the parent.
        /// </summary>
        protected override void RaiseCameraViewChangedEvent()
        {
            if (rbmkj != null)
            {
                m_Chart.RaiseChartEvent(rbmkj, new object[] { m_camera, this, m_Parent });
            }
        }

        /// <summary>
        /// The event is raised only when rbmkk is set. It carries the three frame dimensions, this
        /// view and the parent.
        /// </summary>
        protected override void RaiseDimensionsChangedEvent()
        {
            if (rbmkk != null)
            {
                m_Chart.RaiseChartEvent(rbmkk, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_Parent });
            }
        }

        #endregion Methods - Protected - Override

        #region Methods - Private

        /// <summary>
        /// Requires both a parent and a chart, otherwise it returns false. The base handler runs
        /// first. The stages are then tried in the same order as for a click, and the first one
        /// that takes the press returns true. If none does, the pressed buttons choose a rotate,
        /// pan or zoom action, and false means nothing started.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_Parent == null || chart == null)
            {
                return false;
            }
            base.DeviceButtonDown(eventArguments, eventType, chart);

            // The press ray is built from m_pnMouseDownCoord and stored separately from
            // m_rayPointer.
            m_rayMouseDown = CreatePickRay(new Vector2(m_pnMouseDownCoord.X, m_pnMouseDownCoord.Y));
            bool bToolTipOn = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 pntPointer = m_Chart.rjped;
            int wx = (int)pntPointer.X;
            int wy = (int)pntPointer.Y;
            // The pointer is read from the chart passed in, while the pixel used for the legend
            // and pan tests comes from m_Chart.
            Double2 pntMouseDown = chart.rjped;

            #region Scroll bars handling.

            // Chart title
            if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
            {
                // HandleDeviceButtonDownAction returning true means the title took the press, and
                // nothing behind it is tried.
                if (HandleDeviceButtonDownAction(eventArguments, bToolTipOn, m_Chart.m_title))
                {
                    return true;
                }
            }

            // No Axes scroll bars handling.

            // Horizontal chart scroll bar.
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bToolTipOn))
            {
                return true;
            }

            // Vertical chart scroll bar.
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bToolTipOn))
            {
                return true;
            }

            #endregion Scroll bars handling.

            #region LegendBox

            // LegendBox3D
            if (m_legendBox3D != null &&
                m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // Series entries are tried only inside the legend rectangle, edges included. The
                // legend scroll bars and the legend box are tried either way.
                if (wx >= m_legendBox3D.m_rectLegendBox.X && wx <= m_legendBox3D.m_rectLegendBox.Right &&
                    wy >= m_legendBox3D.m_rectLegendBox.Y && wy <= m_legendBox3D.m_rectLegendBox.Bottom)
                {
                    // mouse is over the legend box
                    m_legendBox3D.m_seriesTitleMouseStateChanged = null;
                    m_legendBox3D.m_seriesVisibleStateChanged = null;
                    List<SeriesBase3D> listSeriesToCheck = GetAll3DSeries();

                    // check if any series is clicked (only visibility able to be controlled by user interaction)
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D series in listSeriesToCheck)
                        {
                            if (((LegendBoxObject)series).HandleButtonDownOrClickCheckBoxAndTitle(wx, wy, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D series in listSeriesToCheck)
                        {
                            // check if any series is clicked (only visibility able to be controlled by user interaction)
                            if (((LegendBoxObject)series).HandleButtonDownOrClickTitleText(wx, wy, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }                        
                    }
                }
                
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bToolTipOn))
                {
                    return true;
                }

                #region LegendBox
                if (HandleDeviceButtonDownAction(eventArguments, bToolTipOn, m_legendBox3D))
                {
                    return true;
                }
                #endregion LegendBox
            }

            #endregion LegendBox
            
            #region Annotation

            // Annotations are tried from the last index down, so the topmost one takes the press.
            int count = m_listAnnotations.Count;
            if (count > 0)
            {
                for (int i = count - 1; 0 <= i; i--)
                {
                    Annotation3D annotation = m_listAnnotations[i];
                    if (HandleDeviceButtonDownAction(eventArguments, bToolTipOn, annotation))
                    {
                        return true;
                    }
                }
            }

            #endregion Annotation

            #region AxisTitles

            List<AxisTitle3D> listAxisTitles3D = this.GetInteractiveAxisTitles(null);
            foreach (AxisTitle3D axisTitle3D in listAxisTitles3D)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bToolTipOn, axisTitle3D))
                {
                    return true;
                }
            }

            #endregion AxisTitles

            #region Series, etc.

            // This ray uses the chart's mouse coordinate. That can differ from the press
            // coordinate used for m_rayMouseDown above.
            Ray ray = CreatePickRay(new Vector2((float)pntMouseDown.X, (float)pntMouseDown.Y));
            m_rayPointer = ray;
            UserInteractiveObject uioNearest = FindClosestObjectUnderPointer(eventArguments, ray) as UserInteractiveObject;

            // A picked object that declines the press lets the press fall through to the camera
            // and axis actions.
            if (uioNearest != null)
            {
                if (HandleDeviceButtonDownAction(eventArguments, bToolTipOn, uioNearest))
                {
                    return true;
                }
            }

            #endregion Series, etc.

            #region Device Action Modes

            // All three button states are read, because more than one button may be down at once.
            bool bIsLeftMouseDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool bIsMiddleMouseDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);
            bool bIsRightMouseDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

            // The action depends on the configured mapping, not on which button is down. Actions
            // are ranked, so rotate beats pan and pan beats zoom when pressed buttons map to
            // different actions.
            UserInteractiveDeviceButtonAction3D button = GetActionByButtonPress(bIsLeftMouseDown, bIsMiddleMouseDown, bIsRightMouseDown);
            if (button == UserInteractiveDeviceButtonAction3D.Rotate)
            {
                #region Rotating

                // Rotation starts from the press point, and the camera target, location, view and
                // projection matrices and the three rotation angles are copied as they are at the
                // moment of the press.
                RotateCamera(pntMouseDown, eventArguments.PointerId); 
                
                m_userInteractiveDeviceLastPositionForTouch = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointInt(pntMouseDown, global::ElvaRo.Common.InternalEnums.RoundingType.Direct);

                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.cameraLocation;
                m_matPanZoomStartCamRotation = m_camera.viewMatrix;
                m_matPanZoomStartProjection = m_camera.projMatrix;
                
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;

                return true;

                #endregion Rotating
            }
            else if (button == UserInteractiveDeviceButtonAction3D.Pan)
            {
                #region Panning

                // A free pan starts at the integer pointer pixel.
                StartPanZoom(wx, wy, button);

                return true;

                #endregion Panning
            }

            // The on-plane test is done for every remaining action, but only the zoom branch uses
            // it.
            bool bItsOnGraph = IsPointerOnZoomPanPlane(button);
            if(button == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ 
                || button == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
                || button == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
            {
                // The three primary-plane pans start without the on-plane check.
                StartPanZoom(wx, wy, button);
                return true;
            }
            else if ( button == UserInteractiveDeviceButtonAction3D.ZoomXY 
                || button == UserInteractiveDeviceButtonAction3D.ZoomXZ 
                || button == UserInteractiveDeviceButtonAction3D.ZoomYZ
                || button == UserInteractiveDeviceButtonAction3D.ZoomX
                || button == UserInteractiveDeviceButtonAction3D.ZoomY
                || button == UserInteractiveDeviceButtonAction3D.ZoomZ)
            {
                #region Zooming

                // This holds when the limit is off, or when the limit is on and the pointer is
                // over the zoom plane. With the limit on and the pointer off the plane, the zoom
                // is refused.
                if (!m_zoomPanOptions.m_bLimitZoomInsideGraph
                    || (m_zoomPanOptions.m_bLimitZoomInsideGraph & bItsOnGraph))
                {
                    StartPanZoom(wx, wy, button);
                    return true;
                }
                else
                {
                    // A refused zoom clears both the remembered zoom action and the previous
                    // action mode, so a later zoom-out release widens no axis.
                    m_deviceButtonActionZoomed = m_prevDeviceButtonActionMode = UserInteractiveDeviceButtonAction3D.None;
                }
                #endregion Zooming
            }
            #endregion Device Action Modes

            // No object took the press and the buttons mapped to no startable action.
            return false;
        }

        /// <summary>
        /// Checks the actions in a fixed order: Rotate, Pan, PanPrimaryXY, PanPrimaryXZ,
        /// PanPrimaryYZ, ZoomXY, ZoomXZ, ZoomYZ, ZoomX, ZoomY, ZoomZ. The first action assigned to
        /// any pressed button is returned. For example, with left mapped to ZoomXY and right to Pan
        /// and both buttons down, the result is Pan.
        /// </summary>
        private UserInteractiveDeviceButtonAction3D GetActionByButtonPress(bool bLeftMouseDown, bool bMiddleMouseDown, bool bRightMouseDown)
        {
            if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Rotate)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Rotate)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Rotate))
            {
                return UserInteractiveDeviceButtonAction3D.Rotate;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.Pan)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.Pan)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.Pan))
            {
                return UserInteractiveDeviceButtonAction3D.Pan;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXY)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXY))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXY;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryXZ;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ))
            {
                return UserInteractiveDeviceButtonAction3D.PanPrimaryYZ;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXY)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXY)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXY;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomXZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomXZ;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomYZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomYZ;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomX)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomX)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomX))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomX;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomY)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomY)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomY))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomY;
            }
            else if ((bLeftMouseDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3D.ZoomZ)
                || (bMiddleMouseDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3D.ZoomZ)
                || (bRightMouseDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3D.ZoomZ))
            {
                return UserInteractiveDeviceButtonAction3D.ZoomZ;
            }
            else
            {
                // No pressed button maps to any listed action, or no button is pressed.
                return UserInteractiveDeviceButtonAction3D.None;
            }
        }
        #endregion Methods - Private
    }
}

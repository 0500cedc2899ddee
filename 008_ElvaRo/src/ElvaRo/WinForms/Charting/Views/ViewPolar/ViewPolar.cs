using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.RenderingDefinitions;

using Axis = ElvaRo.WinForms.Charting.Axes.AxisPolar;
using FreeDrawDataReason = ElvaRo.Common.InternalEnums.FreeDrawDataReason;


namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    /// <summary>
    /// View for drawing Polar graphs.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ViewPolar : ViewPolarBase
    {


        #region --- Private Variable Declarations ---

        [NonSerialized]
        internal int m_nPreviousAxisCount;

        internal bool m_bAxisAutoPlacement = true;
        internal AxisPolarList m_listAxesPolar = new AxisPolarList();
        internal bool isDeserializing = false; // a deserialising flag that AxesChanged never tests

        internal DataCursorPolar m_dataCursor;

        #endregion

        #region --- Constructors ---

        /// <summary> Constructor. </summary>
        public ViewPolar()
        {
        }

        /// <summary> Constructor </summary>
        /// <param name="owner"> LightningChart control that owns this ViewPolar. </param>
        public ViewPolar(LightningChart owner)
            : base(owner)
        {
            
        }



        /// <summary> Create Axes and other used members for this object </summary>
        protected override void Construct()
        {
            // Axes must exist before the base construction runs, since base setup may reach the
            // axis list and the data cursor through overridden members.
            BuildAxesPolarList();
            CreateDataCursorPolar();
            base.Construct();

          
        }

        internal override void CreateDataCursorPolar()
        {
            m_dataCursor = new DataCursorPolar(this);
        }

        /// <summary> User should explicitly call Dispose() to release used resources. </summary>
        /// <param name="disposing">
        /// true: The object in illumination called from user-defined code;
        /// both managed and unmanaged resources are disposed.
        /// false: The object is being called from destructor; only internal unmanaged
        /// resources are released.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Release the managed resources you added in this method here.
                if (m_listAxesPolar != null)
                {
                    ExtensionsClass.DisposeAllAndClear(m_listAxesPolar);
                }
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }
            // References are cleared for both disposing and finalizer paths so no later call
            // reaches disposed axes or cursor.
            m_listAxesPolar = null;
            m_dataCursor = null;

            // Runs after m_dataCursor is nulled, so the null check inside makes this a no-op here.
            RaiseDataCursorEvents(disposing);

            // Release the unmanaged resources you added in the derived class here.
            base.Dispose(disposing);
        }

        internal override bool ChangeParentChartNode(IChartNodeInt cObject)
        {
            bool bChange = base.ChangeParentChartNode(cObject);
            #region --- Axes ---
            if (m_listAxesPolar != null)
            {
                foreach (Axis ax in m_listAxesPolar)
                {
                    bChange |= ax.ChangeParentChartNode(this);
                }
            }
            // A changed axis count means placements, screen data and legend are stale, so the
            // whole display is rebuilt.
            if (m_listAxesPolar != null && m_listAxesPolar.Count != m_nPreviousAxisCount)
            {
                bChange |= HandleDisplayInvalidation();
            } 
            #endregion

            return bChange;
        }

        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The axis count is not serialized, so it is reset from the loaded list to keep later
            // count-change checks from firing spuriously, and default placements are recomputed
            // for the loaded axes.
            m_nPreviousAxisCount = m_listAxesPolar.Count;
            this.SetAxisPlacements();
        }

        private void SetAxisPlacements()
        {
            #region --- Polar axes ---

            double dShift = 0.0;
            double dDefRot = 0.0;
            if (m_bAxisAutoPlacement)
            {
                // With auto placement, each axis gets a default offset one equal share of a full
                // turn further on: for 3 axes the step is -2π/3, so offsets are 0, 2π/3, 4π/3.
                // Without it every axis keeps offset 0. The list is never empty here, since it is
                // built or refilled with one axis beforehand.
                dDefRot = -2.0 * Math.PI / m_listAxesPolar.Count;
            }
            foreach (Axis axPolar in m_listAxesPolar)
            {
                axPolar.AngleAxisStart = dShift;
                // Subtracting the negative step makes the offset grow by 2π/Count per axis, so the
                // first axis always stays at 0.
                dShift -= dDefRot;
            }
            #endregion
        }




        internal override void ExecPropertyChanged(object cParent, object cChild, uint iMask, string sType)
        {
            base.ExecPropertyChanged(cParent, cChild, iMask, sType);
        } 




        #endregion

        #region --- Public Methods ---

        internal override DataCursor.DataCursor FetchAssociatedDataCursor()
        {
            return m_dataCursor;
        }

        private void BuildAxesPolarList()
        {
            // Guarantees at least one axis, so the code that indexes axis 0 or divides by the axis
            // count never meets an empty list after construction.
            if (m_listAxesPolar == null || m_listAxesPolar.Count == 0)
            {
                m_listAxesPolar = new AxisPolarList();
                Axis pa = new Axis(this);
                m_listAxesPolar.Add(pa);
            }
            // Recording the count here marks the current axis set as already laid out; a later
            // difference triggers invalidation and re-placement.
            m_nPreviousAxisCount = m_listAxesPolar.Count;
            SetAxisPlacements();
        }

        /// <summary>
        /// Releases ViewPolar entity link — allowing old unused resources to be collected by the garbage collector.
        /// </summary>
        /// <param name="creatingDeviceOrDisposing">Unused always false parameter</param>
        public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeMarkersDrawData(creatingDeviceOrDisposing);
        }

        // The legend's item groups (ViewBase.wsnvz), as DrawLegendBoxViewPolar lists them: by series type the area, line, sector and
        // intensity lists under LegendBoxPolar's category titles; by axis one group per axis under its title with that axis' series
        // and sectors; otherwise the series, then the sectors, in one untitled group.
        internal override List<LegendItemGroup> wsnvz(int legendBoxIndex)
        {
            if (m_legendBox == null)
                return null;
            gtaxf kind = m_legendBox.m_enumCategorization.PolarToLegendGrouping();
            if (kind == gtaxf.yhsbq)
                return MakeLegendItemGroups(legendBoxIndex, kind, (m_listAxesPolar ?? new AxisPolarList()).Select(axis => LegendList(GetRoundSeries().Where(item => item.m_axisPolar == axis).Cast<ILegendBoxItem>()
                    .Concat(m_listSectors.Where(sector => sector.m_axisPolar == axis)), axis.m_title != null ? axis.m_title.m_strTitleText : string.Empty)).ToArray());
            if (kind == 0)
                return MakeLegendItemGroups(legendBoxIndex, kind, LegendList(GetRoundSeries(), string.Empty), LegendList(m_listSectors, string.Empty));
            return MakeLegendItemGroups(legendBoxIndex, kind, LegendList(m_listAreaSeriesPolar, "Area series"), LegendList(m_listPolarLineSeries, "Line lines"),
                LegendList(m_listSectors, "Sectors"), LegendList(m_listIntensityGridSeries, "Intensity series"));
        }

        internal override bool RefreshInternalDataStructures()
        {
            bool bChange = false;
            // Same count check as in CopyGuts; the render structures are released regardless, so
            // data is rebuilt on the next draw.
            if (m_listAxesPolar != null && m_nPreviousAxisCount != m_listAxesPolar.Count)
            {
                bChange = true;
                HandleDisplayInvalidation();
            }
            if (base.RefreshInternalDataStructures())
            {
                bChange = true;
            }
            // The hint refresh, as UpdateViewItemCount/OnAxisCountChanged do at these steps (m_chart.UpdateHintText()).
            if (m_Chart != null)
            {
                m_Chart.UpdateHintAndStatisticsCollection();
            }
            return bChange;
        }

        /// <summary>
        /// Handle display invalidation after the axis count has changed.
        /// </summary>
        /// <returns>
        /// True if the axis count was changed.
        /// </returns>
        private bool HandleDisplayInvalidation()
        {
            if (m_Chart != null)
            {
                m_Chart.UpdateHintAndStatisticsCollection();
            }
            UnscreenAxes();
            // The legend is only rebuilt when shown, because legend grouping by axis depends on
            // the axis count.
            if (m_legendBox != null && m_legendBox.m_bVisible)
            {
                FreeAllLegendBoxIconData();
            }

            // Compared before the stored count is updated; afterwards the two always match, so
            // repeat calls report no change.
            bool bChange = m_nPreviousAxisCount != m_listAxesPolar.Count;
            m_nPreviousAxisCount = m_listAxesPolar.Count;
            this.SetAxisPlacements();
            // View geometry is recomputed after placements are reset, since per-axis diameters
            // depend on axis order and offsets.
            HandleViewChanged();
            return bChange;
        }

        internal override void UnscreenAxes()
        {
            if (m_listAxesPolar != null)
            {
                foreach (Axis ax in m_listAxesPolar)
                {
                    ax.FreeDrawData();
                }
            }
            if (m_listSectors != null)
            {
                foreach (Sector se in m_listSectors)
                {
                    se.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Releases cached drawing only for items bound to the given axis, used after that axis
        /// rotates; other axes keep their data.
        /// </summary>
        private void HandleSectorGeometryChange(Axis ax)
        {
            if (m_listAnnotations != null)
            {
                foreach (AnnotationPolar ann in m_listAnnotations)
                {
                    if (ann.m_axisPolar == ax)
                    {
                        ann.FreeDrawData(FreeDrawDataReason.None);
                    }
                }
            }

            var sectors = GetSeriesPalAndTitle();
            if (sectors != null)
            {
                foreach (RoundItemBase be in sectors)
                {
                    if (be.m_axisPolar == ax)
                    {
                        be.FreeDrawData(false);
                    }
                }
            }

            if (m_listSectors != null)
            {
                foreach (Sector se in m_listSectors)
                {
                    if (se.m_axisPolar == ax)
                    {
                        se.FreeDrawData();
                    }
                }
            }

            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_layersToClear);
            }

            // A full release also resets the cursor's mouse handling state; a partial one keeps
            // it.
            RaiseDataCursorEvents(m_layersToClear == FreeDrawDataReason.EngineChanged);
        }

        /// <summary> Check if user interaction is started. </summary>
        /// <param name="type"> Mouse object type. </param> 
        /// <param name="eventArguments"> Mouse event arguments. </param>
        /// <param name="bIsOutsideGraphArea">outside the chart area ie. in area not handled by chart etc.</param>
        /// <param name="front">move the handled object to end</param>
        /// <returns> True if mouse button down event is handled. </returns>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            // First check parents' functions
            if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
            {
                return true;
            }
            switch (type)
            {
                case View2D.ObjectType.Axis:
                    // Walks from the last axis down so the topmost drawn axis gets the press
                    // first; only visible axes with a drawn line or circle can be grabbed.
                    for (int i = m_listAxesPolar.Count - 1; 0 <= i; i--)
                    {
                        Axis a = m_listAxesPolar[i];
                        if (a.m_bVisible)
                        {
                            if (a.m_bDiamAxisLineVisible || a.m_bAngularAxisCircleVisible)
                            {
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, a))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    // Line series are tried before area series, each from the end of its list, so
                    // later-added series win overlapping hits.
                    for (int i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                    {
                        PointLineSeriesPolar s = m_listPolarLineSeries[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, s))
                        {
                            return true;
                        }
                    }
                    for (int i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                    {
                        AreaSeriesPolar s = m_listAreaSeriesPolar[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, s))
                        {
                            return true;
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary> Check if user interaction is stopped. </summary>
        /// <param name="Type"> View object type under mouse pointer. </param>
        /// <param name="eventArguments"> Mouse event arguments. </param>
        /// <param name="eventType">up=pointer up, click = up + down before up</param>
        /// <param name="bIsOutsideGraphArea">outside the chart area ie. in area not handled by chart etc.</param>
        /// <param name="bMousedObjectFirst">signal that mouse action ended to handled item</param>
        /// <param name="bExit">If true, stop listening button up events</param>
        /// <param name="Front">move the handled object to end for subsequent checks</param>
        protected override void DeviceButtonUpCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool Front = true)
        {
            // First check parents' functions
            base.DeviceButtonUpCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    // Every axis gets the release, not just the first hit, so any axis in a drag
                    // can end its interaction.
                    if (0 < m_listAxesPolar.Count)
                    {
                        for (int i = m_listAxesPolar.Count - 1; 0 <= i; i--)
                        {
                            // The current view center is passed before hit testing because axis
                            // hit areas are measured from it.
                            m_listAxesPolar[i].Center = CenterPoint;
                            UserInteractiveObject mib = m_listAxesPolar[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, mib);
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    if (0 < m_listPolarLineSeries.Count)
                    {
                        for (int i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                        {
                            UserInteractiveObject mib = m_listPolarLineSeries[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, mib);
                        }
                    }
                    if (0 < m_listAreaSeriesPolar.Count)
                    {
                        for (int i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                        {
                            UserInteractiveObject mib = m_listAreaSeriesPolar[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, mib);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Check if user device event is mouse button single click
        /// </summary>
        /// <param name="Type">View object type under mouse pointer.</param>
        /// <param name="eventArguments">Mouse event arguments.</param>
        /// <param name="eventType">up=pointer up, click = up + down before up</param>
        /// <param name="bIsOutsideGraphArea">outside the chart area ie. in area not handled by chart etc.</param>
        /// <param name="Front"></param>
        /// <returns></returns>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            // First check parents' functions
            if (base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front))
            {
                return true;
            }
            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    int nAxisCount = m_listAxesPolar.Count;
                    if (0 < nAxisCount)
                    {
                        for (int i = nAxisCount - 1; 0 <= i; i--)
                        {
                            Axis a = m_listAxesPolar[i];
                            a.Center = CenterPoint;
                            a.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            // A click counts only when the pointer both belongs to the axis and is
                            // over one of its parts; the first such axis from the end takes it.
                            if (a.m_eInteraction != UserInteractiveObject.InteractionState.Idle && a.m_mouseOverState != AxisRoundBase.MouseOverState.None)
                            {
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = a; return true;
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    int nSeriesCount = m_listPolarLineSeries.Count;
                    if (0 < nSeriesCount)
                    {
                        for (int i = nSeriesCount - 1; 0 <= i; i--)
                        {
                            PointLineSeriesPolar s = m_listPolarLineSeries[i];
                            s.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            if (s.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = s; return true;
                            }
                        }
                    }
                    int nAreaSeriesCount = m_listAreaSeriesPolar.Count;
                    if (0 < nAreaSeriesCount)
                    {
                        for (int i = nAreaSeriesCount - 1; 0 <= i; i--)
                        {
                            AreaSeriesPolar s = m_listAreaSeriesPolar[i];
                            s.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, bIsOutsideGraphArea, false);
                            if (s.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
                            {
                                m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = s; return true;
                            }
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Check the mouse-over state before mouse moved checks.
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            #region  --- Set all to normal state ---
            // Hover flags are cleared before each move pass so only axes found under the pointer
            // in this pass show as hovered.
            foreach (Axis a in m_listAxesPolar)
            {
                a.m_mouseOverState = AxisRoundBase.MouseOverState.None;
            }

            #endregion
        }

        /// <summary> Check if user device is moved. </summary>
        /// <param name="Type"> Object type under mouse pointer. </param>
        /// <param name="eventArguments"> Mouse event arguments. </param>
        /// <param name="bIsOutsideGraphArea">outside the chart area ie. in area not handled by chart etc.</param>   
        /// <param name="mibHandled">Mouse interface item to skip on checks.</param>
        /// <param name="Front">Bring handled objects to end of to be checked list</param>
        /// <returns> True if mouse move event is handled. </returns>
        protected override bool HandleDeviceMoved(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
        {
            if (base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
            {
                return true;
            }
            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    for (int i = m_listAxesPolar.Count - 1; 0 <= i; i--)
                    {
                        AxisPolarBase axisP = m_listAxesPolar[i];
                        axisP.Center = CenterPoint;
                        // The object already handling the move is skipped so it is not processed
                        // twice.
                        if (axisP != mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axisP))
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    for (int i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                    {
                        SeriesBasePolar s = m_listPolarLineSeries[i];
                        if (s != mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, s))
                            {
                                return true;
                            }
                        }
                    }
                    for (int i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                    {
                        SeriesBasePolar s = m_listAreaSeriesPolar[i];
                        if (s != mibHandled)
                        {
                            if (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, s))
                            {
                                return true;
                            }
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Calculate increment and direction based on mouse delta value.
        /// </summary>
        /// <param name="eventArguments">User input device event arguments.</param>
        /// <param name="chart"></param>
        /// <returns>True if mouse wheel event was handled.</returns>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Without a projection window no screen position can be mapped to an axis, so the
            // wheel goes unhandled.
            if (m_Parent == null)
            {
                return false;
            }
            if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
            {
                bool bHandled = false;
                bool bRotateAxes = false;
                bool bRotate = m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate;
                bool bPan = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan;
                bool bZoom = m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom;
                // The pointer is rounded to the nearest pixel before axis hit tests.
                PointInt pnt = ChartExtensions.ToPointInt(new Double2(eventArguments.Position.X, eventArguments.Position.Y), gtaww.rcjfj);
                int xValue = pnt.X;
                int yValue = pnt.Y;
                bool bAdd = (eventArguments.Delta > 0);
                foreach (Axis ax in m_listAxesPolar)
                {
                    if (m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.None &&
                          ax.IsPositionOverCircDrag(xValue, yValue))
                    {
                        if (bRotate)
                        {
                            // Each wheel notch turns the origin by one degree; reversed axes turn
                            // the opposite way so the visual direction matches the wheel.
                            ax.m_dAngleOriginUI += (bAdd ^ ax.m_bReversed) ? 1 : -1;
                            ax.m_dAngleOrigin = MathRoutines.DegreesAsRadians(ax.m_dAngleOriginUI);
                            ax.UpdateAngleAxisDrawn();
                            ax.m_bFireUserInteractiveEvent = true;
                            HandleSectorGeometryChange(ax);
                        }
                        // Set even when the action is RotateAll, which suppresses pan and zoom and
                        // lets the all-axes rotation below do the turning.
                        bRotateAxes = true;
                    }
                    // Once any axis matched rotation, later axes are no longer panned or zoomed
                    // for this event.
                    if (!bRotateAxes && m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None &&
                           ax.IsPositionOverAxis(xValue, yValue))
                    {
                        if (bPan)
                        {
                            WheelPanOnAxis(bAdd, ax);
                        }
                        else if (bZoom)
                        {
                            WheelZoomOnAxis(bAdd, ax, xValue, yValue);
                        }
                        bHandled = true;
                    }
                }
                // RotateAll turns every axis by one degree once, whichever axis was under the
                // pointer.
                if (bRotateAxes && m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll)
                {
                    foreach (Axis ax in m_listAxesPolar)
                    {
                        ax.m_dAngleOriginUI += (bAdd ^ ax.m_bReversed) ? 1 : -1;
                        ax.m_dAngleOrigin = MathRoutines.DegreesAsRadians(ax.m_dAngleOriginUI);
                        ax.UpdateAngleAxisDrawn();
                        ax.m_bFireUserInteractiveEvent = true;
                    }
                    UnscreenAxes();
                    FreeDeviceData();
                    return true;
                }
                else if (!bRotateAxes && bHandled)
                {
                    // For PanAll and ZoomAll one hit axis is enough, then every axis is changed; a
                    // hit axis already changed in the loop is not in those modes, so none gets a
                    // double step.
                    if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
                    {
                        foreach (Axis ax in m_listAxesPolar)
                        {
                            WheelPanOnAxis(bAdd, ax);
                        }
                        UnscreenAxes();
                        FreeDeviceData();
                        return true;
                    }
                    else if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
                    {
                        foreach (Axis ax in m_listAxesPolar)
                        {
                            WheelZoomOnAxis(bAdd, ax, xValue, yValue);
                        }
                        UnscreenAxes();
                        FreeDeviceData();
                        return true;
                    }
                }
                if (bHandled || bRotateAxes)
                {
                    UnscreenAxes();
                    FreeDeviceData();
                    return true;
                }
            }
            // Unmatched wheel events fall through to the base view handling.
            return base.WheelScrolled(eventArguments, chart);
        } 



        internal override void InvalidateDrawData(bool bFull)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(bFull ? FreeDrawDataReason.EngineChanged : FreeDrawDataReason.None);
            }
        }

        internal override void FreeDeviceData(bool bFull = false)
        {
            base.FreeAxisRecs(bFull);
            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker evm in m_listEventMarkers)
                {
                    evm.FreeDrawData(bFull);
                }
            }
        }

        /// <summary>
        /// Calculate desired scaled radius from view borders.
        /// </summary>
        /// <param name="zoomFactor"></param>
        /// <returns></returns>
        protected override double CalcRadius(double zoomFactor)
        {
            // With no axes there is no scale, so radius 0 is returned; otherwise the first axis
            // sets the radius.
            if (m_listAxesPolar.Count <= 0)
            {
                return 0;
            }
            return CalcRadius(zoomFactor, m_listAxesPolar[0]);
        }

        /// <summary>
        /// Wrapper function to setup graph view area, when view is changed.
        /// </summary>
        // HandleViewChanged, on ViewRoundBase m_fMinDrawDimension, m_dDiameter, m_dMarkerZoneRadius, m_dCircleDiameter,
        // m_fScreenToUnitCircle (= m_fDiameterNaturalPx, m_dOuterDiameter, m_dOuterRadSq, m_dContentDiameter, m_fRadius, same order
        // and types).
        protected override void HandleViewChanged()
        {
            if (m_listAxesPolar != null)
            {
                RenderingDefinitions.PointFloat pfPlotAreaCenter = CenterPoint;
                double diameter = m_fMinDrawDimension * m_dZoomScale;
                double dInitialDrawDiameter = m_fMinDrawDimension * m_dZoomScale;

                m_dDiameter = dInitialDrawDiameter;

                var chart = m_Chart;
                // With no chart or render device, the method returns before the base update and
                // the series refresh. Only the outer diameter has been updated at that point.
                if (chart == null || chart.m_rd == null) { return; }

                double dUseDia = 0.0;

                bool bFirst = true;

                double dPrevAxisDrawInc = 0.0;
                {
                    foreach (Axis axis in m_listAxesPolar ?? Enumerable.Empty<Axis>())
                    {
                        axis.Center = pfPlotAreaCenter;

                        // Each axis shrinks inward by the label ring width of the axis before it,
                        // unless it asks to reuse the previous diameter.
                        if (!axis.UsePreviousAxisDiameter) diameter -= dPrevAxisDrawInc;

                        dUseDia = axis.CalcAxisDiameter(diameter);

                        axis.m_dGridDiameterMax = dUseDia;
                        if (bFirst)
                        {
                            // The first axis, the outermost one, defines the content diameter and
                            // so the view radius.
                            m_dCircleDiameter = axis.m_dGridDiameterMax;
                            bFirst = false;
                        }

                        axis.m_bIsAxisDrawDataDirty = true;

                        // The ring width is sized from the height of a sample label in the axis
                        // label font (the sample AxisPolar measures with the same font).
                        RectangleRD sz = chart.lmtgt("Sample", axis.m_labelsFont);
                        axis.InternalDefineScaleNib(sz.Height);
                        dPrevAxisDrawInc = axis.m_dDiameterInc;

                        axis.m_bIsAxisDrawDataDirty = true;
                        axis.m_bIsGridDrawDataDirty = true;
                    }
                }

                m_fScreenToUnitCircle = (float)(m_dCircleDiameter / 2);

                // The outer radius is stored squared so hit tests can compare against squared
                // distances without a square root.
                m_dMarkerZoneRadius = Math.Pow(m_dDiameter / 2, 2);

                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        sector.natsc = true;
                    }
                }
            }
            // The center is captured before the base update, so the axes are re-centered only when
            // the base layout actually moved it.
            RenderingDefinitions.PointFloat center = CenterPoint;

            base.HandleViewChanged();

            if (!center.Equals(CenterPoint) && m_listAxesPolar != null)
            {
                foreach (Axis axisPolar in m_listAxesPolar)
                {
                    axisPolar.Center = CenterPoint;
                }
            }

            if (m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar series in m_listPolarLineSeries)
                {
                    series.PreCalculate();
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar series in m_listAreaSeriesPolar)
                {
                    series.PreCalculate();
                }
            }
        }

        /// <summary>
        /// Retrieve current visible unit circle values of the specified axis.
        /// </summary>
        /// <param name="AxisIndex">Polar axis index.</param>
        /// <param name="leftTopCorner">Left-top corner value.</param>
        /// <param name="rightBottomCorner">Right-bottom corner value.</param>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("Polar axis list is not initialized!");
            }
            // Only the upper bound is checked; the indexer rejects a negative index.
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("Index value cannot be larger than Axes.Count-1!");
            }
            Axis ap = m_listAxesPolar[AxisIndex];
            // Corner values come from pixel corners (0,0) and the view's pixel size, so they
            // describe the visible rectangle in that axis's polar values.
            leftTopCorner = ap.CoordToValue(new PointFloat(0, 0), false);
            rightBottomCorner = ap.CoordToValue(ChartExtensions.ToChartPoint(ControlSize), false);
        }

        /// <summary>
        /// Retrieve visible circle values of the specified axis.
        /// </summary>
        /// <param name="AxisIndex">Polar axis index.</param>
        /// <param name="leftTopCorner">left top corner value</param>
        /// <param name="rightTopCorner">right top corner value</param>
        /// <param name="rightBottomCorner">right bottom corner value</param>
        /// <param name="leftBottomCorner">left bottom corner value</param>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner, out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("Polar axis list is not initialized!");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("Index value cannot be larger than Axes.Count-1!");
            }
            Axis ap = m_listAxesPolar[AxisIndex];
            PointFloat rightBottomPixels = ChartExtensions.ToChartPoint(ControlSize);
            leftTopCorner = ap.CoordToValue(new PointFloat(0, 0), false);
            rightTopCorner = ap.CoordToValue(new PointFloat(rightBottomPixels.X, 0), false);
            rightBottomCorner = ap.CoordToValue(rightBottomPixels, false);
            leftBottomCorner = ap.CoordToValue(new PointFloat(0, rightBottomPixels.Y), false);
        }


        /// <summary>
        /// Zoom on a selected axis
        /// </summary>
        /// <param name="Corner1">Corner 1 Coordinate</param>
        /// <param name="Corner2">Corner 2 Coordinate</param>
        /// <param name="AxisIndex">Polar axis Index</param>
        public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("Polar axis list is not initialized!");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("Index value cannot be larger than Axes.Count-1!");
            }

            Axis ap = m_listAxesPolar[AxisIndex];
            PointFloat a = ap.ValueToCoord(Corner1, false);
            PointFloat b = ap.ValueToCoord(Corner2, false);

            // Width and height can be negative if Corner2 lies left or above Corner1; the aspect
            // fix adjusts the rectangle to the view shape before it is applied.
            RectangleXYF zoomRange = new RectangleXYF(a.X, a.Y, b.X - a.X, b.Y - a.Y);
            FixAspectRatio(ref zoomRange, true);
            ZoomTo(zoomRange);
        }


        private void SetZoomCenterValue(PointUnitCircle zoomCenter)
        {
            // Same instance is ignored so it is not disposed while still in use.
            if (!ReferenceEquals(m_pucZoomCenter, zoomCenter))
            {
                if (!base.SetZoomCenter(zoomCenter, true))
                {
                    // If the base rejects the new center, the incoming object takes the old
                    // values, so the stored center stays unchanged though the instance is swapped.
                    zoomCenter.SetValues(m_pucZoomCenter);
                }
                PointUnitCircle pu = m_pucZoomCenter;
                m_pucZoomCenter = zoomCenter;
                m_pucZoomCenter.ChangeParentChartNode(this);
                // The replaced center object is disposed after the new one is in place; the view
                // owns its zoom center.
                pu.Dispose();
            }
        }

        internal override void InvalidateImages()
        {
            if (m_listAnnotations != null)
            {
                foreach (AnnotationPolar ap in m_listAnnotations)
                {
                    if (ap.m_fill != null && ap.m_fill.m_bitmapFill != null)
                    {
                        ap.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker ep in m_listEventMarkers)
                {
                    if (ep.m_symbol != null)
                    {
                        ep.m_symbol.ReleaseGraphicsResources();
                    }
                }
            }
            if (m_listSectors != null)
            {
                foreach (Sector st in m_listSectors)
                {
                    if (st.m_fill != null && st.m_fill.m_bitmapFill != null)
                    {
                        st.m_fill.m_bitmapFill.ReleaseImage();
                    }
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar st in m_listAreaSeriesPolar)
                {
                    if (st.m_title != null && st.m_title.m_fill != null)
                    {
                        if (st.m_title.m_fill.m_bitmapFill != null)
                        {
                            st.m_title.m_fill.m_bitmapFill.ReleaseImage();
                        }
                    }
                }
            }
            if (m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar st in m_listPolarLineSeries)
                {
                    if (st.m_title != null && st.m_title.m_fill != null)
                    {
                        if (st.m_title.m_fill.m_bitmapFill != null)
                        {
                            st.m_title.m_fill.m_bitmapFill.ReleaseImage();
                        }
                    }
                }
            }
            base.InvalidateImages();
        }

        /// <summary> Wrapper function to setup graph view area, when view is changed. </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }

        /// <summary>
        /// Create default amount and type of axes used in UnitCircle graph. This will remove
        /// all the existing axes and create new ones. Alternatively user can
        /// explicitly call constructors and create required amount of axes.
        /// </summary>
        public static List<AxisPolar> CreateDefaultPolarAxes()
        {
            // Returned axes have no owner view; they are linked when set through Axes.
            List<AxisPolar> axes = new List<AxisPolar>(1);
            axes.Add(new AxisPolar());
            return axes;
        }
        #endregion

        private void RaiseDataCursorEvents(bool bFull)
        {
            if (m_dataCursor != null)
            {
                // The cursor's release hook, as ViewXY.Properties UpdateDataCursorState at the same steps (ViewXY.DrawDataAndDispose dispose/free).
                m_dataCursor.yweea(bFull);
            }
        }

        internal void SetDataCursorPolar(DataCursorPolar data)
        {
            // The old cursor is disposed only when a different one replaces it, so reassigning the
            // same cursor keeps it alive.
            if (m_dataCursor != null && m_dataCursor != data)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = data;
            if (m_dataCursor != null)
            {
                m_dataCursor.ChangeParentChartNode(this);
            }
        }

        #region --- Properties ---

        /// <summary>   
        /// Polar axis list.
        /// </summary>
        [Category("Chart")]
        [Description("Polar axis list.")]
        public AxisPolarList Axes
        {
            get
            {
                return m_listAxesPolar;
            }
            set
            {
                m_listAxesPolar = value;
                if (m_listAxesPolar != null)
                {
                    // An empty list gets one axis added, keeping the at-least-one-axis rule that
                    // placement and indexing rely on.
                    if (m_listAxesPolar.Count < 1)
                    {
                        m_listAxesPolar.Add(new AxisPolar(this));
                    }
                    foreach (AxisPolar pa in m_listAxesPolar)
                    {
                        pa.ChangeParentChartNode(this);
                    }
                    SetAxisPlacements();
                }
                else if (isDeserializing)
                {
                    BuildAxesPolarList();
                }
                if (m_Chart != null)
                {
                    m_Chart.UpdateHintAndStatisticsCollection();
                }
                ExecPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Visible views center as unit circle coordinates.
        /// </summary>
        [Category("Chart")]
        [Description("Visible views center as unit circle coordinates.")]
        public PointUnitCircle ZoomCenter
        {
            get { return m_pucZoomCenter; }
            set { SetZoomCenterValue(value); }
        }

        /// <summary>
        /// Auto Placement of Amplitude Axis.
        /// </summary>
        [Description("Auto Placement of Amplitude Axis.")]
        public bool AxisAutoPlacement
        {
            get { return m_bAxisAutoPlacement; }
            set
            {
                m_bAxisAutoPlacement = value;
                // Placements are recomputed immediately so toggling redistributes or resets axis
                // offsets.
                SetAxisPlacements();
                ExecPropertyChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Returns reference to data cursor settings.
        /// </summary>
        /// <example>
        /// 	<code language="CS" title="Show data cursor" description="Show data cursor, when mouse button is down (location is updated by mouse moves over plot area):">
        /// <![CDATA[
        /// chart.ViewPolar.DataCursor.Visible = true;
        /// chart.ViewPolar.DataCursor.LocationUpdate = LocationUpdateEvent.MouseButtonDown; ]]>
        /// 	</code>
        /// 	<code language="VBNET" title="Show data cursor including axis value views">
        /// <![CDATA[
        /// chart.ViewPolar.DataCursor.Visible = True
        /// chart.ViewPolar.DataCursor.LocationUpdate = LocationUpdateEvent.MouseButtonDown
        /// chart.ViewPolar.DataCursor.View = DataCursorPolarView.All
        /// ]]>
        /// 	</code>
        /// </example>
        [Category("Chart")]
        [Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursorPolar DataCursor
        {
            get { return (m_dataCursor); }
            set
            {
                SetDataCursorPolar(value);
                ExecPropertyChanged(this, this, 0, "");
            }
        }
        #endregion Properties --------------
    }
}

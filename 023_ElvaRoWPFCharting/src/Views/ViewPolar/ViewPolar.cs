/*
 * Implements a polar chart view that owns a list of polar axes and one polar data cursor, on top
 * of a polar base view. Construction ensures at least one axis, gives each axis an automatic angle
 * origin and creates the cursor. Later changes to the axis count are found by comparing the list
 * size with a stored count. Such a change frees draw data, refreshes the legend, recomputes
 * origins and runs a layout pass that sizes each axis diameter in turn. Pointer, click and wheel
 * handlers test axes and line and area series from the end of each list backward, and the wheel
 * handler rotates, pans or zooms axes according to the zoom-pan options; the view also measures
 * legend box rows and columns for line, area, sector and intensity-grid items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using static ElvaRo.RenderingDefinitions.PublicDefinitions;

namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
    /// <summary>
    /// Polar chart for plotting spiral and spokes charts.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))]
    public class ViewPolar : ViewPolarBase
    {
        /// <summary>
        /// This is saved for interior needs in resetting.
        /// </summary>
        [NonSerialized]
        protected int m_iAxisCount;

        /// <summary>
        /// Variable to store polar data cursor.
        /// </summary>
        internal Charting.DataCursor.DataCursorPolar m_dataCursor;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ViewPolar() : base()
        {
        }

        /// <summary>
        /// ViewPolar constructed with owner.
        /// </summary>
        public ViewPolar(LightningChart owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Constructs ViewPolar.
        /// </summary>
        protected override void Construct()
        {
            // Axes come first so that the list holds at least one axis and m_iAxisCount matches it
            // before the cursor is created and before the base construction runs.
            EnsureAxes();
            CreateDataCursor();
            base.Construct();
        }

        /// <summary>
        /// Creates the data cursor.
        /// </summary>
        internal override void CreateDataCursor()
        {
            // The cursor is built with this view as its owner; a cursor already held in the field
            // is replaced here without being disposed.
            m_dataCursor = new Charting.DataCursor.DataCursorPolar(this);
        }

        /// <summary>
        /// Releases the axes and the data cursor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned axes and the cursor are disposed only on the explicit disposing path, but on
            // either path both references are cleared so later calls see null.
            if (disposing)
            {
                if (m_listAxesPolar != null)
                    m_listAxesPolar.DisposeAllAndClear();
                if (m_dataCursor != null)
                    m_dataCursor.Dispose();
            }
            m_listAxesPolar = null;
            m_dataCursor = null;

            DisposeDataCursorResources(disposing);
            // Base disposal runs last, after the view's own axis list and cursor references have
            // been cleared.
            base.Dispose(disposing);
        }

        #region publicparts

        /// <summary>
        /// List of Axes of ViewPolar.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Polar axis list.")]
        public AxisPolarList Axes
        {
            get
            {
                // Returns the live list, so adding or removing axes through it bypasses this
                // setter; such count changes are picked up later when CheckForChanges or SetOwner
                // compares the size with m_iAxisCount.
                return m_listAxesPolar;
            }
            set
            {
                // The old axes are disposed before the list is replaced, unless the same list is
                // passed back. An axis shared with another incoming list would therefore be
                // disposed while still in use.
                if (value != m_listAxesPolar)
                {
                    foreach (Charting.Axes.AxisPolar axis in m_listAxesPolar)
                    {
                        if (axis != null)
                        {
                            axis.Dispose();
                        }
                    }
                    // The list being replaced is emptied after its axes are disposed, so a caller
                    // still holding that list sees it empty.
                    m_listAxesPolar.Clear();
                }
                m_listAxesPolar = value;
                // In this branch m_iAxisCount and the angle origins are left as they were, so a
                // different count is handled by the next CheckForChanges or SetOwner call.
                if (m_listAxesPolar != null)
                {
                    // An empty incoming list gets one new axis owned by this view, so this setter
                    // never leaves the view with zero axes.
                    if (m_listAxesPolar.Count < 1)
                        m_listAxesPolar.Add(new Charting.Axes.AxisPolar(this));
                    // Check each ViewPolar reference is right
                    foreach (Charting.Axes.AxisPolar axis in m_listAxesPolar)
                        axis.SetOwner(this);
                }
                else {
                    // A null value is replaced by a new one-axis list through EnsureAxes, which
                    // also stores the axis count and recomputes the angle origins.
                    EnsureAxes();
                }
                // Layout is invalidated when a render helper exists, and a change notification
                // with id 0 and an empty property name is then raised for the view.
                if (m_renderHelper != null)
                    m_renderHelper.InvalidateLayout();
                RaisePropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Visible views center as unit circle coordinates.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Visible views center as unit circle coordinates.")]
        public PointUnitCircle ZoomCenter
        {
            get
            {
                return m_pucZoomCenter;
            }
            set
            {
                SetZoomCenterInternal(value);
            }
        }

        void SetZoomCenterInternal(PointUnitCircle pucZoomCenter)
        {
            // The object casts force a reference comparison, so assigning the current instance
            // again does nothing, while a different instance with equal values is still adopted.
            if (((object)m_pucZoomCenter) != ((object)pucZoomCenter))
            {
                // When the base rejects the new center, the incoming object is overwritten with
                // the current values, so the view still adopts the caller's instance but the
                // center does not move.
                if (!base.SetZoomCenter(pucZoomCenter, true))
                {
                    pucZoomCenter.SetValues(m_pucZoomCenter);
                }
                // The incoming instance becomes owned by this view, and the previous center object
                // is disposed only after the swap.
                PointUnitCircle old = m_pucZoomCenter;
                m_pucZoomCenter = pucZoomCenter;
                m_pucZoomCenter.SetOwner(this);
                old.Dispose();
            }
        }

        /// <summary>
        /// Auto Placement of Amplitude Axis.
        /// </summary>
        [System.ComponentModel.Description("Auto Placement of Amplitude Axis.")]
        public bool AxisAutoPlacement
        {
            get
            {
                return m_bAxisAutoPlacement;
            }
            set
            {
                // Origins are recomputed at once; with auto placement off every axis gets an
                // automatic origin of zero.
                m_bAxisAutoPlacement = value;
                UpdateAxisAngleOrigins();
                RaisePropertyChanged(this, this, 1024u, null);
            }
        }

        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Data cursor shows series data value at or near mouse position.")]
        public Charting.DataCursor.DataCursorPolar DataCursor
        {
            get
            {
                return m_dataCursor;
            }
            set
            {
                // SetDataCursor disposes the previous cursor when a different one arrives; the
                // notification follows.
                SetDataCursor(value);
                RaisePropertyChanged(this, this, 0, "");
            }
        }

        internal void SetDataCursor(Charting.DataCursor.DataCursorPolar dataCursor)
        {
            // The old cursor is disposed only when a different instance replaces it; passing the
            // same instance again just reasserts ownership, and passing null leaves the view
            // without a cursor.
            if ((m_dataCursor != null) && (m_dataCursor != dataCursor))
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = dataCursor;
            if (m_dataCursor != null)
            {
                m_dataCursor.SetOwner(this);
            }
        }

        #endregion publicparts

        #region Internalparts
        /// <summary>
        /// Variable to store the polar axes.
        /// </summary>
        internal AxisPolarList m_listAxesPolar = new AxisPolarList();

        /// <summary>
        /// If axes are placed automatically, calculate angle increment.
        /// </summary>
        internal bool m_bAxisAutoPlacement = true;

        #endregion

        #region Axes management

        /// <summary>
        /// Sets the owner of the view and its axes.
        /// </summary>
        internal override bool SetOwner(IChartNodeInt owner)
        {
            // Invalidation results are OR-combined, so the method reports true if the base or any
            // axis needed an update, or if the axis count changed.
            bool invalidSum = base.SetOwner(owner);
            if (m_listAxesPolar != null)
            {
                foreach (Axes.AxisPolar axis in m_listAxesPolar)
                {
                    invalidSum |= axis.SetOwner(this);
                }
            }
            // Because m_iAxisCount is not serialized it is zero after deserialization, so this
            // comparison sees a mismatch and runs the full axis-count handling once the owner is
            // set.
            if (m_listAxesPolar != null && m_listAxesPolar.Count != m_iAxisCount)
            {
                invalidSum |= HandleAxisCountChanged();
            }
            return invalidSum;
        }

        void UpdateAxisAngleOrigins()
        {
            // Recalculate the AngleOriginValues of Axis/es.
            double angleCumOriginValue = 0;
            // The increment is negative and is subtracted, so origins grow by 2π divided by the
            // axis count; with three axes the origins are 0, about 2.094 and about 4.189 radians.
            double angleOriginValueIncrement = 0;
            if (m_bAxisAutoPlacement)
            {
                // With an empty list this double division gives negative infinity rather than an
                // exception, but the loop below then has no axis to assign it to.
                angleOriginValueIncrement = -2 * Math.PI / m_listAxesPolar.Count;
            }
            foreach (Axes.AxisPolar axis in m_listAxesPolar)
            {
                axis.m_dAutoAngleOriginRad = angleCumOriginValue;
                angleCumOriginValue -= angleOriginValueIncrement;
            }
        }

        /// <summary>
        /// Notifies of a changed property.
        /// </summary>
        internal override void RaisePropertyChanged(object sender, object relayedSource, uint lPropID, string strPropertyAffected)
        {
            base.RaisePropertyChanged(sender, relayedSource, lPropID, strPropertyAffected);
        }

        /// <summary>
        /// Gets the data cursor.
        /// </summary>
        internal override Charting.DataCursor.DataCursor GetDataCursor()
        {
            return m_dataCursor;
        }

        void EnsureAxes()
        {
            // A null or empty list is replaced by a new list holding a single axis owned by this
            // view; an existing empty list object is discarded rather than filled.
            if (m_listAxesPolar == null || m_listAxesPolar.Count == 0)
            {
                m_listAxesPolar = new AxisPolarList();
                var axis = new Axes.AxisPolar(this);
                m_listAxesPolar.Add(axis);
            }
            // Storing the count here marks the current axis set as handled, so CheckForChanges
            // does not report it as a change.
            m_iAxisCount = m_listAxesPolar.Count;
            UpdateAxisAngleOrigins();
        }

        #endregion

        /// <summary>
        /// Frees the data used for drawing.
        /// </summary>
        public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeMarkersDrawData(creatingDeviceOrDisposing);
        }

        /// <summary>
        /// Checks whether the axis count or the view has changed.
        /// </summary>
        internal override bool CheckForChanges()
        {
            // A count mismatch means axes were added or removed through the live Axes list since
            // the last check.
            bool change = false;
            if (m_listAxesPolar != null && m_iAxisCount != m_listAxesPolar.Count)
            {
                change = true;
                HandleAxisCountChanged();
            }
            // The base check runs regardless of the axis result, and its result is OR-ed into the
            // return value.
            if (base.CheckForChanges())
                change = true;

            // Layout is invalidated on every call, even when nothing changed.
            if (m_renderHelper != null)
            {
                m_renderHelper.InvalidateLayout();
            }

            return change;
        }

        /// <summary>
        /// Handles a changed number of axes.
        /// </summary>
        bool HandleAxisCountChanged()
        {
            // Order matters: axis and sector draw data is freed and the legend refreshed before
            // the new count is stored, then origins and the full diameter layout are recomputed
            // for the new axis set.
            if (m_renderHelper != null)
            {
                m_renderHelper.InvalidateLayout();
            }

            FreeAxesDrawData();
            // The legend is rebuilt only when a legend box exists and is visible.
            if (m_legendBox != null && m_legendBox.m_bVisible)
                UpdateLegendBox();
            // The result is taken before the count is stored; both callers enter only on a
            // mismatch, so from them it is true.
            bool change = (m_iAxisCount != m_listAxesPolar.Count);
            m_iAxisCount = m_listAxesPolar.Count;
            UpdateAxisAngleOrigins();

            HandleViewChanged();
            return change;
        }

        /// <summary>
        /// Frees the draw data of axes and sectors.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            // Every axis frees its draw data and every sector is only marked invalid, since
            // sectors are tied to axes through their assigned axis.
            if (m_listAxesPolar != null)
            {
                foreach (Axes.AxisPolar axis in m_listAxesPolar)
                    axis.FreeDrawData();
            }
            if (m_listSectors != null)
                foreach (var item in m_listSectors)
                    item.InvalidateDrawData();
        }

        /// <summary>
        /// Frees the draw data of the items assigned to the given axis.
        /// </summary>
        /// <param name="axis"></param>
        void FreeAxisDependentDrawData(Axes.AxisPolar axis)
        {
            // Annotations
            if (m_listAnnotations != null)
                foreach (var item in m_listAnnotations)
                    if ((object)item.AssignedAxis == axis)
                        item.FreeDrawData(FreeDrawCommand.Normal);
            // Annotations, round items and sectors are matched to the axis by reference, so only
            // items assigned to this exact axis lose their draw data while items on other axes
            // keep theirs.
            var pie = GetRoundItems();
            if (pie != null)
                foreach (var item in pie)
                    if ((object)item.AssignedAxis == axis)
                        item.FreeDrawData(false);
            // Sectors
            if (m_listSectors != null)
                foreach (var item in m_listSectors)
                    if ((object)item.AssignedAxis == axis)
                        item.InvalidateDrawData();

            // The cursor is freed with the view's current free command, and its resources are
            // released in full only when that command is DisposingAll.
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_freeDrawCommand);
            }

            DisposeDataCursorResources(m_freeDrawCommand == FreeDrawCommand.DisposingAll);
        }

        #region Behaviour

        /// <summary>
        /// Handle user interaction.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="front"></param>
        /// <returns></returns>
        protected override bool DeviceButtonDownCheck(View2D.ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            // The base view gets the first chance, and polar handling runs only if the base did
            // not consume the press.
            if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
                return true;

            // Polar axes
            switch (type)
            {
                case View2D.ObjectType.Axis:
                    // Axes are tested from last to first, and only visible axes with a visible
                    // diameter line or angular circle can take the press; the first one that
                    // handles it ends the search.
                    for (int i = (m_listAxesPolar.Count - 1); i >= 0; i--)
                    {
                        Axes.AxisPolar axis = m_listAxesPolar[i];
                        if (axis.m_bVisible)
                        {
                            if (axis.m_bDiamAxisLineVisible || axis.m_bAngularAxisCircleVisible)
                            {
                                if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis))
                                    return true;
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    // First check the series
                    for (int i = (m_listPolarLineSeries.Count - 1); i >= 0; i--)
                    {
                        // Line series are tried before area series, each list from its end, and
                        // the first series that handles the press ends the search.
                        Charting.SeriesPolar.PointLineSeriesPolar series = m_listPolarLineSeries[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
                            return true;
                    }
                    for (int i = (m_listAreaSeriesPolar.Count - 1); i >= 0; i--)
                    {
                        Charting.SeriesPolar.AreaSeriesPolar series = m_listAreaSeriesPolar[i];
                        if (HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series))
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Handles user interaction.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="bMousedObjectFirst"></param>
        /// <param name="bExit"></param>
        /// <param name="Front"></param>
        protected override void DeviceButtonUpCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool Front = true)
        {
            // Unlike the press check, the base result does not stop the polar pass and no loop
            // returns early, so every axis and series receives the release, sharing
            // bMousedObjectFirst and bExit by reference.
            base.DeviceButtonUpCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);
            // Polar axes
            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    if (0 < m_listAxesPolar.Count)
                    {
                        for (int i = (m_listAxesPolar.Count - 1); i >= 0; i--)
                        {
                            // Each axis gets the view's current data bounds before handling, so it
                            // works with the bounds from the latest layout pass.
                            m_listAxesPolar[i].m_dataBounds = m_pointfDataBoundsForDrawing;
                            UserInteractiveObject obj = m_listAxesPolar[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, obj);
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    if (0 < m_listPolarLineSeries.Count)
                    {
                        for (int i = (m_listPolarLineSeries.Count - 1); i >= 0; i--)
                        {
                            UserInteractiveObject obj = m_listPolarLineSeries[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, obj);
                        }
                    }
                    if (0 < m_listAreaSeriesPolar.Count)
                    {
                        for (int i = (m_listAreaSeriesPolar.Count - 1); i >= 0; i--)
                        {
                            UserInteractiveObject obj = m_listAreaSeriesPolar[i];
                            HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, obj);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handle user interaction.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="eventType"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="Front"></param>
        /// <returns></returns>
        protected override bool DeviceButtonClickCheck(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType,
            bool bIsOutsideGraphArea, bool Front = true)
        {
            // The base view is checked first; a hit there returns before any polar axis or series
            // is tested.
            if (base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front))
                return true;
            // Polar axes
            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    var axes = m_listAxesPolar.Count;
                    if (0 < axes)
                    {
                        for (int i = axes - 1; i >= 0; i--)
                        {
                            Axes.AxisPolar axis = m_listAxesPolar[i];
                            axis.m_dataBounds = m_pointfDataBoundsForDrawing;
                            // An axis counts as clicked only when both its hit result and its
                            // mouse-over state are nonzero, and the found object is recorded in
                            // m_uiobjectMouseHit for the caller.
                            axis.UpdateHitState(eventArguments, eventType, HitTestMode.None, false, bIsOutsideGraphArea, false);
                            if (axis.m_hitResult != 0 && axis.m_mouseOverState != 0)
                            {
                                m_uiobjectMouseHit.m_objectFound = axis;
                                return true;
                            }
                        }
                    }
                    break;
                case View2D.ObjectType.Series:
                    var items = m_listPolarLineSeries.Count;
                    if (0 < items)
                    {
                        for (int i = items - 1; i >= 0; i--)
                        {
                            Charting.SeriesPolar.PointLineSeriesPolar series = m_listPolarLineSeries[i];
                            // Series need only a nonzero hit result, and line series are checked
                            // before area series.
                            series.UpdateHitState(eventArguments, eventType, HitTestMode.None, false, bIsOutsideGraphArea, false);
                            if (series.m_hitResult != 0)
                            {
                                m_uiobjectMouseHit.m_objectFound = series;
                                return true;
                            }
                        }
                    }
                    var items2 = m_listAreaSeriesPolar.Count;
                    if (0 < items2)
                    {
                        for (int i = items2 - 1; i >= 0; i--)
                        {
                            Charting.SeriesPolar.AreaSeriesPolar series = m_listAreaSeriesPolar[i];
                            series.UpdateHitState(eventArguments, eventType, HitTestMode.None, false, bIsOutsideGraphArea, false);
                            if (series.m_hitResult != 0)
                            {
                                m_uiobjectMouseHit.m_objectFound = series;
                                return true;
                            }
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Resets the mouse over state of the axes.
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            // Clears every axis's mouse-over state before a new pass, so the mouse-over test in
            // the click check reflects only the current event.
            foreach (Axes.AxisPolar axis in m_listAxesPolar)
            {
                axis.m_mouseOverState = Charting.Axes.AxisRoundBase.ZeroAxisLookup.NoIntersect;
            }
        }

        /// <summary>
        /// Handle user interaction.
        /// </summary>
        /// <param name="Type"></param>
        /// <param name="eventArguments"></param>
        /// <param name="bIsOutsideGraphArea"></param>
        /// <param name="mibHandled"></param>
        /// <param name="Front"></param>
        /// <returns></returns>
        protected override bool HandleDeviceMoved(View2D.ObjectType Type, UserInteractiveDeviceEventArgs eventArguments,
            bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
        {
            // Polar axes and series are tried only when the base view did not handle the move.
            if (base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
                return true;

            // Polar axes
            switch (Type)
            {
                case View2D.ObjectType.Axis:
                    for (int i = (m_listAxesPolar.Count - 1); i >= 0; i--)
                    {
                        Axes.AxisPolarBase axis = m_listAxesPolar[i];
                        axis.m_dataBounds = m_pointfDataBoundsForDrawing;
                        // mibHandled is the object already dealt with in this event, so it is
                        // skipped and not processed twice.
                        if (axis != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axis))
                            return true;
                    }
                    break;
                case View2D.ObjectType.Series:
                    // First check the series
                    for (int i = (m_listPolarLineSeries.Count - 1); i >= 0; i--)
                    {
                        Charting.SeriesPolar.SeriesBasePolar series = m_listPolarLineSeries[i];
                        if (series != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
                            return true;
                    }
                    for (int i = (m_listAreaSeriesPolar.Count - 1); i >= 0; i--)
                    {
                        Charting.SeriesPolar.SeriesBasePolar series = m_listAreaSeriesPolar[i];
                        if (series != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, series))
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Handles mouse wheel rotation, pan and zoom of the axes.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Without a parent the wheel event is neither handled here nor passed on to the base.
            if (parent == null)
                return false;

            // All polar wheel handling, rotation included, depends on the wheel action; with None
            // the event goes straight to the base view.
            if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
            {
                bool eventHandled = false;
                bool eventAxisHandled = false;
                bool rotateAction = (m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate);
                bool panAction = (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan);
                bool zoomAction = (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom);


                // The pointer position is converted from device-independent units to screen pixels
                // with the current DPI scaling, since the axis hit tests below take these pixel
                // coordinates.
                PointInt ptScreenSpace = ConversionRoutines.DipToScreen(new ElvaRo.RenderingDefinitions.Double2(eventArguments.Position.X, eventArguments.Position.Y), DpiScaling.Current);
                int mouseXPx3D = ptScreenSpace.X;
                int mouseYPx3D = ptScreenSpace.Y;
                // A positive delta is treated as forward rotation; zero counts as backward.
                bool vWheelForward = eventArguments.Delta > 0;

                #region Rotate axis

                foreach (Axes.AxisPolar axis in m_listAxesPolar)
                {
                    // Once an axis is hit in its rotate zone, eventAxisHandled stays true for the
                    // rest of the loop, so later axes can still be rotated if their own rotate
                    // zone is hit, but pan and zoom are skipped for them.
                    if (m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.None && axis.IsRotateHitTest(mouseXPx3D, mouseYPx3D))
                    {
                        // Each notch moves the origin by one degree: forward on a normal axis adds
                        // 1 and forward on a reversed axis subtracts 1, because the XOR flips the
                        // direction; the degrees are then converted to radians, the axis marked
                        // dirty, and only items tied to this axis freed.
                        if (rotateAction == true)
                        {
                            // Rotate axis to wheel direction.
                            axis.m_dAngleOriginUI += ((vWheelForward ^ axis.m_bReversed) ? 1 : -1);
                            axis.AngleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                            axis.UpdateSpecialAngles();
                            axis.m_bIsDirty = true;
                            FreeAxisDependentDrawData(axis);
                        }
                        // With RotateAll the hit axis is only flagged here, and the rotation of
                        // all axes happens after the loop.
                        eventAxisHandled = true;
                    }

                    if (eventAxisHandled == false)
                    {
                        if (m_zoomPanOptions.m_axisMouseWheelAction != AxisWheelAction.None)
                        {
                            // Pan and zoom hit only this axis for the Pan and Zoom actions; with
                            // PanAll or ZoomAll neither flag is set, so the hit just marks the
                            // event handled and the whole-set action runs after the loop.
                            if (axis.IsHitTest(mouseXPx3D, mouseYPx3D))
                            {
                                // If axis pan action enabled then perform axis pan
                                if (panAction == true)
                                {
                                    WheelPanOnAxis(vWheelForward, axis);
                                }
                                else if (zoomAction == true)
                                {
                                    WheelZoomOnAxis(vWheelForward, axis, mouseXPx3D, mouseYPx3D);
                                }
                                eventHandled = true;
                            }
                        }
                    }
                }
                #endregion Rotate axis

                #region Handle move all axes
                // RotateAll turns every axis by one degree in the wheel direction, including the
                // one that was hit, then frees all draw data and consumes the event.
                if (eventAxisHandled == true && m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll)
                {
                    // Rotate all axes
                    foreach (Axes.AxisPolar axis in m_listAxesPolar)
                    {
                        axis.m_dAngleOriginUI += ((vWheelForward ^ axis.m_bReversed) ? 1 : -1);
                        axis.AngleOriginRad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                        axis.UpdateSpecialAngles();
                        axis.m_bIsDirty = true;
                    }
                    FreeAxesDrawData();
                    FreeAllDrawData(false);
                    return true;
                }
                else if (eventAxisHandled == false && eventHandled == true)
                {
                    // PanAll and ZoomAll apply only when some axis was hit for pan or zoom and no
                    // rotate zone was hit.
                    if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll)
                    {
                        foreach (Axes.AxisPolar axis in m_listAxesPolar)
                        {
                            // Pan action on all axes
                            WheelPanOnAxis(vWheelForward, axis);
                        }
                        FreeAxesDrawData();
                        FreeAllDrawData(false);
                        return true;
                    }
                    else if (m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll)
                    {
                        foreach (Axes.AxisPolar axis in m_listAxesPolar)
                        {
                            // Zoom on all axes
                            WheelZoomOnAxis(vWheelForward, axis, mouseXPx3D, mouseYPx3D);
                        }
                        FreeAxesDrawData();
                        FreeAllDrawData(false);
                        return true;
                    }
                }
                // A single-axis rotate, pan or zoom ends here with a full draw-data release; if no
                // axis was hit the event falls through to the base.
                if (eventAxisHandled == true || eventHandled == true)
                {
                    FreeAxesDrawData();
                    FreeAllDrawData(false);
                    return true;
                }
                #endregion Handle move all axes
            }
            return base.WheelScrolled(eventArguments, chart);
        }
        #endregion


        /// <summary>
        /// Frees the draw data of the data cursor.
        /// </summary>
        internal override void FreeDataCursorDrawData(bool viewfreed)
        {
            // Passes DisposingView when the whole view is being freed and the command value 0
            // otherwise.
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(viewfreed ? FreeDrawCommand.DisposingView : 0);
            }
        }

        /// <summary>
        /// Frees the draw data of the view and its event markers.
        /// </summary>
        internal override void FreeAllDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeAllDrawData(creatingDeviceOrDisposing);

            // After the base frees its own data, each polar event marker frees its draw data with
            // the same flag.
            if (m_listEventMarkers != null)
                foreach (EventMarkers.PolarEventMarker item in m_listEventMarkers)
                    item.FreeDrawData(creatingDeviceOrDisposing);
        }

        #region Simple properties
        /// <summary>
        /// Calculates the radius for the given zoom factor.
        /// </summary>
        protected override double CalcRadius(double zoomFactor)
        {
            // The radius comes from the first axis only, and with no axes it is 0.
            if (m_listAxesPolar.Count <= 0)
                return 0;
            return CalcRadius(zoomFactor, m_listAxesPolar[0]);
        }

        #endregion


        /// <summary>
        /// Arranges the axes in accordance with new client size.
        /// </summary>
        protected override void HandleViewChanged()
        {
            if (m_listAxesPolar != null)
            {
                // The bounds from before this pass go to each axis, because the base recomputes
                // the view's bounds only after the axis loop.
                var dataBoundsOld = m_pointfDataBoundsForDrawing;

                // greatest room is always the diameter with default axis placement.
                double availableDiameter = m_fDiameterNaturalPx * m_dZoomScale;

                // With a natural diameter of 400 px and zoom scale 1.5, both the starting
                // available diameter and m_dDiameterMax are 600 px.
                double recIncrement = m_fDiameterNaturalPx * m_dZoomScale;
                m_dDiameterMax = recIncrement;

                // Without a render helper and its render device no text can be measured, so the
                // method returns before sizing axes and also skips the base view update and series
                // invalidation below.
                if (m_renderHelper == null || m_renderHelper.m_rd == null)
                    return;

                double diameterPrevious = 0.0;
                bool firstAxis = true;

                double currentAxisDiameterOffset = 0.0;

                if (m_listAxesPolar != null)
                {
                    foreach (var axis in m_listAxesPolar)
                    {
                        axis.m_dataBounds = dataBoundsOld;

                        // Unless an axis reuses the previous diameter, the room shrinks by the
                        // previous axis's angular label extents, so axes nest inward; the first
                        // axis sees an offset of zero.
                        if (!axis.UsePreviousAxisDiameter)
                        {
                            availableDiameter -= currentAxisDiameterOffset;
                        }

                        diameterPrevious = axis.CalcAxisDiameterControlSpace(availableDiameter);

                        axis.m_diameterControlSpace = diameterPrevious;


                        if (firstAxis)
                        {
                            // The first axis's diameter becomes the view's set diameter, which
                            // later fixes the output radius.
                            this.m_dDiameterSet = axis.m_diameterControlSpace;
                            firstAxis = false;
                        }

                        axis.m_bArbitraryAxisDiameter = true;
                        // Angular label height is taken from a sample string measured in the
                        // axis's angular font, and the resulting label extents become the offset
                        // for the next axis.
                        var extentsAngularUI = this.m_renderHelper.MeasureText(LETTERSFORANGLE, axis.m_fontAngular);
                        axis.SetAngularLabelHeight(extentsAngularUI.Height);
                        currentAxisDiameterOffset = axis.AngularAxisLabelExtents;

                        axis.m_bArbitraryAxisDiameter = true;
                        axis.m_bLayoutDirty = true;

                    }
                }
                // Output radius is half the first axis's diameter, and the squared outer radius
                // comes from the maximum diameter; for 600 px that is 300 squared, 90000.
                this.m_fOutputRadiusPx = (float)(this.m_dDiameterSet / 2.0);
                this.m_dOuterRadSq = System.Math.Pow(m_dDiameterMax / 2.0, 2.0);

                // Handle PolarSector calc
                if (m_listSectors != null)
                    foreach (var sector in m_listSectors)
                        sector.m_bInvalidated = true;
            }

            // Invalidate ViewPolar's own data bounds
            var dataBoundsOld2 = m_pointfDataBoundsForDrawing;
            // Bounds are sampled before the base update so that axes are refreshed only when the
            // base actually changed them.
            base.HandleViewChanged();
            if (dataBoundsOld2 != m_pointfDataBoundsForDrawing && m_listAxesPolar != null)
            {
                foreach (Axes.AxisPolar axis in m_listAxesPolar)
                {
                    axis.m_dataBounds = m_pointfDataBoundsForDrawing;
                }
            }
            // Handle m_PointPolar recalc
            if (m_listPolarLineSeries != null)
            {
                // Line and area series drop their cached polar points so they are recomputed
                // against the new layout.
                foreach (Charting.SeriesPolar.PointLineSeriesPolar series in m_listPolarLineSeries)
                {
                    series.InvalidatePolarPoints();
                }
            }
            if (m_listAreaSeriesPolar != null)
            {
                foreach (Charting.SeriesPolar.AreaSeriesPolar series in m_listAreaSeriesPolar)
                {
                    series.InvalidatePolarPoints();
                }
            }
        }

        /// <summary>
        /// Get corners for Polar axes.
        /// </summary>
        /// <param name="AxisIndex">Index of axis.</param>
        /// <param name="leftTopCorner">Top left corner value.</param>
        /// <param name="rightBottomCorner">Bottom right corner value.</param>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
        {
            // A null list throws a general Exception, and an index past the last axis throws
            // ArgumentException.
            if (m_listAxesPolar == null)
            {
                throw new Exception("Axes not found.");
            }
            else if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("Axis not found in Axes with specified index.");
            }
            Axes.AxisPolar axis = m_listAxesPolar[AxisIndex];
            // The two opposite corners of the chart area, from the pixel origin to its full size,
            // are converted to polar values on the chosen axis.
            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
            rightBottomCorner = axis.CoordToValue(new PointFloat(m_sizeChartAreaPx), false);
        }

        /// <summary>
        /// Get corners for Polar axes.
        /// </summary>
        /// <param name="AxisIndex">Index of axis.</param>
        /// <param name="leftTopCorner">Top left corner value.</param>
        /// <param name="rightTopCorner">Top right corner value.</param>
        /// <param name="rightBottomCorner">Bottom right corner value.</param>
        /// <param name="leftBottomCorner">Bottom left corner value.</param>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner, out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("Axes not found.");
            }
            else if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("Axis not found in Axes with specified index.");
            }
            Axes.AxisPolar axis = m_listAxesPolar[AxisIndex];
            // The chart area size becomes its bottom-right point, and the four corners are
            // converted clockwise starting from the top left.
            PointFloat pl = ConversionRoutines.SizeToPointFloat(m_sizeChartAreaPx);
            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
            rightTopCorner = axis.CoordToValue(new PointFloat(pl.X, 0), false);
            rightBottomCorner = axis.CoordToValue(pl, false);
            leftBottomCorner = axis.CoordToValue(new PointFloat(0, pl.Y), false);
        }

        /// <summary>
        /// Zoom to a data area specified with given polar coordinates (Corner1 and Corner2).
        /// </summary>
        /// <param name="Corner1">Bottom left corner polar coordinate of zoom area.</param>
        /// <param name="Corner2">Top right corner polar coordinate of zoom area.</param>
        /// <param name="AxisIndex">Axis index.</param>
        public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("Axes not found.");
            }
            else if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("Axis not found in Axes with specified index.");
            }
            else
            {
                var axis = m_listAxesPolar[AxisIndex];
                // Both polar corners are mapped to screen coordinates on the chosen axis; the
                // rectangle starts at corner1 with signed width and height, so their sign follows
                // the order of the corners.
                PointFloat corner1 = axis.ValueToCoord(Corner1, false);
                PointFloat corner2 = axis.ValueToCoord(Corner2, false);

                RectangleXYF rect = new RectangleXYF(corner1.X, corner1.Y, corner2.X - corner1.X, corner2.Y - corner1.Y);
                // The rectangle is fitted to the view's aspect ratio before it becomes the new
                // viewport.
                FixAspectRatio(ref rect, true);
                this.SetViewPortRect(rect);
            }
        }

        /// <summary>
        /// Releases resources used internally.
        /// </summary>      
        internal override void ReleaseBitmapResources()
        {
            // Bitmap fills and images are released only where both the owning item and its fill or
            // symbol exist; annotations, event markers, sectors and the titles of area and line
            // series are handled before the base releases its own.
            if (m_listAnnotations != null)
                foreach (Charting.Annotations.AnnotationPolar annotation in m_listAnnotations)
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                        annotation.m_fill.m_bitmapFill.ReleaseBitmap();
            if (m_listEventMarkers != null)
                foreach (Charting.EventMarkers.PolarEventMarker eventMarker in m_listEventMarkers)
                    if (eventMarker.m_symbol != null)
                        eventMarker.m_symbol.ReleaseImage();
            if (m_listSectors != null)
                foreach (Charting.SeriesPolar.Sector sector in m_listSectors)
                    if (sector.m_fill != null && sector.m_fill.m_bitmapFill != null)
                        sector.m_fill.m_bitmapFill.ReleaseBitmap();
            if (m_listAreaSeriesPolar != null)
                foreach (Charting.SeriesPolar.AreaSeriesPolar series in m_listAreaSeriesPolar)
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                        series.m_title.m_fill.m_bitmapFill.ReleaseBitmap();
            if (m_listPolarLineSeries != null)
                foreach (Charting.SeriesPolar.PointLineSeriesPolar series in m_listPolarLineSeries)
                    if (series.m_title != null && series.m_title.m_fill != null && series.m_title.m_fill.m_bitmapFill != null)
                        series.m_title.m_fill.m_bitmapFill.ReleaseBitmap();

            base.ReleaseBitmapResources();
        }

        /// <summary>
        /// Called when the size or the location of the client area is changed  or margins are changed.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }

        /// <summary>
        /// Calculates the layout information for the legend box.
        /// </summary>
        internal LegendBoxData makeInformationForLegendBox(float width, LightningChart.MeasureStringDelegate strSize)
        {
            // Returns null when the parent is not a LightningChart, since the measurements below
            // need the chart's legend size limits.
            var chart = parent as LightningChart;
            if (chart == null)
                return null;
            var lb = m_legendBox as LegendBoxPolar;
            var item = GetRoundItems();
            int wMax = 0;
            bool bPaletteNotNull = false, bIntensityNotNull = false;
            if (item != null)
                foreach (var obj in item)
                {
                    // A palette-coloured line series, meaning a non-default colour style with at
                    // least one palette step, or any intensity grid series switches on the
                    // vertical palette arrangement, and later items do not switch it off.
                    if (obj is Charting.SeriesPolar.PointLineSeriesPolar)
                    {
                        var pointSeries = obj as Charting.SeriesPolar.PointLineSeriesPolar;
                        if (pointSeries.m_palette != null && pointSeries.m_ColorStyle != LineSeriesColorStyle.Default && pointSeries.m_palette.Steps.Count > 0)
                            bPaletteNotNull = true;
                        else
                            bIntensityNotNull = false;
                    }
                    else if (obj is Charting.SeriesPolar.IntensityGridSeriesPolar)
                    {
                        bPaletteNotNull = true;
                    }
                    else
                    {
                        bIntensityNotNull = false;
                    }

                    // wMax tracks the widest shown title and later sets a lower bound of wMax plus
                    // 8 for the row height.
                    if (obj.m_bShowInLegendBox)
                    {
                        int w = LegendBoxTextMeasure.GetTextWidth(lb.ItemFont, strSize, obj.m_title.m_strTitleText);
                        if (wMax < w)
                            wMax = w;
                    }
                }
            var lbData = new LegendBoxData(lb, strSize, width, wMax);
            lbData.m_bArrangePalletedSeriesVertical = bPaletteNotNull;
            lbData.m_bArrangeHeatmapVertical = bIntensityNotNull;

            // A legend scale that exists but is hidden cancels the palette arrangement.
            if (lb.m_scale != null && !lb.m_scale.m_bVisible)
                lbData.m_bArrangePalletedSeriesVertical = false;

            if (lbData.m_bArrangePalletedSeriesVertical)
            {
                int checkboxAreaWidth = 0;
                int checkboxAreaHeight = 0;
                int iconAreaWidth = 0;
                int iconAreaHeight = 0;
                int rowWidth = 0;
                int rowHeight = 0;

                // The scale border counts on both sides, hence the doubling.
                int borderWidth = lb.m_scale.m_iScaleBorderWidth * 2;
                bool anyPaletteNotNull = false;

                foreach (object z in item)
                {
                    ValueRangePalette palette = null;

                    Charting.Titles.BorderedFilledTitle title = null;
                    string units = "";

                    if (z is Charting.SeriesPolar.PointLineSeriesPolar)
                    {
                        var series = z as Charting.SeriesPolar.PointLineSeriesPolar;
                        if (!series.m_bShowInLegendBox)
                            continue;
                        palette = series.m_palette;
                        title = series.m_title;
                        units = series.m_strUnitsText;
                    }
                    else if (z is Charting.SeriesPolar.IntensityGridSeriesPolar)
                    {
                        var igSeries = z as Charting.SeriesPolar.IntensityGridSeriesPolar;
                        if (!igSeries.m_bShowInLegendBox)
                            continue;
                        palette = igSeries.m_palette;
                        title = igSeries.m_title;
                        units = igSeries.m_strUnitsText;
                    }
                    else
                        continue;

                    // Each shown palette item updates the shared size fields in lbData through the
                    // ref arguments, so after the loop they hold the accumulated sizes that
                    // CalculatePaletteArea needs.
                    LegendBoxCalculations.MeasurePaletteItem(lb, lb.m_scale, lbData.m_bArrangeHeatmapVertical, lb.m_layout, 4,
                        lbData.m_itemTextFont, lbData.m_availableWidth, lbData.m_availableHeight, borderWidth,
                        z, palette, title, units, strSize,
                        ref lbData.m_cbiWidth, ref lbData.m_cbiHeight, ref lbData.m_iAxisNameWidth, ref lbData.m_iAxisNameHeight,
                        ref checkboxAreaWidth, ref checkboxAreaHeight, ref iconAreaWidth, ref iconAreaHeight,
                        ref rowWidth, ref rowHeight,
                        ref lbData.m_maxItemWidth, ref lbData.m_iMaxItemHeight, ref lbData.m_iMaxLineCount);

                    anyPaletteNotNull = LegendBoxCalculations.IsPaletteValid(palette);
                }

                LegendBoxCalculations.CalculatePaletteArea(lb, lb.m_scale, lbData.m_cbiWidth, lbData.m_cbiHeight,
                    lbData.m_iAxisNameWidth, lbData.m_iAxisNameHeight,
                    checkboxAreaWidth, checkboxAreaHeight, iconAreaWidth, iconAreaHeight, rowWidth, rowHeight,
                    lbData.m_maxItemWidth, lbData.m_iMaxItemHeight, anyPaletteNotNull, lbData.m_availableWidth, borderWidth, strSize,
                    ref lbData.m_iScaleAreaWidth, ref lbData.m_iScaleAreaHeight, ref lbData.m_iScaleRowHeight);
            }
            else
            {
                // Different sizes of checkboxes cause ugly legend lookout. Check row size from all texts widths.
                foreach (Charting.SeriesPolar.PointLineSeriesPolar series in m_listPolarLineSeries)
                {
                    if (series.m_title != null)
                    {
                        // Titles are split on newlines, and the tallest line plus 5 px sets the
                        // item height, which is then multiplied by the largest line count over all
                        // line series; a two-line title with 14 px lines gives 19 × 2 = 38 px.
                        string sFirstLine = series.m_title.m_strTitleText;

                        if (!string.IsNullOrEmpty(sFirstLine))
                        {
                            string[] words = sFirstLine.Split('\n');
                            if (lbData.m_iMaxLineCount < words.Length)
                                lbData.m_iMaxLineCount = words.Length;

                            for (int i = 0; i < words.Length; i++)
                                lbData.m_iMaxItemHeight = (int)Math.Max(lbData.m_iMaxItemHeight, 5.0f + strSize(words[i], lbData.m_itemTextFont).Height);
                        }
                    }
                }
                lbData.m_iMaxItemHeight *= lbData.m_iMaxLineCount;
            }

            // The row height becomes the largest of wMax plus 8, the padding on both sides plus 5,
            // and the maximum item height.
            lbData.m_iRowHeight = Math.Max(lbData.m_iRowHeight, wMax + 8);
            lbData.m_iRowHeight = Math.Max(lbData.m_iRowHeight, 5 + lbData.m_iPadding * 2);
            lbData.m_iRowHeight = Math.Max(lbData.m_iRowHeight, lbData.m_iMaxItemHeight);
            // Heatmap arrangement is assumed first, then cleared at the first item that is neither
            // a palette-coloured line series nor an intensity grid series.
            lbData.m_bArrangeHeatmapVertical = true;

            if (item != null)
                foreach (var z in item)
                {
                    if (z is Charting.SeriesPolar.PointLineSeriesPolar)
                    {
                        var series = z as Charting.SeriesPolar.PointLineSeriesPolar;
                        if (series.m_palette != null && series.m_ColorStyle != LineSeriesColorStyle.Default && series.m_palette.Steps.Count > 0)
                            continue;
                        lbData.m_bArrangeHeatmapVertical = false;
                        break;
                    }
                    if (!(z is Charting.SeriesPolar.IntensityGridSeriesPolar))
                    {
                        lbData.m_bArrangeHeatmapVertical = false;
                        break;
                    }
                }

            string category = "";

            int iCategoryCount = 0;

            // With categorisation by series type, each kind with at least one shown item adds one
            // category header, and the inner break stops after the first shown item of that kind.
            if (lb.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
            {
                // area
                if (m_listAreaSeriesPolar != null)
                    foreach (var s in m_listAreaSeriesPolar)
                        if (s.m_bShowInLegendBox)
                        {
                            ViewBase.AddLegendCategory(strSize, lb.m_strAreaSeriesCategoryTitle, lbData, ref lbData.m_strCategoryAreaTimePoints, ref iCategoryCount);
                            break;
                        }
                // Line
                if (m_listPolarLineSeries != null)
                    foreach (var s in m_listPolarLineSeries)
                        if (s.m_bShowInLegendBox)
                        {
                            ViewBase.AddLegendCategory(strSize, lb.m_strLineSeriesCategoryTitle, lbData, ref lbData.m_strCategoryTimePoints, ref iCategoryCount);
                            break;
                        }
                // Sector
                if (m_listSectors != null)
                    foreach (var s in m_listSectors)
                        if (s.m_bShowInLegendBox)
                        {
                            ViewBase.AddLegendCategory(strSize, lb.m_strSectorCategoryTitle, lbData, ref lbData.m_strCategoryEarner, ref iCategoryCount);
                            break;
                        }

                // IntGrid
                if (m_listIntensityGridSeries != null)
                    foreach (var s in m_listIntensityGridSeries)
                        if (s.m_bShowInLegendBox)
                        {
                            ViewBase.AddLegendCategory(strSize, lb.m_strIntensityGridCategoryTitle, lbData, ref lbData.m_strCategoryIntensityGrid, ref iCategoryCount);
                            break;
                        }
            }
            else if (lb.m_enumCategorization == PolarLegendBoxCategorization.Axes)
            {
                // With categorisation by axes, every axis adds a category, and the widest axis
                // title is kept in m_iMaxWAxis.
                iCategoryCount += m_listAxesPolar != null ? m_listAxesPolar.Count : 0;
                if (m_listAxesPolar != null)
                    foreach (var axis in m_listAxesPolar)
                    {
                        var extents = strSize(axis.m_title.m_strTitleText, lbData.m_axisTextFont);
                        if (extents.Width > lbData.m_iMaxWAxis)
                            lbData.m_iMaxWAxis = (int)extents.Width;
                    }
            }

            // Horizontal layouts count each legend entry as a column; palette-coloured line series
            // are measured with their palette and other entries as plain text.
            if (lb.m_layout == LegendBoxLayout.Automatic || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (item != null)
                    foreach (var obj in item)
                    {
                        if (obj.TryGetLegendText(out category))
                        {
                            iCategoryCount++;
                            if (obj is Charting.SeriesPolar.PointLineSeriesPolar &&
                                ((Charting.SeriesPolar.PointLineSeriesPolar)obj).m_ColorStyle != LineSeriesColorStyle.Default &&
                                obj.m_palette != null && obj.m_palette.Steps.Count > 0)
                            {
                                var extents = strSize(category, lbData.m_itemTextFont);
                                Charting.SeriesPolar.PointLineSeriesPolar series = obj as Charting.SeriesPolar.PointLineSeriesPolar;
                                LegendBoxCalculations.MeasurePaletteLegendItem(lb, lb.m_scale, lbData.m_bArrangeHeatmapVertical, 4,
                                    strSize, ref lbData.m_maxItemWidth,
                                    series, series.m_palette,
                                    series.m_strLegendBoxValuesFormat,
                                    ref extents);
                            }
                            else
                            {
                                ViewBase.MeasureLegendItem(strSize, lb, lbData, category);
                            }
                        }
                    }
                // Each sector that has a title and is shown in the legend adds one more column.
                foreach (var earner in m_listSectors)
                    if (earner.m_title != null && earner.m_bShowInLegendBox)
                    {
                        iCategoryCount++;
                        ViewBase.MeasureLegendItem(strSize, lb, lbData, earner.m_title.m_strTitleText);
                    }

                // Check maxima
                lbData.m_iColumnItemWidth = Math.Max(lbData.m_iColumnItemWidth, lbData.m_iMaxWAxis);
                lbData.m_iColumnItemWidth = Math.Max(lbData.m_iColumnItemWidth, (int)lbData.m_maxItemWidth);

                lbData.m_iColumnCount = iCategoryCount;
                lbData.m_iRowCount = 1;

                // When the single row is wider than the chart's maximum legend width, rows are
                // added until columns times rows covers every category; with item width 100, 7
                // categories and a 300 px limit this gives 3 rows and 2 columns, then 4 rows since
                // 2 × 3 is only 6.
                if (lbData.m_iColumnItemWidth * iCategoryCount > chart.MaxLegendBoxWidth && lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    lbData.m_iRowCount = (int)(Math.Ceiling((float)lbData.m_iColumnItemWidth * (float)iCategoryCount / chart.MaxLegendBoxWidth));
                    if (lbData.m_iRowCount > iCategoryCount)
                        lbData.m_iRowCount = iCategoryCount;
                    lbData.m_iColumnCount = (int)(Math.Floor((float)iCategoryCount / (float)lbData.m_iRowCount));
                    while (lbData.m_iColumnCount > 0)
                    {
                        if (lbData.m_iColumnCount * lbData.m_iRowCount >= iCategoryCount)
                            break;
                        else
                            lbData.m_iRowCount++;
                    }
                }
            }
            else
            {
                // Vertical layouts add one row height per entry and keep the widest entry.
                int iSum = 0;
                if (item != null)
                    foreach (var obj in item)
                    {
                        if (obj.TryGetLegendText(out category))
                        {
                            var extents = strSize(category, lbData.m_itemTextFont);
                            iSum += lbData.m_iRowHeight;

                            bool includeLegendMark = false;
                            if (obj is Charting.SeriesPolar.PointLineSeriesPolar)
                            {
                                Charting.SeriesPolar.PointLineSeriesPolar series = obj as Charting.SeriesPolar.PointLineSeriesPolar;
                                if (series.m_ColorStyle != LineSeriesColorStyle.Default && series.m_palette != null && series.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxCalculations.MeasurePaletteLegendItem(lb, lb.m_scale, lbData.m_bArrangeHeatmapVertical,
                                        4, strSize, ref lbData.m_maxItemWidth, series, series.m_palette, series.m_strLegendBoxValuesFormat, ref extents);
                                    includeLegendMark = true;
                                }
                            }
                            else if (obj is Charting.SeriesPolar.IntensityGridSeriesPolar)
                            {
                                Charting.SeriesPolar.IntensityGridSeriesPolar series = obj as Charting.SeriesPolar.IntensityGridSeriesPolar;
                                if (series.m_palette != null && series.m_palette.Steps.Count > 0)
                                {
                                    LegendBoxCalculations.MeasurePaletteLegendItem(lb, lb.m_scale, lbData.m_bArrangeHeatmapVertical,
                                        4, strSize, ref lbData.m_maxItemWidth, series, series.m_palette, series.m_strLegendBoxValuesFormat, ref extents);
                                    includeLegendMark = true;
                                }
                            }

                            if (!includeLegendMark)
                            {
                                // A plain entry is 4 px plus text width plus 4, plus checkbox and
                                // icon widths with 4 px each when shown; text 60, checkbox 12 and
                                // icon 16 give 4 + 64 + 16 + 20 = 104 px.
                                int iSeriesItemWidth = 4;
                                iSeriesItemWidth += (int)extents.Width + 4;     // Title
                                if (lb.m_bShowCheckboxes)
                                    iSeriesItemWidth += lb.m_iCheckboxWidth + 4;	// CheckBox
                                if (lb.m_bShowIcons)
                                    iSeriesItemWidth += lb.m_iIconWidth + 4; // Icon
                                if (lbData.m_maxItemWidth < iSeriesItemWidth)
                                    lbData.m_maxItemWidth = iSeriesItemWidth;
                            }
                        }
                    }

                if (m_listSectors != null)
                    foreach (var s in m_listSectors)
                        if (s.m_title != null && s.m_bShowInLegendBox)
                        {
                            iSum += lbData.m_iRowHeight;
                            string sectorTitle = s.m_title.m_strTitleText;
                            var extents = strSize(sectorTitle, lbData.m_itemTextFont);
                            // Sector entries use the same sum but without the 4 px gap after the
                            // text.
                            int iSectorItemWidth = 4;
                            iSectorItemWidth += (int)(extents.Width);
                            if (lb.m_bShowCheckboxes)
                                iSectorItemWidth += lb.m_iCheckboxWidth + 4;
                            if (lb.m_bShowIcons)
                                iSectorItemWidth += lb.m_iIconWidth + 4;
                            if (lbData.m_maxItemWidth < iSectorItemWidth)
                                lbData.m_maxItemWidth = iSectorItemWidth;
                        }

                // iMany reserves one header row per non-empty series or sector list, whether or
                // not its items are shown, or one row per axis.
                int iMany = 0;

                if (lb.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    if (m_listPolarLineSeries != null && m_listPolarLineSeries.Count > 0)
                        iMany += lbData.m_iRowHeight;
                    if (m_listAreaSeriesPolar != null && m_listAreaSeriesPolar.Count > 0)
                        iMany += lbData.m_iRowHeight;
                    if (m_listSectors != null && m_listSectors.Count > 0)
                        iMany += lbData.m_iRowHeight;
                    if (m_listIntensityGridSeries != null && m_listIntensityGridSeries.Count > 0)
                        iMany += lbData.m_iRowHeight;
                }
                else if (lb.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    iMany += m_listAxesPolar != null ? m_listAxesPolar.Count * lbData.m_iRowHeight : 0;
                }

                int iMax = iSum + iMany;

                lbData.m_iColumnItemWidth = Math.Max(lbData.m_iColumnItemWidth, (int)lbData.m_maxItemWidth);
                lbData.m_iColumnItemWidth = Math.Max(lbData.m_iColumnItemWidth, lbData.m_iMaxWAxis + lb.m_iCheckboxWidth);

                // Calculate the row count
                lbData.m_iRowCount = (int)((float)iMax / (float)lbData.m_iRowHeight);

                // If the total height exceeds the chart's limit with VerticalColumnSpan, columns
                // are added until they hold every row; row height 20, total 200 and limit 90 give
                // 3 columns of 3 rows, then 4 columns since 9 rows are fewer than 10.
                if (iMax > chart.MaxLegendBoxHeight && lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Calculate also the column count
                    lbData.m_iColumnCount = (int)Math.Ceiling((float)iMax / (float)chart.MaxLegendBoxHeight);

                    // Calculate the row count again with the column count fixed
                    lbData.m_iRowCount = (int)((float)iMax / (float)lbData.m_iColumnCount / lbData.m_iRowHeight);

                    while (lbData.m_iRowCount > 0)
                        if (lbData.m_iColumnCount * lbData.m_iRowCount >= iMax / lbData.m_iRowHeight)
                            break;
                        else
                            lbData.m_iColumnCount++;
                }
            }

            // Calculate size of the LegendBox     
            LegendBoxCalculations.CalculateLegendBoxSize(chart, lb, lbData.m_iColumnCount, lbData.m_iColumnItemWidth,
                lbData.m_iRowCount, lbData.m_iRowHeight,
                out lbData.m_lbRectangle, out lbData.m_iColumnWidth, out lbData.m_iColumnHeight,
                out lbData.m_iMarkWidth, lbData.m_iPadding);
            return lbData;
        }

        #region default values

        /// <summary>
        /// A method to create list of axis with appropriate internal parameters that are needed by default
        /// </summary>
        /// <returns></returns>
        public static List<ElvaRo.WPF.Charting.Axes.AxisPolar> CreateDefaultPolarAxes()
        {
            // The single axis is built with the parameterless constructor, so it has no owning
            // view yet.
            return new List<ElvaRo.WPF.Charting.Axes.AxisPolar>
            {
                new ElvaRo.WPF.Charting.Axes.AxisPolar(),
            };
        }
        #endregion

        void DisposeDataCursorResources(bool disposing)
        {
            // Does nothing without a cursor; otherwise the cursor releases its resources with the
            // given disposing flag.
            if (m_dataCursor != null)
            {
                m_dataCursor.ReleaseResources(disposing);
            }
        }

    }

}

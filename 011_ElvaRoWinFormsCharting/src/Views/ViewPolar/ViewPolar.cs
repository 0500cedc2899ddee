/*
 * Implements a polar chart view that keeps an ordered list of polar axes and a data cursor, and
 * works with the line, area, sector, annotation and event-marker lists it inherits. Axes added to
 * or removed from the list are detected by comparing its length against a cached count. When that
 * happens, start angles are spread around the circle again, cached draw data is dropped and the
 * view geometry is recomputed. Mouse button and move events are offered to axes and series from
 * the last index to the first, and the mouse wheel can rotate, pan or zoom axes. Legend box
 * metrics for palettes, titles, categories, columns and rows are also computed here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Legend;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Sampling;
using System.Linq;
using ElvaRo.WinForms.Charting.Titles;

namespace ElvaRo.WinForms.Charting.Views.ViewPolar
{
    /// <summary>
    /// Provides a view for displaying two-dimensional data on a plane of polar coordinates.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class ViewPolar : ViewPolarBase
    {
		/// <summary>
		/// Number of axes the view last adjusted itself for. It is not serialized, so
		/// OnDeserialized rebuilds it from the restored list. Comparing it with
		/// m_listAxesPolar.Count is how HandleChildChanged and FreeResourcesCheck notice axes added
		/// to or removed from the list directly.
		/// </summary>
		[NonSerialized]
		protected int m_iAxisCount;

        /// <summary>
        /// Cursor owned by this view: Dispose disposes the final instance, and SetDataCursor
        /// disposes one that is replaced.
        /// </summary>
        internal DataCursorPolar m_dataCursor = null;

        /// <summary>
        /// When true, SetAxisAngularExtents spaces the axes' start angles evenly over a full turn;
        /// when false every axis starts at angle 0.
        /// </summary>
        internal bool m_bAxisAutoPlacement = true;

        /// <summary>
        /// Ordered axis list. Index 0 feeds CalcRadius and the master diameter in
        /// HandleViewChanged, and each later axis is sized inside the one before it unless it
        /// reuses the previous diameter.
        /// </summary>
        internal List<AxisPolar> m_listAxesPolar = new List<AxisPolar>();

        /// <summary>
        /// Constructor. Do not use this constructor.
        /// </summary>
        public ViewPolar()
            : base()
        {

        }

        /// <summary>
        /// Constructor. Use only this constructor.
        /// </summary>
        /// <param name="owner">Owner</param>
        public ViewPolar(LanneRen owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Constructs the view
        /// </summary>
        protected override void Construct()
        {
            // Axes are created first and the cursor second, so both already exist by the time
            // base.Construct runs.
            ConstructStuff();

            ConstructData();

            base.Construct();
        }


        /// <summary>
        /// Always stores a new cursor bound to this view in the field.
        /// </summary>
        internal override void ConstructData()
        {
            m_dataCursor = new DataCursorPolar(this);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Child objects are disposed only on the managed path; on the finalizer path the
            // references are just dropped below.
            if (disposing)
            {
                if (this.m_listAxesPolar != null)
                {
                    ExtensionsClass.DisposeAllAndClear(m_listAxesPolar);
                }
                if (this.m_dataCursor != null)
                {
                    this.m_dataCursor.Dispose();
                }
            }

            // References are dropped on both paths.
            this.m_listAxesPolar = null;
            this.m_dataCursor = null;

            FreeDataCursorResources(disposing);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Combines the base result with each axis's own change check. If the list length no longer
        /// matches m_iAxisCount, it also runs the add/remove handling; any true result makes the
        /// whole call return true.
        /// </summary>
        internal override bool HandleChildChanged(IChartNodeInt sender)
        {
            bool bChanged = base.HandleChildChanged(sender);

            if (this.m_listAxesPolar != null)
            {
                foreach (AxisPolar axis in m_listAxesPolar)
                {
                    // Using |= keeps the loop going, so every axis gets its change handled and not
                    // only those up to the first that reports one.
                    bChanged |= axis.HandleChildChanged(this);
                }
            }

            // Example: with m_iAxisCount at 2, adding a third axis to Axes directly gives 3 != 2,
            // so the view spreads the angles again and rebuilds its layout.
            if ((this.m_listAxesPolar != null) && (this.m_listAxesPolar.Count != m_iAxisCount))
            {
                bChanged |= HandleAxisAddRemoveChange();
            }

            return bChanged;
        }

        /// <summary>
        /// m_iAxisCount is not serialized, so it would read zero after deserialization. It is
        /// rebuilt here from the restored list, and the start angles are recomputed from it.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_iAxisCount = this.m_listAxesPolar.Count;
            SetAxisAngularExtents();
        }

        /// <summary>
        /// Assigns each axis its starting angle in radians. extent is negative and startExtent
        /// subtracts it, so the angles grow by 2π divided by the axis count. Example with four axes
        /// and auto placement: 0, π/2, π, 3π/2. Without auto placement extent stays 0 and every
        /// axis starts at 0. With an empty list the loop assigns nothing.
        /// </summary>
        private void SetAxisAngularExtents()
        {
            double startExtent = 0;
            double extent = 0;

            if (this.m_bAxisAutoPlacement)
            {
                extent = -2 * Math.PI / this.m_listAxesPolar.Count;
            }

            foreach (AxisPolar axis in this.m_listAxesPolar)
            {
                axis.AngularExtentStart = startExtent;
                startExtent -= extent;
            }
        }

        /// <summary>
        /// Forwards to the base notification unchanged.
        /// </summary>
        internal override void HandleChildChanged(object sender, object aggrCaller, uint mask, string context)
        {
            base.HandleChildChanged(sender, aggrCaller, mask, context);
        }

        /// <summary>
        /// Gives base code access to the polar cursor through the general DataCursor type.
        /// </summary>
        internal override DataCursor.DataCursor GetDataCursor()
        {
            return this.m_dataCursor;
        }


        /// <summary>
        /// Ensures there is at least one axis: a null or empty list is replaced by a new list
        /// holding one axis bound to this view. It then syncs m_iAxisCount so this state is not
        /// later treated as an add or remove, and sets the start angles.
        /// </summary>
        private void ConstructStuff()
        {
            if (this.m_listAxesPolar == null || m_listAxesPolar.Count == 0)
            {
                // An empty existing list is replaced rather than reused, so outside references to
                // it no longer follow the view's axes.
                this.m_listAxesPolar = new List<AxisPolar>();
                var axisPolar = new AxisPolar(this);
                this.m_listAxesPolar.Add(axisPolar);
            }
            this.m_iAxisCount = this.m_listAxesPolar.Count;
            SetAxisAngularExtents();
        }

        /// <summary>
        /// Forwards to the base unchanged.
        /// </summary>
        public override void FreeMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeMarkersDrawData(creatingDeviceOrDisposing);
        }

        /// <summary>
        /// Returns true when the axis count changed or the base reports freed resources. A redraw
        /// is requested whenever a renderer exists, even if nothing changed.
        /// </summary>
        internal override bool FreeResourcesCheck()
        {
            bool bChanged = false;

		    if ( this.m_listAxesPolar != null && m_iAxisCount != this.m_listAxesPolar.Count) 
		    {
			    bChanged = true;
			    // Its return value is not needed, because bChanged is already true once the counts
			    // differ.
			    HandleAxisAddRemoveChange();
		    }

		    if ( base.FreeResourcesCheck() ) 
		    {
			    bChanged = true;
		    }

		    if (m_renderer != null) 
		    {
			    m_renderer.SetNeedsRedraw();
		    }

		    return bChanged;
        }


        /// <summary>
        /// The order matters. The redraw flag and freed draw data come first. m_iAxisCount is
        /// compared before it is overwritten, so the result reports a real change. Then the angles
        /// are spread again and the geometry is recomputed for the new axis set.
        /// </summary>
        private bool HandleAxisAddRemoveChange()
        {
		    if (m_renderer != null) 
		    {
			    m_renderer.SetNeedsRedraw();
		    }

		    // Drops cached axis and sector geometry that was built for the old axis set.
		    SetViewUnloaded();

            // The legend size depends on the axes (for example, one category row per axis), so a
            // visible legend is measured again.
            if (this.m_legendBox != null && this.m_legendBox.m_bVisible)
            {
                LegendBoxSizingNeeded();
            }

            // The comparison comes before the overwrite; callers OR this into their change flag.
            bool bRes = (this.m_iAxisCount != this.m_listAxesPolar.Count);
		    this.m_iAxisCount = this.m_listAxesPolar.Count;

            SetAxisAngularExtents();

            // Recomputes the diameters of every axis now that the list has a new length.
            HandleViewChanged();

            return bRes;
        }



        /// <summary>
        /// Frees the draw data of all axes and sectors so they are rebuilt on the next render;
        /// series and annotations are not touched here.
        /// </summary>
        internal override void SetViewUnloaded()
        {
            if (this.m_listAxesPolar != null)
            {
                foreach (AxisPolar axis in m_listAxesPolar)
                {
                    axis.FreeDrawData();
                }
            }

            if (this.m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors)
                {
                    sector.FreeDrawData();
                }
            }
        }


        /// <summary>
        /// Used after a single axis rotates. It frees cached drawing only for annotations, series
        /// and sectors whose m_axisY is that axis, leaving objects on other axes intact, and then
        /// frees the data cursor at the view's current resource level.
        /// </summary>
        private void FreeDrawDataForParent(AxisPolar axis)
        {
		    if (m_listAnnotations != null) {
			    foreach (AnnotationPolar annP in m_listAnnotations) 
			    {
				    if ( annP.m_axisY == axis ) 
				    {
					    annP.FreeDrawData(FreeResourceLevel.DrawData);
				    }
			    }
		    }

		    // Series are freed with false, the same flag used elsewhere for ordinary draw-data
		    // release.
		    var listSeries = GetSeriesList();
		    if (listSeries != null) 
		    {
			    foreach(SeriesBasePolar series in listSeries) 
			    {
				    if ( series.m_axisY == axis ) 
				    {
					    series.FreeDrawData(false);
				    }
			    }
		    }

            if (this.m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors)
                {
                    if (sector.m_axisY == axis)
                    {
                        sector.FreeDrawData();
                    }
                }
            }

            if (this.m_dataCursor != null)
            {
                this.m_dataCursor.FreeDrawData(FreeResourceLevel);
            }

            // Full cursor resource release happens only when the view's level is Full; otherwise
            // the lighter release runs.
            FreeDataCursorResources(FreeResourceLevel == FreeResourceLevel.Full);
        }



        /// <summary>
        /// Hit-tests axes or series for a button press, asking the base first. Lists are walked
        /// from the last index to the first, and the first handler that accepts ends the search, so
        /// a later item wins over an earlier one under the same point.
        /// </summary>
        protected override bool DeviceButtonDownCheck(ObjectType type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, bool front = true)
        {
            if (base.DeviceButtonDownCheck(type, eventArguments, bIsOutsideGraphArea, front))
            {
                return true;
            }

            switch (type)
            {
				case ObjectType.Axis:
					for ( int i = this.m_listAxesPolar.Count-1; 0 <= i; i-- ) 
					{
						AxisPolar axis = this.m_listAxesPolar[i];
						// Hidden axes, and axes showing neither the diameter line nor the angular
						// circle, have nothing to press and are skipped.
						if (axis.m_bVisible)
						{
							if (axis.m_bDiamAxisLineVisible || axis.m_bAngularAxisCircleVisible)
							{
								bool handled = HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, axis);
								if ( handled ) 
								{
									return true;
								}
							}
						}
					}
                break;
            case ObjectType.Series:
                // Line series are checked before area series, so a line series wins where both are
                // hit.
                for (int i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                {
                    PointLineSeriesPolar series = this.m_listPolarLineSeries[i];

                    bool handled = HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series);
                    if (handled == true)
                    {
                        return true;
                    }
                }

                for (int i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                {
                    AreaSeriesPolar series = this.m_listAreaSeriesPolar[i];

                    bool handled = HandleDeviceButtonDownAction(eventArguments, bIsOutsideGraphArea, series);
                    if (handled == true)
                    {
                        return true;
                    }
                }
                break;
            }
            return false;
        }



        /// <summary>
        /// Unlike the press check, every axis or series is offered the release. State passes from
        /// one to the next through the bMousedObjectFirst and bExit flags, which are passed by
        /// reference.
        /// </summary>
        protected override void DeviceButtonUpCheck(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, ref bool bMousedObjectFirst, ref bool bExit, bool Front = true)
        {
            base.DeviceButtonUpCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, Front);

            switch (Type)
            {
            case ObjectType.Axis:
                if (0 < m_listAxesPolar.Count)
                {
                    for (int i = m_listAxesPolar.Count - 1; 0 <= i; i--)
                    {
                        // The axis hit-test uses the view's current top-left, which is refreshed
                        // before each call.
                        m_listAxesPolar[i].ViewTopLeft = m_pointfTopLeftView;
                        UserInteractiveObject uio = m_listAxesPolar[i];

                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, uio);
                    }
                }
                break;
            case ObjectType.Series:
                if (0 < m_listPolarLineSeries.Count)
                {
                    for (int i = m_listPolarLineSeries.Count - 1; 0 <= i; i--)
                    {
                        UserInteractiveObject series = this.m_listPolarLineSeries[i];
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
                    }
                }

                if (0 < m_listAreaSeriesPolar.Count)
                {
                    for (int i = m_listAreaSeriesPolar.Count - 1; 0 <= i; i--)
                    {
                        UserInteractiveObject series = m_listAreaSeriesPolar[i];
                        HandleDeviceButtonUpAction(eventArguments, eventType, bIsOutsideGraphArea, ref bMousedObjectFirst, ref bExit, series);
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Each candidate updates its own highlight state through CheckDeviceEvent. The first one
        /// whose state shows a highlight (and, for axes, a mouse-over part) becomes the handled
        /// object, and the check stops.
        /// </summary>
        protected override bool DeviceButtonClickCheck(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, bool bIsOutsideGraphArea, bool Front = true)
        {
            if (base.DeviceButtonClickCheck(Type, eventArguments, eventType, bIsOutsideGraphArea, Front))
            {
                return true;
            }

            switch (Type)
            {
                case ObjectType.Axis:
                    int count = m_listAxesPolar.Count;
                    if (0 < count)
                    {
                        for (int i = count - 1; 0 <= i; i--)
                        {
                            AxisPolar axis = m_listAxesPolar[i];
                            axis.ViewTopLeft = m_pointfTopLeftView;
                            axis.CheckDeviceEvent(eventArguments, eventType, SelectionParts.Cap, false, bIsOutsideGraphArea, false);
                            // An axis needs both conditions: highlighting enabled and the pointer
                            // over some part of it.
                            if (HiglightMode.None != axis.m_HiglightMode && AxisRoundBase.MouseOverState.None != axis.m_mouseOverState)
                            {
                                m_userInteraction.HandledObject = axis;
                                return true;
                            }
                        }
                    }
                    break;
                case ObjectType.Series:
                    int lineCount = m_listPolarLineSeries.Count;
                    if (0 < lineCount)
                    {
                        for (int i = lineCount - 1; 0 <= i; i--)
                        {
                            PointLineSeriesPolar series = m_listPolarLineSeries[i];
                            series.CheckDeviceEvent(eventArguments, eventType, SelectionParts.Cap, false, bIsOutsideGraphArea, false);
                            if (HiglightMode.None != series.m_HiglightMode)
                            {
                                m_userInteraction.HandledObject = series;
                                return true;
                            }
                        }
                    }

                    int areaCount = m_listAreaSeriesPolar.Count;
                    if (0 < areaCount)
                    {
                        for (int i = areaCount - 1; 0 <= i; i--)
                        {
                            AreaSeriesPolar series = this.m_listAreaSeriesPolar[i];
                            series.CheckDeviceEvent(eventArguments, eventType, SelectionParts.Cap, false, bIsOutsideGraphArea, false);

                            if (HiglightMode.None != series.m_HiglightMode)
                            {
                                m_userInteraction.HandledObject = series;
                                return true;
                            }
                        }
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Clears every axis's mouse-over state, so a state left from earlier cannot satisfy the
        /// axis test in DeviceButtonClickCheck unless CheckDeviceEvent sets it again.
        /// </summary>
        protected override void UserDeviceCheckStarting()
        {
            foreach (AxisPolar axis in m_listAxesPolar)
            {
                axis.m_mouseOverState = AxisRoundBase.MouseOverState.None;
            }
        }



        /// <summary>
        /// Move handling mirrors the press check but skips mibHandled, the object already handling
        /// the gesture, so that object is not processed twice.
        /// </summary>
        protected override bool HandleDeviceMoved(ObjectType Type, UserInteractiveDeviceEventArgs eventArguments, bool bIsOutsideGraphArea, UserInteractiveObject mibHandled, bool Front = true)
        {
            if (base.HandleDeviceMoved(Type, eventArguments, bIsOutsideGraphArea, mibHandled, Front))
            {
                return true;
            }

            switch (Type)
            {
                case ObjectType.Axis:
                    for (int i = this.m_listAxesPolar.Count - 1; 0 <= i; i--)
                    {
                        AxisPolarBase axis = this.m_listAxesPolar[i];
                        axis.ViewTopLeft = m_pointfTopLeftView;
                        if (axis != mibHandled && (HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, axis)))
                        {
                            return true;
                        }
                    }
                    break;

                case ObjectType.Series:
					for ( int i = this.m_listPolarLineSeries.Count-1; 0 <= i; i-- ) 
					{
						SeriesBasePolar seriesP = this.m_listPolarLineSeries[i];
						if (seriesP != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, seriesP) == true) 
						{
							return true;
						}
					}
					for ( int i = this.m_listAreaSeriesPolar.Count-1; 0 <= i; i-- ) 
					{
						SeriesBasePolar seriesP = this.m_listAreaSeriesPolar[i];
						if (seriesP != mibHandled && HandleDeviceMoveAction(eventArguments, bIsOutsideGraphArea, seriesP) == true) 
						{
							return true;
						}
					}
                    break;
			}
			return false;
		}

        /// <summary>
        /// Handles wheel input on the axes. A wheel over an axis's mean circle ring rotates that
        /// axis, or all axes under RotateAll. Otherwise a wheel over an amplitude axis pans or
        /// zooms it, or all axes under PanAll or ZoomAll. Any hit frees draw data and returns true.
        /// With no hit, or a missing owner, the base handles or rejects the event.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LanneRen chart)
        {
            if (this.m_owner == null)
            {
                return false;
            }

            // The whole axis block, including rotation, is skipped when the wheel action is None.
            if (AxisWheelAction.None != this.m_zoomPanOptions.m_axisMouseWheelAction)
            {
                bool bVA = false;
                bool bVC = false;
                // bPan means rotating one axis at a time. Under RotateAll it stays false, and the
                // rotation is applied to all axes after the loop.
                bool bPan = (this.m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.Rotate);
                bool bPanWA = (this.m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Pan);
                bool bZoomWA = (this.m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.Zoom);
                Double2 mouse = new Double2(eventArguments.Position.X, eventArguments.Position.Y);
				// The hit tests below use device pixels, so the mouse position in UI units is
				// scaled first.
				PointInt deviceCoords = DpiHelper.UIUnitsToPixels(mouse, DisplayScaling.PreBlitPixelSize);

                Int32 xd = deviceCoords.X;
                Int32 yd = deviceCoords.Y;
                // A positive delta counts as an upward turn.
                bool bDirUp = (0.0 < eventArguments.Delta);
                foreach (AxisPolar axis in this.m_listAxesPolar)
                {
                    // Once any axis ring is hit, bVC stays true for the rest of the loop. Later
                    // axes whose ring is also hit still rotate, but amplitude-axis hits are no
                    // longer considered.
                    if ((this.m_zoomPanOptions.m_axisRotateAction != PolarAxisRotateAction.None) &&
                        axis.MouseIsInMeanCircleRing((Int32)xd, (Int32)yd))
                    {
                        if (bPan)
                        {
                            // The ^ operator binds tighter than ?:, so the step is +1 degree when
                            // exactly one of wheel-up and reversed holds, and -1 otherwise.
                            // Example: wheel up on a reversed axis gives -1.
                            axis.m_dAngleOriginUI += bDirUp ^ axis.m_bReversed ? +1 : -1;
                            // The degree value is the source. The radian angle, the coordinate
                            // transform and the tick flag follow from it, and only objects on this
                            // axis lose their draw data.
                            axis.AngleOrigin_rad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                            axis.SetGraphCoordinateTransform();
                            axis.m_bHandleAngularTicks = true;
                            FreeDrawDataForParent(axis);
                        }
                        bVC = true;
                    }

                    // Under PanAll or ZoomAll neither bPanWA nor bZoomWA is true, so only bVA is
                    // set here and the bulk action runs after the loop.
                    if ((bVC == false) && (AxisWheelAction.None != m_zoomPanOptions.m_axisMouseWheelAction) &&
                        (axis.MouseIsOnAmplitudeAxis((Int32)xd, (Int32)yd)))
                    {
                        if (bPanWA)
                        {
                            WheelPanOnAxis(bDirUp, axis);
                        }
                        else if (bZoomWA)
                        {
                            WheelZoomOnAxis(bDirUp, axis, xd, yd);
                        }
                        bVA = true;
                    }
                }

                // RotateAll applies one step to every axis, not only those under the pointer, and
                // all draw data is then freed.
                if ((bVC == true) && (this.m_zoomPanOptions.m_axisRotateAction == PolarAxisRotateAction.RotateAll))
                {
                    foreach (AxisPolar axis in this.m_listAxesPolar)
                    {
                        axis.m_dAngleOriginUI += bDirUp ^ axis.m_bReversed ? +1 : -1;
                        axis.AngleOrigin_rad = MathRoutines.DegreesAsRadians(axis.m_dAngleOriginUI);
                        axis.SetGraphCoordinateTransform();
                        axis.m_bHandleAngularTicks = true;
                    }
                    SetViewUnloaded();
                    // Event markers depend on axis geometry, so their draw data is freed as well.
                    FreeEventMarkersDrawData(false);
                    return true;
                }
                else if ((bVC == false) && (bVA == true) && (this.m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.PanAll))
                {
                    foreach (AxisPolar axis in this.m_listAxesPolar)
                    {
                        WheelPanOnAxis(bDirUp, axis);
                    }
                    SetViewUnloaded();
                    FreeEventMarkersDrawData(false);
                    return true;
				}
				else if ((bVC == false) && bVA == true && m_zoomPanOptions.m_axisMouseWheelAction == AxisWheelAction.ZoomAll) 
                {
                    foreach (AxisPolar axis in this.m_listAxesPolar)
                    {
                        WheelZoomOnAxis(bDirUp, axis, xd, yd);
                    }
                    SetViewUnloaded();
                    FreeEventMarkersDrawData(false);
                    return true;
                }
                else if ((bVA == true) || (bVC == true))
                {
                    // A single-axis rotate, pan or zoom already changed the axes inside the loop;
                    // only the cached drawing still needs freeing.
                    SetViewUnloaded();
                    FreeEventMarkersDrawData();
                    return true;
                }
            }

            return base.WheelScrolled(eventArguments, chart);
        }



        /// <summary>
        /// Frees the base markers first, then each polar event marker at the same level.
        /// </summary>
        internal override void FreeEventMarkersDrawData(bool creatingDeviceOrDisposing = false)
        {
            base.FreeEventMarkersDrawData(creatingDeviceOrDisposing);

            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker element in m_listEventMarkers)
                {
                    element.FreeDrawData(creatingDeviceOrDisposing);
                }
            }
        }

        /// <summary>
        /// The radius is taken from the first axis; with no axes it is 0.
        /// </summary>
        protected override double CalcRadius(double zoomFactor)
        {
            if (m_listAxesPolar.Count <= 0)
            {
                return 0.0;
            }

            else
                return base.CalcRadius(zoomFactor, m_listAxesPolar[0]);
        }

        /// <summary>
        /// Recomputes per-axis diameters and view-level sizes, then lets the base update the
        /// layout, and finally notifies every line and area series. Axes are nested: each axis that
        /// does not reuse the previous diameter is reduced by the width of the axis before it.
        /// </summary>
        protected override void HandleViewChanged()
        {
            if (this.m_listAxesPolar != null)
            {
                PointFloat viewScreenPos = this.m_pointfTopLeftView;

                // dDiameter is used up by the axis loop, while originalAxisDiameter keeps the
                // unreduced value for the outer radius.
                double dDiameter = this.m_fDiameterNaturalPx * this.m_dZoomScale;
                double originalAxisDiameter = this.m_fDiameterNaturalPx * this.m_dZoomScale;
                this.m_fDiameterOriginalAxisPx = originalAxisDiameter;

                // Without m_renderer and its m_rd nothing can be measured, so the method returns
                // before the base and series updates run.
                if (this.m_renderer == null || m_renderer.m_rd == null)
                {
                    return;
                }

                double dMajorDiameterPx = 0.0;
                bool bFirst = true;
                double axisHalfH = 0;
                if (this.m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in this.m_listAxesPolar)
                    {
                        axis.ViewTopLeft = viewScreenPos;
                        if (!axis.UsePreviousAxisDiameter)
                        {
                            // The reduction adds up. Example: 400 px at zoom 1 with a first axis
                            // 30 wide: axis 0 uses 400 and axis 1 uses 370. If axis 1 is 20 wide,
                            // axis 2 uses 350. The first axis subtracts 0.
                            dDiameter -= axisHalfH;
                        }

                        dMajorDiameterPx = axis.CalcAxisRadius(dDiameter);

                        axis.m_AxisDiameterMajorPx = dMajorDiameterPx;
                        if (bFirst)
                        {
                            // The first axis's major diameter becomes the master value used below
                            // for the raster radius.
                            this.m_fDiameterMasterAxisPX = axis.m_AxisDiameterMajorPx;
                            bFirst = false;
                        }
                        axis.m_bCalculateGraph = true;
                        // The height of a fixed sample string, measured in the axis label font,
                        // sets the axis title thickness.
                        RectangleRD tr = this.m_renderer.Measure2D.Invoke("\uadec", axis.m_fontLabels);
                        axis.SetAxisTitleThickness(tr.Height);

                        // This axis's width is the amount the next axis shrinks by.
                        axisHalfH = axis.m_iAxisWidth;
                        axis.m_bCalculateGraph = true;
                        axis.m_bCalculateScreenMinMax = true;
                    }
                }

                // Half the master diameter; this radius is the value m_fDiameterRasterAxisScreenPx
                // receives.
                float axisRadius = (float)(m_fDiameterMasterAxisPX / 2.0);

                this.m_fDiameterRasterAxisScreenPx = axisRadius;
                // Squared outer radius from the unreduced diameter. Example: 400 px gives 200² =
                // 40000, which allows distance comparisons without a square root.
                this.m_dOuterRadSq = Math.Pow((this.m_fDiameterOriginalAxisPx / 2), 2);

                if (m_listSectors != null)
                {
                    foreach (Sector sector in m_listSectors)
                    {
                        // Sectors need a full recalculation because the axis radii may have
                        // changed.
                        sector.FullCalcNeeded = true;
                    }
                }
            }

            // Keeps the top-left from before the base call. If the base moves the view, the axes
            // are given the new position.
            PointFloat viewScreenVal = this.m_pointfTopLeftView;

            base.HandleViewChanged();

            if (viewScreenVal != this.m_pointfTopLeftView)
            {
                if (this.m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in this.m_listAxesPolar)
                    {
                        axis.ViewTopLeft = this.m_pointfTopLeftView;
                    }
                }
            }

            // Series are notified last, so they see the final axis and view geometry.
            if (this.m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar series in this.m_listPolarLineSeries)
                {
                    series.ViewChanged();
                }
            }
            if (this.m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar series in this.m_listAreaSeriesPolar)
                {
                    series.ViewChanged();
                }
            }
        }

        /// <summary>
        /// GetViewCornerValues
        /// </summary>
        /// <param name="AxisIndex"></param>
        /// <param name="leftTopCorner"></param>
        /// <param name="rightBottomCorner"></param>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightBottomCorner)
        {
            // Only the upper bound of AxisIndex is checked; a negative index reaches the List
            // indexer, which throws ArgumentOutOfRangeException.
            if (m_listAxesPolar == null)
            {
                throw new Exception("There is no axis initialized in the Chart");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("The index inserted exceeds the amount of x-axis in the ViewXY.");
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];
            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
            // The corners are pixel positions mapped to polar values through one axis. Here the
            // bottom-right uses ViewSize as it is, while the four-corner overload converts it with
            // RenderPixelsToPixelsPrecise first.
            rightBottomCorner = axis.CoordToValue(new PointFloat(ViewSize), false);
        }

        /// <summary>
        /// GetViewCornerValues
        /// </summary>
        /// <param name="AxisIndex"></param>
        /// <param name="leftTopCorner"></param>
        /// <param name="rightTopCorner"></param>
        /// <param name="rightBottomCorner"></param>
        /// <param name="leftBottomCorner"></param>
        public void GetViewCornerValues(int AxisIndex, out PointPolar leftTopCorner, out PointPolar rightTopCorner, out PointPolar rightBottomCorner, out PointPolar leftBottomCorner)
        {
            if (m_listAxesPolar == null)
            {
                throw new Exception("There is no axis initialized in the Chart");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("The index inserted exceeds the amount of x-axis in the ViewXY.");
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];

            // The converted size gives the right and bottom edges for the corner mapping below.
            PointFloat iPixWH = DpiHelper.RenderPixelsToPixelsPrecise(ViewSize);

            leftTopCorner = axis.CoordToValue(new PointFloat(0, 0), false);
            rightTopCorner = axis.CoordToValue(new PointFloat(iPixWH.X, 0), false);
            rightBottomCorner = axis.CoordToValue(iPixWH, false);
            leftBottomCorner = axis.CoordToValue(new PointFloat(0, iPixWH.Y), false);
        }

        /// <summary>
        /// Zoom
        /// </summary>
        /// <param name="Corner1"></param>
        /// <param name="Corner2"></param>
        /// <param name="AxisIndex"></param>
        public void Zoom(PointPolar Corner1, PointPolar Corner2, int AxisIndex = 0)
        {
            // Converts two polar values to pixel positions on the chosen axis and zooms to the
            // rectangle they span.
            if (m_listAxesPolar == null)
            {
                throw new Exception("There is no axis initialized in the Chart");
            }
            if (AxisIndex > m_listAxesPolar.Count - 1)
            {
                throw new ArgumentException("The index inserted exceeds the amount of x-axis in the ViewXY.");
            }

            AxisPolar axis = m_listAxesPolar[AxisIndex];
            PointFloat Ppix1 = axis.ValueToCoord(Corner1, false);
            PointFloat Ppix2 = axis.ValueToCoord(Corner2, false);

            // Width and height are signed differences, so they are negative if Corner2 maps above
            // or to the left of Corner1. Example: (100,50) and (300,250) give a 200 x 200
            // rectangle at (100,50).
            RectangleXYF rectF = new RectangleXYF(Ppix1.X, Ppix1.Y, Ppix2.X - Ppix1.X, Ppix2.Y - Ppix1.Y);
            // The rectangle is adjusted by FixAspectRatio before the rectangle overload of Zoom
            // runs.
            FixAspectRatio(ref rectF, true);

            Zoom(rectF);
        }

        /// <summary>
        /// Replaces the zoom-center object. The new object goes to base.SetZoomCenter; if that
        /// returns false, it takes the current center's values instead, so the view keeps its
        /// position. Either way the view then holds the new object, notifies it and disposes the
        /// old one, so the view owns whatever is assigned.
        /// </summary>
        private void SetZoomCenter(PointUnitCircle pump)
        {
            // This is a reference comparison, so assigning the same instance again does nothing.
            if (this.m_pucZoomCenter != pump)
            {
                if (!base.SetZoomCenter(pump, true))
                {
                    pump.SetValues(this.m_pucZoomCenter);
                }
                var old = this.m_pucZoomCenter;
                this.m_pucZoomCenter = pump;
                this.m_pucZoomCenter.HandleChildChanged(this);
                // The old object is disposed only after the field has switched to the new one.
                old.Dispose();
            }
        }


        /// <summary>
        /// Frees all planar structures and resets to original state.
        /// </summary>
        internal override void UnloadPlanarResources()
        {
            // Releases bitmap resources held by the fills and symbols of annotations, event
            // markers, sectors and series titles, checking each link for null, and then lets the
            // base unload its own.
            if (m_listAnnotations != null)
            {
                foreach (AnnotationPolar element in m_listAnnotations)
                {
                    if (element.m_fill != null && element.m_fill.m_bitmapFill != null)
                    {
                        element.m_fill.m_bitmapFill.FreeBitmapResource();
                    }
                }
            }

            if (m_listEventMarkers != null)
            {
                foreach (PolarEventMarker marker in m_listEventMarkers)
                {
                    if (marker.m_symbol != null)
                    {
                        marker.m_symbol.FreeBitmapResources();
                    }
                }
            }
            if (this.m_listSectors != null)
            {
                foreach (Sector sector in m_listSectors)
                {
                    if (sector.m_fill != null && sector.m_fill.m_bitmapFill != null)
                    {
                        sector.m_fill.m_bitmapFill.FreeBitmapResource();
                    }
                }
            }

            if (this.m_listAreaSeriesPolar != null)
            {
                foreach (AreaSeriesPolar series in m_listAreaSeriesPolar)
                {
                    if (series.m_title != null &&
                        series.m_title.m_fill != null &&
                        series.m_title.m_fill.m_bitmapFill != null)
                    {
                        series.m_title.m_fill.m_bitmapFill.FreeBitmapResource();
                    }
                }
            }

            if (this.m_listPolarLineSeries != null)
            {
                foreach (PointLineSeriesPolar polarSeries in m_listPolarLineSeries)
                {
                    if (polarSeries.m_title != null &&
                        polarSeries.m_title.m_fill != null &&
                        polarSeries.m_title.m_fill.m_bitmapFill != null)
                    {
                        polarSeries.m_title.m_fill.m_bitmapFill.FreeBitmapResource();
                    }
                }
            }

            base.UnloadPlanarResources();
        }

        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
        }

        /// <summary>
        /// Measures the polar legend box. It decides whether value palettes are in use and sizes
        /// the palette or title rows. It then counts categories and entries, arranges them in
        /// columns and rows for the chosen layout, and hands the result to MeasureLegendBox. It
        /// returns null when the owner is not a LanneRen.
        /// </summary>
        internal ColorPaletteMetrics ColorPalleteMetricsGet(float maxTextHeight, LanneRen.RenderTextMeasureDelegate measureDelegate)
        {
            LegendBoxPolar legend = m_legendBox as LegendBoxPolar;
            ColorPaletteMetrics result = new ColorPaletteMetrics(legend, measureDelegate, maxTextHeight);


            LanneRen chart = m_owner as LanneRen;
            if (chart == null)
            {
                return null;
            }

            // GetSeriesList holds both line and area series; only line series can carry a value
            // palette here.
            List<SeriesBasePolar> listSeries = GetSeriesList();

            if (listSeries != null)
            {
                // A line series with a non-Single color style and a palette with steps marks a
                // value palette as in use; any other series clears BOnlyPaletteInUse. The loop
                // stops once both facts are known, since this loop never sets either flag back.
                foreach (object objSeries in listSeries)
                {
                    if (objSeries is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar pointLineSeries = objSeries as PointLineSeriesPolar;

                        if (pointLineSeries.m_palette != null && pointLineSeries.m_ColorStyle != PolarPointColoringStyle.Single &&
                            pointLineSeries.m_palette.Steps.Count > 0)
                        {
                            result.BValuePaletteInUse = true;
                        }
                        else
                        {
                            result.BOnlyPaletteInUse = false;
                        }
                    }
                    else
                    {
                        result.BOnlyPaletteInUse = false;
                    }
                    if (result.BValuePaletteInUse && result.BOnlyPaletteInUse == false)
                    {
                        break;
                    }
                }
            }
            // A hidden scale turns palette measurement off even when palettes exist.
            if (legend.m_scale != null && legend.m_scale.m_bVisible == false)
            {
                result.BValuePaletteInUse = false;
            }
            if (result.BValuePaletteInUse)
            {
                int scaleThickness = 0, scaleLength = 0;
                int axisThickness = 0, axisLength = 0;
                int markerThickness = 0, markerLength = 0;
                // The scale border is counted at both ends.
                int scaleBorder2Ends = (legend.m_scale.m_iScaleBorderWidth * 2);
                bool hasDataSeriesPalettes = false;

                foreach (object objSeries in listSeries)
                {
                    ValueRangePalette palette = null;
                    ElvaRo.WinForms.Charting.Titles.BorderedFilledTitle title = null;
                    string valueFormat = "";

                    if (objSeries is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar pointLineSeries = objSeries as PointLineSeriesPolar;
                        
                        if (pointLineSeries.m_bShowInLegendBox)
                        {
                            palette = pointLineSeries.m_palette;
                            title = pointLineSeries.m_title;
                            valueFormat = pointLineSeries.m_strLegendBoxValuesFormat;

                            LegendLayoutHelper.MeasureSeriesPalette(legend, legend.m_scale, result.BOnlyPaletteInUse, legend.m_layout, 4,
                                result.FMaxTextHeight, result.IPaletteBarThickness, result.IPaletteBarLength, scaleBorder2Ends,
                                objSeries, palette, title, valueFormat, measureDelegate,
                                ref result.IMaxTextWidth, ref result.IMaxTextHeight, ref result.IAxisWidth, ref result.IAxisHeight,
                                ref scaleThickness, ref scaleLength, ref axisThickness, ref axisLength, ref markerThickness, ref markerLength,
                                ref result.IMaxScaleWidth, ref result.IPaletteMaxHeight, ref result.IMaxLineCount);
                            // This is overwritten for each measured series, so it ends up holding
                            // the result for the last shown line series.
                            hasDataSeriesPalettes = LegendLayoutHelper.IsDataPalette(palette);
                        }
                    }
                }
                LegendLayoutHelper.CalculatePalettePixels(legend, legend.m_scale, result.IMaxTextWidth, result.IMaxTextHeight, result.IAxisWidth, result.IAxisHeight,
                    scaleThickness, scaleLength, axisThickness, axisLength, markerThickness, markerLength, result.IMaxScaleWidth, result.IPaletteMaxHeight,
                    hasDataSeriesPalettes, result.IPaletteBarThickness, scaleBorder2Ends, measureDelegate,
                    ref result.IPaletteWidth, ref result.IPaletteHeight, ref result.IPaletteBorderWidth);
            }
            else
            {
                // Without palettes, the row height comes from line series titles. Each line of a
                // multi-line title is measured, the tallest line plus 5 is kept, and that value is
                // multiplied by the greatest line count. Example: titles "A\nB" at 12 px per line
                // give 17, and times 2 lines that is 34.
                foreach (PointLineSeriesPolar polarSeries in m_listPolarLineSeries)
                {
                    if (polarSeries.m_title != null)
                    {
                        string titleText = polarSeries.m_title.m_strTitleText;
                        if (!string.IsNullOrEmpty(titleText))
                        {
                            string[] multilineStr = titleText.Split('\n');
                            if (result.IMaxLineCount < multilineStr.Length)
                            {
                                result.IMaxLineCount = multilineStr.Length;
                            }

                            for (int j = 0; j < multilineStr.Length; j++)
                            {
                                result.IPaletteMaxHeight = (int)Math.Max(result.IPaletteMaxHeight, 5f + measureDelegate(multilineStr[j], result.FMaxTextHeight).Height);
                            }
                        }
                    }
                }
                result.IPaletteMaxHeight *= result.IMaxLineCount;
            }
            // The row height is at least 5 plus twice the text size, and at least the palette or
            // title height found above.
            result.IRowHeight = Math.Max(result.IRowHeight, 5 + result.IMaxTextSize * 2);
            result.IRowHeight = Math.Max(result.IRowHeight, result.IPaletteMaxHeight);

            // BOnlyPaletteInUse is recomputed strictly: it stays true only if every series is a
            // palette line series. An empty or null list leaves it true.
            result.BOnlyPaletteInUse = true;

            if (listSeries != null)
            {
                foreach (object objSeries in listSeries)
                {
                    if (objSeries is PointLineSeriesPolar)
                    {
                        PointLineSeriesPolar pointLineSeries = objSeries as PointLineSeriesPolar;
                        if (pointLineSeries.m_palette != null && pointLineSeries.m_ColorStyle != PolarPointColoringStyle.Single &&
                            pointLineSeries.m_palette.Steps.Count > 0)
                        {
                            continue;
                        }
                    }
                    result.BOnlyPaletteInUse = false;
                    break;
                }
            }

            string text = "";
            int iSeriesCount = 0;
            // For SeriesType, there is one category title per kind (area, line, sector) that has
            // at least one entry shown in the legend. The break stops after the first such entry,
            // so each kind counts once.
            if (legend.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
            {
                if (m_listAreaSeriesPolar != null)
                {
                    foreach (AreaSeriesPolar aSerie in m_listAreaSeriesPolar)
                    {
                        if (aSerie.m_bShowInLegendBox)
                        {
                            ViewBase.HandleTitle(measureDelegate, legend.AreaSeriesCategoryTitle, result, ref result.IMaxAreaWidth, ref iSeriesCount);
                            break;
                        }
                    }
                }
                if (m_listPolarLineSeries != null)
                {
                    foreach (PointLineSeriesPolar lineSeries in m_listPolarLineSeries)
                    {
                        if (lineSeries.m_bShowInLegendBox)
                        {
                            ViewBase.HandleTitle(measureDelegate, legend.LineSeriesCategoryTitle, result, ref result.IMaxLineWidth, ref iSeriesCount);
                            break;
                        }
                    }
                }
                if (m_listSectors != null)
                {
                    foreach (Sector lineSeries in m_listSectors)
                    {
                        if (lineSeries.m_bShowInLegendBox)
                        {
                            ViewBase.HandleTitle(measureDelegate, legend.SectorCategoryTitle, result, ref result.IMaxSectorWidth, ref iSeriesCount);
                            break;
                        }
                    }
                }
            }
            else if (legend.m_enumCategorization == PolarLegendBoxCategorization.Axes)// category by axis
            {
                // For Axes, there is one category per axis, and the widest axis title sets
                // IMaxSeriesLengthIfAxes.
                iSeriesCount = (m_listAxesPolar != null ? m_listAxesPolar.Count : 0);

                if (m_listAxesPolar != null)
                {
                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        RectangleRD boundRect = measureDelegate.Invoke(axis.m_title.m_strTitleText, result.FMaxTextWidth);
                        if (boundRect.Width > result.IMaxSeriesLengthIfAxes)
                        {
                            result.IMaxSeriesLengthIfAxes = (int)boundRect.Width;
                        }
                    }
                }
            }

            // In horizontal layouts every series or sector entry becomes a column, and rows are
            // added only when the columns don't fit the legend area width.
            if (legend.m_layout == LegendBoxLayout.Automatic || legend.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (listSeries != null)
                {
                    foreach (object seriesBase in listSeries)
                    {
                        if (((SeriesBasePolar)seriesBase).GetSeriesTitlePlusStats(out text))
                        {
                            // An entry counts once its title plus stats are available. Palette
                            // series are measured with their value scale; the others are measured
                            // as text.
                            iSeriesCount++;
                            if ((seriesBase is PointLineSeriesPolar) &&
                                ((seriesBase as PointLineSeriesPolar).m_ColorStyle != PolarPointColoringStyle.Single &&
                                    ((SeriesBasePolar)seriesBase).m_palette != null && ((SeriesBasePolar)seriesBase).m_palette.Steps.Count > 0))
                            {
                                RectangleRD tr = measureDelegate(text, result.FMaxTextHeight);
                                PointLineSeriesPolar pointSeries = seriesBase as PointLineSeriesPolar;
                                LegendLayoutHelper.MeasureValuePalette(legend, legend.m_scale, result.BOnlyPaletteInUse, 4, measureDelegate, ref result.IMaxScaleWidth,
                                    pointSeries, pointSeries.m_palette, pointSeries.m_strLegendBoxValuesFormat, ref tr);
                            }
                            else
                            {
                                HandleSeriesTextLegend(measureDelegate, legend, result, text);
                            }
                        }
                    }
                }

                foreach (Sector sector in this.m_listSectors)
                {
                    if (sector.m_title != null && sector.m_bShowInLegendBox)
                    {
                        iSeriesCount++;
                        HandleSeriesTextLegend(measureDelegate, legend, result, sector.m_title.m_strTitleText);
                    }
                }

                result.IColumnWidth = Math.Max(result.IColumnWidth, result.IMaxSeriesLengthIfAxes);
                result.IColumnWidth = Math.Max(result.IColumnWidth, (int)result.IMaxScaleWidth);

                result.IColumns = iSeriesCount;
                result.IRows = 1;
                // Example for HorizontalRowSpan: column width 100, 5 entries and a legend width of
                // 300. Since 500 > 300, rows = ceil(500/300) = 2 and columns = floor(5/2) = 2.
                // Because 2 x 2 = 4 < 5, rows becomes 3, and 2 x 3 covers all 5. Automatic keeps
                // one row of 5 columns.
                if ((result.IColumnWidth * iSeriesCount > chart.LegendAreaWidth))
                {
                    if (legend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        result.IRows = (int)Math.Ceiling((float)result.IColumnWidth * (float)iSeriesCount / chart.LegendAreaWidth);
                        if (result.IRows > iSeriesCount)
                        {
                            result.IRows = iSeriesCount;
                        }
                        result.IColumns = (int)Math.Floor((float)iSeriesCount / result.IRows);
                        // Adds rows until columns times rows covers every entry; a column count of
                        // 0 ends the loop at once.
                        while (result.IColumns > 0)
                        {
                            if (result.IColumns * result.IRows >= iSeriesCount)
                            {
                                break;
                            }
                            result.IRows++;
                        }
                    }
                }
            }
            else // legend.LegendBoxLayout == LegendBoxLayout.VerticalColumnSpan
            {
                // In the vertical layout, iNatDim is the natural height in pixels: one row height
                // per entry plus the category titles. IMaxScaleWidth collects the widest entry.
                int iNatDim = 0;

                if (listSeries != null)
                {
                    foreach (object seriesBase in listSeries)
                    {
                        if (((SeriesBasePolar)seriesBase).GetSeriesTitlePlusStats(out text))
                        {
                            RectangleRD tr = measureDelegate(text, result.FMaxTextHeight);
                            iNatDim += result.IRowHeight;

                            bool colorPaletteMetricsFound = false;

                            if (seriesBase is PointLineSeriesPolar)
                            {
                                PointLineSeriesPolar seriesPs = seriesBase as PointLineSeriesPolar;
                                if (seriesPs != null && seriesPs.m_ColorStyle != PolarPointColoringStyle.Single &&
                                    seriesPs.m_palette != null && seriesPs.m_palette.Steps.Count > 0)
                                {
                                    LegendLayoutHelper.MeasureValuePalette(legend, legend.m_scale, result.BOnlyPaletteInUse, 4, measureDelegate, ref result.IMaxScaleWidth, seriesPs,
                                        seriesPs.m_palette, seriesPs.m_strLegendBoxValuesFormat, ref tr);
                                    colorPaletteMetricsFound = true;
                                }
                            }
                            if (!colorPaletteMetricsFound)
                            {
                                // Entry width is 4 + text width + 4, plus the checkbox width and 4
                                // when checkboxes show, plus iHeightIcon and 4 when icons show.
                                // Example: 60 px of text with both shown and 16 px icons gives
                                // 4+60+4+20+20 = 108.
                                int iLength = 4;
                                iLength += (int)tr.Width + 4;
                                if (legend.m_bShowCheckboxes)
                                {
                                    iLength += legend.iWidthIcon + 4;
                                }
                                if (legend.m_bShowIcons)
                                {
                                    iLength += legend.iHeightIcon + 4;
                                }
                                if (result.IMaxScaleWidth < iLength)
                                {
                                    result.IMaxScaleWidth = iLength;
                                }
                            }
                        }
                    }
                }

                if (this.m_listSectors != null)
                {
                    foreach (Sector sector in this.m_listSectors)
                    {
                        if (sector.m_title != null && sector.m_bShowInLegendBox)
                        {
                            iNatDim += result.IRowHeight;
                            string strText = sector.m_title.m_strTitleText;
                            RectangleRD tr = measureDelegate(strText, result.FMaxTextHeight);
                            int iLength = 4;
                            // Sector entries add the text width without the trailing 4 used for
                            // series entries.
                            iLength += (int)tr.Width;
                            if (legend.m_bShowCheckboxes)
                            {
                                iLength += legend.iWidthIcon + 4;
                            }
                            if (legend.m_bShowIcons)
                            {
                                iLength += legend.iHeightIcon + 4;
                            }
                            if (result.IMaxScaleWidth < iLength)
                            {
                                result.IMaxScaleWidth = iLength;
                            }
                        }
                    }
                }

                int titlesHeight = 0;
                // There is one title row per non-empty line, area and sector list, counted
                // regardless of which entries are shown in the legend.
                if (legend.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    if (this.m_listPolarLineSeries != null && this.m_listPolarLineSeries.Count > 0)
                    {
                        titlesHeight += result.IRowHeight;
                    }
                    if (this.m_listAreaSeriesPolar != null && this.m_listAreaSeriesPolar.Count > 0)
                    {
                        titlesHeight += result.IRowHeight;
                    }
                    if (this.m_listSectors != null && this.m_listSectors.Count > 0)
                    {
                        titlesHeight += result.IRowHeight;
                    }
                }
                else if (legend.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    // Under axis categorization each axis takes one title row.
                    titlesHeight += this.m_listAxesPolar != null ? this.m_listAxesPolar.Count * result.IRowHeight : 0;
                }

                iNatDim += titlesHeight;

                result.IColumnWidth = Math.Max(result.IColumnWidth, (int)result.IMaxScaleWidth);
                result.IColumnWidth = Math.Max(result.IColumnWidth, result.IMaxSeriesLengthIfAxes + legend.iWidthIcon);

                // Rows at natural height. Example: iNatDim 500 with rows 20 high gives 25.
                result.IRows = (int)((float)iNatDim / (float)result.IRowHeight);
                // The else branch covers every layout except Automatic and HorizontalRowSpan, so
                // this test limits the column split to VerticalColumnSpan. Example: 500 px with a
                // legend height of 200 gives columns = ceil(2.5) = 3 and rows = (int)(500/3/20) =
                // 8. Because 3 x 8 = 24 < 25, columns becomes 4, and 4 x 8 covers 25.
                if (iNatDim > chart.LegendAreaHeight && legend.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    result.IColumns = (int)Math.Ceiling((float)iNatDim / (float)chart.LegendAreaHeight);
                    result.IRows = (int)((float)iNatDim / (float)result.IColumns / result.IRowHeight);
                    while (result.IRows > 0)
                    {
                        if (result.IColumns * result.IRows >= iNatDim / result.IRowHeight)
                        {
                            break;
                        }
                        result.IColumns++;
                    }
                }
            }

            // The final legend size comes from the column and row counts and their widths and
            // heights.
            LegendLayoutHelper.MeasureLegendBox(chart, legend, result.IColumns, result.IColumnWidth, result.IRows, result.IRowHeight,
                out result.IWidth, out result.IHeight, out result.IInnerWidth, out result.IInnerHeight, result.IMaxTextSize);
            return result;
        }

        /// <summary>
        /// Returns a one-axis list built with the parameterless AxisPolar constructor, so that axis
        /// is not bound to any view.
        /// </summary>
        public static List<AxisPolar> CreateDefaultPolarAxes()
        {
            return new List<AxisPolar>(new[] { new AxisPolar() });
        }

        /// <summary>
        /// Passes the full or partial flag on to the cursor; with no cursor this has no effect.
        /// </summary>
        private void FreeDataCursorResources(bool bFull)
        {
            if (this.m_dataCursor != null)
            {
                this.m_dataCursor.FreeResources(bFull);
            }
        }

        /// <summary>
        /// Disposes the current cursor unless the same instance is set again. It then stores the
        /// new one, which may be null, and notifies it with this view as sender.
        /// </summary>
        internal void SetDataCursor(DataCursorPolar dataCursor)
        {
            if (this.m_dataCursor != null && this.m_dataCursor != dataCursor)
            {
                this.m_dataCursor.Dispose();
            }

            this.m_dataCursor = dataCursor;

            if (this.m_dataCursor != null)
            {
                this.m_dataCursor.HandleChildChanged(this);
            }
        }

        /// <summary>
        /// Chart axis
        /// </summary>
        [Category("Chart")]
        [Description("Polar axis list.")]
        public List<AxisPolar> Axes
        {
            get
            {
                return this.m_listAxesPolar;
            }
            // Assigning a different list disposes and clears the old axes first. The new list is
            // never left empty: null goes through ConstructStuff, and an empty list gets one axis
            // bound to this view. The setter updates m_iAxisCount only on the ConstructStuff path;
            // otherwise a changed length is picked up when HandleChildChanged(IChartNodeInt) or
            // FreeResourcesCheck compares the counts.
            set
            {
                if (value != this.m_listAxesPolar)
                {
                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        if (axis != null)
                        {
                            axis.Dispose();
                        }
                    }
                    // The old list is emptied in place, so a caller still holding it sees no axes.
                    this.m_listAxesPolar.Clear();
                }
                this.m_listAxesPolar = value;
                if (this.m_listAxesPolar != null)
                {
                    if (m_listAxesPolar.Count < 1)
                    {
                        this.m_listAxesPolar.Add(new AxisPolar(this));
                    }

                    foreach (AxisPolar axis in m_listAxesPolar)
                    {
                        // Each axis is notified with this view as sender.
                        axis.HandleChildChanged(this);
                    }
                    SetAxisAngularExtents();
                }
                else
                {
                    ConstructStuff();
                }

                if (this.m_renderer != null)
                {
                    this.m_renderer.SetNeedsRedraw();
                }

                // The four-argument notification only forwards to the base.
                HandleChildChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Valid from -1 to +1 in radial dimension. Visible view center as unit circle coordinates.
        /// </summary>
        [Category("Chart")]
        [Description("Visible views center as unit circle coordinates.")]
        public PointUnitCircle ZoomCenter
        {
            get
            {
                return this.m_pucZoomCenter;
            }
            // Goes through SetZoomCenter, which may copy the current center into the assigned
            // object and disposes the previous one.
            set
            {
                SetZoomCenter(value);
            }
        }

        /// <summary>
        /// Auto Placement of Amplitude Axis.
        /// </summary>
        [Description("Auto Placement of Amplitude Axis."),
        DefaultValue(true)]
        public bool AxisAutoPlacement
        {
            // Changing the placement spreads or zeroes the start angles immediately.
            set
            {
                this.m_bAxisAutoPlacement = value;

                SetAxisAngularExtents();

                HandleChildChanged(this, this, 1024u, null);
            }
            get
            {
                return this.m_bAxisAutoPlacement;
            }
        }

        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary>
        [Category("Chart")]
        [Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursorPolar DataCursor
        {
            get
            {
                return this.m_dataCursor;
            }
            // Replacing the cursor disposes the previous one through SetDataCursor, and the view
            // is then notified.
            set
            {
                SetDataCursor(value);
                HandleChildChanged(this, this, 0, "");
            }
        }

    } // end of class ViewPolar
}

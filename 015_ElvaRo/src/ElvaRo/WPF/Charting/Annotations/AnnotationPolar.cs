/*
 * Places an annotation on a polar view, with its location and target held either as polar axis
 * values (PointPolar angle and amplitude) or as screen coordinates. The annotation is tied to one
 * polar axis both by reference (m_axis) and by index (m_iAssignPolarAxisIndex), and SetNewParent
 * fills in whichever side is missing once a chart with a polar axis list is attached. For drawing,
 * axis values go through the axis's FromPolarCoord with the two values from
 * GetRenderedRadiusInnerInterval. For user drags, screen positions go back through ToPolarCoord
 * against half the axis's maximum grid diameter. After user edits, the Raise methods pass the new
 * angle and amplitude to subscribers, who can cancel rendering through a ref flag.
 */
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;

using ElvaRo.WPF.Charting.Views.ViewPolar;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation for ViewPolar.
    /// </summary>
    [Serializable]
    [Description("Annotation for ViewPolar.")]
    public class AnnotationPolar : AnnotationRound
    {
        internal PointPolar m_locationAxisValues;
        internal PointPolar m_pnTargetAxisValues;

        /// <summary>
        /// The index is kept alongside the axis reference; a stored index survives while no chart
        /// is attached and is resolved to an axis in SetNewParent.
        /// </summary>
        internal int m_iAssignPolarAxisIndex;
        internal AxisPolar m_axis;

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserPolarEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserPolarEventArgs e);

        /// <summary>
        /// Target has changed.
        /// </summary>
        [field: NonSerialized]
        [Description("Target has changed.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser;

        /// <summary>
        /// Location screen coordinates have changed.
        /// </summary>
        [field: NonSerialized]
        [Description("Location screen coordinates have changed.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

        #region constructors

        /// <summary>
        /// Parametrized constructor.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="axis"></param>
        public AnnotationPolar(ViewPolar owner, AxisPolar axis):base(owner)
        {
            // With an owner, the index is looked up in the owner's polar axis list, giving -1 if
            // the axis is not in it; with a null owner the index stays 0.
            m_axis = axis;
            if ( owner != null)
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axis);
            Init();
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AnnotationPolar()
        {
            // Leaves m_axis null and the index at 0, so SetNewParent binds the annotation to the
            // first polar axis once a chart is available.
            Init();
        }

        void Init()
        {
            InitLocationAxisValues();
            InitTargetAxisValues();
        }
        #endregion

        /// <summary>
        /// The sender is removed from the chart's polar annotation list only when it was disposed
        /// by its owner and the parent, chart and list are all present.
        /// </summary>
        internal override void rbriy(ChartNode Sender)
        {
            if ((m_bIsDisposedByOwner) && (m_Parent != null) && (m_Chart != null) && (m_Chart.m_viewPolar.m_listAnnotations != null))
                m_Chart.m_viewPolar.m_listAnnotations.Remove((AnnotationPolar)Sender);
        }

        /// <summary>
        /// Disposes this object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The owned PointPolar values are disposed only on explicit disposal, but both
            // references are cleared in every case before the base class runs.
            if (disposing)
            {
                if (m_locationAxisValues != null)
                    m_locationAxisValues.Dispose();
                if (m_pnTargetAxisValues != null)
                    m_pnTargetAxisValues.Dispose();
            }
            m_locationAxisValues = null;
            m_pnTargetAxisValues = null;
            base.Dispose(disposing);
        }

        internal override bool SetNewParent(IChartNodeInt Sender)
        {
            if (IsDisposed)
                return false;

            // Base reparenting runs first so m_Chart reflects the new parent before the axis
            // checks below.
            bool b = base.SetNewParent(Sender);
            bool setIndex = false;

            // Without a chart, polar view or axis list, axis binding waits for a later call and
            // the method reports true.
            if (m_Chart == null || m_Chart.m_viewPolar == null || m_Chart.m_viewPolar.m_listAxesPolar == null)
                return true;

            // Resolves a stored index into an axis; for example, index 2 picks the third polar
            // axis. setIndex keeps the next step from recomputing the index that was just used.
            if (m_axis == null && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_iAssignPolarAxisIndex >= 0)
            {
                m_axis = m_Chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                setIndex = true;
            }

            // Otherwise the axis reference is the source, and the index is refreshed from the
            // axis's current position in the list.
            if (!setIndex && m_axis != null && global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
                m_iAssignPolarAxisIndex = m_Chart.m_viewPolar.m_listAxesPolar.IndexOf(m_axis);

            // The target point is reparented too, and its result is OR'd in, so the method reports
            // true if either call did.
            if (m_pnTargetAxisValues != null)
                b = b | m_pnTargetAxisValues.SetNewParent(this);

            return b;
        }

        internal override PointFloat GetTargetCoordinate(double vw, double vh, int sweepPageIndex = 0)
        {
            PointFloat vTargetCenterScreenCoord = new PointFloat();
            // A target in axis values is mapped through the axis; any other target mode uses the
            // stored screen coordinate as is.
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {//Whereas this class is inherited from ViewPolarAnnotationPolar will always be assigned to polar axis
                // Without an axis there is nothing to map against, so the target falls back to (0,
                // 0).
                if (m_axis == null)
                {
                    vTargetCenterScreenCoord.X = 0;
                    vTargetCenterScreenCoord.Y = 0;
                    return vTargetCenterScreenCoord;
                }

                float cx, cy;

                double cX, cY;
                m_axis.GetRenderedRadiusInnerInterval(out cX, out cY);

                m_axis.FromPolarCoord(m_pnTargetAxisValues.Angle, m_pnTargetAxisValues.Amplitude, cX, cY, out cx, out cy, false);

                vTargetCenterScreenCoord.X = cx;
                vTargetCenterScreenCoord.Y = cy;
            }
            else
            {
                vTargetCenterScreenCoord.X = (float)m_targetScreenCoord.m_dX;
                vTargetCenterScreenCoord.Y = (float)m_targetScreenCoord.m_dY;
            }
            return vTargetCenterScreenCoord;
        }

        internal override PointFloat GetLocationCoordinate(double vw, double vh, int sweepPageIndex = 0)
        {
            PointFloat vLocationCenterScreenCoord = new PointFloat(0, 0);

            // An axis-value location needs an axis; with none, no branch matches and the location
            // stays at (0, 0).
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_axis != null)
            {//Whereas this class is inherited from ViewPolarAnnotationPolar will always be assigned to polar axis
                float cx, cy;

                double cX, cY;
                m_axis.GetRenderedRadiusInnerInterval(out cX, out cY);

                m_axis.FromPolarCoord(m_locationAxisValues.Angle, m_locationAxisValues.Amplitude, cX, cY, out cx, out cy, false);

                vLocationCenterScreenCoord.X = cx;
                vLocationCenterScreenCoord.Y = cy;
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                vLocationCenterScreenCoord.X = (float)m_pnLocationScreenCoords.m_dX;
                vLocationCenterScreenCoord.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // The size arguments are -1 because GetTargetCoordinate does not read them.
                // Example: a target at (100, 50) with a relative offset of (10, -5) gives a
                // location of (110, 45).
                PointFloat vTargetScreen = GetTargetCoordinate(-1, -1);//NOTE: only AxisValues is supported, since for ViewPolar and ViewSmith that is only one supported
                vLocationCenterScreenCoord.X = vTargetScreen.X;
                vLocationCenterScreenCoord.Y = vTargetScreen.Y;
                vLocationCenterScreenCoord.X += (float)m_pnLocationRelativeOffset.X;
                vLocationCenterScreenCoord.Y += (float)m_pnLocationRelativeOffset.Y;
            }

            return vLocationCenterScreenCoord;
        }

        /// <summary>
        /// Takes ownership of the new point. The previous point is disposed unless it is the same
        /// instance, so reassigning the current value keeps it alive; null is replaced by a fresh
        /// default point.
        /// </summary>
        void LocationAxisValues_Changed(PointPolar Sender)
        {
            if ((m_locationAxisValues != null) && (m_locationAxisValues != Sender))
                m_locationAxisValues.Dispose();
            m_locationAxisValues = Sender;
            if (m_locationAxisValues != null)
            {
                m_locationAxisValues.SetNewParent(this);//it must have it's owner assigned
            }
            else
            {
                InitLocationAxisValues();
            }
        }

        /// <summary>
        /// Same ownership rules as LocationAxisValues_Changed, applied to the target point.
        /// </summary>
        void TargetAxisValues_Changed(PointPolar Sender)
        {
            if ((m_pnTargetAxisValues != null) && (m_pnTargetAxisValues != Sender))
                m_pnTargetAxisValues.Dispose();
            m_pnTargetAxisValues = Sender;
            if (m_pnTargetAxisValues != null)
            {
                m_pnTargetAxisValues.SetNewParent(this);//it must have it's owner assigned
            }
            else
            {
                InitTargetAxisValues();
            }
        }

        /// <summary>
        /// Converts a screen position into the location's angle and amplitude. Coordinates are
        /// truncated to int, and the radius reference is half of m_dGridDiameterMax, so a maximum
        /// diameter of 400 gives 200.
        /// </summary>
        protected override void SetLocationFromAxisValues(ElvaRo.WPF.Charting.PointFloat Coords)
        {
            double dOuterRadius = m_axis.m_dGridDiameterMax / 2;

            double R, Angle;
            m_axis.ToPolarCoord((int)Coords.X, (int)Coords.Y, dOuterRadius, out Angle, out R);

            // The radian field is written directly, while the amplitude goes through its property.
            m_locationAxisValues.m_RadianAngle = Angle;
            m_locationAxisValues.Amplitude = R;
        }

        /// <summary>
        /// Binds the axis by index: -1 clears it, an index inside the chart's polar axis list
        /// selects that axis, and any other value throws. It returns true only when the axis
        /// reference changes; when the chart check fails nothing changes and it returns false.
        /// </summary>
        bool SetAxis(int newUniqueId)
        {
            if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
            {
                var prevIndex = m_axis;
                if (newUniqueId == -1)
                {
                    m_axis = null;
                }
                else if (newUniqueId >= 0 && newUniqueId < m_Chart.m_viewPolar.m_listAxesPolar.Count)
                {
                    m_axis = m_Chart.m_viewPolar.m_listAxesPolar[newUniqueId];
                }
                else
                {
                    throw new Exception(LocText.Get("LightningChart is missing PolarAxis of index", "AnnotationPolar.SetAxisIndex_1"));
                }

                // The index is stored even when the axis reference stays the same.
                m_iAssignPolarAxisIndex = newUniqueId;
                if (m_axis != prevIndex)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Moves value location by user when annotation is being moved or just set first.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="pnRenderLocationCoordOnButtonDown"></param>
        protected override void MoveValueLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat pnRenderLocationCoordOnButtonDown)
        {
            // The new screen position is the location at button down plus the mouse movement since
            // then. Example: location at press (200, 150), mouse pressed at (210, 160) and now at
            // (230, 150) gives (220, 140) before conversion to polar values. Without an axis the
            // location is left unchanged.
            if (m_axis != null)
            {
                double dOuterRadius = m_axis.m_dGridDiameterMax / 2;

                double R, Angle;
                m_axis.ToPolarCoord((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X)), (int)(pnRenderLocationCoordOnButtonDown.Y + (y - m_pnMouseDownCoord.Y)), dOuterRadius, out Angle, out R);

                m_locationAxisValues.m_RadianAngle = Angle;
                m_locationAxisValues.Amplitude = R;
            }
        }

        /// <summary>
        /// Adjusts location axis value by user by the given sweep page
        /// </summary>
        /// <param name="sweepPageIndex"></param>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            // Starts from the render location recorded at mouse down and adds the drag offsets
            // before converting to angle and amplitude; the sweep page index is not read.
            PointFloat newLocationOffset = m_pnRenderLocationCoordOnMouseDown0;
            if (m_axis != null)
            {
                double dOuterRadius = m_axis.m_dGridDiameterMax / 2;
                double R, Angle;
                m_axis.ToPolarCoord(m_itemDragOffsetX + (int)newLocationOffset.X, m_itemDragOffsetY + (int)newLocationOffset.Y, dOuterRadius, out Angle, out R);

                m_locationAxisValues.m_RadianAngle = Angle;
                m_locationAxisValues.Amplitude = R;
            }
        }

        /// <summary>
        /// In axis-value mode, the offset between the press point and the target's render center is
        /// subtracted so the target does not jump to the cursor. In any other target mode, the raw
        /// cursor position becomes the target's screen coordinate.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat vButtonDownFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_axis != null)
                {
                    double dOuterRadius = m_axis.m_dGridDiameterMax / 2;
                    double R, Angle;
                    m_axis.ToPolarCoord((int)(x - vButtonDownFromTargetRenderCenter.X), (int)(y - vButtonDownFromTargetRenderCenter.Y), dOuterRadius, out Angle, out R, false);

                    m_pnTargetAxisValues.m_RadianAngle = Angle;
                    m_pnTargetAxisValues.Amplitude = R;
                }
            }
            else
            {
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
            }
        }

        void InitLocationAxisValues()
        {
            // The default location point is built from 0 and 10, with this annotation passed as
            // owner.
            m_locationAxisValues = new PointPolar(0d, 10d, this);
        }

        void InitTargetAxisValues()
        {
            // The default target point is built the same way as the default location point.
            m_pnTargetAxisValues = new PointPolar(0d, 10d, this);
        }

        /// <summary>
        /// Raised only when a handler is attached. The caller's cancel flag is passed in and read
        /// back, so a handler can set CancelRendering to suppress rendering.
        /// </summary>
        internal override void RaiseTargetChangedByUserEvent(ref bool cancelRendering)
        {

            if (TargetChangedByUser != null)
            {
                TargetChangedByUserPolarEventArgs vArgs = new TargetChangedByUserPolarEventArgs();
                vArgs.Annotation = this;
                vArgs.Angle = m_pnTargetAxisValues.m_RadianAngle;
                vArgs.CancelRendering = cancelRendering;
                vArgs.Radius = m_pnTargetAxisValues.Amplitude;

                TargetChangedByUser(this, vArgs);
                cancelRendering = vArgs.CancelRendering;
            }
        }

        /// <summary>
        /// Follows the same pattern as the target event, reporting the location's radian angle and
        /// amplitude.
        /// </summary>
        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
        {
            if (LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUserPolarEventArgs vArgs = new LocationAxisValuesChangedByUserPolarEventArgs();
                vArgs.Annotation = this;
                vArgs.Angle = m_locationAxisValues.m_RadianAngle;
                vArgs.CancelRendering = cancelRendering;
                vArgs.Radius = m_locationAxisValues.Amplitude;

                LocationAxisValuesChangedByUser(this, vArgs);
                cancelRendering = vArgs.CancelRendering;
            }
        }

        internal override bool IsAutoSized()
        {
            return m_sizing == AnnotationRoundSizing.Automatic;
        }

        /// <summary>
        /// In automatic sizing, the size currently computed is copied into the screen size and the
        /// mode switches to ScreenCoordinates, so the resize that follows edits an explicit size
        /// starting from what was shown.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
            if (m_sizing == AnnotationRoundSizing.Automatic)
            {
                SizeFloat vAnnotationSizeAxisValues = GetSizeInScreenCoordinates(-1, -1);
                m_sizeScreenCoords.m_dWidth = vAnnotationSizeAxisValues.Width;
                m_sizeScreenCoords.m_dHeight = vAnnotationSizeAxisValues.Height;

                m_sizing = AnnotationRoundSizing.ScreenCoordinates;
            }
        }

        #region public_members

        /// <summary>
        /// Location as axis values.
        /// </summary>
        [Description("Location as axis values.")]
        public PointPolar LocationAxisValues
        {
            set
            {
                // Routes through LocationAxisValues_Changed for disposal and reparenting before
                // the change notification.
                LocationAxisValues_Changed(value);
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_locationAxisValues;
            }
        }

        /// <summary>
        /// Target as axis values.
        /// </summary>
        [Description("Target as axis values.")]
        public PointPolar TargetAxisValues
        {
            set
            {
                // Routes through TargetAxisValues_Changed for disposal and reparenting before the
                // change notification.
                TargetAxisValues_Changed(value);
                OnPropertyChanged(this, this, 0u, "");
            }
            get
            {
                return m_pnTargetAxisValues;
            }
        }

        /// <summary>
        /// Index of Polar axis assigned to this series.
        /// </summary>
        [Description("Index of Polar axis assigned to this series.")]
        public int AssignPolarAxisIndex
        {
            set
            {
                // The index is stored even when SetAxis returns false, as before a chart is
                // attached, so SetNewParent can resolve it later; a notification is raised only
                // when the axis changed.
                if (SetAxis(value))
                {
                    OnPropertyChanged(this, this, 0u, "");
                }
                m_iAssignPolarAxisIndex = value;
            }
            get
            {
                // With a chart and an axis, the live position in the axis list takes precedence
                // over the stored index, so this returns -1 if the axis is no longer in that list.
                if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_axis != null)
                    return m_Chart.m_viewPolar.m_listAxesPolar.IndexOf(m_axis);
                return m_iAssignPolarAxisIndex;
            }
        }

        #endregion
    }
}

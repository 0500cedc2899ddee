/*
 * Places an annotation in a 3D view whose location and target can be given as axis values, screen
 * coordinates or, for the location, an offset from the target. Axis values become world
 * coordinates through each cached axis's AxisValueToCoord, and the owner view then projects them
 * to screen coordinates. The axis bindings choose between the owner's primary and secondary axis
 * for X, Y and Z, and the chosen axes are cached whenever the owner or a binding changes. These
 * conversions read the cached axes, so UpdateAxesFromOwner must run with an owner set before them.
 * User drags and wheel steps move the target in world space and convert the result back to axis
 * values, and the target crosshair draw data is rebuilt from those values.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
#pragma warning disable CS1591
namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// The owner-dependent fields below are NonSerialized; after deserialization the cached axes
    /// come back only when SetSubNodeOwners or a binding change runs UpdateAxesFromOwner.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation for 3D views.")]
    public class Annotation3D : Annotation3DBase
    {
        #region Fields
        /// <summary>
        /// Mirrors LocationAxisValuesProperty and is owned by this annotation: it is disposed when
        /// replaced by a different instance and on Dispose.
        /// </summary>
        internal PointDoubleXYZ m_locationAxisValues;
        /// <summary>
        /// These binding fields mirror the binding dependency properties; the change handlers
        /// compare against them to skip no-op changes, and UpdateAxesFromOwner reads them to pick
        /// axes.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        
        /// <summary>
        /// Axes resolved from the owner view for the current bindings; they stay null until an
        /// owner is known.
        /// </summary>
        [NonSerialized]
        internal AxisX3D m_xAxis3D;
        [NonSerialized]
        internal AxisY3D m_yAxis3D;
        [NonSerialized]
        internal AxisZ3D m_zAxis3D;

        /// <summary>
        /// Holds the most recent pick-ray direction computed during a drag or wheel step; it is
        /// recomputed on each use.
        /// </summary>
        [NonSerialized]
        private Vector3 camTargetDir = new Vector3();
        /// <summary>
        /// Plane through the previous target, facing the camera, used to intersect the drag pick
        /// ray.
        /// </summary>
        [NonSerialized]
        private Plane camTargetPlane = new Plane();
        /// <summary>
        /// Backing delegate for LocationAxisValuesChangedByUser, swapped lock-free by the add and
        /// remove accessors.
        /// </summary>
        [NonSerialized]
        private LocationAxisValuesChangedByUserEventHandler m_eventLocationAxisValuesChanged;
        #endregion


        #region Dependency properties        
        /// <summary>
        /// Defines the dependency property for the LocationAxisValues property.
        /// </summary>
        /// <seealso cref="LocationAxisValues"/>
        public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register
         ("LocationAxisValues", typeof(PointDoubleXYZ), typeof(Annotation3D), new
           PropertyMetadata(null, OnLocationAxisValuesPropertyChanged));

        /// <summary>
        /// Defines the dependency property for the XAxisBinding property.
        /// </summary>
        /// <seealso cref="XAxisBinding"/>
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register
            ("XAxisBinding", typeof(Axis3DBinding), typeof(Annotation3D), new
            PropertyMetadata(Axis3DBinding.Primary, OnXAxisBindingPropertyChanged));

        /// <summary>
        /// Defines the dependency property for the YAxisBinding property.
        /// </summary>
        /// <seealso cref="YAxisBinding"/>
        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register
           ("YAxisBinding", typeof(Axis3DBinding), typeof(Annotation3D), new
           PropertyMetadata(Axis3DBinding.Primary, OnYAxisBindingPropertyChanged));
        /// <summary>
        /// Defines the dependency property for the ZAxisBinding property.
        /// </summary>
        /// <seealso cref="ZAxisBinding"/>
        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register
            ("ZAxisBinding", typeof(Axis3DBinding), typeof(Annotation3D), new
            PropertyMetadata(Axis3DBinding.Primary, OnZAxisBindingPropertyChanged));
        #endregion

        #region Constructors and destructor
        /// <summary>
        /// Initializes new instance of <see cref="Annotation3D"/> class. 
        /// </summary>
        public Annotation3D()
        {
            // These match the dependency property defaults, so no SetCurrentValue is needed here;
            // with no owner yet, Initialize leaves the cached axes null.
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;

            Initialize();
        }

        /// <summary>
        /// Initializes new instance of <see cref="Annotation3D"/> class using the given owner, x axis, and y axis.
        /// </summary>
        public Annotation3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
        {
            // The fields are set before SetCurrentValue, so the binding change handlers find equal
            // values and return early; Initialize then resolves the axes once from the owner.
            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;

            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
            Initialize();

        }

        /// <summary>
        /// The location point is created before the axes are resolved.
        /// </summary>
        private void Initialize()
        {
            InitLocationAxisValues();
            UpdateAxesFromOwner();
        }

        /// <summary>
        /// Draw data and the location point are disposed only when disposing is true, but both
        /// references are cleared in either case before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);
                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
            }
           
            m_ddTargetProjection = null;
            m_locationAxisValues = null;
            base.Dispose(disposing);
        }
        #endregion



        



        /// <summary>
        /// Starts the location at (0, 0, 0) owned by this annotation; the property change handler
        /// sees that the field already holds this instance and returns without invalidating.
        /// </summary>
        private void InitLocationAxisValues()
        {
            m_locationAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }

        /// <summary>
        /// Disposes the old point only when it is a different instance, then adopts the new one by
        /// making this annotation its owner; a null value falls back to a fresh zero point, so the
        /// field is non-null after this call.
        /// </summary>
        private void ReplaceLocationAxisValues(PointDoubleXYZ newVal)
        {
            if (m_locationAxisValues != null && m_locationAxisValues != newVal)
                m_locationAxisValues.Dispose();

            m_locationAxisValues = newVal;

            if (m_locationAxisValues != null)
                m_locationAxisValues.SetSubNodeOwners(this);
            else
                InitLocationAxisValues();
        }

        /// <summary>
        /// Without an owner the cached axes keep their previous values; any binding other than
        /// Primary selects the secondary axis.
        /// </summary>
        protected virtual void UpdateAxesFromOwner()
        {
            if (m_owner == null)
                return;

            View3D ov = m_owner as View3D;

            if (m_xAxisBinding == Axis3DBinding.Primary)
                m_xAxis3D = ov.m_XAxisPrimary3D;
            else
                m_xAxis3D = ov.m_XAxisSecondary3D;

            if (m_yAxisBinding == Axis3DBinding.Primary)
                m_yAxis3D = ov.m_YAxisPrimary3D;
            else
                m_yAxis3D = ov.m_YAxisSecondary3D;

            if (m_zAxisBinding == Axis3DBinding.Primary)
                m_zAxis3D = ov.m_ZAxisPrimary3D;
            else
                m_zAxis3D = ov.m_ZAxisSecondary3D;
        }

        #region Properties
        /// <summary>
        /// Gets the owner view (<see cref="View3D"/>).
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3D OwnerView
        {
            // Returns null when the owner is not a View3D.
            get { return m_owner as View3D; }
        }
        #endregion

        #region Implementataion of abstract methods from Annotation class
        /// <summary>
        /// In AxisValues mode the target slides in a plane through its previous world position,
        /// with a normal along the camera-to-target direction; the pick ray's hit on that plane
        /// becomes the new target, and if there is no hit the target stays unchanged. In screen
        /// mode the target simply takes the mouse position.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, PointFloat vDownLocationFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                View3D ownerView = m_owner as View3D;
                if (CheckIfInvalidRefAndComplain(ownerView))
                    return;

                // These are the current target's world coordinates, which anchor the drag plane.
                var prevLocationX = m_xAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dX, ownerView.m_dimensions.m_dWidth);
                var prevLocationY = m_yAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dY, ownerView.m_dimensions.m_dHeight);
                var prevLocationZ = m_zAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dZ, ownerView.m_dimensions.m_dDepth);

                var previousLocation = new Vector3(prevLocationX, prevLocationY, prevLocationZ);

                ownerView.CalcCameraProjectionScaling();
                var pickRay = ownerView.CreatePickRay(new Vector2(x, y));

                ownerView.CalcCameraProjectionScaling();
                camTargetDir = new Vector3(pickRay.Direction.X, pickRay.Direction.Y, pickRay.Direction.Z);

                // Distance from the camera to the target; for example, a distance of 10 scales the
                // stored direction to a length of 15.
                var distance = Vector3.Distance(previousLocation, ownerView.m_camera.relativeViewPos);
                camTargetDir.Normalize();
                camTargetDir.X *= (distance * 1.5f);
                camTargetDir.Y *= (distance * 1.5f);
                camTargetDir.Z *= (distance * 1.5f);

                // For example, with the target at (0, 0, 0) and the camera at (0, 0, -10), the
                // normal is (0, 0, 10) and the plane is z = 0, so only X and Y change while
                // dragging.
                var camToChartPosition = previousLocation - ownerView.m_camera.relativeViewPos;
                camTargetPlane = new Plane(previousLocation, camToChartPosition);

                if (camTargetPlane.Intersects(ref pickRay, out Vector3 intersectPoint))
                {
                    // CoordToAxisValue converts world coordinates back to axis values per axis, the
                    // inverse of Get3DLocation, so the stored target stays in axis units.
                    m_pnTargetAxisValues.m_dX = m_xAxis3D.CoordToAxisValue(intersectPoint.X, ownerView.m_dimensions.m_dWidth);
                    m_pnTargetAxisValues.m_dY = m_yAxis3D.CoordToAxisValue(intersectPoint.Y, ownerView.m_dimensions.m_dHeight);
                    m_pnTargetAxisValues.m_dZ = m_zAxis3D.CoordToAxisValue(intersectPoint.Z, ownerView.m_dimensions.m_dDepth);

                    // Pushes the raw field values into the point's dependency property values.
                    m_pnTargetAxisValues.updatePropertyValues();
                }
            }
            else
            {
                // Screen mode stores the mouse coordinates directly, with no projection.
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
                m_targetScreenCoord.UpdateDPValues();
            }
        }

        /// <summary>
        /// In AxisValues mode, records the location at the moment the resize starts.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();

            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                m_pnResizeStartValues.m_dX = m_locationAxisValues.m_dX;
                m_pnResizeStartValues.m_dY = m_locationAxisValues.m_dY;
                m_pnResizeStartValues.m_dZ = m_locationAxisValues.m_dZ;
                m_pnResizeStartValues.updatePropertyValues();
            }

        }

        /// <summary>
        /// Only the sign of change is used: a change of -120 or -1 both give a step of minus
        /// m_dWheelChangeStep, and other device events are ignored.
        /// </summary>
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                m_dWheelValue = change < 0 ? -m_dWheelChangeStep : m_dWheelChangeStep;

                ApplyWheelChangeOnTarget();
            }
        }

        /// <summary>
        /// Moves the target along the pick ray under the current mouse position by m_dWheelValue
        /// world units, so the target goes toward or away from the camera. For example, a step of 5
        /// along a unit ray direction (0, 0, 1) adds 5 to the world Z only.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            camTargetDir.Normalize();

            View3D ownerView = m_owner as View3D;
            if (CheckIfInvalidRefAndComplain(ownerView))
                return;

            // Target position in world coordinates before the move.
            var preProductX = m_xAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dX, ownerView.m_dimensions.m_dWidth);
            var preProductY = m_yAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dY, ownerView.m_dimensions.m_dHeight);
            var preProductZ = m_zAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dZ, ownerView.m_dimensions.m_dDepth);

            // The ray is built at the last recorded mouse position, so the target moves along the
            // line of sight under the cursor.
            var pickRay = ownerView.CreatePickRay(new Vector2(m_iMouseX, m_iMouseY));

            camTargetDir = new Vector3(pickRay.Direction.X, pickRay.Direction.Y, pickRay.Direction.Z);
            camTargetDir.Normalize();

            // The ray direction is normalized first, so the move length equals m_dWheelValue
            // regardless of ray length.
            float dimXMov = (float)(camTargetDir.X * m_dWheelValue);
            float dimYMov = (float)(camTargetDir.Y * m_dWheelValue);
            float dimZMov = (float)(camTargetDir.Z * m_dWheelValue);

            // Each axis converts its moved world coordinate back to an axis value, so the stored
            // target stays in axis units.
            m_pnTargetAxisValues.m_dX = m_xAxis3D.CoordToAxisValue(preProductX + dimXMov, ownerView.m_dimensions.m_dWidth);
            m_pnTargetAxisValues.m_dY = m_yAxis3D.CoordToAxisValue(preProductY + dimYMov, ownerView.m_dimensions.m_dHeight);
            m_pnTargetAxisValues.m_dZ = m_zAxis3D.CoordToAxisValue(preProductZ + dimZMov, ownerView.m_dimensions.m_dDepth);

            m_pnTargetAxisValues.updatePropertyValues();          

            // Reports the change with this annotation as sender, which is not the crosshair line
            // style, so the crosshair draw data is kept and only the base change handling runs.
            ChildPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// When the user moves the location, it switches to screen coordinates;
        /// GetLocationCoordinate has already cached the projected screen position, so the
        /// annotation stays where the user left it.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            SetCurrentValue(AnnotationBase.LocationCoordinateSystemProperty, m_locationCoordSystem);
        }

        /// <summary>
        /// Clears the wheel step so later ApplyWheelChangeOnTarget calls do not move the target.
        /// </summary>
        protected override void ResetWheelState()
        {
            m_dWheelValue = 0;
        }


        #region Draw
        /// <summary>
        /// Builds three axis-parallel segments through the target, each spanning its axis from
        /// minimum to maximum in world coordinates. For example, with the target at world (2, 3, 4)
        /// and the X range mapping to -5..5, the first pair is (-5, 3, 4) to (5, 3, 4).
        /// </summary>
        internal override void UpdateTargetCrosshair()
        {
            View3D ownerView = m_owner as View3D;

            var xValMin = m_xAxis3D.AxisValueToCoord(m_xAxis3D.m_dMinimum, ownerView.m_dimensions.m_dWidth);
            var xValMax = m_xAxis3D.AxisValueToCoord(m_xAxis3D.m_dMaximum, ownerView.m_dimensions.m_dWidth);

            var yValMin = m_yAxis3D.AxisValueToCoord(m_yAxis3D.m_dMinimum, ownerView.m_dimensions.m_dHeight);
            var yValMax = m_yAxis3D.AxisValueToCoord(m_yAxis3D.m_dMaximum, ownerView.m_dimensions.m_dHeight);

            var zValMin = m_zAxis3D.AxisValueToCoord(m_zAxis3D.m_dMinimum, ownerView.m_dimensions.m_dDepth);
            var zValMax = m_zAxis3D.AxisValueToCoord(m_zAxis3D.m_dMaximum, ownerView.m_dimensions.m_dDepth);

            // This is the same target point the drag and wheel handlers update.
            var chartCoordinate = m_pnTargetAxisValues;

            var coordX = m_xAxis3D.AxisValueToCoord(chartCoordinate.m_dX, ownerView.m_dimensions.m_dWidth);
            var coordY = m_yAxis3D.AxisValueToCoord(chartCoordinate.m_dY, ownerView.m_dimensions.m_dHeight);
            var coordZ = m_zAxis3D.AxisValueToCoord(chartCoordinate.m_dZ, ownerView.m_dimensions.m_dDepth);

            // Points form consecutive pairs, one pair per axis, in X, Y, Z order.
            Vector3[] points = new Vector3[6]
                {
                        new Vector3(xValMin, coordY, coordZ),
                        new Vector3(xValMax, coordY, coordZ),
                        new Vector3(coordX, yValMin, coordZ),
                        new Vector3(coordX, yValMax, coordZ),
                        new Vector3(coordX, coordY, zValMin),
                        new Vector3(coordX, coordY, zValMax),
                };

            // The previous crosshair draw data is released before a replacement is created.
            if (m_ddTargetProjection != null)
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);

            // The line style enums are cast to the rendering definition enums, and the
            // optimization is always Hairline.
            m_ddTargetProjection = ownerView.m_chart.m_rd.MakeLineDrawData3D(points, true, (float)m_lineStyleTargetCrosshair.m_dWidth,
                global::ElvaRo.RenderingDefinitions.LineOptimization.Hairline, (global::ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleTargetCrosshair.m_enumPattern,
                m_lineStyleTargetCrosshair.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleTargetCrosshair.m_enumAntiAliasing,
                m_lineStyleTargetCrosshair.m_color,
                m_lineStyleTargetCrosshair.m_enumJointMitering);
        }


        /// <summary>
        /// The result comes from the stored target alone; in AxisValues mode it is projected from
        /// world to screen, and it is (0, 0) when there is no owner.
        /// </summary>
        internal override PointFloat GetTargetCoordinate(double x, double y, int customTargetPageIndex = 0)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_owner == null)
                    return new PointFloat(0, 0);

                View3D ownerView = m_owner as View3D;
                var targetAxisPosX = m_xAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dX, ownerView.m_dimensions.m_dWidth);
                var targetAxisPosY = m_yAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dY, ownerView.m_dimensions.m_dHeight);
                var targetAxisPosZ = m_zAxis3D.AxisValueToCoord(m_pnTargetAxisValues.m_dZ, ownerView.m_dimensions.m_dDepth);

                var targetScreenCoord = ownerView.Convert3DWorldCoordToScreenCoordVector(new Vector3(targetAxisPosX, targetAxisPosY, targetAxisPosZ));
                return new PointFloat(targetScreenCoord.X, targetScreenCoord.Y);
            }
            else
            {
                return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
            }
        }

        /// <summary>
        /// Returns default (0, 0) without an owner, and also (0, 0) for a coordinate system none of
        /// the branches handle.
        /// </summary>
        internal override PointFloat GetLocationCoordinate(double x, double y, int customTargetPageIndex = 0)
        {
            PointFloat localLocation = new PointFloat(0, 0);

            if (m_owner == null)
                return default(PointFloat);

            // The AxisValues branch also writes the projected point into m_pnLocationScreenCoords,
            // which keeps the screen location current for a later switch to ScreenCoordinates.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues && m_owner is View3DBase)
            {
                View3DBase ownerView = m_owner as View3DBase;
                var locationXVal = m_xAxis3D.AxisValueToCoord(m_locationAxisValues.X, ownerView.m_dimensions.m_dWidth);
                var locationYVal = m_yAxis3D.AxisValueToCoord(m_locationAxisValues.Y, ownerView.m_dimensions.m_dHeight);
                var locationZVal = m_zAxis3D.AxisValueToCoord(m_locationAxisValues.Z, ownerView.m_dimensions.m_dDepth);

                var screenCoord = ownerView.Convert3DWorldCoordToScreenCoordVector(new Vector3(locationXVal, locationYVal, locationZVal));
                m_pnLocationScreenCoords.m_dX = screenCoord.X;
                m_pnLocationScreenCoords.m_dY = screenCoord.Y;

                return new PointFloat(screenCoord.X, screenCoord.Y);
            }
            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                localLocation.X = (float)m_pnLocationScreenCoords.m_dX;
                localLocation.Y = (float)m_pnLocationScreenCoords.m_dY;
            }
            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // For example, a target at screen (100, 50) with offset (20, -10) puts the
                // location at (120, 40).
                localLocation = GetTargetCoordinate(-1, -1);
                localLocation.X += (float)m_pnLocationRelativeOffset.X;
                localLocation.Y += (float)m_pnLocationRelativeOffset.Y;
            }

            return localLocation;
        }

        #endregion
        #region Miscelaneous tasks

        /// <summary>
        /// Passes the current location and cancel flag to subscribers; a handler may set
        /// CancelRendering, and that value is copied back. With no subscribers, shouldCancel is
        /// left as it was.
        /// </summary>
        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool shouldCancel)
        {
            if (m_eventLocationAxisValuesChanged != null)
            {
                LocationAxisValuesChangedByUser3DEventArgs eventArgs = new LocationAxisValuesChangedByUser3DEventArgs();
                eventArgs.Annotation = this;
                eventArgs.CancelRendering = shouldCancel;

                eventArgs.XValue = m_locationAxisValues.X;
                eventArgs.YValue = m_locationAxisValues.Y;
                eventArgs.ZValue = m_locationAxisValues.Z;

                m_eventLocationAxisValuesChanged(this, eventArgs);

                shouldCancel = eventArgs.CancelRendering;
            }
        }

        /// <summary>
        /// Frees the crosshair draw data here, then lets the base free its own.
        /// </summary>
        internal override void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason reason = ElvaRo.Common.InternalEnums.FreeDrawDataReason.None)
        {
            if (m_ddTargetProjection != null)
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);

            base.FreeDrawData(reason);
        }

        /// <summary>
        /// A change in the crosshair line style discards the crosshair draw data so it is rebuilt
        /// with the new style; the change is always forwarded with this annotation as sender.
        /// </summary>
        internal override void ChildPropertyChanged(Object sender, Object subSender, UInt32 modCode, String propName)
        {
            if (sender == m_lineStyleTargetCrosshair)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddTargetProjection);                
            }

            base.ChildPropertyChanged(this, subSender, modCode, propName);
        }

        /// <summary>
        /// On success, either marks the first draw-data slot dirty or allocates a fresh two-slot
        /// array, which starts all false. The axes are re-resolved in either case because the owner
        /// may have changed.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt newParent)
        {
            var result = base.SetSubNodeOwners(newParent);

            if (result)
            {
                if (m_aIsDrawDataDirty != null)
                {
                    m_aIsDrawDataDirty[0] = true;
                }
                else
                {
                    m_aIsDrawDataDirty = new bool[2];
                }
            }

            UpdateAxesFromOwner();

            return result;
        }

        #endregion

        #region Events

        /// <summary>
        /// The delegate to use for handlers that receive the <see cref="Annotation3D.LocationAxisValuesChangedByUser"/> event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUser3DEventArgs e);

        /// <summary>
        /// Occurs when the user changes the location axis value coordinates of the Annotation.
        /// </summary>
        [Description("Location axis value coordinates have been changed by user.")]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
        {
            // Retries until no other thread replaced the delegate between the read and the swap,
            // so concurrent subscriptions are not lost.
            add
            {
                LocationAxisValuesChangedByUserEventHandler initial;
                LocationAxisValuesChangedByUserEventHandler combined;
                do
                {
                    initial = m_eventLocationAxisValuesChanged;
                    combined = (LocationAxisValuesChangedByUserEventHandler)Delegate.Combine(initial, value);
                }
                while (initial != System.Threading.Interlocked.CompareExchange<LocationAxisValuesChangedByUserEventHandler>
                    (ref m_eventLocationAxisValuesChanged, combined, initial));
            }
            // Uses the same compare-and-swap retry as add; removing a handler that was never added
            // leaves the list as it was.
            remove
            {
                LocationAxisValuesChangedByUserEventHandler initial;
                LocationAxisValuesChangedByUserEventHandler removed;
                do
                {
                    initial = m_eventLocationAxisValuesChanged;
                    removed = (LocationAxisValuesChangedByUserEventHandler)Delegate.Remove(initial, value);
                }
                while (initial != System.Threading.Interlocked.CompareExchange<LocationAxisValuesChangedByUserEventHandler>
                    (ref m_eventLocationAxisValuesChanged, removed, initial));
            }
        }

        #endregion

        #endregion

        #region On Property Changed handlers
        /// <summary>
        /// Values pushed by InitLocationAxisValues already match the field and return early; any
        /// other value replaces the point and invalidates with code 0.
        /// </summary>
        internal static void OnLocationAxisValuesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D annotation = (Annotation3D)d;
            var evalue = (PointDoubleXYZ)e.NewValue;
            if (annotation.m_locationAxisValues == evalue)
                return;

            annotation.ReplaceLocationAxisValues(evalue);
            annotation.InvalidateChart(0, null);
        }

        /// <summary>
        /// Updates only the X axis cache, and only when the owner is a View3D; the invalidation
        /// uses code 96, as the Y and Z handlers do.
        /// </summary>
        internal static void OnXAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D Annotation = (Annotation3D)d;
            var evalue = (Axis3DBinding)e.NewValue;
            if (Annotation.m_xAxisBinding == evalue)
                return;


            Annotation.m_xAxisBinding = evalue;

            View3D ownerView = Annotation.m_owner as View3D;
            if (ownerView != null)
            {
                if (Annotation.m_xAxisBinding == Axis3DBinding.Primary)
                    Annotation.m_xAxis3D = ownerView.m_XAxisPrimary3D;
                else
                    Annotation.m_xAxis3D = ownerView.m_XAxisSecondary3D;
            }

            Annotation.InvalidateChart(96, null);
        }

        /// <summary>
        /// Same steps as the X handler, applied to the Y binding and axis.
        /// </summary>
        internal static void OnYAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D Annotation = (Annotation3D)d;
            var evalue = (Axis3DBinding)e.NewValue;
            if (Annotation.m_yAxisBinding == evalue)
                return;

            Annotation.m_yAxisBinding = evalue;
            View3D ownerView = Annotation.m_owner as View3D;
            if (ownerView != null)
            {
                if (Annotation.m_yAxisBinding == Axis3DBinding.Primary)
                    Annotation.m_yAxis3D = ownerView.m_YAxisPrimary3D;
                else
                    Annotation.m_yAxis3D = ownerView.m_YAxisSecondary3D;
            }
            Annotation.InvalidateChart(96, null);
        }

        /// <summary>
        /// Same steps as the X handler, applied to the Z binding and axis.
        /// </summary>
        internal static void OnZAxisBindingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D annotation3D = (Annotation3D)d;
            var evalue = (Axis3DBinding)e.NewValue;
            if (annotation3D.m_zAxisBinding == evalue)
                return;


            annotation3D.m_zAxisBinding = evalue;
            View3D ownerView = annotation3D.m_owner as View3D;
            if (ownerView != null)
            {
                if (annotation3D.m_zAxisBinding == Axis3DBinding.Primary)
                    annotation3D.m_zAxis3D = ownerView.m_ZAxisPrimary3D;
                else
                    annotation3D.m_zAxis3D = ownerView.m_ZAxisSecondary3D;
            }
            annotation3D.InvalidateChart(96, null);
        }
        #endregion

        #region Properties    
        /// <summary>
        /// Gets and sets location as axis values. This is a dependency property.
        /// </summary>
        [Description("Gets and sets location as axis values. This is a dependency property.")]
        public PointDoubleXYZ LocationAxisValues
        {
            // The change handler keeps this value and m_locationAxisValues as the same instance.
            get
            {
                return (PointDoubleXYZ)GetValue(LocationAxisValuesProperty);
            }
            set
            {
                SetValue(LocationAxisValuesProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets X-axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets and sets X-axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(XAxisBindingProperty);
            }
            set
            {
                SetValue(XAxisBindingProperty, value);
            }
        }
        /// <summary>
        /// Gets and sets Y-axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets and sets Y-axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(YAxisBindingProperty);
            }
            set
            {
                SetValue(YAxisBindingProperty, value);
            }
        }
        /// <summary>
        /// Gets and sets Z-axis binding. This is a dependency property.
        /// </summary>
        [Description("Gets and sets Z-axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get
            {
                return (Axis3DBinding)GetValue(ZAxisBindingProperty);
            }
            set
            {
                SetValue(ZAxisBindingProperty, value);
            }
        }

        #endregion

    }
}

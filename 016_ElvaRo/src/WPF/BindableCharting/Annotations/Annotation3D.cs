/*
 * Places an annotation in a 3D chart view, with its location and target given either as axis
 * values on selectable primary or secondary X, Y and Z axes or as screen coordinates. Dependency
 * property callbacks copy each change into a matching internal field, and the bindings are
 * resolved to axis objects of the owning View3D. Those axes turn axis values into world
 * coordinates, and the view's camera projects them to screen points for drawing. Mouse drags and
 * wheel steps go the other way: a ray is cast from the camera through the mouse point and the
 * result is converted back to axis values. The target crosshair is cached as draw data and dropped
 * whenever its line style changes, draw data is freed or the annotation is disposed.
 */
using System;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using SharpDX;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using LineOptimization = ElvaRo.RenderingDefinitions.LineOptimization;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation for 3D views.")]
    public class Annotation3D : Annotation3DBase
    {
        /// <summary>
        /// Field copy of LocationAxisValuesProperty. The annotation owns this point: it is disposed
        /// when a different point replaces it and when the annotation is disposed.
        /// </summary>
        internal PointDoubleXYZ m_locationAxisValues;
        /// <summary>
        /// Field copies of the three binding properties. The change callbacks compare against them
        /// to skip changes that set the same value.
        /// </summary>
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;

        /// <summary>
        /// Axis objects resolved from the owner view at run time. They are not serialized and are
        /// resolved again by SetSubNodeOwners, so they stay null until an owner exists.
        /// </summary>
        [NonSerialized]
        internal AxisX3D m_xAxis;
        [NonSerialized]
        internal AxisY3D m_yAxis;
        [NonSerialized]
        internal AxisZ3D m_zAxis;
        /// <summary>
        /// Direction of the last camera ray through the mouse point, rebuilt on each drag or wheel
        /// step.
        /// </summary>
        [NonSerialized]
        private Vector3 m_rayDirection;
        /// <summary>
        /// Plane through the target that faces the camera, rebuilt on each drag so the target can
        /// slide across it.
        /// </summary>
        [NonSerialized]
        private Plane m_plane;

        /// <summary>
        /// Gets and sets location as axis values. This is a dependency property.
        /// </summary>
        [Description("Gets and sets location as axis values. This is a dependency property.")]
        public PointDoubleXYZ LocationAxisValues
        {
            get { return (PointDoubleXYZ)GetValue(LocationAxisValuesProperty); }
            set { SetValue(LocationAxisValuesProperty, value); }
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

        /// <summary>
        /// Location axis value coordinates have been changed by user.
        /// </summary>
        [Description("Location axis value coordinates have been changed by user.")]
        [field: NonSerialized]
        public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser;

        /// <summary>
        /// The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
        public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUser3DEventArgs e);

        /// <summary>
        /// The metadata default is null, but both constructors replace it with a new point, so each
        /// instance has its own location object rather than a shared default.
        /// </summary>
        public static readonly DependencyProperty LocationAxisValuesProperty = DependencyProperty.Register(
           "LocationAxisValues", typeof(PointDoubleXYZ), typeof(Annotation3D), new PropertyMetadata(null, new PropertyChangedCallback(LocationAxisValuesChanged)));

        /// <summary>
        /// Defaults to Primary, the same value the parameterless constructor writes into the field,
        /// so field and property agree before any callback runs.
        /// </summary>
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register(
            "XAxisBinding", typeof(Axis3DBinding), typeof(Annotation3D), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(XAxisBindingChanged)));

        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register(
            "YAxisBinding", typeof(Axis3DBinding), typeof(Annotation3D), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(YAxisBindingChanged)));

        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register(
            "ZAxisBinding", typeof(Axis3DBinding), typeof(Annotation3D), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(ZAxisBindingChanged)));

        /// <summary>
        /// No owner exists here, so UpdateAxesFromOwner returns at once and the axis fields stay
        /// null until an owner is assigned through SetSubNodeOwners.
        /// </summary>
        public Annotation3D() : base()
        {
            m_xAxisBinding = Axis3DBinding.Primary;
            m_yAxisBinding = Axis3DBinding.Primary;
            m_zAxisBinding = Axis3DBinding.Primary;
            Construct();
        }

        /// <summary>
        /// The fields are written before SetCurrentValue. A Secondary value therefore reaches a
        /// callback that finds the field already equal and returns, so construction does not
        /// invalidate the chart or resolve axes twice; Construct then resolves all three.
        /// </summary>
        public Annotation3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
        {
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
            Construct();
        }

        /// <summary>
        /// Creates the location point first and then resolves the axes from the owner.
        /// </summary>
        private void Construct()
        {
            CreateLocationAxisValues();
            UpdateAxesFromOwner();
        }

        /// <summary>
        /// Managed objects are disposed only when disposing is true, but both references are nulled
        /// on every path before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DrawData.DisposeAndNull(ref m_ddTargetProjection);

                if (m_locationAxisValues != null)
                {
                    m_locationAxisValues.Dispose();
                }
            }

            m_ddTargetProjection = null;
            m_locationAxisValues = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts every location at (0, 0, 0) with this annotation as its owner. SetCurrentValue
        /// raises LocationAxisValuesChanged, which sees the field already holds this instance and
        /// returns without invalidating.
        /// </summary>
        private void CreateLocationAxisValues()
        {
            m_locationAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(LocationAxisValuesProperty, m_locationAxisValues);
        }

        /// <summary>
        /// Takes ownership of a new location point. The old point is disposed only when it is a
        /// different object, so setting the same point again keeps it alive. A null value is
        /// replaced with a fresh zero point, so the field holds a point again after this call.
        /// </summary>
        private void SetLocationAxisValues(PointDoubleXYZ value)
        {
            if (m_locationAxisValues != null && m_locationAxisValues != value)
            {
                m_locationAxisValues.Dispose();
            }

            m_locationAxisValues = value;

            if (m_locationAxisValues != null)
                m_locationAxisValues.SetSubNodeOwners(this);
            else
                CreateLocationAxisValues();
        }

        /// <summary>
        /// Does nothing without an owner. Any binding other than Primary selects the secondary axis
        /// of the view.
        /// </summary>
        protected virtual void UpdateAxesFromOwner()
        {
            if (m_owner == null)
            {
                return;
            }

            View3D view = m_owner as View3D;

            if(m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_xAxis = view.m_XAxisPrimary3D;
            }
            else
            {
                m_xAxis = view.m_XAxisSecondary3D;
            }

            if(m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_yAxis = view.m_YAxisPrimary3D;
            }
            else
            {
                m_yAxis = view.m_YAxisSecondary3D;
            }

            if(m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_zAxis = view.m_ZAxisPrimary3D;
            }
            else
            {
                m_zAxis = view.m_ZAxisSecondary3D;
            }
        }

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3D OwnerView
        {
            get
            {
                return m_owner as View3D;
            }
        }

        /// <summary>
        /// With axis-value targets, the drag keeps the target on the camera-facing plane through
        /// its current position, so it follows the mouse at the same depth. With screen targets,
        /// the mouse position is stored directly.
        /// </summary>
        protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.BindableCharting.PointFloat vDownLocationFromTargetRenderCenter)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                View3D view = m_owner as View3D;
                if (CheckIfInvalidRefAndComplain(view))
                {
                    return;
                }

                // Current target converted from axis values to world coordinates, using the view's
                // width, height and depth for the X, Y and Z axes.
                float xvalueToCoord = m_xAxis.ValueToCoordW(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
                float yvalueToCoord = m_yAxis.ValueToCoordW(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
                float zvalueToCoord = m_zAxis.ValueToCoordW(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);
                Vector3 annotationVector = new Vector3(xvalueToCoord, yvalueToCoord, zvalueToCoord);

                view.UpdateAspectRatio();
                Ray mouseRay = view.ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));
                view.UpdateAspectRatio();

                m_rayDirection = new Vector3(mouseRay.Direction.X, mouseRay.Direction.Y, mouseRay.Direction.Z);
                float distanceFromCamera = Vector3.Distance(annotationVector, view.m_camera.m_vLocation);
                m_rayDirection.Normalize();
                m_rayDirection.X *= distanceFromCamera * 1.5f;
                m_rayDirection.Y *= distanceFromCamera * 1.5f;
                m_rayDirection.Z *= distanceFromCamera * 1.5f;

                // The normal points from the camera to the target. For example, a camera at (0, 0,
                // 10) and a target at the origin give the normal (0, 0, -10) and the plane z = 0.
                Vector3 normal = annotationVector - view.m_camera.m_vLocation;
                m_plane = new Plane(annotationVector, normal);

                Vector3 intersection;
                bool isIntersected = m_plane.Intersects(ref mouseRay, out intersection);

                // If the ray misses the plane, for example when it runs parallel to it, the target
                // keeps its previous axis values.
                if (isIntersected)
                {
                    // Intersection converted back from world coordinates to axis values on the
                    // bound axes, then pushed to the dependency properties.
                    m_pnTargetAxisValues.m_dX = m_xAxis.CoordWToValue(intersection.X, view.m_dimensions.m_dWidth);
                    m_pnTargetAxisValues.m_dY = m_yAxis.CoordWToValue(intersection.Y, view.m_dimensions.m_dHeight);
                    m_pnTargetAxisValues.m_dZ = m_zAxis.CoordWToValue(intersection.Z, view.m_dimensions.m_dDepth);
                    m_pnTargetAxisValues.UpdateDPValues();
                }
            }
            else
            {
                m_targetScreenCoord.m_dX = x;
                m_targetScreenCoord.m_dY = y;
                m_targetScreenCoord.UpdateDPValues();
            }
        }

        /// <summary>
        /// After the base handling, and only when the location is held as axis values, copies the
        /// current location into the mouse-down snapshot and publishes it to its dependency
        /// properties.
        /// </summary>
        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();
 
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                m_locationAxisValuesOnMouseDown.m_dX = m_locationAxisValues.m_dX;
                m_locationAxisValuesOnMouseDown.m_dY = m_locationAxisValues.m_dY;
                m_locationAxisValuesOnMouseDown.m_dZ = m_locationAxisValues.m_dZ;
                m_locationAxisValuesOnMouseDown.UpdateDPValues();
            }
        }

        /// <summary>
        /// Only scroll events act, and only the sign of change counts: -120 or -1 both set the sum
        /// to minus one step. The sum is assigned rather than added to, so each notch moves the
        /// target by exactly one step.
        /// </summary>
        protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
            {
                if (change < 0)
                {
                    m_dWheelSum = -m_dWheelChangeStep;
                }
                else
                {
                    m_dWheelSum = m_dWheelChangeStep;
                }

                ApplyWheelChangeOnTarget();
            }
        }

        /// <summary>
        /// Moves the target along the camera ray through the stored mouse position by m_dWheelSum
        /// world units. A positive sum moves it along the ray direction, away from the camera, and
        /// a negative sum moves it back. This works on the target axis values whatever the target
        /// coordinate system is.
        /// </summary>
        protected override void ApplyWheelChangeOnTarget()
        {
            m_rayDirection.Normalize();
            View3D view = m_owner as View3D;
            if (CheckIfInvalidRefAndComplain(view))
            {
                return;
            }

            float xvalueToCoord = m_xAxis.ValueToCoordW(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
            float yvalueToCoord = m_yAxis.ValueToCoordW(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
            float zvalueToCoord = m_zAxis.ValueToCoordW(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

            Ray mouseRay = view.ConvertScreenCoordToRayFromCameraLocation(new Vector2(m_iMouseX, m_iMouseY));
            m_rayDirection = new Vector3(mouseRay.Direction.X, mouseRay.Direction.Y, mouseRay.Direction.Z);

            // Normalizing makes the move as long as the wheel sum. With direction (0, 0, -1) and a
            // sum of 2, the world Z of the target drops by 2 before it is converted back to an
            // axis value.
            m_rayDirection.Normalize();
            float xMovementOnRay = (float)(m_rayDirection.X * m_dWheelSum);
            float yMovementOnRay = (float)(m_rayDirection.Y * m_dWheelSum);
            float zMovementOnRay = (float)(m_rayDirection.Z * m_dWheelSum);

            m_pnTargetAxisValues.m_dX = m_xAxis.CoordWToValue(xvalueToCoord + xMovementOnRay, view.m_dimensions.m_dWidth);
            m_pnTargetAxisValues.m_dY = m_yAxis.CoordWToValue(yvalueToCoord + yMovementOnRay, view.m_dimensions.m_dHeight);
            m_pnTargetAxisValues.m_dZ = m_zAxis.CoordWToValue(zvalueToCoord + zMovementOnRay, view.m_dimensions.m_dDepth);
            m_pnTargetAxisValues.UpdateDPValues();

            // Passes this annotation as relayer, so ChildPropertyChanged keeps the cached
            // crosshair and only forwards the change.
            ChildPropertyChanged(this, this);
        }

        /// <summary>
        /// In 3D, a user adjustment of the location switches it to screen coordinates instead of
        /// editing axis values. GetLocationCoordinate has already cached the projected screen
        /// point, so the annotation stays where it was drawn.
        /// </summary>
        protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            SetCurrentValue(LocationCoordinateSystemProperty, m_locationCoordSystem);
        }

        /// <summary>
        /// Clears the step so a later target update without a new wheel event adds no movement.
        /// </summary>
        protected override void ResetWheelState()
        {
            m_dWheelSum = 0.0;
        }

        /// <summary>
        /// Builds three line segments through the target, each running the full range of one axis,
        /// from the pairs (0,1), (2,3) and (4,5). The owner must be a View3D and the axes must be
        /// resolved, because neither is checked here.
        /// </summary>
        internal override void RebuildTargetCrosshairDrawData()
        {
            View3D view = m_owner as View3D;
            float xvalueToCoord = m_xAxis.ValueToCoordW(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
            float yvalueToCoord = m_yAxis.ValueToCoordW(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
            float zvalueToCoord = m_zAxis.ValueToCoordW(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

            float xMin = m_xAxis.ValueToCoordW(m_xAxis.m_dMinimum, view.m_dimensions.m_dWidth);
            float xMax = m_xAxis.ValueToCoordW(m_xAxis.m_dMaximum, view.m_dimensions.m_dWidth);

            float yMin = m_yAxis.ValueToCoordW(m_yAxis.m_dMinimum, view.m_dimensions.m_dHeight);
            float yMax = m_yAxis.ValueToCoordW(m_yAxis.m_dMaximum, view.m_dimensions.m_dHeight);

            float zMin = m_zAxis.ValueToCoordW(m_zAxis.m_dMinimum, view.m_dimensions.m_dDepth);
            float zMax = m_zAxis.ValueToCoordW(m_zAxis.m_dMaximum, view.m_dimensions.m_dDepth);

            Vector3[] points = new Vector3[6];
            points[0] = new Vector3(xMin, yvalueToCoord, zvalueToCoord);
            points[1] = new Vector3(xMax, yvalueToCoord, zvalueToCoord);
            points[2] = new Vector3(xvalueToCoord, yMin, zvalueToCoord);
            points[3] = new Vector3(xvalueToCoord, yMax, zvalueToCoord);
            points[4] = new Vector3(xvalueToCoord, yvalueToCoord, zMin);
            points[5] = new Vector3(xvalueToCoord, yvalueToCoord, zMax);

            // Disposes any earlier crosshair before replacing it, so only one draw data object is
            // held at a time.
            if (m_ddTargetProjection != null)
            {
                DrawData.DisposeAndNull(ref m_ddTargetProjection);
            }

            // The style's pattern, antialias and other values are cast to the rendering-definition
            // enums. The line optimization is fixed at Hairline whatever the style holds.
            m_ddTargetProjection = view.m_chart.m_rd.MakeLineDrawData3D(points, true,
                                                                       (float)m_lineStyleTargetCrosshair.m_dWidth,
                                                                       LineOptimization.Hairline,
                                                                       (LinePattern)m_lineStyleTargetCrosshair.m_enumPattern,
                                                                       m_lineStyleTargetCrosshair.m_iPatternScale,
                                                                       (LineAntialias)m_lineStyleTargetCrosshair.m_enumAntiAliasing,
                                                                       m_lineStyleTargetCrosshair.m_color,
                                                                       m_lineStyleTargetCrosshair.m_enumJointMitering);
        }

        /// <summary>
        /// With axis-value targets, projects the target's world position through the view camera.
        /// Without an owner it returns (0, 0). Screen targets return the stored point. Only the
        /// target and the view decide the result; the axis range and sweep page arguments play no
        /// part.
        /// </summary>
        internal override PointFloat GetTargetCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
        {
            if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
            {
                if (m_owner == null)
                {
                    return new PointFloat(0f, 0f);
                }

                View3D view = m_owner as View3D;

                float xvalueToCoord = m_xAxis.ValueToCoordW(m_pnTargetAxisValues.m_dX, view.m_dimensions.m_dWidth);
                float yvalueToCoord = m_yAxis.ValueToCoordW(m_pnTargetAxisValues.m_dY, view.m_dimensions.m_dHeight);
                float zvalueToCoord = m_zAxis.ValueToCoordW(m_pnTargetAxisValues.m_dZ, view.m_dimensions.m_dDepth);

                Vector2 screenCoordinate = view.Convert3DWorldCoordToScreenCoord(new Vector3(xvalueToCoord, yvalueToCoord, zvalueToCoord), false);
                return new PointFloat(screenCoordinate.X, screenCoordinate.Y);
            }
            else
            {
                return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
            }
        }

        /// <summary>
        /// Returns the location in screen pixels for each location coordinate system. Any other
        /// system, or AxisValues with an owner that is not a View3DBase, leaves the result at (0,
        /// 0).
        /// </summary>
        internal override PointFloat GetLocationCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
        {
            PointFloat location = new PointFloat();
            location.X = 0;
            location.Y = 0;

            if (m_owner == null)
            {
                return new PointFloat();
            }

            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                if (m_owner is View3DBase)
                {
                    View3DBase view = m_owner as View3DBase;
                    float xvalueToCoord = m_xAxis.ValueToCoordW(m_locationAxisValues.X, view.m_dimensions.m_dWidth);
                    float yvalueToCoord = m_yAxis.ValueToCoordW(m_locationAxisValues.Y, view.m_dimensions.m_dHeight);
                    float zvalueToCoord = m_zAxis.ValueToCoordW(m_locationAxisValues.Z, view.m_dimensions.m_dDepth);

                    // The projected point is also stored in m_pnLocationScreenCoords, so a later
                    // switch to screen coordinates starts from the last drawn position.
                    Vector2 screenCoordinate = view.Convert3DWorldCoordToScreenCoord(new Vector3(xvalueToCoord, yvalueToCoord, zvalueToCoord), false);
                    m_pnLocationScreenCoords.m_dX = screenCoordinate.X;
                    m_pnLocationScreenCoords.m_dY = screenCoordinate.Y;
                    return new PointFloat(screenCoordinate.X, screenCoordinate.Y);
                }
            }
            else if(m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
            {
                location.X = (float) m_pnLocationScreenCoords.m_dX;
                location.Y = (float) m_pnLocationScreenCoords.m_dY;
            }
            else if(m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
            {
                // The location is the target's screen point plus the offset. A target at (200,
                // 150) with offset (20, -30) gives (220, 120).
                location = GetTargetCoordinate(-1, -1);
                location.X += ((float)m_pnLocationRelativeOffset.X);
                location.Y += ((float)m_pnLocationRelativeOffset.Y);
            }

            return location;
        }

        /// <summary>
        /// Raises the event only when a handler is attached. A handler may change CancelRendering,
        /// and that value is copied back to the caller through the ref parameter.
        /// </summary>
        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
        {
            if (LocationAxisValuesChangedByUser != null)
            {
                LocationAxisValuesChangedByUser3DEventArgs args = new LocationAxisValuesChangedByUser3DEventArgs();
                args.Annotation = this;
                args.CancelRendering = cancelRendering;
                args.XValue = m_locationAxisValues.X;
                args.YValue = m_locationAxisValues.Y;
                args.ZValue = m_locationAxisValues.Z;
                LocationAxisValuesChangedByUser(this, args);
                cancelRendering = args.CancelRendering;
            }
        }

        /// <summary>
        /// Discards the cached crosshair before the base class frees its own draw data, so the next
        /// rebuild creates a new one.
        /// </summary>
        internal override void FreeDrawData(FreeDrawDataReason reason = FreeDrawDataReason.None)
        {
            if (m_ddTargetProjection != null)
            {
                DrawData.DisposeAndNull(ref m_ddTargetProjection);
            }

            base.FreeDrawData(reason);
        }

        /// <summary>
        /// A change relayed by the crosshair line style drops the cached crosshair so the next
        /// rebuild uses the new style. Every change is then forwarded with this annotation as
        /// relayer.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags = 0, string param = "")
        {
            if (relayer == m_lineStyleTargetCrosshair)
            {
                DrawData.DisposeAndNull(ref m_ddTargetProjection);
            }

            base.ChildPropertyChanged(this, source, flags, param);
        }

        /// <summary>
        /// When the owner changes, the first draw-data flag is marked dirty, or a two-element array
        /// that starts as all false is allocated. The axes are resolved again whether or not the
        /// owner changed.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool settingWasChanged = base.SetSubNodeOwners(ownerNode);

            if (settingWasChanged)
            {
                if(m_aIsDrawDataDirty != null)
                    m_aIsDrawDataDirty[0] = true;
                else
                    m_aIsDrawDataDirty = new bool[2];
            }
            UpdateAxesFromOwner();
            return settingWasChanged;
        }

        /// <summary>
        /// Returns at once when the incoming point is the one already held, which is the case for
        /// SetCurrentValue calls from CreateLocationAxisValues. Otherwise the annotation takes
        /// ownership, a null value becoming a fresh zero point, and the chart is invalidated.
        /// </summary>
        internal static void LocationAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D annotation = (Annotation3D)d;
            PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;

            if (annotation.m_locationAxisValues == newValue)
                return;

            annotation.SetLocationAxisValues(newValue);
            annotation.InvalidateChart();
        }

        /// <summary>
        /// Repeats the X part of UpdateAxesFromOwner for a single axis. Without a View3D owner,
        /// only the field changes and the axis is resolved later by SetSubNodeOwners. The chart is
        /// invalidated in either case.
        /// </summary>
        internal static void XAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D annotation = (Annotation3D)d;
            Axis3DBinding value = (Axis3DBinding)e.NewValue;

            if (annotation.m_xAxisBinding == value)
                return;

            annotation.m_xAxisBinding = value;

            View3D view = annotation.m_owner as View3D;

            if (view != null)
            {
                if (annotation.m_xAxisBinding == Axis3DBinding.Primary)
                {
                    annotation.m_xAxis = view.m_XAxisPrimary3D;
                }
                else
                {
                    annotation.m_xAxis = view.m_XAxisSecondary3D;
                }
            }

            annotation.InvalidateChart(96u);
        }

        /// <summary>
        /// Does for the Y axis what XAxisBindingChanged does for the X axis, with the same
        /// invalidation flag.
        /// </summary>
        internal static void YAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D annotation = (Annotation3D)d;
            Axis3DBinding value = (Axis3DBinding)e.NewValue;

            if (annotation.m_yAxisBinding == value)
                return;

            annotation.m_yAxisBinding = value;

            View3D view = annotation.m_owner as View3D;

            if (view != null)
            {
                if (annotation.m_yAxisBinding == Axis3DBinding.Primary)
                {
                    annotation.m_yAxis = view.m_YAxisPrimary3D;
                }
                else
                {
                    annotation.m_yAxis = view.m_YAxisSecondary3D;
                }
            }

            annotation.InvalidateChart(96u);
        }

        /// <summary>
        /// Does for the Z axis what XAxisBindingChanged does for the X axis, with the same
        /// invalidation flag.
        /// </summary>
        internal static void ZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Annotation3D annotation = (Annotation3D)d;
            Axis3DBinding value = (Axis3DBinding)e.NewValue;

            if (annotation.m_zAxisBinding == value)
                return;

            annotation.m_zAxisBinding = value;

            View3D view = annotation.m_owner as View3D;

            if (view != null)
            {
                if (annotation.m_zAxisBinding == Axis3DBinding.Primary)
                {
                    annotation.m_zAxis = view.m_ZAxisPrimary3D;
                }
                else
                {
                    annotation.m_zAxis = view.m_ZAxisSecondary3D;
                }
            }

            annotation.InvalidateChart(96u);
        }
    }
}

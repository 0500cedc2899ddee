using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Microsoft.Win32;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using static ElvaRo.WPF.ChartingMVVM.Extensions.Extensions;
using VectorExtensions = ElvaRo.Common.InternalExtensions.InternalExtensions; // the vector helpers Camera3D calls (ToNormalVector3, Normalized, ToVector3)

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Camera in 3D view.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Camera in 3D view.")]
    public class Camera3D : ChartNode
    {
        #region Fields & properties

        // DEFAULTS
        private const OrientationModes m_eDefaultOrientationMode = OrientationModes.ZXY_Extrinsic;

        /// <summary>Update flag passed along when the change does not concern descendants.</summary>
        private const uint UpdateFlagNotDescendant = 0x200000u;
        
        // State variables.
        [NonSerialized]
        internal Matrix matView;
        /// <summary>
        /// Axis that horizontal pointer drags rotate around. LockPointerDeviceHorizRotationAxis
        /// derives it from the current orientation, and SetHoriz_TargetCoordinate may negate it at
        /// drag start. In XYZ_Mixed mode SetViewDirection also uses it as the default up vector.
        /// </summary>
        [NonSerialized]
        private Vector3 vectorUpView;
        /// <summary>
        /// Camera position in world coordinates. UpdateViewOrientationParameters computes it as the
        /// target minus the view direction scaled by m_dViewDistance, and GetLocationAs3DWorldCoord
        /// returns it.
        /// </summary>
        [NonSerialized]
        internal Vector3 relativeViewPos;
        /// <summary>
        /// Projection matrix built by UpdateFOV for the current ProjectionType. Whenever it
        /// changes, matViewProjection has to be recomputed as well.
        /// </summary>
        [NonSerialized]
        internal Matrix matProjection;
        /// <summary>
        /// Orthographic projection whose narrower side is fixed at 200 units. UpdateFOV rebuilds it
        /// on every call, not only in OrthographicLegacy mode.
        /// </summary>
        [NonSerialized]
        internal Matrix matProjectionLegacyOrthographic;
        /// <summary>
        /// Product of matView and matProjectionLegacyOrthographic. Both
        /// UpdateViewOrientationParameters and UpdateFOV refresh it.
        /// </summary>
        [NonSerialized]
        internal Matrix matViewForLegacyOrthographic;
        /// <summary>
        /// While true, UpdateViewOrientationParameters returns at once. SetEulerAngles raises it so
        /// that only the last of its three angle writes rebuilds the view.
        /// </summary>
        [NonSerialized]
        private bool orientationUpdateFromPointerDevice;
        [NonSerialized]
        private float squeezeFactor = 1f;
        /// <summary>
        /// Horizontal aspect factor received from SetViewportScaling. Above 1 the horizontal extent
        /// is widened by this factor; below 1 the vertical extent is divided by it, so the field of
        /// view always spans the narrower side. Zero makes UpdateFOV stop before it builds any
        /// projection.
        /// </summary>
        [NonSerialized]
        private float perspX = 1f;
        [NonSerialized]
        private float perspY = 1f;
        /// <summary>
        /// View times projection, cached for rendering. UpdateViewOrientationParameters and
        /// UpdateFOV both recompute it, so it stays in step whichever of the two ran last.
        /// </summary>
        [NonSerialized]
        internal Matrix matViewProjection;
        /// <summary>
        /// Set after RaiseBadRotationRecoveryMessage reports a degenerate orientation. The next
        /// successful orientation update clears it, so a run of consecutive failures produces a
        /// single warning.
        /// </summary>
        [NonSerialized]
        private bool anglesWereAssignedOverLimitsWarningGiven;
        /// <summary>
        ///   Pointer location where the drag started.
        /// </summary>
        [NonSerialized]
        private Double2 originDragLocation;
        /// <summary>
        ///   Screen drag mouse pointer position
        /// </summary>
        [NonSerialized]
        private Double2 lastPointerLocation;
        /// <summary>
        ///   Timestamp identifying the current drag.
        /// </summary>
        [NonSerialized]
        private uint dragRoutineId;

        /// <summary>
        /// Rotation angles in degrees. Internal paths write them directly and then copy them into
        /// the dependency properties with SetCurrentValue. The setters and SetViewDirection keep
        /// them within the matching minimum and maximum fields.
        /// </summary>
        internal double m_dRotationX = 0;
        internal double m_dRotationZ = 0;
        internal double m_dRotationY = 0;
        /// <summary>
        /// Point the camera looks at and orbits around. AssignTarget replaces null with a fresh
        /// origin point. This camera disposes the instance it holds when a different one replaces
        /// it, and also on Dispose.
        /// </summary>
        internal PointDoubleXYZ m_target;
        internal UserInteractionRotateSnappingOptions m_SnapOptions;
        /// <summary>
        /// Chooses how MathRoutines converts between the three angles and the camera vectors, and
        /// how the drag axis is locked. The OrientationMode getter reads this field directly.
        /// </summary>
        internal OrientationModes m_eOrientationMode = OrientationModes.ZXY_Extrinsic;
        /// <summary>
        /// Field of view in degrees, clamped to 1..90 by both the coerce callback and
        /// FieldOfViewAngle_PropertySet. It spans the narrower viewport side in Perspective and
        /// Orthographic projection.
        /// </summary>
        private double m_dFovAngle = 45;
        /// <summary>
        /// Near and far clip planes, passed to every projection matrix that UpdateFOV builds. They
        /// change through SetNearClipDistance and SetFarClipDistance.
        /// </summary>
        private float m_fNearClipDist = 0.5F;
        private float m_fFarClipDist = 20000;
        /// <summary>
        /// Angle limits in degrees, ±720 by default. Coerce callbacks and setters keep each minimum
        /// at least 0.1 below its maximum. For example, with a maximum of 720 a requested minimum
        /// of 800 becomes 719.9.
        /// </summary>
        internal double m_dRotationXMinimum = -720;
        internal double m_dRotationXMaximum = 720;
        internal double m_dRotationZMinimum = -720;
        internal double m_dRotationZMaximum = 720;
        internal double m_dRotationYMinimum = -720;
        internal double m_dRotationYMaximum = 720;
        /// <summary>
        /// Smallest allowed distance between camera and target, never below 1 after coercion.
        /// Raising it above m_dViewDistance pushes ViewDistance up to match.
        /// </summary>
        internal double m_dMinViewDist = 50;
        /// <summary>
        /// Distance from the target to the camera. When set through ViewDistance it is coerced into
        /// m_dMinViewDist..10000. In Orthographic projection it also fixes the size of the visible
        /// area.
        /// </summary>
        internal double m_dViewDistance = 200;
        /// <summary>
        /// Cached projection type. UpdateFOV branches on it, and SetViewDirection refreshes the
        /// projection whenever it is not Perspective.
        /// </summary>
        internal ProjectionType m_eProjection = ProjectionType.Perspective;

        #endregion

        #region Constructor & destructors

        /// <summary>
        /// Constructs a new Camera3D.
        /// </summary>
        /// <param name="owner">Chart that this node is added to.</param>
        public Camera3D(View3DBase owner)
            : base(owner)
        {
            Initialize();
        }

        /// <summary>
        /// Constructs a new Camera3D.
        /// </summary>
        public Camera3D()
            : base()
        {
            Initialize();
        }

        #endregion

        #region Dispose

        /// <see cref="ChartNode.Dispose"/>
        protected override void Dispose(bool disposing)
        {
            // Child nodes are disposed only on an explicit dispose. The references are cleared in
            // both cases before the base class runs.
            if (disposing)
            {
                if (m_target != null)
                {
                    m_target.Dispose();
                }
                if (m_SnapOptions != null)
                {
                    m_SnapOptions.Dispose();
                }
            }
            m_target = null;
            m_SnapOptions = null;

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// Shared by both constructors. The target must exist before
        /// UpdateViewOrientationParameters reads it. UpdateFOV runs last because the orientation
        /// step multiplies by matProjection, which is still the empty matrix from
        /// InitializeMatsAndVecs until UpdateFOV rebuilds it and recomputes the products.
        /// </summary>
        void Initialize()
        {
            InitializeMatsAndVecs();
            CreateDefaultTarget();
            AssignSnapOptions(null);
            UpdateViewOrientationParameters();
            UpdateFOV();
        }

        /// <summary>
        /// Creates an origin target owned by this camera and publishes it through TargetProperty.
        /// The changed callback then finds the same instance already in m_target and returns
        /// without reassigning it.
        /// </summary>
        void CreateDefaultTarget()
        {
            m_target = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(TargetProperty, m_target);
        }

        /// <summary>
        /// Sets all three rotation angles at once, updating the view only after the last one.
        /// </summary>
        /// <param name="X">Rotation around X axis.</param>
        /// <param name="Y">Rotation around Y axis.</param>
        /// <param name="Z">Rotation around Z axis.</param>
        public void SetEulerAngles(double X, double Y, double Z)
        {
            // Raising the flag makes the X and Y setters skip UpdateViewOrientationParameters,
            // although UpdateView still runs its axis lock and change notification for each of
            // them. The values go into the fields through the setters, not through SetValue.
            orientationUpdateFromPointerDevice = true;
            RotationX_PropertySet(X);
            RotationY_PropertySet(Y);
            // The flag drops before the Z setter, so its UpdateView rebuilds the view once from
            // all three new angles, each already clamped to its limits.
            orientationUpdateFromPointerDevice = false;
            RotationZ_PropertySet(Z);
        }

        #region Class properties changes

        /// <summary>
        /// Gets or sets field of view, perspective angle. This is a dependency property.
        /// </summary>
        [Description("Field of view, that is, perspective angle.")]
        [DefaultValue(typeof(double), "45")]
        public double FieldOfViewAngle
        {
            get
            {
                return (double)GetValue(FieldOfViewAngleProperty);
            }
            set
            {
                SetValue(FieldOfViewAngleProperty, value);
            }
        }

        /// <summary>Camera rotation angle as rotation around X axis (Pitch, Elevation).</summary>
        public double RotationX
        {
            get
            {
                return (double)GetValue(RotationXProperty);
            }
            set
            {
                SetValue(RotationXProperty, value);
            }
        }

        /// <summary>Camera rotation angle minimum limit around X axis (Pitch, Elevation).</summary>
        [Description("Minimum allowed value of RotationX property.")]
        [DefaultValue(typeof(double), "-720")]
        public double RotationXMinimum
        {
            get
            {
                return (double)GetValue(RotationXMinimumProperty);
            }
            set
            {
                SetValue(RotationXMinimumProperty, value);
            }
        }

        /// <summary>Camera rotation angle maximum limit around X axis (Pitch, Elevation).</summary>
        [Description("Maximum allowed value of RotationX property.")]
        [DefaultValue(typeof(double), "720")]
        public double RotationXMaximum
        {
            get
            {
                return (double)GetValue(RotationXMaximumProperty);
            }
            set
            {
                SetValue(RotationXMaximumProperty, value);
            }
        }

        /// <summary>Camera rotation angle around Z axis (Roll, Bank). NOTE: this is camera up direction.</summary>
        [Description("Camera up direction - rotation around Z axis, (Roll, Bank).")]
        [DefaultValue(typeof(double), "0")]
        public double RotationZ
        {
            get
            {
                return (double)GetValue(RotationZProperty);
            }
            set
            {
                SetValue(RotationZProperty, value);
            }
        }

        /// <summary>Camera rotation angle minimum limit around Z axis (Roll, Bank). NOTE: this is camera up direction.</summary>
        [Description("Minimum allowed value of RotationZ property.")]
        [DefaultValue(typeof(double), "-720")]
        public double RotationZMinimum
        {
            get
            {
                return (double)GetValue(RotationZMinimumProperty);
            }
            set
            {
                SetValue(RotationZMinimumProperty, value);
            }
        }

        /// <summary>Camera rotation angle maximum limit around Z axis (Roll, Bank). NOTE: this is camera up direction.</summary>
        [Description("Maximum allowed value of RotationZ property.")]
        [DefaultValue(typeof(double), "720")]
        public double RotationZMaximum
        {
            get
            {
                return (double)GetValue(RotationZMaximumProperty);
            }
            set
            {
                SetValue(RotationZMaximumProperty, value);
            }
        }

        /// <summary>
        /// Camera rotation angle around X axis (Pitch, Elevation).
        /// NOTE: This is perhaps more intuitively called 'elevation' rotation.
        /// </summary>
        [Description("Rotation around X axis, (Pitch, Elevation).")]
        [DefaultValue(typeof(double), "0")]
        public double RotationY
        {
            get
            {
                return (double)GetValue(RotationYProperty);
            }
            set
            {
                SetValue(RotationYProperty, value);
            }
        }

        /// <summary>
        /// Camera rotation angle minimum limit around X axis (Pitch, Elevation).
        /// NOTE: This is perhaps more intuitively called 'elevation' rotation.
        /// </summary>
        [Description("Minimum allowed value of RotationY property.")]
        [DefaultValue(typeof(double), "-720")]
        public double RotationYMinimum
        {
            get
            {
                return (double)GetValue(RotationYMinimumProperty);
            }
            set
            {
                SetValue(RotationYMinimumProperty, value);
            }
        }

        /// <summary>
        /// Camera rotation angle maximum limit around X axis (Pitch, Elevation).
        /// NOTE: This is perhaps more intuitively called 'elevation' rotation.
        /// </summary>
        [Description("Maximum allowed value of RotationY property.")]
        [DefaultValue(typeof(double), "720")]
        public double RotationYMaximum
        {
            get
            {
                return (double)GetValue(RotationYMaximumProperty);
            }
            set
            {
                SetValue(RotationYMaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets minimum View distance. This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum View distance. This is a dependency property.")]
        [DefaultValue(typeof(double), "50")]
        public double MinimumViewDistance
        {
            get
            {
                return (double)GetValue(MinimumViewDistanceProperty);
            }
            set
            {
                SetValue(MinimumViewDistanceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets view distance. This is a dependency property.
        /// </summary>
        [Description("Gets or sets view distance. This is a dependency property.")]
        [DefaultValue(typeof(double), "200")]
        public double ViewDistance
        {
            get
            {
                return (double)GetValue(ViewDistanceProperty);
            }
            set
            {
                SetValue(ViewDistanceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets target 3D world coordinate. Camera is targeted towards this coordinate. This is a dependency property.
        /// </summary>
        [Description("Gets or sets target 3D world coordinate. Camera is targeted towards this coordinate. This is a dependency property.")]
        public PointDoubleXYZ Target
        {
            get { return (PointDoubleXYZ)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }
        /// <summary>
        /// Gets or sets target 3D world coordinate. Camera is targeted towards this coordinate. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register(
                    nameof(Target),
                    typeof(PointDoubleXYZ),
                    typeof(Camera3D),
                    new PropertyMetadata(default(PointDoubleXYZ), TargetProperty_Changed));
        
        /// <summary>
        /// Gets or sets camera projection type. This is a dependency property. 
        /// </summary>
        [Description("Gets or sets camera projection type. This is a dependency property. ")]
        [DefaultValue(ProjectionType.Perspective)]
        public ProjectionType Projection
        {
            get { return (ProjectionType)GetValue(ProjectionProperty); }
            set { SetValue(ProjectionProperty, value); }
        }
        public static readonly DependencyProperty ProjectionProperty =
            DependencyProperty.Register(
                    nameof(Projection),
                    typeof(ProjectionType),
                    typeof(Camera3D),
                    new PropertyMetadata(
                        defaultValue: ProjectionType.Perspective,
                        propertyChangedCallback: ProjectionProperty_Changed));


        /// <summary>
        /// Gets or sets the type of orientation angle definition used in camera orientation.
        /// </summary>
        [Description("Type of orientation angle definition used in camera orientation.")]
        [DefaultValue(m_eDefaultOrientationMode)]
        public OrientationModes OrientationMode
        {
            // Reads the field, not the dependency property. Writes that bypass SetValue, such as
            // the reset to the default mode in UpdateViewParameters, are therefore what callers
            // see here.
            get
            {
                return m_eOrientationMode;
            }
            set
            {
                SetValue(OrientationModeProperty, value);
            }
        }
        /// <summary>
        /// The field-of-view, rotation, limit and distance properties are registered through
        /// RegisterDependencyProperty with their defaults and the matching _Changed and _Coerce
        /// callbacks below.
        /// </summary>
        public static readonly DependencyProperty FieldOfViewAngleProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(FieldOfViewAngle), 45.0, FieldOfViewAngleProperty_Changed, FieldOfViewAngleProperty_Coerce, null);
        public static readonly DependencyProperty RotationXProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationX), 0.0, RotationXProperty_Changed, RotationXProperty_Coerce, null);
        public static readonly DependencyProperty RotationXMinimumProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationXMinimum), -720.0, RotationXMinimumProperty_Changed, RotationXMinimumProperty_Coerce, null);
        public static readonly DependencyProperty RotationXMaximumProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationXMaximum), 720.0, RotationXMaximumProperty_Changed, RotationXMaximumProperty_Coerce, null);
        public static readonly DependencyProperty RotationZProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationZ), 0.0, RotationZProperty_Changed, RotationZProperty_Coerce, null);
        public static readonly DependencyProperty RotationZMinimumProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationZMinimum), -720.0, RotationZMinimumProperty_Changed, RotationZMinimumProperty_Coerce, null);
        public static readonly DependencyProperty RotationZMaximumProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationZMaximum), 720.0, RotationZMaximumProperty_Changed, RotationZMaximumProperty_Coerce, null);
        public static readonly DependencyProperty RotationYProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationY), 0.0, RotationYProperty_Changed, RotationYProperty_Coerce, null);
        public static readonly DependencyProperty RotationYMinimumProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationYMinimum), -720.0, RotationYMinimumProperty_Changed, RotationYMinimumProperty_Coerce, null);
        public static readonly DependencyProperty RotationYMaximumProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(RotationYMaximum), 720.0, RotationYMaximumProperty_Changed, RotationYMaximumProperty_Coerce, null);
        public static readonly DependencyProperty MinimumViewDistanceProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(MinimumViewDistance), 50.0, MinimumViewDistanceProperty_Changed, MinimumViewDistanceProperty_Coerce, null);
        public static readonly DependencyProperty ViewDistanceProperty =
            ChartNode.RegisterDependencyProperty<double, Camera3D>(
                nameof(ViewDistance), 200.0, ViewDistanceProperty_Changed, ViewDistanceProperty_Coerce, null);
        /// <summary>
        /// Registered without a coerce callback, so any OrientationModes value reaches
        /// OrientationModeProperty_Changed.
        /// </summary>
        public static readonly DependencyProperty OrientationModeProperty =
            DependencyProperty.Register(nameof(OrientationMode), typeof(OrientationModes), typeof(Camera3D),
                new PropertyMetadata(m_eDefaultOrientationMode, OrientationModeProperty_Changed));
        /// <summary>
        /// Each changed callback of this form first compares the new value with its backing field.
        /// Internal code that writes the field and then calls SetCurrentValue therefore triggers no
        /// second update. A value arriving through SetValue or a binding goes on to the
        /// _PropertySet method, which clamps it and rebuilds the matrices.
        /// </summary>
        internal static void FieldOfViewAngleProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dFovAngle == newVal) return;
            c.FieldOfViewAngle_PropertySet(newVal);
        }
        internal static void RotationXProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationX == newVal) return;
            c.RotationX_PropertySet(newVal);
        }
        internal static void RotationXMinimumProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationXMinimum == newVal) return;
            c.RotationXMinimum_PropertySet(newVal);
        }
        internal static void RotationXMaximumProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationXMaximum == newVal) return;
            c.RotationXMaximum_PropertySet(newVal);
        }
        internal static void RotationZProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationZ == newVal) return;
            c.RotationZ_PropertySet(newVal);
        }
        internal static void RotationZMinimumProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationZMinimum == newVal) return;
            c.RotationZMinimum_PropertySet(newVal);
        }
        internal static void RotationZMaximumProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationZMaximum == newVal) return;
            c.RotationZMaximum_PropertySet(newVal);
        }
        internal static void RotationYProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationY == newVal) return;
            c.RotationY_PropertySet(newVal);
        }
        internal static void RotationYMinimumProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationYMinimum == newVal) return;
            c.RotationYMinimum_PropertySet(newVal);
        }
        internal static void RotationYMaximumProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dRotationYMaximum == newVal) return;
            c.RotationYMaximum_PropertySet(newVal);
        }
        internal static void MinimumViewDistanceProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dMinViewDist == newVal) return;
            c.MinimumViewDistance_PropertySet(newVal);
        }
        internal static void ViewDistanceProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            double newVal = (double)e.NewValue;
            if (c.m_dViewDistance == newVal) return;
            c.ViewDistance_PropertySet(newVal);
        }
        /// <summary>
        /// A new target is adopted through AssignTarget, which rebuilds the view around it. The
        /// whole chart is then invalidated, since moving the target moves the camera.
        /// </summary>
        internal static void TargetProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            PointDoubleXYZ newVal = (PointDoubleXYZ)e.NewValue;
            if (c.m_target == newVal) return;
            c.AssignTarget(newVal);
            c.InvalidateChart(0u, null);
        }
        /// <summary>
        /// Maps a boolean orthographic switch onto Projection: true selects OrthographicLegacy and
        /// false selects Perspective. Assigning Projection goes through ProjectionProperty_Changed.
        /// The inequality checks avoid writing a value that is already current.
        /// </summary>
        internal static void OrthographicProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            if ((bool)e.NewValue)
            {
                if (c.Projection != ProjectionType.OrthographicLegacy)
                {
                    c.Projection = ProjectionType.OrthographicLegacy;
                }
            }
            else if (c.Projection != ProjectionType.Perspective)
            {
                c.Projection = ProjectionType.Perspective;
            }
        }
        internal static void ProjectionProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            ProjectionType newVal = (ProjectionType)e.NewValue;
            if (c.m_eProjection == newVal) return;
            c.Projection_PropertySet(newVal);
        }
        internal static void OrientationModeProperty_Changed(DependencyObject dpo, DependencyPropertyChangedEventArgs e)
        {
            var c = (Camera3D)dpo;
            OrientationModes newVal = (OrientationModes)e.NewValue;
            if (c.m_eOrientationMode == newVal) return;
            c.OrientationMode_PropertySet(newVal);
        }
        #region property setters
        /// <summary>
        /// Clamps the same way as the coerce callback: 120 becomes 90 and 0.5 becomes 1. Only the
        /// projection is rebuilt, since the field of view does not enter the view matrix.
        /// </summary>
        private void FieldOfViewAngle_PropertySet(double value)
        {
            if (value < 1) value = 1;
            if (value > 90) value = 90;
            m_dFovAngle = value;
            UpdateFOV();
            ChildPropertyChanged(this, this, 0u, "");
        }
        /// <summary>
        /// Applies the limits as the coerce callback does, then rebuilds through UpdateView, which
        /// also relocks the drag axis and raises a change notification. The Y and Z setters follow
        /// the same pattern.
        /// </summary>
        private void RotationX_PropertySet(double value)
        {
            m_dRotationX = value;
            if (m_dRotationX > m_dRotationXMaximum) m_dRotationX = m_dRotationXMaximum;
            if (m_dRotationX < m_dRotationXMinimum) m_dRotationX = m_dRotationXMinimum;
            UpdateView();
        }
        /// <summary>
        /// Keeps the minimum at least 0.1 below the maximum. If the current angle now lies below
        /// the new minimum, the angle is moved up to it and the view is rebuilt; otherwise nothing
        /// is redrawn. Example: maximum 90, angle 10 and a new minimum of 30 give an angle of 30.
        /// </summary>
        private void RotationXMinimum_PropertySet(double value)
        {
            m_dRotationXMinimum = value;
            if (m_dRotationXMinimum > m_dRotationXMaximum - 0.1) m_dRotationXMinimum = m_dRotationXMaximum - 0.1;
            if (m_dRotationX < m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
                UpdateView();
            }
        }
        /// <summary>
        /// Mirror of the minimum setter: the maximum stays at least 0.1 above the minimum, so
        /// minimum 0 and a requested maximum of -5 give 0.1. An angle above the new maximum is
        /// pulled down to it before the view is rebuilt.
        /// </summary>
        private void RotationXMaximum_PropertySet(double value)
        {
            m_dRotationXMaximum = value;
            if (m_dRotationXMaximum < m_dRotationXMinimum + 0.1) m_dRotationXMaximum = m_dRotationXMinimum + 0.1;
            if (m_dRotationX > m_dRotationXMaximum)
            {
                m_dRotationX = m_dRotationXMaximum;
                UpdateView();
            }
        }
        private void RotationZ_PropertySet(double value)
        {
            m_dRotationZ = value;
            if (m_dRotationZ > m_dRotationZMaximum) m_dRotationZ = m_dRotationZMaximum;
            if (m_dRotationZ < m_dRotationZMinimum) m_dRotationZ = m_dRotationZMinimum;
            UpdateView();
        }
        /// <summary>
        /// Same rule as RotationXMinimum_PropertySet, applied to the Z angle and its limits.
        /// </summary>
        private void RotationZMinimum_PropertySet(double value)
        {
            m_dRotationZMinimum = value;
            if (m_dRotationZMinimum > m_dRotationZMaximum - 0.1) m_dRotationZMinimum = m_dRotationZMaximum - 0.1;
            if (m_dRotationZ < m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
                UpdateView();
            }
        }
        /// <summary>
        /// Same rule as RotationXMaximum_PropertySet, applied to the Z angle and its limits.
        /// </summary>
        private void RotationZMaximum_PropertySet(double value)
        {
            m_dRotationZMaximum = value;
            if (m_dRotationZMaximum < m_dRotationZMinimum + 0.1) m_dRotationZMaximum = m_dRotationZMinimum + 0.1;
            if (m_dRotationZ > m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
                UpdateView();
            }
        }
        private void RotationY_PropertySet(double value)
        {
            m_dRotationY = value;
            if (m_dRotationY > m_dRotationYMaximum) m_dRotationY = m_dRotationYMaximum;
            if (m_dRotationY < m_dRotationYMinimum) m_dRotationY = m_dRotationYMinimum;
            UpdateView();
        }
        /// <summary>
        /// Same rule as RotationXMinimum_PropertySet, applied to the Y angle and its limits.
        /// </summary>
        private void RotationYMinimum_PropertySet(double value)
        {
            m_dRotationYMinimum = value;
            if (m_dRotationYMinimum > m_dRotationYMaximum - 0.1) m_dRotationYMinimum = m_dRotationYMaximum - 0.1;
            if (m_dRotationY < m_dRotationYMinimum)
            {
                m_dRotationY = m_dRotationYMinimum;
                UpdateView();
            }
        }
        /// <summary>
        /// Same rule as RotationXMaximum_PropertySet, applied to the Y angle and its limits.
        /// </summary>
        private void RotationYMaximum_PropertySet(double value)
        {
            m_dRotationYMaximum = value;
            if (m_dRotationYMaximum < m_dRotationYMinimum + 0.1) m_dRotationYMaximum = m_dRotationYMinimum + 0.1;
            if (m_dRotationY > m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
                UpdateView();
            }
        }
        /// <summary>
        /// The previous target is disposed only when a different instance replaces it. A coordinate
        /// containing NaN is rejected with ArgumentException. Null is replaced by a new origin
        /// target, and the view is then rebuilt around whichever point is now held.
        /// </summary>
        private void AssignTarget(PointDoubleXYZ value)
        {
            if (m_target != null && m_target != value)
            {
                m_target.Dispose();
            }
            m_target = value;
            if (value != null && (double.IsNaN(value.X) || double.IsNaN(value.Y) || double.IsNaN(value.Z)))
            {
                throw new ArgumentException("Target coordinate must not contain NaN values.");
            }
            if (m_target != null)
            {
                m_target.SetSubNodeOwners(this);
            }
            else
            {
                CreateDefaultTarget();
            }
            UpdateViewOrientationParameters();
        }
        /// <summary>
        /// Adopts the given snapping options and makes this camera their owner; null is replaced by
        /// a new default UserInteractionRotateSnappingOptions. As with the target, the old instance
        /// is disposed only when a different one replaces it.
        /// </summary>
        private void AssignSnapOptions(UserInteractionRotateSnappingOptions value)
        {
            if (m_SnapOptions != null && m_SnapOptions != value)
            {
                m_SnapOptions.Dispose();
            }
            m_SnapOptions = value;
            if (m_SnapOptions != null)
            {
                m_SnapOptions.SetSubNodeOwners(this);
                return;
            }
            m_SnapOptions = new UserInteractionRotateSnappingOptions();
        }
        /// <summary>
        /// The projection type affects only the projection matrix, so UpdateFOV is enough before
        /// notifying.
        /// </summary>
        private void Projection_PropertySet(ProjectionType value)
        {
            m_eProjection = value;
            UpdateFOV();
            ChildPropertyChanged(this, this, 0u, "");
        }
        /// <summary>
        /// When the new minimum exceeds the current distance, assigning ViewDistance runs its
        /// coerce and changed callbacks, which store the larger distance, rebuild the view and
        /// notify. Otherwise only a notification is needed. Example: distance 200 and a new minimum
        /// of 250 give distance 250.
        /// </summary>
        private void MinimumViewDistance_PropertySet(double value)
        {
            m_dMinViewDist = value;
            if (m_dMinViewDist > m_dViewDistance)
            {
                ViewDistance = m_dMinViewDist;
            }
            else
            {
                ChildPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Values below the minimum are raised to it, with an Information message. The distance
        /// moves the camera along its view direction, so the orientation is rebuilt. In
        /// Orthographic projection the visible area changes with it, so the projection is rebuilt
        /// too.
        /// </summary>
        private void ViewDistance_PropertySet(double value)
        {
            if (value < m_dMinViewDist)
            {
                value = m_dMinViewDist;
                HandleChartMessage(
                    MessageSeverity.Information, MessageType.CameraPositioningFailed,
                    "Camera distance to target must be at least as much as MinimumViewDistance property. View distance will be set to minimum.",
                    null, false, null, null);
            }
            m_dViewDistance = value;
            UpdateViewWithFov();
            ChildPropertyChanged(this, this, 0u, "");
        }
        internal void OrientationMode_PropertySet(OrientationModes value)
        {
            if (m_eOrientationMode == value) return;

            m_eOrientationMode = value;

            // The drag axis is relocked under the new mode after the orientation is rebuilt, as
            // the ZXY_Extrinsic lock reads the new view.
            UpdateViewOrientationParameters();
            LockPointerDeviceHorizRotationAxis();
            ChildPropertyChanged(this, this, 0u, "");
        }
        #endregion
        /// <summary>
        /// Rotation coerce callbacks clamp into the current limit fields before the changed
        /// callback sees the value. With limits -720..720, a request of 800 arrives as 720.
        /// </summary>
        internal static object RotationXProperty_Coerce(DependencyObject dpo, object baseValue)
        { 
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value > c.m_dRotationXMaximum) value = c.m_dRotationXMaximum;
            if (value < c.m_dRotationXMinimum) value = c.m_dRotationXMinimum;
            return value;
        }
        /// <summary>
        /// Limit coerce callbacks keep a 0.1 gap from the opposite limit, using the field values at
        /// the time of the call.
        /// </summary>
        internal static object RotationXMinimumProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value > c.m_dRotationXMaximum - 0.1) value = c.m_dRotationXMaximum - 0.1;
            return value;
        }
        internal static object RotationXMaximumProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value < c.m_dRotationXMinimum + 0.1) value = c.m_dRotationXMinimum + 0.1;
            return value;
        }
        internal static object RotationZProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value > c.m_dRotationZMaximum) value = c.m_dRotationZMaximum;
            if (value < c.m_dRotationZMinimum) value = c.m_dRotationZMinimum;
            return value;
        }
        internal static object RotationZMinimumProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value > c.m_dRotationZMaximum - 0.1) value = c.m_dRotationZMaximum - 0.1;
            return value;
        }
        internal static object RotationZMaximumProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value < c.m_dRotationZMinimum + 0.1) value = c.m_dRotationZMinimum + 0.1;
            return value;
        }
        internal static object RotationYProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value > c.m_dRotationYMaximum) value = c.m_dRotationYMaximum;
            if (value < c.m_dRotationYMinimum) value = c.m_dRotationYMinimum;
            return value;
        }
        internal static object RotationYMinimumProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value > c.m_dRotationYMaximum - 0.1) value = c.m_dRotationYMaximum - 0.1;
            return value;
        }
        internal static object RotationYMaximumProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value < c.m_dRotationYMinimum + 0.1) value = c.m_dRotationYMinimum + 0.1;
            return value;
        }
        /// <summary>
        /// Only a lower bound of 1 is applied here. How the minimum relates to ViewDistance is
        /// handled in MinimumViewDistance_PropertySet.
        /// </summary>
        internal static object MinimumViewDistanceProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            double value = (double)baseValue;
            if (value < 1) value = 1;
            return value;
        }
        /// <summary>
        /// Clamps into m_dMinViewDist..10000. With a minimum of 50, a request of 20 becomes 50 and
        /// a request of 20000 becomes 10000.
        /// </summary>
        internal static object ViewDistanceProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            var c = (Camera3D)dpo;
            double value = (double)baseValue;
            if (value < c.m_dMinViewDist) value = c.m_dMinViewDist;
            if (value > 10000) value = 10000;
            return value;
        }
        /// <summary>
        /// Same 1..90 degree range that FieldOfViewAngle_PropertySet enforces.
        /// </summary>
        internal static object FieldOfViewAngleProperty_Coerce(DependencyObject dpo, object baseValue)
        {
            double value = (double)baseValue;
            if (value < 1) value = 1;
            if (value > 90) value = 90;
            return value;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Sets camera's nearClip distance.
        /// </summary>
        /// <param name="nearClipDist">Near clip distance.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetNearClipDistance(float nearClipDist)
        {
            // Stored as given and applied by rebuilding the projection. The notification passes a
            // null property name.
            this.m_fNearClipDist = nearClipDist;
            this.UpdateFOV();
            base.ChildPropertyChanged(this, this, 0u, null);
        }
        /// <summary>
        /// Get camera's nearClip distance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetNearClipDistance()
        {
            return (float)this.m_fNearClipDist;
        }
        /// <summary>
        /// Sets camera's far clip distance.
        /// </summary>
        /// <param name="farClipDist">Far clip distance.</param>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetFarClipDistance(float farClipDist)
        {
            // Like the near clip setter: stored as given, the projection is rebuilt, and the owner
            // is notified.
            this.m_fFarClipDist = farClipDist;
            this.UpdateFOV();
            base.ChildPropertyChanged(this, this, 0u, null);
        }
        /// <summary>
        /// Gets camera's far clip distance.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetFarClipDistance()
        {
            return (float)this.m_fFarClipDist;
        }

        #endregion


        /// <summary>
        /// Used in matching surface locations between screen and world.
        /// </summary>
        /// <param name="distance">Distance from the camera.</param>
        /// <returns>Size of the view area at the given distance.</returns>
        public SizeFloat DistanceToOrthographicViewArea(double distance)
        {
            // Uses the stored aspect factor and field of view, so the result matches the area the
            // Orthographic projection shows at that distance.
            return DistanceToOrthographicViewSize(distance, perspX, m_dFovAngle.DegToRad());
        }
        /// <summary>
        /// Used in matching surface locations between screen and world.
        /// </summary>
        /// <param name="ViewArea">Size of the view area.</param>
        /// <returns>Distance at which the view area is seen.</returns>
        public float OrthographicViewAreaToDistance(SizeFloat ViewArea)
        {
            // Inverse of DistanceToOrthographicViewArea for the current aspect factor and field of
            // view.
            return OrthographicViewAreaToDistance(ViewArea, perspX, m_dFovAngle.DegToRad());
        }

        /// <summary>
        /// The field of view sets the narrower side. Both sides start at 2·distance·tan(fov/2),
        /// then the other side is widened by the aspect ratio. Example: distance 200 and fov 45°
        /// give 2·200·0.4142 ≈ 165.7; aspect 1.5 yields 248.5 × 165.7, and aspect 0.5 yields 165.7
        /// × 331.4.
        /// </summary>
        internal static SizeFloat DistanceToOrthographicViewSize(double distance, double aspectRatio, double fov)
        {
            double width;
            double height = width = 2 * distance * Math.Tan(fov / 2);
            if (aspectRatio < 1)
            {
                height /= aspectRatio;
            }
            else
            {
                width *= aspectRatio;
            }
            return new SizeFloat((float)width, (float)height);
        }

        /// <summary>
        /// Used in matching surface locations between screen and world.
        /// </summary>
        /// <param name="viewArea">Size of the view area.</param>
        /// <param name="aspectRatio">Aspect ratio of the view.</param>
        /// <param name="fov">Field of view in radians.</param>
        /// <returns>Distance at which the view area is seen.</returns>
        public static float OrthographicViewAreaToDistance(SizeFloat viewArea, double aspectRatio, double fov)
        {
            // Inverts DistanceToOrthographicViewSize. The limiting side is chosen by comparing the
            // area's ratio with the aspect ratio. When that side is the wider viewport side, it is
            // first scaled back to the narrow side before solving size/2/tan(fov/2). Example:
            // 248.5 × 165.7 at aspect 1.5 and 45°: the ratio 1.5 is not below 1.5, so the width
            // 248.5 is taken, scaled by 1/1.5 to 165.7, giving 165.7/2/0.4142 ≈ 200.
            double areaRatio = viewArea.Width / viewArea.Height;
            double size = areaRatio < aspectRatio ? viewArea.Height : viewArea.Width;
            if (areaRatio < aspectRatio == aspectRatio < 1)
            {
                size *= aspectRatio < 1 ? aspectRatio : 1 / aspectRatio;
            }
            return (float)(size / 2 / Math.Tan(fov / 2));
        }


        /// <summary>
        /// Camera location as a 3D world coordinate.
        /// </summary>
        /// <returns></returns>
        public PointDouble3D GetLocationAs3DWorldCoord()
        {
            // Returns the position stored by the last orientation update rather than computing a
            // new one.
            return new PointDouble3D(relativeViewPos.X, relativeViewPos.Y, relativeViewPos.Z);
        }


        /// <see cref="ChartNode.OnDeserialized(StreamingContext)"/>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Matrices and vectors are not serialized, so they are rebuilt in the same order as in
            // Initialize: orientation first, then the projection and the products that depend on
            // both.
            InitializeMatsAndVecs();
            UpdateViewOrientationParameters();
            UpdateFOV();
        }

        #region Update stuff

        void InitializeMatsAndVecs()
        {
            // Resets every cached matrix to the default struct value and sets the aspect factors
            // to 1, so UpdateFOV has a non-zero perspX right after construction or
            // deserialization.
            matView = new Matrix();
            matProjection = new Matrix();
            matProjectionLegacyOrthographic = new Matrix();
            matViewForLegacyOrthographic = new Matrix();

            vectorUpView = Vector3.UnitY;
            perspY = 1f;
            perspX = 1f;
            squeezeFactor = 1f;
        }
        #endregion


        /// <summary>
        /// Overridden to handle relative camera unit vector in Internal Chart Rendering World coordinate system.
        /// </summary>
        internal override void ChildPropertyChanged(object parent, object subnode, uint flags, string propertyName)
        {
            // A change reported by the target node moves the camera, so the view is rebuilt before
            // the notification is forwarded. Every notification goes on with
            // UpdateFlagNotDescendant added and with this camera as the parent.
            if (subnode == this.m_target)
            {
                UpdateViewOrientationParameters();
            }
            flags |= UpdateFlagNotDescendant;
            base.ChildPropertyChanged(this, subnode, flags, propertyName);
        }
        internal override bool SetSubNodeOwners(IChartNodeInt newParent)
        {
            // Re-owns the target whenever this camera is re-parented. The result is true if either
            // call reports true.
            bool flag = base.SetSubNodeOwners(newParent);
            if (this.m_target != null)
            {
                flag |= this.m_target.SetSubNodeOwners(this);
            }
            return flag;
        }

        /// <summary>
        /// Gets a string representation of this Camera3D. Currently does not return essential information.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }


        #region Methods

        #region Update methods

        /// <summary>
        /// Calls to this method are dropped unless DEBUG_CAM_LOCATION is defined where they are
        /// made. It overrides the view matrix and its product with the projection until the next
        /// orientation update replaces them. The legacy orthographic product is left as it was.
        /// </summary>
        [Conditional("DEBUG_CAM_LOCATION")]
        internal void SetViewMatrix(object matrix)
        {
            Matrix m = (Matrix)matrix;
            matView = m;
            matViewProjection = matView * matProjection;
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Sets the camera to one of the predefined positions.
        /// </summary>
        /// <param name="predefinedCamera">Predefined camera position.</param>
        public void SetPredefinedCamera(PredefinedCamera predefinedCamera)
        {
            // UpdateViewParameters does not notify the chart itself, so the change is reported
            // here.
            UpdateViewParameters(predefinedCamera);
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Rebuilds view and projection only when one of the three values differs from the stored
        /// ones, so repeated calls with the same viewport cost nothing.
        /// </summary>
        internal void SetViewportScaling(float squeeze, float aspectX, float aspectY)
        {
            if (squeeze != squeezeFactor || aspectX != perspX || aspectY != perspY)
            {
                squeezeFactor = squeeze;
                perspX = aspectX;
                perspY = aspectY;
                UpdateViewWithFov();
            }
        }

        /// <summary>
        /// Writes a preset into the fields, then publishes the values with SetCurrentValue. Each
        /// changed callback finds its field already equal and returns, unless coercion altered the
        /// value. For example, with RotationXMaximum at 45, the Top presets' 90 arrives as 45, so
        /// RotationX_PropertySet(45) runs and rebuilds the view.
        /// </summary>
        internal void UpdateViewParameters(PredefinedCamera predefinedCamera)
        {
            // Every preset is defined in the default orientation mode. The field is written
            // directly, so no change callback runs for it.
            m_eOrientationMode = m_eDefaultOrientationMode;
            switch (predefinedCamera)
            {
                #region Orthos
                // Orthographic presets share view distance 180 and a target at the origin, and
                // differ only in angles. Top and Under use X of 90 and -90, the ZX variants add 90
                // on Z, and Back, Left and Right use Y of 180, 90 and 270.
                case PredefinedCamera.TopOrthographicXZ:
                    {
                        m_dRotationX = 90f;
                        m_dRotationY = 0;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;

                case PredefinedCamera.TopOrthographicZX:
                    {
                        m_dRotationX = 90;
                        m_dRotationY = 0;
                        m_dRotationZ = 90;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;

                case PredefinedCamera.UnderOrthographicXZ:
                    {
                        m_dRotationX = -90f;
                        m_dRotationY = 0;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;

                case PredefinedCamera.UnderOrthographicZX:
                    {
                        m_dRotationX = -90;
                        m_dRotationY = 0;
                        m_dRotationZ = 90;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;

                case PredefinedCamera.FrontOrthographic:
                    {
                        m_dRotationX = 0f;
                        m_dRotationY = 0;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;

                case PredefinedCamera.BackOrthographic:
                    {
                        m_dRotationX = 0f;
                        m_dRotationY = 180;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;

                case PredefinedCamera.LeftOrthographic:
                    {
                        m_dRotationX = 0f;
                        m_dRotationY = 90;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;

                case PredefinedCamera.RightOrthographic:
                    {
                        m_dRotationX = 0f;
                        m_dRotationY = 270;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Orthographic;
                    }
                    break;
                #endregion

                #region Perspectives
                // Perspective presets repeat the orthographic angles, distance and origin target,
                // with Perspective projection.
                case PredefinedCamera.TopPerspectiveXZ:
                    {
                        m_dRotationX = 90f;
                        m_dRotationY = 0;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                case PredefinedCamera.TopPerspectiveZX:
                    {
                        m_dRotationX = 90f;
                        m_dRotationY = 0;
                        m_dRotationZ = 90;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                case PredefinedCamera.UnderPerspectiveXZ:
                    {
                        m_dRotationX = -90f;
                        m_dRotationY = 0;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                case PredefinedCamera.UnderPerspectiveZX:
                    {
                        m_dRotationX = -90;
                        m_dRotationY = 0;
                        m_dRotationZ = 90;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                case PredefinedCamera.FrontPerspective:
                    {
                        m_dRotationX = 0f;
                        m_dRotationY = 0;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                case PredefinedCamera.BackPerspective:
                    {
                        m_dRotationX = 0;
                        m_dRotationY = 180;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                case PredefinedCamera.LeftPerspective:
                    {
                        m_dRotationX = 0;
                        m_dRotationY = 90;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                case PredefinedCamera.RightPerspective:
                    {
                        m_dRotationX = 0;
                        m_dRotationY = 270;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = 0;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;

                // X of 60, distance 300 and a target lowered to Y -20.
                case PredefinedCamera.PiePerspective:
                    {
                        m_dRotationX = 60;
                        m_dRotationY = 0;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 300;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = -20;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;
                #endregion
                // Any other value gives X 20, Y -25, distance 180 and target Y -10, with
                // Perspective projection.
                default:
                    {
                        m_dRotationX = 20.0;
                        m_dRotationY = -25;
                        m_dRotationZ = 0;
                        this.m_dViewDistance = 180f;

                        this.m_target.m_dX = 0;
                        this.m_target.m_dZ = 0;
                        this.m_target.m_dY = -10;
                        this.m_eProjection = ProjectionType.Perspective;
                    }
                    break;
            }
            // SetCurrentValue makes the values visible through the dependency properties without
            // replacing any local value or binding set on them.
            SetCurrentValue(Camera3D.RotationXProperty, m_dRotationX);
            SetCurrentValue(Camera3D.RotationYProperty, m_dRotationY);
            SetCurrentValue(Camera3D.RotationZProperty, m_dRotationZ);
            SetCurrentValue(Camera3D.ViewDistanceProperty, m_dViewDistance);

            // The target coordinates were written to the target node's fields, so they are
            // published to its own dependency properties the same way.
            m_target.SetCurrentValue(PointDoubleXYZ.XProperty, m_target.m_dX);
            m_target.SetCurrentValue(PointDoubleXYZ.YProperty, m_target.m_dY);
            m_target.SetCurrentValue(PointDoubleXYZ.ZProperty, m_target.m_dZ);
            SetCurrentValue(Camera3D.ProjectionProperty, m_eProjection);

            // The projection is rebuilt before the orientation. UpdateViewOrientationParameters
            // then forms the view-projection products with the new projection, not the previous
            // one. The drag axis is locked last, from the new view.
            UpdateFOV();
            UpdateViewOrientationParameters();
            LockPointerDeviceHorizRotationAxis();
        }

        void UpdateView()
        {
            // 1) set fixed orientation
            UpdateViewOrientationParameters();

            // 2) update mouse lock axis
            LockPointerDeviceHorizRotationAxis();

            // Notifies the owner after both steps. ChildPropertyChanged adds
            // UpdateFlagNotDescendant to whatever flags it is given.
            ChildPropertyChanged(this, this, UpdateFlagNotDescendant, "");
        }


        /// <summary>Lock (snap) rotation axis currently known to be horizontal.</summary>
        public void LockPointerDeviceHorizRotationAxis()
        {
            // In XYZ_Mixed the axis is recomputed from the three angles and the direction output
            // is discarded. In ZXY_Extrinsic it is the camera up axis read from Column2 of the
            // view matrix, passed through SolveNearestUnitAxis. The view must already be current,
            // which is why callers run UpdateViewOrientationParameters first.
            var relV = CamToTarget();
            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    {
                        MathRoutines.AnglesToCameraVectors(OrientationModes.XYZ_Mixed, new double[] {m_dRotationX.DegToRad(), m_dRotationY.DegToRad(),
                            m_dRotationZ.DegToRad()}, out _, out Vector3 vectorUpView);
                        this.vectorUpView = vectorUpView;
                        return;
                    }
                case OrientationModes.ZXY_Extrinsic:
                    {
                        var vectorUp_interm = MathRoutines.SolveNearestUnitAxis(VectorExtensions.ToNormalVector3(relV.Column2));
                        this.vectorUpView = vectorUp_interm;
                        return;
                    }
                // An unrecognized mode leaves the previous axis in place and only writes a debug
                // line.
                default:
                    ElvaRo.WPF.ChartingMVVM.Debug.DiagnosticOutputs.WriteLineDebug("Camera orientation mode unrecognized.");
                    return;
            }
        }
        /// <summary>
        /// Returns the cached view matrix. In a LookAtLH matrix the first three entries of Column1,
        /// Column2 and Column3 are the camera's right, up and forward axes, which is how the drag
        /// code reads them.
        /// </summary>
        Matrix CamToTarget()
        {
            return matView;
        }

        #endregion

        #region Pointer position update ("drag")

        /// <summary>
        /// Begins a drag: both pointer positions start at the press point, and tstamp becomes the
        /// id that later moves must match.
        /// </summary>
        internal void SetHoriz_TargetCoordinate(Double2 newPointerLocation, uint tstamp)
        {
            ElvaRo.WPF.ChartingMVVM.Debug.DiagnosticOutputs.WriteFormatDebug("Setop drag detected. Pointer relative coordinate is {0}, {1}.", new object[] { newPointerLocation.X, newPointerLocation.Y });

            lastPointerLocation = newPointerLocation;
            originDragLocation = newPointerLocation;
            dragRoutineId = tstamp;

            // The drag axis is negated when it lies more than 110° from the camera's current up
            // axis. This reverses the turning sense of horizontal drags for a camera that is
            // upside down relative to that axis.
            double upAngle = VectorExtensions.AngleDegToVector(CameraUpAsVector(), (Vector3)CamToTarget().Column2);
            vectorUpView *= (float)(upAngle > 110 ? -1 : 1);
        }

        internal void EndPointerDrag()
        {
        }

        /// <summary>
        /// Applies one pointer move of a drag; a timestamp from another drag returns true without
        /// moving anything. The delta is taken against the previous move, not the drag origin, so
        /// each call adds only the movement since the last one. Horizontal movement turns around
        /// the drag axis and vertical movement around the camera's right axis, with the pointer
        /// delta passed directly as the angle in radians to Quaternion.RotationAxis.
        /// </summary>
        internal bool SetHoriz_TargetCoordinateAfterDrag(Double2 newPointerLocation, uint timestamp)
        {
            if (timestamp != dragRoutineId) return true;

            Matrix m = CamToTarget();
            Double2 relLoc = newPointerLocation - lastPointerLocation;
            lastPointerLocation = newPointerLocation;
            float mouseDeltaX = (float)relLoc.X;
            float mouseDeltaY = (float)relLoc.Y;

            Vector3 vecUpNrm = CameraUpAsVector();
            Vector3 camRightVec_target = (Vector3)m.Column1;
            // Forward axis scaled to the view distance. Only its direction matters, since the
            // rotated vector is normalized below.
            Vector3 dirCam = VectorExtensions.ToNormalVector3(m.Column3) * (float)m_dViewDistance;

            // Camera up axis, rotated with the same quaternion so it becomes the new up vector.
            Vector3 dirTarget = (Vector3)m.Column2;

            // Orbit rotation around original target OYZ plane transferred to the new target.
            Quaternion qYtr = Quaternion.RotationAxis(camRightVec_target, mouseDeltaY);
            // GY world view back.
            Quaternion qXtr = Quaternion.RotationAxis(vecUpNrm, mouseDeltaX) * qYtr;

            // New view direction.
            Vector3 _m1 = VectorExtensions.Normalized(Vector3.Transform(dirCam, qXtr));
            // New camera up vector.
            Vector3 _m2 = Vector3.Transform(dirTarget, qXtr);


            switch (m_eOrientationMode)
            {
                #region XYZ_Mixed

                // XYZ_Mixed keeps the locked axis as up, flipped when the rotated up has turned
                // more than 90° away from it. The move is refused when that up is parallel to the
                // new direction, because no orientation can be derived from two parallel vectors.
                case OrientationModes.XYZ_Mixed:
                    {
                        double mmmmL = VectorExtensions.AngleDegToVector(_m2, vecUpNrm);
                        _m2 = vecUpNrm * (float)(mmmmL > 90 ? -1 : 1);

                        if (VectorExtensions.IsParallelTo(_m2, _m1))
                        {
                            RaiseBadRotationRecoveryMessage("XYZ. View direction is parallel to target up vector.");
                            return false;
                        }
                        return SetViewDirection(_m1, _m2);
                    }


                #endregion

                #region ZXY_Extrinsic

                // ZXY_Extrinsic takes the rotated camera up as it is.
                case OrientationModes.ZXY_Extrinsic:
                    {
                        return SetViewDirection(_m1, _m2);
                    }

                #endregion

                default:
                    throw new ChartException(this, MessageType.InvalidPropertySetting, "Camera orientation mode unrecognized.", true);
            }
        }

        /// <summary>
        /// Camera's up direction.
        /// </summary>
        /// <returns>Camera's relative up direction vector.</returns>
        [DebuggerStepThrough]
        private Vector3 CameraUpAsVector()
        {
            return vectorUpView;
        }

        #endregion

        /// <summary>
        /// Places the camera at a world location looking at target. direction is target minus
        /// location, so its length is the view distance. If that length is below m_dMinViewDist,
        /// the camera stays put and the target is pushed out along the direction: location (0,0,0),
        /// target (0,0,10) and minimum 50 give target (0,0,50). A zero up lets SetViewDirection
        /// choose one.
        /// </summary>
        internal void SetCameraLocation(Vector3 location, Vector3 target, Vector3 up = default)
        {
            m_target.SetValues(target.X, target.Y, target.Z);
            Vector3 direction = -(location - target);
            float distance = direction.Length();
            if (distance < m_dMinViewDist)
            {
                HandleChartMessage(MessageSeverity.Information, MessageType.CameraPositioningFailed,
                    string.Format("Camera distance to target must be at least {0}, was {1}. Target will be moved accordingly.", m_dMinViewDist, distance),
                    null, false, null, null);
                distance = (float)m_dMinViewDist;
                target = location + VectorExtensions.Normalized(direction) * distance;
                m_target.SetValues(target.X, target.Y, target.Z);
            }
            m_dViewDistance = distance;
            // The field is written first, so ViewDistanceProperty_Changed finds it equal and does
            // not rebuild the view a second time. A distance above 10000 is still coerced and then
            // applied through the callback.
            SetCurrentValue(ViewDistanceProperty, m_dViewDistance);
            SetViewDirection(direction, up);
        }

        /// <summary>
        /// Turns a direction and an up vector into the three angles with
        /// MathRoutines.CameraVectorsToAngles, clamps them to their limits, publishes them and
        /// rebuilds the view. Returns false when the orientation update had to substitute an up
        /// vector.
        /// </summary>
        internal bool SetViewDirection(Vector3 direction, Vector3 up = default)
        {
            // A zero up defaults to the locked drag axis in XYZ_Mixed and to the current camera up
            // axis otherwise.
            if (up.IsZero)
            {
                up = m_eOrientationMode == OrientationModes.XYZ_Mixed ? vectorUpView : VectorExtensions.ToNormalVector3(matView.Column2);
            }
            double[] angles = MathRoutines.CameraVectorsToAngles(m_eOrientationMode, direction, up);
            m_dRotationX = angles[0].RadToDeg();
            m_dRotationY = angles[1].RadToDeg();
            m_dRotationZ = angles[2].RadToDeg();
            // Clamped the same way as the coerce callbacks, so the SetCurrentValue calls that
            // follow find equal fields and do no extra work.
            if (m_dRotationX > m_dRotationXMaximum) m_dRotationX = m_dRotationXMaximum;
            if (m_dRotationX < m_dRotationXMinimum) m_dRotationX = m_dRotationXMinimum;
            if (m_dRotationY > m_dRotationYMaximum) m_dRotationY = m_dRotationYMaximum;
            if (m_dRotationY < m_dRotationYMinimum) m_dRotationY = m_dRotationYMinimum;
            if (m_dRotationZ > m_dRotationZMaximum) m_dRotationZ = m_dRotationZMaximum;
            if (m_dRotationZ < m_dRotationZMinimum) m_dRotationZ = m_dRotationZMinimum;
            SetCurrentValue(RotationXProperty, m_dRotationX);
            SetCurrentValue(RotationYProperty, m_dRotationY);
            SetCurrentValue(RotationZProperty, m_dRotationZ);
            bool success = UpdateViewOrientationParameters();
            // The Orthographic view size depends on m_dViewDistance, which SetCameraLocation may
            // just have changed, so non-perspective projections are rebuilt here.
            if (m_eProjection != ProjectionType.Perspective)
            {
                UpdateFOV();
            }
            ChildPropertyChanged(this, this, 0u, "");
            return success;
        }

        /// <summary>
        /// Central view rebuild. It converts the angles to a direction and up vector, places the
        /// camera m_dViewDistance behind the target along that direction, and builds a left-handed
        /// look-at matrix. Example: target (0,-10,0) and distance 180 give relativeViewPos =
        /// (0,-10,0) − 180·dirVec. Returns true when the look-at basis was usable.
        /// </summary>
        bool UpdateViewOrientationParameters()
        {
            // Suspended during SetEulerAngles: no matrix changes and false is returned.
            if (orientationUpdateFromPointerDevice) return false;

            bool success = false;
            double rotY = m_dRotationY.DegToRad();
            double rotX = m_dRotationX.DegToRad();
            double rotZ = m_dRotationZ.DegToRad();
            Vector3 target = VectorExtensions.ToVector3(m_target);
            MathRoutines.AnglesToCameraVectors(m_eOrientationMode, new double[] { rotX, rotY, rotZ }, out Vector3 dirVec, out Vector3 vecUp);
            Vector3 offset = dirVec * (float)(-m_dViewDistance);
            relativeViewPos = offset + target;

            Matrix matView = Matrix.LookAtLH(relativeViewPos, target, vecUp);

            // A squared column length below 0.5 means LookAtLH produced a collapsed basis, as when
            // the up vector is parallel to the view direction and their cross product vanishes. Up
            // is then replaced by the cross product of ±Z with the direction. The sign switches
            // when the Y angle, brought into the first full circle, passes π, and a warning is
            // raised once.
            if (matView.Column2.LengthSquared() < RelViewPosLenThreshold || matView.Column1.LengthSquared() < RelViewPosLenThreshold)
            {
                Vector3 camUp = VectorExtensions.Normalized(Vector3.Cross(
                    (float)(MathRoutines.AngleRadInFirstFullCircle(rotY) > Math.PI ? -1 : 1) * Vector3.UnitZ, dirVec));
                matView = Matrix.LookAtLH(relativeViewPos, target, camUp);
                RaiseBadRotationRecoveryMessage("Camera inside up vector's non-zero radius. Up vector changed.");
                success = false;
            }
            else
            {
                anglesWereAssignedOverLimitsWarningGiven = false;
                success = true;
            }
            // Both products use the projection matrices cached at this moment. UpdateFOV
            // recomputes them too, so whichever of the two runs last leaves them consistent.
            this.matView = matView;
            matViewProjection = this.matView * matProjection;
            matViewForLegacyOrthographic = this.matView * matProjectionLegacyOrthographic;
            return success;
        }

        /// <summary>
        /// Warns the chart once per failure streak, and only when the camera belongs to a chart.
        /// The text lists the current angles and, outside XYZ_Mixed, adds an extra clause about the
        /// mode.
        /// </summary>
        void RaiseBadRotationRecoveryMessage(string extraInfo)
        {
            if (!anglesWereAssignedOverLimitsWarningGiven && this.m_chart != null)
            {
                string str = ((m_eOrientationMode != OrientationModes.XYZ_Mixed) ? ", will automatically turn to ZXY_Extrinsic mode" : "");
                string message = string.Format(
                    "Automatic rotation angle changed to avoid a singularity in vertical axis {0},{1},{2}{3}. \r\n{4}",
                    new object[] { m_dRotationX, m_dRotationY, m_dRotationZ, str, extraInfo });
                this.m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.ProblematicCameraOrientation, this, message, null, false, null);
                anglesWereAssignedOverLimitsWarningGiven = true;
            }
        }


        /// <summary>
        /// Updates 3D rendering projection and view settings aka camera parameters.
        /// </summary>
        /// <returns>Does calculations were okay.</returns>
        internal bool UpdateViewWithFov()
        {
            // Orientation first, then projection, so the products end up using both the new view
            // and the new projection. The returned flag reflects the orientation step only.
            bool success = UpdateViewOrientationParameters();
            UpdateFOV();
            return success;
        }

        void UpdateFOV()
        {
            // A zero aspect factor would divide by zero in the branches below, so the error is
            // reported and every cached matrix keeps its previous value.
            if (perspX == 0)
            {
                ElvaRo.WPF.ChartingMVVM.Debug.DiagnosticOutputs.WriteLineDebug("x pers. projection divisor == zero. matric invalid. !!>");
                HandleChartMessage(MessageSeverity.RecoverableError, MessageType.DrawingOfImageFailed,
                    "There was there was an error causing that 3D View could not be computed. View will be of favor reset.",
                    null, false, null, null);
                return;
            }

            // The Orthographic box equals the area a perspective camera with the same field of
            // view sees at m_dViewDistance, so the scale at the target plane matches between the
            // two projections. Example: distance 200, 45° and aspect 1.5 give a 248.5 × 165.7 box.
            if (m_eProjection == ProjectionType.Orthographic)
            {
                float fV = perspX;
                SizeFloat sfV = DistanceToOrthographicViewSize(m_dViewDistance, fV, m_dFovAngle.DegToRad());
                matProjection = Matrix.OrthoLH(sfV.Width, sfV.Height, m_fNearClipDist, m_fFarClipDist);
            }
            else if (m_eProjection == ProjectionType.OrthographicLegacy)
            {
                // OrthographicLegacy fixes the narrower side at 200 units and scales the other by
                // the aspect factor, independent of distance. For example, perspX 2 gives 400 ×
                // 200 and perspX 0.5 gives 200 × 400.
                if (perspX < 1)
                {
                    matProjection = Matrix.OrthoLH(fOrthographicLegacyBoundaryConstraint,
                        fOrthographicLegacyBoundaryConstraint / perspX, m_fNearClipDist, m_fFarClipDist);
                }
                else
                {
                    matProjection = Matrix.OrthoLH(fOrthographicLegacyBoundaryConstraint * perspX,
                        fOrthographicLegacyBoundaryConstraint, m_fNearClipDist, m_fFarClipDist);
                }
            }
            else if (m_eProjection == ProjectionType.Perspective)
            {
                // The field of view spans the narrower side. For perspX 2 and 45°, 1/tan(22.5°) ≈
                // 2.414 becomes ff (vertical) and f becomes 1.207. With near 0.5, the near-plane
                // half extents are then 0.414 wide and 0.207 high. For perspX below 1 the roles
                // swap and the vertical extent grows instead.
                float fovy = (float)MathRoutines.DegreesAsRadians(m_dFovAngle);

                float f, ff;
                if (perspX < 1)
                {
                    f = (float)(1.0 / System.Math.Tan(fovy * 0.5f));
                    ff = f * perspX;
                }
                else
                {
                    ff = (float)(1.0 / System.Math.Tan(fovy * 0.5f));
                    f = ff / perspX;
                }

                float scaleX = m_fNearClipDist / f;
                float scaleY = m_fNearClipDist / ff;
                float left = -scaleX, top = scaleY, right = scaleX, bottom = -scaleY;
                matProjection = Matrix.PerspectiveOffCenterLH(
                    left,
                    right,
                    bottom,
                    top,
                    m_fNearClipDist,
                    m_fFarClipDist);
            }
            else
            {
                throw new ChartException(this, MessageType.MissingImplementation, "Camera projection mode unrecognized.", true);
            }
            // The product is refreshed here because the projection may have changed while the view
            // stayed the same.
            matViewProjection = matView * matProjection;

            // Rebuilt on every call regardless of projection type, so matViewForLegacyOrthographic
            // always follows the viewport aspect.
            if (perspX < 1)
                matProjectionLegacyOrthographic = Matrix.OrthoLH(200f, 200f / perspX, m_fNearClipDist, m_fFarClipDist);
            else
                matProjectionLegacyOrthographic = Matrix.OrthoLH(200f * perspX, 200f, m_fNearClipDist, m_fFarClipDist);

            matViewForLegacyOrthographic = matView * matProjectionLegacyOrthographic;
        }

        #endregion

        /// <summary>
        /// Freezable clone factory. The new instance runs Initialize in its constructor before
        /// ClonePrivates copies state into it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Camera3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // Copies the source's cached view, position, projection and view-projection. The
            // remaining cached values are those the new instance set up in Initialize.
            base.ClonePrivates(sourceFreezable);
            Camera3D source = sourceFreezable as Camera3D;
            matView = source.matView;
            relativeViewPos = source.relativeViewPos;
            matProjection = source.matProjection;
            matViewProjection = source.matViewProjection;
        }


        #region Fields & Properties

        /// <summary>
        /// Squared-length threshold for the degenerate look-at check in
        /// UpdateViewOrientationParameters.
        /// </summary>
        [NonSerialized]
        private static readonly float RelViewPosLenThreshold = 0.5f;
        /// <summary>Quantity for orthographic camera matrix to generate correct scale for surfaces.</summary>
        [NonSerialized]
        private static readonly float fOrthographicLegacyBoundaryConstraint = 200f;
        #endregion
    }
}

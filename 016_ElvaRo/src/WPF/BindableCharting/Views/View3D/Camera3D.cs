/*
 * Keeps a 3D chart camera's angles, distance, target and projection as WPF dependency properties
 * mirrored in plain fields, and turns them into SharpDX view, projection and combined matrices for
 * rendering. A public property set passes through a coerce callback that clamps the value, then a
 * change callback that stops if the field already holds it and otherwise calls a private Set
 * method, which clamps again, stores the field and rebuilds matrices. Internal paths such as
 * pointer drags, SetCamLocation and predefined cameras run the other way: they write the fields
 * first and push them back with SetCurrentValue, so the change callbacks find equal values and
 * return. A view rebuild refreshes both combined matrices, and the projection depends on distance,
 * field of view and margin aspect ratio, so it is rebuilt when those change. Changes are announced
 * upward through ChildPropertyChanged.
 */
using System;
using System.Linq;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using System.Windows;
using System.Security;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Diag;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Runtime-only matrix, aspect and drag state is marked NonSerialized and restored by
    /// OnDeserialized, while angles, bounds, distances and the target are kept in plain fields that
    /// are serialized.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Camera in 3D view.")]
    public class Camera3D : ChartNode
    {
        /// <summary>
        /// Each rotation angle and its two bounds are registered with a default, a change callback
        /// that forwards to the matching private Set method, and a coerce callback that clamps
        /// against the plain fields; the defaults 0, -720 and 720 match the initial field values
        /// below.
        /// </summary>
        public static readonly DependencyProperty RotationXProperty = RegisterDependencyProperty<double, Camera3D>("RotationX", 0d, new PropertyChangedCallback(RotationXChanged), new CoerceValueDelegate(CoerceRotationX));
        public static readonly DependencyProperty RotationXMinimumProperty = RegisterDependencyProperty<double, Camera3D>("RotationXMinimum", -720d, new PropertyChangedCallback(RotationXMinimumChanged), new CoerceValueDelegate(CoerceRotationXMinimum));
        public static readonly DependencyProperty RotationXMaximumProperty = RegisterDependencyProperty<double, Camera3D>("RotationXMaximum", 720d, new PropertyChangedCallback(RotationXMaximumChanged), new CoerceValueDelegate(CoerceRotationXMaximum));
        public static readonly DependencyProperty RotationZProperty = RegisterDependencyProperty<double, Camera3D>("RotationZ", 0d, new PropertyChangedCallback(RotationZChanged), new CoerceValueDelegate(CoerceRotationZ));
        public static readonly DependencyProperty RotationZMinimumProperty = RegisterDependencyProperty<double, Camera3D>("RotationZMinimum", -720d, new PropertyChangedCallback(RotationZMinimumChanged), new CoerceValueDelegate(CoerceRotationZMinimum));
        public static readonly DependencyProperty RotationZMaximumProperty = RegisterDependencyProperty<double, Camera3D>("RotationZMaximum", 720d, new PropertyChangedCallback(RotationZMaximumChanged), new CoerceValueDelegate(CoerceRotationZMaximum));
        public static readonly DependencyProperty RotationYProperty = RegisterDependencyProperty<double, Camera3D>("RotationY", 0d, new PropertyChangedCallback(RotationYChanged), new CoerceValueDelegate(CoerceRotationY));
        public static readonly DependencyProperty RotationYMinimumProperty = RegisterDependencyProperty<double, Camera3D>("RotationYMinimum", -720d, new PropertyChangedCallback(RotationYMinimumChanged), new CoerceValueDelegate(CoerceRotationYMinimum));
        public static readonly DependencyProperty RotationYMaximumProperty = RegisterDependencyProperty<double, Camera3D>("RotationYMaximum", 720d, new PropertyChangedCallback(RotationYMaximumChanged), new CoerceValueDelegate(CoerceRotationYMaximum));
        /// <summary>
        /// MinimumViewDistance defaults to 50 and ViewDistance to 200, matching m_dMinViewDist and
        /// m_dViewDistance; coercion keeps the minimum at least 1 and the distance between that
        /// minimum and 10000.
        /// </summary>
        public static readonly DependencyProperty MinimumViewDistanceProperty = RegisterDependencyProperty<double, Camera3D>("MinimumViewDistance", 50d, new PropertyChangedCallback(MinimumViewDistanceChanged), new CoerceValueDelegate(CoerceMinimumViewDistance));
        public static readonly DependencyProperty ViewDistanceProperty = RegisterDependencyProperty<double, Camera3D>("ViewDistance", 200d, new PropertyChangedCallback(ViewDistanceChanged), new CoerceValueDelegate(CoerceViewDistance));
        /// <summary>
        /// Field of view is coerced into 1 to 90 degrees, the same range SetFieldOfViewAngle
        /// enforces on its own.
        /// </summary>
        public static readonly DependencyProperty FieldOfViewAngleProperty = RegisterDependencyProperty<double, Camera3D>("FieldOfViewAngle", 45d, new PropertyChangedCallback(FieldOfViewAngleChanged), new CoerceValueDelegate(CoerceFieldOfViewAngle));
        /// <summary>
        /// Registered with a null default; both constructors replace it at once through
        /// CreateTarget, so a constructed camera holds a point at the origin.
        /// </summary>
        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register("Target", typeof(PointDoubleXYZ), typeof(Camera3D), new PropertyMetadata(null, new PropertyChangedCallback(TargetChanged)));
        /// <summary>
        /// Projection and OrientationMode have no coerce callback; their change callbacks return
        /// early when the field already equals the new value.
        /// </summary>
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(ProjectionType), typeof(Camera3D), new PropertyMetadata(ProjectionType.Perspective, new PropertyChangedCallback(ProjectionChanged)));
        public static readonly DependencyProperty OrientationModeProperty = DependencyProperty.Register("OrientationMode", typeof(OrientationModes), typeof(Camera3D), new PropertyMetadata(eDefaultOrientationMode, new PropertyChangedCallback(OrientationModeChanged)));



        //Local copy of objects that are used in this faster than WPF DependencyProperty subsystem
        //For efficiency, don't try to protect these from uncontrolled access
        [NonSerialized]
        internal SharpDX.Matrix m_viewMtx;
        [NonSerialized]
        static readonly float m_fBadLenLimit = 0.5f;   //Limit for minimum length for the view matrix direction and up vectors. Lengths must be at least this long, just below unit length vectors that have 0.707f on all axes.
        /// <summary>
        /// Axis used for the horizontal part of a pointer drag. LockPointerDeviceHorizRotationAxis
        /// recomputes it from the current orientation and StartRotate may negate it; it is UnitY
        /// until the first recompute and again after SetDefaultValues.
        /// </summary>
        [NonSerialized]
        SharpDX.Vector3 m_v3HorizRotateAxis = SharpDX.Vector3.UnitY;

        /// <summary>
        /// World-space camera position written by RebuildViewMatrix as target minus direction times
        /// view distance, and returned by GetLocationAs3DWorldCoord.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Vector3 m_vLocation;

        const OrientationModes eDefaultOrientationMode = OrientationModes.ZXY_Extrinsic; // For backwards compatibility go with angle definitions without singularity for quite a while.

        /// <summary>
        /// Plain copy of the orientation mode. The OrientationMode getter returns this field rather
        /// than the dependency property, so direct writes here, as in
        /// SetPredefinedCameraWithoutRefresh, are what callers read back.
        /// </summary>
        internal OrientationModes m_eOrientationMode = eDefaultOrientationMode;

        /// <summary>
        /// Field of view in degrees, kept in 1 to 90 by SetFieldOfViewAngle and converted to
        /// radians by the projection rebuild and the orthographic size conversions.
        /// </summary>
        double m_dFovAngle = 45.0;
        /// <summary>
        /// Projection matrix built by RebuildProjectionMatrix; it is all zero from SetDefaultValues
        /// until that method completes once.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_projectionMtx;
        /// <summary>
        /// Orthographic projection for the orientation arrows, sized from a 200-unit side and the
        /// margin aspect ratio whatever the camera's own projection type is.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_orthoProjMatrixForOrientationArrows;
        /// <summary>
        /// View matrix times the arrow projection; both matrix rebuilds refresh it, so it follows
        /// rotations as well as aspect changes.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_orthoViewAndProjMatrixForOrientationArrows;
        /// <summary>
        /// View matrix times projection matrix, in that order; each rebuild of either matrix
        /// reassigns it afterwards.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_viewAndProjMtx;
        /// <summary>
        /// Side length used by OrthographicLegacy projection and the arrow projection: one side
        /// stays 200 and the other is scaled by the margin aspect ratio.
        /// </summary>
        [NonSerialized]
        static readonly float m_fOrthoWorldSize = 200f;  //Orthographic camera cube side length
        /// <summary>
        /// Evaluates to 0.01 * 200 / 3, about 0.667.
        /// </summary>
        [NonSerialized]
        private static readonly float m_fOrthoCamDistanceFactor = 0.01f * m_fOrthoWorldSize / 3f; // Factor for distance from origin when using orthographic camera. 

        /// <summary>
        /// Neither clip distance is checked; SetNearClipDistance and SetFarClipDistance pass them
        /// straight into every projection matrix built afterwards.
        /// </summary>
        float m_fNearClipDist = 0.5f, m_fFarClipDist = 20000; // Local copies of these variables for faster access
        /// <summary>
        /// While true, RebuildViewMatrix returns false at once without touching any matrix; only
        /// SetEulerAngles sets it, around its X and Y updates.
        /// </summary>
        [NonSerialized]
        bool m_bMatrixUpdateDisabled = false;

        /// <summary>
        /// Ratios given by SetAspectRatio. Only m_fMarginAspectRatio feeds the projection and
        /// orthographic size math; the view and padding ratios are stored and compared for change
        /// detection. All three start at 1 so a projection can be built before the first layout.
        /// </summary>
        [NonSerialized]
        float m_fViewAspectRatio = 1f;
        [NonSerialized]
        float m_fMarginAspectRatio = 1f;
        [NonSerialized]
        float m_fPaddingAspectRatio = 1f;

        /// <summary>
        /// Snapping options for pointer rotation; SetSnapOptions keeps this non-null by creating a
        /// default instance when given null.
        /// </summary>
        internal UserInteractionRotateSnappingOptions m_SnapOptions;

        /// <summary>
        /// Reads and writes go through the dependency property; the value used for rendering is
        /// m_dFovAngle, which the change callback updates after coercion.
        /// </summary>
        [Description("Field of view, that is, perspective angle.")]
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

        /// <summary>
        /// Backing copy of RotationX in degrees. Internal rotation code writes it first and then
        /// mirrors it into the dependency property, so the change callback finds the values equal
        /// and does not run SetRotationX again.
        /// </summary>
        internal double m_dRotationX = 0d;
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

        /// <summary>
        /// Lower bound for RotationX; the bound setters and coerce callbacks keep it at least 0.1
        /// below the maximum.
        /// </summary>
        internal double m_dRotationXMinimum = -720d;
        [Description("Minimum allowed value of RotationX property.")]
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

        /// <summary>
        /// Upper bound for RotationX; it stays at least 0.1 above the minimum.
        /// </summary>
        internal double m_dRotationXMaximum = 720d;
        [Description("Maximum allowed value of RotationX property.")]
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


        /// <summary>
        /// Backing copy of RotationZ in degrees, passed third to the angle conversions as the bank
        /// angle.
        /// </summary>
        internal double m_dRotationZ = 0d;
        [Description("Camera up direction - rotation around Z axis, (Roll, Bank).")]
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

        internal double m_dRotationZMinimum = -720d;
        [Description("Minimum allowed value of RotationZ property.")]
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

        internal double m_dRotationZMaximum = 720d;
        [Description("Maximum allowed value of RotationZ property.")]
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
        /// Backing copy of RotationY in degrees; RebuildViewMatrix also uses it to pick the sign of
        /// the fallback up vector.
        /// </summary>
        internal double m_dRotationY = 0d;
        [Description("Rotation around X axis, (Pitch, Elevation).")]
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

        internal double m_dRotationYMinimum = -720d;
        [Description("Minimum allowed value of RotationY property.")]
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

        internal double m_dRotationYMaximum = 720d;
        [Description("Maximum allowed value of RotationY property.")]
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
        /// Minimum distance between camera and target; SetViewDistance and SetCamLocation both
        /// raise shorter distances to it.
        /// </summary>
        internal double m_dMinViewDist = 50.0;
        [Description("Gets or sets minimum View distance. This is a dependency property.")]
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
        /// Distance from target to camera; RebuildViewMatrix scales the direction vector by it and
        /// the Orthographic projection derives its visible area from it.
        /// </summary>
        internal double m_dViewDistance = 200d;
        [Description("Gets or sets view distance. This is a dependency property.")]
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
        /// Current target point, owned by this camera: it is disposed when replaced or when the
        /// camera is disposed, and its own property changes come back through ChildPropertyChanged
        /// to rebuild the view matrix.
        /// </summary>
        internal PointDoubleXYZ m_target;
        [Description("Gets or sets target 3D world coordinate. Camera is targeted towards this coordinate. This is a dependency property.")]
        public PointDoubleXYZ Target
        {
            get
            {
                return (PointDoubleXYZ)GetValue(TargetProperty);
            }
            set
            {
                SetValue(TargetProperty, value);
            }
        }

        /// <summary>
        /// Both constructors run the same setup; only this one hands the owning view to the base
        /// class.
        /// </summary>
        public Camera3D(View3DBase owner) : base(owner)
        {
            Construct();
        }

        public Camera3D()
        {
            Construct();
        }

        /// <summary>
        /// Target and snap options are disposed only on explicit disposal, but both references are
        /// cleared in every case before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_target != null) { m_target.Dispose(); }
                if (m_SnapOptions != null) { m_SnapOptions.Dispose(); }
            }

            m_target = null;
            m_SnapOptions = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Order matters: defaults first, then a target because RebuildViewMatrix reads m_target,
        /// then snap options; the view matrix is built before the projection, so the projection
        /// rebuild leaves the combined matrices made from both real matrices instead of the zeroed
        /// projection.
        /// </summary>
        private void Construct()
        {
            SetDefaultValues();
            CreateTarget();
            SetSnapOptions(null);
            RebuildViewMatrix();
            RebuildProjectionMatrix();
        }

        /// <summary>
        /// Creates an origin point owned by this camera and publishes it as Target; the resulting
        /// TargetChanged call finds m_target already equal and returns, so SetTarget is not
        /// re-entered.
        /// </summary>
        private void CreateTarget()
        {
            m_target = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(TargetProperty, m_target);
        }

        /// <summary>
        /// Sets all three angles with a single view rebuild. X and Y are applied with rebuilds
        /// disabled, so their RotationParametersChanged calls skip the matrix; Z is applied after
        /// re-enabling, and its rebuild and drag-axis lock use all three new angles. Each value is
        /// clamped by its bounds, and the dependency property values are not written here.
        /// </summary>
        public void SetEulerAngles(double X, double Y, double Z)
        {
            m_bMatrixUpdateDisabled = true;
            SetRotationX(X);
            SetRotationY(Y);
            m_bMatrixUpdateDisabled = false;
            SetRotationZ(Z);
        }

        /// <summary>
        /// Clamps to the current bounds, then rebuilds and notifies even when the stored value did
        /// not change. Example: with bounds -720 to 720, a value of 800 is stored as 720.
        /// </summary>
        private void SetRotationX(double value)
        {
            m_dRotationX = value;
            if (m_dRotationX > m_dRotationXMaximum)
            {
                m_dRotationX = m_dRotationXMaximum;
            }

            if (m_dRotationX < m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
            }

            RotationParametersChanged();
        }

        /// <summary>
        /// Keeps a gap of at least 0.1 below the maximum, then raises the angle into range; a
        /// rebuild and notification happen only when the angle itself moves. Example: maximum 720
        /// and a requested minimum of 800 give 719.9.
        /// </summary>
        private void SetRotationXMinimum(double value)
        {
            m_dRotationXMinimum = value;
            if (m_dRotationXMinimum > m_dRotationXMaximum - 0.1)
            {
                m_dRotationXMinimum = m_dRotationXMaximum - 0.1;
            }

            if (m_dRotationX < m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
                RotationParametersChanged();
            }
        }

        /// <summary>
        /// Mirror of SetRotationXMinimum: the maximum stays at least 0.1 above the minimum, and the
        /// angle is lowered only when it exceeds the new maximum.
        /// </summary>
        private void SetRotationXMaximum(double value)
        {
            m_dRotationXMaximum = value;
            if (m_dRotationXMaximum < m_dRotationXMinimum + 0.1)
            {
                m_dRotationXMaximum = m_dRotationXMinimum + 0.1;
            }

            if (m_dRotationX > m_dRotationXMaximum)
            {
                m_dRotationX = m_dRotationXMaximum;
                RotationParametersChanged();
            }
        }

        /// <summary>
        /// Same clamping, rebuild and notification as SetRotationX, applied to the bank angle.
        /// </summary>
        private void SetRotationZ(double value)
        {
            m_dRotationZ = value;
            if (m_dRotationZ > m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
            }

            if (m_dRotationZ < m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
            }

            RotationParametersChanged();
        }

        /// <summary>
        /// Same gap of 0.1 and angle adjustment as SetRotationXMinimum, for RotationZ.
        /// </summary>
        private void SetRotationZMinimum(double value)
        {
            m_dRotationZMinimum = value;
            if (m_dRotationZMinimum > m_dRotationZMaximum - 0.1)
            {
                m_dRotationZMinimum = m_dRotationZMaximum - 0.1;
            }

            if (m_dRotationZ < m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
                RotationParametersChanged();
            }
        }

        /// <summary>
        /// Same rules as SetRotationXMaximum, for RotationZ.
        /// </summary>
        private void SetRotationZMaximum(double value)
        {
            m_dRotationZMaximum = value;
            if (m_dRotationZMaximum < m_dRotationZMinimum + 0.1)
            {
                m_dRotationZMaximum = m_dRotationZMinimum + 0.1;
            }

            if (m_dRotationZ > m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
                RotationParametersChanged();
            }
        }

        /// <summary>
        /// Same clamping, rebuild and notification as SetRotationX, for RotationY.
        /// </summary>
        private void SetRotationY(double value)
        {
            m_dRotationY = value;
            if (m_dRotationY > m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
            }

            if (m_dRotationY < m_dRotationYMinimum)
            {
                m_dRotationY = m_dRotationYMinimum;
            }

            RotationParametersChanged();
        }

        /// <summary>
        /// Same gap of 0.1 and angle adjustment as SetRotationXMinimum, for RotationY.
        /// </summary>
        private void SetRotationYMinimum(double value)
        {
            m_dRotationYMinimum = value;
            if (m_dRotationYMinimum > m_dRotationYMaximum - 0.1)
            {
                m_dRotationYMinimum = m_dRotationYMaximum - 0.1;
            }

            if (m_dRotationY < m_dRotationYMinimum)
            {
                m_dRotationY = m_dRotationYMinimum;
                RotationParametersChanged();
            }
        }

        /// <summary>
        /// Same rules as SetRotationXMaximum, for RotationY.
        /// </summary>
        private void SetRotationYMaximum(double value)
        {
            m_dRotationYMaximum = value;
            if (m_dRotationYMaximum < m_dRotationYMinimum + 0.1)
            {
                m_dRotationYMaximum = m_dRotationYMinimum + 0.1;
            }

            if (m_dRotationY > m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
                RotationParametersChanged();
            }
        }

        /// <summary>
        /// Disposes the previous point unless the same object is set again. The NaN check runs
        /// after that and after m_target is replaced, so when it throws m_target already refers to
        /// the new point. A null value is replaced by a fresh origin point through CreateTarget.
        /// The view matrix is then rebuilt around whatever target results.
        /// </summary>
        private void SetTarget(PointDoubleXYZ value)
        {
            if (m_target != null && m_target != value)
            {
                m_target.Dispose();
            }
            m_target = value;
            if (value != null && (double.IsNaN(value.X) || double.IsNaN(value.Y) || double.IsNaN(value.Z)))
            {
                throw new ArgumentException("Invalid point defined as camera target.");
            }
            if (m_target != null)
            {
                m_target.SetSubNodeOwners(this);
            }
            else
            {
                CreateTarget();
            }
            RebuildViewMatrix();
        }

        /// <summary>
        /// Disposes the previous options unless the same object is passed. A supplied instance is
        /// attached to this camera; null yields a new default instance, which is not attached here.
        /// </summary>
        private void SetSnapOptions(UserInteractionRotateSnappingOptions value)
        {
            if (m_SnapOptions != null && m_SnapOptions != value)
            {
                m_SnapOptions.Dispose();
            }
            m_SnapOptions = value;
            if (m_SnapOptions != null)
            {
                m_SnapOptions.SetSubNodeOwners(this);
            }
            else
            {
                m_SnapOptions = new UserInteractionRotateSnappingOptions();
            }
        }

        /// <summary>
        /// No equality check here because ProjectionChanged already filters unchanged values. Only
        /// the projection and combined matrices change; the view matrix is left as it is.
        /// </summary>
        private void SetProjection(ProjectionType value)
        {
            m_eProjection = value;
            RebuildProjectionMatrix();
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// When the new minimum exceeds the current distance, assigning ViewDistance runs coercion,
        /// which already reads the new minimum, and then SetViewDistance, which notifies; otherwise
        /// the notification is sent here. Example: distance 200 and a new minimum of 250 leave the
        /// camera at 250.
        /// </summary>
        private void SetMinimumViewDistance(double value)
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
        /// Raises values under the minimum and logs an informational message; there is no upper cap
        /// here, only in the coerce callback. Both matrices are rebuilt because the Orthographic
        /// projection sizes its area from the distance.
        /// </summary>
        private void SetViewDistance(double value)
        {
            if (value < m_dMinViewDist)
            {
                value = m_dMinViewDist;
                HandleChartMessage(MessageSeverity.Information, MessageType.CameraPositioningFailed, "set view distance was not obeyed, view distance set to minimum view distance", null, false, null);
            }

            m_dViewDistance = value;

            RebuildViewAndProjectionMatrix();
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Clamps to 1 to 90 degrees as the coerce callback does, so direct callers get the same
        /// range. Only the projection depends on the angle, so the view matrix is not rebuilt.
        /// </summary>
        private void SetFieldOfViewAngle(double value)
        {
            if (value < 1)
            {
                value = 1;
            }

            if (value > 90)
            {
                value = 90;
            }
            m_dFovAngle = value;
            RebuildProjectionMatrix();
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// The same angles describe a different orientation in another mode, so the view matrix is
        /// rebuilt, and the drag axis is locked after that because it is derived from the new
        /// orientation.
        /// </summary>
        internal void SetOrientationMode(OrientationModes value)
        {
            if (m_eOrientationMode == value)
            {
                return;
            }

            m_eOrientationMode = value;
            RebuildViewMatrix();
            LockPointerDeviceHorizRotationAxis();
            ChildPropertyChanged(this, this, 0u, "");
        }

        internal ProjectionType m_eProjection = ProjectionType.Perspective;

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are compiled only where
        /// DEBUG_CAM_LOCATION is defined. The argument must be a boxed SharpDX.Matrix or the cast
        /// throws, and the angles, location and arrow matrix are not updated from it.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_CAM_LOCATION")]
        internal void SetViewMatrix(object viewMatrix)
        {
            var val = (SharpDX.Matrix)viewMatrix;
            m_viewMtx = val;
            m_viewAndProjMtx = m_viewMtx * m_projectionMtx;
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Applies a preset, then sends one change notification for the whole camera.
        /// </summary>
        public void SetPredefinedCamera(PredefinedCamera predefinedCamera)
        {
            SetPredefinedCameraWithoutRefresh(predefinedCamera);
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Exact float comparison skips the rebuild when all three ratios are unchanged, so calling
        /// this on every layout pass costs nothing when the size is stable.
        /// </summary>
        internal void SetAspectRatio(float viewAR, float marginAR, float paddingAR)
        {
            if (viewAR != m_fViewAspectRatio || marginAR != m_fMarginAspectRatio || paddingAR != m_fPaddingAspectRatio)
            {
                m_fViewAspectRatio = viewAR;
                m_fMarginAspectRatio = marginAR;
                m_fPaddingAspectRatio = paddingAR;

                RebuildViewAndProjectionMatrix();
            }
        }

        /// <summary>
        /// Writes the preset straight into the fields, bypassing the rotation bounds and the
        /// minimum distance, and forces ZXY_Extrinsic mode. Every preset targets the origin at
        /// distance 180 except PiePerspective (distance 300, target y -20) and the default branch,
        /// which any other value reaches (angles 20 and -25, target y -10).
        /// </summary>
        internal void SetPredefinedCameraWithoutRefresh(PredefinedCamera predefinedCamera)
        {
            m_eOrientationMode = OrientationModes.ZXY_Extrinsic;

            switch (predefinedCamera)
            {
                // Top and under presets use RotationX of 90 or -90, and the ZX variants add a 90
                // degree bank; back, left and right turn RotationY by 180, 90 and 270.
                // Orthographic and perspective presets share angles and differ only in projection.
                case PredefinedCamera.TopOrthographicXZ:
                    m_dRotationX = 90;
                    m_dRotationY = 0;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.TopOrthographicZX:
                    m_dRotationX = 90;
                    m_dRotationY = 0;
                    m_dRotationZ = 90;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.UnderOrthographicXZ:
                    m_dRotationX = -90;
                    m_dRotationY = 0;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.UnderOrthographicZX:
                    m_dRotationX = -90;
                    m_dRotationY = 0;
                    m_dRotationZ = 90;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.FrontOrthographic:
                    m_dRotationX = 0;
                    m_dRotationY = 0;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.BackOrthographic:
                    m_dRotationX = 0;
                    m_dRotationY = 180;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.LeftOrthographic:
                    m_dRotationX = 0;
                    m_dRotationY = 90;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.RightOrthographic:
                    m_dRotationX = 0;
                    m_dRotationY = 270;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Orthographic;
                    break;

                case PredefinedCamera.TopPerspectiveXZ:
                    m_dRotationX = 90;
                    m_dRotationY = 0;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.TopPerspectiveZX:
                    m_dRotationX = 90;
                    m_dRotationY = 0;
                    m_dRotationZ = 90;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.UnderPerspectiveXZ:
                    m_dRotationX = -90;
                    m_dRotationY = 0;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.UnderPerspectiveZX:
                    m_dRotationX = -90;
                    m_dRotationY = 0;
                    m_dRotationZ = 90;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.FrontPerspective:
                    m_dRotationX = 0;
                    m_dRotationY = 0;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.BackPerspective:
                    m_dRotationX = 0;
                    m_dRotationY = 180;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.LeftPerspective:
                    m_dRotationX = 0;
                    m_dRotationY = 90;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.RightPerspective:
                    m_dRotationX = 0;
                    m_dRotationY = 270;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = 0;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.PiePerspective:
                    m_dRotationX = 60;
                    m_dRotationY = 0;
                    m_dRotationZ = 0;
                    m_dViewDistance = 300;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = -20;
                    m_eProjection = ProjectionType.Perspective;
                    break;
                default:
                    m_dRotationX = 20;
                    m_dRotationY = -25;
                    m_dRotationZ = 0;
                    m_dViewDistance = 180;
                    m_target.m_dX = 0;
                    m_target.m_dZ = 0;
                    m_target.m_dY = -10;
                    m_eProjection = ProjectionType.Perspective;
                    break;
            }

            // Mirror the fields into the dependency properties. Where coercion leaves a value
            // unchanged the change callback sees it equal to the field and returns; where bounds
            // or the minimum distance alter it, the dependency property holds the coerced value.
            this.SetCurrentValue(RotationXProperty, this.m_dRotationX);
            this.SetCurrentValue(RotationYProperty, this.m_dRotationY);
            this.SetCurrentValue(RotationZProperty, this.m_dRotationZ);
            this.SetCurrentValue(ViewDistanceProperty, this.m_dViewDistance);
            this.m_target.SetCurrentValue(ElvaRo.WPF.BindableCharting.PointDoubleXYZ.XProperty, m_target.m_dX);
            this.m_target.SetCurrentValue(ElvaRo.WPF.BindableCharting.PointDoubleXYZ.YProperty, m_target.m_dY);
            this.m_target.SetCurrentValue(ElvaRo.WPF.BindableCharting.PointDoubleXYZ.ZProperty, m_target.m_dZ);
            this.SetCurrentValue(Camera3D.ProjectionProperty, this.m_eProjection);

            // The view matrix is rebuilt last, so the combined matrices end up built from both new
            // matrices. The orthographic projection already sees the new distance. The drag axis
            // is locked last, from the new view.
            RebuildProjectionMatrix();
            RebuildViewMatrix();
            LockPointerDeviceHorizRotationAxis();

        }

        /// <summary>
        /// Common tail of the angle setters: a new view matrix, then a drag axis derived from it,
        /// then a notification carrying flag 2097152, which the ChildPropertyChanged override also
        /// adds to every change it relays.
        /// </summary>
        void RotationParametersChanged()
        {
            RebuildViewMatrix();
            LockPointerDeviceHorizRotationAxis();
            ChildPropertyChanged(this, this, 2097152u, "");
        }

        /// <summary>
        /// Calculate from camera direction vector and up vector world rotation axis. When user defines fixed rotation angles rotation happens around these axes.
        /// </summary>
        public void LockPointerDeviceHorizRotationAxis()
        {
            // In XYZ_Mixed mode the axis is the up vector recomputed from the angles; in
            // ZXY_Extrinsic it is the world unit axis nearest the view matrix's second column,
            // which in a LookAtLH matrix holds the camera up direction. Any other mode only
            // asserts and keeps the previous axis.
            var v = GetViewMatrix();

            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    {
                        Quaternion.RotationAxis(-Vector3.UnitZ, (float)m_dRotationZ.DegToRad());

                        MathRoutines.AnglesToCameraVectors(OrientationModes.XYZ_Mixed, new double[] { m_dRotationX.DegToRad(), m_dRotationY.DegToRad(), m_dRotationZ.DegToRad() }, out Vector3 camDirection, out Vector3 upVector);
                        m_v3HorizRotateAxis = upVector;
                    }
                    break;
                case OrientationModes.ZXY_Extrinsic:
                    {
                        var v3horizAxis = MathRoutines.SolveNearestUnitAxis(v.Column2.ToNormalVector3()); // Horiz axis replaced with axis that is closest unit vector to Up vector.
                        m_v3HorizRotateAxis = v3horizAxis;
                    }
                    break;
                default:
                    Asserts.AssertDev("Current rotation not supported.");
                    break;
            }
        }

        SharpDX.Matrix GetViewMatrix()
        {
            return m_viewMtx;
        }

        /// <summary>
        /// Last drag coordinates seen by StartRotate or ContinueRotate; each ContinueRotate applies
        /// only the difference from these.
        /// </summary>
        [NonSerialized]
        Double2 m_d2RotationPrevCoords;
        [NonSerialized]
        Double2 m_dv2RotationStartCoords;
        /// <summary>
        /// Identifies the drag that owns the rotation; ContinueRotate ignores moves with any other
        /// id. It is 0 until the first StartRotate and EndRotate does not reset it.
        /// </summary>
        [NonSerialized]
        uint m_pointerIdForRotate = 0;


        /// <summary>
        /// Start rotating Camera. Rotations are incremental around horizontal and vertical axes that are fixed at the start of rotation operation.
        /// </summary>
        /// <param name="amounts">rotate amounts around 1) horizontal axis around the center 2) vertical axis around the horizontal axis</param>
        /// <param name="pointerId">Platform specific number to identify drag moves belonging to same drag instance. Minimum value is 1.</param>
        internal void StartRotate(Double2 amounts, uint pointerId)
        {
            DbgOut.LogFormat("Start rotate with x:{0} y:{1}", amounts.X, amounts.Y);
            m_d2RotationPrevCoords = amounts;
            m_dv2RotationStartCoords = amounts;
            m_pointerIdForRotate = pointerId;
            // When the locked axis is more than 110 degrees from the camera up direction it is
            // negated, leaving it within 70 degrees of up. Example: axis UnitY with camera up near
            // (0,-1,0) gives about 180 degrees, so the axis becomes -UnitY.
            double angle = GetHorizRotateAxis().AngleDegToVector((Vector3)GetViewMatrix().Column2);

            m_v3HorizRotateAxis *= (angle > 110 ? -1 : 1);
        }

        /// <summary>
        /// Nothing is reset; a later ContinueRotate with the same pointer id still rotates from the
        /// stored coordinates.
        /// </summary>
        internal void EndRotate()
        {
        }

        /// <summary>
        /// Rotate further based on the amount of incremental move of mouse.
        /// </summary>
        /// <param name="amounts"></param>
        /// <param name="pointerId">Platform specific number to identify drag moves belonging to same drag instance. Minimum value is 1.</param>
        internal bool ContinueRotate(Double2 amounts, uint pointerId)
        {
            // Moves from another pointer are ignored and return true, the same value a completed
            // rotation returns.
            if(pointerId != m_pointerIdForRotate) { return true; }
            var v = GetViewMatrix();
            // Only the change since the previous call is applied, and it is used directly as
            // radians. Example: previous (0.10, 0.20) and new (0.15, 0.20) give 0.05 rad, about
            // 2.9 degrees, around the horizontal axis and nothing around the camera's right axis.
            Double2 d2movedragamounts = amounts - m_d2RotationPrevCoords;
            m_d2RotationPrevCoords = amounts;

            var horizRad = (float)(d2movedragamounts.X);
            var verticalRad = (float)d2movedragamounts.Y;

            //Get current axis
            var v3horizAxis = GetHorizRotateAxis();
            // Column1 of a LookAtLH view matrix holds the camera's right axis, so vertical drag
            // tilts around it while horizontal drag turns around the locked axis.
            var v3vertAxis = (Vector3)v.Column1;


            // Forward direction from the third column, scaled by the view distance; it is
            // normalized again after rotation, so only its direction reaches SetCamDirection.
            var v31 = v.Column3.ToNormalVector3() * (float)m_dViewDistance;

            var v32 = (Vector3)v.Column2;
            Vector3 target = m_target.ToVector3();
            var vhoriz = Quaternion.RotationAxis(v3vertAxis, verticalRad);
            var vvert = Quaternion.RotationAxis(v3horizAxis, horizRad);


            // Both rotations are combined into one quaternion and applied to forward and up alike,
            // so the two vectors stay perpendicular.
            var comb = vvert * vhoriz;


            var v31b = Vector3.Transform(v31, comb).Normalized();
            var v32b = Vector3.Transform(v32, comb);

            switch (m_eOrientationMode)
            {
                // XYZ_Mixed replaces the rotated up vector with the locked axis, negated when they
                // are more than 90 degrees apart. If that axis is parallel to the new direction
                // the orientation is undefined, so the step is rejected, the angles stay as they
                // were and false is returned.
                case OrientationModes.XYZ_Mixed:
                    var v3tilt = v32b.AngleDegToVector(v3horizAxis);
                    v32b = v3horizAxis * (float)(v3tilt > 90 ? -1 : 1);

                    if (v32b.IsParallelTo(v31b))
                    {
                        ReportInvalidViewDirection("Last valid camera mouse rotation angles are in effect.");
                        return false;
                    }

                    return SetCamDirection(v31b, v32b);
                // ZXY_Extrinsic keeps the rotated up vector, so roll follows the drag.
                case OrientationModes.ZXY_Extrinsic:
                    return SetCamDirection(v31b, v32b);
                default:
                    throw new ChartException(this, MessageType.InvalidPropertySetting, "Current orientation style not supported by the camera rotation.");
            }
        }

        [System.Diagnostics.DebuggerStepThrough]
        Vector3 GetHorizRotateAxis()
        {
            return m_v3HorizRotateAxis;
        }

        /// <summary>
        /// Direction is target minus location, and its length becomes the view distance. Under the
        /// minimum, the location is kept and the target is pushed further along the same direction.
        /// Example: location (0,0,-30), target at the origin and minimum 50 give length 30, so the
        /// target moves to (0,0,20). A zero upDir lets SetCamDirection choose the up vector.
        /// </summary>
        internal void SetCamLocation(Vector3 camLocation, Vector3 camTarget, Vector3 upDir = default(Vector3))
        {
            m_target.SetValues(camTarget.X, camTarget.Y, camTarget.Z);
            Vector3 direction = -(camLocation - camTarget);

            float distance = direction.Length();

            if (distance < m_dMinViewDist)
            {
                //Enforce minimum viewing distance, so that nothing gets too close. If we didn't do this, rendering could get corrupted.
                HandleChartMessage(MessageSeverity.Information, MessageType.CameraPositioningFailed, string.Format("3D Camera positioning was limited due to set minimum view distance of {0}. Tried to set camera to distance of {1}. ", m_dMinViewDist, distance), null, false, null);
                distance = (float)m_dMinViewDist;
                camTarget = camLocation + direction.Normalized() * distance;
                m_target.SetValues(camTarget.X, camTarget.Y, camTarget.Z);
            }

            m_dViewDistance = distance;

            // Distances above 10000 are capped by coercion, in which case the change callback can
            // run SetViewDistance with the capped value.
            SetCurrentValue(ViewDistanceProperty, m_dViewDistance);
            SetCamDirection(direction, upDir);
        }


        /// <summary>
        /// Orient Camera using user supplied direction and up vectors.
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="up"></param>
        internal bool SetCamDirection(Vector3 direction, Vector3 up = default(Vector3))
        {
            Vector3 target = m_target.ToVector3();

            // A zero up vector means no preference: XYZ_Mixed uses the locked drag axis, other
            // modes keep the current camera up direction from the view matrix.
            if (up.IsZero)
            {
                up = m_eOrientationMode == OrientationModes.XYZ_Mixed ? m_v3HorizRotateAxis : m_viewMtx.Column2.ToNormalVector3();
            }


            // The vectors become angles in radians, indexed by the ViewMatrixAngles values; they
            // are converted to degrees and clamped to each axis's bounds before anything is
            // published.
            var m = MathRoutines.CameraVectorsToAngles(m_eOrientationMode, direction, up);
            m_dRotationX = m[(int)MathRoutines.ViewMatrixAngles.LongitudinalAngle].RadToDeg();
            m_dRotationY = m[(int)MathRoutines.ViewMatrixAngles.LateralAngle].RadToDeg();
            m_dRotationZ = m[(int)MathRoutines.ViewMatrixAngles.BankingAngle].RadToDeg();

            if (m_dRotationX > m_dRotationXMaximum) { m_dRotationX = m_dRotationXMaximum; }
            if (m_dRotationX < m_dRotationXMinimum) { m_dRotationX = m_dRotationXMinimum; }

            if (m_dRotationY > m_dRotationYMaximum) { m_dRotationY = m_dRotationYMaximum; }
            if (m_dRotationY < m_dRotationYMinimum) { m_dRotationY = m_dRotationYMinimum; }

            if (m_dRotationZ > m_dRotationZMaximum) { m_dRotationZ = m_dRotationZMaximum; }
            if (m_dRotationZ < m_dRotationZMinimum) { m_dRotationZ = m_dRotationZMinimum; }

            
            // The clamped values match what coercion produces, so the change callbacks find them
            // equal to the fields and return without re-entering the setters.
            SetCurrentValue(RotationXProperty, m_dRotationX);
            SetCurrentValue(RotationYProperty, m_dRotationY);
            SetCurrentValue(RotationZProperty, m_dRotationZ);
            // The return value tells whether the view rebuild found a valid orientation.
            // Non-perspective projections are rebuilt too because the Orthographic area depends on
            // the distance, which SetCamLocation changes before calling here.
            var ori = RebuildViewMatrix();
            if (m_eProjection != ProjectionType.Perspective)
            {
                RebuildProjectionMatrix();
            };
            ChildPropertyChanged(this, this, 0u, "");
            return ori;
        }

        /// <summary>
        /// Turns the three angles into a direction and up vector for the current mode, puts the
        /// camera at target minus direction times distance, and builds a left-handed look-at
        /// matrix. Example: direction (0,0,1), distance 200 and target (0,-10,0) put the camera at
        /// (0,-10,-200). Returns true for a valid orientation, false when disabled or when the
        /// fallback up vector was used.
        /// </summary>
        private bool RebuildViewMatrix()
        {
            if (m_bMatrixUpdateDisabled) { return false; }

            bool ori = false;

            double yAngle = m_dRotationY.DegToRad();
            double xAngle = m_dRotationX.DegToRad();
            double zAngle = m_dRotationZ.DegToRad();
            Vector3 target = m_target.ToVector3();

            Vector3 upVector, camLocRelativeToTarget;

            MathRoutines.AnglesToCameraVectors(m_eOrientationMode, new double[] { xAngle, yAngle, zAngle }, out camLocRelativeToTarget, out upVector);
            var camLocRelativeToZero = camLocRelativeToTarget * (float)-m_dViewDistance;
            m_vLocation = camLocRelativeToZero + target;
            SharpDX.Matrix matrix1 = SharpDX.Matrix.LookAtLH(m_vLocation, target, upVector);

            // When the up vector is parallel to the viewing direction, the cross products inside
            // LookAtLH give near-zero right and up columns, so their squared lengths fall under
            // the limit.
            if (matrix1.Column2.LengthSquared() < m_fBadLenLimit || matrix1.Column1.LengthSquared() < m_fBadLenLimit)
            {
                //Substitute up vector including some spin because this direction coincides with the up vector.
                //Vector component lengths are all 0.707f because all are perpendicular unit length vectors but this check has been done in the way it has because matrix might consist
                //partially calculated matrix because something else may have gone wrong before.
                Vector3 upv2 = Vector3.Cross((MathRoutines.AngleRadInFirstFullCircle(yAngle) > Math.PI ? -1 : 1) * Vector3.UnitZ, camLocRelativeToTarget).Normalized();
                // The sign of UnitZ is negative when AngleRadInFirstFullCircle of the RotationY
                // angle exceeds pi, so the substitute up vector is perpendicular to the direction.
                matrix1 = SharpDX.Matrix.LookAtLH(m_vLocation, target, upv2);
                ReportInvalidViewDirection("A fallback orientation direction was used instead in rendering");
                ori = false;
            }
            else
            {
                // A valid orientation re-arms ReportInvalidViewDirection, so the next undefined
                // one is reported again.
                m_bOrientationProblemReported = false;
                ori = true;
            }

            // Both combined matrices are refreshed here, so a rotation alone keeps them current
            // without a projection rebuild.
            m_viewMtx = matrix1;
            m_viewAndProjMtx = m_viewMtx * m_projectionMtx;
            m_orthoViewAndProjMatrixForOrientationArrows = m_viewMtx * m_orthoProjMatrixForOrientationArrows;

            return ori;
        }

        [NonSerialized]
        bool m_bOrientationProblemReported = false;


        /// <summary>
        /// Reports at most once until the next valid orientation, and only when the camera is
        /// attached to a chart; without a chart nothing is sent and the flag stays clear.
        /// </summary>
        void ReportInvalidViewDirection(string msg)
        {
            if (!m_bOrientationProblemReported && m_chart != null)
            {
                // The extra note is added only outside XYZ_Mixed mode, and the format places the
                // caller's message before it.
                string notOri = m_eOrientationMode == OrientationModes.XYZ_Mixed ? "" : " we're not using OrientationType.XYZ_Mixed where this is expected on certain situations. Camera orientation probably differs from expected.";
                var desc = string.Format("Camera orientation for angles x:{0}, y:{1}, z:{2} is not defined. {4}{3}", m_dRotationX, m_dRotationY, m_dRotationZ, notOri, msg);
                m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.ProblematicCameraOrientation, this, desc);
                m_bOrientationProblemReported = true;
            }
        }

        /// <summary>
        /// Uses the margin aspect ratio and the current field of view converted to radians, as the
        /// static overload expects.
        /// </summary>
        public SizeFloat DistanceToOrthographicViewArea(double distance)
        {
            return DistanceToOrthographicViewArea(distance, m_fMarginAspectRatio, m_dFovAngle.DegToRad());
        }

        /// <summary>
        /// Same inputs as DistanceToOrthographicViewArea, run in the opposite direction.
        /// </summary>
        public float OrthographicViewAreaToDistance(SizeFloat ViewArea)
        {
            return OrthographicViewAreaToDistance(ViewArea, m_fMarginAspectRatio, m_dFovAngle.DegToRad());
        }

        /// <summary>
        /// Both sides start as the extent a frustum of angle fov covers at this distance, 2 *
        /// distance * tan(fov / 2), then one is scaled by the aspect ratio. Example: distance 200
        /// and 45 degrees give about 165.7 each; with ratio 2 heightInWorldSize becomes about
        /// 331.4, with ratio 0.5 widthInWorldSize becomes about 331.4.
        /// </summary>
        internal static SizeFloat DistanceToOrthographicViewArea(double distance, double aspectRatio, double fov)// Note: fov must be in radians. 
        {
            double heightInWorldSize;
            double widthInWorldSize = heightInWorldSize = 2.0 * distance * Math.Tan(fov * 0.5f);
            if (aspectRatio < 1d)
            {
                widthInWorldSize /= aspectRatio;
            }
            else
            {
                heightInWorldSize *= aspectRatio;
            }

            return new SizeFloat((float)heightInWorldSize, (float)widthInWorldSize);
        }

        /// <summary>
        /// Picks the side that limits the fit, scales it by the smaller of the ratio and its
        /// inverse when viewAR &lt; aspectRatio and aspectRatio &lt; 1 are both true or both false,
        /// then divides half of it by tan(fov / 2). Example: width 331.4, height 165.7 and ratio 2
        /// give viewAR 2, not below 2, so width is used and halved to 165.7, and 82.85 / tan(22.5
        /// degrees) is about 200.
        /// </summary>
        public static float OrthographicViewAreaToDistance(SizeFloat viewArea, double aspectRatio, double fov) // Note: fov must be in radians. 
        {
            double viewAR = viewArea.Width / viewArea.Height;
            double vdist = viewAR < aspectRatio ? viewArea.Height : viewArea.Width;

            if ((viewAR < aspectRatio) == (aspectRatio < 1d))
            {
                vdist *= (aspectRatio < 1.0 ? aspectRatio : 1.0 / aspectRatio);
            }


            var ret = vdist * 0.5 / Math.Tan(fov * 0.5);
            return (float)ret;
        }

        /// <summary>
        /// Reads and writes go through the dependency property; rendering uses m_eProjection, set
        /// by the change callback.
        /// </summary>
        [Description("Gets or sets camera projection type. This is a dependency property. ")]
        public ProjectionType Projection
        {
            get
            {
                return (ProjectionType)GetValue(ProjectionProperty);
            }
            set
            {
                SetValue(ProjectionProperty, value);
            }
        }

        /// <summary>
        /// The setter goes through the dependency property, but the getter reads m_eOrientationMode
        /// directly.
        /// </summary>
        [Description("Type of orientation angle definition used in camera orientation.")]
        public OrientationModes OrientationMode
        {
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
        /// Builds the projection for the current type from the margin aspect ratio and clip
        /// distances, then refreshes the combined and orientation-arrow matrices. A zero ratio
        /// would divide by zero further down, so it asserts, reports a recoverable error and leaves
        /// every matrix unchanged.
        /// </summary>
        private void RebuildProjectionMatrix()
        {
            if (m_fMarginAspectRatio == 0.0f)
            {
                Asserts.AssertDev("m_fMarginAspectRatio == 0! / Calculate margin aspect ratio before rebuilding projection matrix.");
                HandleChartMessage(MessageSeverity.RecoverableError, MessageType.DrawingOfImageFailed, "Rendering of the 3D view failed due to missing size information.");
                return;
            }

            if (m_eProjection == ProjectionType.Orthographic)
            {
                // Orthographic needs the owner to be a View3DBase; otherwise it returns before
                // touching any matrix.
                if (!(m_owner is View3DBase)) { return; }

                float aspectRatio = m_fMarginAspectRatio;
                var viewArea = DistanceToOrthographicViewArea(m_dViewDistance, aspectRatio, m_dFovAngle.DegToRad()); // Calculate same size in orthographic view as perspective view setting show in distance that view target is at.
                
                // Example: distance 200 and 45 degrees at ratio 1 give a 165.7 square; doubling
                // the distance doubles it, so changing ViewDistance zooms this projection.
                m_projectionMtx = SharpDX.Matrix.OrthoLH(viewArea.Width, viewArea.Height, m_fNearClipDist, m_fFarClipDist); //Z mirror projection matrix.
            }
            else if (m_eProjection == ProjectionType.OrthographicLegacy)
            {
                // Legacy orthographic ignores distance and field of view: one side stays 200 and
                // the other is divided or multiplied by the ratio, for example 400 by 200 at ratio
                // 2.
                if (m_fMarginAspectRatio < 1f)
                {
                    m_projectionMtx = SharpDX.Matrix.OrthoLH(m_fOrthoWorldSize, m_fOrthoWorldSize / m_fMarginAspectRatio, m_fNearClipDist, m_fFarClipDist); //Z mirror projection matrix.
                }
                else
                {
                    m_projectionMtx = SharpDX.Matrix.OrthoLH(m_fOrthoWorldSize * m_fMarginAspectRatio, m_fOrthoWorldSize, m_fNearClipDist, m_fFarClipDist); //Z mirror projection matrix.
                }
            }
            else if (m_eProjection == ProjectionType.Perspective)
            {
                // The constant converts degrees to radians. outx and outy are the scale factors,
                // cot(fov / 2) on one axis and that value scaled by the ratio on the other;
                // dividing the near distance by them gives the near-plane half-extents.
                float fovYInRadians = (float)(m_dFovAngle * 0.0174532925199433);
                float outx;
                float outy;

                if (m_fMarginAspectRatio < 1f)
                {
                    // Specify only the y direction field of view, based on angle
                    outy = (float)(1.0 / Math.Tan(((double)(fovYInRadians) * 0.5)));
                    outx = outy * m_fMarginAspectRatio;
                }
                else
                {
                    //If width is greater than height, specify exact x direction field of view, and calculated y height
                    outx = (float)(1.0 / Math.Tan(((double)(fovYInRadians) * 0.5)));
                    outy = outx / m_fMarginAspectRatio;
                }

                // As field of view gets smaller, the 3D camera scene looks larger. To display the same amount of 3D camera view smaller, the near clipping plane must be made smaller. 
                float fLeftNear = m_fNearClipDist / outx;
                float fTopNear = m_fNearClipDist / outy;

                float Left = -fLeftNear;
                float Top = fTopNear;
                float Right = fLeftNear;
                float Bottom = -fTopNear;
                // Example: 45 degrees, near 0.5 and ratio 2 give outx 2.414 and outy 1.207, so
                // left and right are -0.207 and 0.207, bottom and top -0.414 and 0.414; the
                // frustum is symmetric about the view axis.
                m_projectionMtx = SharpDX.Matrix.PerspectiveOffCenterLH(Left, Right, Bottom, Top, m_fNearClipDist, m_fFarClipDist);
              }
            else
            {
                // Any other ProjectionType value throws before the combined matrices are touched.
                throw new ChartException(this, MessageType.MissingImplementation, "Unknown 3D Camera projection type was encountered");
            }

            m_viewAndProjMtx = m_viewMtx * m_projectionMtx;

            //Orthogonal projections for orientation arrows

            if (m_fMarginAspectRatio < 1f)
            {
                // The arrow projection uses the same 200-unit sizing as OrthographicLegacy and is
                // built for every camera projection type.
                m_orthoProjMatrixForOrientationArrows = SharpDX.Matrix.OrthoLH(200, 200 / m_fMarginAspectRatio, m_fNearClipDist, m_fFarClipDist); //Z mirror projection matrixFloat.
            }
            else
            {
                m_orthoProjMatrixForOrientationArrows = SharpDX.Matrix.OrthoLH(200 * m_fMarginAspectRatio, 200, m_fNearClipDist, m_fFarClipDist); //Z mirror projection matrixFloat.
            }
            m_orthoViewAndProjMatrixForOrientationArrows = m_viewMtx * m_orthoProjMatrixForOrientationArrows;

        }

        /// <summary>
        /// Returns the view rebuild's orientation flag; the projection is rebuilt second so both
        /// combined matrices use the new view and projection.
        /// </summary>
        internal bool RebuildViewAndProjectionMatrix()
        {
            var ori = RebuildViewMatrix();
            RebuildProjectionMatrix();

            return ori;
        }

        /// <summary>
        /// Returns the position stored by the last view rebuild; nothing is recomputed here.
        /// </summary>
        public PointDouble3D GetLocationAs3DWorldCoord()
        {
            return new PointDouble3D(m_vLocation.X, m_vLocation.Y, m_vLocation.Z);
        }

        /// <summary>
        /// NonSerialized fields come back zeroed, so defaults are restored and both matrices
        /// rebuilt, view first, from the serialized angles, distance and target.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            SetDefaultValues();
            RebuildViewMatrix();
            RebuildProjectionMatrix();
        }

        /// <summary>
        /// Resets runtime-only state: zero matrices, a UnitY drag axis and ratios of 1, the last
        /// keeping RebuildProjectionMatrix away from its zero-ratio guard.
        /// </summary>
        private void SetDefaultValues()
        {
            m_viewMtx = default(SharpDX.Matrix);
            m_projectionMtx = default(SharpDX.Matrix);
            m_orthoProjMatrixForOrientationArrows = default(SharpDX.Matrix);
            m_orthoViewAndProjMatrixForOrientationArrows = default(SharpDX.Matrix);
            m_v3HorizRotateAxis = SharpDX.Vector3.UnitY;
            m_fPaddingAspectRatio = 1;
            m_fMarginAspectRatio = 1;
            m_fViewAspectRatio = 1;
        }


        /// <summary>
        /// Clamps against the bound fields, which the bound setters have already updated, so
        /// RotationX is in range before its change callback runs.
        /// </summary>
        static object CoerceRotationX(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val > cam.m_dRotationXMaximum) { val = cam.m_dRotationXMaximum; }
            if (val < cam.m_dRotationXMinimum) { val = cam.m_dRotationXMinimum; }

            return val;
        }

        /// <summary>
        /// Keeps the minimum at least 0.1 under the maximum, so 800 against a maximum of 720
        /// becomes 719.9; unlike SetRotationXMinimum it does not move the angle.
        /// </summary>
        static object CoerceRotationXMinimum(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val > cam.m_dRotationXMaximum - 0.1) { val = cam.m_dRotationXMaximum - 0.1; }

            return val;
        }

        /// <summary>
        /// Keeps the maximum at least 0.1 above the minimum without moving the angle.
        /// </summary>
        static object CoerceRotationXMaximum(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val < cam.m_dRotationXMinimum + 0.1) { val = cam.m_dRotationXMinimum + 0.1; }

            return val;
        }

        /// <summary>
        /// Same clamping as CoerceRotationX, for RotationZ.
        /// </summary>
        static object CoerceRotationZ(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val > cam.m_dRotationZMaximum) { val = cam.m_dRotationZMaximum; }
            if (val < cam.m_dRotationZMinimum) { val = cam.m_dRotationZMinimum; }

            return val;
        }

        /// <summary>
        /// Same gap of 0.1 as CoerceRotationXMinimum, for RotationZ.
        /// </summary>
        static object CoerceRotationZMinimum(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val > cam.m_dRotationZMaximum - 0.1) { val = cam.m_dRotationZMaximum - 0.1; }

            return val;
        }

        /// <summary>
        /// Same gap of 0.1 as CoerceRotationXMaximum, for RotationZ.
        /// </summary>
        static object CoerceRotationZMaximum(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val < cam.m_dRotationZMinimum + 0.1) { val = cam.m_dRotationZMinimum + 0.1; }

            return val;
        }

        /// <summary>
        /// Same clamping as CoerceRotationX, for RotationY.
        /// </summary>
        static object CoerceRotationY(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val > cam.m_dRotationYMaximum) { val = cam.m_dRotationYMaximum; }
            if (val < cam.m_dRotationYMinimum) { val = cam.m_dRotationYMinimum; }

            return val;
        }

        /// <summary>
        /// Same gap of 0.1 as CoerceRotationXMinimum, for RotationY.
        /// </summary>
        static object CoerceRotationYMinimum(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val > cam.m_dRotationYMaximum - 0.1) { val = cam.m_dRotationYMaximum - 0.1; }

            return val;
        }

        /// <summary>
        /// Same gap of 0.1 as CoerceRotationXMaximum, for RotationY.
        /// </summary>
        static object CoerceRotationYMaximum(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val < cam.m_dRotationYMinimum + 0.1) { val = cam.m_dRotationYMinimum + 0.1; }

            return val;
        }

        /// <summary>
        /// Any minimum under 1, including zero and negative values, becomes 1.
        /// </summary>
        static object CoerceMinimumViewDistance(DependencyObject d, object value)
        {
            var val = (double)value;

            if (val < 1) { val = 1; }

            return val;
        }

        /// <summary>
        /// Clamps to the current minimum and then to 10000; because the minimum check runs first, a
        /// minimum above 10000 still yields 10000.
        /// </summary>
        static object CoerceViewDistance(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val < cam.m_dMinViewDist) { val = cam.m_dMinViewDist; }
            if (val > 10000) { val = 10000; }

            return val;
        }

        /// <summary>
        /// Same 1 to 90 degree range as SetFieldOfViewAngle.
        /// </summary>
        static object CoerceFieldOfViewAngle(DependencyObject d, object value)
        {
            var cam = (Camera3D)d;
            var val = (double)value;

            if (val < 1) { val = 1; }
            if (val > 90) { val = 90; }

            return val;
        }

        /// <summary>
        /// A change in the target point rebuilds the view matrix before the notification is
        /// relayed. Each change passing through here is tagged with flag 2097152 and relayed with
        /// this camera as the relayer.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            if (source == m_target)
            {
                RebuildViewMatrix();
            }

            flags |= 2097152u;
            base.ChildPropertyChanged(this, source, flags, param);
        }

        /// <summary>
        /// Re-owns the target along with the base sub-nodes; the result is true if either call
        /// returns true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool result = base.SetSubNodeOwners(ownerNode);
            if (m_target != null)
            {
                result |= m_target.SetSubNodeOwners(this);
            }

            return result;
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// The value goes straight into the projection with no range or ordering check against the
        /// far distance. The notification calls the base implementation, so the override's target
        /// check and flag are not applied.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetNearClipDistance(float nearClipDist)
        {
            m_fNearClipDist = nearClipDist;
            RebuildProjectionMatrix();

            base.ChildPropertyChanged(this, this, 0u, null);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetNearClipDistance()
        {
            return m_fNearClipDist;
        }

        /// <summary>
        /// Same as SetNearClipDistance, for the far plane.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetFarClipDistance(float farClipDist)
        {
            m_fFarClipDist = farClipDist;
            RebuildProjectionMatrix();

            base.ChildPropertyChanged(this, this, 0u, null);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetFarClipDistance()
        {
            return m_fFarClipDist;
        }

        /// <summary>
        /// Freezable cloning starts from a new camera, which runs Construct, and then ClonePrivates
        /// copies matrix state from the source.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Camera3D();
        }

        /// <summary>
        /// Copies the view, location, projection and combined matrices; the arrow matrices, drag
        /// axis and aspect ratios keep the values the new instance was constructed with.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            Camera3D srcObj = sourceFreezable as Camera3D;
            m_viewMtx = srcObj.m_viewMtx;
            m_vLocation = srcObj.m_vLocation;

            m_projectionMtx = srcObj.m_projectionMtx;
            m_viewAndProjMtx = srcObj.m_viewAndProjMtx;

        }

        /// <summary>
        /// Change callbacks skip values the field already holds, which is how internal setters that
        /// write the field before SetCurrentValue avoid running twice; otherwise the coerced value
        /// goes to the private setter.
        /// </summary>
        static void RotationXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationX == val) { return; }

            obj.SetRotationX(val);
        }

        /// <summary>
        /// Compared with the stored bound, then SetRotationXMinimum applies the gap and adjusts the
        /// angle.
        /// </summary>
        static void RotationXMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationXMinimum == val) { return; }

            obj.SetRotationXMinimum(val);
        }

        static void RotationXMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationXMaximum == val) { return; }

            obj.SetRotationXMaximum(val);
        }

        static void RotationZChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationZ == val) { return; }

            obj.SetRotationZ(val);
        }

        static void RotationZMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationZMinimum == val) { return; }

            obj.SetRotationZMinimum(val);
        }

        static void RotationZMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationZMaximum == val) { return; }

            obj.SetRotationZMaximum(val);
        }

        static void RotationYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationY == val) { return; }

            obj.SetRotationY(val);
        }

        static void RotationYMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationYMinimum == val) { return; }

            obj.SetRotationYMinimum(val);
        }

        static void RotationYMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dRotationYMaximum == val) { return; }

            obj.SetRotationYMaximum(val);
        }

        /// <summary>
        /// A new minimum can move the view distance, which SetMinimumViewDistance does through the
        /// ViewDistance property.
        /// </summary>
        static void MinimumViewDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dMinViewDist == val) { return; }

            obj.SetMinimumViewDistance(val);
        }

        static void ViewDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dViewDistance == val) { return; }

            obj.SetViewDistance(val);
        }

        /// <summary>
        /// Compared with m_dFovAngle, so a value that coerces to the current angle changes nothing.
        /// </summary>
        static void FieldOfViewAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (double)e.NewValue;

            if (obj.m_dFovAngle == val) { return; }

            obj.SetFieldOfViewAngle(val);
        }

        /// <summary>
        /// After SetTarget rebuilds the view, the chart is invalidated directly. The equality check
        /// is by reference, so setting the same point object again does nothing.
        /// </summary>
        static void TargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var val = (PointDoubleXYZ)e.NewValue;

            if (obj.m_target == val) { return; }

            obj.SetTarget(val);
            obj.InvalidateChart(0u);
        }

        /// <summary>
        /// Maps a boolean orthographic switch onto Projection: true selects OrthographicLegacy,
        /// false selects Perspective, each only when not already set, so the Projection change
        /// callback runs once at most.
        /// </summary>
        static void OrthographicCameraChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            if ((bool)e.NewValue)
            {
                if (obj.Projection != ProjectionType.OrthographicLegacy)
                {
                    obj.Projection = ProjectionType.OrthographicLegacy;
                }
            }
            else
            {
                if (obj.Projection != ProjectionType.Perspective)
                {
                    obj.Projection = ProjectionType.Perspective;
                }
            }


        }

        /// <summary>
        /// Compared with m_eProjection, so SetProjection runs only on a real change.
        /// </summary>
        static void ProjectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var value = (ProjectionType)e.NewValue;

            if (obj.m_eProjection == value) { return; }

            obj.SetProjection(value);
        }

        /// <summary>
        /// Compared with m_eOrientationMode, which SetOrientationMode checks again before
        /// rebuilding.
        /// </summary>
        static void OrientationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D obj = (Camera3D)d;

            var value = (OrientationModes)e.NewValue;

            if (obj.m_eOrientationMode == value) { return; }

            obj.SetOrientationMode(value);
        }
    }
}

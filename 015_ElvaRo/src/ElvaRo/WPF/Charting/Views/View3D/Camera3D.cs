using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.Common.InternalExtensions;
using static ElvaRo.WPF.Charting.Views.View2D;
using ElvaRo.WPF.Charting.Views.View3D;
using SharpDX;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// Camera in 3D view.
    /// </summary>
    [Serializable]
    [Description("Camera in 3D view.")]
    public class Camera3D : ChartNode
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal global::SharpDX.Matrix rbmls;

        #region Private static Members
        /// <summary>
        /// Base distance used for the minimum orthographic matrices.
        /// </summary>
        [NonSerialized]
        private static readonly float _const_base_distance = 200f;

        /// <summary>
        /// The minimum orthographic area size.
        /// </summary>
        [NonSerialized]
        private static readonly float _const_orthoViewArea = 0.01f * _const_base_distance / 3;

        /// <summary>
        /// Default threshold value for camera projection
        /// </summary>
        [NonSerialized]
        private static readonly float _const_ViewMatrixEpsilon = 0.5f;

        /// <summary>
        /// Invalidation flag for application data changes.
        /// </summary>
        private const uint ApplicationDataChanged = 0x200000;
        #endregion Private static Members

        #region Members
        /// <summary>
        /// View matrix.
        /// </summary>
        [NonSerialized]
        internal Matrix viewMatrix;
        /// <summary>
        /// A local variable for storing the world space location of the camera.
        /// </summary>
        [NonSerialized]
        internal Vector3 cameraLocation;
        /// <summary>
        /// Camera rotation around X axis, updated internally by other methods than from the Camera3D.RotationX property
        /// </summary>
        internal double m_dRotationX;
        /// <summary>
        /// Camera rotation around Z axis, updated internally by other methods than from the Camera3D.RotationZ property
        /// </summary>
        internal double m_dRotationZ;
        /// <summary>
        /// Camera rotation around Y axis, updated internally by other methods than from the Camera3D.RotationY property
        /// </summary>
        internal double m_dRotationY;
        /// <summary>
        /// Target point.
        /// </summary>
        internal PointDoubleXYZ m_target;
        /// <summary>
        /// These are the rotation snapping options, owned and disposed by the camera. Setting them
        /// to null installs a default instance.
        /// </summary>
        internal UserInteractionRotateSnappingOptions m_SnapOptions;

        /// <summary>
        /// Definitions how orientation values rotations are defined
        /// </summary>
        internal OrientationModes m_eOrientationMode = OrientationModes.ZXY_Extrinsic;
        /// <summary>
        /// The default orientation mode.
        /// </summary>
        private const OrientationModes m_eDefaultOrientationMode = OrientationModes.ZXY_Extrinsic;

        /// <summary>
        /// Camera field of view FOV angle.
        /// </summary>
        private double m_dFovAngle = 45; // degrees

        /// <summary>
        /// Near and far clip distances are shared by all projection matrices, including the minimum
        /// orthographic one.
        /// </summary>
        private float m_fNearClipDist = 0.5f;
        private float m_fFarClipDist = 20000f;

        /// <summary>
        /// Projection matrix of the current projection type.
        /// </summary>
        [NonSerialized]
        internal Matrix projMatrix;

        /// <summary>
        /// View matrix combined with the projection matrix.
        /// </summary>
        [NonSerialized]
        internal Matrix viewPerspMatrix;

        /// <summary>
        /// Minimum orthographic matrix.
        /// </summary>
        [NonSerialized]
        internal Matrix orthoMinMatrix;

        /// <summary>
        /// View matrix combined with the minimum orthographic matrix.
        /// </summary>
        [NonSerialized]
        internal Matrix viewMinMatrix;

        /// <summary>
        /// Locks view matrix updates while several rotations are set at once.
        /// </summary>
        [NonSerialized]
        private bool m_bLockRotationUpdates;

        /// <summary>
        /// True when an orientation warning has already been logged.
        /// </summary>
        [NonSerialized]
        private bool _orientationWarningLogged = false;

        /// <summary>
        /// Pointer position where the pointer rotation started.
        /// </summary>
        [NonSerialized]
        private Double2 rotationStartPosition;

        /// <summary>
        /// Last handled pointer position of the pointer rotation.
        /// </summary>
        [NonSerialized]
        private Double2 rotationLastPosition;

        /// <summary>
        /// Identifier of the pointer doing the rotation.
        /// </summary>
        [NonSerialized]
        private uint rotationPointerId;
        #region View mode

        /// <summary>
        /// Minimum allowed value of RotationX property.
        /// </summary>
        internal double m_dRotationXMinimum = -720;

        /// <summary>
        /// Maximum allowed value of RotationX property.
        /// </summary>
        internal double m_dRotationXMaximum = 720;

        /// <summary>
        /// Minimum allowed value of RotationZ property.
        /// </summary>
        internal double m_dRotationZMinimum = -720;

        /// <summary>
        /// Maximum allowed value of RotationZ property.
        /// </summary>
        internal double m_dRotationZMaximum = 720;

        /// <summary>
        /// Minimum allowed value of RotationY property.
        /// </summary>
        internal double m_dRotationYMinimum = -720;

        /// <summary>
        /// Maximum allowed value of RotationY property.
        /// </summary>
        internal double m_dRotationYMaximum = 720;
        #endregion View mode

        #region View distance
        /// <summary>
        /// Minimum view distance.
        /// </summary>
        internal double m_dMinViewDist = 50;

        /// <summary>
        /// Current view distance.
        /// </summary>
        internal double m_dViewDistance = 200;
        #endregion View distance

        #region Projection mode
        /// <summary>
        /// Current projection mode.
        /// </summary>
        internal ProjectionType m_eProjection = ProjectionType.Perspective;
        #endregion Projection mode

        /// <summary>
        /// Rendering: horizontal pointer device rotation axis (x axis is pointing right, and y axis is pointing towards up).
        /// </summary>
        [NonSerialized]
        private Vector3 devicePointerHorizRotationAxis;
        #endregion Members

        #region Constructors and intializers
        /// <summary>
        /// Camera constructor.
        /// </summary>
        public Camera3D(View3DBase owner) :
            base(owner)
        {
            // Until SetScreenMappingScales runs, all matrices assume aspect ratio 1.
            Init();
        }
        /// <summary>
        /// Default constructor. (needed for serialization)
        /// </summary>
        public Camera3D()
        {
            Init();
        }
        /// <summary>
        /// Internal dispose for deleting the inner objects.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned children are disposed only on explicit disposal; the references are cleared in
            // both cases.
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
        /// <summary>
        /// Common init routine called by constructors.
        /// </summary>
        private void Init()
        {
            // Init the matrices by creating empty instances:
            Init_views();
            // Create the target object:
            Init_target();
            // Create rotation snapping object:
            SetSnapOptions(null);
            // Rebuild the view matrix:
            Init_viewMatrix();
            // Rebuild the projection matrices:
            Init_projMatrix();
        }
        #endregion Constructors and intializers
        /// <summary>
        /// Setups for the new empty matrix objects which will be later used to calculate the final matrices.
        /// </summary>
        private void Init_views()
        {
            viewMatrix = new Matrix();
            projMatrix = new Matrix();
            orthoMinMatrix = new Matrix();
            viewMinMatrix = new Matrix();
            devicePointerHorizRotationAxis = Vector3.UnitY;
            // Starting at 1 lets projection matrices be built before SetScreenMappingScales is
            // first called; a zero aspect ratio would block them.
            _lastMinimumScreenContraction = 1;
            _lastAspectRatio = 1;
            _lastScreenContraction = 1;
        }

        /// <summary>
        /// Handles target object initialization.
        /// </summary>
        private void Init_target()
        {
            m_target = new PointDoubleXYZ(this, 0, 0, 0);
        }

        #region Euler angle rotations
        /// <summary>
        /// X and Y are stored while view matrix rebuilds are locked, so Init_viewMatrix returns
        /// early for them. Unlocking before Z lets the Z setter build the matrix once from all
        /// three angles. If Z were set inside the lock, the view matrix would stay stale. Each
        /// setter still relocks the pointer axis and raises an event.
        /// </summary>
        public void SetEulerAngles(double X, double Y, double Z)
        {
            m_bLockRotationUpdates = true;
            RotationX = X;
            RotationY = Y;
            m_bLockRotationUpdates = false;
            RotationZ = Z;
        }
        private void SetRotationX(double value)
        {
            m_dRotationX = value;
            // The value is clamped to the configured limits, and the change is always reported
            // even when it is clamped.
            if (m_dRotationX > this.m_dRotationXMaximum)
            {
                m_dRotationX = m_dRotationXMaximum;
            }
            if (m_dRotationX < this.m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
            }
            RotationSettingsChanged();
        }

        private void SetRotationXMinimum(double value)
        {
            m_dRotationXMinimum = value;
            // The minimum is kept at least 0.1 below the maximum. Example: with maximum 720, a
            // requested 800 becomes 719.9. The current angle is pulled up only when it falls
            // outside, and only then is a change reported.
            if (m_dRotationXMinimum > m_dRotationXMaximum - 0.1)
            {
                m_dRotationXMinimum = m_dRotationXMaximum - 0.1;
            }
            if (m_dRotationX < this.m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
                RotationSettingsChanged();
            }
        }

        private void SetRotationXMaximum(double value)
        {
            m_dRotationXMaximum = value;
            // The maximum is kept at least 0.1 above the minimum, and the angle is pulled down
            // only when it exceeds it.
            if (m_dRotationXMaximum < m_dRotationXMinimum + 0.1)
            {
                m_dRotationXMaximum = m_dRotationXMinimum + 0.1;
            }
            if (m_dRotationX > this.m_dRotationXMaximum)
            {
                m_dRotationX = m_dRotationXMaximum;
                RotationSettingsChanged();
            }
        }

        private void SetRotationZ(double value)
        {
            m_dRotationZ = value;
            if (m_dRotationZ > this.m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
            }
            if (m_dRotationZ < this.m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
            }
            RotationSettingsChanged();
        }

        private void SetRotationZMinimum(double value)
        {
            m_dRotationZMinimum = value;
            if (m_dRotationZMinimum > m_dRotationZMaximum - 0.1)
            {
                m_dRotationZMinimum = m_dRotationZMaximum - 0.1;
            }
            if (m_dRotationZ < this.m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
                RotationSettingsChanged();
            }
        }

        private void SetRotationZMaximum(double value)
        {
            m_dRotationZMaximum = value;
            if (m_dRotationZMaximum < m_dRotationZMinimum + 0.1)
            {
                m_dRotationZMaximum = m_dRotationZMinimum + 0.1;
            }
            if (m_dRotationZ > this.m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
                RotationSettingsChanged();
            }
        }

        private void SetRotationY(double value)
        {
            m_dRotationY = value;
            if (m_dRotationY > this.m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
            }
            if (m_dRotationY < this.m_dRotationYMinimum)
            {
                m_dRotationY = m_dRotationYMinimum;
            }
            RotationSettingsChanged();
        }

        private void SetRotationYMinimum(double value)
        {
            m_dRotationYMinimum = value;
            if (m_dRotationYMinimum > m_dRotationYMaximum - 0.1)
            {
                m_dRotationYMinimum = m_dRotationYMaximum - 0.1;
            }
            if (m_dRotationY < this.m_dRotationYMinimum)
            {
                m_dRotationY = m_dRotationYMinimum;
                RotationSettingsChanged();
            }
        }

        private void SetRotationYMaximum (double value)
        {
            m_dRotationYMaximum = value;
            if (m_dRotationYMaximum < m_dRotationYMinimum + 0.1)
            {
                m_dRotationYMaximum = m_dRotationYMinimum + 0.1;
            }
            if (m_dRotationY > this.m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
                RotationSettingsChanged();
            }
        }
        #endregion Euler angle rotations
        /// <summary>
        /// Internal, unchecked target setter.
        /// Optimized for de-serialization without constructor call.
        /// </summary>
        /// <param name="value"></param>
        private void SetTarget(PointDoubleXYZ value)
        {
            // An old target that differs from the new one is disposed, since the camera owns its
            // target.
            if (m_target != null && m_target != value)
            {
                m_target.Dispose();
            }
            m_target = value;
            // A point with any NaN coordinate is rejected with ArgumentException.
            if (value != null && (double.IsNaN(value.X) || double.IsNaN(value.Y) || double.IsNaN(value.Z)))
            {
                throw new ArgumentException("Values within target point can not be NaN");
            }
            if (m_target != null)
            {
                m_target.SetNewParent(this);
            }
            else
            {
                // Null is replaced by a new point at the origin, so the target is not null after a
                // set.
                Init_target();
            }
            Init_viewMatrix();
        }

        /// <summary>
        /// Internal, unchecked <see cref="UserInteractionRotateSnappingOptions"/> setter.
        /// Optimized for de-serialization without constructor call.
        /// </summary>
        /// <param name="value">Snapping options</param>
        private void SetSnapOptions(UserInteractionRotateSnappingOptions value)
        {
            // An old options object that differs from the new one is disposed; the camera owns it.
            if (m_SnapOptions != null && m_SnapOptions != value)
            {
                m_SnapOptions.Dispose();
            }
            m_SnapOptions = value;
            if (m_SnapOptions != null)
            {
                m_SnapOptions.SetNewParent(this);
            }
            else
            {
                // Null yields a fresh default options object.
                m_SnapOptions = new UserInteractionRotateSnappingOptions();
            }
        }


        /// <summary>
        /// Sets projection type.
        /// </summary>
        /// <param name="value">Projection type.</param>
        private void SetProjection(ProjectionType value)
        {
            // Always rebuilds and notifies, even if the type does not change.
            this.m_eProjection = value;
            Init_projMatrix();
            // Invalidate:
            OnPropertyChanged(this, this, 0, "");
        }
        /// <summary>
        /// Sets minimum view distance.
        /// </summary>
        /// <param name="value">View distance.</param>
        private void SetMinimumViewDistance(double value)
        {
            this.m_dMinViewDist = value;
            // Raising the minimum above the current distance goes through ViewDistance, which
            // raises its own event. The return avoids a second one.
            if (m_dMinViewDist > m_dViewDistance)
            {
                ViewDistance = m_dMinViewDist;
                return;
            }
            // Invalidate:
            OnPropertyChanged(this, this, 0, "");
        }
        /// <summary>
        /// Sets view distance.
        /// </summary>
        /// <param name="value">View distance.</param>
        private void SetViewDistance(double value)
        {
            // Distances below the minimum are clipped with an information message rather than
            // rejected.
            if (value < m_dMinViewDist)
            {
                value = m_dMinViewDist;
                OnChartMessage(MessageSeverity.Information, MessageType.CameraPositioningFailed, "Requested view distance is less than 'Minimum View Distance' property value. Value is clipped to match the 'Minimum View Distance'.");
            }
            m_dViewDistance = value;
            // Both matrices are rebuilt because the orthographic projection size follows the view
            // distance.
            Init_viewMatrix_and_perspectiveMatrices();
            // Invalidate:
            OnPropertyChanged(this, this, 0, "");
        }
        private void SetFOV(double value)
        {
            // The FOV is kept within 1..90 degrees.
            if (value < 1)
            {
                value = 1;
            }
            if (value > 90)
            {
                value = 90;
            }
            m_dFovAngle = value;
            Init_projMatrix();
            // Invalidate:
            OnPropertyChanged(this, this, 0, "");
        }
        /// <summary>
        /// Sets orientation mode.
        /// </summary>
        internal void SetOrientationMode(OrientationModes value)
        {
            // Setting the same mode does nothing. The stored angles are kept and read under the
            // new mode, so the view generally changes.
            if (m_eOrientationMode != value)
            {
                m_eOrientationMode = value;
                Init_viewMatrix();
                LockPointerDeviceHorizRotationAxis();
                OnPropertyChanged(this, this, 0, "");
            }
        }        
        /// <summary>
        /// Sets the view matrix directly and updates the combined view projection matrix.
        /// </summary>
        /// <param name="value">View matrix.</param>
        [Conditional("DEBUG_CAM_LOCATION")]
        internal void SetViewMatrix(object value)
        {
            // A value that is not a boxed Matrix throws InvalidCastException.
            Matrix valueAsMatrix = (Matrix)value;

            viewMatrix = valueAsMatrix;

            viewPerspMatrix = viewMatrix * projMatrix;

            OnPropertyChanged(this, this, 0, "");
        }

        #region Camera angle setter.
        /// <summary>
        /// Set custom camera position and projection settings.
        /// </summary>
        /// <param name="predefinedCamera">Predefined camera position and projection settings.</param>
        public void SetPredefinedCamera(PredefinedCamera predefinedCamera)
        {
            // Get view parameters:
            InitCameraView_Predefined(predefinedCamera);
            // Invalidate:
            OnPropertyChanged(this, this, 0, "");
        }

        /// <summary>
        /// Sets camera plot area screen mapping scales.
        /// </summary>
        internal void SetScreenMappingScales(float screenContraction, float aspectRatio, float minimumScreenContraction)
        {
            // Matrices are rebuilt only when one of the three values changes, compared exactly.
            if (screenContraction != _lastScreenContraction || aspectRatio != _lastAspectRatio || minimumScreenContraction != _lastMinimumScreenContraction)
            {
                _lastScreenContraction = screenContraction;
                _lastAspectRatio = aspectRatio;
                _lastMinimumScreenContraction = minimumScreenContraction;
                // Both are rebuilt because the projection depends on the aspect ratio.
                Init_viewMatrix_and_perspectiveMatrices();
            }
        }
        #endregion Camera angle setter.


        #region Camera initializers

        /// <summary>
        /// Sets camera view to specified configuration.
        /// </summary>
        /// <param name="cfg">Camera view configuration.</param>
        internal void InitCameraView_Predefined(PredefinedCamera cfg)
        {
            // Presets write the fields directly. They skip the rotation limits, the minimum view
            // distance and the per-setter events, and they always switch to ZXY_Extrinsic.
            // SetPredefinedCamera raises the single event afterwards.
            this.m_eOrientationMode = OrientationModes.ZXY_Extrinsic;
            switch (cfg)
            {
                case PredefinedCamera.TopOrthographicXZ:
                    this.m_dRotationX = 90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    // Target coordinates are assigned to the point's fields rather than through
                    // its setters.
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.TopOrthographicZX:
                    this.m_dRotationX = 90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 90;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.UnderOrthographicXZ:
                    this.m_dRotationX = -90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.UnderOrthographicZX:
                    this.m_dRotationX = -90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 90;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.FrontOrthographic:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.BackOrthographic:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 180;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.LeftOrthographic:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 90;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.RightOrthographic:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 270;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Orthographic;
                    break;
                case PredefinedCamera.TopPerspectiveXZ:
                    this.m_dRotationX = 90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.TopPerspectiveZX:
                    this.m_dRotationX = 90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 90;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.UnderPerspectiveXZ:
                    this.m_dRotationX = -90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.UnderPerspectiveZX:
                    this.m_dRotationX = -90;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 90;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.FrontPerspective:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.BackPerspective:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 180;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.LeftPerspective:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 90;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.RightPerspective:
                    this.m_dRotationX = 0;
                    this.m_dRotationY = 270;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = 0;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                case PredefinedCamera.PiePerspective:
                    this.m_dRotationX = 60;
                    this.m_dRotationY = 0;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 300;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = -20;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
                // Any value not listed gets this angled perspective view.
                default:
                    this.m_dRotationX = 20;
                    this.m_dRotationY = -25;
                    this.m_dRotationZ = 0;
                    this.m_dViewDistance = 180;
                    this.m_target.m_dX = 0;
                    this.m_target.m_dZ = 0;
                    this.m_target.m_dY = -10;
                    this.m_eProjection = ProjectionType.Perspective;
                    break;
            }
            // Recalculate affine transform matrices:
            // The projection is built first so that Init_viewMatrix combines the new view with the
            // new projection. Init_projMatrix alone would pair the new projection with the old
            // view matrix.
            Init_projMatrix();
            Init_viewMatrix();
            // The ZXY_Extrinsic axis is read from the new viewMatrix.
            LockPointerDeviceHorizRotationAxis();
        }
        #endregion Camera initializers

        /// <summary>
        /// Update camera configuration when view settings are changed.
        /// </summary>
        private void RotationSettingsChanged()
        {
            // The view matrix is rebuilt before the axis lock because the ZXY_Extrinsic branch
            // reads the axis from viewMatrix.
            Init_viewMatrix();
            LockPointerDeviceHorizRotationAxis();
            // Rotation changes carry ApplicationDataChanged explicitly.
            OnPropertyChanged(this, this, ApplicationDataChanged, "");
        }

        /// <summary>
        /// Sets values for private property <see cref="devicePointerHorizRotationAxis"/> 
        /// for using in axis selection methods. <see cref="GetDevicePointerHorizRotationAxis()"/>",
        /// </summary>
        public void LockPointerDeviceHorizRotationAxis()
        {
            Matrix camMat = GetNonTranslatedViewMatrix();
            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    Quaternion.RotationAxis(-Vector3.UnitZ, (float)Extensions.Extensions.DegToRad(m_dRotationZ));
                    Vector3 _camXAxis;
                    Vector3 _camYAxis;
                    MathRoutines.AnglesToCameraVectors(OrientationModes.XYZ_Mixed, new double[] 
                            {
                                Extensions.Extensions.DegToRad(m_dRotationX), 
                                Extensions.Extensions.DegToRad(m_dRotationY), 
                                Extensions.Extensions.DegToRad(m_dRotationZ)
                            }, 
                        out _camXAxis, out _camYAxis);
                    // Takes the second output of AnglesToAxes, which Init_viewMatrix treats as the
                    // camera up vector.
                    devicePointerHorizRotationAxis = _camYAxis;
                    break;
                case OrientationModes.ZXY_Extrinsic:
                    // Derived from the current view matrix, so viewMatrix must already reflect the
                    // angles.
                    Vector3 devicePointerHorizRot = MathRoutines.SolveNearestUnitAxis(camMat.Column2.ToNormalVector3());
                    devicePointerHorizRotationAxis = devicePointerHorizRot;
                    break;
                // Any other mode leaves the previously locked axis in place.
                default: global::ElvaRo.WPF.Charting.Diag.Asserts.AssertDev("This axis mode is not defined, so the old settings have been applied");
                    return;
            }
        }

        /// <summary>
        /// Gets the view matrix of the camera.
        /// </summary>
        private Matrix GetNonTranslatedViewMatrix()
        {
            // Returns the full view matrix, translation included. Callers read its rotation
            // columns.
            return viewMatrix;
        }

        #region Pointer rotation
        /// <summary>
        /// Starts rotating the camera with a pointer device.
        /// </summary>
        /// <param name="position">Pointer position.</param>
        /// <param name="pointerId">Pointer identifier.</param>
        internal void BeginPointerRotation(Double2 position, uint pointerId)
        {
            global::ElvaRo.WPF.Charting.Diag.DbgOut.LogFormat("Pointer rotation start: {0}, {1}", new object[] { position.X, position.Y });
            rotationLastPosition = position;
            rotationStartPosition = position;
            rotationPointerId = pointerId;
        }

        /// <summary>
        /// Ends rotating the camera with a pointer device.
        /// </summary>
        internal void EndPointerRotation()
        {
        }

        /// <summary>
        /// Rotates the camera by the pointer movement since the last handled position.
        /// </summary>
        /// <param name="position">Pointer position.</param>
        /// <param name="pointerId">Pointer identifier.</param>
        /// <returns>Success flag.</returns>
        internal bool RotateByPointer(Double2 position, uint pointerId)
        {
            // Moves from another pointer are ignored but still reported as success.
            if (pointerId != rotationPointerId)
            {
                return true;
            }
            Matrix camMat = GetNonTranslatedViewMatrix();
            Double2 delta = position - rotationLastPosition;
            // The last position advances before the rotation is tried, so a rejected move is
            // consumed rather than accumulated.
            rotationLastPosition = position;
            float horizAngle = (float)delta.X;
            float vertAngle = (float)delta.Y;
            Vector3 horizRotationAxis = GetDevicePointerHorizRotationAxis();
            // In a SharpDX look-at matrix the first three entries of Column1 are the camera right
            // axis, so vertical pointer motion tilts about it.
            Vector3 vertRotationAxis = (Vector3)camMat.Column1;
            Vector3 eyeOffset = camMat.Column3.ToNormalVector3() * (float)m_dViewDistance;
            Vector3 upVector = (Vector3)camMat.Column2;
            m_target.ToVector3();
            Quaternion vertRotation = Quaternion.RotationAxis(vertRotationAxis, vertAngle);
            Quaternion rotation = Quaternion.RotationAxis(horizRotationAxis, horizAngle) * vertRotation;
            Vector3 viewDirection = Vector3.Transform(eyeOffset, rotation).Normalized();
            Vector3 newUpVector = Vector3.Transform(upVector, rotation);
            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    double upAngle = newUpVector.AngleDegToVector(horizRotationAxis);
                    // The up vector is snapped to the horizontal rotation axis, flipped when the
                    // rotated up points more than 90° away from it. Example: an up angle of 120°
                    // gives the negated axis.
                    newUpVector = horizRotationAxis * (float)(upAngle > 90 ? -1 : 1);
                    // An up vector parallel to the view cannot form a view matrix. The move is
                    // rejected with a one-time warning, and the angles stay unchanged.
                    if (newUpVector.IsParallelTo(viewDirection))
                    {
                        LogOrientationWarning("Rotation can not be applied in this orientation.");
                        return false;
                    }
                    return SetOrientation(viewDirection, newUpVector);
                case OrientationModes.ZXY_Extrinsic:
                    return SetOrientation(viewDirection, newUpVector);
                default:
                    // Only the two modes above are supported. Any other mode throws.
                    throw new ChartException(this, MessageType.InvalidPropertySetting, "Orientation mode is not supported in pointer rotation.", true);
            }
        }

        /// <summary>
        /// Gets the horizontal pointer device rotation axis.
        /// </summary>
        [DebuggerStepThrough]
        private Vector3 GetDevicePointerHorizRotationAxis()
        {
            return devicePointerHorizRotationAxis;
        }
        #endregion Pointer rotation

        /// <summary>
        /// Position camera at specific location, targeting at specific point.
        /// </summary>
        /// <param name="eyeLocation">Camera location.</param>
        /// <param name="target">Target.</param>
        /// <param name="upVector">Up vector, (default: zero, derived from current orientation)</param>
        internal void SetCameraAsLookingTowardsTarget(Vector3 eyeLocation, Vector3 target, Vector3 upVector = default)
        {
            m_target.SetValues(target.X, target.Y, target.Z);

            // This points from the eye to the target, and its length is the view distance.
            Vector3 viewDirection = -(eyeLocation - target);
            float viewDistance = viewDirection.Length();           
            
            // When the target is too close, the eye stays fixed and the target moves outward along
            // the same direction. Example: eye (0,0,0), target (0,0,10) and minimum 50 give target
            // (0,0,50) and distance 50.
            if (viewDistance < m_dMinViewDist)
            {
                OnChartMessage(MessageSeverity.Information, MessageType.CameraPositioningFailed, string.Format("Given view direction is {0}, which is less than 'Minimum View Distance' property value {1}. Distance is clipped to match the 'Minimum View Distance'.", m_dMinViewDist, viewDistance));                
                viewDistance = (float)m_dMinViewDist;
                target = eyeLocation + viewDirection.Normalized() * viewDistance;
                m_target.SetValues(target.X, target.Y, target.Z);
            }
            // Stored before SetOrientation so an orthographic projection rebuilt there uses the
            // new distance.
            m_dViewDistance = viewDistance;

            // Update this camera:
            SetOrientation(viewDirection, upVector);
        }


        /// <summary>
        /// Converts a view direction and up vector into the stored angles for the current mode. The
        /// direction's length is not used here. Returns false when the view matrix is locked or
        /// needed the fallback up vector.
        /// </summary>
        internal bool SetOrientation(Vector3 viewDirection3DVector, Vector3 upVector = default)
        {
            m_target.ToVector3();

            // If user did not care to define value, apply defaults:
            if (upVector.IsZero)
            {
                // A zero up vector means the caller left it out. XYZ_Mixed then uses the locked
                // pointer axis, and other modes keep the current up column.
                upVector = m_eOrientationMode == OrientationModes.XYZ_Mixed ? devicePointerHorizRotationAxis : viewMatrix.Column2.ToNormalVector3();
            }

            double[] returnRotations = MathRoutines.CameraVectorsToAngles(m_eOrientationMode, viewDirection3DVector, upVector);            
            
            // AxesToAngles returns radians in X, Y, Z order.
            m_dRotationX = Extensions.Extensions.RadToDeg(returnRotations[0]); // Pitch(theta) Elevation
            m_dRotationY = Extensions.Extensions.RadToDeg(returnRotations[1]); // Yaw(psi) Heading
            m_dRotationZ = Extensions.Extensions.RadToDeg(returnRotations[2]); // Roll Bank

            // Out of range values are equalized close to value:
            if (m_dRotationX > this.m_dRotationXMaximum)
            {
                // Clamping here is silent and does not relock the pointer axis, unlike the
                // property setters.
                m_dRotationX = m_dRotationXMaximum;
            }
            if (m_dRotationX < this.m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
            }
            if (m_dRotationY > this.m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
            }
            if (m_dRotationY < this.m_dRotationYMinimum)
            {
                m_dRotationY = this.m_dRotationYMinimum;
            }
            if (m_dRotationZ > this.m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
            }
            if (m_dRotationZ < this.m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
            }

            bool retVal = Init_viewMatrix();
            // Only the orthographic size depends on view distance; the perspective matrix does
            // not, so it is left alone.
            if (m_eProjection != ProjectionType.Perspective)
            {
                Init_projMatrix();
            }
            OnPropertyChanged(this, this, 0, "");
            return retVal;
        }

        /// <summary>
        /// Update view matrix (only) by current rotation parameters.
        /// </summary>
        private bool Init_viewMatrix()
        {
            // While SetEulerAngles holds the lock, nothing is rebuilt and false is returned. The
            // matrices and cameraLocation keep their previous values.
            if (m_bLockRotationUpdates)
            {
                return false;
            }

            bool noBadWarningsEmitted_orientationAndViewMatrixOrientation_correspond = false;

            double yAngleRad = Extensions.Extensions.DegToRad(m_dRotationY);
            double xAngleRad = Extensions.Extensions.DegToRad(m_dRotationX);
            double zAngleRad = Extensions.Extensions.DegToRad(m_dRotationZ);
            
            // Calculate target point for camera position and up vector:
            Vector3 targetPoint = m_target.ToVector3();
            Vector3 cameraUpVector;
            Vector3 cameraViewDirection;
            MathRoutines.AnglesToCameraVectors(m_eOrientationMode, new double[] { xAngleRad, yAngleRad, zAngleRad }, out cameraViewDirection, out cameraUpVector);
            // The eye sits behind the target along the view direction. Example: direction (0,0,1),
            // distance 200 and target (0,-10,0) give an eye at (0,-10,-200).
            Vector3 cameraEyePotentialLocation = cameraViewDirection * (float)-m_dViewDistance;
            cameraLocation = cameraEyePotentialLocation + targetPoint;

            // Generate view matrix:
            Matrix newViewMatrix = Matrix.LookAtLH(cameraLocation, targetPoint, cameraUpVector);

            // Require both X and Y component lengths to be large enough.
            if (newViewMatrix.Column2.LengthSquared() < _const_ViewMatrixEpsilon || newViewMatrix.Column1.LengthSquared() < _const_ViewMatrixEpsilon)
            {
                // Recover by applying a slightly different up vector.
                bool isTurningUp = MathRoutines.AngleRadInFirstFullCircle(yAngleRad) > Math.PI ? false : true;
                // Reached when the right (Column1) or up (Column2) column has squared length below
                // 0.5, which happens when the up vector is nearly parallel to the view direction.
                // The replacement up is ±Z crossed with the view direction, so it is perpendicular
                // to it. The sign comes from isTurningUp, which is true when the Y angle, mapped
                // into the first full circle, is at most π.
                Vector3 newUpVectorForFix = Vector3.Cross((isTurningUp ? 1 : -1) * Vector3.UnitZ, cameraViewDirection).Normalized();
                newViewMatrix = Matrix.LookAtLH(cameraLocation, targetPoint, newUpVectorForFix);
                LogOrientationWarning("Chart Axis setup can not be applied fully, hence camera properties are invalid. Snap angle cams to avoid this problem. Auto recovery attempted so that IP result is could be visible.");
                noBadWarningsEmitted_orientationAndViewMatrixOrientation_correspond = false;
            }
            else
            {
                // A good matrix re-arms the once-only orientation warning, so the next degenerate
                // orientation is logged again.
                _orientationWarningLogged = false;
                noBadWarningsEmitted_orientationAndViewMatrixOrientation_correspond = true;
            }
            viewMatrix = newViewMatrix;

            // Combines with the projMatrix already in place, so the projection must be current
            // before this runs. Callers that change both rebuild the projection first.
            viewPerspMatrix = viewMatrix * projMatrix;
            viewMinMatrix = viewMatrix * orthoMinMatrix;

            return noBadWarningsEmitted_orientationAndViewMatrixOrientation_correspond;
        }

        /// <summary>
        /// Logs a problematic camera orientation warning once until the orientation becomes valid again.
        /// </summary>
        /// <param name="message">Warning message.</param>
        private void LogOrientationWarning(string message)
        {
            if (!_orientationWarningLogged && m_Chart != null)
            {
                string modeNote = m_eOrientationMode != OrientationModes.XYZ_Mixed ? " (orientation mode)" : "";
                string text = string.Format("Camera orientation X={0}, Y={1}, Z={2}{3}: {4}", new object[] { m_dRotationX, m_dRotationY, m_dRotationZ, modeNote, message });
                m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.ProblematicCameraOrientation, this, text, null, false, null);
                _orientationWarningLogged = true;
            }
        }

        #region Orthographic view area
        /// <summary>
        /// Gets the orthographic view area size matching the specified view distance.
        /// </summary>
        /// <param name="distance">View distance.</param>
        /// <returns>View area size.</returns>
        public SizeFloat DistanceToOrthographicViewArea(double distance)
        {
            // Uses the last aspect ratio passed to SetScreenMappingScales, which is 1 until then.
            return DistanceToOrthographicViewArea(distance, _lastAspectRatio, Extensions.Extensions.DegToRad(m_dFovAngle));
        }

        /// <summary>
        /// Gets the view distance matching the specified orthographic view area size.
        /// </summary>
        /// <param name="ViewArea">View area size.</param>
        /// <returns>View distance.</returns>
        public float OrthographicViewAreaToDistance(SizeFloat ViewArea)
        {
            return OrthographicViewAreaToDistance(ViewArea, _lastAspectRatio, Extensions.Extensions.DegToRad(m_dFovAngle));
        }

        /// <summary>
        /// Gets the orthographic view area size matching the specified view distance, aspect ratio and field of view.
        /// </summary>
        internal static SizeFloat DistanceToOrthographicViewArea(double distance, double aspectRatio, double fov)
        {
            double width;
            // The base size is the width of the perspective frustum at this distance,
            // 2·d·tan(fov/2). It goes to the shorter screen side, and the longer side is scaled by
            // the aspect ratio (width/height). Example: d=200, fov 45° gives 165.7; aspect 2 gives
            // 331.4×165.7, and aspect 0.5 gives 165.7×331.4.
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
        /// Gets the view distance matching the specified orthographic view area, aspect ratio and field of view.
        /// </summary>
        public static float OrthographicViewAreaToDistance(SizeFloat viewArea, double aspectRatio, double fov)
        {
            // This inverts DistanceToOrthographicViewArea. It picks the distance at which the
            // whole area just fits on a screen of this aspect ratio. A zero height makes areaRatio
            // infinite, so the width decides.
            double areaRatio = viewArea.Width / viewArea.Height;
            double size = areaRatio < aspectRatio ? viewArea.Height : viewArea.Width;
            // Scaling applies when the chosen side is the longer screen side, reducing it back to
            // the shorter-side base size. Example: 331.4×165.7, aspect 2, fov 45° gives 331.4·0.5
            // = 165.7, then 165.7/2/0.4142 ≈ 200.
            if (areaRatio < aspectRatio == aspectRatio < 1)
            {
                size *= aspectRatio < 1 ? aspectRatio : 1 / aspectRatio;
            }
            return (float)(size / 2 / Math.Tan(fov / 2));
        }
        #endregion Orthographic view area

        /// <summary>
        /// Initializes projection matrices.
        /// </summary>
        private void Init_projMatrix()
        {
            // With a zero aspect ratio nothing is rebuilt, and all matrices keep their previous
            // values.
            if (_lastAspectRatio == 0)
            {
                global::ElvaRo.WPF.Charting.Diag.Asserts.AssertDev("Camera3D.Init_projMatrix: _lastScreenContraction == 0");                
                OnChartMessage(MessageSeverity.RecoverableError, MessageType.DrawingOfImageFailed, "Can't draw the image: perspective might be too extreme.");
                return;
            }
            if (m_eProjection == ProjectionType.Orthographic)
            {
                // Without a View3DBase owner this returns before the combined matrices are
                // refreshed.
                if (!(this.m_Parent is View3DBase))
                {
                    return;
                }
                // Calculate orthographic frustum area at view:
                float aspectRatio = _lastAspectRatio;
                // The orthographic area follows the view distance, so zooming by distance works as
                // it does in perspective.
                SizeFloat size = DistanceToOrthographicViewArea(m_dViewDistance, aspectRatio, Extensions.Extensions.DegToRad(m_dFovAngle));               
                projMatrix = Matrix.OrthoLH(size.Width, size.Height, m_fNearClipDist, m_fFarClipDist);
            }
            else if (m_eProjection == ProjectionType.OrthographicLegacy)
            {
                if (this._lastAspectRatio < 1)
                {
                    // Legacy orthographic keeps 200 units on the shorter side, whatever the view
                    // distance is.
                    projMatrix = Matrix.OrthoLH(_const_base_distance, _const_base_distance / _lastAspectRatio, m_fNearClipDist, m_fFarClipDist);
                }
                else
                {
                    projMatrix = Matrix.OrthoLH(_const_base_distance * _lastAspectRatio, _const_base_distance, m_fNearClipDist, m_fFarClipDist);
                }
            }
            else if (m_eProjection == ProjectionType.Perspective)
            {
                float persFovRad = (float)MathRoutines.DegreesAsRadians(m_dFovAngle);
                float w, h;                               
                if (_lastAspectRatio < 1)
                {
                    // These are cot(fov/2) scales. On wide screens the FOV is the vertical angle;
                    // on tall screens it is the horizontal one.
                    w = (float)(1 / Math.Tan(persFovRad * 0.5f));
                    h = w * _lastAspectRatio;
                }
                else
                {
                    h = (float)(1 / Math.Tan(persFovRad * 0.5f));
                    w = h / _lastAspectRatio;
                }
                float persVertAngleMappedOntoNearPlane;
                float persHorizAngleMappedOntoNearPlane;
                // These give the half-extents of the frustum at the near plane. Example: fov 45°,
                // aspect 2 and near 0.5 give h=2.414, w=1.207, a half width of 0.414 and a half
                // height of 0.207.
                persHorizAngleMappedOntoNearPlane = m_fNearClipDist / w;
                persVertAngleMappedOntoNearPlane = m_fNearClipDist / h;

                float left = -persHorizAngleMappedOntoNearPlane;
                // Bottom is positive and top is negative, which flips Y in the projection.
                // Swapping them turns the image upside down.
                float bottom = persVertAngleMappedOntoNearPlane;
                float right = persHorizAngleMappedOntoNearPlane;
                float top = -persVertAngleMappedOntoNearPlane;

                projMatrix = Matrix.PerspectiveOffCenterLH(left, right, top, bottom, m_fNearClipDist, m_fFarClipDist);

            }
            else
            {
                throw new ChartException(this, MessageType.MissingImplementation, "Camera3D.Init_projMatrix: missing projection type initialization.", true);
            }

            viewPerspMatrix = viewMatrix * projMatrix;
            // The minimum orthographic matrix is always rebuilt, with 200 units on the shorter
            // side, whatever the projection type.
            if (_lastAspectRatio < 1)
            {
                orthoMinMatrix = Matrix.OrthoLH(200, 200 / _lastAspectRatio, m_fNearClipDist, m_fFarClipDist);
            }
            else
            {
                orthoMinMatrix = Matrix.OrthoLH(200 * _lastAspectRatio, 200, m_fNearClipDist, m_fFarClipDist);
            }
            viewMinMatrix = viewMatrix * orthoMinMatrix;
        }


        /// <summary>
        /// Re-initializes view matrix and the projection matrices.
        /// </summary>
        internal bool Init_viewMatrix_and_perspectiveMatrices()
        {
            bool retVal = Init_viewMatrix();
            Init_projMatrix();
            return retVal;
        }

        /// <summary>
        /// Returns world 3D-coordinates of camera position.
        /// </summary>
        /// <returns></returns>
        public PointDouble3D GetLocationAs3DWorldCoord()
        {
            // This is the eye position from the last Init_viewMatrix that was not locked.
            return new PointDouble3D(cameraLocation.X, cameraLocation.Y, cameraLocation.Z);
        }   

        #region Serialization routines:
        /// <summary>
        /// Re-inits matrices after de-serialization.
        /// </summary>
        /// <param name="sc"></param>
        [OnDeserialized()]
        private void onDeserialized(StreamingContext sc)
        {
            // NonSerialized fields come back zeroed. Resetting them restores aspect ratio 1, so
            // the projection build below does not stop at the zero guard.
            Init_views();
            // The view matrix needs the deserialized target. Init_projMatrix then recombines both
            // matrices with the fresh projection.
            Init_viewMatrix();
            Init_projMatrix();
        }
        #endregion

        /// <summary>
        /// Last screen mapping values given to <see cref="SetScreenMappingScales"/>.
        /// </summary>
        [NonSerialized]
        private float _lastScreenContraction;
        /// <summary>
        /// Width divided by height of the plot area. Zero stops Init_projMatrix.
        /// </summary>
        [NonSerialized]
        private float _lastAspectRatio;
        [NonSerialized]
        private float _lastMinimumScreenContraction;


        /// <summary>
        /// Re-initializes needed matrices.
        /// </summary>
        /// <param name="invoker">Object invoking the update.</param>
        /// <param name="caller">Object which's data has changed.</param>
        /// <param name="invalidates">Invalidation flags.</param>
        /// <param name="invokerCallerNotes">Custom notes, why event is fired.</param>
        internal override void OnPropertyChanged(object invoker, object caller, uint invalidates, string invokerCallerNotes)
        {
            // Handling target point:
            if (caller == this.m_target)
            {
                // A change of the target point moves the eye, so the view matrix is rebuilt before
                // passing the event on.
                Init_viewMatrix();
            }
            // Every event leaving the camera carries ApplicationDataChanged, and this camera is
            // passed as the invoker.
            invalidates |= ApplicationDataChanged;
            // Pass on the event:
            base.OnPropertyChanged(this, caller, invalidates, invokerCallerNotes);
        }
        #region Public functions
        /// <summary>
        /// Initializes this node and the target point for the specified owner.
        /// </summary>
        /// <param name="obj">Owner node.</param>
        /// <returns>Result of the initialization.</returns>
        internal override bool SetNewParent(IChartNodeInt obj)
        {
            // The target is re-initialized with this camera as its owner. Either result being true
            // makes the return true.
            bool retVal = base.SetNewParent(obj);
            if (m_target != null)
            {
                retVal |= m_target.SetNewParent(this);
            }
            return retVal;
        }
        /// <summary>
        /// Gets string representation of this node.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            return string.Empty;
        }
        #endregion

        #region Getters & setters
        #region Clipping values

        /// <summary>
        /// Sets distance of the near rendering clipping plane. 
        /// Default value: 0.5.
        /// </summary>
        /// <param name="nearClipDist"></param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void SetNearClipDistance(float nearClipDist)
		{
			// The value is stored as given and takes effect in every projection matrix.
			this.m_fNearClipDist = nearClipDist;
			Init_projMatrix();
			// This calls the base directly, so this override does not add ApplicationDataChanged
			// here.
			base.OnPropertyChanged(this, this, 0, null);
		}

        /// <summary>
        ///  Gets distance of the near rendering clipping plane.
        ///  Default value: 0.5.
        /// </summary>
        /// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public float GetNearClipDistance()
        {
            // Return value:
            return this.m_fNearClipDist;
        }

        /// <summary>
        /// Sets the distance of the far rendering clipping plane.
        /// Default value: 20 000.
        /// </summary>
        /// <param name="farClipDist"></param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public void SetFarClipDistance(float farClipDist)
		{
			this.m_fFarClipDist = farClipDist;
			this.Init_projMatrix();
			base.OnPropertyChanged(this, this, 0, null);
		}

        /// <summary>
        /// Gets the distance of the far rendering clipping plane.
        /// Default value: 20 000.
        /// </summary>
        /// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public float GetFarClipDistance()
        {
            // Return value:
            return m_fFarClipDist;
        }
        #endregion Clipping values

            #region View mode

            /// <summary>
            /// Camera rotation around X axis.
            /// (Pitch, Elevation)
            /// </summary>
            [Description("Rotation around X axis, (Pitch, Elevation).")]
        public double RotationX
        {
            get
            {
                return m_dRotationX;
            }
            set
            {                
                // The value is clamped to the X limits and rebuilds the view unless SetEulerAngles
                // holds the lock.
                SetRotationX(value);
            }
        }


        [Description("Minimum allowed value of RotationX property.")]
        public double RotationXMinimum
        {
            get
            {
                return m_dRotationXMinimum;
            }
            set
            {
                // Keeps the 0.1 gap to the maximum and may pull the current angle inward.
                SetRotationXMinimum(value);
            }
        }
        [Description("Maximum allowed value of RotationX property.")]
        public double RotationXMaximum
        {
            get
            {
                return m_dRotationXMaximum;
            }
            set
            {
                SetRotationXMaximum(value);
            }
        }


        /// <summary>
        /// Camera up direction - rotation around Z axis, up-vector direction.
        /// (Roll, Bank)
        /// </summary>
        [Description("Camera up direction - rotation around Z axis, (Roll, Bank).")]
        public double RotationZ
        {
            get
            {
                return m_dRotationZ;
            }
            set
            {                
                SetRotationZ(value);
            }
        }


        [Description("Minimum allowed value of RotationZ property.")]
        public double RotationZMinimum
        {
            get
            {
                return m_dRotationZMinimum;
            }
            set
            {
                SetRotationZMinimum(value);
            }
        }
        [Description("Maximum allowed value of RotationZ property.")]
        public double RotationZMaximum
        {
            get
            {
                return m_dRotationZMaximum;
            }
            set
            {
                SetRotationZMaximum(value);
            }
        }



        /// <summary>
        /// Camera rotation around Y axis.
        /// </summary>
        [Description("Rotation around X axis, (Pitch, Elevation).")]
        public double RotationY
        {
            get
            {
                return m_dRotationY;
            }
            set
            {
                SetRotationY(value);
            }
        }


        [Description("Minimum allowed value of RotationY property.")]
        public double RotationYMinimum
        {
            get
            {
                return m_dRotationYMinimum;
            }
            set
            {
                SetRotationYMinimum(value);
            }
        }
        [Description("Maximum allowed value of RotationY property.")]
        public double RotationYMaximum
        {
            get
            {
                return m_dRotationYMaximum;
            }
            set
            {
                SetRotationYMaximum(value);
            }
        }

            #endregion View mode

            #region View distance

            /// <summary>
            /// Get / set minimum view distance.
            /// </summary>
            [Description("Minimum view distance.")]
        public double MinimumViewDistance
        {
            get
            {
                return m_dMinViewDist;
            }
            set
            {
                // The minimum view distance is at least 1.
                if (value < 1)
                {
                    value = 1;
                }
                SetMinimumViewDistance(value);
            }
        }

        /// <summary>
        /// Get / set view distance.
        /// </summary>
        [Description("View distance.")]
        public double ViewDistance
        {
            get
            {
                return m_dViewDistance;
            }
            set
            {
                // The 10000 cap is applied before the minimum-distance floor. A minimum above
                // 10000 therefore still wins.
                if (value > 10000)
                {
                    value = 10000;
                }
                this.SetViewDistance(value);
            }
        }
            #endregion View distance

        /// <summary>
        /// Field of view (FOV) angle.
        /// </summary>
        [Description("Field of view, that is, perspective angle.")]
        public double FieldOfViewAngle
        {
            get
            {
                return m_dFovAngle;
            }
            set
            {
                SetFOV(value);
            }
        }

        /// <summary>
        /// Target 3D world coordinate.
        /// </summary>
        [Description("Target 3D world coordinate. Camera is targeted towards this coordinate.")]
        public PointDoubleXYZ Target
        {
            get
            {
                return m_target;
            }
            set
            {
                // SetTarget already rebuilds the view matrix; this adds the notification.
                SetTarget(value);
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Gets camera projection type.
        /// </summary>
        [Description("Gets or sets camera projection type.")]
        public ProjectionType Projection
        {
            get
            {
                return m_eProjection;
            }
            set
            {
                SetProjection(value);
            }
        }

        /// <summary>
        /// Identifies type of orientation angle definitions used in camera orientation.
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
                SetOrientationMode(value);
            }
        }

        #endregion Getters & setters
    }
}

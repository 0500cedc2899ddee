/*
 * Keeps the state of a 3D chart camera: three Euler angles in degrees with per-axis limits, a
 * target point, a view distance, a field of view, clip distances and a projection type. From that
 * state it derives the cached view, projection and combined matrices used for drawing. Each
 * setting is a dependency property whose coerce callback clamps the value and whose changed
 * callback compares it with an m_ backing field before calling a private Set method, which clamps
 * again, rebuilds the matrices and raises NotifyChanged. Internal paths such as predefined
 * cameras, pointer dragging, SetDirection and SetLocationAndTarget write the backing fields first
 * and then push them with SetCurrentValue; because the fields already match, the changed callbacks
 * return at once instead of looping. The owning view supplies the aspect scale through
 * Init_AspectR, and the projection matrix depends on it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using SharpDX;
using ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>  
    /// Camera in 3D view.
    /// </summary>
    [Serializable ]   
    [Description("Camera in 3D view.")]   
    public class Camera3D : ChartNode  
    {
        /// <summary>
        /// Creates a camera owned by the given view.
        /// </summary>
        public Camera3D(View3DBase owner) : base(owner)
        {
            // Init must run in each constructor, because the cached matrices, the target and the
            // snap options are not created anywhere else before the first draw.
            Init();
        }

        /// <summary>
        /// Parameterless constructor, used by CreateInstanceCore when WPF's Freezable machinery
        /// clones the camera; it builds the same default state as the owned constructor.
        /// </summary>
        public Camera3D() : base()
        {
            Init();
        }

        #region Destructor().

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">true or false.</param>        
        /// <exclude />
        protected override void Dispose(bool disposing)
        {
            // Only an explicit dispose disposes the owned target and snap options, but both
            // references are cleared either way so that later code sees null rather than a
            // disposed object.
            if (disposing)
            {
                if (m_target != null)
                    m_target.Dispose();
                if (m_SnapOptions != null)
                    m_SnapOptions.Dispose();
            }

            m_target = null;
            m_SnapOptions = null;

            base.Dispose(disposing);
        }

        #endregion


        #region Init

        /// <summary>
        /// Serves as the default metadata of OrientationModeProperty, and m_eOrientationMode is
        /// initialised to the same mode, so the property and the field agree on a fresh camera.
        /// </summary>
        private const OrientationModes m_eDefaultOrientationMode = OrientationModes.ZXY_Extrinsic;

        /// <summary>
        /// Squared length limit of view matrix axes below which the orientation is considered degenerate.
        /// </summary>
        [NonSerialized]
        private static readonly float s_fMinAxisLengthSquared = 0.5f;

        /// <summary>
        /// View area size of the legacy orthographic projection.
        /// </summary>
        [NonSerialized]
        private static readonly float s_fLegacyOrthographicSize = 200f;

        /// <summary>
        /// Cached view matrix, rebuilt by UpdateViewMatrix from the angles, target and distance.
        /// This field and the others marked NonSerialized come back zeroed after deserialization,
        /// which is why OnDeserialized recomputes them.
        /// </summary>
        [NonSerialized]
        internal Matrix m_matrixView;
        /// <summary>
        /// Axis around which horizontal pointer drags turn the camera. ResetMatrices sets it to
        /// UnitY, and LockPointerDeviceHorizRotationAxis re-derives it after every orientation
        /// change.
        /// </summary>
        [NonSerialized]
        private Vector3 m_horizRotationAxis;
        /// <summary>
        /// Eye position computed in UpdateViewMatrix as the target minus the view direction scaled
        /// by the view distance.
        /// </summary>
        [NonSerialized]
        internal Vector3 m_location;
        [NonSerialized]
        internal Matrix m_matrixProj;
        /// <summary>
        /// Orthographic projection over a fixed 200-unit area stretched along the longer side.
        /// UpdateProjectionMatrix rebuilds it whatever the current projection type is.
        /// </summary>
        [NonSerialized]
        internal Matrix m_matrixProjFixedOrtho;
        [NonSerialized]
        internal Matrix m_matrixViewFixedOrthoProj;
        /// <summary>
        /// While true, UpdateViewMatrix returns false without rebuilding. Only SetEulerAngles sets
        /// it, so that the matrix is built once after all three angles are in place.
        /// </summary>
        [NonSerialized]
        private bool m_bUpdateImps_Block;
        [NonSerialized]
        private float m_fOrthographicAlignableScaleX;
        /// <summary>
        /// Aspect ratio read by UpdateProjectionMatrix and by the orthographic area conversions. A
        /// value of 0 makes UpdateProjectionMatrix report an error and leave the projection
        /// unchanged.
        /// </summary>
        [NonSerialized]
        private float m_fOrthographicOffsetScaleX;
        [NonSerialized]
        private float m_fIntermediateBufferScaleX;
        [NonSerialized]
        internal Matrix m_matrixViewProjMat;
        /// <summary>
        /// Keeps ReportProblematicOrientation to a single warning until UpdateViewMatrix next
        /// builds a non-degenerate matrix and clears it.
        /// </summary>
        [NonSerialized]
        private bool m_bOrientationWarningShown;
        /// <summary>
        /// The last pointer position is replaced on each move, so RotateByPointerDevice turns the
        /// camera by per-move deltas rather than by the distance from the start of the drag.
        /// </summary>
        [NonSerialized]
        private Double2 m_rotateStartPoint;
        [NonSerialized]
        private Double2 m_rotateLastPoint;
        /// <summary>
        /// Button mask captured at drag start. Moves reported with any other mask are ignored.
        /// </summary>
        [NonSerialized]
        private uint m_uiRotateButtons;

        /// <summary>
        /// The camera owns this point: SetTarget and Dispose dispose it, and SetOwner hands
        /// ownership on to it. It is serialized, unlike the cached matrices.
        /// </summary>
        internal PointDoubleXYZ m_target;
        internal OrientationModes m_eOrientationMode = OrientationModes.ZXY_Extrinsic;
        /// <summary>
        /// These serialized backing fields mirror the dependency properties and start at the same
        /// values the properties are registered with, for example 45 degrees of field of view and
        /// limits of ±720 degrees. The clip distances are reached only through SetNearClipDistance
        /// and SetFarClipDistance.
        /// </summary>
        private double m_dFovAngle = 45d;
        private float m_fNearClipDist = 0.5f;
        private float m_fFarClipDist = 20000f;
        internal double m_dRotationXMinimum = -720d;
        internal double m_dRotationXMaximum = 720d;
        internal double m_dRotationZMinimum = -720d;
        internal double m_dRotationZMaximum = 720d;
        internal double m_dRotationYMinimum = -720d;
        internal double m_dRotationYMaximum = 720d;
        internal double m_dMinViewDist = 50d;
        internal double m_dViewDistance = 200d;
        internal ProjectionType m_eProjection = ProjectionType.Perspective;

        /// <summary>
        /// Initializes matrices, target, snap options and view information.
        /// </summary>
        private void Init()
        {
            // The order matters. ResetMatrices sets the aspect scale to 1, because
            // UpdateProjectionMatrix refuses to run on 0. The target must exist before
            // UpdateViewMatrix reads it, and passing null to SetSnapOptions creates default
            // options.
            ResetMatrices();
            CreateDefaultTarget();
            SetSnapOptions(null);
            UpdateViewMatrix();
            UpdateProjectionMatrix();
        }

        /// <summary>
        /// Creates the default target at origin.
        /// </summary>
        private void CreateDefaultTarget()
        {
            // Pushing the new point into the Target property re-enters CoerceChanged_Target, which
            // finds the same reference already in m_target and returns, so SetTarget does not run
            // again.
            m_target = new PointDoubleXYZ(this, 0d, 0d, 0d);
            SetCurrentValue(TargetProperty, m_target);
        }

        /// <summary>
        /// Resets matrices, the horizontal rotation axis and scale factors.
        /// </summary>
        private void ResetMatrices()
        {
            // In SharpDX, default(Matrix) is all zeros rather than identity, so every matrix stays
            // zero until the Update methods fill it.
            m_matrixView = default(Matrix);
            m_matrixProj = default(Matrix);
            m_matrixProjFixedOrtho = default(Matrix);
            m_matrixViewFixedOrthoProj = default(Matrix);
            // The three scale factors are set to 1 rather than 0 here, which keeps
            // UpdateProjectionMatrix from rejecting the aspect ratio before the owner calls
            // Init_AspectR.
            m_horizRotationAxis = Vector3.UnitY;
            m_fIntermediateBufferScaleX = 1f;
            m_fOrthographicOffsetScaleX = 1f;
            m_fOrthographicAlignableScaleX = 1f;
        }

        /// <summary>
        /// Formatter deserialization runs no constructor, so the NonSerialized scale factors would
        /// arrive as 0. Resetting them first lets both matrices be rebuilt from the restored
        /// angles, target and distance.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            ResetMatrices();
            UpdateViewMatrix();
            UpdateProjectionMatrix();
        }
        #endregion

        #region Eulerians.

        /// <summary>
        /// Euler angles in degrees, the values the view matrix is actually built from. The Set
        /// methods and SetDirection keep each of them inside its min/max pair.
        /// </summary>
        internal double m_dRotationX;
        internal double m_dRotationZ;
        internal double m_dRotationY;

        /// <summary>
        /// Sets camera SetEulerAngles with Euler angles which are definition of the orientation in 3D space.  
        /// </summary>
        public void SetEulerAngles(double X, double Y, double Z)
        {
            // With the block set, SetRotationX and SetRotationY only store their clamped angles.
            // Their horizontal-axis update and notification still run against the old matrix; the
            // final SetRotationZ call, made after the block is cleared, rebuilds the matrix from
            // all three angles and brings the axis and listeners up to date.
            m_bUpdateImps_Block = true;

            SetRotationX(X);
            SetRotationY(Y);

            m_bUpdateImps_Block = false;

            SetRotationZ(Z);
        }
        #endregion

        #region Camera3DRotation
        #region X.

        public double RotationX
        {
            get { return (double)GetValue(Camera3D.RotationXProperty); }
            set { SetValue(Camera3D.RotationXProperty, value); }
        }

        /// <summary>
        /// Identifies the RotationX dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationXProperty =
            Camera3D.Register<double, Camera3D>("RotationX", 0d, CoerceChanged_RotationX, CoerceValue_RotationX, null);

        
        /// <summary>
        /// WPF raises this after coercion. The comparison with m_dRotationX stops the re-entry that
        /// happens when internal code has already stored the angle and then calls SetCurrentValue
        /// with the same number.
        /// </summary>
        internal static void CoerceChanged_RotationX(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;           
            double newValue = (double)e.NewValue;
            if (currentObject.m_dRotationX == newValue)
            {
                return;
            }
            currentObject.SetRotationX(newValue);
        }

        /// <summary>
        /// Clamps to the current limits. With the default limits of -720 and 720, setting 800
        /// stores 720 and setting -1000 stores -720.
        /// </summary>
        internal static object CoerceValue_RotationX(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;



            if (newValue > currentObject.m_dRotationXMaximum)
                newValue = currentObject.m_dRotationXMaximum;
            if (newValue < currentObject.m_dRotationXMinimum)
                newValue = currentObject.m_dRotationXMinimum;
            
            return newValue;
        }

        [Description("Minimum allowed value of RotationX property.")]
        public double RotationXMinimum
        {
            get { return (double)GetValue(Camera3D.RotationXMinimumProperty); }
            set { SetValue(Camera3D.RotationXMinimumProperty, value); }
        }


        public static readonly DependencyProperty RotationXMinimumProperty =
            Camera3D.Register<double, Camera3D>("RotationXMinimum", -720d, CoerceChanged_RotationXMinimum, CoerceValue_RotationXMinimum, null);

       
        /// <summary>
        /// Hands an accepted minimum to SetRotationXMinimum, which can also pull the current angle
        /// up to the new minimum.
        /// </summary>
        internal static void CoerceChanged_RotationXMinimum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationXMinimum == newValue)
                return;
            currentObject.SetRotationXMinimum(newValue);
        }

        /// <summary>
        /// Keeps the minimum at least 0.1 below the maximum. With a maximum of 720, a requested
        /// minimum of 719.95 is stored as 719.9.
        /// </summary>
        internal static object CoerceValue_RotationXMinimum(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;
            
            if (newValue > currentObject.m_dRotationXMaximum - 0.1)
                newValue = currentObject.m_dRotationXMaximum - 0.1;
            
            return newValue;
        }

        [Description("Maximum allowed value of RotationX property.")]
        public double RotationXMaximum
        {
            get { return (double)GetValue(Camera3D.RotationXMaximumProperty); }
            set { SetValue(Camera3D.RotationXMaximumProperty, value); }
        }

      
        public static readonly DependencyProperty RotationXMaximumProperty =
            Camera3D.Register<double, Camera3D>( "RotationXMaximum", 720d, CoerceChanged_RotationXMaximum, CoerceValue_RotationXMaximum, null);

        
        /// <summary>
        /// Hands an accepted maximum to SetRotationXMaximum, which can also pull the current angle
        /// down to the new maximum.
        /// </summary>
        internal static void CoerceChanged_RotationXMaximum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationXMaximum == newValue)
                return;
            currentObject.SetRotationXMaximum(newValue);
        }

        /// <summary>
        /// Keeps the maximum at least 0.1 above the minimum. With a minimum of -720, a requested
        /// maximum of -800 becomes -719.9.
        /// </summary>
        internal static object CoerceValue_RotationXMaximum(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;

            
            if (newValue < currentObject.m_dRotationXMinimum + 0.1)
                newValue = currentObject.m_dRotationXMinimum + 0.1;

           
            return newValue;
        }
        #endregion

        #region Z

        /// <summary>
        /// Camera up direction - rotation around Z axis, (Roll, Bank).
        /// </summary>
        [Description("Camera up direction - rotation around Z axis, (Roll, Bank).")]
        public double RotationZ
        {
            get { return (double)GetValue(Camera3D.RotationZProperty); }
            set { SetValue(Camera3D.RotationZProperty, value); }
        }


        /// <summary>
        /// Identifies the RotationZ dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationZProperty =
            Camera3D.Register<double, Camera3D>( "RotationZ", 0d, CoerceChanged_RotationZ, CoerceValue_RotationZ, null);

        
        /// <summary>
        /// Same guard as for X: a value already stored in m_dRotationZ, for example by
        /// SetDirection, does not trigger SetRotationZ again.
        /// </summary>
        internal static void CoerceChanged_RotationZ(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationZ == newValue)
            {                
                return;
            }
            currentObject.SetRotationZ(newValue);
        }

        /// <summary>
        /// Clamps into the Z limits, so with a maximum of 90 a requested 135 becomes 90 before the
        /// changed callback sees it.
        /// </summary>
        internal static object CoerceValue_RotationZ(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;

            if (newValue > currentObject.m_dRotationZMaximum)
                newValue = currentObject.m_dRotationZMaximum;
            if (newValue < currentObject.m_dRotationZMinimum)
                newValue = currentObject.m_dRotationZMinimum;
           
            return newValue;
        }

        /// <summary>
        /// Minimum allowed value of RotationZ property.
        /// </summary>
        [Description("Minimum allowed value of RotationZ property.")]
        public double RotationZMinimum
        {
            get { return (double)GetValue(Camera3D.RotationZMinimumProperty); }
            set { SetValue(Camera3D.RotationZMinimumProperty, value); }
        }


        /// <summary>
        /// Identifies the RotationZMinimum dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationZMinimumProperty =
            Camera3D.Register<double, Camera3D>( "RotationZMinimum", -720d, CoerceChanged_RotationZMinimum, CoerceValue_RotationZMinimum, null);

        
        /// <summary>
        /// Applies an accepted Z minimum through SetRotationZMinimum, which keeps the 0.1 gap and
        /// may move the current Z angle.
        /// </summary>
        internal static void CoerceChanged_RotationZMinimum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationZMinimum == newValue)
                return;
            currentObject.SetRotationZMinimum(newValue);
        }

        /// <summary>
        /// Keeps the 0.1-degree gap below the Z maximum, so the minimum and maximum can never meet
        /// or cross.
        /// </summary>
        internal static object CoerceValue_RotationZMinimum(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;
            
            if (newValue > currentObject.m_dRotationZMaximum - 0.1)
                newValue = currentObject.m_dRotationZMaximum - 0.1;
            // return.
            return newValue;
        }

        /// <summary>
        /// Maximum allowed value of RotationZ property.
        /// </summary>
        [Description("Maximum allowed value of RotationZ property.")]
        public double RotationZMaximum
        {
            get { return (double)GetValue(Camera3D.RotationZMaximumProperty); }
            set { SetValue(Camera3D.RotationZMaximumProperty, value); }
        }


        /// <summary>
        /// Identifies the RotationZMaximum dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationZMaximumProperty =
            Camera3D.Register<double, Camera3D>( "RotationZMaximum", 720d, CoerceChanged_RotationZMaximum, CoerceValue_RotationZMaximum, null);

        
        /// <summary>
        /// Applies an accepted Z maximum through SetRotationZMaximum, which may pull the current Z
        /// angle down.
        /// </summary>
        internal static void CoerceChanged_RotationZMaximum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationZMaximum == newValue)
                return;
            currentObject.SetRotationZMaximum(newValue);
        }

        /// <summary>
        /// Keeps the 0.1-degree gap above the Z minimum. For example, a minimum of 0 turns a
        /// requested maximum of 0 into 0.1.
        /// </summary>
        internal static object CoerceValue_RotationZMaximum(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;

            
            if (newValue < currentObject.m_dRotationZMinimum + 0.1)
                newValue = currentObject.m_dRotationZMinimum + 0.1;
            // return.
            return newValue;
        }
        #endregion

        #region Y
        
        /// <summary>
        /// Rotation around X axis, (Pitch, Elevation).
        /// </summary>
        [Description("Rotation around X axis, (Pitch, Elevation).")]
        public double RotationY
        {
            get { return (double)GetValue(Camera3D.RotationYProperty); }
            set { SetValue(Camera3D.RotationYProperty, value); }
        }


        /// <summary>
        /// Identifies the RotationY dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationYProperty =
            Camera3D.Register<double, Camera3D>( "RotationY", 0d, CoerceChanged_RotationY, CoerceValue_RotationY, null);

        
        /// <summary>
        /// Forwards a new Y angle to SetRotationY unless m_dRotationY already holds it.
        /// </summary>
        internal static void CoerceChanged_RotationY(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationY == newValue)
                return;
            currentObject.SetRotationY(newValue);
        }

        /// <summary>
        /// Clamps into the Y limits. DoPredefinedCameraSet relies on this: a stored 270 with a Y
        /// maximum of 180 is coerced to 180, which then differs from the field, so SetRotationY
        /// stores 180 and rebuilds.
        /// </summary>
        internal static object CoerceValue_RotationY(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;



            if (newValue > currentObject.m_dRotationYMaximum)
                newValue = currentObject.m_dRotationYMaximum;
            if (newValue < currentObject.m_dRotationYMinimum)
                newValue = currentObject.m_dRotationYMinimum;
            // return.
            return newValue;
        }

        /// <summary>
        /// Minimum allowed value of RotationY property.
        /// </summary>
        [Description("Minimum allowed value of RotationY property.")]
        public double RotationYMinimum
        {
            get { return (double)GetValue(Camera3D.RotationYMinimumProperty); }
            set { SetValue(Camera3D.RotationYMinimumProperty, value); }
        }


        /// <summary>
        /// Identifies the RotationYMinimum dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationYMinimumProperty =
            Camera3D.Register<double, Camera3D>( "RotationYMinimum", -720d, CoerceChanged_RotationYMinimum, CoerceValue_RotationYMinimum, null);

        
        /// <summary>
        /// Applies an accepted Y minimum through SetRotationYMinimum.
        /// </summary>
        internal static void CoerceChanged_RotationYMinimum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationYMinimum == newValue)
                return;
            currentObject.SetRotationYMinimum(newValue);
        }

        /// <summary>
        /// Keeps the Y minimum at least 0.1 below the Y maximum.
        /// </summary>
        internal static object CoerceValue_RotationYMinimum(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;
            
            if (newValue > currentObject.m_dRotationYMaximum - 0.1)
                newValue = currentObject.m_dRotationYMaximum - 0.1;
            

            // return.
            return newValue;
        }

        /// <summary>
        /// Maximum allowed value of RotationY property.
        /// </summary>
        [Description("Maximum allowed value of RotationY property.")]
        public double RotationYMaximum
        {
            get { return (double)GetValue(Camera3D.RotationYMaximumProperty); }
            set { SetValue(Camera3D.RotationYMaximumProperty, value); }
        }


        /// <summary>
        /// Identifies the RotationYMaximum dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationYMaximumProperty =
            Camera3D.Register<double, Camera3D>( "RotationYMaximum", 720d, CoerceChanged_RotationYMaximum, CoerceValue_RotationYMaximum, null);

        
        /// <summary>
        /// Applies an accepted Y maximum through SetRotationYMaximum.
        /// </summary>
        internal static void CoerceChanged_RotationYMaximum(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dRotationYMaximum == newValue)
                return;
            currentObject.SetRotationYMaximum(newValue);
        }

        /// <summary>
        /// Keeps the Y maximum at least 0.1 above the Y minimum.
        /// </summary>
        internal static object CoerceValue_RotationYMaximum(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;

            
            if (newValue < currentObject.m_dRotationYMinimum + 0.1)
                newValue = currentObject.m_dRotationYMinimum + 0.1;
           

            // return.
            return newValue;
        }
        #endregion
        #endregion


        #region View distance.      

        /// <summary>
        /// Gets or sets minimum View distance. This is a dependency property.
        /// </summary>
        [Description("Gets or sets minimum View distance. This is a dependency property.")]
        public double MinimumViewDistance
        {
            get { return (double)GetValue(Camera3D.MinimumViewDistanceProperty); }
            set { SetValue(Camera3D.MinimumViewDistanceProperty, value); }
        }


        /// <summary>
        /// Identifies the MinimumViewDistance dependency property.
        /// </summary>
        public static readonly DependencyProperty MinimumViewDistanceProperty =
            Camera3D.Register<double, Camera3D>( "MinimumViewDistance", 50.0, CoerceChanged_MinimumViewDistance, CoerceValue_MinimumViewDistance, null);

        
        /// <summary>
        /// Forwards a new minimum to SetMinimumViewDistance, which raises ViewDistance when the
        /// current distance falls below it.
        /// </summary>
        internal static void CoerceChanged_MinimumViewDistance(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dMinViewDist == newValue)
            {
                return;
            }
            currentObject.SetMinimumViewDistance(newValue);
        }

        /// <summary>
        /// Enforces a floor of 1.0 and no upper bound. Unlike the angle limits, the minimum is not
        /// checked against the current view distance here; SetMinimumViewDistance handles that
        /// afterwards.
        /// </summary>
        internal static object CoerceValue_MinimumViewDistance(DependencyObject d, object baseValue)
        {
            double newValue = (double)baseValue;
            if (newValue < 1.0)
                newValue = 1.0;
            return newValue;
        }

        /// <summary>
        /// Gets or sets view distance. This is a dependency property.
        /// </summary>
        [Description("Gets or sets view distance. This is a dependency property.")]
        public double ViewDistance
        {
            get { return (double)GetValue(Camera3D.ViewDistanceProperty); }
            set { SetValue(Camera3D.ViewDistanceProperty, value); }
        }


        /// <summary>
        /// Identifies the ViewDistance dependency property.
        /// </summary>
        public static readonly DependencyProperty ViewDistanceProperty =
            Camera3D.Register<double, Camera3D>( "ViewDistance", 200.0, CoerceChanged_ViewDistance, CoerceValue_ViewDistance, null);

        
        /// <summary>
        /// Forwards a new distance to SetViewDistance unless m_dViewDistance already holds it, as
        /// it does after DoPredefinedCameraSet or SetLocationAndTarget.
        /// </summary>
        internal static void CoerceChanged_ViewDistance(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dViewDistance == newValue)
            {
                return;
            }
            currentObject.SetViewDistance(newValue);
        }

        /// <summary>
        /// Clamps into the range from the current minimum view distance to 10000. With the default
        /// minimum of 50, setting 20 yields 50 and setting 25000 yields 10000.
        /// </summary>
        internal static object CoerceValue_ViewDistance(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;



            if (newValue < currentObject.m_dMinViewDist)
                newValue = currentObject.m_dMinViewDist;
            if (newValue > 10000.0)
                newValue = 10000.0;
            // return.
            return newValue;
        }
        #endregion        

        #region FOV.

        /// <summary>
        /// Field of view, that is, perspective angle.
        /// </summary>
        [Description("Field of view, that is, perspective angle.")]
        public double FieldOfViewAngle
        {
            get { return (double)GetValue(Camera3D.FieldOfViewAngleProperty); }
            set { SetValue(Camera3D.FieldOfViewAngleProperty, value); }
        }


        /// <summary>
        /// Identifies the FieldOfViewAngle dependency property.
        /// </summary>
        public static readonly DependencyProperty FieldOfViewAngleProperty =
            Camera3D.Register<double, Camera3D>( "FieldOfViewAngle", 45.0, CoerceChanged_FieldOfViewAngle, CoerceValue_FieldOfViewAngle, null);

        
        /// <summary>
        /// Forwards a new angle to SetFieldOfViewAngle, which rebuilds only the projection matrix.
        /// </summary>
        internal static void CoerceChanged_FieldOfViewAngle(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            double newValue = (double)e.NewValue;

            if (currentObject.m_dFovAngle == newValue)
            {
                return;
            }
            currentObject.SetFieldOfViewAngle(newValue);
        }

        /// <summary>
        /// Clamps the angle to between 1 and 90 degrees. The angle is used in the perspective
        /// projection and in the orthographic view-area size.
        /// </summary>
        internal static object CoerceValue_FieldOfViewAngle(DependencyObject d, object baseValue)
        {
            Camera3D currentObject = (Camera3D)d;

            double newValue = (double)baseValue;



            if (newValue < 1.0)
                newValue = 1.0;
            if (newValue > 90.0)
                newValue = 90.0;
            // return.
            return newValue;
        }
        #endregion

        #region Target Settings.

        /// <summary>
        /// Gets or sets target 3D world coordinate. Camera is targeted towards this coordinate. This is a dependency property.
        /// </summary>
        [Description("Gets or sets target 3D world coordinate. Camera is targeted towards this coordinate. This is a dependency property.")]
        public PointDoubleXYZ Target
        {
            get { return (PointDoubleXYZ)GetValue(Camera3D.TargetProperty); }
            set { SetValue(Camera3D.TargetProperty, value); }
        }


        /// <summary>
        /// Identifies the Target dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register( "Target", typeof(PointDoubleXYZ), typeof(Camera3D), new PropertyMetadata(null,
                new PropertyChangedCallback(CoerceChanged_Target)));

        
        /// <summary>
        /// The comparison is by reference, so assigning a different point object with the same
        /// coordinates still goes through SetTarget and disposes the old point. Coordinate changes
        /// on the current point arrive instead through NotifyChanged, with that point as the node.
        /// </summary>
        internal static void CoerceChanged_Target(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;

            if (ReferenceEquals(currentObject.m_target, newValue))
            {
                return;
            }
            currentObject.SetTarget(newValue);
            // CHART UPDATE!
            currentObject.SetChanged(0, null);
        }
        #endregion

        #region Projection.

        /// <summary>
        /// Gets or sets camera projection type. This is a dependency property. 
        /// </summary>
        [Description("Gets or sets camera projection type. This is a dependency property. ")]
        public ProjectionType Projection
        {
            get { return (ProjectionType)GetValue(Camera3D.ProjectionProperty); }
            set { SetValue(Camera3D.ProjectionProperty, value); }
        }


        /// <summary>
        /// Identifies the Projection dependency property.
        /// </summary>
        public static readonly DependencyProperty ProjectionProperty =
            DependencyProperty.Register( "Projection", typeof(ProjectionType), typeof(Camera3D), new PropertyMetadata(ProjectionType.Perspective,
            new PropertyChangedCallback(CoerceChanged_Projection)));

        
        /// <summary>
        /// Forwards a new projection type to SetProjection unless m_eProjection already holds it,
        /// which is the case after DoPredefinedCameraSet.
        /// </summary>
        internal static void CoerceChanged_Projection(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            ProjectionType newValue = (ProjectionType)e.NewValue;

            if (currentObject.m_eProjection == newValue)
            {
                return;
            }
            currentObject.SetProjection(newValue);
        }
        #endregion

        #region UseLegacyOrthographicProjection.

        /// <summary>
        /// Maps the flag onto Projection: true selects OrthographicLegacy and false selects
        /// Perspective. Clearing the flag therefore also turns a plain Orthographic camera into a
        /// Perspective one.
        /// </summary>
        internal static void OnUseLegacyOrthographicProjectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currentObject = (Camera3D)d;
            if(( bool)e.NewValue)
            {
                if(currentObject.Projection != ProjectionType.OrthographicLegacy)
                    currentObject.Projection = ProjectionType.OrthographicLegacy;
            }
            else
            {
                if (currentObject.Projection != ProjectionType.Perspective)
                    currentObject.Projection = ProjectionType.Perspective;
            }
        }
        #endregion

        #region OrientationMode.

        /// <summary>
        /// Type of orientation angle definition used in camera orientation.
        /// </summary>
        [Description("Type of orientation angle definition used in camera orientation.")]
        public OrientationModes OrientationMode
        {
            get { return (OrientationModes)GetValue(Camera3D.OrientationModeProperty); }
            set { SetValue(Camera3D.OrientationModeProperty, value); }
        }

        public static readonly DependencyProperty OrientationModeProperty =
            DependencyProperty.Register( "OrientationMode", typeof(OrientationModes), typeof(Camera3D), new PropertyMetadata( m_eDefaultOrientationMode,
            new PropertyChangedCallback(OnOrientationModeChanged)));

        
        /// <summary>
        /// Skips the update when the backing field already holds the mode; otherwise
        /// OrientationModeChanged rebuilds the view from the unchanged angles under the new mode.
        /// </summary>
        internal static void OnOrientationModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Camera3D currentObject = (Camera3D)d;
            OrientationModes newValue = (OrientationModes)e.NewValue;

           
            if (currentObject.m_eOrientationMode == newValue)
                return;
            currentObject.OrientationModeChanged(newValue);
        }
        #endregion

        #region Temporary.

        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG_CAM_LOCATION is defined.
        /// It installs the given view matrix directly and recomputes only the combined
        /// view-projection matrix, leaving m_location and the fixed orthographic product as they
        /// were.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_CAM_LOCATION")]     
        internal void DebugCamLocation(object xhamp)
        {
            Matrix view = (Matrix)xhamp;
            m_matrixView = view;

            m_matrixViewProjMat = m_matrixView * m_matrixProj;

            NotifyChanged(this, this, 0u, "");
        }
        #endregion

        #region Static Predefined Camera Setting .

        /// <summary>
        /// Sets the camera to a predefined orientation, distance, target and projection.
        /// </summary>
        /// <param name="predefinedCamera"></param>
        public void SetPredefinedCamera(PredefinedCamera predefinedCamera)
        {
            // NotifyChanged is raised here, after DoPredefinedCameraSet has brought both the
            // fields and the properties up to date, so listeners see the finished state.
            DoPredefinedCameraSet(predefinedCamera);
            NotifyChanged(this, this, 0u, "");
        }

        #endregion      

        #region Aspect Ratio.

        /// <summary>
        /// The float comparison is exact, so the matrices are rebuilt only when at least one factor
        /// really changes. Only the offset scale feeds the projection, as the aspect ratio.
        /// </summary>
        internal void Init_AspectR(float OrthographicAlignableScaleX, float OrthographicOffsetScaleX, float IntermediateBufferScaleX)
        {
            if (OrthographicAlignableScaleX != m_fOrthographicAlignableScaleX || OrthographicOffsetScaleX != m_fOrthographicOffsetScaleX || IntermediateBufferScaleX != m_fIntermediateBufferScaleX)
            {
                m_fOrthographicAlignableScaleX = OrthographicAlignableScaleX;
                m_fOrthographicOffsetScaleX = OrthographicOffsetScaleX;
                m_fIntermediateBufferScaleX = IntermediateBufferScaleX;

                UpdateMatrices();
            }
        }

        #endregion

        #region Static Init functions.

        /// <summary>
        /// Does the predefined camera set.
        /// </summary>
        /// <param name="predefinedCamera"></param>
        internal void DoPredefinedCameraSet(PredefinedCamera predefinedCamera)
        {
            // Every preset is given in ZXY_Extrinsic angles. The cases write the backing fields
            // directly without clamping them, and the SetCurrentValue calls below then push the
            // values through the coerce callbacks.
            m_eOrientationMode = OrientationModes.ZXY_Extrinsic;
            // Top XZ Orthographic View
            switch (predefinedCamera)
            {
                // The top, under, front, back, left and right presets aim at the origin from a
                // distance of 180, and each orthographic preset pairs with a perspective preset of
                // the same angles. The ZX variants add a Z rotation of 90 degrees.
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

                // The pie preset looks down at 60 degrees from a distance of 300, at a point 20
                // units below the origin.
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
                // Start from default setting.
                default:
                    // Any value not listed above, including a plain default request, gets a
                    // slanted view with X at 20 and Y at -25 degrees, aimed 10 units below the
                    // origin.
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

            // The fields already hold these values, so the changed callbacks return at once unless
            // coercion clips a value to a narrower limit. In that case the callback stores the
            // clipped angle and rebuilds the matrices.
            SetCurrentValue(RotationXProperty, m_dRotationX);
            SetCurrentValue(RotationYProperty, m_dRotationY);
            SetCurrentValue(RotationZProperty, m_dRotationZ);

            SetCurrentValue(ViewDistanceProperty, m_dViewDistance);

            // Pushes the coordinates written into the point's fields to its X, Y and Z dependency
            // properties.
            m_target.SetCurrentValue(PointDoubleXYZ.XProperty, m_target.m_dX);
            m_target.SetCurrentValue(PointDoubleXYZ.YProperty, m_target.m_dY);
            m_target.SetCurrentValue(PointDoubleXYZ.ZProperty, m_target.m_dZ);

            SetCurrentValue(ProjectionProperty, m_eProjection);


            // The Projection and ViewDistance callbacks returned early because the fields already
            // matched, so both matrices are rebuilt here. The projection comes first because the
            // orthographic area depends on the new distance, and the horizontal axis is then
            // re-locked to the new view.
            UpdateProjectionMatrix();
            UpdateViewMatrix();
            LockPointerDeviceHorizRotationAxis();

        }
        #endregion

        #region Snap Options.

        /// <summary>
        /// Get snap options. 
        /// </summary>
        internal UserInteractionRotateSnappingOptions m_SnapOptions;

        /// <summary>
        /// Replaces the snap options, creating default options when none are given.
        /// </summary>
        private void SetSnapOptions(UserInteractionRotateSnappingOptions options)
        {
            // Disposes the previous options only when they are being replaced by a different
            // object. Passing null creates a fresh default instance, on which SetOwner is not
            // called.
            if (m_SnapOptions != null && !ReferenceEquals(m_SnapOptions, options))
                m_SnapOptions.Dispose();

            m_SnapOptions = options;
            if (m_SnapOptions != null)
                m_SnapOptions.SetOwner(this);
            else
                m_SnapOptions = new UserInteractionRotateSnappingOptions();
        }
        #endregion



        #region Set Value functions.

        /// <summary>
        /// Clamps again even though the coerce callback already did, because SetEulerAngles calls
        /// this directly and so bypasses coercion.
        /// </summary>
        private void SetRotationX(double value)
        {
            m_dRotationX = value;
            if (m_dRotationX > m_dRotationXMaximum)
                m_dRotationX = m_dRotationXMaximum;
            if (m_dRotationX < m_dRotationXMinimum)
                m_dRotationX = m_dRotationXMinimum;
            UpdateAfterRotationChange();
        }

        /// <summary>
        /// Applies the same 0.1 gap as the coerce callback. The view is rebuilt only when the
        /// current angle has to be raised to the new minimum; otherwise nothing else changes.
        /// </summary>
        private void SetRotationXMinimum(double value)
        {
            m_dRotationXMinimum = value;
            if (m_dRotationXMinimum > m_dRotationXMaximum - 0.1)
                m_dRotationXMinimum = m_dRotationXMaximum - 0.1;
            if (m_dRotationX < m_dRotationXMinimum)
            {
                m_dRotationX = m_dRotationXMinimum;
                UpdateAfterRotationChange();
            }
        }

        /// <summary>
        /// Mirror of SetRotationXMinimum: it keeps the gap above the minimum and lowers the current
        /// angle only when it lies above the new maximum.
        /// </summary>
        private void SetRotationXMaximum(double value)
        {
            m_dRotationXMaximum = value;
            if (m_dRotationXMaximum < m_dRotationXMinimum + 0.1)
                m_dRotationXMaximum = m_dRotationXMinimum + 0.1;
            if (m_dRotationX > m_dRotationXMaximum)
            {
                m_dRotationX = m_dRotationXMaximum;
                UpdateAfterRotationChange();
            }
        }

        /// <summary>
        /// Clamps Z into its limits. When called from SetEulerAngles, this is the call that
        /// performs the single view-matrix rebuild, because the block has been lifted by then.
        /// </summary>
        private void SetRotationZ(double value)
        {
            m_dRotationZ = value;
            if (m_dRotationZ > m_dRotationZMaximum)
                m_dRotationZ = m_dRotationZMaximum;
            if (m_dRotationZ < m_dRotationZMinimum)
                m_dRotationZ = m_dRotationZMinimum;
            UpdateAfterRotationChange();
        }

        /// <summary>
        /// Keeps the Z minimum at least 0.1 below the maximum, and moves the current Z angle and
        /// rebuilds only when that angle falls below the new minimum.
        /// </summary>
        private void SetRotationZMinimum(double value)
        {
            m_dRotationZMinimum = value;
            if (m_dRotationZMinimum > m_dRotationZMaximum - 0.1)
                m_dRotationZMinimum = m_dRotationZMaximum - 0.1;
            if (m_dRotationZ < m_dRotationZMinimum)
            {
                m_dRotationZ = m_dRotationZMinimum;
                UpdateAfterRotationChange();
            }
        }

        /// <summary>
        /// Keeps the Z maximum at least 0.1 above the minimum, and moves the current Z angle and
        /// rebuilds only when that angle lies above the new maximum.
        /// </summary>
        private void SetRotationZMaximum(double value)
        {
            m_dRotationZMaximum = value;
            if (m_dRotationZMaximum < m_dRotationZMinimum + 0.1)
                m_dRotationZMaximum = m_dRotationZMinimum + 0.1;
            if (m_dRotationZ > m_dRotationZMaximum)
            {
                m_dRotationZ = m_dRotationZMaximum;
                UpdateAfterRotationChange();
            }
        }

        /// <summary>
        /// Clamps Y into its limits, then rebuilds the view, re-locks the horizontal axis and
        /// notifies, unless SetEulerAngles has blocked the rebuild.
        /// </summary>
        private void SetRotationY(double value)
        {
            m_dRotationY = value;
            if (m_dRotationY > m_dRotationYMaximum)
                m_dRotationY = m_dRotationYMaximum;
            if (m_dRotationY < m_dRotationYMinimum)
                m_dRotationY = m_dRotationYMinimum;
            UpdateAfterRotationChange();
        }

        /// <summary>
        /// Keeps the Y minimum at least 0.1 below the maximum, and raises the current Y angle and
        /// rebuilds only when it falls below the new minimum.
        /// </summary>
        private void SetRotationYMinimum(double value)
        {
            m_dRotationYMinimum = value;
            if (m_dRotationYMinimum > m_dRotationYMaximum - 0.1)
                m_dRotationYMinimum = m_dRotationYMaximum - 0.1;
            if (m_dRotationY < m_dRotationYMinimum)
            {
                m_dRotationY = m_dRotationYMinimum;
                UpdateAfterRotationChange();
            }
        }

        /// <summary>
        /// Keeps the Y maximum at least 0.1 above the minimum, and lowers the current Y angle and
        /// rebuilds only when it lies above the new maximum.
        /// </summary>
        private void SetRotationYMaximum(double value)
        {
            m_dRotationYMaximum = value;
            if (m_dRotationYMaximum < m_dRotationYMinimum + 0.1)
                m_dRotationYMaximum = m_dRotationYMinimum + 0.1;
            if (m_dRotationY > m_dRotationYMaximum)
            {
                m_dRotationY = m_dRotationYMaximum;
                UpdateAfterRotationChange();
            }
        }

        /// <summary>
        /// A point with any NaN coordinate raises ArgumentException. A null target is replaced by a
        /// new point at the origin, whose SetCurrentValue re-enters CoerceChanged_Target and stops
        /// at the reference check. The view matrix is then rebuilt for the new eye position.
        /// </summary>
        private void SetTarget(PointDoubleXYZ target)
        {
            if (m_target != null && !ReferenceEquals(m_target, target))
                m_target.Dispose();

            m_target = target;
            if (target != null && (double.IsNaN(target.X) || double.IsNaN(target.Y) || double.IsNaN(target.Z)))
                throw new ArgumentException(StringTable.Get(48161));

            if (m_target != null)
                m_target.SetOwner(this);
            else
                CreateDefaultTarget();

            UpdateViewMatrix();
        }

        /// <summary>
        /// Only the projection matrix depends on the projection type, so the view matrix is left as
        /// it is.
        /// </summary>
        private void SetProjection(ProjectionType projection)
        {
            m_eProjection = projection;
            UpdateProjectionMatrix();
            NotifyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// When the new minimum exceeds the current distance, ViewDistance is raised to it through
        /// the property; that path coerces, rebuilds and notifies, so this method returns without
        /// notifying a second time.
        /// </summary>
        private void SetMinimumViewDistance(double value)
        {
            m_dMinViewDist = value;
            if (m_dMinViewDist > m_dViewDistance)
            {
                ViewDistance = m_dMinViewDist;
                return;
            }
            NotifyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Both matrices are rebuilt: the eye moves along the view direction, and an Orthographic
        /// projection sizes its area from the distance.
        /// </summary>
        private void SetViewDistance(double value)
        {
            if (value < m_dMinViewDist)
            {
                value = m_dMinViewDist;
                ReportMessage(MessageSeverity.Information, MessageType.CameraPositioningFailed, StringTable.Get(48255), null, false, null, null);
            }
            m_dViewDistance = value;
            UpdateMatrices();
            NotifyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// The 1 to 90 degree clamp repeats the coerce callback. Only the projection is rebuilt,
        /// because the view matrix does not use the field of view.
        /// </summary>
        private void SetFieldOfViewAngle(double value)
        {
            if (value < 1d)
                value = 1d;
            if (value > 90d)
                value = 90d;
            m_dFovAngle = value;
            UpdateProjectionMatrix();
            NotifyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// The same three angles give a different direction and up vector under another mode, so
        /// the view matrix and the horizontal drag axis are both recomputed.
        /// </summary>
        internal void OrientationModeChanged(OrientationModes newOrientationMode)
        {
            if (m_eOrientationMode == newOrientationMode)
                return;
            m_eOrientationMode = newOrientationMode;

            UpdateViewMatrix();            
            LockPointerDeviceHorizRotationAxis();
            NotifyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Shared tail of every rotation setter: rebuild the view, re-lock the drag axis, then
        /// notify with the extra mask bit that the NotifyChanged override also adds.
        /// </summary>
        void UpdateAfterRotationChange()
        {
            UpdateViewMatrix();
            LockPointerDeviceHorizRotationAxis();
            NotifyChanged(this, this, 2097152u, "");
        }
        #endregion

        #region Pointer device rotation.

        /// <summary>
        /// Locks the horizontal rotation axis used by pointer device rotation to the current orientation.
        /// </summary>
        public void LockPointerDeviceHorizRotationAxis()
        {
            // In ZXY_Extrinsic mode the axis comes from the current view matrix, so the view
            // matrix must already be up to date; callers therefore run UpdateViewMatrix first.
            Matrix view = GetViewMatrix();
            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    {
                        Vector3 up, direction;
                        // In XYZ_Mixed mode the axis is the up vector computed straight from the
                        // three angles, independent of the cached matrix.
                        MathRoutines.GetOrientationVectors(OrientationModes.XYZ_Mixed, new double[]
                        {
                            Extensions.Extensions.DegToRad(m_dRotationX),
                            Extensions.Extensions.DegToRad(m_dRotationY),
                            Extensions.Extensions.DegToRad(m_dRotationZ)
                        }, out direction, out up);
                        m_horizRotationAxis = up;
                        return;
                    }
                case OrientationModes.ZXY_Extrinsic:
                    // In SharpDX's LookAtLH layout, Column2 holds the camera's up axis;
                    // GetDominantAxis turns it into the axis used for horizontal drags.
                    m_horizRotationAxis = MathRoutines.GetDominantAxis(VectorHelper.ToVector3(view.Column2));
                    return;
                default:
                    // For any other mode, the failure is signalled through DebugHelper and the
                    // previous axis is kept.
                    DebugHelper.Fail(StringTable.Get(48355));
                    return;
            }
        }

        private Matrix GetViewMatrix()
        {
            return m_matrixView;
        }

        internal void BeginPointerDeviceRotation(Double2 point, uint buttons)
        {
            // The start point and the last point both begin at the press position, and the button
            // mask is remembered so that later moves can be checked against it.
            TraceHelper.WriteLine(StringTable.Get(48952), new object[] { point.X, point.Y });
            m_rotateLastPoint = point;
            m_rotateStartPoint = point;
            m_uiRotateButtons = buttons;
        }

        internal void EndPointerDeviceRotation()
        {
        }

        internal bool RotateByPointerDevice(Double2 point, uint buttons)
        {
            // A move with a different button combination is ignored but reported as success, so
            // the caller's drag continues.
            if (buttons != m_uiRotateButtons)
                return true;

            Matrix view = GetViewMatrix();
            Double2 delta = point - m_rotateLastPoint;
            m_rotateLastPoint = point;
            // The pointer delta is passed unchanged to Quaternion.RotationAxis, which takes
            // radians, so a horizontal delta of 0.01 turns the camera 0.01 radians around the
            // horizontal axis.
            float horizontalAngle = (float)delta.X;
            float verticalAngle = (float)delta.Y;
            Vector3 horizAxis = GetHorizRotationAxis();
            // From the LookAtLH layout, Column1 is the right axis, Column2 the up axis and Column3
            // the forward axis; the forward axis scaled by the distance gives the eye-to-target
            // offset that the rotation turns.
            Vector3 rightAxis = (Vector3)view.Column1;
            Vector3 offset = VectorHelper.ToVector3(view.Column3) * (float)m_dViewDistance;
            Vector3 up = (Vector3)view.Column2;
            VectorHelper.PointToVector3(m_target);
            Quaternion verticalRotation = Quaternion.RotationAxis(rightAxis, verticalAngle);
            // The vertical turn is about the camera's own right axis, and the horizontal turn is
            // about the locked horizontal axis, so horizontal drags do not tilt the horizon in
            // XYZ_Mixed mode.
            Quaternion rotation = Quaternion.RotationAxis(horizAxis, horizontalAngle) * verticalRotation;
            Vector3 direction = VectorHelper.Normalized(Vector3.Transform(offset, rotation));
            Vector3 newUp = Vector3.Transform(up, rotation);

            switch (m_eOrientationMode)
            {
                case OrientationModes.XYZ_Mixed:
                    {
                        // Snaps the rotated up vector to plus or minus the horizontal axis,
                        // whichever it is closer to. If the new direction is then parallel to up,
                        // the orientation cannot be expressed, so a warning is raised and false is
                        // returned without moving the camera.
                        double angle = VectorHelper.AngleBetweenDeg(newUp, horizAxis);
                        newUp = horizAxis * (float)(angle > 90d ? -1 : 1);
                        if (VectorHelper.AreCollinear(newUp, direction))
                        {
                            ReportProblematicOrientation(StringTable.Get(48973));
                            return false;
                        }
                        return SetDirection(direction, newUp);
                    }
                case OrientationModes.ZXY_Extrinsic:
                    // ZXY_Extrinsic accepts the freely rotated direction and up vector as they
                    // are.
                    return SetDirection(direction, newUp);
                default:
                    throw new ChartException(this, MessageType.InvalidPropertySetting, StringTable.Get(49076), true);
            }
        }

        [DebuggerStepThrough]
        private Vector3 GetHorizRotationAxis()
        {
            return m_horizRotationAxis;
        }

        internal void SetLocationAndTarget(Vector3 location, Vector3 target, Vector3 up = default(Vector3))
        {
            // The target is stored first. The direction runs from the location toward the target,
            // and its length becomes the view distance.
            m_target.SetValues(target.X, target.Y, target.Z);
            Vector3 direction = -(location - target);
            float distance = direction.Length();
            // A distance below the minimum moves the target out along the same line: for a
            // location of (0,0,0), a target of (0,0,10) and a minimum of 50, the target becomes
            // (0,0,50) and the distance 50.
            if (distance < m_dMinViewDist)
            {
                ReportMessage(MessageSeverity.Information, MessageType.CameraPositioningFailed, string.Format(StringTable.Get(49089), m_dMinViewDist, distance), null, false, null, null);
                distance = (float)m_dMinViewDist;
                target = location + VectorHelper.Normalized(direction) * distance;
                m_target.SetValues(target.X, target.Y, target.Z);
            }
            m_dViewDistance = distance;
            // m_dViewDistance already holds this value, so the ViewDistance callback returns; the
            // matrices are rebuilt by SetDirection.
            SetCurrentValue(ViewDistanceProperty, m_dViewDistance);
            SetDirection(direction, up);
        }

        internal bool SetDirection(Vector3 direction, Vector3 up = default(Vector3))
        {
            VectorHelper.PointToVector3(m_target);
            // A zero up vector means the caller gave none. In that case XYZ_Mixed uses the locked
            // horizontal axis and other modes keep the current camera up axis from the view
            // matrix.
            if (up.IsZero)
                up = m_eOrientationMode == OrientationModes.XYZ_Mixed ? m_horizRotationAxis : VectorHelper.ToVector3(m_matrixView.Column2);

            // Converts the direction and up vector back to angles, converts radians to degrees and
            // clamps each angle into its limits, so a drag cannot move the camera beyond them.
            double[] angles = MathRoutines.GetEulerAngles(m_eOrientationMode, direction, up);
            m_dRotationX = Extensions.Extensions.RadToDeg(angles[0]);
            m_dRotationY = Extensions.Extensions.RadToDeg(angles[1]);
            m_dRotationZ = Extensions.Extensions.RadToDeg(angles[2]);

            if (m_dRotationX > m_dRotationXMaximum)
                m_dRotationX = m_dRotationXMaximum;
            if (m_dRotationX < m_dRotationXMinimum)
                m_dRotationX = m_dRotationXMinimum;
            if (m_dRotationY > m_dRotationYMaximum)
                m_dRotationY = m_dRotationYMaximum;
            if (m_dRotationY < m_dRotationYMinimum)
                m_dRotationY = m_dRotationYMinimum;
            if (m_dRotationZ > m_dRotationZMaximum)
                m_dRotationZ = m_dRotationZMaximum;
            if (m_dRotationZ < m_dRotationZMinimum)
                m_dRotationZ = m_dRotationZMinimum;

            // The fields already hold these angles, so the property callbacks return immediately
            // instead of calling the Set methods.
            SetCurrentValue(RotationXProperty, m_dRotationX);
            SetCurrentValue(RotationYProperty, m_dRotationY);
            SetCurrentValue(RotationZProperty, m_dRotationZ);

            bool success = UpdateViewMatrix();
            // Only non-perspective projections depend on the view distance, which
            // SetLocationAndTarget may just have changed, so the perspective matrix is left
            // untouched.
            if (m_eProjection != ProjectionType.Perspective)
                UpdateProjectionMatrix();

            NotifyChanged(this, this, 0u, "");
            // Returns false when UpdateViewMatrix was blocked or had to use the fallback up vector
            // for a degenerate orientation.
            return success;
        }
        #endregion

        #region Matrices.

        private bool UpdateViewMatrix()
        {
            if (m_bUpdateImps_Block)
                return false;

            bool success;
            double angleY = Extensions.Extensions.DegToRad(m_dRotationY);
            double angleX = Extensions.Extensions.DegToRad(m_dRotationX);
            double angleZ = Extensions.Extensions.DegToRad(m_dRotationZ);
            Vector3 target = VectorHelper.PointToVector3(m_target);
            Vector3 up, direction;
            MathRoutines.GetOrientationVectors(m_eOrientationMode, new double[] { angleX, angleY, angleZ }, out direction, out up);
            // The eye sits behind the target along the view direction: with a direction of
            // (0,0,1), a distance of 200 and a target at the origin, m_location is (0,0,-200).
            Vector3 offset = direction * (float)(-m_dViewDistance);
            m_location = offset + target;

            Matrix view = Matrix.LookAtLH(m_location, target, up);
            // A right or up axis with a squared length under the limit means that up was parallel
            // to the view direction, so LookAtLH could not form a proper frame.
            if (view.Column2.LengthSquared() < s_fMinAxisLengthSquared || view.Column1.LengthSquared() < s_fMinAxisLengthSquared)
            {
                // The fallback up vector is perpendicular to the view direction and ±Z. The sign
                // is negative when the Y angle, mapped into the first full circle, exceeds π, and
                // positive otherwise.
                Vector3 fallbackUp = VectorHelper.Normalized(Vector3.Cross((float)(MathRoutines.AngleRadInFirstFullCircle(angleY) > Math.PI ? -1 : 1) * Vector3.UnitZ, direction));
                view = Matrix.LookAtLH(m_location, target, fallbackUp);
                ReportProblematicOrientation(StringTable.Get(48729));
                success = false;
            }
            else
            {
                // A usable orientation re-arms the one-shot warning, so the next degenerate
                // orientation is reported again.
                m_bOrientationWarningShown = false;
                success = true;
            }

            m_matrixView = view;
            // Both combined products are recomputed with whatever projection matrices are
            // currently cached, which is why UpdateMatrices runs the view update first.
            m_matrixViewProjMat = m_matrixView * m_matrixProj;
            m_matrixViewFixedOrthoProj = m_matrixView * m_matrixProjFixedOrtho;
            return success;
        }

        private void ReportProblematicOrientation(string reason)
        {
            // The warning is sent at most once until UpdateViewMatrix next succeeds, and nothing
            // is sent while the camera has no parent chart. The extra mode text is added only for
            // modes other than XYZ_Mixed.
            if (!m_bOrientationWarningShown && ParentChart != null)
            {
                string modeInfo = m_eOrientationMode != OrientationModes.XYZ_Mixed ? StringTable.Get(48839) : "";
                string message = string.Format(StringTable.Get(41300), new object[] { m_dRotationX, m_dRotationY, m_dRotationZ, modeInfo, reason });
                ParentChart.ReportMessage(MessageSeverity.Warning, MessageType.ProblematicCameraOrientation, this, message, null, false, null);
                m_bOrientationWarningShown = true;
            }
        }

        /// <summary>
        /// Uses the offset scale as the aspect ratio and the current field of view, so the result
        /// matches the area that an Orthographic projection would cover at that distance.
        /// </summary>
        public SizeFloat DistanceToOrthographicViewArea(double distance)
        {
            return DistanceToViewArea(distance, m_fOrthographicOffsetScaleX, Extensions.Extensions.DegToRad(m_dFovAngle));
        }

        /// <summary>
        /// Inverse of DistanceToOrthographicViewArea under the same aspect ratio and field of view.
        /// </summary>
        public float OrthographicViewAreaToDistance(SizeFloat ViewArea)
        {
            return OrthographicViewAreaToDistance(ViewArea, (double)m_fOrthographicOffsetScaleX, Extensions.Extensions.DegToRad(m_dFovAngle));
        }

        internal static SizeFloat DistanceToViewArea(double distance, double aspectRatio, double fov)
        {
            double width;
            // The shorter side spans 2·d·tan(fov/2) and the longer side is scaled by the aspect
            // ratio. For d = 200 and fov = 45°, that side is about 165.7; an aspect of 1.5 gives
            // 248.5 × 165.7, and an aspect of 0.5 gives 165.7 × 331.4.
            double height = width = 2d * distance * Math.Tan(fov / 2d);
            if (aspectRatio < 1d)
                height /= aspectRatio;
            else
                width *= aspectRatio;
            return new SizeFloat((float)width, (float)height);
        }

        public static float OrthographicViewAreaToDistance(SizeFloat viewArea, double aspectRatio, double fov)
        {
            // Picks the dimension that limits the fit and brings it back to the short-side size
            // before inverting the tangent formula. For an aspect of 1.5 and an area of 248.5 ×
            // 165.7, the width 248.5 is chosen, scaled by 1/1.5 to 165.7, and gives 165.7 / 2 /
            // 0.414 ≈ 200.
            double viewAspectRatio = viewArea.Width / viewArea.Height;
            double size = viewAspectRatio < aspectRatio ? viewArea.Height : viewArea.Width;
            if (viewAspectRatio < aspectRatio == aspectRatio < 1d)
                size *= aspectRatio < 1d ? aspectRatio : 1d / aspectRatio;
            return (float)(size / 2d / Math.Tan(fov / 2d));
        }

        private void UpdateProjectionMatrix()
        {
            // A zero aspect ratio would divide by zero below, so the error is reported and every
            // cached projection matrix keeps its old value.
            if (m_fOrthographicOffsetScaleX == 0f)
            {
                DebugHelper.Fail(StringTable.Get(41447));
                ReportMessage(MessageSeverity.RecoverableError, MessageType.DrawingOfImageFailed, StringTable.Get(41061), null, false, null, null);
                return;
            }

            float aspectRatio = m_fOrthographicOffsetScaleX;
            if (m_eProjection == ProjectionType.Orthographic)
            {
                // Without a View3DBase owner, the Orthographic case returns before the combined
                // products are refreshed, leaving the previous projection in place.
                if (!(Owner is View3DBase))
                    return;
                SizeFloat viewArea = DistanceToViewArea(m_dViewDistance, aspectRatio, Extensions.Extensions.DegToRad(m_dFovAngle));
                m_matrixProj = Matrix.OrthoLH(viewArea.Width, viewArea.Height, m_fNearClipDist, m_fFarClipDist);
            }
            else if (m_eProjection == ProjectionType.OrthographicLegacy)
            {
                // The legacy projection ignores distance and field of view: it covers 200 units on
                // the shorter side, so an aspect of 2 gives a 400 × 200 area.
                if (aspectRatio < 1f)
                    m_matrixProj = Matrix.OrthoLH(s_fLegacyOrthographicSize, s_fLegacyOrthographicSize / aspectRatio, m_fNearClipDist, m_fFarClipDist);
                else
                    m_matrixProj = Matrix.OrthoLH(s_fLegacyOrthographicSize * aspectRatio, s_fLegacyOrthographicSize, m_fNearClipDist, m_fFarClipDist);
            }
            else if (m_eProjection == ProjectionType.Perspective)
            {
                float fov = (float)MathRoutines.DegreesAsRadians(m_dFovAngle);
                float scaleX, scaleY;
                // The field of view applies to the shorter screen side. For 45° and an aspect of
                // 2, scaleY is cot(22.5°) ≈ 2.414 and scaleX is 1.207, giving a near-plane half
                // size of 0.414 × 0.207 at the default near distance of 0.5.
                if (aspectRatio < 1f)
                {
                    scaleX = (float)(1d / Math.Tan((double)(fov * 0.5f)));
                    scaleY = scaleX * aspectRatio;
                }
                else
                {
                    scaleY = (float)(1d / Math.Tan((double)(fov * 0.5f)));
                    scaleX = scaleY / aspectRatio;
                }
                float halfWidth = m_fNearClipDist / scaleX;
                float halfHeight = m_fNearClipDist / scaleY;
                m_matrixProj = Matrix.PerspectiveOffCenterLH(-halfWidth, halfWidth, -halfHeight, halfHeight, m_fNearClipDist, m_fFarClipDist);
            }
            else
            {
                // Any other projection value throws, so a new ProjectionType needs a branch here.
                throw new ChartException(this, MessageType.MissingImplementation, StringTable.Get(42490), true);
            }

            m_matrixViewProjMat = m_matrixView * m_matrixProj;

            // The fixed orthographic matrix is rebuilt even when a perspective projection is
            // active, so matrices derived from it stay in step with the aspect ratio.
            if (aspectRatio < 1f)
                m_matrixProjFixedOrtho = Matrix.OrthoLH(200f, 200f / aspectRatio, m_fNearClipDist, m_fFarClipDist);
            else
                m_matrixProjFixedOrtho = Matrix.OrthoLH(200f * aspectRatio, 200f, m_fNearClipDist, m_fFarClipDist);

            m_matrixViewFixedOrthoProj = m_matrixView * m_matrixProjFixedOrtho;
        }

        internal bool UpdateMatrices()
        {
            // The view is updated first so that the combined matrices built at the end of
            // UpdateProjectionMatrix use the new view. Only the view step's result is returned.
            bool success = UpdateViewMatrix();
            UpdateProjectionMatrix();
            return success;
        }

        /// <summary>
        /// Returns the eye position cached by the last successful or fallback view rebuild, widened
        /// from float to double.
        /// </summary>
        public PointDouble3D GetLocationAs3DWorldCoord()
        {
            return new PointDouble3D(m_location.X, m_location.Y, m_location.Z);
        }
        #endregion

        #region Clip distances.

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetNearClipDistance(float nearClipDist)
        {
            // The value is stored as given and the projection is rebuilt. Calling
            // base.NotifyChanged skips this class's override, so no extra mask bit is added and
            // the target check does not run.
            m_fNearClipDist = nearClipDist;
            UpdateProjectionMatrix();
            base.NotifyChanged(this, this, 0u, null);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetNearClipDistance()
        {
            return m_fNearClipDist;
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public void SetFarClipDistance(float farClipDist)
        {
            // Same path as SetNearClipDistance for the far plane: store, rebuild the projection,
            // notify through the base class.
            m_fFarClipDist = farClipDist;
            UpdateProjectionMatrix();
            base.NotifyChanged(this, this, 0u, null);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public float GetFarClipDistance()
        {
            return m_fFarClipDist;
        }
        #endregion

        #region Node overrides.

        internal override void NotifyChanged(object sender, object node, uint updateMask, string propertyName)
        {
            // Coordinate changes of the target point bubble up with that point as the node, so the
            // view matrix is rebuilt here before the change is passed on.
            if (ReferenceEquals(node, m_target))
                UpdateViewMatrix();

            // Every notification leaving the camera carries this bit, and the camera replaces the
            // original sender as the sender.
            updateMask |= 2097152u;
            base.NotifyChanged(this, node, updateMask, propertyName);
        }

        internal override bool SetOwner(IChartNodeInt owner)
        {
            // Ownership is passed on to the target as well, and the result is true if either the
            // camera's owner or the target's owner changed.
            bool changed = base.SetOwner(owner);
            if (m_target != null)
                changed |= m_target.SetOwner(this);
            return changed;
        }

        public override string ToString()
        {
            return "";
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance; the parameterless constructor runs Init,
            // so the clone starts from a complete default state before values are copied in.
            return new Camera3D();
        }

        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            // The cached view, projection and combined matrices and the eye position are neither
            // dependency properties nor serialized, so they are copied from the source here.
            base.ClonePrivates(sourceFreezable);
            Camera3D source = sourceFreezable as Camera3D;
            m_matrixView = source.m_matrixView;
            m_location = source.m_location;
            m_matrixProj = source.m_matrixProj;
            m_matrixViewProjMat = source.m_matrixViewProjMat;
        }
        #endregion
    }
}

/*
 * Serves as the abstract base for 3D chart views. It owns the world-space box (dimensions), the
 * camera, the lights and the margin border. It turns axis values into world coordinates and world
 * coordinates into screen pixels. The setters behind the dependency-property callbacks recreate a
 * default whenever one of these owned nodes is set to null, and child changes flow through
 * ChildPropertyChanged, which drops cached camera-target draw data and marks sorting dirty. Mouse
 * input starts with StartRotate or StartPanningOrZooming, which snapshot the camera, and continues
 * in UserInteractiveDeviceMoved, which rotates or pans/zooms relative to that snapshot.
 * Zoom-to-fit takes check points from subclasses through GetZoomCheckPoints and moves the camera
 * so their extents fill the margin area, honouring zoom padding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows;
using System.Runtime.Serialization;
using System.Windows.Media.Media3D;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Diag;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.WPF.BindableCharting.Annotations;
using SharpDX;
using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D; // engine-side 3D points (the public PointFloat3D is MeshModel's API type)
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat; // the zoom-to-fit area sizes go to the engine-side helpers (SizeToPF, GrowAreaByAspectRatio)
    /// <summary>
    /// 3D view base class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D view base class.")]
    public abstract class View3DBase : ViewBase
    {
        /// <summary>
        /// Default size of the world-space box. The box is centred on the origin, so with these
        /// values X spans -50..50, Y -25..25 and Z -50..50. Several lighting presets place lights
        /// at height DimensionsY whatever the current dimensions are.
        /// </summary>
        internal const Double DimensionsX = 100;
        internal const Double DimensionsY = 50;
        internal const Double DimensionsZ = 100;

        /// <summary>
        /// Current world box size. Every axis-to-world conversion and the bounding box scale by its
        /// width, height and depth. It is kept in step with DimensionsProperty and rebuilt with the
        /// defaults when set to null.
        /// </summary>
        internal SizeDoubleXYZ m_dimensions = null;
        /// <summary>
        /// The view's camera. Its view and projection matrices drive screen conversion, picking
        /// rays and zoom-to-fit. A new camera with the Default predefined camera is built when this
        /// is set to null.
        /// </summary>
        internal Camera3D m_camera = null;
        /// <summary>
        /// Number of lights present after the last predefined lighting scheme was applied.
        /// </summary>
        [NonSerialized]
        internal int m_iLightsCount;
        /// <summary>
        /// Cached draw data for the camera target point. It is cleared whenever the camera or the
        /// dimensions change, so it gets rebuilt.
        /// </summary>
        [NonSerialized]
        internal DrawData m_ddCamTargetPoint = null;
        /// <summary>
        /// Mouse position in pixels where the current pan or zoom drag began. The rotating branch
        /// of UserInteractiveDeviceMoved also overwrites it on each move.
        /// </summary>
        [NonSerialized]
        internal PointInt m_pointPanOrZoomStart = new PointInt();
        /// <summary>
        /// Pan or zoom action in progress; None means no drag. IsViewActive and
        /// UserInteractiveDeviceMoved test against it, and ResetInteractedObjectState clears it.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveDeviceButtonAction3D m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
        /// <summary>
        /// Action of the most recent drag. Unlike m_mouseButtonAction, ResetInteractedObjectState
        /// leaves it unchanged.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveDeviceButtonAction3D m_lastMouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
        /// <summary>
        /// Camera target and location captured when a pan or zoom starts. Pan results are applied
        /// as offsets from this snapshot, so repeated moves do not accumulate.
        /// </summary>
        [NonSerialized]
        protected SharpDX.Vector3 m_vPanZoomStartCamTarget;
        [NonSerialized]
        protected SharpDX.Vector3 m_vPanZoomStartCamLocation;
        /// <summary>
        /// View and projection matrices captured at drag start. PanOrZoomOnMouseCoordinates
        /// unprojects both the start and the current mouse points through their product, so the
        /// reference frame stays fixed while the camera target moves during the drag.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Matrix m_panZoomStartCamViewMtx;
        [NonSerialized]
        internal SharpDX.Matrix m_panZoomStartCamProjMtx;
        /// <summary>
        /// Camera rotation angles at the start of an interaction, held for subclasses; this class
        /// does not write them.
        /// </summary>
        [NonSerialized]
        protected Double m_dCamRotationXOnStart;
        [NonSerialized]
        protected Double m_dCamRotationYOnStart;
        [NonSerialized]
        protected Double m_dCamRotationZOnStart;
        /// <summary>
        /// True from StartRotate until ResetInteractedObjectState. While it is set, mouse moves
        /// rotate the camera and Shift+arrow key handling is skipped.
        /// </summary>
        [NonSerialized]
        internal bool m_bRotatingCamera = false;
        /// <summary>
        /// Picking ray handed to each child's InteractiveObjectStateChanged in
        /// HandleDeviceMoveAction; this class does not compute it.
        /// </summary>
        [NonSerialized]
        internal SharpDX.Ray m_pickRay;
        /// <summary>
        /// Rendering materials for the view. m_materialOpaque has no ambient or emissive colour,
        /// white diffuse and specular, and specular power 1. None of them are serialized, so
        /// OnDeserialized rebuilds all three.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.Material m_materialNone;
        [NonSerialized]
        internal RenderingEngineBase.Material m_materialOpaque;
        [NonSerialized]
        internal RenderingEngineBase.Material m_materialDiffuseWhite;

        /// <summary>
        /// Light collection. Once it holds a light made neither by the constructor nor by user
        /// code, RemoveExtraConstructorLights drops the constructor-made ones. Code here
        /// null-checks it before use.
        /// </summary>
        internal Light3DCollection m_listLights = null;

        /// <summary>
        /// Each subclass returns its zoom/pan options. Callers in this class treat null as no
        /// options and fall back to sensitivity 1, zero padding and no double-click action.
        /// </summary>
        internal abstract ZoomPanOptions3DBase GetZoomPanOptions();

        /// <summary>
        /// Backing flag for m_bSortingDirty. OnDeserialized writes it directly, which skips the
        /// SortingDirty hook.
        /// </summary>
        [NonSerialized]
        private bool m_bSortingDirtyInt = true;
        /// <summary>
        /// Starts true and is set true again after deserialization.
        /// </summary>
        [NonSerialized]
        internal bool m_bLightingDirty = true;

        /// <summary>
        /// Both constructors share Construct, so the materials, dimensions, camera and border exist
        /// before any other member runs.
        /// </summary>
        public View3DBase()
        {
            Construct();
        }

        /// <summary>
        /// base(owner) runs first, then the same Construct setup as the parameterless constructor.
        /// </summary>
        public View3DBase(LightningChart owner) : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Performs constructor operations. 
        /// Common tasks for all View3DBase constructors go into this method.
        /// </summary>
        private void Construct()
        {
            // Runs in this order: materials, then margins reset to zero, then dimensions, camera
            // and margin border. Each of the last three is stored both in its field and as the
            // current value of its dependency property.
            m_materialOpaque = new RenderingEngineBase.Material();
            m_materialOpaque.m_ambientColor = ColorRD.FromArgb(0);
            m_materialOpaque.m_emissiveColor = ColorRD.FromArgb(0);
            m_materialOpaque.m_diffuseColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialOpaque.m_specularColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialOpaque.m_fSpecularPower = 1;

            m_materialDiffuseWhite.m_diffuseColor = ColorRD.White;

            // Zero margins mean the screen conversions and CalcMarginEffects start from the full
            // client area.
            Margins = new Thickness(0);
            CreateDimensions();
            CreateCamera();
            CreatetbMarginBorder();
        }

        /// <summary>
        /// Disposes any existing border, then publishes a new ThinBorder through BorderProperty
        /// with SetCurrentValue, then hides it. BorderChanged finds the field already holding that
        /// instance and returns early, so no second reparenting or invalidation happens.
        /// </summary>
        private void CreatetbMarginBorder()
        {
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.Dispose();
            m_tbMarginBorder = new ThinBorder(this, false);
            SetCurrentValue(View3DBase.BorderProperty, m_tbMarginBorder);
            m_tbMarginBorder.SetCurrentValue(ThinBorder.VisibleProperty, false);
        }

        /// <summary>
        /// Prunes constructor-made lights first, then passes the change on to the shared
        /// ItemListChanged handling.
        /// </summary>
        protected virtual void LightsListChanged(object sender, ListChangedEventArgs e)
        {
            RemoveExtraConstructorLights();
            ItemListChanged(sender, e);
        }

        /// <summary>
        /// Remove lights created by constructor. These has to be done if any real lights are set on the chart
        /// </summary>
        private void RemoveExtraConstructorLights()
        {
            // Works in two passes. The first pass looks for any light that neither the constructor
            // nor user code created. Only if one exists does the second pass dispose and remove
            // every constructor-created light. Example: [ctorA, ctorB, X], where X is such a
            // light, becomes [X]; [ctorA, userB] is left as it is.
            if (m_listLights != null)
            {
                bool bNonConstructorLightExist = false;
                foreach (Light3D light in m_listLights)
                {
                    if (light.m_bIsCreatedByContructor == false && light.m_bIsCreatedByUserCode == false)
                    {
                        bNonConstructorLightExist = true;
                        break;
                    }
                }

                if (bNonConstructorLightExist)
                {
                    // Iterates backwards so RemoveAt does not shift the indexes still to be
                    // visited.
                    for (int i = m_listLights.Count - 1; i >= 0; i--)
                    {
                        if (m_listLights[i].m_bIsCreatedByContructor)
                        {
                            m_listLights[i].Dispose();
                            m_listLights.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a default 100 x 50 x 100 box owned by this view and publishes it through
        /// DimensionsProperty. DimensionsPropertyChanged then sees the same instance and returns
        /// early.
        /// </summary>
        protected virtual void CreateDimensions()
        {
            m_dimensions = new SizeDoubleXYZ(this, View3DBase.DimensionsX, View3DBase.DimensionsY, View3DBase.DimensionsZ);
            SetCurrentValue(View3DBase.DimensionsProperty, m_dimensions);
        }

        /// <summary>
        /// Disposes any existing camera and builds a new one set to the Default predefined camera
        /// without a refresh. It then publishes the camera through CameraProperty, where
        /// CameraChanged returns early because the field already matches.
        /// </summary>
        protected virtual void CreateCamera()
        {
            if (m_camera != null)
                m_camera.Dispose();
            m_camera = new Camera3D(this);
            m_camera.SetPredefinedCameraWithoutRefresh(PredefinedCamera.Default);
            SetCurrentValue(View3DBase.CameraProperty, m_camera);
        }

        /// <summary>
        /// Children are disposed only when disposing is true. The fields are cleared on both paths
        /// before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                //m_dimensions should be disposed before ChildObjectCollection's DisposeAllAndClear method is called
                //since inside it, we set the parent variables of the child and we need a valid parent reference for SetParent method to execute correctly.
                if (m_dimensions != null)
                    m_dimensions.Dispose();
                if (m_listLights != null)
                    m_listLights.DisposeAllAndClear();
                if (m_camera != null)
                    m_camera.Dispose();
            }
            m_dimensions = null;
            m_camera = null;
            m_listLights = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called from DimensionsPropertyChanged. It adopts the new box and reparents it to this
        /// view, or builds a default box for null. Setting m_bSortingDirty runs the SortingDirty
        /// hook, because world positions scale with the box.
        /// </summary>
        private void SetDimensions(SizeDoubleXYZ value)
        {
            m_dimensions = value;
            if (m_dimensions != null)
                m_dimensions.SetSubNodeOwners(this);
            else
                CreateDimensions();
            m_bSortingDirty = true;
        }

        /// <summary>
        /// Disposes the previous border only when a different instance arrives, so reassigning the
        /// same border keeps it alive. Null makes CreatetbMarginBorder build a hidden default.
        /// </summary>
        internal void SettbMarginBorder(ThinBorder value)
        {
            if (m_tbMarginBorder != null && m_tbMarginBorder != value)
                m_tbMarginBorder.Dispose();
            m_tbMarginBorder = value;
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.SetSubNodeOwners(this);
            else
                CreatetbMarginBorder();
        }

        /// <summary>
        /// Adopts the camera and reparents it to this view. Null makes CreateCamera build a default
        /// one.
        /// </summary>
        private void SetCamera(Camera3D value)
        {
            m_camera = value;
            if (m_camera != null)
                m_camera.SetSubNodeOwners(this);
            else
                CreateCamera();
        }

        /// <summary>
        /// Every assignment calls the SortingDirty hook, even when the value is unchanged, so
        /// subclasses react to each request.
        /// </summary>
        internal bool m_bSortingDirty
        {
            get
            {
                return m_bSortingDirtyInt;
            }
            set
            {
                m_bSortingDirtyInt = value;

                SortingDirty();
            }
        }

        /// <summary>
        /// Start camera rotation by setting the initial location
        /// </summary>
        /// <param name="coord"></param>
        internal void StartRotate(Double2 coord, UInt32 pointerId)
        {
            // The pointer position is multiplied by GetMouseRotateFactor, so the camera receives
            // radians. After the flag is raised, UserInteractiveDeviceMoved routes moves into
            // ContinueRotate until ResetInteractedObjectState clears it.
            if (m_camera != null)
                m_camera.StartRotate(coord * GetMouseRotateFactor(), pointerId);
            m_bRotatingCamera = true;
        }

        /// <summary>
        /// Empty hook called on every m_bSortingDirty assignment; subclasses override it to react.
        /// </summary>
        protected virtual void SortingDirty()
        { }

        /// <summary>
        /// Updates the camera aspect ratios from the chart client area, the margin area and the zoom pad area.
        /// </summary>
        internal void UpdateAspectRatio()
        {
            // Acts only when a camera and chart exist and the client, margin and zoom pad heights
            // are all positive, so no ratio divides by zero. Example: an 800 x 600 client gives a
            // view ratio of 1.333. The margin and zoom pad ratios come from their own rectangles,
            // and all three ratios go to the camera in one call.
            if (m_camera != null && m_chart != null && 0 < m_chart.m_iClientSizeH && 0 < m_rectfMarginArea.Height && 0 < m_rectZoomPadArea.Height)
            {
                float fViewAspectRatio = 1;
                if (m_chart != null && m_chart.m_iClientSizeH > 0)
                    fViewAspectRatio = m_chart.m_iClientSizeW / (float)m_chart.m_iClientSizeH;

                float fMarginAspectRatio = 1;
                if (m_rectfMarginArea.Height > 0)
                    fMarginAspectRatio = m_rectfMarginArea.Width / m_rectfMarginArea.Height;

                float fZoomPadAspectRatio = 1;
                if (m_rectZoomPadArea.Height > 0)
                    fZoomPadAspectRatio = m_rectZoomPadArea.Width / m_rectZoomPadArea.Height;

                m_camera.SetAspectRatio(fViewAspectRatio, fMarginAspectRatio, fZoomPadAspectRatio);
            }
        }

        /// <summary>
        /// Test if wall is shown by checking visibility and auto-hide by view point status.
        /// </summary>
        internal bool IsWallShown(WallBase wall)
        {
            // A wall counts as shown only when it is visible and not auto-hidden for the current
            // camera location. A null wall or a null camera gives false.
            return wall != null && m_camera != null && wall.m_bVisible && !wall.IsAutoHiddenByViewPoint(m_camera.m_vLocation);
        }

        /// <summary>
        /// Converts axis values to a 3D world coordinate inside the view dimensions.
        /// </summary>
        protected SharpDX.Vector3 Point3DToCoordW(Double x, Double y, Double z, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis)
        {
            // Maps each coordinate on its own. For a linear axis, factor = box size / (max - min),
            // and the value is offset from the box's low edge, or from the high edge when the axis
            // is reversed. Example: width 100, X axis 0..10, x = 7 gives factor 10 and X = -50 +
            // 70 = 20; reversed gives 50 - 70 = -20. A zero-range axis keeps factor 0, so every
            // value lands on that edge. Non-linear axes use LogAxisValueToCoordW.
            SharpDX.Vector3 vector = new SharpDX.Vector3();
            Double dXFactor = 0;
            Double dYFactor = 0;
            Double dZFactor = 0;

            if (xAxis.m_scaleType == ScaleType.Linear)
            {
                if (xAxis.m_dMaximum - xAxis.m_dMinimum != 0)
                    dXFactor = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);
                if (xAxis.m_bReversed)
                    vector.X = (float)(m_dimensions.m_dWidth / 2 - (x - xAxis.m_dMinimum) * dXFactor);
                else
                    vector.X = (float)(-m_dimensions.m_dWidth / 2 + (x - xAxis.m_dMinimum) * dXFactor);
            }
            else
                vector.X = xAxis.LogAxisValueToCoordW(x, m_dimensions.m_dWidth);

            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                    dYFactor = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);
                if (yAxis.m_bReversed)
                    vector.Y = (float)(m_dimensions.m_dHeight / 2 - (y - yAxis.m_dMinimum) * dYFactor);
                else
                    vector.Y = (float)(-m_dimensions.m_dHeight / 2 + (y - yAxis.m_dMinimum) * dYFactor);
            }
            else
                vector.Y = yAxis.LogAxisValueToCoordW(y, m_dimensions.m_dHeight);

            if (zAxis.m_scaleType == ScaleType.Linear)
            {
                if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
                    dZFactor = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);
                if (zAxis.m_bReversed)
                    vector.Z = (float)(m_dimensions.m_dDepth / 2 - (z - zAxis.m_dMinimum) * dZFactor);
                else
                    vector.Z = (float)(-m_dimensions.m_dDepth / 2 + (z - zAxis.m_dMinimum) * dZFactor);
            }
            else
                vector.Z = zAxis.LogAxisValueToCoordW(z, m_dimensions.m_dDepth);

            return vector;
        }

        /// <summary>
        /// Converts axis values to 3D world coordinates and returns the results inside a Vector3-array.
        /// This overload will convert until the index reaches the given amount of points, and does not care about data breaking.
        /// </summary>
        internal SharpDX.Vector3[] Point3DToCoordW(PointDouble3D[] points, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis, int count)
        {
            // Converts the first count points; a count above the array length is clamped to it.
            // Data breaking is not applied.
            int arrLength = points.Length;
            if (count < arrLength)
                arrLength = count;
            SharpDX.Vector3[] vertices = new SharpDX.Vector3[arrLength];

            // Linear factors are computed once outside the loop. A zero-range axis keeps factor 0
            // and maps every value to the box edge.
            Double dXFactor = 0;
            if (xAxis.m_dMaximum - xAxis.m_dMinimum != 0)
                dXFactor = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);
            Double dYFactor = 0;
            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                dYFactor = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);
            Double dZFactor = 0;
            if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
                dZFactor = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);

            // Each iteration writes only its own element of vertices and only reads shared values,
            // so points convert in parallel without locking. The per-axis formulas match the
            // single-point overload.
            System.Threading.Tasks.Parallel.For(0, arrLength, SM.DefaultParallelOptions, 
            i =>
            {

                if (xAxis.m_scaleType == ScaleType.Linear)
                {   
                    if (xAxis.m_bReversed)
                        vertices[i].X = (float)(m_dimensions.m_dWidth / 2 - (points[i].X - xAxis.m_dMinimum) * dXFactor);
                    else
                        vertices[i].X = (float)(-m_dimensions.m_dWidth / 2 + (points[i].X - xAxis.m_dMinimum) * dXFactor);
                }
                else
                    vertices[i].X = xAxis.LogAxisValueToCoordW(points[i].X, m_dimensions.m_dWidth);

                if (yAxis.m_scaleType == ScaleType.Linear)
                {
                    if (yAxis.m_bReversed)
                        vertices[i].Y = (float)(m_dimensions.m_dHeight / 2 - (points[i].Y - yAxis.m_dMinimum) * dYFactor);
                    else
                        vertices[i].Y = (float)(-m_dimensions.m_dHeight / 2 + (points[i].Y - yAxis.m_dMinimum) * dYFactor);
                }
                else
                    vertices[i].Y = yAxis.LogAxisValueToCoordW(points[i].Y, m_dimensions.m_dHeight);

                if (zAxis.m_scaleType == ScaleType.Linear)
                {
                    if (zAxis.m_bReversed)
                        vertices[i].Z = (float)(m_dimensions.m_dDepth / 2 - (points[i].Z - zAxis.m_dMinimum) * dZFactor);
                    else
                        vertices[i].Z = (float)(-m_dimensions.m_dDepth / 2 + (points[i].Z - zAxis.m_dMinimum) * dZFactor);
                }
                else
                    vertices[i].Z = zAxis.LogAxisValueToCoordW(points[i].Z, m_dimensions.m_dDepth);
            });

            return vertices;
        }

        /// <summary>
        /// Converts the points of a point line series to 3D world coordinates and returns the results inside a PointFloat3DWithIndex-array.
        /// </summary>
        internal PointFloat3DWithIndex[] Point3DToCoordW(PointLineSeries3D pls3D)
        {
            // Returns null for a null series or one with no actual points. Otherwise each output
            // vertex carries Index, the source point's position, so callers can map vertices back
            // to data points even after broken points are skipped.
            if (pls3D == null)
                return null;

            Axis3DBase xAxis = pls3D.m_xAxis;
            Axis3DBase yAxis = pls3D.m_yAxis;
            Axis3DBase zAxis = pls3D.m_zAxis;

            // Breaking settings are read only when breaking is enabled. The NaN flag chooses
            // between two rules: a NaN in any coordinate breaks the point, or any coordinate
            // exactly equal to the break value breaks it.
            bool bDataBreakingEnabled = pls3D.IsDataBreakingEnabled();
            bool bValueIsNaN = false;
            double dDataBreakingValue = 0;
            if (bDataBreakingEnabled)
            {
                bValueIsNaN = pls3D.m_dataBreaking.m_bValueIsNaN;
                dDataBreakingValue = pls3D.m_dataBreaking.m_dValue;
            }

            if (pls3D.m_iActualPointCount < 1)
                return null;

            double x;
            double y;
            double z;

            Double dXFactor = 0;
            if (xAxis.m_dMaximum - xAxis.m_dMinimum != 0)
                dXFactor = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);
            Double dYFactor = 0;
            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                dYFactor = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);
            Double dZFactor = 0;
            if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
                dZFactor = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);

            int iActualPointCount = pls3D.m_iActualPointCount;
            // A closed line gets one extra vertex repeating the first, but only with at least
            // three points. Example: 5 closed points give an array of 6; 2 closed points give 2.
            int iAdditionalPoints = (pls3D.m_bClosedLine && 3 <= iActualPointCount) ? 1 : 0;
            
            PointFloat3DWithIndex[] vertices = new PointFloat3DWithIndex[iActualPointCount + iAdditionalPoints];

            if (bDataBreakingEnabled)
            {

                // iVertexNum counts kept vertices, so the array is compacted as points are
                // skipped.
                int iVertexNum = 0;
                for (int i = 0; i < iActualPointCount; i++)
                {
                    x = 0;
                    y = 0;
                    z = 0;

                    // Reads coordinates from the storage that the point type selects. A missing
                    // array, or one too short for index i, leaves the point at (0, 0, 0).
                    switch (pls3D.m_pointsType)
                    {
                        case PointsType3D.Points:
                            if (pls3D.m_points != null && pls3D.m_points.Length > i)
                            {
                                x = pls3D.m_points[i].X;
                                y = pls3D.m_points[i].Y;
                                z = pls3D.m_points[i].Z;
                            }
                            break;
                        case PointsType3D.CompactPoints:
                            if (pls3D.m_pointsCompact != null && pls3D.m_pointsCompact.Length > i)
                            {
                                x = pls3D.m_pointsCompact[i].X;
                                y = pls3D.m_pointsCompact[i].Y;
                                z = pls3D.m_pointsCompact[i].Z;
                            }
                            break;
                        case PointsType3D.CompactPointsColor:
                            if (pls3D.m_pointsCompactColored != null && pls3D.m_pointsCompactColored.Length > i)
                            {
                                x = pls3D.m_pointsCompactColored[i].X;
                                y = pls3D.m_pointsCompactColored[i].Y;
                                z = pls3D.m_pointsCompactColored[i].Z;
                            }
                            break;
                    }

                    // Breaking test: in NaN mode any NaN coordinate breaks the point; otherwise
                    // any coordinate equal to the break value does. The comparison is exact
                    // equality.
                    if ((bValueIsNaN && (ChartTools.IsNaN(x) || ChartTools.IsNaN(y) || ChartTools.IsNaN(z)))
                        || (!bValueIsNaN && (x == dDataBreakingValue || y == dDataBreakingValue || z == dDataBreakingValue)))
                    {
                        // A broken first or last point drops the closing vertex, so the outline is
                        // not closed across that gap. Example: 5 closed points with point 0 broken
                        // keep 4 vertices and no closing vertex.
                        if (0 < iAdditionalPoints && (i == 0 || i == iActualPointCount - 1))
                            iAdditionalPoints = 0;
                        continue;
                    }

                    // X
                    if (xAxis.m_scaleType == ScaleType.Linear)
                    {
                        if (xAxis.m_bReversed)
                            vertices[iVertexNum].X = (float)(m_dimensions.m_dWidth / 2 - (x - xAxis.m_dMinimum) * dXFactor);
                        else
                            vertices[iVertexNum].X = (float)(-m_dimensions.m_dWidth / 2 + (x - xAxis.m_dMinimum) * dXFactor);
                    }
                    else
                        vertices[iVertexNum].X = xAxis.LogAxisValueToCoordW(x, m_dimensions.m_dWidth);

                    // Y
                    if (yAxis.m_scaleType == ScaleType.Linear)
                    {
                        if (yAxis.m_bReversed)
                            vertices[iVertexNum].Y = (float)(m_dimensions.m_dHeight / 2 - (y - yAxis.m_dMinimum) * dYFactor);
                        else
                            vertices[iVertexNum].Y = (float)(-m_dimensions.m_dHeight / 2 + (y - yAxis.m_dMinimum) * dYFactor);
                    }
                    else
                        vertices[iVertexNum].Y = yAxis.LogAxisValueToCoordW(y, m_dimensions.m_dHeight);

                    // Z
                    if (zAxis.m_scaleType == ScaleType.Linear)
                    {
                        if (zAxis.m_bReversed)
                            vertices[iVertexNum].Z = (float)(m_dimensions.m_dDepth / 2 - (z - zAxis.m_dMinimum) * dZFactor);
                        else
                            vertices[iVertexNum].Z = (float)(-m_dimensions.m_dDepth / 2 + (z - zAxis.m_dMinimum) * dZFactor);
                    }
                    else
                        vertices[iVertexNum].Z = zAxis.LogAxisValueToCoordW(z, m_dimensions.m_dDepth);

                    vertices[iVertexNum].Index = i;
                    iVertexNum++;
                }
                // Add starting point at the end
                if (0 < iAdditionalPoints)
                {
                    // The closing vertex copies the position of the first kept vertex; its Index
                    // is not assigned.
                    vertices[iVertexNum].X = vertices[0].X;
                    vertices[iVertexNum].Y = vertices[0].Y;
                    vertices[iVertexNum].Z = vertices[0].Z;
                    iVertexNum++;
                }

                // Shrinks the array to the vertices actually written. Example: 5 closed points
                // with point 2 broken allocate 6, write 4 + 1 closing = 5, and resize to 5.
                if (vertices.Length != iVertexNum)
                    Array.Resize(ref vertices, iVertexNum);
                return vertices;
            }
            else
            {
                // Without breaking, every point maps one-to-one to vertices[i]. The lambda shares
                // x, y and z with the enclosing method, which works because the loop below calls
                // it one index at a time.
                Action<int> AssignFunc = new Action<int>(
                (i) =>
                {
                    vertices[i].Index = i;
                    x = 0;
                    y = 0;
                    z = 0;
                    switch (pls3D.m_pointsType)
                    {
                        case PointsType3D.Points:
                            if (pls3D.m_points != null && pls3D.m_points.Length > i)
                            {
                                x = pls3D.m_points[i].X;
                                y = pls3D.m_points[i].Y;
                                z = pls3D.m_points[i].Z;
                            }
                            break;
                        case PointsType3D.CompactPoints:
                            if (pls3D.m_pointsCompact != null && pls3D.m_pointsCompact.Length > i)
                            {
                                x = pls3D.m_pointsCompact[i].X;
                                y = pls3D.m_pointsCompact[i].Y;
                                z = pls3D.m_pointsCompact[i].Z;
                            }
                            break;
                        case PointsType3D.CompactPointsColor:
                            if (pls3D.m_pointsCompactColored != null && pls3D.m_pointsCompactColored.Length > i)
                            {
                                x = pls3D.m_pointsCompactColored[i].X;
                                y = pls3D.m_pointsCompactColored[i].Y;
                                z = pls3D.m_pointsCompactColored[i].Z;
                            }
                            break;
                    }

                    if (xAxis.m_scaleType == ScaleType.Linear)
                    {
                        if (xAxis.m_bReversed)
                            vertices[i].X = (float)(m_dimensions.m_dWidth / 2 - (x - xAxis.m_dMinimum) * dXFactor);
                        else
                            vertices[i].X = (float)(-m_dimensions.m_dWidth / 2 + ((x - xAxis.m_dMinimum) * dXFactor));
                    }
                    else
                        vertices[i].X = xAxis.LogAxisValueToCoordW(x, m_dimensions.m_dWidth);

                    // Y
                    if (yAxis.m_scaleType == ScaleType.Linear)
                    {
                        if (yAxis.m_bReversed)
                            vertices[i].Y = (float)(m_dimensions.m_dHeight / 2 - (y - yAxis.m_dMinimum) * dYFactor);
                        else
                            vertices[i].Y = (float)(-m_dimensions.m_dHeight / 2 + (y - yAxis.m_dMinimum) * dYFactor);
                    }
                    else
                        vertices[i].Y = yAxis.LogAxisValueToCoordW(y, m_dimensions.m_dHeight);

                    // Z
                    if (zAxis.m_scaleType == ScaleType.Linear)
                    {
                        if (zAxis.m_bReversed)
                            vertices[i].Z = (float)(m_dimensions.m_dDepth / 2 - (z - zAxis.m_dMinimum) * dZFactor);
                        else
                            vertices[i].Z = (float)(-m_dimensions.m_dDepth / 2 + (z - zAxis.m_dMinimum) * dZFactor);
                    }
                    else
                        vertices[i].Z = zAxis.LogAxisValueToCoordW(z, m_dimensions.m_dDepth);

                    vertices[i].Index = i;
                }
                );

                // tested this to be much faster even with small amount of points
                for (int i = 0; i < iActualPointCount; i++)
                    AssignFunc(i);

                // Add starting point at the end
                if (0 < iAdditionalPoints)
                {
                    // The extra last slot gets the first vertex's position; its Index is not
                    // assigned.
                    vertices[vertices.Length - 1].X = vertices[0].X;
                    vertices[vertices.Length - 1].Y = vertices[0].Y;
                    vertices[vertices.Length - 1].Z = vertices[0].Z;
                }
                return vertices;
            }
        }

        /// <summary>
        /// Calculates where the point is at the Z-axis and shifts it towards the camera by given amount.
        /// </summary>
        /// <param name="sourceVector"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        internal SharpDX.Vector3 ShiftTowardsCameraRemoveZFight(SharpDX.Vector3 sourceVector, float amount)
        {
            // Moves the point a fixed world distance along the unit vector toward the camera
            // location. Example: a point at the origin, a camera at (0, 0, -100) and amount 0.5
            // give (0, 0, -0.5).
            SharpDX.Vector3 dir = m_camera.m_vLocation - sourceVector;
            dir.Normalize();
            return sourceVector + dir * amount;
        }

        /// <summary>
        /// Calculates where the point is at the Z-axis and shifts it towards the camera by given amount.
        /// </summary>
        /// <param name="sourceVector"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        internal PointFloat3D ShiftTowardsCameraRemoveZFight(PointFloat3D sourceVector, float amount)
        {
            // Same shift for the rendering-definitions point type. The point is converted to a
            // Vector3 to find the direction, and the offset is converted back before adding.
            SharpDX.Vector3 dir = m_camera.m_vLocation - sourceVector.ToVector3();
            dir.Normalize();
            return sourceVector + (dir * amount).ToRDPointFloat3D();
        }

        /// <summary>
        /// Calculates where the point is at the Z-axis and shifts it towards the camera by given amount.
        /// </summary>
        /// <param name="sourceVectors"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        internal SharpDX.Vector3[] ShiftTowardsCameraRemoveZFight(SharpDX.Vector3[] sourceVectors, float amount)
        {
            // Array form. It returns a new array of shifted points and leaves the input untouched;
            // each point gets its own direction to the camera.
            int iLenght = sourceVectors.Length;
            SharpDX.Vector3[] retVal = new SharpDX.Vector3[iLenght];

            for (int i = 0; i < iLenght; i++)
            {
                SharpDX.Vector3 dir = m_camera.m_vLocation - sourceVectors[i];
                dir.Normalize();
                retVal[i] = sourceVectors[i] + dir * amount;
            }

            return retVal;
        }

        /// <summary>
        /// Gets eight corners of the bounding box
        /// </summary>
        /// <returns></returns>
        internal BoxCorners GetBoundingBox()
        {
            // Corners of the world box centred on the origin: front has Z = -depth/2, top has Y =
            // +height/2 and left has X = -width/2. With the default 100 x 50 x 100 box, FTL is
            // (-50, 25, -50) and BBR is (50, -25, 50).
            BoxCorners boxCorners = new BoxCorners();
            // FTL - Front Top Left
            boxCorners.FTL = new SharpDX.Vector3((float)(-m_dimensions.m_dWidth / 2), (float)(m_dimensions.m_dHeight / 2), (float)(-m_dimensions.m_dDepth / 2));
            // FTR 
            boxCorners.FTR = new SharpDX.Vector3((float)(m_dimensions.m_dWidth / 2), (float)(m_dimensions.m_dHeight / 2), (float)(-m_dimensions.m_dDepth / 2));
            // FBL 
            boxCorners.FBL = new SharpDX.Vector3((float)(-m_dimensions.m_dWidth / 2), (float)(-m_dimensions.m_dHeight / 2), (float)(-m_dimensions.m_dDepth / 2));
            // FBR 
            boxCorners.FBR = new SharpDX.Vector3((float)(m_dimensions.m_dWidth / 2), -(float)(m_dimensions.m_dHeight / 2), (float)(-m_dimensions.m_dDepth / 2));
            // BTL 
            boxCorners.BTL = new SharpDX.Vector3((float)(-m_dimensions.m_dWidth / 2), (float)(m_dimensions.m_dHeight / 2), (float)(m_dimensions.m_dDepth / 2));
            // BTR 
            boxCorners.BTR = new SharpDX.Vector3((float)(m_dimensions.m_dWidth / 2), (float)(m_dimensions.m_dHeight / 2), (float)(m_dimensions.m_dDepth / 2));
            // BBL 
            boxCorners.BBL = new SharpDX.Vector3((float)(-m_dimensions.m_dWidth / 2), (float)(-m_dimensions.m_dHeight / 2), (float)(m_dimensions.m_dDepth / 2));
            // BBR 
            boxCorners.BBR = new SharpDX.Vector3((float)(m_dimensions.m_dWidth / 2), (float)(-m_dimensions.m_dHeight / 2), (float)(m_dimensions.m_dDepth / 2));

            return boxCorners;
        }

        /// <summary>
        /// Calculates coordinate in device-independent pixels where given world coordinate is rendered on control surface
        /// </summary>
        /// <param name="x">X-coordinate of the point</param>
        /// <param name="y">Y-coordinate of the point</param>
        /// <param name="z">Z-coordinate of the point</param>
        /// <returns>Co-ordinates in device independent pixels</returns>
        public PointInt Convert3DWorldCoordToScreenCoord(double x, double y, double z)
        {
            //Include rendering margins - but do not stretch to margin edges.
            SharpDX.Vector2 screenCoord = Convert3DWorldCoordToScreenCoord(new SharpDX.Vector3((float)x, (float)y, (float)z), true);
            // World coordinates are narrowed to float and projected with margins into
            // device-independent pixels, then rounded to whole pixels.
            return new PointInt(MathRoutines.RoundToInt(screenCoord.X), MathRoutines.RoundToInt(screenCoord.Y));
        }

        /// <summary>
        /// Converts Vector3 from 3D world coordinates to screen coordinates
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="useDIP">If set false, conversion will be done with device pixels, if true, result will be in device-independent pixels</param>
        /// <returns></returns>
        internal SharpDX.Vector2 Convert3DWorldCoordToScreenCoord(SharpDX.Vector3 vector, bool useDIP = false)
        {
            //Include rendering margins - but do not stretch to margin edges.
            float fWithMarginWidth = (m_chart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight);
            // Maps the normalized device coordinates from the view-projection transform onto the
            // client area inside the margins. X goes from -1..1 to left..right, and Y is flipped
            // so +1 is the top. Example: client width 800 with margins 50/50 gives width 700 and
            // centre 400, so NDC X 0.5 lands at 575. With useDIP the pixel result is converted to
            // device-independent units.
            float fWithMarginHeight = (m_chart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom);
            float fWithMarginX = m_iMarginLeft;
            float fWithMarginY = m_iMarginTop;

            SharpDX.Vector3 transVect = SharpDX.Vector3.TransformCoordinate(vector, m_camera.m_viewAndProjMtx);

            float dCenterX = fWithMarginX + fWithMarginWidth / 2;
            float dCenterY = fWithMarginY + fWithMarginHeight / 2;
            
            SharpDX.Vector2 retVal = new SharpDX.Vector2((float)(dCenterX + fWithMarginWidth / 2 * transVect.X), (float)(dCenterY - (transVect.Y * fWithMarginHeight / 2)));
            if (useDIP)
            {
                retVal.X = DpiHelper.PxToDip(retVal.X, true);
                retVal.Y = DpiHelper.PxToDip(retVal.Y);
            }
            return retVal;

        }

        /// <summary>
        /// Converts 3D data coordinates to 2D client support coordinates (pixels) NOT INCLUDING THE MARGIN.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        internal SharpDX.Vector2 Convert3DWorldCoordToScreenCoordNoMargins(SharpDX.Vector3 vector, bool useDIP = false)
        {
            // Same mapping as Convert3DWorldCoordToScreenCoord, but over the whole client area
            // with margins ignored. Example: on an 800 x 600 client, NDC (0, 0) maps to (400, 300)
            // and NDC Y 1 maps to row 0.
            SharpDX.Vector3 transVect;
            SharpDX.Vector3.TransformCoordinate(ref vector, ref m_camera.m_viewAndProjMtx, out transVect);

            float dCenterX = m_chart.m_iClientSizeW / 2f;
            float dCenterY = m_chart.m_iClientSizeH / 2f;

            SharpDX.Vector2 retVal = new SharpDX.Vector2((float)(dCenterX + dCenterX * transVect.X), (float)(dCenterY - (transVect.Y * dCenterY)));
            if (useDIP)
            {
                retVal.X = DpiHelper.PxToDip(retVal.X, true);
                retVal.Y = DpiHelper.PxToDip(retVal.Y);
            }
            return retVal;
        }

        /// <summary>
        /// Sets the predefined lighting scheme WITHOUT refreshing the chart.
        /// </summary>
        [Description("Set predefined lighting scheme without refresh.")]
        protected void SetPredefinedLightingSchemeWithoutRefresh(LightingScheme scheme)
        {
            // Replaces all lights with a preset. A null list means nothing happens; otherwise
            // existing lights are disposed and the list cleared first. A scheme value not handled
            // below leaves the list empty.
            if (m_listLights == null)
                return;

            foreach (Light3D light in m_listLights)
            {
                light.Dispose();
            }
            m_listLights.Clear();

            // During chart construction, or without a chart, lights are created with the startup
            // flag and the chart's begin/end update counter is left alone. Otherwise the counter
            // is raised under the rendering-state lock here and lowered at the end.
            bool bInFrameWorkStartupBlock = m_chart == null || (m_chart != null && m_chart.m_bConstructorRunning);
            if (!bInFrameWorkStartupBlock && m_chart != null)
            {
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount++;
                }
            }

            // Default builds two lights. The first is a directional light placed from the current
            // dimensions, for example (-25, 50, -200) for the default box, and aimed at the
            // origin. The second is a point light at (0, DimensionsY, -60) with attenuation 0.5,
            // 0.001, 0.0003. Each changed field is mirrored into its dependency property with
            // SetCurrentValue.
            if (scheme == LightingScheme.Default)
            {
                Light3D light1 = new Light3D(this, bInFrameWorkStartupBlock);
                light1.m_type = LightType.Directional;
                light1.m_location.SetValues(-m_dimensions.m_dWidth / 4, m_dimensions.m_dHeight, -m_dimensions.m_dDepth * 2);
                light1.m_target.SetValues(0, 0, 0);
                light1.m_bEnabled = true;
                light1.SetCurrentValue(Light3D.TypeProperty, light1.m_type);
                light1.SetCurrentValue(Light3D.EnabledProperty, light1.m_bEnabled);
                m_listLights.Add(light1);

                Light3D light0 = new Light3D(this, bInFrameWorkStartupBlock);
                light0.m_type = LightType.PointOfLight;
                light0.m_location.SetValues(0, View3DBase.DimensionsY, -60);
                light0.m_bLocationFromCamera = false;
                light0.m_bEnabled = true;
                light0.m_dAttn0 = 0.5;
                light0.m_dAttn1 = 0.001;
                light0.m_dAttn2 = 0.0003;
                light0.SetCurrentValue(Light3D.TypeProperty, light0.m_type);
                light0.SetCurrentValue(Light3D.LocationFromCameraProperty, light0.m_bLocationFromCamera);
                light0.SetCurrentValue(Light3D.EnabledProperty, light0.m_bEnabled);
                light0.SetCurrentValue(Light3D.AttenuationConstantProperty, light0.m_dAttn0);
                light0.SetCurrentValue(Light3D.AttenuationLinearProperty, light0.m_dAttn1);
                light0.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light0.m_dAttn2);
                m_listLights.Add(light0);
            }
            else if (scheme == LightingScheme.DarkPointOfLightAndDirectionalFromCamera)
            {
                // Same directional light as Default. The point light multiplies the attenuation
                // terms it starts with by ten, so it contributes less light at any distance.
                Light3D light1 = new Light3D(this, bInFrameWorkStartupBlock);
                light1.m_type = LightType.Directional;
                light1.m_location.SetValues(-m_dimensions.m_dWidth / 4, m_dimensions.m_dHeight, -m_dimensions.m_dDepth * 2);
                light1.m_target.SetValues(0, 0, 0);
                light1.m_bEnabled = true;
                light1.SetCurrentValue(Light3D.TypeProperty, light1.m_type);
                light1.SetCurrentValue(Light3D.EnabledProperty, light1.m_bEnabled);
                m_listLights.Add(light1);

                Light3D light0 = new Light3D(this, bInFrameWorkStartupBlock);
                light0.m_type = LightType.PointOfLight;
                light0.m_location.SetValues(0, View3DBase.DimensionsY, -60);
                light0.m_dAttn0 *= 10;
                light0.m_dAttn1 *= 10;
                light0.m_dAttn2 *= 10;
                light0.m_bLocationFromCamera = false;
                light0.m_bEnabled = true;
                light0.SetCurrentValue(Light3D.TypeProperty, light0.m_type);
                light0.SetCurrentValue(Light3D.LocationFromCameraProperty, light0.m_bLocationFromCamera);
                light0.SetCurrentValue(Light3D.EnabledProperty, light0.m_bEnabled);
                light0.SetCurrentValue(Light3D.AttenuationConstantProperty, light0.m_dAttn0);
                light0.SetCurrentValue(Light3D.AttenuationLinearProperty, light0.m_dAttn1);
                light0.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light0.m_dAttn2);
                m_listLights.Add(light0);
            }
            else if (scheme == LightingScheme.DirectionalFromCamera)
            {
                // A single directional light with light-grey diffuse (224, 224, 224) and black
                // ambient, placed from the dimensions and aimed at the origin.
                Light3D light1 = new Light3D(this, bInFrameWorkStartupBlock);
                light1.m_type = LightType.Directional;
                light1.m_location.SetValues(-m_dimensions.m_dWidth / 4, m_dimensions.m_dHeight, -m_dimensions.m_dDepth * 2);
                light1.m_target.SetValues(0, 0, 0);
                light1.m_diffuseColor = ColorRD.FromArgb(224, 224, 224);
                light1.m_ambientColor = ColorRD.Black;
                light1.m_bEnabled = true;
                light1.SetCurrentValue(Light3D.TypeProperty, light1.m_type);
                light1.SetCurrentValue(Light3D.DiffuseColorProperty, light1.m_diffuseColor.ToPlatColor());
                light1.SetCurrentValue(Light3D.AmbientColorProperty, light1.m_ambientColor.ToPlatColor());
                light1.SetCurrentValue(Light3D.EnabledProperty, light1.m_bEnabled);
                m_listLights.Add(light1);
            }
            else if (scheme == LightingScheme.DiscoCMY)
            {
                // Three coloured point lights, cyan, magenta and yellow, at (-30, 50, -30), (30,
                // 50, -30) and (0, 50, 30), with DimensionsY as the height. They share attenuation
                // 0.01, 0.03, 0.0001, and each has equal diffuse and specular colours.
                double a0 = 0.01;
                double a1 = 0.03;
                double a2 = 0.0001;
                Light3D light1 = new Light3D(this, bInFrameWorkStartupBlock);
                light1.m_type = LightType.PointOfLight;
                light1.m_location.SetValues(-30, View3DBase.DimensionsY, -30);
                light1.m_bLocationFromCamera = false;
                light1.m_bEnabled = true;
                light1.m_diffuseColor = ColorRD.Cyan;
                light1.m_specularColor = ColorRD.Cyan;
                light1.m_dAttn0 = a0;
                light1.m_dAttn1 = a1;
                light1.m_dAttn2 = a2;
                light1.SetCurrentValue(Light3D.TypeProperty, light1.m_type);
                light1.SetCurrentValue(Light3D.LocationFromCameraProperty, light1.m_bLocationFromCamera);
                light1.SetCurrentValue(Light3D.EnabledProperty, light1.m_bEnabled);
                light1.SetCurrentValue(Light3D.DiffuseColorProperty, light1.m_diffuseColor.ToPlatColor());
                light1.SetCurrentValue(Light3D.SpecularColorProperty, light1.m_specularColor.ToPlatColor());
                light1.SetCurrentValue(Light3D.AttenuationConstantProperty, light1.m_dAttn0);
                light1.SetCurrentValue(Light3D.AttenuationLinearProperty, light1.m_dAttn1);
                light1.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light1.m_dAttn2);
                m_listLights.Add(light1);

                Light3D light2 = new Light3D(this, bInFrameWorkStartupBlock);
                light2.m_type = LightType.PointOfLight;
                light2.m_location.SetValues(30, View3DBase.DimensionsY, -30);
                light2.m_bLocationFromCamera = false;
                light2.m_bEnabled = true;
                light2.m_diffuseColor = ColorRD.Magenta;
                light2.m_specularColor = ColorRD.Magenta;
                light2.m_dAttn0 = a0;
                light2.m_dAttn1 = a1;
                light2.m_dAttn2 = a2;
                light2.SetCurrentValue(Light3D.TypeProperty, light2.m_type);
                light2.SetCurrentValue(Light3D.LocationFromCameraProperty, light2.m_bLocationFromCamera);
                light2.SetCurrentValue(Light3D.EnabledProperty, light2.m_bEnabled);
                light2.SetCurrentValue(Light3D.DiffuseColorProperty, light2.m_diffuseColor.ToPlatColor());
                light2.SetCurrentValue(Light3D.SpecularColorProperty, light2.m_specularColor.ToPlatColor());
                light2.SetCurrentValue(Light3D.AttenuationConstantProperty, light2.m_dAttn0);
                light2.SetCurrentValue(Light3D.AttenuationLinearProperty, light2.m_dAttn1);
                light2.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light2.m_dAttn2);
                m_listLights.Add(light2);

                Light3D light3 = new Light3D(this, bInFrameWorkStartupBlock);
                light3.m_type = LightType.PointOfLight;
                light3.m_location.SetValues(0, View3DBase.DimensionsY, 30);
                light3.m_bLocationFromCamera = false;
                light3.m_bEnabled = true;
                light3.m_diffuseColor = ColorRD.Yellow;
                light3.m_specularColor = ColorRD.Yellow;
                light3.m_dAttn0 = a0;
                light3.m_dAttn1 = a1;
                light3.m_dAttn2 = a2;
                light3.SetCurrentValue(Light3D.TypeProperty, light3.m_type);
                light3.SetCurrentValue(Light3D.LocationFromCameraProperty, light3.m_bLocationFromCamera);
                light3.SetCurrentValue(Light3D.EnabledProperty, light3.m_bEnabled);
                light3.SetCurrentValue(Light3D.DiffuseColorProperty, light3.m_diffuseColor.ToPlatColor());
                light3.SetCurrentValue(Light3D.SpecularColorProperty, light3.m_specularColor.ToPlatColor());
                light3.SetCurrentValue(Light3D.AttenuationConstantProperty, light3.m_dAttn0);
                light3.SetCurrentValue(Light3D.AttenuationLinearProperty, light3.m_dAttn1);
                light3.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light3.m_dAttn2);
                m_listLights.Add(light3);
            }
            else if (scheme == LightingScheme.DiscoRGB)
            {
                // Same layout as DiscoCMY but with red, green and blue lights. Attenuation is 0.3,
                // 0.005, 0.0001: a larger constant term and a smaller linear one.
                double a0 = 0.3;
                double a1 = 0.005;
                double a2 = 0.0001;
                Light3D light1 = new Light3D(this, bInFrameWorkStartupBlock);
                light1.m_type = LightType.PointOfLight;
                light1.m_location.SetValues(-30, View3DBase.DimensionsY, -30);
                light1.m_bLocationFromCamera = false;
                light1.m_bEnabled = true;
                light1.m_diffuseColor = ColorRD.Red;
                light1.m_specularColor = ColorRD.Red;
                light1.m_dAttn0 = a0;
                light1.m_dAttn1 = a1;
                light1.m_dAttn2 = a2;
                light1.SetCurrentValue(Light3D.TypeProperty, light1.m_type);
                light1.SetCurrentValue(Light3D.LocationFromCameraProperty, light1.m_bLocationFromCamera);
                light1.SetCurrentValue(Light3D.EnabledProperty, light1.m_bEnabled);
                light1.SetCurrentValue(Light3D.DiffuseColorProperty, light1.m_diffuseColor.ToPlatColor());
                light1.SetCurrentValue(Light3D.SpecularColorProperty, light1.m_specularColor.ToPlatColor());
                light1.SetCurrentValue(Light3D.AttenuationConstantProperty, light1.m_dAttn0);
                light1.SetCurrentValue(Light3D.AttenuationLinearProperty, light1.m_dAttn1);
                light1.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light1.m_dAttn2);
                m_listLights.Add(light1);

                Light3D light2 = new Light3D(this, bInFrameWorkStartupBlock);
                light2.m_type = LightType.PointOfLight;
                light2.m_location.SetValues(30, View3DBase.DimensionsY, -30);
                light2.m_bLocationFromCamera = false;
                light2.m_bEnabled = true;
                light2.m_diffuseColor = ColorRD.Green;
                light2.m_specularColor = ColorRD.Green;
                light2.m_dAttn0 = a0;
                light2.m_dAttn1 = a1;
                light2.m_dAttn2 = a2;
                light2.SetCurrentValue(Light3D.TypeProperty, light2.m_type);
                light2.SetCurrentValue(Light3D.LocationFromCameraProperty, light2.m_bLocationFromCamera);
                light2.SetCurrentValue(Light3D.EnabledProperty, light2.m_bEnabled);
                light2.SetCurrentValue(Light3D.DiffuseColorProperty, light2.m_diffuseColor.ToPlatColor());
                light2.SetCurrentValue(Light3D.SpecularColorProperty, light2.m_specularColor.ToPlatColor());
                light2.SetCurrentValue(Light3D.AttenuationConstantProperty, light2.m_dAttn0);
                light2.SetCurrentValue(Light3D.AttenuationLinearProperty, light2.m_dAttn1);
                light2.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light2.m_dAttn2);
                m_listLights.Add(light2);

                Light3D light3 = new Light3D(this, bInFrameWorkStartupBlock);
                light3.m_type = LightType.PointOfLight;
                light3.m_location.SetValues(0, View3DBase.DimensionsY, 30);
                light3.m_bLocationFromCamera = false;
                light3.m_bEnabled = true;
                light3.m_diffuseColor = ColorRD.Blue;
                light3.m_specularColor = ColorRD.Blue;
                light3.m_dAttn0 = a0;
                light3.m_dAttn1 = a1;
                light3.m_dAttn2 = a2;
                light3.SetCurrentValue(Light3D.TypeProperty, light3.m_type);
                light3.SetCurrentValue(Light3D.LocationFromCameraProperty, light3.m_bLocationFromCamera);
                light3.SetCurrentValue(Light3D.EnabledProperty, light3.m_bEnabled);
                light3.SetCurrentValue(Light3D.DiffuseColorProperty, light3.m_diffuseColor.ToPlatColor());
                light3.SetCurrentValue(Light3D.SpecularColorProperty, light3.m_specularColor.ToPlatColor());
                light3.SetCurrentValue(Light3D.AttenuationConstantProperty, light3.m_dAttn0);
                light3.SetCurrentValue(Light3D.AttenuationLinearProperty, light3.m_dAttn1);
                light3.SetCurrentValue(Light3D.AttenuationQuadraticProperty, light3.m_dAttn2);
                m_listLights.Add(light3);
            }


            // Records how many lights the preset produced; this is zero for an unhandled scheme.
            m_iLightsCount = m_listLights.Count;

            // Lowers the counter only on the path that raised it, using the same condition, so the
            // two stay paired.
            if (!bInFrameWorkStartupBlock && m_chart != null)
            {
                lock (m_chart.m_renderingStateLock)
                {
                    m_chart.m_iBeginEndUpdateCount--;
                }
            }
        }

        /// <summary>
        /// Applies the preset and then redraws. Without a chart it only changes the light list.
        /// </summary>
        public void SetPredefinedLightingScheme(LightingScheme scheme)
        {
            SetPredefinedLightingSchemeWithoutRefresh(scheme);
            
            if (m_chart == null)
                return;
            m_chart.DrawChart();
        }
    
        /// <summary>
        /// Only View3D and ViewPie3D expose zoom settings here, so for any other subclass bZoom
        /// stays false and the wheel is not handled. Annotation draw data is freed before zooming.
        /// Returns true only when Zoom reports a change.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            if (m_owner == null)
                return false;

            bool bZoom = false;
            double dZoomFactor = 1;
            if (this is View3D)
            {
                bZoom = (this as View3D).m_zoomPanOptions.m_bAllowZoom;
                dZoomFactor = (this as View3D).m_zoomPanOptions.m_dZoomFactor;
            }
            else if (this is ViewPie3D.ViewPie3D)
            {
                bZoom = (this as ViewPie3D.ViewPie3D).m_zoomPanOptions.m_bAllowZoom;
                dZoomFactor = (this as ViewPie3D.ViewPie3D).m_zoomPanOptions.m_dZoomFactor;
            }

            if (bZoom)
            {
                FreeAnnotationsDrawData(FreeDrawDataReason.PropertyChanged);

                if (Zoom(dZoomFactor, (int)eventArguments.Delta))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Zooms in or out in the 3d view based on properties. This method
        /// is called from WheelScrolled and chart's WheelScrolled method.
        /// </summary>
        internal bool Zoom(double dZoomFactor, int iDelta)
        {
            // Legacy orthographic views zoom by scaling the dimensions. Other projections change
            // the camera view distance: a negative delta multiplies it by the factor, a positive
            // delta divides it. Example: distance 200 and factor 1.25 give 250 for delta < 0 and
            // 160 for delta > 0. Delta 0 reports no zoom.
            bool bZoomed = false;
            
            if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                bZoomed = ZoomOrthographicDimensionsScaling(dZoomFactor, iDelta);
            }
            else
            {
                if (iDelta < 0)
                {
                    m_camera.ViewDistance = m_camera.m_dViewDistance * dZoomFactor;
                }
                else if (iDelta > 0)
                {
                    m_camera.ViewDistance = m_camera.m_dViewDistance / dZoomFactor;
                }
                if (iDelta != 0)
                    bZoomed = true;
            }
            return bZoomed;
        }

        /// <summary>
        /// Does the actual zooming by changing dimensions to increase or reduce the range
        /// that is visible on chart surface.
        /// </summary>
        private bool ZoomOrthographicDimensionsScaling(double dZoomFactor, int iDelta)
        {
            // A positive delta multiplies the box, and the width and height of any View3D
            // rectangles, by the factor; a negative delta divides them. Width and height are
            // written to the fields and mirrored with SetCurrentValue, while depth goes through
            // the Depth property. Example: factor 1.1 turns width 100 into 110 on a positive
            // delta. The camera-view event fires even for delta 0, but only a non-zero delta
            // returns true.
            bool bZoomed = false;
            if (iDelta > 0)
            {   //Elements that are within type view3D
                //Checking if rectangle3D previously created, then its width and height will be adjusted 
                //according to the change in the dimensions of the view.
                if (this is View3D)
                {
                    View3D m_view = this as View3D;
                    if (m_view.m_listRectangles != null)
                    {
                        foreach (Rectangle3D rect3d in m_view.m_listRectangles ?? EmptyList<Rectangle3D>.Value)
                        {
                            rect3d.m_size.SetValues(rect3d.m_size.m_dWidth * dZoomFactor, rect3d.m_size.m_dHeight * dZoomFactor);
                            rect3d.m_bIsDrawDataDirty = true;
                        }
                    }
                }

                m_dimensions.m_dWidth *= dZoomFactor;
                m_dimensions.m_dHeight *= dZoomFactor;
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_dimensions.m_dWidth);
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_dimensions.m_dHeight);

                m_dimensions.Depth *= dZoomFactor;
            }
            else if (iDelta < 0)
            {
                //Elements that are within type view3D
                //Checking if rectangle3D previously created, then its width and height will be adjusted 
                //according to the change in the dimensions of the view.
                if (this is View3D)
                {
                    View3D m_view = this as View3D;
                    if (m_view.m_listRectangles != null)
                    {
                        foreach (Rectangle3D rect3d in m_view.m_listRectangles ?? EmptyList<Rectangle3D>.Value)
                        {
                            rect3d.m_size.m_dWidth /= dZoomFactor;
                            rect3d.m_size.m_dHeight /= dZoomFactor;
                            rect3d.m_bIsDrawDataDirty = true;
                        }
                    }
                }

                m_dimensions.m_dWidth /= dZoomFactor;
                m_dimensions.m_dHeight /= dZoomFactor;
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_dimensions.m_dWidth);
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_dimensions.m_dHeight);

                m_dimensions.Depth /= dZoomFactor;
            }
            
            RaiseCameraViewChangedEvent();

            if (iDelta != 0)
                bZoomed = true;
            
            return bZoomed;
        }
        
        /// <summary>
        /// Builds a picking ray by unprojecting the screen point at the near (0) and far (1) depth
        /// through the margin area's viewport. The ray starts at the near point, and its direction
        /// is the unnormalized near-to-far vector.
        /// </summary>
        internal SharpDX.Ray ConvertScreenCoordToRayFromCameraLocation(SharpDX.Vector2 screenCoord)
        {
            RectangleRD rect = m_rectfMarginArea;
            //Create an unprojecting vector3, which is used in unprojection of the mouse coordinates to 3d world.
            SharpDX.Vector3 unproject = new SharpDX.Vector3(screenCoord.X, screenCoord.Y, 0);
            SharpDX.Vector3 unproject1 = new SharpDX.Vector3(screenCoord.X, screenCoord.Y, 1);
            
            //Unproject the vectors to get where the mouse coordinate points to in 3d world
            SharpDX.Vector3 point = SharpDX.Vector3.Unproject(unproject, rect.Left, rect.Top, rect.Width, rect.Height, 0, 1, m_camera.m_viewAndProjMtx);
            SharpDX.Vector3 point1 = SharpDX.Vector3.Unproject(unproject1, rect.Left, rect.Top, rect.Width, rect.Height, 0, 1, m_camera.m_viewAndProjMtx);
            return new SharpDX.Ray(point, point1 - point);
        }

        /// <summary>
        /// Zooms the view so that the given area fits the view with the current camera orientation.
        /// </summary>
        /// <param name="area">Should data area, or data area and labels be zoomed with current camera orientations.</param>
        public void ZoomToFit(ZoomArea3D area = ZoomArea3D.DataAndLabelsArea)
        {
            // Only DataAndLabelsArea is implemented. Any other value asserts in development and
            // posts a warning without moving the camera.
            if (area == ZoomArea3D.DataAndLabelsArea)
            {
                ZoomToFitDataAndLabelsArea();
            }
            else
            {
                Asserts.AssertDev("Unhandled ZoomArea selection at ZoomToFit method. ");
                HandleChartMessage(MessageSeverity.Warning, MessageType.MissingImplementation, "ZoomArea selection is without implementation in the ZoomToFit method. Zoom operation cancelled");
            }

        }


        /// <summary>
        /// Chooses the fit algorithm by projection; both orthographic kinds share one path. Returns
        /// early if the camera reference is invalid.
        /// </summary>
        private void ZoomToFitDataAndLabelsArea()
        {
            if (CheckIfInvalidRefAndComplain(m_camera))
                return;
            switch (m_camera.m_eProjection)
            {
                case ProjectionType.OrthographicLegacy:
                case ProjectionType.Orthographic:
                    ZoomToFitOrthographic();
                    break;
                case ProjectionType.Perspective:
                    ZoomToFitPerspective();
                    break;
                default:
                    HandleChartMessage(MessageSeverity.Warning, MessageType.MissingImplementation, $"3D ZoomToFit operation encountered orientation mode without implementation. Zoom operation canceled.");
                    Asserts.AssertDev($"3D ZoomToFit operation encountered orientation mode without implementation. Zoom operation canceled.");
                    break;
            }
        }

        /// <summary>
        /// For each plane normal, MathRoutines.GetMaxDistancesToVectors supplies the distance of
        /// the farthest subclass check point, one value per normal in the same order. With no check
        /// points, which is what the base GetZoomCheckPoints gives, it returns false and an empty
        /// array.
        /// </summary>
        private bool GetZoomEdgeDistances(SharpDX.Vector3[] normals, out float[] distances)
        {
            List<SharpDX.Vector3> m_zoomVectors = GetZoomCheckPoints();

            if (m_zoomVectors.Count == 0)
            {
                distances = new float[0];
                return false;
            }

            var maxDistances = MathRoutines.GetMaxDistancesToVectors(normals, m_zoomVectors);
            distances = maxDistances;
            return true;
        }

        /// <summary>
        /// Works in the camera's own axes, taken from the view matrix columns. The four normals are
        /// left, up, right and down, so distances[0..3] are the check points' extents in those
        /// directions.
        /// </summary>
        private void ZoomToFitOrthographic()
        {

            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            SharpDX.Matrix viewMtx = m_camera.m_viewMtx;
            var cameraXAxisVector = viewMtx.Column1.ToNormalVector3();
            var cameraYAxisVector = viewMtx.Column2.ToNormalVector3();
            var cameraZAxisVector = viewMtx.Column3.ToNormalVector3();

            SharpDX.Vector3[] normals = new SharpDX.Vector3[] { -cameraXAxisVector, cameraYAxisVector, cameraXAxisVector, -cameraYAxisVector };

            SharpDX.Vector3 camTarget = m_camera.m_target.ToVector3();

            float[] distances;
            if (!GetZoomEdgeDistances(normals, out distances))
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, "ZoomToFit operation did not finish properly. View might not have proper data to do the zoom on. Note that Volume models by themselves do not support ZoomToFit operations.");
                return;
            }

            Asserts.AreEqual(distances.Length, 4, "ZoomToFit failed due to unexpected return value.");
            SharpDX.Vector3[] edgeVectors = new SharpDX.Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                edgeVectors[i] = normals[i] * distances[i];
            }

            // Width is the left plus right extents, and height is the up plus down extents.
            // Example: distances 30, 20, 50, 10 give an area of 80 x 30.
            var currentArea = new PointFloat(distances[0] + distances[2], distances[1] + distances[3]);

            //Applying margin scaling to non-custom offsets
            var offsetScale = new PointFloat(0, 0);

            // With zoom padding, the area is divided by the pad-area to margin-area size ratio,
            // which enlarges it so the data fills only the padded region. offsetScale then moves
            // the centre by that growth times the right and top share of the padding, so uneven
            // padding shifts the data. Example: an 800-wide margin area and a 700-wide pad area
            // make width 80 about 91.4.
            var zoomPadding = GetZoomPadding();
            var zoomPadSize = zoomPadding.SizeAsRDPF();

            if (zoomPadSize.Y > 0 || zoomPadSize.X > 0)
            {
                var initialSize = currentArea;

                currentArea /= m_rectZoomPadArea.SizeToPF() / m_rectfMarginArea.SizeToPF();

                var ratio = new PointFloat(zoomPadSize.X == 0 ? 0 : (float)zoomPadding.Right / zoomPadSize.X, zoomPadSize.Y == 0 ? 0 : (float)zoomPadding.Top / zoomPadSize.Y);
                offsetScale = (currentArea - initialSize) * ratio;
            }

            // Centre of the extents along each camera axis is the right extent minus half the
            // area. Example: left 30, right 50 and area 80 give 50 - 40 = 10, the midpoint of
            // -30..50; up 20, down 10 and height 30 give 5.
            var vLCameraCoordinate = cameraXAxisVector * (distances[2] - (currentArea.X / 2) + offsetScale.X);
            var vUCameraCoordinate = cameraYAxisVector * (distances[1] - (currentArea.Y / 2) + offsetScale.Y);

            // Distance back from the look point that shows this area with the orthographic camera.
            // The new look point keeps the target's component along the view axis, and the
            // position steps back along that axis.
            float sideCamDistance = m_camera.OrthographicViewAreaToDistance(new SizeFloat(currentArea.X, currentArea.Y));

            var newLook = (vLCameraCoordinate + vUCameraCoordinate + camTarget.ProjectTo(cameraZAxisVector));
            var newPos = newLook + (cameraZAxisVector * -sideCamDistance);

            m_camera.SetCamLocation(newPos, newLook);

            // Legacy orthographic zoom is dimension-based, so after the camera move the box is
            // scaled as well. A 200 x 200 reference, grown to the margin aspect ratio, is divided
            // by the area, and the smaller axis ratio is used so both axes fit.
            if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                var aspectRatio = m_rectfMarginArea.GetAspectRatio();
                var targetSize = new PointFloat(200, 200);
                MathRoutines.GrowAreaByAspectRatio(ref targetSize, aspectRatio);
                var scaling = targetSize / currentArea;
                float adjustScaling = Math.Min(scaling.X, scaling.Y);
                ZoomOrthographicDimensionsScaling(adjustScaling, adjustScaling > 0 ? 1 : -1);
            }
        }

        /// <summary>
        /// Rebuilds the four frustum side planes from the current field of view and camera axes,
        /// and measures check-point extents against them. It then moves the camera so the extreme
        /// points meet the frustum sides.
        /// </summary>
        private void ZoomToFitPerspective()
        {

            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            // The angles come from the projection matrix, whose M11 and M22 equal 1 / tan(fov /
            // 2). Example: M22 = 1 gives fovY = 2 * atan(1) = 90 degrees.
            float fovX = (float)(2.0 * Math.Atan(1.0f / m_camera.m_projectionMtx.M11));
            float fovY = (float)(2.0 * Math.Atan(1.0f / m_camera.m_projectionMtx.M22));

            SharpDX.Vector3 viewDirection = (SharpDX.Vector3)m_camera.m_viewMtx.Column3;
            SharpDX.Vector3 viewUp = (SharpDX.Vector3)m_camera.m_viewMtx.Column2;
            SharpDX.Vector3 viewRight = (SharpDX.Vector3)m_camera.m_viewMtx.Column1;

            // Rotating the view direction by plus or minus half the field of view around the up
            // and right axes gives the directions of the four frustum edges.
            var xTurnQuadLeft = SharpDX.Quaternion.RotationAxis(viewUp, -fovX / 2);
            var xTurnQuadRight = SharpDX.Quaternion.RotationAxis(viewUp, fovX / 2);
            var yTurnQuadDown = SharpDX.Quaternion.RotationAxis(viewRight, -fovY / 2);
            var yTurnQuadUp = SharpDX.Quaternion.RotationAxis(viewRight, fovY / 2);

            var clipNormalLeft = SharpDX.Vector3.Transform(viewDirection, xTurnQuadLeft).Normalized();
            var clipNormalRight = SharpDX.Vector3.Transform(viewDirection, xTurnQuadRight).Normalized();
            var clipNormalDown = SharpDX.Vector3.Transform(viewDirection, yTurnQuadDown).Normalized();
            var clipNormalUp = SharpDX.Vector3.Transform(viewDirection, yTurnQuadUp).Normalized();

            // Crossing each edge direction with the up or right axis gives the normals of the side
            // planes. The axis is negated on the right and down sides. GetZoomEdgeDistances uses
            // these normals to find the farthest points.
            var xLeftClip = SharpDX.Vector3.Cross(clipNormalLeft, viewUp);
            var xRightClip = SharpDX.Vector3.Cross(clipNormalRight, -viewUp);
            var yUpClip = SharpDX.Vector3.Cross(clipNormalDown, viewRight);
            var yDownClip = SharpDX.Vector3.Cross(clipNormalUp, -viewRight);

            float[] distances;
            if (!GetZoomEdgeDistances(new SharpDX.Vector3[] { xLeftClip, yUpClip, xRightClip, yDownClip }, out distances))
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, "ZoomToFit operation did not finish properly. View might not have proper data to do the zoom on. Note that Volume models by themselves do not support ZoomToFit operations.");
                return;
            }

            // The order matches the normals passed above: left, up, right, down.
            float xLeft = distances[0];
            float yUp = distances[1];
            float xRight = distances[2];
            float yDown = distances[3];

            SharpDX.Vector3 camTarget = m_camera.m_target.ToVector3();
            SharpDX.Vector3 xLeftEdge, xRightEdge, yUpEdge, yDownEdge;

            var zoomPadding = GetZoomPadding();
            var zoomPadSize = zoomPadding.SizeAsRDPF();

            // With padding, each extreme point is moved in screen pixels by its padding: right +x,
            // left -x, top -y, bottom +y. It is then projected back onto a plane facing the view
            // direction, so the fit leaves room for the padding.
            if (zoomPadSize.X > 0 || zoomPadSize.Y > 0)
            {
                xRightEdge = PointOffsetInView(xRightClip * xRight, viewDirection, new SharpDX.Vector2((float)zoomPadding.Right, 0));
                xLeftEdge = PointOffsetInView(xLeftClip * xLeft, viewDirection, new SharpDX.Vector2(-(float)zoomPadding.Left, 0));
                yUpEdge = PointOffsetInView(yUpClip * yUp, viewDirection, new SharpDX.Vector2(0, -(float)zoomPadding.Top));
                yDownEdge = PointOffsetInView(yDownClip * yDown, viewDirection, new SharpDX.Vector2(0, (float)zoomPadding.Bottom));
            }
            else
            {
                xRightEdge = xRightClip * xRight;
                xLeftEdge = xLeftClip * xLeft;
                yUpEdge = yUpClip * yUp;
                yDownEdge = yDownClip * yDown;
            }

            float xLeftIntersect, xRightIntersect;

            // Combines the left and right edges into one point and the top and bottom edges into
            // another through MathRoutines.VectorPlaneIntersection. The scalar outputs are not
            // used afterwards.
            var xIntersect = MathRoutines.VectorPlaneIntersection(-clipNormalRight, xRightEdge, xLeftClip, xLeftEdge, out xLeftIntersect);
            var yIntersect = MathRoutines.VectorPlaneIntersection(-clipNormalDown, yUpEdge, yDownClip, yDownEdge, out xRightIntersect);

            SharpDX.Vector3 newLook;
            SharpDX.Vector3 pointOr;

            // Picks the intersection with the larger squared length and moves it along up or right
            // by the other intersection's offset on that axis. The result takes its horizontal fit
            // from one point and its vertical fit from the other.
            if (xIntersect.LengthSquared() > yIntersect.LengthSquared())
            {
                pointOr = (SharpDX.Vector3.Dot(yIntersect - xIntersect, viewUp.Normalized())) * viewUp;
                newLook = xIntersect + pointOr;
            }
            else
            {
                pointOr = (SharpDX.Vector3.Dot(xIntersect - yIntersect, viewRight.Normalized())) * viewRight;
                newLook = yIntersect + pointOr;
            }

            float float0;

            // Computes a second point from newLook and the current target along the view
            // direction. Both points then go to SetCamLocation in the order shown.
            var newPos = MathRoutines.VectorPlaneIntersection(viewDirection, newLook, viewDirection, camTarget, out float0);

            m_camera.SetCamLocation(newLook, newPos);
        }

        /// <summary>
        /// Shifts a world point by a screen offset. The point is projected to device pixels (no DIP
        /// conversion) and the offset is added. A ray is then cast back through the margin viewport
        /// and intersected with the plane through the point that has the given normal.
        /// </summary>
        private SharpDX.Vector3 PointOffsetInView(SharpDX.Vector3 point, SharpDX.Vector3 normal, SharpDX.Vector2 offset)
        {
            var screenPoint = Convert3DWorldCoordToScreenCoord(point) + offset;
            SharpDX.Ray pointDirection = ConvertScreenCoordToRayFromCameraLocation(screenPoint);
            SharpDX.Vector3 intersectPoint;
            var intersectPlane = new SharpDX.Plane(point, normal);
            pointDirection.Intersects(ref intersectPlane, out intersectPoint);

            return intersectPoint;
        }

        /// <summary>
        /// Ignored while the camera is rotating. Only Shift alone counts: Shift+Up raises the
        /// selected annotation's target Z by one step and Shift+Down lowers it. Other keys or
        /// modifier combinations do nothing, and eventType is not examined.
        /// </summary>
        internal void KeyStateChanged(CommonKey keyCode, ModKeys modifiers, KeyEventType eventType)
        {
            if (m_bRotatingCamera)
                return;

            if (modifiers == ModKeys.Shift)
            {
                if (keyCode == CommonKey.Up)
                {
                    AdjustSelectedAnnotationTargetZ(1);
                }
                else if (keyCode == CommonKey.Down)
                {
                    AdjustSelectedAnnotationTargetZ(-1);
                }
            }
        }

        /// <summary>
        /// Adjust Annotation 3D target Z with Shift-Up or Shift-Down.
        /// </summary>
        /// <param name="zChange"></param>
        protected void AdjustSelectedAnnotationTargetZ(int zChange)
        {
            // Acts only in a View3D whose active moused object is a selected 3D annotation in the
            // IdleOver or Selected state. After the adjustment, the change is reported through
            // ChildPropertyChanged with flags 0.
            if (m_activeMousedObject != null && m_activeMousedObject is Annotation3DBase && this is View3D)
            {
                Annotation3DBase annot = m_activeMousedObject as Annotation3DBase;
                if (annot.m_bSelected)
                {
                    if (annot.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                        annot.m_interactionState == UserInteractiveObject.InteractionState.Selected)
                    {
                        annot.AdjustSelectedAnnotationTargetZ(zChange);
                        ChildPropertyChanged(annot, annot, 0, "");
                    }
                }
            }
        }


        /// <summary>
        /// Empty hooks for subclasses. The camera hook fires on camera changes and on
        /// dimension-scaling zoom; the dimensions hook fires when the dimensions change.
        /// </summary>
        protected virtual void RaiseCameraViewChangedEvent()
        { }

        protected virtual void RaiseDimensionsChangedEvent()
        { }


        /// <summary>
        /// Empty hook, called before wheel zoom and on each pan or zoom drag move.
        /// </summary>
        internal virtual void FreeAnnotationsDrawData(FreeDrawDataReason reason = FreeDrawDataReason.PropertyChanged)
        {}

        /// <summary>
        /// Restores non-serialized state: both dirty flags are set, interaction state is cleared,
        /// and all three materials are rebuilt with the colours Construct uses. The sorting flag is
        /// written through its backing field, so the SortingDirty hook does not run.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_bSortingDirtyInt = true;
            m_bLightingDirty = true;            
            m_pointPanOrZoomStart = new PointInt();
            m_lastMouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
            m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
            m_materialNone = new RenderingEngineBase.Material();
            m_materialOpaque = new RenderingEngineBase.Material();
            m_materialOpaque.m_ambientColor = ColorRD.FromArgb(0);
            m_materialOpaque.m_emissiveColor = ColorRD.FromArgb(0);
            m_materialOpaque.m_diffuseColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialOpaque.m_specularColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialOpaque.m_fSpecularPower = 1;
            m_materialDiffuseWhite = new RenderingEngineBase.Material();
            m_materialDiffuseWhite.m_diffuseColor = ColorRD.White;
        }

        /// <summary>
        /// Reparents the lights, dimensions and camera to this view after the base pass. Results
        /// are OR-ed, so the method returns true if any call returned true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool retVal = base.SetSubNodeOwners(ownerNode);
            if (m_listLights != null)
            {
                foreach (Light3D light3D in m_listLights ?? EmptyList<Light3D>.Value)
                {
                    retVal |= light3D.SetSubNodeOwners(this);
                }
            }
            if (m_dimensions != null)
                retVal |= m_dimensions.SetSubNodeOwners(this);
            if (m_camera != null)
                retVal |= m_camera.SetSubNodeOwners(this);

            return retVal;
        }

        /// <summary>
        /// Everything is forwarded to the base with this view as relayer. A change relayed by the
        /// camera, or one whose source is the dimensions, drops the cached camera-target draw data,
        /// marks sorting dirty and raises the matching event.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, UInt32 flags, string param)
        {
            //Relayer was set here as this, since we wanted to catch everything from children as no relayering is needed?
            base.ChildPropertyChanged(this, source, flags, param);
            if (relayer is Camera3D)
            {
                m_ddCamTargetPoint = null;
                m_bSortingDirty = true;
                RaiseCameraViewChangedEvent();
            }

            if (source == m_dimensions)
            {
                m_ddCamTargetPoint = null;
                m_bSortingDirty = true;
                RaiseDimensionsChangedEvent();
            }
        }

        /// <summary>
        /// Sets the initial coordinates for zooming and panning when these modes are activated.
        /// </summary>
        /// <param name="iMouseX"></param>
        /// <param name="iMouseY"></param>
        /// <param name="action"></param>
        internal virtual void StartPanningOrZooming(Int32 iMouseX, Int32 iMouseY, UserInteractiveDeviceButtonAction3D action)
        {
            // Records the action and start point, then snapshots the camera target, location, view
            // matrix and projection matrix. Must run before PanOrZoomOnMouseCoordinates, which
            // measures every move from this snapshot.
            m_mouseButtonAction = action;
            m_lastMouseButtonAction = action;
            m_pointPanOrZoomStart = new PointInt(iMouseX, iMouseY);

            m_vPanZoomStartCamTarget = new SharpDX.Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
            m_vPanZoomStartCamLocation = m_camera.m_vLocation;
            m_panZoomStartCamViewMtx = m_camera.m_viewMtx;
            m_panZoomStartCamProjMtx = m_camera.m_projectionMtx;
        }

        /// <summary>
        /// Gets the rotation sensitivity. Use this method instead of directly calling m_zoomPanOptions.m_dRotationSensitivity.
        /// </summary>
        protected double GetRotationSensitivity()
        {
            // Falls back to 1 when the subclass returns no options.
            var zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions != null)
                return zoomPanOptions.m_dRotationSensitivity;
            else
                return 1;
        }

        /// <summary>
        /// Gets the factor that by which instantaneus mouse change in pixels should be multiplied to get the rotation value in radians.
        /// </summary>
        private double GetMouseRotateFactor()
        {
            // Returns radians per pixel: one client height of mouse travel equals 360 degrees
            // times the sensitivity. Example: height 600 and sensitivity 1 give 0.6 degrees, about
            // 0.0105 rad, per pixel. Without a chart, an 800-pixel height is assumed and the
            // sensitivity is not applied.
            if (m_chart != null)
                return (360.0 / m_chart.m_iClientSizeH) * GetRotationSensitivity() * Math.PI / 180.0;
            else
                return 360 / 800.0 * Math.PI / 180.0;
        }

        /// <summary>
        /// Gets the pan sensitivity. Use this method instead of directly calling m_zoomPanOptions.m_dPanSensitivity.
        /// </summary>
        protected double GetPanSensitivity()
        {
            // Falls back to 1 when there are no options. PanOrZoomOnMouseCoordinates halves this
            // value in perspective pans.
            var zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions != null)
                return zoomPanOptions.m_dPanSensitivity;
            else
                return 1;
        }

        /// <summary>
        /// True when the pixel coordinate lies inside the client area, edges included. Without an
        /// owner it is false.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            if (m_owner == null)
                return false;

            return (0 <= coord.X && coord.X <= m_chart.m_iClientSizeW && 0 <= coord.Y && coord.Y <= m_chart.m_iClientSizeH);
        }

        /// <summary>
        /// Handles mouse double clicks against the 3D view.
        /// </summary>
        protected override bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments,
                                                          UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Base handling runs first. Only an unhandled primary-button double click with the
            // ZoomToDataAndLabelsArea option runs ZoomToFit.
            if (chart == null)
                return false;

            bool bHandled = base.DeviceButtonDoubleClicked(eventArguments, eventType, chart);
            if (!bHandled)
            {
                // Left mouse button double click
                if (eventArguments.IsButtonChanged(UserInteractiveDeviceButton.Primary))
                {
                    var zoomPanOptions = GetZoomPanOptions();
                    if (zoomPanOptions != null)
                    {
                        if (zoomPanOptions.m_leftDoubleClickAction == DoubleClickAction3D.ZoomToDataAndLabelsArea)
                        {
                            ZoomToFit(ZoomArea3D.DataAndLabelsArea);
                            bHandled = true;
                        }
                    }
                }
            }
            return bHandled;
        }

        /// <summary>
        /// Handles mouse moves against the 3D view.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments,
                                                           UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base result is ignored, and a move to the same pixel is consumed without action.
            // While rotating, the scaled pointer position continues the rotation. Otherwise an
            // active pan or zoom drag frees annotation draw data and is applied. Returns false
            // only when none of these cases applies.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);

            Double2 currentPoint = m_chart.m_d2UserInteractiveDeviceEventCoord;
            Int32 val1 = (Int32)currentPoint.X;
            Int32 val2 = (Int32)currentPoint.Y;
            if (MoveOnSameCoordinate(val1, val2))
                return true;

            if (m_bRotatingCamera)
            {
                m_camera.ContinueRotate(chart.m_d2UserInteractiveDeviceEventCoord * GetMouseRotateFactor(), eventArguments.PointerId);
                m_pointPanOrZoomStart.X = val1;
                m_pointPanOrZoomStart.Y = val2;
                return true;
            }

            if (m_mouseButtonAction != UserInteractiveDeviceButtonAction3D.None)
            {
                FreeAnnotationsDrawData();
                PanOrZoomOnMouseCoordinates(val1, val2);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pans or zooms according to the different mouse buttons and the mouse position.
        /// </summary>
        /// <param name="iMouseX"></param>
        /// <param name="iMouseY"></param>
        internal void PanOrZoomOnMouseCoordinates(Int32 iMouseX, Int32 iMouseY)
        {
            // Measures the drag as the world-space difference between the start and current mouse
            // points, both unprojected with the matrices saved at drag start. The difference goes
            // to HandleView3DPan or HandleView3DZoom. Actions other than the listed pan and zoom
            // kinds do nothing, and an unknown projection throws.
            SharpDX.Vector3 pointInWorld3D = new SharpDX.Vector3();
            float fMarginX = m_iMarginLeft;
            float fMarginY = m_iMarginTop;
            float fMarginWidth = m_chart.m_iClientSizeW - fMarginX - m_iMarginRight;
            float fMarginHeight = m_chart.m_iClientSizeH - fMarginY - m_iMarginBottom;
            // Different calculation methods are applied for different camera types.
            if (m_camera.m_eProjection == ProjectionType.Perspective)
            {
                if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.Pan ||
                    m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                    m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                    m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                {
                    // Perspective: mouse pixels become -1..1 values over the margin width and
                    // height, with Y flipped, and are unprojected at the near depth. The world
                    // difference is scaled by pan sensitivity and halved.
                    float mouse_x1 = (2.0f * m_pointPanOrZoomStart.X) / fMarginWidth - 1.0f;
                    float mouse_y1 = -(2.0f * m_pointPanOrZoomStart.Y) / fMarginHeight + 1.0f;
                    SharpDX.Vector3 startPointInWorld3D = SharpDX.Vector3.Unproject(new SharpDX.Vector3(mouse_x1, mouse_y1, 0), m_pointPanOrZoomStart.X, m_pointPanOrZoomStart.Y, 1, 1, 0, 1, m_panZoomStartCamViewMtx * m_panZoomStartCamProjMtx);

                    float mouse_x = (2.0f * iMouseX) / fMarginWidth - 1.0f;
                    float mouse_y = -(2.0f * iMouseY) / fMarginHeight + 1.0f;
                    pointInWorld3D = SharpDX.Vector3.Unproject(new SharpDX.Vector3(mouse_x, mouse_y, 0), iMouseX, iMouseY, 1, 1, 0, 1, m_panZoomStartCamViewMtx * m_panZoomStartCamProjMtx);
                    SharpDX.Vector3 diff = (pointInWorld3D - startPointInWorld3D) * (float)GetPanSensitivity() / 2;
                    HandleView3DPan(diff, iMouseX, iMouseY);
                    return;
                }
                else if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                            m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                            m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                            m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomX ||
                            m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomY ||
                            m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
                {
                    HandleView3DZoom(iMouseX, iMouseY);
                    return;

                }
            }
            else if (m_camera.m_eProjection == ProjectionType.Orthographic ||
                     m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                // Orthographic: pixel coordinates are unprojected through the margin-area
                // viewport, so the difference is the world distance dragged on the near plane.
                SharpDX.Vector3 startPointInWorld3D = SharpDX.Vector3.Unproject(new SharpDX.Vector3(m_pointPanOrZoomStart.X, m_pointPanOrZoomStart.Y, 0), fMarginX, fMarginY, fMarginWidth, fMarginHeight, 0, 1, m_panZoomStartCamViewMtx * m_panZoomStartCamProjMtx);
                pointInWorld3D = SharpDX.Vector3.Unproject(new SharpDX.Vector3(iMouseX, iMouseY, 0), fMarginX, fMarginY, fMarginWidth, fMarginHeight, 0, 1, m_panZoomStartCamViewMtx * m_panZoomStartCamProjMtx);

                if (m_mouseButtonAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    //The offset between the first and current cursor position in world-space.
                    SharpDX.Vector3 diff = pointInWorld3D - startPointInWorld3D;
                    // Somehow pointInWorld3D is pointing totally opposite direction thus multiplication by -1.
                    diff *= -1;

                    if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.Pan ||
                     m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY ||
                     m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ ||
                     m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                    {
                        HandleView3DPan(diff, iMouseX, iMouseY);
                        return;
                    }
                    else if (m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXY ||
                                m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomXZ ||
                                m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomYZ ||
                                m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomX ||
                                m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomY ||
                                m_mouseButtonAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
                    {
                        HandleView3DZoom(iMouseX, iMouseY);
                        return;
                    }
                }
            }
            else
                throw new ChartException(this, MessageType.MissingImplementation, $"Unknown 3D Camera projection type was encountered.", true);
        }

        /// <summary>
        /// Maps a vector to its closest unit vector. Resulting unit vector has the same direction as the vector.
        /// </summary>
        /// <param name="vec">Vector3</param>
        /// <returns>Vector3</returns>
        private SharpDX.Vector3 MapToClosestUnitV(SharpDX.Vector3 vec)
        {
            // Keeps only the largest signed component, along its own axis. Comparisons are strict
            // and signed, so ties and cases with no strictly largest component fall to Z. Example:
            // (3, 1, 2) gives (3, 0, 0), while (1, 1, 0) gives (0, 0, 0).
            SharpDX.Vector3 unit;
            if (vec.X > vec.Y && vec.X > vec.Z)
            {
                unit = SharpDX.Vector3.UnitX * vec.X;
            }
            else if (vec.Y > vec.X && vec.Y > vec.Z)
            {
                unit = SharpDX.Vector3.UnitY * vec.Y;
            }
            else
            {
                unit = SharpDX.Vector3.UnitZ * vec.Z;
            }
            return unit;
        }

        /// <summary>
        /// Handles panning.
        /// </summary>
        internal virtual void HandleView3DPan(SharpDX.Vector3 vPanShift, Int32 mouseX, Int32 mouseY)
        {
            // Sets the camera target to the drag-start target plus the shift, so the result
            // depends only on the current offset. X and Y go to the fields directly and Z through
            // the property setter. The mouse coordinates are not used here.
            SharpDX.Vector3 panTarget = m_vPanZoomStartCamTarget + vPanShift;

            m_camera.m_target.m_dX = panTarget.X;
            m_camera.m_target.m_dY = panTarget.Y;
            m_camera.m_target.Z = panTarget.Z;
        }

        /// <summary>
        /// Handles zooming.
        /// </summary>
        internal virtual void HandleView3DZoom(Int32 mouseX, Int32 mouseY)
        {
            
        }

        /// <summary>
        /// Handles interaction regarding the mouse moving.
        /// Decides the interaction state of the 3D view.
        /// </summary>
        internal virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, UserInteractiveObject item, PositionOverStatus mos)
        {
            // Forwards the event and pick ray to the item's own InteractiveObjectStateChanged
            // according to its type. Unknown types go to the base handler, whose result is
            // returned. The item counts as under the pointer when its state is one of the listed
            // active states or it reports mouse-over. Drag, resize and rotate states also mark it
            // for redraw. The first such item becomes the moused object.
            bool bPositionIsOverChild = false;

            
            if (item is Axis3DBase)
            {
                (item as Axis3DBase).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else if (item is WallBase)
            {
                (item as WallBase).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else if (item is SeriesBase3D)
            {
                (item as SeriesBase3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else if (item is MeshModel)
            {
                (item as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else if (item is VolumeModel)
            {
                (item as VolumeModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else if (item is Rectangle3D)
            {
                (item as Rectangle3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else if (item is Polygon3D)
            {
                (item as Polygon3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else
            {
                return base.HandleDeviceMoveAction(eventArguments, false, item);
            }

            if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Rotate ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Selecting ||
                item.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
                item.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
                item.m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                if (item.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
                    item.m_interactionState == UserInteractiveObject.InteractionState.Resize ||
                    item.m_interactionState == UserInteractiveObject.InteractionState.Rotate)
                {
                    item.m_bRefreshDraw = true;
                }

                bPositionIsOverChild = true;
            }
            else if (item.m_bMouseOver)
            {
                bPositionIsOverChild = true;
            }

            if (bPositionIsOverChild && m_mousedObject.Item == null)
            {
                m_mousedObject.Item = item;
            }

            return bPositionIsOverChild;
        }

        /// <summary>
        /// Resets the interacted object and the interaction states of all objects.
        /// </summary>
        internal override void ResetInteractedObjectState()
        {
            // Besides the base reset, ends any pan/zoom drag and camera rotation;
            // m_lastMouseButtonAction is kept.
            base.ResetInteractedObjectState();
            m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
            m_bRotatingCamera = false;
        }

        /// <summary>
        /// Tests is view focused by platform. Used to test whether we can handle potentially wrongly sequenced
        /// mouse up messages by test if mouse buttons are currently conceivably down right now.
        /// </summary>
        /// <returns></returns>
        internal override bool IsViewActive()
        {
            // True while a pan/zoom action is set or the camera is rotating.
            return (m_mouseButtonAction != UserInteractiveDeviceButtonAction3D.None || m_bRotatingCamera);
        }

        /// <summary>
        /// 3D View does not base its AutoFit on calculations handled by the View Object.
        /// Automatic safeguards in Camera and view are supposed to prevent Zeroing up dimensions. 
        /// This implementation usually returns basic collection without auto defined entries.
        /// </summary>
        /// <returns></returns>
        internal virtual List<SeriesBase3D> GetAutoFitSeries()
        {
            // The base version returns an empty list with room for ten series.
            return new List<SeriesBase3D>(10);
        }

        /// <summary>
        /// Returns a list of points that have been implemented to define the fit region.
        /// </summary>
        internal virtual List<SharpDX.Vector3> GetZoomCheckPoints()
        {
            // The base version returns no points, so ZoomToFit posts a warning unless a subclass
            // overrides this.
            return new List<SharpDX.Vector3>();
        }
        #region Static Methods

        /// <summary>
        /// Creates a collection of default lights.
        /// </summary>
        /// <returns></returns>
        public static Light3DCollection CreateDefaultLights()
        {
            // Builds a detached collection of two default lights through the public setters. The
            // first is a directional light at (-25, DimensionsY, -200). The second is a point
            // light with attenuation 0.5, 0.001, 0.0003 whose location is left unset here.
            Light3DCollection retVal = new Light3DCollection();
            Light3D light1 = new Light3D();
            light1.Enabled = true;
            light1.m_location.X = -25;
            light1.m_location.Y = View3DBase.DimensionsY;
            light1.m_location.Z = -200;
            light1.Type = LightType.Directional;
            Light3D light0 = new Light3D();
            light0.AttenuationConstant = 0.5;
            light0.AttenuationLinear = 0.001;
            light0.AttenuationQuadratic = 0.0003;
            light0.Enabled = true;
            light0.LocationFromCamera = false;
            light0.Type = LightType.PointOfLight;

            retVal.Add(light1);
            retVal.Add(light0);
            return retVal;
        }
        #endregion

        /// <summary>
        /// After the base margin work, the zoom pad area is the view minus the margins minus the
        /// zoom padding on each side. Example: view 800 x 600, zero margins and padding 20 on every
        /// side give (20, 20, 760, 560). With no options it stays an empty rectangle.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            base.CalcMarginEffects();

            m_rectZoomPadArea = new RectangleRD();

            var zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions != null)
            {
                m_rectZoomPadArea = new RectangleRD((float)(Margins.Left + zoomPanOptions.m_ppZoomPadding.Left), 
                                                    (float)(Margins.Top + zoomPanOptions.m_ppZoomPadding.Top),
                                                    (float)(ViewSize.X - (Margins.Right) - (Margins.Left) - zoomPanOptions.m_ppZoomPadding.Left - zoomPanOptions.m_ppZoomPadding.Right),
                                                    (float)(ViewSize.Y - (Margins.Bottom) - (Margins.Top) - zoomPanOptions.m_ppZoomPadding.Top - zoomPanOptions.m_ppZoomPadding.Bottom));
            }
        }

        /// <summary>
        /// No options means zero padding.
        /// </summary>
        protected override Thickness GetZoomPadding()
        {
            var zoomPanOptions = GetZoomPanOptions();
            if (zoomPanOptions == null)
                return new Thickness();
            return zoomPanOptions.m_ppZoomPadding;
        }

        #region Property wrappers
        /// <summary>
        /// Ignores reassignment of the same instance, which also covers the SetCurrentValue call
        /// made when this view builds its own box. Otherwise adopts the new box and invalidates the
        /// chart with flags 1024u.
        /// </summary>
        internal static void DimensionsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view = (View3DBase)d;
            SizeDoubleXYZ value = (SizeDoubleXYZ)e.NewValue;
            if (view.m_dimensions == value)
                return;
            view.SetDimensions(value);
            view.InvalidateChart(1024u);
        }

        /// <summary>
        /// Same pattern as DimensionsPropertyChanged, applied to the margin border.
        /// </summary>
        internal static void BorderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view = (View3DBase)d;
            ThinBorder value = (ThinBorder)e.NewValue;
            if (view.m_tbMarginBorder == value)
                return;
            view.SettbMarginBorder(value);
            view.InvalidateChart(1024u);
        }

        /// <summary>
        /// Same pattern for the camera, but the chart is invalidated with the default flags.
        /// </summary>
        internal static void CameraChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view = (View3DBase)d;
            Camera3D value = (Camera3D)e.NewValue;
            if (view.m_camera == value)
                return;
            view.SetCamera((Camera3D)e.NewValue);
            view.InvalidateChart();
        }

        /// <summary>
        /// Only a real change updates the field, reapplies the margins and passes flags 1024u. An
        /// unchanged value still invalidates, with flags 0.
        /// </summary>
        private static void AutoSizeMarginsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view3DBase = (View3DBase)d;
            bool value = (bool)e.NewValue;
            uint flags = 0;
            if (value != view3DBase.m_bAutoSizeMargins)
            {
                view3DBase.m_bAutoSizeMargins = value;
                view3DBase.HandleMarginsChanged();
                flags = 1024u;
            }
            view3DBase.InvalidateChart(flags);
        }

        /// <summary>Gets or sets dimensions (size) of the 3D chart view. This is a dependency property.</summary>
        [Description("Gets or sets dimensions (size) of the 3D chart view. This is a dependency property.")]
        public virtual SizeDoubleXYZ Dimensions
        {
            // Wrapper over DimensionsProperty; the field itself is updated in the change callback.
            get { return (SizeDoubleXYZ)GetValue(DimensionsProperty); }
            set { SetValue(DimensionsProperty, value); }
        }

        /// <summary>Gets or sets Border of the 3D chart view. This is a dependency property.</summary>
        [Description("Gets or sets Border of the 3D chart view. This is a dependency property.")]
        public virtual ThinBorder Border
        {
            get { return (ThinBorder)GetValue(BorderProperty); }
            set { SetValue(BorderProperty, value); }
        }

        /// <summary>Gets or sets camera (point of view). This is a dependency property.</summary>
        [Description("Gets or sets camera (point of view). This is a dependency property.")]
        public Camera3D Camera
        {
            get { return (Camera3D)GetValue(CameraProperty); }
            set { SetValue(CameraProperty, value); }
        }

        /// <summary>Automatically size margins based on LegendBox position and size. This is a dependency property.</summary>
        [Description("Automatically size margins based on LegendBox position and size. This is a dependency property.")]
        public bool AutoSizeMargins
        {
            get { return (bool)GetValue(AutoSizeMarginsProperty); }
            set { SetValue(AutoSizeMarginsProperty, value); }
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// The three object properties default to null, and the constructor fills them through
        /// CreateDimensions, CreateCamera and CreatetbMarginBorder. AutoSizeMargins defaults to
        /// false.
        /// </summary>
        public static readonly DependencyProperty DimensionsProperty = DependencyProperty.Register("Dimensions", typeof(SizeDoubleXYZ), typeof(View3DBase), new PropertyMetadata(null, DimensionsPropertyChanged));
        public static readonly DependencyProperty BorderProperty = DependencyProperty.Register("Border", typeof(ThinBorder), typeof(View3DBase), new PropertyMetadata(null, BorderChanged));
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register("Camera", typeof(Camera3D), typeof(View3DBase), new PropertyMetadata(null, CameraChanged));
        public static readonly DependencyProperty AutoSizeMarginsProperty = DependencyProperty.Register("AutoSizeMargins", typeof(bool), typeof(View3DBase), new PropertyMetadata(false, AutoSizeMarginsChanged));
        #endregion
    }
}

/*
 * Provides the shared base for 3D chart views. It owns the world-space box dimensions, the camera,
 * the margin border and a list of lights, maps axis values into a box centred on the origin, and
 * projects world points back to screen pixels. Dependency property callbacks send new Dimensions,
 * Border and Camera values through setters that re-parent them, or recreate a default when the
 * value is null, and then invalidate the chart. Wheel, double-click and move handlers drive zoom,
 * zoom-to-fit, rotation and pan. StartPanZoom must snapshot the camera target, location and
 * matrices before HandlePanZoomMove measures each drag step against that snapshot. Derived views
 * fill in hooks such as ZoomCamera, GetZoomToFitPoints, CleanDirtyObjectList and SortingDirty.
 */
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    /// <summary>
    /// 3D view base class.
    /// </summary>
    [Serializable, Description("3D view base class.")]
    public abstract class View3DBase : ViewBase
    {
        internal DrawData m_ddCamTargetPoint = null;
        /// <summary>
        /// Width of 3D view.
        /// </summary>
        internal const double DimensionsX = 100d;
        /// <summary>
        /// Height of 3D view.
        /// </summary>
        internal const double DimensionsY = 50d;
        /// <summary>
        /// Depth of 3D view.
        /// </summary>
        internal const double DimensionsZ = 100d;

        #region Properties

        #region Real Properties

        /// <summary>
        /// Gets or sets dimensions (size) of the 3D chart view. This is a dependency property.
        /// </summary>
        /// <remarks>Width = X, Height = Y, Depth = Z.</remarks>
        [Description("Gets or sets dimensions (size) of the 3D chart view. This is a dependency property.")]
        public virtual SizeDoubleXYZ Dimensions
        {
            // Reads the dependency property. The field m_dimensions is kept identical to it by
            // DimensionsPropertyChangedCallback, and every coordinate conversion below reads the
            // field, not this property.
            get { return (SizeDoubleXYZ)GetValue(DimensionsProperty); }
            // Assigning null does not leave the view without a box: the change callback calls
            // SetDimensions, which builds a fresh 100 x 50 x 100 default and sets sorting dirty.
            set { SetValue(DimensionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets Border of the 3D chart view. This is a dependency property.
        /// </summary>
        [Description("Gets or sets Border of the 3D chart view. This is a dependency property.")]
        public virtual ThinBorder Border
        {
            // A different border disposes the previous one through SetMarginBorder. A null value
            // makes CreateDefaultMarginBorder install a new, hidden ThinBorder.
            set { SetValue(BorderProperty, value); }
            get { return (ThinBorder)GetValue(BorderProperty); }
        }

        /// <summary>
        /// Gets or sets camera (point of view). This is a dependency property.
        /// </summary>
        [Description("Gets or sets camera (point of view). This is a dependency property.")]
        public Camera3D Camera
        {
            // Null makes SetCamera build a new default camera. Unlike Dimensions and Border, a
            // camera change invalidates the chart with dirtiness 0 rather than 1024.
            set { SetValue(CameraProperty, value); }
            get { return (Camera3D)GetValue(CameraProperty); }
        }

        /// <summary>
        /// Automatically size margins based on LegendBox position and size. This is a dependency property.
        /// </summary>
        /// <remarks>Margins are made wide enough to fit all LegendBoxes that are inside of this chart.</remarks>
        [Description("Automatically size margins based on LegendBox position and size. This is a dependency property.")]
        public bool AutoSizeMargins
        {
            // The change callback copies the value into m_bAutoSizeMargins and calls
            // HandleMarginsChanged only when it differs from the stored flag.
            get { return (bool)GetValue(AutoSizeMarginsProperty); }
            set { SetValue(AutoSizeMarginsProperty, value); }
        }

        #endregion

        #endregion

        #region Variables
        
        /// <summary>
        /// World-space size of the chart box, centred on the origin, so each axis spans from minus
        /// half to plus half of its size. It is serialized, and every conversion, bound box and
        /// lighting position reads it.
        /// </summary>
        internal SizeDoubleXYZ m_dimensions;
        /// <summary>
        /// Current camera, also serialized. Several methods here, such as ZoomCameraDistance,
        /// StartPanZoom and the screen conversions, dereference it without a null check. Init,
        /// SetCamera and the camera callback therefore always leave a camera in place until
        /// Dispose.
        /// </summary>
        internal Camera3D m_camera;

        /// <summary>
        /// Count of lights created by the last predefined lighting scheme.
        /// </summary>
        [NonSerialized]
        internal int m_iLightCount;

        /// <summary>
        /// ChildPropertyChanged sets this to null whenever the camera or the dimensions change, so
        /// any cached sorted order built for the old view is dropped.
        /// </summary>
        [NonSerialized]
        internal SortedObjectsCache m_sortedObjectsCache;

        /// <summary>
        /// Pointer position recorded by StartPanZoom and after each rotation move. Orthographic and
        /// perspective panning unproject it as the start point of the drag delta.
        /// </summary>
        [NonSerialized]
        internal PointInt m_userInteractiveDeviceLastPositionForTouch;

        /// <summary>
        /// StartPanZoom sets both fields to the same action, and OnDeserialized resets both to
        /// None. While the current action is not None, IsViewActive reports true and pointer moves
        /// are routed to HandlePanZoomMove.
        /// </summary>
        [NonSerialized]
        internal UserInteractiveDeviceButtonAction3D m_userInteractiveDeviceAction, m_userInteractiveDeviceActionStart;

        /// <summary>
        /// Start camera target when camera is panning or zooming.
        /// </summary>
        [NonSerialized]
        protected Vector3 m_vPanZoomStartCamTarget;

        /// <summary>
        /// Start camera location when camera is panning or zooming.
        /// </summary>
        [NonSerialized]
        protected Vector3 m_vPanZoomStartCamLocation;

        /// <summary>
        /// Start camera view matrix when camera is panning or zooming.
        /// </summary>
        [NonSerialized]
        internal Matrix m_matPanZoomStartCamRotation;
        
        /// <summary>
        /// Start projection matrix when camera is panning or zooming.
        /// </summary>
        [NonSerialized]
        internal Matrix m_matPanZoomStartProjection;

        /// <summary>
        /// Camera rotation X coordinate when mouse button was pressed first time
        /// </summary>
        [NonSerialized]
        protected double m_dCamRotationXOnStart;

        /// <summary>
        /// Camera rotation Y coordinate when mouse button was pressed first time.
        /// </summary>
        [NonSerialized]
        protected double m_dCamRotationYOnStart;

        /// <summary>
        /// Camera rotation Z coordinate when mouse button was pressed first time.
        /// </summary>
        [NonSerialized]
        protected double m_dCamRotationZOnStart;

        /// <summary>
        /// RotateCamera sets this flag. While it is true, pointer moves update the camera rotation
        /// instead of panning or zooming, and KeyStateChanged ignores key presses.
        /// </summary>
        [NonSerialized]
        internal bool m_bRotationInProgress;

        /// <summary>
        /// Ray handed to each interactive object in HandleDeviceMoveAction for its hit test. This
        /// class only reads it.
        /// </summary>
        [NonSerialized]
        internal Ray m_pickRay;

        #endregion

        #region Private fields

        /// <summary>
        /// Plain material with no colours set here. It is not serialized, so OnDeserialized creates
        /// it again.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.Material m_materialDefault;

        /// <summary>
        /// Init and OnDeserialized both build this material with the same colours and specular
        /// power. A change to one must be repeated in the other.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.Material m_materialSpecular;

        /// <summary>
        /// Only its diffuse colour, white, is set. Init does this, and OnDeserialized repeats it on
        /// a new instance.
        /// </summary>
        [NonSerialized]
        internal RenderingEngineBase.Material m_materialDiffuse;

        /// <summary>
        /// Lights of the view; serialized, unlike the materials.
        /// SetPredefinedLightingSchemeWithoutRefresh refills it and does nothing while it is null.
        /// Dispose disposes every light and clears it.
        /// </summary>
        internal Light3DCollection m_listLights;

        /// <summary>
        /// Backing flag for m_bSortingDirtyInternal. Writes that must notify derived views go
        /// through that property so SortingDirty runs. It starts true so the first draw sorts.
        /// </summary>
        [NonSerialized]
        private bool m_bSortingDirty = true;

        /// <summary>
        /// Starts true and is set true again after deserialization, so the sort of elements is
        /// redone on first use.
        /// </summary>
        [NonSerialized]
        internal bool m_bSortingDirtySortElements = true;

        #endregion

        /// <summary>
        /// Returns the zoom and pan options of the view.
        /// </summary>
        internal abstract ZoomPanOptions3DBase GetZoomPanOptions();

        #region Constructors and destructors

        /// <summary>Default constructor.</summary>
        public View3DBase()
            : base()
        {
            // Both constructors run the same Init, so dimensions, camera and a hidden border exist
            // whether or not an owner is passed.
            Init();
        }

        /// <summary>Constructor.</summary>
        /// <param name="owner">Instance of owner object.</param>
        public View3DBase(LightningChart owner)
            : base(owner)
        {
            // Same set-up as the default constructor. The base constructor runs first, so the
            // owner is already known when Init builds the child objects.
            Init();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the materials, clears Margins to zero, then creates dimensions, camera and border
        /// in that order. Each child is stored in its field and published with SetCurrentValue, so
        /// a later local value or binding can still replace it.
        /// </summary>
        private void Init()
        {
            // Specular material: ambient and emissive built from ARGB 0, opaque white diffuse and
            // specular, and specular power 1.
            m_materialSpecular = new RenderingEngineBase.Material();
            m_materialSpecular.m_ambientColor = ColorRD.FromArgb(0);
            m_materialSpecular.m_emissiveColor = ColorRD.FromArgb(0);
            m_materialSpecular.m_diffuseColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialSpecular.m_specularColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialSpecular.m_fSpecularPower = 1f;

            // Only the diffuse colour of the diffuse material is set. OnDeserialized rebuilds it
            // with the same single setting.
            m_materialDiffuse.m_diffuseColor = ColorRD.White;

            //Default settings
            Margins = new Thickness(0, 0, 0, 0);

            // Each Create method assigns the backing field before calling SetCurrentValue. The
            // property callback then finds the field already equal to the new value, returns at
            // its identity check, and skips both the setter and the invalidation.
            CreateDimensions();
            CreateCamera();
            CreateDefaultMarginBorder();
        }

        /// <summary>
        /// Disposes any previous border, builds a new ThinBorder owned by this view, publishes it
        /// as Border, and then sets its Visible property to false. The default view therefore shows
        /// no margin border, but a border object always exists.
        /// </summary>
        private void CreateDefaultMarginBorder()
        {
            // Guards against disposing nothing on the first call from Init, where no border exists
            // yet.
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.Dispose();
            m_tbMarginBorder = new ThinBorder(this, false);
            SetCurrentValue(BorderProperty, m_tbMarginBorder);
            m_tbMarginBorder.SetCurrentValue(ThinBorder.VisibleProperty, false);
        }

        /// <summary>
        /// Event method which is called when items list is changed.
        /// </summary>
        /// <param name="sender">Source list.</param>
        /// <param name="e">List change event arguments.</param>
        protected virtual void LightsListChanged(object sender, ListChangedEventArgs e)
        {
            //When lights list is changed, remove default lights
            RemoveDefaultLights();

            // Runs after the default lights have been pruned, so the shared list-change handling
            // of the base sees the list without them.
            ItemListChanged(sender, e);
        }

        /// <summary>
        /// Removes constructor-created lights, but only when the list holds at least one light with
        /// neither creation flag set. Lights flagged as created by user code are neither counted
        /// nor removed. Example: [ctor, ctor, plain] leaves [plain]; [ctor, userCode] stays
        /// unchanged; an empty or null list does nothing.
        /// </summary>
        private void RemoveDefaultLights()
        {
            if (m_listLights != null)
            {
                //Check that there is at least one user defined light
                bool bUserDefinedLightCreated = false;
                // Stops at the first light with neither flag. One such light is enough to drop all
                // the defaults.
                foreach (Light3D light in m_listLights)
                {
                    if (!light.m_bIsCreatedByContructor && !light.m_bIsCreatedByUserCode)
                    {
                        bUserDefinedLightCreated = true;
                        break;
                    }
                }

                //Remove all default lights
                if (bUserDefinedLightCreated)
                {
                    // Walks from the end so that RemoveAt, which shifts later elements down, never
                    // moves an element the loop has not yet visited.
                    for (int i = m_listLights.Count - 1; i >= 0; i--)
                    {
                        if (m_listLights[i].m_bIsCreatedByContructor)
                        {
                            // Each removed light is disposed before it leaves the list, so the
                            // list does not hand out disposed items.
                            m_listLights[i].Dispose();
                            m_listLights.RemoveAt(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates new dimensions object.
        /// </summary>
        protected virtual void CreateDimensions()
        {
            // Default box of 100 wide, 50 high and 100 deep in world units, owned by this view.
            // The field is set first, so the callback triggered by SetCurrentValue returns at its
            // identity check.
            m_dimensions = new SizeDoubleXYZ(this, DimensionsX, DimensionsY, DimensionsZ);
            SetCurrentValue(DimensionsProperty, m_dimensions);
        }

        /// <summary>
        /// Create a new camera.
        /// </summary>
        protected virtual void CreateCamera()
        {
            // Disposes the old camera, if any, before replacing it. UpdateViewParameters with
            // PredefinedCamera.Default gives the new camera its starting view before it is
            // published.
            if (m_camera != null)
                m_camera.Dispose();
            m_camera = new Camera3D(this);
            m_camera.UpdateViewParameters(PredefinedCamera.Default);
            SetCurrentValue(CameraProperty, m_camera);
        }

        /// <summary>
        /// Disposes all native objects contained inside this instance.
        /// The instance is useless after disposing.
        /// </summary>
        /// <param name="disposing">Tells, if managed objects should be released, if disposing is true.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed children are disposed only when disposing is true. The lights collection
            // disposes each light and then empties itself.
            if (disposing)
            {
                if (m_dimensions != null)
                    m_dimensions.Dispose();
                if (m_listLights != null)
                    m_listLights.DisposeAllAndClear();
                if (m_camera != null)
                    m_camera.Dispose();
            }
            // The fields are cleared even when disposing is false, so methods that test these
            // fields for null skip their work on a disposed view.
            m_dimensions = null;
            m_camera = null;
            m_listLights = null;
            // The base is disposed last, after this class has released the children it owns.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets new Dimensions.
        /// </summary>
        /// <param name="value">Property's new value.</param>
        private void SetDimensions(SizeDoubleXYZ value)
        {
            // Takes the new box as is. A non-null value is re-parented to this view; null falls
            // back to a fresh default box. In both cases sorting is set dirty, because every world
            // position depends on the box.
            m_dimensions = value;
            if (m_dimensions != null)
                m_dimensions.SetSubNodeOwners(this);
            else
                CreateDimensions();
            // Goes through the property rather than the field so that the SortingDirty hook of
            // derived views runs.
            m_bSortingDirtyInternal = true;
        }

        /// <summary>
        /// Unlike SetDimensions and SetCamera, this setter disposes the old object. The identity
        /// check prevents disposing a border that is being assigned again, which would leave the
        /// view holding a disposed border.
        /// </summary>
        internal void SetMarginBorder(ThinBorder value)
        {
            //Free old
            if (m_tbMarginBorder != null && m_tbMarginBorder != value)
                m_tbMarginBorder.Dispose();
            //Set new
            m_tbMarginBorder = value;
            //Set or create default if null
            if (m_tbMarginBorder != null)
                m_tbMarginBorder.SetSubNodeOwners(this);
            else
                CreateDefaultMarginBorder();
        }

        /// <summary>
        /// Sets new value for camera.
        /// </summary>
        /// <param name="value">Property's new value.</param>
        private void SetCamera(Camera3D value)
        {
            // A non-null camera is re-parented to this view. For null, CreateCamera runs with the
            // field already null, so it disposes nothing and installs a default camera.
            m_camera = value;
            if (m_camera != null)
                m_camera.SetSubNodeOwners(this);
            else
                CreateCamera();
        }

        /// <summary>
        /// Every assignment calls SortingDirty, even setting true when the flag is already true.
        /// That method is empty here and overridden in derived views.
        /// </summary>
        internal bool m_bSortingDirtyInternal
        {
            get { return m_bSortingDirty; }
            set { m_bSortingDirty = value; SortingDirty(); }
        }

        /// <summary>
        /// Scales the pointer delta by GetRotationRate, in radians per pixel, and passes it to the
        /// camera with the pointer id. Example: client height 600 and sensitivity 1 give about
        /// 0.01047 rad per pixel, so a 100-pixel drag turns about 1.047 rad (60°). The rotation
        /// flag is set even when there is no camera.
        /// </summary>
        internal void RotateCamera(Double2 delta, uint pointerIntPtr)
        {
            if (m_camera != null) m_camera.SetHoriz_TargetCoordinate(delta * GetRotationRate(), pointerIntPtr);
            m_bRotationInProgress = true;
        }

        /// <summary>
        /// Virtual method for setting sorting dirty.
        /// </summary>
        protected virtual void SortingDirty()
        {
        }

        /// <summary>
        /// Hands the camera three width/height ratios: the whole client area, the margin area and
        /// the zoom pad area. It runs only when the camera and owner exist and all three heights
        /// are positive. Example: client 1000x500 gives 2.0, margin area 800x400 gives 2.0, pad
        /// area 700x400 gives 1.75.
        /// </summary>
        internal void CalcCameraProjectionScaling()
        {
            if (m_camera != null && OwnerChart != null && 0 < OwnerChart.m_iClientSizeH && 0 < m_rectfMarginArea.Height && 0 < m_rectZoomPadArea.Height)
            {
                // The integer width is divided by a float-cast height so the fraction survives:
                // 1000 by 600 gives about 1.667 instead of 1.
                float fRenderControlAspectRatio = 1f;
                if (OwnerChart != null && OwnerChart.m_iClientSizeH > 0)
                    fRenderControlAspectRatio = OwnerChart.m_iClientSizeW / (float)OwnerChart.m_iClientSizeH;

                float fAreaBackAspectRatio = 1;
                if (m_rectfMarginArea.Height > 0f)
                    fAreaBackAspectRatio = m_rectfMarginArea.Width / m_rectfMarginArea.Height;

                float fGridScreenAspectRatio = 1;
                if (m_rectZoomPadArea.Height > 0f)
                    fGridScreenAspectRatio = m_rectZoomPadArea.Width / m_rectZoomPadArea.Height;

                m_camera.SetViewportScaling(fRenderControlAspectRatio, fAreaBackAspectRatio, fGridScreenAspectRatio);
            }
        }

        /// <summary>
        /// Returns whether the given wall is visible on the screen. Does not check if the walls are enabled or not.
        /// </summary>
        /// <param name="wall">Wall instance.</param>
        /// <returns>If wall is visible on the screen, returns true.</returns>
        internal bool IsWallVisible(WallBase wall)
        {
            // A wall counts as visible only when its own visible flag is set and its hide test
            // against the camera's relative view position returns false. A null wall or a missing
            // camera counts as hidden. Whether walls are enabled is not checked here.
            if (wall == null)
                return false;
            if (m_camera == null)
                return false;
            return (wall.m_bVisible && !wall.WallHideTest(m_camera.relativeViewPos));
        }

        #region Point/Vector Utilities

        /// <summary>
        /// Converts axis values to 3D world coordinate.
        /// </summary>
        /// <param name="x">X axis value.</param>
        /// <param name="y">Y axis value.</param>
        /// <param name="z">Z axis value.</param>
        /// <param name="xAxis">X axis.</param>
        /// <param name="yAxis">Y axis.</param>
        /// <param name="zAxis">Z axis.</param>
        protected Vector3 Point3DToCoordW(double x, double y, double z, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis)
        {
            // Maps each axis on its own. Linear axes put the minimum at -size/2 and the maximum at
            // +size/2, swapped when reversed; other scale types delegate to AxisValueToCoord with
            // the box size. Example: width 100, X axis 0..50, x = 10 gives factor 2 and X = -50 +
            // 20 = -30; reversed gives 50 - 20 = 30.
            Vector3 tVector3f = new Vector3();

            // A factor stays 0 when an axis has equal minimum and maximum. Every value then lands
            // on the low face (-size/2, or +size/2 when reversed) instead of causing a division by
            // zero.
            double dWidthFactor = 0, dHeigthFactor = 0, dDepthFactor = 0;

            if (xAxis.m_scaleType == ScaleType.Linear)
            {
                if ((xAxis.m_dMaximum - xAxis.m_dMinimum) != 0)
                    dWidthFactor = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);
                //Check if axis is reversed
                if (xAxis.m_bReversed)
                    tVector3f.X = (float)(m_dimensions.m_dWidth / 2d - ((x - xAxis.m_dMinimum) * dWidthFactor));
                else
                    tVector3f.X = (float)(-m_dimensions.m_dWidth / 2d + ((x - xAxis.m_dMinimum) * dWidthFactor));
            }
            else
            {
                tVector3f.X = xAxis.AxisValueToCoord(x, m_dimensions.m_dWidth);
            }
            
            // The same scheme using the height. Example: height 50, Y axis 0..100, y = 100 gives
            // factor 0.5 and Y = -25 + 50 = 25.
            if (yAxis.m_scaleType == ScaleType.Linear)
            {
                if ((yAxis.m_dMaximum - yAxis.m_dMinimum) != 0)
                    dHeigthFactor = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);
                //Check if axis is reversed
                if (yAxis.m_bReversed)
                    tVector3f.Y = (float)(m_dimensions.m_dHeight / 2d - ((y - yAxis.m_dMinimum) * dHeigthFactor));
                else
                    tVector3f.Y = (float)(-m_dimensions.m_dHeight / 2d + ((y - yAxis.m_dMinimum) * dHeigthFactor));
            }
            else
            {
                tVector3f.Y = yAxis.AxisValueToCoord(y, m_dimensions.m_dHeight);
            }
            
            // The same scheme using the depth, so the Z range fills the box from front to back.
            if (zAxis.m_scaleType == ScaleType.Linear)
            {
                if ((zAxis.m_dMaximum - zAxis.m_dMinimum) != 0)
                    dDepthFactor = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);
                //Check if axis is reversed
                if (zAxis.m_bReversed)
                    tVector3f.Z = (float)(m_dimensions.m_dDepth / 2d - ((z - zAxis.m_dMinimum) * dDepthFactor));
                else
                    tVector3f.Z = (float)(-m_dimensions.m_dDepth / 2d + ((z - zAxis.m_dMinimum) * dDepthFactor));
            }
            else
            {
                tVector3f.Z = zAxis.AxisValueToCoord(z, m_dimensions.m_dDepth);
            }

            return tVector3f;
        }

        /// <summary>
        /// Converts at most maxCount points: the result length is the smaller of points.Length and
        /// maxCount. With 10 points and maxCount 4, only the first four are converted. The three
        /// factors are computed once before the loop, with the same zero-range rule as
        /// Point3DToCoordW.
        /// </summary>
        internal Vector3[] PointArrayDoubleToCoordW(PointDouble3D[] points, Axis3DBase xAxis, Axis3DBase yAxis, Axis3DBase zAxis, int maxCount)
        {
            int iMaxCount = points.Length;
            if (maxCount < iMaxCount)
                iMaxCount = maxCount;

            Vector3[] result = new Vector3[iMaxCount];

            double dXAxisFactor = 0;
            if (xAxis.m_dMaximum - xAxis.m_dMinimum != 0)
                dXAxisFactor = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);
            double dYAxisFactor = 0;
            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                dYAxisFactor = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);
            double dZAxisFactor = 0;
            if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
                dZAxisFactor = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);

            // Iterations run concurrently. Each writes only its own result element and only reads
            // the axes and dimensions, so non-linear axes have AxisValueToCoord called from
            // several threads at once.
            Parallel.For(0, iMaxCount, ElvaRo.SM.DefaultParallelOptions, pointIndex =>
            {
                //X
                if (xAxis.m_scaleType == ScaleType.Linear)
                {
                    if (xAxis.m_bReversed)
                        result[pointIndex].X = (float)(m_dimensions.m_dWidth / 2d - ((points[pointIndex].X - xAxis.m_dMinimum) * dXAxisFactor));
                    else
                        result[pointIndex].X = (float)(-m_dimensions.m_dWidth / 2d + ((points[pointIndex].X - xAxis.m_dMinimum) * dXAxisFactor));
                }
                else
                {
                    result[pointIndex].X = xAxis.AxisValueToCoord(points[pointIndex].X, m_dimensions.m_dWidth);
                }
                //Y
                if (yAxis.m_scaleType == ScaleType.Linear)
                {
                    if (yAxis.m_bReversed)
                        result[pointIndex].Y = (float)(m_dimensions.m_dHeight / 2d - ((points[pointIndex].Y - yAxis.m_dMinimum) * dYAxisFactor));
                    else
                        result[pointIndex].Y = (float)(-m_dimensions.m_dHeight / 2d + ((points[pointIndex].Y - yAxis.m_dMinimum) * dYAxisFactor));
                }
                else
                {
                    result[pointIndex].Y = yAxis.AxisValueToCoord(points[pointIndex].Y, m_dimensions.m_dHeight);
                }
                //Z
                if (zAxis.m_scaleType == ScaleType.Linear)
                {
                    if (zAxis.m_bReversed)
                        result[pointIndex].Z = (float)(m_dimensions.m_dDepth / 2d - ((points[pointIndex].Z - zAxis.m_dMinimum) * dZAxisFactor));
                    else
                        result[pointIndex].Z = (float)(-m_dimensions.m_dDepth / 2d + ((points[pointIndex].Z - zAxis.m_dMinimum) * dZAxisFactor));
                }
                else
                {
                    result[pointIndex].Z = zAxis.AxisValueToCoord(points[pointIndex].Z, m_dimensions.m_dDepth);
                }
            });

            return result;
        }

        // PointLineSeries3D calls this for its points in world coordinates.
        internal PointFloat3DWithIndex[] PointAxesValuesObjectToCoordW(PointLineSeries3D series)
        {
            // Returns null for a missing series and also for a series with no points, not an empty
            // array. Each output point carries the index of its source point, so callers can map
            // back after break points have been dropped.
            if (series == null)
                return null; //Series not added to chart --> can't calculate

            Axis3DBase xAxis = series.m_axisX;
            Axis3DBase yAxis = series.m_axisY;
            Axis3DBase zAxis = series.m_axisZ;

            // Data breaking has two modes: NaN mode breaks on NaN coordinates, and value mode
            // breaks on an exact match with the breaking value. The value is read only when
            // breaking is enabled.
            bool bIsDataBreaking = series.DataBreakingEnabled();
            bool bIsDataBreakingModeNan = false;
            double dDataBreakingValue = 0;
            if (bIsDataBreaking)
            {
                bIsDataBreakingModeNan = series.m_dataBreaking.m_bValueIsNaN;
                dDataBreakingValue = series.m_dataBreaking.m_dValue;
            }

            if (series.PointCount < 1)
                return null;

            // Same factors as Point3DToCoordW. A zero axis range leaves the factor at 0 and
            // collapses that coordinate to one face of the box.
            double dXAxisFactor = 0d;
            if ((xAxis.m_dMaximum - xAxis.m_dMinimum) != 0d)
                dXAxisFactor = m_dimensions.m_dWidth / (xAxis.m_dMaximum - xAxis.m_dMinimum);

            double dYAxisFactor = 0;
            if (yAxis.m_dMaximum - yAxis.m_dMinimum != 0)
                dYAxisFactor = m_dimensions.m_dHeight / (yAxis.m_dMaximum - yAxis.m_dMinimum);

            double dZAxisFactor = 0;
            if (zAxis.m_dMaximum - zAxis.m_dMinimum != 0)
                dZAxisFactor = m_dimensions.m_dDepth / (zAxis.m_dMaximum - zAxis.m_dMinimum);

            int iMaxCount = series.PointCount;

            // A closed line gets one extra slot that repeats the first point, but only with three
            // or more points. With one or two points, no closing point is added.
            int iClosedSeriesPointToAdd;
            if (series.m_bClosedLine && 3 <= iMaxCount)
                iClosedSeriesPointToAdd = 1;
            else
                iClosedSeriesPointToAdd = 0;

            // Sized for every point plus the closing slot. The breaking branch trims the array
            // later when it drops points.
            PointFloat3DWithIndex[] result = new PointFloat3DWithIndex[iMaxCount + iClosedSeriesPointToAdd];

            // This branch runs sequentially, because the write position iVoroinoiI depends on how
            // many earlier points were kept.
            if (bIsDataBreaking)
            {
                // Next free slot in result, which is also the count of kept points so far.
                int iVoroinoiI = 0;

                #region Calc points with data breaking
                //Loop all points
                for (int pointIndex = 0; pointIndex < iMaxCount; pointIndex++)
                {
                    // Coordinates default to 0. A storage array that is null or shorter than
                    // PointCount yields points at (0,0,0) instead of an index exception.
                    double dTempX = 0, dTempY = 0, dTempZ = 0;

                    // Reads from whichever of the three storage arrays m_pointsType selects. Any
                    // other type value leaves the zeros.
                    switch (series.m_pointsType)
                    {
                        case PointsType3D.Points:
                            if (series.m_points != null && series.m_points.Length > pointIndex)
                            {
                                dTempX = series.m_points[pointIndex].X;
                                dTempY = series.m_points[pointIndex].Y;
                                dTempZ = series.m_points[pointIndex].Z;
                            }
                            break;
                        case PointsType3D.CompactPoints:
                            if (series.m_pointsCompact != null && series.m_pointsCompact.Length > pointIndex)
                            {
                                dTempX = series.m_pointsCompact[pointIndex].X;
                                dTempY = series.m_pointsCompact[pointIndex].Y;
                                dTempZ = series.m_pointsCompact[pointIndex].Z;
                            }
                            break;
                        case PointsType3D.CompactPointsColor:
                            if (series.m_pointsCompactColored != null && series.m_pointsCompactColored.Length > pointIndex)
                            {
                                dTempX = series.m_pointsCompactColored[pointIndex].X;
                                dTempY = series.m_pointsCompactColored[pointIndex].Y;
                                dTempZ = series.m_pointsCompactColored[pointIndex].Z;
                            }
                            break;
                    }

                    // In NaN mode a point breaks the line when any coordinate is NaN; in value
                    // mode, when any coordinate equals the breaking value exactly. Example in
                    // value mode with -1: (3,-1,5) is dropped, (3,-1.0001,5) is kept.
                    if (
                        ((bIsDataBreakingModeNan && ChartTools.IsNaN(dTempX) == true)
                        || (bIsDataBreakingModeNan && ChartTools.IsNaN(dTempY) == true)
                        || (bIsDataBreakingModeNan && ChartTools.IsNaN(dTempZ) == true))
                        || ((bIsDataBreakingModeNan == false && dTempX == dDataBreakingValue) || (bIsDataBreakingModeNan == false && dTempY == dDataBreakingValue) || (bIsDataBreakingModeNan == false && dTempZ == dDataBreakingValue))
                        )
                    {
                        // When the first or the last point is a break, the closing point is
                        // cancelled. Example: with 5 points, a break at index 4 means no closing
                        // point is appended.
                        if (0 < iClosedSeriesPointToAdd && (pointIndex == 0 || pointIndex == iMaxCount - 1))
                            iClosedSeriesPointToAdd = 0; //Do not add anymore index points, because this is the end or origin of linestrip which is breaking data
                    }
                    else
                    {
                        //X
                        if (xAxis.m_scaleType == ScaleType.Linear)
                        {
                            //Check if axis is reversed 
                            if (xAxis.m_bReversed)
                                result[iVoroinoiI].X = (float)(m_dimensions.m_dWidth / 2d - ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                            else
                                result[iVoroinoiI].X = (float)(-m_dimensions.m_dWidth / 2d + ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                        }
                        else
                        {
                            result[iVoroinoiI].X = xAxis.AxisValueToCoord(dTempX, m_dimensions.m_dWidth);
                        }
                        //Y
                        if (yAxis.m_scaleType == ScaleType.Linear)
                        {
                            if (yAxis.m_bReversed)
                                result[iVoroinoiI].Y = (float)(m_dimensions.m_dHeight / 2d - ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                            else
                                result[iVoroinoiI].Y = (float)(-m_dimensions.m_dHeight / 2d + ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                        }
                        else
                        {
                            result[iVoroinoiI].Y = yAxis.AxisValueToCoord(dTempY, m_dimensions.m_dHeight);
                        }
                        //Z
                        if (zAxis.m_scaleType == ScaleType.Linear)
                        {
                            if (zAxis.m_bReversed)
                                result[iVoroinoiI].Z = (float)(m_dimensions.m_dDepth / 2d - ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                            else
                                result[iVoroinoiI].Z = (float)(-m_dimensions.m_dDepth / 2d + ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                        }
                        else
                        {
                            result[iVoroinoiI].Z = zAxis.AxisValueToCoord(dTempZ, m_dimensions.m_dDepth);
                        }

                        // Index records the source position, not the output slot. With point 2
                        // dropped, output slot 2 holds Index 3.
                        result[iVoroinoiI].Index = pointIndex;
                        iVoroinoiI++;
                    }
                }

                // The closing point copies the coordinates of result[0], which is source point 0,
                // since a break there would have cancelled closing. Index is not written for this
                // slot.
                if (0 < iClosedSeriesPointToAdd)
                {
                    result[iVoroinoiI].X = result[0].X;
                    result[iVoroinoiI].Y = result[0].Y;
                    result[iVoroinoiI].Z = result[0].Z;
                    iVoroinoiI++;
                }

                // Trims to the kept count. Example: 10 points with a closing slot make 11 slots;
                // dropping 3 and cancelling the closing leaves 7.
                if (result.Length != iVoroinoiI)
                    Array.Resize(ref result, iVoroinoiI);

                return result;
                #endregion
            }

            //No data breaking, every point is converted
            Action<int> calcPoint = pointIndex =>
            {
                // Without breaking, slots map one to one to source points, so Index equals the
                // slot number.
                result[pointIndex].Index = pointIndex;

                // Zero defaults apply here too, when the selected storage array is null or too
                // short.
                double dTempX = 0, dTempY = 0, dTempZ = 0;

                switch (series.m_pointsType)
                {
                    case PointsType3D.Points:
                        if (series.m_points != null && series.m_points.Length > pointIndex)
                        {
                            dTempX = series.m_points[pointIndex].X;
                            dTempY = series.m_points[pointIndex].Y;
                            dTempZ = series.m_points[pointIndex].Z;
                        }
                        break;
                    case PointsType3D.CompactPoints:
                        if (series.m_pointsCompact != null && series.m_pointsCompact.Length > pointIndex)
                        {
                            dTempX = series.m_pointsCompact[pointIndex].X;
                            dTempY = series.m_pointsCompact[pointIndex].Y;
                            dTempZ = series.m_pointsCompact[pointIndex].Z;
                        }
                        break;
                    case PointsType3D.CompactPointsColor:
                        if (series.m_pointsCompactColored != null && series.m_pointsCompactColored.Length > pointIndex)
                        {
                            dTempX = series.m_pointsCompactColored[pointIndex].X;
                            dTempY = series.m_pointsCompactColored[pointIndex].Y;
                            dTempZ = series.m_pointsCompactColored[pointIndex].Z;
                        }
                        break;
                }

                //X
                if (xAxis.m_scaleType == ScaleType.Linear)
                {
                    if (xAxis.m_bReversed)
                        result[pointIndex].X = (float)(m_dimensions.m_dWidth / 2d - ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                    else
                        result[pointIndex].X = (float)(-m_dimensions.m_dWidth / 2d + ((dTempX - xAxis.m_dMinimum) * dXAxisFactor));
                }
                else
                {
                    result[pointIndex].X = xAxis.AxisValueToCoord(dTempX, m_dimensions.m_dWidth);
                }
                //Y
                if (yAxis.m_scaleType == ScaleType.Linear)
                {
                    if (yAxis.m_bReversed)
                        result[pointIndex].Y = (float)(m_dimensions.m_dHeight / 2d - ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                    else
                        result[pointIndex].Y = (float)(-m_dimensions.m_dHeight / 2d + ((dTempY - yAxis.m_dMinimum) * dYAxisFactor));
                }
                else
                {
                    result[pointIndex].Y = yAxis.AxisValueToCoord(dTempY, m_dimensions.m_dHeight);
                }
                //Z
                if (zAxis.m_scaleType == ScaleType.Linear)
                {
                    if (zAxis.m_bReversed)
                        result[pointIndex].Z = (float)(m_dimensions.m_dDepth / 2d - ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                    else
                        result[pointIndex].Z = (float)(-m_dimensions.m_dDepth / 2d + ((dTempZ - zAxis.m_dMinimum) * dZAxisFactor));
                }
                else
                {
                    result[pointIndex].Z = zAxis.AxisValueToCoord(dTempZ, m_dimensions.m_dDepth);
                }

                result[pointIndex].Index = pointIndex;
            };

            // With 100000 points or fewer, the lambda runs in a plain loop on the calling thread;
            // above that, it runs in parallel. Each call writes only its own slot, so the result
            // is the same either way.
            if (100000 < iMaxCount)
                Parallel.For(0, iMaxCount, ElvaRo.SM.DefaultParallelOptions, calcPoint);
            else
                for (int i = 0; i < iMaxCount; ++i)
                    calcPoint.Invoke(i);

            // The closing slot is always the last element here, since no points are dropped
            // without breaking. It copies the coordinates of point 0.
            if (0 < iClosedSeriesPointToAdd)
            {
                result[result.Length - 1].X = result[0].X;
                result[result.Length - 1].Y = result[0].Y;
                result[result.Length - 1].Z = result[0].Z;
            }

            return result;
        }


        /// <summary>Returns the point moved towards the camera by the given distance.</summary>
        internal Vector3 MoveTowardsCamera(Vector3 point, float distance)
        {
            // The direction from the point to the camera's relative view position is normalized,
            // so distance is in world units however far away the camera is. Example: camera at
            // (0,0,-200), point at the origin, distance 5 gives (0,0,-5).
            Vector3 tVector = m_camera.relativeViewPos - point;
            tVector.Normalize();
            return point + tVector * distance;
        }

        /// <summary>Returns the points moved towards the camera by the given distance.</summary>
        internal Vector3[] MoveTowardsCamera(Vector3[] points, float distance)
        {
            // Same per-point move as the single-point overload. It returns a new array and leaves
            // the input unchanged.
            int iMaxCount = points.Length;
            Vector3[] tVectorArray = new Vector3[iMaxCount];
            for (int i = 0; i < iMaxCount; ++i)
            {
                Vector3 tVector = m_camera.relativeViewPos - points[i];
                tVector.Normalize();
                tVectorArray[i] = points[i] + tVector * distance;
            }
            return tVectorArray;
        }

        /// <summary>Returns a box which contains the 3D world coordinates of each corner in view.</summary>
        internal BoundBox3D GetViewBoundBox()
        {
            // Corners lie at plus and minus half of each dimension, with Near at negative Z and
            // Far at positive Z. For the default 100x50x100 box, LeftTopNear is (-50,25,-50) and
            // RightBottomFar is (50,-25,50).
            BoundBox3D tBox3D = new BoundBox3D();
            tBox3D.LeftTopNear = new Vector3((float)(-m_dimensions.m_dWidth / 2d), (float)(m_dimensions.m_dHeight / 2d), (float)(-m_dimensions.m_dDepth / 2d));
            tBox3D.RightTopNear = new Vector3((float)(m_dimensions.m_dWidth / 2d), (float)(m_dimensions.m_dHeight / 2d), (float)(-m_dimensions.m_dDepth / 2d));
            tBox3D.LeftBottomNear = new Vector3((float)(-m_dimensions.m_dWidth / 2d), (float)(-m_dimensions.m_dHeight / 2d), (float)(-m_dimensions.m_dDepth / 2d));
            tBox3D.RightBottomNear = new Vector3((float)(m_dimensions.m_dWidth / 2d), -(float)(m_dimensions.m_dHeight / 2d), (float)(-m_dimensions.m_dDepth / 2d));
            tBox3D.LeftTopFar = new Vector3((float)(-m_dimensions.m_dWidth / 2d), (float)(m_dimensions.m_dHeight / 2d), (float)(m_dimensions.m_dDepth / 2d));
            tBox3D.RightTopFar = new Vector3((float)(m_dimensions.m_dWidth / 2d), (float)(m_dimensions.m_dHeight / 2d), (float)(m_dimensions.m_dDepth / 2d));
            tBox3D.LeftBottomFar = new Vector3((float)(-m_dimensions.m_dWidth / 2d), (float)(-m_dimensions.m_dHeight / 2d), (float)(m_dimensions.m_dDepth / 2d));
            tBox3D.RightBottomFar = new Vector3((float)(m_dimensions.m_dWidth / 2d), (float)(-m_dimensions.m_dHeight / 2d), (float)(m_dimensions.m_dDepth / 2d));
            return tBox3D;
        }

        /// <summary>
        /// Converts 3D world coordinate to 2D screen coordinate.
        /// </summary>
        /// <param name="x">X 3D world coordinate.</param>
        /// <param name="y">Y 3D world coordinate.</param>
        /// <param name="z">Z 3D world coordinate.</param>
        /// <returns>Point on screen.</returns>
        public PointInt Convert3DWorldCoordToScreenCoord(double x, double y, double z)
        {
            // Public entry point: converts to device-independent pixels and rounds each coordinate
            // to an integer.
            Vector2 vScreenPoint = Convert3DWorldCoordToScreenCoordVector(new Vector3((float)x, (float)y, (float)z), true);
            return new PointInt(MathRoutines.RoundToInt(vScreenPoint.X), MathRoutines.RoundToInt(vScreenPoint.Y));
        }

        /// <summary>
        /// Converts 3D world coordinate to 2D screen coordinate.
        /// </summary>
        /// <param name="vPosition">3D world coordinate.</param>
        /// <param name="bToDip">Convert the result from pixels to device independent pixels.</param>
        /// <returns>Point on screen.</returns>
        internal Vector2 Convert3DWorldCoordToScreenCoordVector(Vector3 vPosition, bool bToDip = false)
        {
            Vector2 vScreenPoint;
            // The graph area is the client size minus the four margins. Points are placed around
            // its centre, with Y flipped because screen Y grows downward. Example: client 1000x600
            // with margins 100, 100, 50, 50 gives an 800x500 area centred at (500,300); projected
            // (0.5,0.5) lands at (700,175).
            float fGraphAreaWidth = OwnerChart.m_iClientSizeW - m_iMarginLeft - m_iMarginRight;
            float fGraphAreaHeight = OwnerChart.m_iClientSizeH - m_iMarginTop - m_iMarginBottom;
            float fMarginLeft = m_iMarginLeft;
            float fMarginTop = m_iMarginTop;
            // TransformCoordinate divides by w, so X and Y come out in normalized device
            // coordinates, where -1..1 spans the graph area.
            Vector3 transformedWorldPos = Vector3.TransformCoordinate(vPosition, m_camera.matViewProjection);
            float fGraphAreaLeft = fMarginLeft + fGraphAreaWidth / 2f;
            float fGraphAreaTop = fMarginTop + fGraphAreaHeight / 2f;
            vScreenPoint = new Vector2(fGraphAreaLeft + (fGraphAreaWidth / 2f) * transformedWorldPos.X, fGraphAreaTop - transformedWorldPos.Y * fGraphAreaHeight / 2f);

            // PxToDip is called with true for X and false for Y, so each axis is converted
            // separately.
            if (bToDip)
            {
                vScreenPoint.X = DpiHelper.PxToDip(vScreenPoint.X, true);
                vScreenPoint.Y = DpiHelper.PxToDip(vScreenPoint.Y, false);
            }

            return vScreenPoint;
        }

        /// <summary>
        /// Converts 3D world coordinate to 2D coordinate of the whole chart area.
        /// </summary>
        internal Vector2 Convert3DWorldCoordToChartCoordVector(Vector3 vPosition, bool bToDip = false)
        {
            // Same projection as the screen version, but over the whole client area with margins
            // ignored. Example: client 1000x600 and projected (0.5,0.5) give (750,150). The ref
            // overload avoids copying the matrix.
            Vector2 tVector2f;
            Vector3 vTransformed;
            Vector3.TransformCoordinate(ref vPosition, ref m_camera.matViewProjection, out vTransformed);
            float fHalfWidth = OwnerChart.m_iClientSizeW / 2f;
            float fHalfHeight = OwnerChart.m_iClientSizeH / 2f;
            tVector2f = new Vector2(fHalfWidth + fHalfWidth * vTransformed.X, fHalfHeight - (vTransformed.Y * fHalfHeight));

            if (bToDip)
            {
                tVector2f.X = DpiHelper.PxToDip(tVector2f.X, true);
                tVector2f.Y = DpiHelper.PxToDip(tVector2f.Y, false);
            }

            return tVector2f;
        }

        #endregion

        #region Lights

        /// <summary>
        /// Set predefined lighting scheme without refresh.
        /// </summary>
        /// <remarks>Method does not refresh chart after operation</remarks>
        [Description("Set predefined lighting scheme without refresh.")]
        protected void SetPredefinedLightingSchemeWithoutRefresh(LightingScheme scheme)
        {
            // Does nothing while the light list is null. Otherwise every existing light,
            // user-created ones included, is disposed and removed before the new scheme is built.
            if (m_listLights == null)
                return;

            m_listLights.DisposeAllAndClear();

            // New lights are created enabled when there is no owner, or when the owner has
            // finished initializing.
            bool bEnableCreatedLights = OwnerChart == null || (OwnerChart != null && OwnerChart.IsInitialized);

            // While the owner exists but is not initialized, the owner's begin/end update count is
            // raised under its rendering lock. The Monitor.Enter overload with a ref flag lets the
            // finally block release the lock only if it was actually taken.
            if (!bEnableCreatedLights && OwnerChart != null)
            {
                object oDrawLock = OwnerChart.m_renderingStateLock;
                bool bLocked = false;
                try
                {
                    Monitor.Enter(oDrawLock, ref bLocked);
                    OwnerChart.m_iBeginEndUpdateCount++;
                }
                finally
                {
                    if (bLocked)
                        Monitor.Exit(oDrawLock);
                }
            }

            // Default scheme: a directional light aimed at the origin from (-width/4, height,
            // -2*depth), which is (-25,50,-200) for the default box, and a point light at
            // (0,50,-60).
            if (scheme == LightingScheme.Default)
            {
                Light3D dl1 = new Light3D(this, bEnableCreatedLights);
                dl1.m_type = LightType.Directional;
                dl1.m_location.SetValues(-m_dimensions.m_dWidth / 4d, m_dimensions.m_dHeight, -m_dimensions.m_dDepth * 2d);
                dl1.m_target.SetValues(0, 0, 0);
                dl1.m_bEnabled = true;
                // Each field is mirrored into its dependency property, so reading the Light3D
                // properties returns the values set here.
                dl1.SetCurrentValue(Light3D.TypeProperty, dl1.m_type);
                dl1.SetCurrentValue(Light3D.EnabledProperty, dl1.m_bEnabled);
                m_listLights.Add(dl1);

                Light3D l1 = new Light3D(this, bEnableCreatedLights);
                l1.m_type = LightType.PointOfLight;
                // The height uses the constant DimensionsY, not the current box, so resizing the
                // box does not move this light.
                l1.m_location.SetValues(0, DimensionsY, -60);
                l1.m_bLocationFromCamera = false;
                l1.m_bEnabled = true;
                // Attenuation constant 0.5, linear 0.001, quadratic 0.0003; the same values
                // CreateDefaultLights uses for its point light.
                l1.m_dAttn0 = 0.5;
                l1.m_dAttn1 = 0.001;
                l1.m_dAttn2 = 0.0003;
                l1.SetCurrentValue(Light3D.TypeProperty, l1.m_type);
                l1.SetCurrentValue(Light3D.LocationFromCameraProperty, l1.m_bLocationFromCamera);
                l1.SetCurrentValue(Light3D.EnabledProperty, l1.m_bEnabled);
                l1.SetCurrentValue(Light3D.AttenuationConstantProperty, l1.m_dAttn0);
                l1.SetCurrentValue(Light3D.AttenuationLinearProperty, l1.m_dAttn1);
                l1.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l1.m_dAttn2);
                m_listLights.Add(l1);
            }
            else if (scheme == LightingScheme.DarkPointOfLightAndDirectionalFromCamera)
            {
                // The same directional light as the default scheme, plus a point light at the same
                // spot.
                Light3D dl2 = new Light3D(this, bEnableCreatedLights);
                dl2.m_type = LightType.Directional;
                dl2.m_location.SetValues(-m_dimensions.m_dWidth / 4d, m_dimensions.m_dHeight, -m_dimensions.m_dDepth * 2d);
                dl2.m_target.SetValues(0, 0, 0);
                dl2.m_bEnabled = true;
                dl2.SetCurrentValue(Light3D.TypeProperty, dl2.m_type);
                dl2.SetCurrentValue(Light3D.EnabledProperty, dl2.m_bEnabled);
                m_listLights.Add(dl2);

                Light3D l3 = new Light3D(this, bEnableCreatedLights);
                l3.m_type = LightType.PointOfLight;
                l3.m_location.SetValues(0, DimensionsY, -60);
                // Multiplies whatever attenuation values the Light3D constructor gave by 10. The
                // constructor defaults decide the result, not constants in this method.
                l3.m_dAttn0 *= 10;
                l3.m_dAttn1 *= 10;
                l3.m_dAttn2 *= 10;
                l3.m_bLocationFromCamera = false;
                l3.m_bEnabled = true;
                l3.SetCurrentValue(Light3D.TypeProperty, l3.m_type);
                l3.SetCurrentValue(Light3D.LocationFromCameraProperty, l3.m_bLocationFromCamera);
                l3.SetCurrentValue(Light3D.EnabledProperty, l3.m_bEnabled);
                l3.SetCurrentValue(Light3D.AttenuationConstantProperty, l3.m_dAttn0);
                l3.SetCurrentValue(Light3D.AttenuationLinearProperty, l3.m_dAttn1);
                l3.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l3.m_dAttn2);
                m_listLights.Add(l3);
            }
            else if (scheme == LightingScheme.DirectionalFromCamera)
            {
                // A single directional light with light-grey diffuse (224,224,224) and black
                // ambient, placed like the directional light of the default scheme.
                Light3D l4 = new Light3D(this, bEnableCreatedLights);
                l4.m_type = LightType.Directional;
                l4.m_location.SetValues(-m_dimensions.m_dWidth / 4d, m_dimensions.m_dHeight, -m_dimensions.m_dDepth * 2d);
                l4.m_target.SetValues(0, 0, 0);
                l4.m_ARGBdiff = ColorRD.FromArgb(224, 224, 224);
                l4.m_ARGBamb = ColorRD.Black;
                l4.m_bEnabled = true;
                l4.SetCurrentValue(Light3D.TypeProperty, l4.m_type);
                // Colours are stored as rendering colours in the fields and converted to media
                // colours for the dependency properties.
                l4.SetCurrentValue(Light3D.DiffuseColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l4.m_ARGBdiff));
                l4.SetCurrentValue(Light3D.AmbientColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l4.m_ARGBamb));
                l4.SetCurrentValue(Light3D.EnabledProperty, l4.m_bEnabled);
                m_listLights.Add(l4);
            }
            else if (scheme == LightingScheme.DiscoCMY)
            {
                // Three coloured point lights share these attenuation values: cyan at
                // (-30,50,-30), magenta at (30,50,-30) and yellow at (0,50,30).
                double dAttn0 = 0.01, dAttn1 = 0.03, dAttn2 = 0.0001;
                Light3D l5 = new Light3D(this, bEnableCreatedLights);
                l5.m_type = LightType.PointOfLight;
                l5.m_location.SetValues(-30, DimensionsY, -30);
                l5.m_bLocationFromCamera = false;
                l5.m_bEnabled = true;
                l5.m_ARGBdiff = ColorRD.Cyan;
                l5.m_ARGBspec = ColorRD.Cyan;
                l5.m_dAttn0 = dAttn0;
                l5.m_dAttn1 = dAttn1;
                l5.m_dAttn2 = dAttn2;
                l5.SetCurrentValue(Light3D.TypeProperty, l5.m_type);
                l5.SetCurrentValue(Light3D.LocationFromCameraProperty, l5.m_bLocationFromCamera);
                l5.SetCurrentValue(Light3D.EnabledProperty, l5.m_bEnabled);
                l5.SetCurrentValue(Light3D.DiffuseColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l5.m_ARGBdiff));
                l5.SetCurrentValue(Light3D.SpecularColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l5.m_ARGBspec));
                l5.SetCurrentValue(Light3D.AttenuationConstantProperty, l5.m_dAttn0);
                l5.SetCurrentValue(Light3D.AttenuationLinearProperty, l5.m_dAttn1);
                l5.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l5.m_dAttn2);
                m_listLights.Add(l5);

                Light3D l6 = new Light3D(this, bEnableCreatedLights);
                l6.m_type = LightType.PointOfLight;
                l6.m_location.SetValues(30, DimensionsY, -30);
                l6.m_bLocationFromCamera = false;
                l6.m_bEnabled = true;
                l6.m_ARGBdiff = ColorRD.Magenta;
                l6.m_ARGBspec = ColorRD.Magenta;
                l6.m_dAttn0 = dAttn0;
                l6.m_dAttn1 = dAttn1;
                l6.m_dAttn2 = dAttn2;
                l6.SetCurrentValue(Light3D.TypeProperty, l6.m_type);
                l6.SetCurrentValue(Light3D.LocationFromCameraProperty, l6.m_bLocationFromCamera);
                l6.SetCurrentValue(Light3D.EnabledProperty, l6.m_bEnabled);
                l6.SetCurrentValue(Light3D.DiffuseColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l6.m_ARGBdiff));
                l6.SetCurrentValue(Light3D.SpecularColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l6.m_ARGBspec));
                l6.SetCurrentValue(Light3D.AttenuationConstantProperty, l6.m_dAttn0);
                l6.SetCurrentValue(Light3D.AttenuationLinearProperty, l6.m_dAttn1);
                l6.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l6.m_dAttn2);
                m_listLights.Add(l6);

                Light3D l7 = new Light3D(this, bEnableCreatedLights);
                l7.m_type = LightType.PointOfLight;
                l7.m_location.SetValues(0, DimensionsY, 30);
                l7.m_bLocationFromCamera = false;
                l7.m_bEnabled = true;
                l7.m_ARGBdiff = ColorRD.Yellow;
                l7.m_ARGBspec = ColorRD.Yellow;
                l7.m_dAttn0 = dAttn0;
                l7.m_dAttn1 = dAttn1;
                l7.m_dAttn2 = dAttn2;
                l7.SetCurrentValue(Light3D.TypeProperty, l7.m_type);
                l7.SetCurrentValue(Light3D.LocationFromCameraProperty, l7.m_bLocationFromCamera);
                l7.SetCurrentValue(Light3D.EnabledProperty, l7.m_bEnabled);
                l7.SetCurrentValue(Light3D.DiffuseColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l7.m_ARGBdiff));
                l7.SetCurrentValue(Light3D.SpecularColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l7.m_ARGBspec));
                l7.SetCurrentValue(Light3D.AttenuationConstantProperty, l7.m_dAttn0);
                l7.SetCurrentValue(Light3D.AttenuationLinearProperty, l7.m_dAttn1);
                l7.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l7.m_dAttn2);
                m_listLights.Add(l7);
            }
            else if (scheme == LightingScheme.DiscoRGB)
            {
                // The same three positions as the CMY scheme, lit red, green and blue, with a
                // larger constant term of 0.3 and a linear term of 0.005.
                double dAttn0 = 0.3, dAttn1 = 0.005, dAttn2 = 0.0001;
                Light3D l8 = new Light3D(this, bEnableCreatedLights);
                l8.m_type = LightType.PointOfLight;
                l8.m_location.SetValues(-30, DimensionsY, -30);
                l8.m_bLocationFromCamera = false;
                l8.m_bEnabled = true;
                l8.m_ARGBdiff = ColorRD.Red;
                l8.m_ARGBspec = ColorRD.Red;
                l8.m_dAttn0 = dAttn0;
                l8.m_dAttn1 = dAttn1;
                l8.m_dAttn2 = dAttn2;
                l8.SetCurrentValue(Light3D.TypeProperty, l8.m_type);
                l8.SetCurrentValue(Light3D.LocationFromCameraProperty, l8.m_bLocationFromCamera);
                l8.SetCurrentValue(Light3D.EnabledProperty, l8.m_bEnabled);
                l8.SetCurrentValue(Light3D.DiffuseColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l8.m_ARGBdiff));
                l8.SetCurrentValue(Light3D.SpecularColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l8.m_ARGBspec));
                l8.SetCurrentValue(Light3D.AttenuationConstantProperty, l8.m_dAttn0);
                l8.SetCurrentValue(Light3D.AttenuationLinearProperty, l8.m_dAttn1);
                l8.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l8.m_dAttn2);
                m_listLights.Add(l8);

                Light3D l9 = new Light3D(this, bEnableCreatedLights);
                l9.m_type = LightType.PointOfLight;
                l9.m_location.SetValues(30, DimensionsY, -30);
                l9.m_bLocationFromCamera = false;
                l9.m_bEnabled = true;
                l9.m_ARGBdiff = ColorRD.Green;
                l9.m_ARGBspec = ColorRD.Green;
                l9.m_dAttn0 = dAttn0;
                l9.m_dAttn1 = dAttn1;
                l9.m_dAttn2 = dAttn2;
                l9.SetCurrentValue(Light3D.TypeProperty, l9.m_type);
                l9.SetCurrentValue(Light3D.LocationFromCameraProperty, l9.m_bLocationFromCamera);
                l9.SetCurrentValue(Light3D.EnabledProperty, l9.m_bEnabled);
                l9.SetCurrentValue(Light3D.DiffuseColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l9.m_ARGBdiff));
                l9.SetCurrentValue(Light3D.SpecularColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l9.m_ARGBspec));
                l9.SetCurrentValue(Light3D.AttenuationConstantProperty, l9.m_dAttn0);
                l9.SetCurrentValue(Light3D.AttenuationLinearProperty, l9.m_dAttn1);
                l9.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l9.m_dAttn2);
                m_listLights.Add(l9);

                Light3D l10 = new Light3D(this, bEnableCreatedLights);
                l10.m_type = LightType.PointOfLight;
                l10.m_location.SetValues(0, DimensionsY, 30);
                l10.m_bLocationFromCamera = false;
                l10.m_bEnabled = true;
                l10.m_ARGBdiff = ColorRD.Blue;
                l10.m_ARGBspec = ColorRD.Blue;
                l10.m_dAttn0 = dAttn0;
                l10.m_dAttn1 = dAttn1;
                l10.m_dAttn2 = dAttn2;
                l10.SetCurrentValue(Light3D.TypeProperty, l10.m_type);
                l10.SetCurrentValue(Light3D.LocationFromCameraProperty, l10.m_bLocationFromCamera);
                l10.SetCurrentValue(Light3D.EnabledProperty, l10.m_bEnabled);
                l10.SetCurrentValue(Light3D.DiffuseColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l10.m_ARGBdiff));
                l10.SetCurrentValue(Light3D.SpecularColorProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(l10.m_ARGBspec));
                l10.SetCurrentValue(Light3D.AttenuationConstantProperty, l10.m_dAttn0);
                l10.SetCurrentValue(Light3D.AttenuationLinearProperty, l10.m_dAttn1);
                l10.SetCurrentValue(Light3D.AttenuationQuadraticProperty, l10.m_dAttn2);
                m_listLights.Add(l10);
            }
            // Records the count the scheme produced: 2 for Default and the dark scheme, 1 for
            // DirectionalFromCamera, 3 for either disco scheme, and 0 for any other value, which
            // leaves the list empty.
            m_iLightCount = m_listLights.Count;

            // Uses the same condition as the increment above, so the two changes to the update
            // count pair up.
            if (!bEnableCreatedLights && OwnerChart != null)
            {
                object oDrawLock = OwnerChart.m_renderingStateLock;
                bool bLocked = false;
                try
                {
                    Monitor.Enter(oDrawLock, ref bLocked);
                    OwnerChart.m_iBeginEndUpdateCount--;
                }
                finally
                {
                    if (bLocked)
                        Monitor.Exit(oDrawLock);
                }
            }
        }

        /// <summary>Set predefined lights.</summary>
        /// <param name="scheme">Lighting scheme.</param>
        /// <remarks>Chart is refreshed afterwards, if AutoRefresh is enabled.</remarks>
        public void SetPredefinedLightingScheme(LightingScheme scheme)
        {
            // Without an owner, only the light list changes. With an owner, the chart is drawn
            // immediately after the scheme is built.
            SetPredefinedLightingSchemeWithoutRefresh(scheme);
            if (OwnerChart == null)
                return;
            OwnerChart._DrawImmediatelyFromLicensingThread();
        }

        /// <summary>
        /// Creates the default lights.
        /// </summary>
        /// <returns>Collection of default lights.</returns>
        public static Light3DCollection CreateDefaultLights()
        {
            // Builds a standalone collection with no owner, using the public properties. The
            // directional light sits at (-25,50,-200), matching the default scheme for a
            // 100x50x100 box. The point light's location is left as the Light3D constructor sets
            // it.
            Light3DCollection lights = new Light3DCollection();
            Light3D directionalLight = new Light3D();
            directionalLight.Enabled = true;
            directionalLight.m_location.X = -25d;
            directionalLight.m_location.Y = DimensionsY;
            directionalLight.m_location.Z = -200d;
            directionalLight.Type = LightType.Directional;
            Light3D pointLight = new Light3D();
            pointLight.AttenuationConstant = 0.5;
            pointLight.AttenuationLinear = 0.001;
            pointLight.AttenuationQuadratic = 0.0003;
            pointLight.Enabled = true;
            pointLight.LocationFromCamera = false;
            pointLight.Type = LightType.PointOfLight;
            lights.Add(directionalLight);
            lights.Add(pointLight);
            return lights;
        }

        #endregion

        #region User Interface Event Handlers

        /// <summary>Mouse wheel scrolled handler.</summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            // Returns false when there is no owner. Zoom settings are read only for View3D and
            // ViewPie3D; any other derived view keeps zooming disabled and never handles the
            // wheel.
            if (m_owner == null) //Invalid chart ref
                return false;

            bool bAllowHandling = false;
            double dMouseScaleFactor = 1;
            if (this is View3D)
            {
                View3D view3D = this as View3D;
                bAllowHandling = view3D.m_zoomPanOptions.m_bAllowZoom;
                dMouseScaleFactor = view3D.m_zoomPanOptions.m_dZoomFactor;
            }
            else if (this is ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D)
            {
                ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D viewPie3d = this as ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D;
                bAllowHandling = viewPie3d.m_zoomPanOptions.m_bAllowZoom;
                dMouseScaleFactor = viewPie3d.m_zoomPanOptions.m_dZoomFactor;
            }

            if (bAllowHandling)
            {
                // Lets derived views clean their dirty object lists before the camera or box
                // changes. The hook is empty here.
                CleanDirtyObjectList(DirtyObjectListMode.All);

                // Delta is cast to int, and only its sign decides the direction. The event counts
                // as handled whenever the delta is non-zero.
                if (ZoomCameraDistance(dMouseScaleFactor, (int)eventArguments.Delta))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// OrthographicLegacy zooms by scaling the box. Other projections change the view distance:
        /// a negative delta multiplies it by the factor and a positive one divides. Example:
        /// distance 200 with factor 1.25 becomes 250 for delta -120 and 160 for delta +120. A zero
        /// delta changes nothing and returns false.
        /// </summary>
        internal bool ZoomCameraDistance(double scaleFactorParam, int zoomDeltaValue)
        {
            bool bReturn = false;
            if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
                bReturn = ZoomByDimensions(scaleFactorParam, zoomDeltaValue);
            else
            {
                if (zoomDeltaValue < 0)
                    m_camera.ViewDistance = m_camera.m_dViewDistance * scaleFactorParam;
                else if (zoomDeltaValue > 0)
                    m_camera.ViewDistance = m_camera.m_dViewDistance / scaleFactorParam;
                if (zoomDeltaValue != 0)
                    bReturn = true;
            }
            return bReturn;
        }

        /// <summary>
        /// A positive direction multiplies width, height and depth, and every View3D rectangle
        /// size, by the factor; a negative one divides them. Example: 100x50x100 with factor 1.25
        /// and a positive direction gives 125x62.5x125. Zero changes nothing and returns false.
        /// </summary>
        private bool ZoomByDimensions(double scaleFactor, int zoomDirection)
        {
            bool bReturn = false;
            if (zoomDirection > 0)
            {
                if (this is View3D)
                {
                    View3D view3D = this as View3D;
                    if (view3D.m_listRectangles != null)
                    {
                        foreach (Rectangle3D rectangle in view3D.m_listRectangles)
                        {
                            rectangle.m_size.SetValues(rectangle.m_size.m_dWidth * scaleFactor, rectangle.m_size.m_dHeight * scaleFactor);
                            // Marks the rectangle's fill to be rebuilt for its new size.
                            rectangle.m_rectangleFillNeesUpdate = true;
                        }
                    }
                }
                m_dimensions.m_dWidth *= scaleFactor;
                m_dimensions.m_dHeight *= scaleFactor;
                // Width and height are written to the fields and then mirrored into the
                // properties; depth goes through its setter.
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_dimensions.m_dWidth);
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_dimensions.m_dHeight);
                m_dimensions.Depth *= scaleFactor;
            }
            else if (zoomDirection < 0)
            {
                if (this is View3D)
                {
                    View3D view3D = this as View3D;
                    if (view3D.m_listRectangles != null)
                    {
                        foreach (Rectangle3D rectangle in view3D.m_listRectangles)
                        {
                            rectangle.m_size.m_dWidth /= scaleFactor;
                            rectangle.m_size.m_dHeight /= scaleFactor;
                            rectangle.m_rectangleFillNeesUpdate = true;
                        }
                    }
                }
                m_dimensions.m_dWidth /= scaleFactor;
                m_dimensions.m_dHeight /= scaleFactor;
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_dimensions.m_dWidth);
                m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_dimensions.m_dHeight);
                m_dimensions.Depth /= scaleFactor;
            }
            // The camera-changed hook runs even when the direction is 0 and nothing was scaled.
            RaiseCameraViewChangedEvent();
            if (zoomDirection != 0)
                bReturn = true;
            return bReturn;
        }

        /// <summary>
        /// Unprojects the screen point at depth 0 and depth 1 inside the margin-area viewport,
        /// using the camera's view-projection matrix. The ray starts at the near point and its
        /// direction is the difference between the far and near points.
        /// </summary>
        internal Ray CreatePickRay(Vector2 screenPoint)
        {
            RectangleRD tRectangle = m_rectfMarginArea;
            Vector3 vPointA = new Vector3(screenPoint.X, screenPoint.Y, 0);
            Vector3 vPointB = new Vector3(screenPoint.X, screenPoint.Y, 1.0f);

            Vector3 vUnprojectedPointA;
            Vector3.Unproject(ref vPointA, tRectangle.Left, tRectangle.Top, tRectangle.Width, tRectangle.Height, 0, 1, ref m_camera.matViewProjection, out vUnprojectedPointA);

            Vector3 vUnprojectedPointB;
            Vector3.Unproject(ref vPointB, tRectangle.Left, tRectangle.Top, tRectangle.Width, tRectangle.Height, 0, 1, ref m_camera.matViewProjection, out vUnprojectedPointB);

            return new Ray(vUnprojectedPointA, vUnprojectedPointB - vUnprojectedPointA);
        }

        #region View interactions

        /// <summary>
        /// Changes the view to fit to given area.
        /// </summary>
        public void ZoomToFit(ZoomArea3D area = ZoomArea3D.DataAndLabelsArea)
        {
            // Only DataAndLabelsArea is implemented. Any other area writes a diagnostic line and
            // reports a missing-implementation warning, leaving the view unchanged.
            if (area == ZoomArea3D.DataAndLabelsArea)
                ZoomToDataAndLabels();
            else
            {
                ElvaRo.WPF.ChartingMVVM.Debug.DiagnosticOutputs.WriteZoomToFit3D(StringTable.Get(44579));

                HandleChartMessage(
                    MessageSeverity.Warning,
                    MessageType.MissingImplementation,
                    StringTable.Get(44566),
                    null,
                    false,
                    null,
                    null
                    );
            }
        }

        private void ZoomToDataAndLabels()
        {
            // Stops if the camera reference is invalid. Both orthographic projections share one
            // fitting routine, perspective has its own, and any other projection only reports a
            // warning.
            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            ProjectionType projection = m_camera.m_eProjection;
            switch (projection)
            {
                case ProjectionType.Orthographic:
                case ProjectionType.OrthographicLegacy:
                    ZoomToFitOrthographic();
                    break;
                case ProjectionType.Perspective:
                    ZoomToFitPerspective();
                    break;
                default:
                    HandleChartMessage(MessageSeverity.Warning, MessageType.MissingImplementation, StringTable.Get(44725), null, false, null, null);
                    ElvaRo.WPF.ChartingMVVM.Debug.DiagnosticOutputs.WriteZoomToFit3D(StringTable.Get(44725));
                    break;
            }
        }

        /// <summary>
        /// Gets points from GetZoomToFitPoints, which is empty in this class. No points gives an
        /// empty array and false, which makes both fitting routines warn and leave the camera
        /// alone. Otherwise the distances come back in the same order as the directions.
        /// </summary>
        private bool TryCalcHitDistances(Vector3[] directions, out float[] tHitDistances)
        {
            List<Vector3> points = GetZoomToFitPoints();
            if (points.Count == 0)
            {
                tHitDistances = new float[0];
                return false;
            }

            float[] result = MathRoutines.GetMaxDistancesToVectors(directions, points);

            tHitDistances = result;
            return true;
        }

        private void ZoomToFitOrthographic()
        {

            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            SharpDX.Matrix viewMtx = m_camera.matView;
            // In a SharpDX view matrix, Column1 to Column3 hold the camera's right, up and forward
            // directions in world space.
            var cameraXAxisVector = viewMtx.Column1.ToNormalVector3();
            var cameraYAxisVector = viewMtx.Column2.ToNormalVector3();
            var cameraZAxisVector = viewMtx.Column3.ToNormalVector3();

            // The four normals point left, up, right and down in camera space.
            // TryCalcHitDistances returns the distances in the same order, so distances[0] +
            // distances[2] is the width and distances[1] + distances[3] is the height of the area
            // to fit.
            SharpDX.Vector3[] normals = new SharpDX.Vector3[] { -cameraXAxisVector, cameraYAxisVector, cameraXAxisVector, -cameraYAxisVector };

            // The current target, used to keep the look point's depth along the forward axis.
            SharpDX.Vector3 camTarget = m_camera.m_target.ToVector3();

            float[] distances;
            // Without points to fit, a warning is raised and the camera is not moved.
            if (!TryCalcHitDistances(normals, out distances))
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, StringTable.Get(53572), null, false, null, null); // hidden text id
                return;
            }

            ElvaRo.WPF.ChartingMVVM.Debug.Assert.AreEqual(distances.Length, 4, StringTable.Get(53249));
            SharpDX.Vector3[] edgeVectors = new SharpDX.Vector3[4];
            for (int i = 0; i < 4; i++)
            {
                edgeVectors[i] = normals[i] * distances[i];
            }

            // Width is the left plus right extent and height is up plus down. Example: extents 30
            // left, 20 up, 50 right and 10 down give an area of 80 x 30.
            var currentArea = new ElvaRo.RenderingDefinitions.PointFloat(distances[0] + distances[2], distances[1] + distances[3]);

            //Applying margin scaling to non-custom offsets
            var offsetScale = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);

            // With zoom padding, the area grows by the ratio of the margin area to the zoom pad
            // area. The centre is then shifted by the growth times the share of Right and Top
            // padding in the padding size. Without padding, the offset stays zero.
            var zoomPadding = GetZoomPadding();
            var zoomPadSize = zoomPadding.SizeAsRDPF();

            if (zoomPadSize.Y > 0 || zoomPadSize.X > 0)
            {
                var initialSize = currentArea;

                // Dividing by pad/margin is the same as multiplying by margin/pad. Example: margin
                // 800x400 and pad 640x320 turn 80 x 30 into 100 x 37.5.
                currentArea /= m_rectZoomPadArea.SizeToPF() / m_rectfMarginArea.SizeToPF();

                var ratio = new ElvaRo.RenderingDefinitions.PointFloat(zoomPadSize.X == 0 ? 0 : (float)zoomPadding.Right / zoomPadSize.X, zoomPadSize.Y == 0 ? 0 : (float)zoomPadding.Top / zoomPadSize.Y);
                offsetScale = (currentArea - initialSize) * ratio;
            }

            // distances[2] - width/2 equals (distances[2] - distances[0]) / 2, the midpoint of the
            // left and right extents. Example: right 50 and left 30 put the centre 10 units along
            // the right axis; up 20 and down 10 put it 5 units up.
            var vLCameraCoordinate = cameraXAxisVector * (distances[2] - (currentArea.X / 2) + offsetScale.X);
            var vUCameraCoordinate = cameraYAxisVector * (distances[1] - (currentArea.Y / 2) + offsetScale.Y);

            // Converts the required view area into a camera distance. The camera is then placed
            // that far back along the negative forward axis from the new look point, so its
            // viewing direction is unchanged.
            float sideCamDistance = m_camera.OrthographicViewAreaToDistance(new SizeFloat(currentArea.X, currentArea.Y));

            // The look point combines the sideways centre with the target's component along the
            // forward axis, so the target depth is kept.
            var newLook = (vLCameraCoordinate + vUCameraCoordinate + camTarget.ProjectTo(cameraZAxisVector));
            var newPos = newLook + (cameraZAxisVector * -sideCamDistance);

            m_camera.SetCameraLocation(newPos, newLook);

            // Legacy orthographic also rescales the box, so the fitted area reaches a 200 x 200
            // size grown to the margin area's aspect ratio. The smaller of the two scale ratios is
            // used, so both directions fit. Example: area 80 x 30 against 200 x 200 gives ratios
            // 2.5 and 6.67, and the box grows by 2.5.
            if (m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                var aspectRatio = m_rectfMarginArea.GetAspectRatio();
                var targetSize = new ElvaRo.RenderingDefinitions.PointFloat(200, 200);
                MathRoutines.GrowAreaByAspectRatio(ref targetSize, aspectRatio);
                var scaling = targetSize / currentArea;
                float adjustScaling = Math.Min(scaling.X, scaling.Y);
                ZoomByDimensions(adjustScaling, adjustScaling > 0 ? 1 : -1);
            }
        }

        private void ZoomToFitPerspective()
        {
            if (CheckIfInvalidRefAndComplain(m_camera))
                return;

            // For a perspective matrix M11 = 1/tan(fovX/2), so the field of view is 2*atan(1/M11).
            // Example: M22 = 1 gives a vertical field of view of 90°.
            float fHorizontalFov = (float)(2d * Math.Atan(1f / m_camera.matProjection.M11));
            float fVerticalFov = (float)(2d * Math.Atan(1f / m_camera.matProjection.M22));

            // The Vector4 columns are cast to Vector3 by dropping the fourth component, giving the
            // camera's forward, up and right directions.
            Vector3 vForward = (Vector3)m_camera.matView.Column3;
            Vector3 vUp = (Vector3)m_camera.matView.Column2;
            Vector3 vRight = (Vector3)m_camera.matView.Column1;

            // Rotating the forward direction by half the field of view about the up or right axis
            // gives the four edge directions of the view frustum.
            Quaternion qLeft = Quaternion.RotationAxis(vUp, -fHorizontalFov / 2f);
            Quaternion qRight = Quaternion.RotationAxis(vUp, fHorizontalFov / 2f);
            Quaternion qTop = Quaternion.RotationAxis(vRight, -fVerticalFov / 2f);
            Quaternion qBottom = Quaternion.RotationAxis(vRight, fVerticalFov / 2f);

            // Normals of the frustum side planes
            Vector3 vNormalLeft = Vector3.Cross(Vector3.Normalize(Vector3.Transform(vForward, qLeft)), vUp);
            // Each cross product of an edge direction with up or right, signs chosen per side,
            // gives a normal perpendicular to one side plane of the frustum.
            Vector3 vDirRight = Vector3.Normalize(Vector3.Transform(vForward, qRight));
            Vector3 vNormalRight = Vector3.Cross(vDirRight, -vUp);
            Vector3 vDirTop = Vector3.Normalize(Vector3.Transform(vForward, qTop));
            Vector3 vNormalTop = Vector3.Cross(vDirTop, vRight);
            Vector3 vNormalBottom = Vector3.Cross(Vector3.Normalize(Vector3.Transform(vForward, qBottom)), -vRight);

            float[] result;
            // Distances come back in the order left, top, right, bottom, matching the order of the
            // normals passed in.
            if (!TryCalcHitDistances(new Vector3[] { vNormalLeft, vNormalTop, vNormalRight, vNormalBottom }, out result))
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.CantCompleteOperation, StringTable.Get(53417), null, false, null, null);
                return;
            }

            float fDistLeft = result[0];
            float fDistTop = result[1];
            float fDistRight = result[2];
            float fDistBottom = result[3];

            Vector3 vTarget = m_camera.m_target.ToVector3();

            Vector3 vPointRight, vPointLeft, vPointTop, vPointBottom;
            // With zoom padding, each extreme point is moved on screen by its side's padding in
            // pixels. It is then brought back to the plane through the point that faces forward,
            // so the fit leaves that many pixels free.
            Thickness zoomPadding = GetZoomPadding();
            ElvaRo.RenderingDefinitions.PointFloat zoomMarginsF = zoomPadding.SizeAsRDPF();
            if (zoomMarginsF.X > 0 || zoomMarginsF.Y > 0)
            {
                vPointRight = OffsetPointOnScreen(vNormalRight * fDistRight, vForward, new Vector2((float)zoomPadding.Right, 0f));
                vPointLeft = OffsetPointOnScreen(vNormalLeft * fDistLeft, vForward, new Vector2(-(float)zoomPadding.Left, 0f));
                vPointTop = OffsetPointOnScreen(vNormalTop * fDistTop, vForward, new Vector2(0f, -(float)zoomPadding.Top));
                vPointBottom = OffsetPointOnScreen(vNormalBottom * fDistBottom, vForward, new Vector2(0f, (float)zoomPadding.Bottom));
            }
            else
            {
                // Without padding, the extreme points are the side normals scaled by their
                // distances.
                vPointRight = vNormalRight * fDistRight;
                vPointLeft = vNormalLeft * fDistLeft;
                vPointTop = vNormalTop * fDistTop;
                vPointBottom = vNormalBottom * fDistBottom;
            }

            float fHorizontalParam, fVerticalParam;
            // Two candidate camera positions: one from the left and right planes, one from the top
            // and bottom planes.
            Vector3 vHorizontalIntersection = MathRoutines.VectorPlaneIntersection(-vDirRight, vPointRight, vNormalLeft, vPointLeft, out fHorizontalParam);
            Vector3 vVerticalIntersection = MathRoutines.VectorPlaneIntersection(-vDirTop, vPointTop, vNormalBottom, vPointBottom, out fVerticalParam);

            Vector3 vCorrection, vNewPosition;
            // Keeps the candidate farther from the world origin, comparing squared lengths, which
            // order the same as lengths. It then takes over the other candidate's offset along up
            // or right, so the final position combines both fits.
            if (vHorizontalIntersection.LengthSquared() > vVerticalIntersection.LengthSquared())
            {
                vCorrection = Vector3.Dot(vVerticalIntersection - vHorizontalIntersection, Vector3.Normalize(vUp)) * vUp;
                vNewPosition = vHorizontalIntersection + vCorrection;
            }
            else
            {
                vCorrection = Vector3.Dot(vHorizontalIntersection - vVerticalIntersection, Vector3.Normalize(vRight)) * vRight;
                vNewPosition = vVerticalIntersection + vCorrection;
            }

            float fTargetParam;
            // The new target is where the forward line from the new position meets the plane
            // through the old target that faces forward, which keeps the target's depth.
            Vector3 vNewTarget = MathRoutines.VectorPlaneIntersection(vForward, vNewPosition, vForward, vTarget, out fTargetParam);
            m_camera.SetCameraLocation(vNewPosition, vNewTarget, new Vector3());
        }

        /// <summary>
        /// Projects the point to pixels, adds the pixel offset, casts a pick ray through the
        /// result, and returns where that ray meets the plane through the original point with the
        /// given normal.
        /// </summary>
        private Vector3 OffsetPointOnScreen(Vector3 point, Vector3 planeNormal, Vector2 screenOffset)
        {
            Vector2 vScreenPoint = Convert3DWorldCoordToScreenCoordVector(point, false) + screenOffset;
            Ray ray = CreatePickRay(vScreenPoint);
            Vector3 vIntersection;
            Plane plane = new Plane(point, planeNormal);
            ray.Intersects(ref plane, out vIntersection);
            return vIntersection;
        }

        #endregion

        // The chart forwards key presses to the 3D and pie views with this.
        internal void KeyStateChanged(ElvaRo.Common.InternalEnums.CommonKey keyCode, ElvaRo.Common.InternalEnums.ModKeys modifiers, ElvaRo.Common.InternalEnums.KeyEventType eventType)
        {
            // Keys are ignored during rotation. Only Shift alone with Up or Down does anything,
            // moving the selected annotation's target Z by +1 or -1. The event type is not
            // examined.
            if (m_bRotationInProgress)
                return;

            if (modifiers == ElvaRo.Common.InternalEnums.ModKeys.Shift)
            {
                if (keyCode == ElvaRo.Common.InternalEnums.CommonKey.Up)
                {
                    AdjustSelectedAnnotationTargetZ(1);
                }
                else if (keyCode == ElvaRo.Common.InternalEnums.CommonKey.Down)
                {
                    AdjustSelectedAnnotationTargetZ(-1);
                }
            }
        }

        /// <summary>
        /// Acts only in a View3D, and only on a moused 3D annotation that keeps its current state
        /// and is hovered or selected. The change is then reported through ChildPropertyChanged
        /// with flags 0 and an empty property name.
        /// </summary>
        protected void AdjustSelectedAnnotationTargetZ(int zChange)
        {
            if (m_activeMousedObject != null && m_activeMousedObject is Annotation3DBase && this is View3D)
            {
                Annotation3DBase anno = m_activeMousedObject as Annotation3DBase;
                if (anno.m_bKeepCurrentState)
                {
                    if (anno.m_interactionState == UserInteractiveObject.InteractionState.IdleOver || anno.m_interactionState == UserInteractiveObject.InteractionState.Selected)
                    {
                        anno.AdjustSelectedAnnotationTargetZ(zChange);
                        ChildPropertyChanged(anno, anno, 0, "");
                    }
                }
            }
        }

        /// <summary>Raised when camera is changed</summary>
        protected virtual void RaiseCameraViewChangedEvent()
        {
        }

        /// <summary>Raised when dimensions are changed</summary>
        protected virtual void RaiseDimensionsChangedEvent()
        {
        }

        // The virtual that ViewPie3D overrides.
        internal virtual void FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason reason = ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged)
        {}

        /// <summary>
        /// Empty here. WheelScrolled and UserInteractiveDeviceMoved call it before changing the
        /// view, so derived views can flush pending changes.
        /// </summary>
        internal virtual void CleanDirtyObjectList(DirtyObjectListMode mode = DirtyObjectListMode.All)
        {
        }

        /// <summary>
        /// Uses |= rather than ||, so every light, the box and the camera are re-parented even
        /// after an earlier one reports a change. Returns true if any owner changed.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            bool bChanged = base.SetSubNodeOwners(parent);
            if (m_listLights != null)
            {
                foreach (Light3D light in m_listLights)
                    bChanged |= light.SetSubNodeOwners(this);
            }
            if (m_dimensions != null)
                bChanged |= m_dimensions.SetSubNodeOwners(this);
            if (m_camera != null)
                bChanged |= m_camera.SetSubNodeOwners(this);
            return bChanged;
        }

        internal override void ChildPropertyChanged(object sender, object source, uint flags, string propertyName)
        {
            // The base is given this view as sender, not the original sender. The checks below
            // still use the original sender and source.
            base.ChildPropertyChanged(this, source, flags, propertyName);
            // Camera changes are recognised by the sender's type and dimension changes by source
            // identity. Both drop the sorted cache and set sorting dirty, and one event can
            // trigger both blocks.
            if (sender is Camera3D)
            {
                m_sortedObjectsCache = null;
                m_bSortingDirtyInternal = true;
                RaiseCameraViewChangedEvent();
            }
            if (source == m_dimensions)
            {
                m_sortedObjectsCache = null;
                m_bSortingDirtyInternal = true;
                RaiseDimensionsChangedEvent();
            }
        }

        /// <summary>
        /// Snapshots the camera before a drag. PanCamera adds each delta to the saved target, so
        /// moves are measured from the start of the drag instead of adding up. The camera must not
        /// be null.
        /// </summary>
        internal virtual void StartPanZoom(int x, int y, UserInteractiveDeviceButtonAction3D action)
        {
            m_userInteractiveDeviceAction = action;
            m_userInteractiveDeviceActionStart = action;
            m_userInteractiveDeviceLastPositionForTouch = new PointInt(x, y);
            // The target is copied component by component into a float vector, so later changes to
            // the camera target do not affect the snapshot.
            m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
            m_vPanZoomStartCamLocation = m_camera.relativeViewPos;
            // The saved view and projection matrices are multiplied together to unproject both
            // drag positions, so every step uses the view as it was at the start.
            m_matPanZoomStartCamRotation = m_camera.matView;
            m_matPanZoomStartProjection = m_camera.matProjection;
        }

        /// <summary>
        /// Returns the rotation sensitivity of zoom and pan options.
        /// </summary>
        protected double GetRotationSensitivity()
        {
            // Falls back to 1 when the view has no zoom and pan options.
            ZoomPanOptions3DBase options = GetZoomPanOptions();
            if (options != null)
                return options.m_dRotationSensitivity;
            return 1d;
        }

        /// <summary>
        /// Converts the client height into 360 degrees, then into radians, and scales by
        /// sensitivity. Example: height 400 and sensitivity 2 give 360/400*2 = 1.8° per pixel,
        /// about 0.0314 rad. Without an owner, a fixed rate is returned.
        /// </summary>
        private double GetRotationRate()
        {
            if (OwnerChart != null)
                return 360d / OwnerChart.m_iClientSizeH * GetRotationSensitivity() * Math.PI / 180d;
            return 0.007853981633974483;
        }

        /// <summary>
        /// Returns the pan sensitivity of zoom and pan options.
        /// </summary>
        protected double GetPanSensitivity()
        {
            // Falls back to 1 when there are no options. Perspective panning divides the delta by
            // 2 after applying this value.
            ZoomPanOptions3DBase options = GetZoomPanOptions();
            if (options != null)
                return options.m_dPanSensitivity;
            return 1d;
        }

        /// <summary>
        /// Checks whether the given position is over the graph.
        /// </summary>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // The whole client area counts as over the graph, margins included, with both edges
            // inclusive.
            if (m_owner == null)
                return false;
            return 0d <= coord.X && coord.X <= OwnerChart.m_iClientSizeW && 0d <= coord.Y && coord.Y <= OwnerChart.m_iClientSizeH;
        }

        /// <summary>
        /// Device button double clicked handler.
        /// </summary>
        protected override bool DeviceButtonDoubleClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base gets the first chance. Only an unhandled primary-button double click with
            // the ZoomToDataAndLabelsArea option triggers zoom-to-fit.
            if (chart == null)
                return false;
            bool bHandled = base.DeviceButtonDoubleClicked(eventArguments, eventType, chart);
            if (!bHandled && eventArguments.IsAnyButtonDown(UserInteractiveDeviceButton.Primary))
            {
                ZoomPanOptions3DBase options = GetZoomPanOptions();
                if (options != null && options.m_leftDoubleClickAction == DoubleClickAction3D.ZoomToDataAndLabelsArea)
                {
                    ZoomToFit(ZoomArea3D.DataAndLabelsArea);
                    bHandled = true;
                }
            }
            return bHandled;
        }

        /// <summary>
        /// Device moved handler.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base result is not used. Positions come from the owner and are truncated to
            // whole pixels.
            base.UserInteractiveDeviceMoved(eventArguments, eventType, chart);
            Double2 devicePosition = OwnerChart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)devicePosition.X;
            int y = (int)devicePosition.Y;
            // A move to the same coordinate counts as handled and does nothing more.
            if (MoveOnSameCoordinate(x, y))
                return true;

            // During rotation, the chart's current pointer coordinate scaled by the rotation rate
            // goes to the camera, and the last position is updated for the next move.
            if (m_bRotationInProgress)
            {
                m_camera.SetHoriz_TargetCoordinateAfterDrag(chart.m_d2UserInteractiveDeviceEventCoord * GetRotationRate(), eventArguments.PointerId);
                m_userInteractiveDeviceLastPositionForTouch.X = x;
                m_userInteractiveDeviceLastPositionForTouch.Y = y;
                return true;
            }

            // During a pan or zoom, dirty lists are cleaned first and the move is then applied
            // against the snapshot from StartPanZoom.
            if (m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)
            {
                CleanDirtyObjectList(DirtyObjectListMode.All);
                HandlePanZoomMove(x, y);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The graph area is the client size minus margins, the same area the screen conversion
        /// uses.
        /// </summary>
        internal void HandlePanZoomMove(int x, int y)
        {
            Vector3 vCurrent = new Vector3();
            float fLeft = m_iMarginLeft;
            float fTop = m_iMarginTop;
            float fWidth = OwnerChart.m_iClientSizeW - fLeft - m_iMarginRight;
            float fHeight = OwnerChart.m_iClientSizeH - fTop - m_iMarginBottom;

            if (m_camera.m_eProjection == ProjectionType.Orthographic || m_camera.m_eProjection == ProjectionType.OrthographicLegacy)
            {
                // Unprojects the start and current pixels at depth 0 through the saved
                // view-projection. The delta is negated, so the target moves against the drag and
                // the scene follows the pointer.
                Vector3 vStart = Vector3.Unproject(new Vector3(m_userInteractiveDeviceLastPositionForTouch.X, m_userInteractiveDeviceLastPositionForTouch.Y, 0f), fLeft, fTop, fWidth, fHeight, 0f, 1f, m_matPanZoomStartCamRotation * m_matPanZoomStartProjection);
                vCurrent = Vector3.Unproject(new Vector3(x, y, 0f), fLeft, fTop, fWidth, fHeight, 0f, 1f, m_matPanZoomStartCamRotation * m_matPanZoomStartProjection);
                if (m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None)
                {
                    Vector3 vDelta = vCurrent - vStart;
                    vDelta *= -1f;
                    if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.Pan || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
                        || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                    {
                        PanCamera(vDelta, x, y);
                        return;
                    }
                    // All zoom actions go to ZoomCamera, which is empty here and overridden in
                    // derived views.
                    if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXY || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXZ
                        || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomYZ || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomX
                        || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomY || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
                    {
                        ZoomCamera(x, y);
                        return;
                    }
                }
            }
            else if (m_camera.m_eProjection == ProjectionType.Perspective)
            {
                if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.Pan || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXY
                    || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryXZ || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.PanPrimaryYZ)
                {
                    // Pixels are mapped into the -1..1 range of the graph size. Example: width 800
                    // and x = 600 give 0.5; height 400 and y = 100 give 0.5. The delta is scaled
                    // by pan sensitivity and halved, and it is not negated, unlike the
                    // orthographic case.
                    float fStartX = 2f * m_userInteractiveDeviceLastPositionForTouch.X / fWidth - 1f;
                    float fStartY = -2f * m_userInteractiveDeviceLastPositionForTouch.Y / fHeight + 1f;
                    Vector3 vStart = Vector3.Unproject(new Vector3(fStartX, fStartY, 0f), m_userInteractiveDeviceLastPositionForTouch.X, m_userInteractiveDeviceLastPositionForTouch.Y, 1f, 1f, 0f, 1f, m_matPanZoomStartCamRotation * m_matPanZoomStartProjection);
                    float fCurrentX = 2f * x / fWidth - 1f;
                    float fCurrentY = -2f * y / fHeight + 1f;
                    vCurrent = Vector3.Unproject(new Vector3(fCurrentX, fCurrentY, 0f), x, y, 1f, 1f, 0f, 1f, m_matPanZoomStartCamRotation * m_matPanZoomStartProjection);
                    Vector3 vDelta = (vCurrent - vStart) * (float)GetPanSensitivity() / 2f;
                    PanCamera(vDelta, x, y);
                    return;
                }
                if (m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXY || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomXZ
                    || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomYZ || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomX
                    || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomY || m_userInteractiveDeviceAction == UserInteractiveDeviceButtonAction3D.ZoomZ)
                {
                    ZoomCamera(x, y);
                    return;
                }
            }
            else
            {
                // Any projection other than orthographic, legacy orthographic or perspective
                // throws.
                throw new ChartException(this, MessageType.MissingImplementation, StringTable.Get(54161), true);
            }
        }

        private Vector3 GetDominantAxisVector(Vector3 vector)
        {
            Vector3 result;
            if (vector.X > vector.Y && vector.X > vector.Z)
                result = Vector3.UnitX * vector.X;
            else if (vector.Y > vector.X && vector.Y > vector.Z)
                result = Vector3.UnitY * vector.Y;
            else
                result = Vector3.UnitZ * vector.Z;
            return result;
        }

        /// <summary>
        /// Sets the camera target to the start target plus the delta. The camera location is not
        /// changed here.
        /// </summary>
        internal virtual void PanCamera(Vector3 delta, int x, int y)
        {
            Vector3 vNewTarget = m_vPanZoomStartCamTarget + delta;
            m_camera.m_target.m_dX = vNewTarget.X;
            m_camera.m_target.m_dY = vNewTarget.Y;
            m_camera.m_target.Z = vNewTarget.Z;
        }

        internal virtual void ZoomCamera(int x, int y)
        {
        }

        /// <summary>
        /// Type checks run in order and the first match wins; each matched object gets the shared
        /// pick ray and context. Unrecognised objects go to the base handler with false.
        /// </summary>
        internal virtual bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, UserInteractiveObject interactiveObject, ElvaRo.Common.InternalEnums.PositionOverStatus context)
        {
            bool bHandled = false;
            if (interactiveObject is Axis3DBase)
                (interactiveObject as Axis3DBase).HandleUserInteraction(eventArguments, eventType, m_pickRay, context);
            else if (interactiveObject is WallBase)
                (interactiveObject as WallBase).ScreenPositionOverTest(eventArguments, eventType, m_pickRay, context);
            else if (interactiveObject is SeriesBase3D)
                (interactiveObject as SeriesBase3D).ProcessUserInteraction(eventArguments, eventType, m_pickRay, context);
            else if (interactiveObject is MeshModel)
                (interactiveObject as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, context);
            else if (interactiveObject is VolumeModel)
                (interactiveObject as VolumeModel).MoveModel(eventArguments, eventType, m_pickRay, context);
            else if (interactiveObject is Rectangle3D)
                (interactiveObject as Rectangle3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, context);
            else if (interactiveObject is Polygon3D)
                (interactiveObject as Polygon3D).mtyxw(eventArguments, eventType, m_pickRay, context);
            else
                return base.HandleDeviceMoveAction(eventArguments, false, interactiveObject);

            // Hovered, dragged, resized, rotated, selecting and selected states all count as
            // handled. Drag, resize and rotate also request a redraw of the object.
            if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver
                || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Drag
                || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Resize
                || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Rotate
                || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selecting
                || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting
                || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting
                || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Drag
                    || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Resize
                    || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Rotate)
                {
                    interactiveObject.m_bRefreshDraw = true;
                }
                bHandled = true;
            }
            else if (interactiveObject.m_bMouseIsOver)
            {
                bHandled = true;
            }

            // The first handled object becomes the moused object only if none is set yet, so an
            // earlier hit is not replaced.
            if (bHandled && m_mousedObject.Item == null)
                m_mousedObject.Item = interactiveObject;

            return bHandled;
        }

        /// <summary>
        /// A view is active while any pan or zoom action is set or a rotation is in progress.
        /// </summary>
        internal override bool IsViewActive()
        {
            return m_userInteractiveDeviceAction != UserInteractiveDeviceButtonAction3D.None || m_bRotationInProgress;
        }

        /// <summary>
        /// No series in this class. Derived views return their own, and the capacity of 10 only
        /// pre-sizes the empty list.
        /// </summary>
        internal virtual List<SeriesBase3D> GetAllSeries()
        {
            return new List<SeriesBase3D>(10);
        }

        /// <summary>
        /// No points in this class, so zoom-to-fit warns and does nothing unless a derived view
        /// supplies points.
        /// </summary>
        internal virtual List<Vector3> GetZoomToFitPoints()
        {
            return new List<Vector3>();
        }

        /// <summary>
        /// Calculates the effects of the margins.
        /// </summary>
        protected override void CalcMarginEffects()
        {
            // The pad area is the view minus margins and zoom padding. Example: view 1000x600 with
            // margins 50 and padding 20 on every side gives (70,70) and size 860x460. Without
            // options it stays empty, which makes CalcCameraProjectionScaling skip its work.
            base.CalcMarginEffects();
            m_rectZoomPadArea = default(RectangleRD);
            ZoomPanOptions3DBase options = GetZoomPanOptions();
            if (options != null)
            {
                m_rectZoomPadArea = new RectangleRD(
                    (float)(m_margins.Left + options.m_ppZoomPadding.Left),
                    (float)(m_margins.Top + options.m_ppZoomPadding.Top),
                    (float)(ViewSize.X - m_margins.Right - m_margins.Left - options.m_ppZoomPadding.Left - options.m_ppZoomPadding.Right),
                    (float)(ViewSize.Y - m_margins.Bottom - m_margins.Top - options.m_ppZoomPadding.Top - options.m_ppZoomPadding.Bottom));
            }
        }

        /// <summary>
        /// Returns the zoom padding.
        /// </summary>
        protected override Thickness GetZoomPadding()
        {
            // A zero Thickness when the view has no options, so the fitting routines apply no
            // padding.
            ZoomPanOptions3DBase options = GetZoomPanOptions();
            if (options == null)
                return default(Thickness);
            return options.m_ppZoomPadding;
        }

        #endregion

        #endregion

        #region Serialization

        /// <summary>
        /// Method which is called when this instance is deserialized.
        /// </summary>
        /// <param name="context">Serialization context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            //Add missing objects if not deserialized.
            m_bSortingDirty = true;
            // Rebuilds state that is not serialized: sorting flags, pointer state, the pan or zoom
            // action and all three materials. Dimensions, camera and lights are serialized and are
            // not rebuilt here.
            m_bSortingDirtySortElements = true;
            m_userInteractiveDeviceLastPositionForTouch = new PointInt();
            m_userInteractiveDeviceActionStart = UserInteractiveDeviceButtonAction3D.None;
            m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;
            // The default material is created here with no colours set.
            m_materialDefault = new RenderingEngineBase.Material();
            m_materialSpecular = new RenderingEngineBase.Material();
            m_materialSpecular.m_ambientColor = ColorRD.FromArgb(0);
            m_materialSpecular.m_emissiveColor = ColorRD.FromArgb(0);
            m_materialSpecular.m_diffuseColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialSpecular.m_specularColor = ColorRD.FromArgb(255, 255, 255, 255);
            m_materialSpecular.m_fSpecularPower = 1f;
            // The diffuse material gets the same single setting as in Init.
            m_materialDiffuse = new RenderingEngineBase.Material();
            m_materialDiffuse.m_diffuseColor = ColorRD.White;
        }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Identifies the Dimensions dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the Dimensions dependency property.
        /// </returns>
        public static readonly DependencyProperty DimensionsProperty = DependencyProperty.Register(
            StringTable.Get(53808), typeof(SizeDoubleXYZ), typeof(View3DBase),
            new PropertyMetadata(null, DimensionsPropertyChangedCallback));

        /// <summary>
        /// Identifies the Border dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the Border dependency property.
        /// </returns>
        public static readonly DependencyProperty BorderProperty = DependencyProperty.Register(
            StringTable.Get(53771), typeof(ThinBorder), typeof(View3DBase),
            new PropertyMetadata(null, BorderPropertyChangedCallback));

        /// <summary>
        /// Identifies the Camera dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the Camera dependency property.
        /// </returns>
        public static readonly DependencyProperty CameraProperty = DependencyProperty.Register(
            StringTable.Get(53762), typeof(Camera3D), typeof(View3DBase),
            new PropertyMetadata(null, CameraPropertyChangedCallback));

        /// <summary>
        /// Identifies the AutoSizeMargins dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the AutoSizeMargins dependency property.
        /// </returns>
        public static readonly DependencyProperty AutoSizeMarginsProperty = DependencyProperty.Register(
            StringTable.Get(53785), typeof(bool), typeof(View3DBase),
            new PropertyMetadata(false, AutoSizeMarginsPropertyChangedCallback));

        /// <summary>
        /// The identity check stops the Create methods, which set the field before SetCurrentValue,
        /// from running SetDimensions a second time. A real change invalidates with dirtiness 1024.
        /// </summary>
        internal static void DimensionsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view3DBase = (View3DBase)d;
            SizeDoubleXYZ newValue = (SizeDoubleXYZ)e.NewValue;
            if (view3DBase.m_dimensions == newValue)
                return;
            view3DBase.SetDimensions(newValue);
            view3DBase.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Same identity check as for dimensions. A real change swaps the border through
        /// SetMarginBorder and invalidates with 1024.
        /// </summary>
        internal static void BorderPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view3DBase = (View3DBase)d;
            ThinBorder newValue = (ThinBorder)e.NewValue;
            if (view3DBase.m_tbMarginBorder == newValue)
                return;
            view3DBase.SetMarginBorder(newValue);
            view3DBase.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// A real change goes through SetCamera and invalidates with dirtiness 0.
        /// </summary>
        internal static void CameraPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view3DBase = (View3DBase)d;
            Camera3D newValue = (Camera3D)e.NewValue;
            if (view3DBase.m_camera == newValue)
                return;
            view3DBase.SetCamera((Camera3D)e.NewValue);
            view3DBase.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Always invalidates the chart, with dirtiness 0 when the flag is unchanged and 1024 after
        /// HandleMarginsChanged has run for a new value.
        /// </summary>
        private static void AutoSizeMarginsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3DBase view3DBase = (View3DBase)d;
            bool newValue = (bool)e.NewValue;
            uint dirtiness = 0u;
            if (newValue != view3DBase.m_bAutoSizeMargins)
            {
                view3DBase.m_bAutoSizeMargins = newValue;
                view3DBase.HandleMarginsChanged();
                dirtiness = 1024u;
            }
            view3DBase.InvalidateChart(dirtiness, null);
        }

        #endregion
    }
}

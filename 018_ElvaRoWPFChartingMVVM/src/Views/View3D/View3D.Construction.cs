/*
 * Builds the default contents of a 3D chart view and tears them down again. The constructor
 * creates six axes, bar and orientation-arrow options, six walls, a legend box, zoom and pan
 * options, a frame box and a data cursor, then assigns eleven new, empty content collections. Each
 * init helper writes the backing m_ field first and then mirrors it into the matching dependency
 * property with SetCurrentValue, so field and property start out referring to the same instance.
 * Dispose releases owned objects only when disposing is true, but always clears the references and
 * releases the data cursor state before calling the base class. The Validate methods swap in a
 * replacement axis and dispose the old one; when null is assigned they recreate a default axis.
 */
using System;
using System.Collections.Generic;
using SharpDX;
using System.Windows;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region --- private fields ---
        #region for constructor
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        internal List<WallBase> _listWalls = new List<WallBase>();
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        internal List<WallBase> _listWallsTemp = new List<WallBase>();
        /// <summary>This is fully private.</summary>
        private int m_listPreviousSeriesCount = 0;
        /// <summary>This is fully private.</summary>
        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
        /// <summary>This is fully private.</summary>
        internal AxisX3D m_XAxisPrimary3D;
        /// <summary>This is fully private.</summary>
        internal AxisX3D m_XAxisSecondary3D;
        /// <summary>This is fully private.</summary>
        internal AxisY3D m_YAxisPrimary3D;
        /// <summary>This is fully private.</summary>
        internal AxisY3D m_YAxisSecondary3D;
        /// <summary>This is fully private.</summary>
        internal AxisZ3D m_ZAxisPrimary3D;
        /// <summary>This is fully private.</summary>
        internal AxisZ3D m_ZAxisSecondary3D;
        /// <summary>This is fully private.</summary>
        internal WallYZ m_wallLeft;
        /// <summary>This is fully private.</summary>
        internal WallYZ m_wallRight;
        /// <summary>This is fully private.</summary>
        internal WallXY m_wallBack;
        /// <summary>This is fully private.</summary>
        internal WallXY m_wallFront;
        /// <summary>This is fully private.</summary>
        internal WallXZ m_wallTop;
        /// <summary>This is fully private.</summary>
        internal WallXZ m_wallBottom;
        /// <summary>This is fully private.</summary>
        internal bool m_bUseFlatShading = false;
        /// <summary>This is fully private.</summary>
        internal bool m_bClipDrawingOnAxesRange = false;
        /// <summary>This is fully private.</summary>
        internal OrientationArrowsOptions3D m_orientationArrowsOptions;
        /// <summary>This is fully private.</summary>
        internal BarViewOptions3D m_barViewOptions;
        /// <summary>This is fully private.</summary>
        internal LegendBox3D m_legendBox3D = null;
        /// <summary>This is fully private.</summary>
        internal ZoomPanOptions3D m_zoomPanOptions;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private PointDouble3D _lastMouseDownPosition = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        /// <summary>This is fully private.</summary>
        private FrameBox m_frameBoxInt = new FrameBox();
        /// <summary>This is fully private.</summary>
        internal SurfaceMeshSeries3DCollection m_listSurfaceMeshSeries3D = new SurfaceMeshSeries3DCollection();
        /// <summary>This is fully private.</summary>
        internal SurfaceGridSeries3DCollection m_listSurfaceGridSeries3D = new SurfaceGridSeries3DCollection();
        /// <summary>This is fully private.</summary>
        internal WaterfallSeries3DCollection m_listWaterfallSeries3D = new WaterfallSeries3DCollection();
        /// <summary>This is fully private.</summary>
        internal Annotation3DCollection m_listAnnotations = new Annotation3DCollection();
        #endregion for constructor
        #region for mouse
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseDownX;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseDownY;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseLastX;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseLastY;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseDragStartX;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseDragStartY;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseDragEndX;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _mouseDragEndY;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private int _dimensionsChangeCount;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private Vector3 _lastMouseMovePosition;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private Vector3 _mouseRayOrigin;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private Ray _cameraToMouseRayInWorldCoordinates;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private Vector3 _cameraLookAtDirection;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private UserInteractiveDeviceButtonAction3D _buttonAction;



        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private PointDouble3D _dragStartAxisPosition;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private Plane _zoomAxisLimitsSessionPlane;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private Ray _zoomAxisLimitsSessionRay;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private float _zoomAxisLimitsSessionLimitsWidth;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private Vector3 _zoomAxisLimitsSessionStartPosition;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        private FrameBoxHandler _frameBoxHandler = null;
        // The Lights callback (View3D.PropertyChanges) sets it; nothing reads it.
        [NonSerialized] internal bool m_frameBox11UpToDate;

        #endregion for mouse
        #region camera change handler
        /// <summary>
        /// This is fully private.
        /// </summary>
        [NonSerialized]
        private CameraViewChangedHandler _cameraChangedHandler;
        #endregion camera change handler
        #region for dimensions collection
        /// <summary>
        /// Delegate for dimensions change handler. This is fully private.
        /// </summary>
        [NonSerialized]
        private DimensionsChangedHandler _dimensionsChangedHandler;
        #endregion for dimensions collection
        #region mouse preparation
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        internal PointDouble3D _preparedMousePoint;
        /// <summary>This is fully private.</summary>
        [NonSerialized]
        internal PointDouble3D _preparedMousePointInverse;
        #endregion mouse preparation
        #region keep visibility of remaining collection members
        #endregion for keep visibility of remaining collection members
        #endregion
        #region --- public fields ---
        /// <summary>This is fully private.</summary>
        internal DataCursor3D m_dataCursor;
        /// <summary>This is fully private.</summary>
        internal PointLineSeries3DCollection m_listPointLineSeries3D;
        /// <summary>This is fully private.</summary>
        internal BarSeries3DCollection m_listBarSeries3D;
        /// <summary>This is fully private.</summary>
        internal MeshModelCollection m_listMeshModels;
        /// <summary>This is fully private.</summary>
        internal Rectangle3DCollection m_listRectangles;
        /// <summary>This is fully private.</summary>
        internal Polygon3DCollection m_listPolygons;
        /// <summary>This is fully private.</summary>
        internal VolumeModelCollection m_listVolumeModels;

        /// <summary>
        /// Minimum and maximum of two ranges, labelled A and B. They start at the double default of
        /// zero, and the constructor does not assign them.
        /// </summary>
        internal double m_rangePanOrZoomStartAMin;
        internal double m_rangePanOrZoomStartAMax;
        internal double m_rangePanOrZoomStartBMin;
        internal double m_rangePanOrZoomStartBMax;

        /// <summary>
        /// Chains to the owner constructor with a null owner. A view created without a chart
        /// therefore still gets every default axis, wall, option object and collection, and the
        /// null is passed unchanged to View3DBase.
        /// </summary>
        public View3D() : this(null) { }
        #endregion
        #region --- constructor ---
        /// <summary>
        /// Constructor for View3D
        /// </summary>
        public View3D(LightningChart owner) : base(owner)
        {
            // Axes are created first, each with this view as owner. Every helper stores its object
            // in an m_ field and also publishes it through the view's matching dependency
            // property, so after this block the fields and properties refer to the same objects.
            Views3DInitXAxisPrimary();
            Views3DInitXAxisSecondary();
            Views3DInitYAxisPrimary();
            Views3DInitYAxisSecondary();
            Views3DInitZAxisPrimary();
            Views3DInitZAxisSecondary();
            // The bar view options and orientation arrows are only created and published here; no
            // defaults are overridden.
            Views3DInitBarViewOptions();
            Views3DInitOrientationArrowsOptions();
            // Walls are created and appended to _listWalls in this order: bottom, top, left,
            // right, back, front. Back must come before Front, because the Front branch reads
            // m_wallBack's grid color before it creates its own wall, and that read fails if
            // m_wallBack is null.
            Views3DInitWall(WallType.Bottom);
            Views3DInitWall(WallType.Top);
            Views3DInitWall(WallType.Left);
            Views3DInitWall(WallType.Right);
            Views3DInitWall(WallType.Back);
            Views3DInitWall(WallType.Front);
            // The legend box and the zoom and pan options follow the walls. Both only depend on
            // this view as owner.
            Views3DInitLegendBox();
            Views3DInitZoomPanOptions();
            // InitFrameBox replaces the FrameBox made by the field initializer and ties a new
            // handler to the replacement. The data cursor is created last, after every axis and
            // wall exists.
            InitFrameBox();
            CreateDataCursor();

            // The eleven collections are assigned through the public properties rather than the
            // m_list fields, so whatever the setters do runs for each new, empty collection.
            // m_listSurfaceMeshSeries3D, m_listSurfaceGridSeries3D, m_listWaterfallSeries3D and
            // m_listAnnotations already hold instances from their field initializers.
            this.Annotations = new Annotation3DCollection();
            this.BarSeries3D = new BarSeries3DCollection();
            this.Lights = new Light3DCollection();
            this.MeshModels = new MeshModelCollection();
            this.VolumeModels = new VolumeModelCollection();
            this.PointLineSeries3D = new PointLineSeries3DCollection();
            this.Polygons = new Polygon3DCollection();
            this.Rectangles = new Rectangle3DCollection();
            this.SurfaceGridSeries3D = new SurfaceGridSeries3DCollection();
            this.SurfaceMeshSeries3D = new SurfaceMeshSeries3DCollection();
            this.WaterfallSeries3D = new WaterfallSeries3DCollection();
        }
        #endregion
        #region --- methods ---
        #region --- initialization methods ---
        /// <summary>This is fully private.</summary>
        private void Views3DInitXAxisPrimary()
        {
            // The true argument marks this axis as primary. The title is null-checked before each
            // use, so an axis built without a title skips both the text assignment and the
            // property push.
            m_XAxisPrimary3D = new AxisX3D(this, true); //bool bPrimaryAxis
            if (m_XAxisPrimary3D.m_title != null)
            {
                // The title text is looked up in StringTable by a numeric key. Every axis
                // initializer below fetches its own title the same way.
                m_XAxisPrimary3D.m_title.m_strTitleText = StringTable.Get(57635);
            }
            // Primary X axis defaults: it sits on the bottom-front edge, draws in the XY plane, is
            // aligned outside the box and is visible. All four values are mirrored into dependency
            // properties just below.
            m_XAxisPrimary3D.m_location = AxisXLocation3D.BottomFront;
            m_XAxisPrimary3D.m_orientationPlane = PlaneXAxis3D.XY;
            m_XAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            m_XAxisPrimary3D.m_bVisible = true;

            if (m_XAxisPrimary3D.m_title != null)
            {
                // SetCurrentValue changes a dependency property's effective value without
                // replacing its value source, so bindings on these properties survive the default
                // assignment. Each value is read back from the field just written, which keeps
                // field and property equal.
                m_XAxisPrimary3D.m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_XAxisPrimary3D.m_title.m_strTitleText);
            }
            m_XAxisPrimary3D.SetCurrentValue(AxisX3D.LocationProperty, m_XAxisPrimary3D.m_location);
            m_XAxisPrimary3D.SetCurrentValue(AxisX3D.OrientationProperty, m_XAxisPrimary3D.m_orientationPlane);
            m_XAxisPrimary3D.SetCurrentValue(Axis3DBase.CornerAlignmentProperty, m_XAxisPrimary3D.m_alignment);
            m_XAxisPrimary3D.SetCurrentValue(Axes.AxisBase.VisibleProperty, m_XAxisPrimary3D.m_bVisible);
            // Publishes the finished axis object as the view's XAxisPrimary3D value.
            this.SetCurrentValue(XAxisPrimary3DProperty, m_XAxisPrimary3D);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitXAxisSecondary()
        {
            // false marks this axis as secondary. Only location and visibility are set here, so
            // the orientation plane and corner alignment keep whatever the AxisX3D constructor
            // gives them.
            m_XAxisSecondary3D = new AxisX3D(this, false); //bool bPrimaryAxis
            if (m_XAxisSecondary3D.m_title != null)
            {
                m_XAxisSecondary3D.m_title.m_strTitleText = StringTable.Get(57691);
            }
            // Placed on the bottom-back edge, opposite the primary axis's bottom-front edge, and
            // hidden by default.
            m_XAxisSecondary3D.m_location = AxisXLocation3D.BottomBack;
            m_XAxisSecondary3D.m_bVisible = false;

            if (m_XAxisSecondary3D.m_title != null)
            {
                m_XAxisSecondary3D.m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_XAxisSecondary3D.m_title.m_strTitleText);
            }
            m_XAxisSecondary3D.SetCurrentValue(AxisX3D.LocationProperty, m_XAxisSecondary3D.m_location);
            m_XAxisSecondary3D.SetCurrentValue(Axes.AxisBase.VisibleProperty, m_XAxisSecondary3D.m_bVisible);
            this.SetCurrentValue(XAxisSecondary3DProperty, m_XAxisSecondary3D);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitYAxisPrimary()
        {
            // The primary Y axis sets only location FrontLeft and visibility. Unlike the primary X
            // and Z axes, its orientation and alignment are left to the AxisY3D constructor.
            m_YAxisPrimary3D = new AxisY3D(this, true); //bool bPrimaryAxis
            if (m_YAxisPrimary3D.m_title != null)
            {
                m_YAxisPrimary3D.m_title.m_strTitleText = StringTable.Get(57696);
            }
            m_YAxisPrimary3D.m_location = AxisYLocation3D.FrontLeft;
            m_YAxisPrimary3D.m_bVisible = true;

            if (m_YAxisPrimary3D.m_title != null)
            {
                m_YAxisPrimary3D.m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_YAxisPrimary3D.m_title.m_strTitleText);
            }
            m_YAxisPrimary3D.SetCurrentValue(AxisY3D.LocationProperty, m_YAxisPrimary3D.m_location);
            m_YAxisPrimary3D.SetCurrentValue(Axes.AxisBase.VisibleProperty, m_YAxisPrimary3D.m_bVisible);
            this.SetCurrentValue(YAxisPrimary3DProperty, m_YAxisPrimary3D);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitYAxisSecondary()
        {
            m_YAxisSecondary3D = new AxisY3D(this, false); //bool bPrimaryAxis
            if (m_YAxisSecondary3D.m_title != null)
            {
                m_YAxisSecondary3D.m_title.m_strTitleText = StringTable.Get(57706);
            }
            // Back-right is diagonally opposite the primary Y axis's front-left position; this
            // axis starts hidden.
            m_YAxisSecondary3D.m_location = AxisYLocation3D.BackRight;
            m_YAxisSecondary3D.m_bVisible = false;

            if (m_YAxisSecondary3D.m_title != null)
            {
                m_YAxisSecondary3D.m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_YAxisSecondary3D.m_title.m_strTitleText);
            }
            m_YAxisSecondary3D.SetCurrentValue(AxisY3D.LocationProperty, m_YAxisSecondary3D.m_location);
            m_YAxisSecondary3D.SetCurrentValue(Axes.AxisBase.VisibleProperty, m_YAxisSecondary3D.m_bVisible);
            this.SetCurrentValue(YAxisSecondary3DProperty, m_YAxisSecondary3D);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitZAxisPrimary()
        {
            // The primary Z axis mirrors the primary X setup: bottom-right edge, XZ plane, aligned
            // outside, visible, with the same four values pushed into properties.
            m_ZAxisPrimary3D = new AxisZ3D(this, true); //bool bPrimaryAxis
            if (m_ZAxisPrimary3D.m_title != null)
            {
                m_ZAxisPrimary3D.m_title.m_strTitleText = StringTable.Get(56964);
            }
            m_ZAxisPrimary3D.m_location = AxisZLocation3D.BottomRight;
            m_ZAxisPrimary3D.m_orientationPlane = PlaneZAxis3D.XZ;
            m_ZAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            m_ZAxisPrimary3D.m_bVisible = true;

            if (m_ZAxisPrimary3D.m_title != null)
            {
                m_ZAxisPrimary3D.m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_ZAxisPrimary3D.m_title.m_strTitleText);
            }
            m_ZAxisPrimary3D.SetCurrentValue(AxisZ3D.LocationProperty, m_ZAxisPrimary3D.m_location);
            m_ZAxisPrimary3D.SetCurrentValue(AxisZ3D.OrientationProperty, m_ZAxisPrimary3D.m_orientationPlane);
            m_ZAxisPrimary3D.SetCurrentValue(Axis3DBase.CornerAlignmentProperty, m_ZAxisPrimary3D.m_alignment);
            m_ZAxisPrimary3D.SetCurrentValue(Axes.AxisBase.VisibleProperty, m_ZAxisPrimary3D.m_bVisible);
            this.SetCurrentValue(ZAxisPrimary3DProperty, m_ZAxisPrimary3D);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitZAxisSecondary()
        {
            m_ZAxisSecondary3D = new AxisZ3D(this, false); //bool bPrimaryAxis
            if (m_ZAxisSecondary3D.m_title != null)
            {
                m_ZAxisSecondary3D.m_title.m_strTitleText = StringTable.Get(56974);
            }
            // The secondary Z axis sits on the bottom-left edge, opposite the primary's
            // bottom-right, and starts hidden.
            m_ZAxisSecondary3D.m_location = AxisZLocation3D.BottomLeft;
            m_ZAxisSecondary3D.m_bVisible = false;

            if (m_ZAxisSecondary3D.m_title != null)
            {
                m_ZAxisSecondary3D.m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_ZAxisSecondary3D.m_title.m_strTitleText);
            }
            m_ZAxisSecondary3D.SetCurrentValue(AxisZ3D.LocationProperty, m_ZAxisSecondary3D.m_location);
            // m_orientationPlane is not assigned in this method, so this pushes the value the
            // AxisZ3D constructor left in the field.
            m_ZAxisSecondary3D.SetCurrentValue(AxisZ3D.OrientationProperty, m_ZAxisSecondary3D.m_orientationPlane);
            m_ZAxisSecondary3D.SetCurrentValue(Axes.AxisBase.VisibleProperty, m_ZAxisSecondary3D.m_bVisible);
            this.SetCurrentValue(ZAxisSecondary3DProperty, m_ZAxisSecondary3D);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitBarViewOptions()
        {
            m_barViewOptions = new BarViewOptions3D(this);
            this.SetCurrentValue(BarViewOptionsProperty, m_barViewOptions);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitOrientationArrowsOptions()
        {
            m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);
            this.SetCurrentValue(OrientationArrowsProperty, m_orientationArrowsOptions);
        }
        /// <summary>This is fully private.</summary>
        /// <param name="wallType">This is fully private.</param>
        private void Views3DInitWall(WallType wallType)
        {
            // Each branch follows the same steps. It disposes any wall already in that slot,
            // creates a new one for this view, sets visibility and grid strips on the fields,
            // mirrors them with SetCurrentValue, publishes the wall on the view and appends it to
            // _listWalls. A wall type that matches none of the six branches does nothing.
            if (wallType == WallType.Bottom)
            {
                if (m_wallBottom != null)
                {
                    // The old bottom wall is disposed before the field is overwritten, so a
                    // repeated call for the same type releases the previous instance first.
                    m_wallBottom.Dispose();
                }
                m_wallBottom = new WallXZ(this, WallType.Bottom);
                m_wallBottom.m_bVisible = true;
                // The internal WallGridStrip value and the public WallGridStripXZ value are set
                // separately. For the bottom wall both are Both, meaning strips along both
                // dimensions.
                m_wallBottom.m_wallGridStrips = ElvaRo.Common.InternalEnums.WallGridStrip.Both;

                m_wallBottom.SetCurrentValue(WallBase.VisibleProperty, m_wallBottom.m_bVisible);
                m_wallBottom.SetCurrentValue(WallXZ.GridStripsProperty, WallGridStripXZ.Both);
                this.SetCurrentValue(WallOnBottomProperty, m_wallBottom);
                this._listWalls.Add(m_wallBottom);
            }
            else if (wallType == WallType.Top)
            {
                if (m_wallTop != null)
                {
                    m_wallTop.Dispose();
                }
                m_wallTop = new WallXZ(this, WallType.Top);
                // Top is the only wall created hidden; the other five start visible.
                m_wallTop.m_bVisible = false;
                m_wallTop.m_wallGridStrips = ElvaRo.Common.InternalEnums.WallGridStrip.Both;

                m_wallTop.SetCurrentValue(WallBase.VisibleProperty, m_wallTop.m_bVisible);
                m_wallTop.SetCurrentValue(WallXZ.GridStripsProperty, WallGridStripXZ.Both);
                this.SetCurrentValue(WallOnTopProperty, m_wallTop);
                this._listWalls.Add(m_wallTop);
            }
            else if (wallType == WallType.Left)
            {
                if (m_wallLeft != null)
                {
                    m_wallLeft.Dispose();
                }
                m_wallLeft = new WallYZ(this, WallType.Left);
                m_wallLeft.m_bVisible = true;
                // For the YZ side walls, the internal Dim1 setting is paired with the public Y
                // strip value pushed below.
                m_wallLeft.m_wallGridStrips = ElvaRo.Common.InternalEnums.WallGridStrip.Dim1;

                m_wallLeft.SetCurrentValue(WallBase.VisibleProperty, m_wallLeft.m_bVisible);
                m_wallLeft.SetCurrentValue(WallYZ.GridStripsProperty, WallGridStripYZ.Y);
                this.SetCurrentValue(WallOnLeftProperty, m_wallLeft);
                this._listWalls.Add(m_wallLeft);
            }
            else if (wallType == WallType.Right)
            {
                if (m_wallRight != null)
                {
                    m_wallRight.Dispose();
                }
                m_wallRight = new WallYZ(this, WallType.Right);
                m_wallRight.m_bVisible = true;
                m_wallRight.m_wallGridStrips = ElvaRo.Common.InternalEnums.WallGridStrip.Dim1;

                m_wallRight.SetCurrentValue(WallBase.VisibleProperty, m_wallRight.m_bVisible);
                m_wallRight.SetCurrentValue(WallYZ.GridStripsProperty, WallGridStripYZ.Y);
                this.SetCurrentValue(WallOnRightProperty, m_wallRight);
                this._listWalls.Add(m_wallRight);
            }
            else if (wallType == WallType.Back)
            {
                if (m_wallBack != null)
                {
                    m_wallBack.Dispose();
                }
                m_wallBack = new WallXY(this, WallType.Back);
                m_wallBack.m_bVisible = true;
                // Swaps the back wall's two grid-strip colors. rdColor keeps the old Dim1, Dim1
                // takes Dim2's color, and Dim2 then takes the saved value. For example, if the
                // constructor left Dim1 = A and Dim2 = B, the result is Dim1 = B and Dim2 = A.
                // Each call also receives the matching UI color field by ref.
                ColorRD rdColor = m_wallBack.m_colorWallGridDim1;
                ChartTools.SetColorAndUpdateColorWPF(ref m_wallBack.m_colorWallGridDim1, m_wallBack.m_colorWallGridDim2, ref m_wallBack.m_colorWallGridDim1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_wallBack.m_colorWallGridDim2, rdColor, ref m_wallBack.m_colorWallGridDim2UI);
                // The internal Dim2 setting is paired with the public Y value set below.
                m_wallBack.m_wallGridStrips = ElvaRo.Common.InternalEnums.WallGridStrip.Dim2;

                m_wallBack.SetCurrentValue(WallBase.VisibleProperty, m_wallBack.m_bVisible);
                // GridStripColorX receives Dim2 and GridStripColorY receives Dim1, both converted
                // with ToPlatColor. After the swap, X therefore shows the original Dim1 color (A
                // in the example) and Y shows the original Dim2 color (B).
                m_wallBack.SetCurrentValue(WallXY.GridStripColorXProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_wallBack.m_colorWallGridDim2));
                m_wallBack.SetCurrentValue(WallXY.GridStripColorYProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_wallBack.m_colorWallGridDim1));
                m_wallBack.SetCurrentValue(WallXY.GridStripsProperty, WallGridStripXY.Y);
                this.SetCurrentValue(WallOnBackProperty, m_wallBack);
                this._listWalls.Add(m_wallBack);
            }
            else if (wallType == WallType.Front)
            {
                // This first read needs m_wallBack to exist. Its value is replaced at the next
                // assignment to rdColor, before it is ever used.
                ColorRD rdColor = m_wallBack.m_colorWallGridDim1;

                if (m_wallFront != null)
                {
                    m_wallFront.Dispose();
                }
                m_wallFront = new WallXY(this, WallType.Front);
                m_wallFront.m_bVisible = true;
                // From here the front wall repeats the back wall's color swap on its own two
                // colors, with the same X and Y property mapping and the same Y strip setting.
                rdColor = m_wallFront.m_colorWallGridDim1;
                ChartTools.SetColorAndUpdateColorWPF(ref m_wallFront.m_colorWallGridDim1, m_wallFront.m_colorWallGridDim2, ref m_wallFront.m_colorWallGridDim1UI);
                ChartTools.SetColorAndUpdateColorWPF(ref m_wallFront.m_colorWallGridDim2, rdColor, ref m_wallFront.m_colorWallGridDim2UI);
                m_wallFront.m_wallGridStrips = ElvaRo.Common.InternalEnums.WallGridStrip.Dim2;

                m_wallFront.SetCurrentValue(WallBase.VisibleProperty, m_wallFront.m_bVisible);
                m_wallFront.SetCurrentValue(WallXY.GridStripColorXProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_wallFront.m_colorWallGridDim2));
                m_wallFront.SetCurrentValue(WallXY.GridStripColorYProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_wallFront.m_colorWallGridDim1));
                m_wallFront.SetCurrentValue(WallXY.GridStripsProperty, WallGridStripXY.Y);
                this.SetCurrentValue(WallOnFrontProperty, m_wallFront);
                this._listWalls.Add(m_wallFront);
            }
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitLegendBox()
        {
            // Any previous legend box is disposed before it is replaced. The new one sits at the
            // bottom-right, uses a vertical column-span layout and is visible.
            if (m_legendBox3D != null)
            {
                m_legendBox3D.Dispose();
            }
            m_legendBox3D = new LegendBox3D(this);
            m_legendBox3D.m_position = LegendBoxPosition.BottomRight;
            m_legendBox3D.m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_legendBox3D.m_bVisible = true;
            m_legendBox3D.SetCurrentValue(LegendBox3DBase.PositionProperty, m_legendBox3D.m_position);
            m_legendBox3D.SetCurrentValue(LegendBoxBase.LayoutProperty, m_legendBox3D.m_layout);
            // The offset itself is not changed. X and Y are mirrored from whatever the LegendBox3D
            // constructor put in m_offset, so field and property agree.
            m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.XProperty, m_legendBox3D.m_offset.m_iX);
            m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.YProperty, m_legendBox3D.m_offset.m_iY);
            m_legendBox3D.SetCurrentValue(LegendBoxBase.VisibleProperty, m_legendBox3D.m_bVisible);
            this.SetCurrentValue(LegendBoxProperty, m_legendBox3D);
        }
        /// <summary>This is fully private.</summary>
        private void Views3DInitZoomPanOptions()
        {
            // The zoom and pan options are created with this view as owner and published
            // unchanged.
            m_zoomPanOptions = new ZoomPanOptions3D(this);
            this.SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }
        /// <summary>This is fully private.</summary>

        private void InitFrameBox()
        {
            // The box must exist before the handler, which is built from this view and the new
            // box. The same box is then published as FrameBox, so the handler and the property
            // share one instance.
            m_frameBoxInt = new FrameBox();
            _frameBoxHandler = new FrameBoxHandler(this, m_frameBoxInt);
            this.SetCurrentValue(FrameBoxProperty, m_frameBoxInt);
        }
        // Disposes the data cursor items' draw data under the name Dispose calls; DataCursor.UpdateTrackingState(bool)
        // releases them, as ViewXY.ChartNodeInternals does.
        private void DisposeBaseResources(bool disposing)
        {
            if (m_dataCursor != null)
            {
                m_dataCursor.UpdateTrackingState(disposing);
            }
        }
        /// <summary>
        /// This is fully private.
        /// </summary>
        /// <param name="disposing">This is fully private.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are released only when disposing is true, following the standard
            // dispose pattern. The reference clearing after this block runs in both cases.
            if (disposing)
            {
                // All 3D series collections are reached through the cached aggregate from
                // GetAll3DSeriesCollectionCached, and TryDisposeAndClearLists is applied to it in
                // one call.
                GetAll3DSeriesCollectionCached().TryDisposeAndClearLists();

                if (m_listMeshModels != null)
                {
                    // Each mesh model first frees its draw data and is then disposed. The list is
                    // cleared only after the loop, so the collection stays unchanged while foreach
                    // walks it.
                    foreach (MeshModel model in m_listMeshModels)
                    {
                        model.FreeDrawData();
                        model.Dispose();
                    }
                    this.m_listMeshModels.Clear();
                }
                if (this.m_listVolumeModels != null)
                {
                    foreach (VolumeModel modelBox in this.m_listVolumeModels)
                    {
                        // Volume models follow the same pattern: release the volume, dispose the
                        // model, then clear the list after the loop.
                        modelBox.DisposeVolume();
                        modelBox.Dispose();
                    }
                    this.m_listVolumeModels.Clear();
                }
                if (this.m_listAnnotations != null)
                {
                    // Annotations, bar series, rectangles and polygons each dispose their items
                    // and clear themselves in one DisposeAllAndClear call.
                    this.m_listAnnotations.DisposeAllAndClear();
                }
                if (this.m_listBarSeries3D != null)
                {
                    this.m_listBarSeries3D.DisposeAllAndClear();
                }
                if (this.m_listRectangles != null)
                {
                    this.m_listRectangles.DisposeAllAndClear();
                }
                if (this.m_listPolygons != null)
                {
                    this.m_listPolygons.DisposeAllAndClear();
                }
                // Every single owned object is null-checked before Dispose. A view whose fields
                // are already null, for example after an earlier Dispose call has cleared them
                // below, skips these steps.
                if (m_XAxisPrimary3D != null)
                {
                    m_XAxisPrimary3D.Dispose();
                }
                if (m_XAxisSecondary3D != null)
                {
                    m_XAxisSecondary3D.Dispose();
                }
                if (m_YAxisPrimary3D != null)
                {
                    m_YAxisPrimary3D.Dispose();
                }
                if (m_YAxisSecondary3D != null)
                {
                    m_YAxisSecondary3D.Dispose();
                }
                if (m_ZAxisPrimary3D != null)
                {
                    m_ZAxisPrimary3D.Dispose();
                }
                if (m_ZAxisSecondary3D != null)
                {
                    m_ZAxisSecondary3D.Dispose();
                }
                if (m_legendBox3D != null)
                {
                    m_legendBox3D.Dispose();
                }
                if (m_barViewOptions != null)
                {
                    m_barViewOptions.Dispose();
                }
                if (m_orientationArrowsOptions != null)
                {
                    m_orientationArrowsOptions.Dispose();
                }
                if (m_wallBack != null)
                {
                    m_wallBack.Dispose();
                }
                if (m_wallBottom != null)
                {
                    m_wallBottom.Dispose();
                }
                if (m_wallFront != null)
                {
                    m_wallFront.Dispose();
                }
                if (m_wallLeft != null)
                {
                    m_wallLeft.Dispose();
                }
                if (m_wallRight != null)
                {
                    m_wallRight.Dispose();
                }
                if (m_wallTop != null)
                {
                    m_wallTop.Dispose();
                }
                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
                if (_frameBoxHandler != null)
                {
                    _frameBoxHandler.Dispose();
                }

                // The two wall lists are disposed and cleared as collections after the individual
                // wall fields. _listWalls received every wall that Views3DInitWall created.
                if (this._listWalls != null)
                {
                    this._listWalls.DisposeAllAndClear();
                }
                if (this._listWallsTemp != null)
                {
                    this._listWallsTemp.DisposeAllAndClear();
                }
                // The data cursor is disposed last inside the disposing block. The field is still
                // set here for DisposeBaseResources.
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }

            }
            // Runs for both values of disposing and before m_dataCursor is set to null below.
            // Moving it after that assignment would make its null check skip the tracking-state
            // release.
            DisposeBaseResources(disposing);
            // These references are cleared whether or not disposing is true, so repeated calls
            // find null fields. The mesh model, volume model, annotation, rectangle and polygon
            // collection fields are not reset here.
            m_orientationArrowsOptions = null;
            m_barViewOptions = null;
            m_wallBack = null;
            m_wallBottom = null;
            m_wallFront = null;
            m_wallLeft = null;
            m_wallRight = null;
            m_wallTop = null;
            m_XAxisPrimary3D = null;
            m_XAxisSecondary3D = null;
            m_YAxisPrimary3D = null;
            m_YAxisSecondary3D = null;
            m_ZAxisPrimary3D = null;
            m_ZAxisSecondary3D = null;
            m_legendBox3D = null;
            m_zoomPanOptions = null;
            m_listBarSeries3D = null;
            m_listPointLineSeries3D = null;
            m_listWaterfallSeries3D = null;
            m_listSurfaceGridSeries3D = null;
            m_listSurfaceMeshSeries3D = null;
            _listWalls = null;
            _listWallsTemp = null;
            _frameBoxHandler = null;
            m_frameBoxInt = null;
            m_dataCursor = null;
            // The base class is disposed last, after this view has handled everything it owns.
            base.Dispose(disposing);
        }
        #endregion
        #region --- view 3d changes methods ---
        #region axes
        /// <summary>
        /// This is fully private.

        /// </summary>

        /// <summary>
        /// This is fully private.

        /// </summary>

        /// <summary>
        /// This is fully private.

        /// </summary>

        /// <summary>This is fully private.</summary>
        /// <param name="value">This is fully private.</param>
        private void ValidateXAxisYPrimary(AxisX3D value)
        {
            // Replaces the primary X axis. The old axis is disposed only when a different instance
            // comes in, so assigning the current axis again keeps it alive; in that case only the
            // owner and switch steps run again.
            if (m_XAxisPrimary3D != null && m_XAxisPrimary3D != value)
            {
                m_XAxisPrimary3D.Dispose();
            }
            m_XAxisPrimary3D = value;
            if (m_XAxisPrimary3D != null)
            {
                // Passes this view as owner to the incoming axis's sub-nodes, so an axis built
                // elsewhere becomes attached to this view.
                m_XAxisPrimary3D.SetSubNodeOwners(this);
            }
            else
            {
                // A null value is never kept. A fresh default primary X axis is created instead,
                // and its initializer also republishes it on the view's property.
                Views3DInitXAxisPrimary();
            }
            // Both calls run for every replacement, including the null case, so the view reacts to
            // the new axis and frees draw data built for the old one.
            AxesSwitched();
            FreeAxesDrawData();
        }
        /// <param name="value">This is fully private.</param>
        private void ValidateXAxisYSecondary(AxisX3D value)
        {
            // Same replacement rules for the secondary X axis: dispose only a different old
            // instance, and rebuild the default, hidden at the bottom-back, when null is assigned.
            if (m_XAxisSecondary3D != null && m_XAxisSecondary3D != value)
            {
                m_XAxisSecondary3D.Dispose();
            }
            m_XAxisSecondary3D = value;
            if (m_XAxisSecondary3D != null)
            {
                m_XAxisSecondary3D.SetSubNodeOwners(this);
            }
            else
            {
                Views3DInitXAxisSecondary();
            }
            AxesSwitched();
            FreeAxesDrawData();
        }
        /// <param name="value">This is fully private.</param>
        private void ValidateYAxisYPrimary(AxisY3D value)
        {
            // Same replacement rules for the primary Y axis. A null value recreates the visible
            // front-left default.
            if (m_YAxisPrimary3D != null && m_YAxisPrimary3D != value)
            {
                m_YAxisPrimary3D.Dispose();
            }
            m_YAxisPrimary3D = value;
            if (m_YAxisPrimary3D != null)
            {
                m_YAxisPrimary3D.SetSubNodeOwners(this);
            }
            else
            {
                Views3DInitYAxisPrimary();
            }
            AxesSwitched();
            FreeAxesDrawData();
        }
        /// <param name="value">This is fully private.</param>
        private void ValidateYAxisYSecondary(AxisY3D value)
        {
            // Same replacement rules for the secondary Y axis. A null value recreates the hidden
            // back-right default, followed by the same switch and draw-data steps.
            if (m_YAxisSecondary3D != null && m_YAxisSecondary3D != value)
            {
                m_YAxisSecondary3D.Dispose();
            }
            m_YAxisSecondary3D = value;
            if (m_YAxisSecondary3D != null)
            {
                m_YAxisSecondary3D.SetSubNodeOwners(this);
            }
            else
            {
                Views3DInitYAxisSecondary();
            }
            AxesSwitched();
            FreeAxesDrawData();
        }
        #endregion axes
        #endregion
        #endregion
    }
}

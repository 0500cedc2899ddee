/*
 * Builds a 3D chart view with its default parts: the constructors run InitializeView, which
 * creates the axes, option objects, walls, legend box and frame box, then calls InitializeBase and
 * attaches empty series, model, light and annotation collections. Each Create method follows one
 * pattern: if its field already holds an object, it only points that object's OwnerNode back at
 * this view; otherwise it builds the object, sets any defaults and publishes it through a view
 * dependency property with SetCurrentValue. New walls are appended to m_allWalls in creation
 * order. OnChartNodeRemoved keeps the typed lists in step when a node leaves the view.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.DataCursor;
    using ElvaRo.WPF.ChartingMVVM.Series3D;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using SharpDX;

    /// <summary>
    /// 3D view class.
    /// </summary>
    [Serializable]
    [Description("3D view class.")]
    public partial class View3D : View3DBase
    {
        internal double m_rangePanOrZoomStartAMin;
        internal double m_rangePanOrZoomStartAMax;
        internal double m_rangePanOrZoomStartBMin;
        internal double m_rangePanOrZoomStartBMax;
        /// <summary>
        /// Starts at float.MaxValue, so any finite value compared against it in a search for the
        /// smallest one is smaller.
        /// </summary>
        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
        private int m_listPreviousSeriesCount;
        internal AxisX3D m_XAxisPrimary3D;
        internal AxisX3D m_XAxisSecondary3D;
        internal AxisY3D m_YAxisPrimary3D;
        internal AxisY3D m_YAxisSecondary3D;
        internal AxisZ3D m_ZAxisPrimary3D;
        internal AxisZ3D m_ZAxisSecondary3D;

        /// <summary>
        /// Fields marked NonSerialized are left out when the Serializable view is serialized, so
        /// they hold runtime state only and are not restored from a stream.
        /// </summary>
        [NonSerialized]
        internal List<WallBase> m_visibleWalls = new List<WallBase>();
        [NonSerialized]
        internal List<WallBase> m_allWalls = new List<WallBase>();
        /// <summary>
        /// The six walls are referenced both through these fields and through m_allWalls, which
        /// each CreateWall method fills when it builds a new wall.
        /// </summary>
        internal WallYZ m_wallLeft;
        internal WallYZ m_wallRight;
        internal WallXY m_wallBack;
        internal WallXY m_wallFront;
        internal WallXZ m_wallTop;
        internal WallXZ m_wallBottom;
        internal bool m_bUseFlatShading;
        internal bool m_bClipDrawingOnAxesRange;
        internal OrientationArrowsOptions3D m_orientationArrowsOptions;
        internal BarViewOptions3D m_barViewOptions;
        internal LegendBox3D m_legendBox3D;
        internal ZoomPanOptions3D m_zoomPanOptions;

        [NonSerialized]
        private int m_interactionValue1;
        [NonSerialized]
        private int m_interactionValue2;
        [NonSerialized]
        private int m_interactionValue3;
        [NonSerialized]
        private int m_interactionValue4;
        [NonSerialized]
        private int m_interactionValue5;
        [NonSerialized]
        private int m_interactionValue6;
        [NonSerialized]
        private int m_interactionValue7;
        [NonSerialized]
        private int m_interactionValue8;
        [NonSerialized]
        private int m_interactionValue9;

        /// <summary>
        /// Like the other fields in this block, excluded from serialization and null until set at
        /// run time.
        /// </summary>
        [NonSerialized]
        internal InteractionPlaneInfo m_interactionPlaneA = null;
        [NonSerialized]
        internal InteractionPlaneInfo m_interactionPlaneB = null;

        [NonSerialized]
        internal InteractionContext m_interactionContext = null;

        [NonSerialized]
        private Vector3 m_dragVectorStart;

        [NonSerialized]
        private Vector3 m_dragVectorEnd;

        [NonSerialized]
        private Ray m_pickRay;
        [NonSerialized]
        private Vector3 m_pickPoint;

        [NonSerialized]
        private UserInteractiveDeviceButtonAction3D m_activeButtonAction = null;

        /// <summary>
        /// Starts at double.MinValue in every coordinate instead of null, so the field holds an
        /// object from construction onward.
        /// </summary>
        [NonSerialized]
        private PointDouble3D m_lastDataPoint = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        [NonSerialized]
        private PointDouble3D m_dragDataPoint = null;
        [NonSerialized]
        private Plane m_dragPlane;
        [NonSerialized]
        private Ray m_dragRay = new Ray();
        [NonSerialized]
        private float m_dragDistance;
        [NonSerialized]
        private Vector3 m_dragOffset;

        [NonSerialized]
        private FrameBoxRenderer m_frameBoxRenderer = null;

        /// <summary>
        /// Initialised here, but CreateFrameBox replaces it with a fresh FrameBox whenever it
        /// builds the renderer.
        /// </summary>
        private FrameBox m_frameBoxInt = new FrameBox();
        /// <summary>
        /// DataCursor's class.
        /// </summary>
        internal DataCursor3D m_dataCursor = null;
        /// <summary>
        /// PointLine series list.
        /// </summary>
        internal PointLineSeries3DCollection m_listPointLineSeries3D = null;
        /// <summary>
        /// Bar series list.
        /// </summary>
        internal BarSeries3DCollection m_listBarSeries3D = null;
        /// <summary>
        /// MeshModel list.
        /// </summary>
        internal MeshModelCollection m_listMeshModels = null;
        /// <summary>
        /// Rectangle list.
        /// </summary>
        internal Rectangle3DCollection m_listRectangles = null;
        /// <summary>
        /// Polygon list.
        /// </summary>
        internal Polygon3DCollection m_listPolygons = null;
        /// <summary>
        /// Volume model list.
        /// </summary>
        internal VolumeModelCollection m_listVolumeModels = null;
        /// <summary>
        /// SurfaceMesh series list.
        /// </summary>
        internal ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3DCollection m_listSurfaceMeshSeries3D = new ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceMeshSeries3DCollection();
        /// <summary>
        /// SurfaceGridSeries series list.
        /// </summary>
        internal ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3DCollection m_listSurfaceGridSeries3D = new ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceGridSeries3DCollection();
        /// <summary>
        /// WaterfallSeries series list.
        /// </summary>
        internal ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3DCollection m_listWaterfallSeries3D = new ElvaRo.WPF.ChartingMVVM.Series3D.WaterfallSeries3DCollection();

        /// <summary>
        /// Annotation3D list.
        /// </summary>
        internal Annotation3DCollection m_listAnnotations = new Annotation3DCollection();
        /// <summary>
        /// Camera view changed called before changed event
        /// </summary>
        [NonSerialized]
        private CameraViewChangedHandler m_cameraViewChangedHandler;
        /// <summary>
        /// Excluded from serialization like the camera handler above, so a deserialized view
        /// carries no handler.
        /// </summary>
        [NonSerialized]
        private DimensionsChangedHandler m_dimensionsChangedHandler;

        /// <summary>
        /// Runtime-only bounds, not serialized with the view.
        /// </summary>
        [NonSerialized]
        internal PointDouble3D m_boundsMin;
        [NonSerialized]
        internal PointDouble3D m_boundsMax;

        [NonSerialized]
        private List<SeriesDrawItem> m_seriesDrawItems = null;

        /// <summary>
        /// Constructor for the 3D view class.
        /// </summary>
        public View3D()
            : this(null)
        {

        }
        /// <summary>
        /// Constructor for the 3D view class.
        /// </summary>
        /// <param name="owner">Chart control owner of the view.</param>
        public View3D(LightningChart owner)
            : base(owner)
        {
            // Runs after the base constructor, so base state exists before the view's own
            // components are created; the parameterless constructor reaches this with a null
            // owner.
            InitializeView();
        }
        /// <summary>
        /// Creates the default components and collections of the 3D view.
        /// </summary>
        private void InitializeView()
        {
            // The order matters in at least one place: CreateWallFront reads m_wallBack, so
            // CreateWallBack must run before it, as it does here.
            CreateXAxisPrimary();
            CreateXAxisSecondary();
            CreateYAxisPrimary();
            CreateYAxisSecondary();
            CreateZAxisPrimary();
            CreateZAxisSecondary();
            CreateBarViewOptions();
            CreateOrientationArrows();
            CreateWallBottom();
            CreateWallTop();
            CreateWallLeft();
            CreateWallRight();
            CreateWallBack();
            CreateWallFront();
            CreateLegendBox();
            CreateZoomPanOptions();
            CreateFrameBox();

            // Called only after all components above exist, and before the collections below are
            // attached.
            InitializeBase();

            // Each collection is assigned through its property, not its backing field, so whatever
            // the setter does with a new collection also happens here.
            this.Annotations = new Annotation3DCollection();
            this.BarSeries3D = new Series3D.BarSeries3DCollection();
            this.Lights = new Light3DCollection();
            this.MeshModels = new MeshModelCollection();
            this.VolumeModels = new VolumeModelCollection();
            this.PointLineSeries3D = new Series3D.PointLineSeries3DCollection();
            this.Polygons = new Polygon3DCollection();
            this.Rectangles = new Rectangle3DCollection();
            this.SurfaceGridSeries3D = new Series3D.SurfaceGridSeries3DCollection();
            this.SurfaceMeshSeries3D = new Series3D.SurfaceMeshSeries3DCollection();
            this.WaterfallSeries3D = new Series3D.WaterfallSeries3DCollection();
        }

        /// <summary>
        /// Creates the frame box of the 3D view.
        /// </summary>
        private void CreateFrameBox()
        {
            // If a renderer already exists, only its owner is re-pointed; the existing FrameBox is
            // kept and no new one is published.
            if (this.m_frameBoxRenderer != null)
            {
                this.m_frameBoxRenderer.OwnerNode = this;
                return;
            }
            this.m_frameBoxInt = new FrameBox();
            this.m_frameBoxRenderer = new FrameBoxRenderer(this, this.m_frameBoxInt);
            // The same FrameBox instance is given to both the renderer and the FrameBox property,
            // so both see the same settings.
            this.SetCurrentValue(View3D.FrameBoxProperty, this.m_frameBoxInt);
        }

        /// <summary>
        /// Creates the primary X axis of the 3D view.
        /// </summary>
        private void CreateXAxisPrimary()
        {
            // Reuses an existing primary X axis instead of building a second one, which keeps its
            // settings.
            if (this.m_XAxisPrimary3D != null)
            {
                this.m_XAxisPrimary3D.OwnerNode = this;
                return;
            }
            // true is passed here; the secondary X axis passes false to the same constructor.
            this.m_XAxisPrimary3D = new AxisX3D(this, true);
            if (this.m_XAxisPrimary3D.m_title != null)
            {
                // The title text is looked up by numeric resource id and set only when the axis
                // has a title object.
                this.m_XAxisPrimary3D.m_title.m_strTitleText = StringResources.GetString(0xA8CD);
            }
            // Defaults for the primary X axis: bottom front edge, drawn in the XY plane, labels
            // outside, visible.
            this.m_XAxisPrimary3D.m_location = AxisXLocation3D.BottomFront;
            this.m_XAxisPrimary3D.m_orientationPlane = PlaneXAxis3D.XY;
            this.m_XAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            this.m_XAxisPrimary3D.m_bVisible = true;
            if (this.m_XAxisPrimary3D.m_title != null)
            {
                // Writing only the backing fields would leave the dependency properties at their
                // own defaults, so each value is pushed into its property with SetCurrentValue,
                // which changes the effective value without replacing the value source.
                this.m_XAxisPrimary3D.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_XAxisPrimary3D.m_title.m_strTitleText);
            }
            this.m_XAxisPrimary3D.SetCurrentValue(AxisX3D.LocationProperty, this.m_XAxisPrimary3D.m_location);
            this.m_XAxisPrimary3D.SetCurrentValue(AxisX3D.OrientationProperty, this.m_XAxisPrimary3D.m_orientationPlane);
            this.m_XAxisPrimary3D.SetCurrentValue(Axis3DBase.CornerAlignmentProperty, this.m_XAxisPrimary3D.m_alignment);
            this.m_XAxisPrimary3D.SetCurrentValue(AxisBase.VisibleProperty, this.m_XAxisPrimary3D.m_bVisible);
            // Publishes the axis through the view's property once the axis is fully set up.
            base.SetCurrentValue(View3D.XAxisPrimary3DProperty, this.m_XAxisPrimary3D);
        }
        /// <summary>
        /// Chart node removing method to call every time single chart node is removed.
        /// </summary>
        /// <param name="chartNode">Removed chart node.</param>
        internal override void OnChartNodeRemoved(ChartNode chartNode)
        {
            // A node with no owner is ignored, so none of the lists below is touched for it.
            if (chartNode.OwnerNode == null)
            {
                return;
            }
            // The checks are separate ifs rather than an else-if chain, so a node matching more
            // than one type is removed from every matching list.
            if (chartNode is Series3D.PointLineSeries3D)
            {
                // Only the list whose type matches the node is updated; a node that is not in the
                // list leaves it unchanged under the usual Remove semantics.
                this.m_listPointLineSeries3D.Remove(((Series3D.PointLineSeries3D)chartNode));
            }
            if (chartNode is Series3D.SurfaceMeshSeries3D)
            {
                this.m_listSurfaceMeshSeries3D.Remove(((Series3D.SurfaceMeshSeries3D)chartNode));
            }
            if (chartNode is Series3D.SurfaceGridSeries3D)
            {
                this.m_listSurfaceGridSeries3D.Remove(((Series3D.SurfaceGridSeries3D)chartNode));
            }
            if (chartNode is Series3D.WaterfallSeries3D)
            {
                this.m_listWaterfallSeries3D.Remove(((Series3D.WaterfallSeries3D)chartNode));
            }
            if (chartNode is Series3D.BarSeries3D)
            {
                this.m_listBarSeries3D.Remove(((Series3D.BarSeries3D)chartNode));
            }
            if (chartNode is MeshModel)
            {
                this.m_listMeshModels.Remove(((MeshModel)chartNode));
            }
            if (chartNode is ElvaRo.WPF.ChartingMVVM.Rectangle3D)
            {
                this.m_listRectangles.Remove(((ElvaRo.WPF.ChartingMVVM.Rectangle3D)chartNode));
            }
            if (chartNode is ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D)
            {
                this.m_listAnnotations.Remove(((ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D)chartNode));
            }
            if (chartNode is Polygon3D)
            {
                this.m_listPolygons.Remove(((Polygon3D)chartNode));
            }
            if (chartNode is VolumeModel)
            {
                this.m_listVolumeModels.Remove(((VolumeModel)chartNode));
            }
            if (chartNode is ElvaRo.WPF.ChartingMVVM.Light3D)
            {
                // Lights are removed from m_listLights, which is declared elsewhere in this
                // partial class.
                this.m_listLights.Remove(((ElvaRo.WPF.ChartingMVVM.Light3D)chartNode));
            }
        }
        /// <summary>
        /// Creates the secondary X axis of the 3D view.
        /// </summary>
        private void CreateXAxisSecondary()
        {
            // Reuses an existing secondary X axis and keeps its settings.
            if (this.m_XAxisSecondary3D != null)
            {
                this.m_XAxisSecondary3D.OwnerNode = this;
                return;
            }
            // false is passed where the primary X axis passes true.
            this.m_XAxisSecondary3D = new AxisX3D(this, false);
            if (this.m_XAxisSecondary3D.m_title != null)
            {
                this.m_XAxisSecondary3D.m_title.m_strTitleText = StringResources.GetString(0xA8C7);
            }
            // Placed on the bottom back edge, opposite the primary's bottom front edge, and hidden
            // by default; orientation plane and alignment keep whatever the constructor gave them.
            this.m_XAxisSecondary3D.m_location = AxisXLocation3D.BottomBack;
            this.m_XAxisSecondary3D.m_bVisible = false;
            if (this.m_XAxisSecondary3D.m_title != null)
            {
                this.m_XAxisSecondary3D.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_XAxisSecondary3D.m_title.m_strTitleText);
            }
            // Only location and visibility are mirrored into dependency properties for this axis,
            // matching the two fields set above.
            this.m_XAxisSecondary3D.SetCurrentValue(AxisX3D.LocationProperty, this.m_XAxisSecondary3D.m_location);
            this.m_XAxisSecondary3D.SetCurrentValue(AxisBase.VisibleProperty, this.m_XAxisSecondary3D.m_bVisible);
            base.SetCurrentValue(View3D.XAxisSecondary3DProperty, this.m_XAxisSecondary3D);
        }

        /// <summary>
        /// Creates the primary Y axis of the 3D view.
        /// </summary>
        private void CreateYAxisPrimary()
        {
            // Reuses an existing primary Y axis and keeps its settings.
            if (this.m_YAxisPrimary3D != null)
            {
                this.m_YAxisPrimary3D.OwnerNode = this;
                return;
            }
            this.m_YAxisPrimary3D = new AxisY3D(this, true);
            if (this.m_YAxisPrimary3D.m_title != null)
            {
                this.m_YAxisPrimary3D.m_title.m_strTitleText = StringResources.GetString(0xAB21);
            }
            // Defaults for the primary Y axis: front left vertical edge, visible.
            this.m_YAxisPrimary3D.m_location = AxisYLocation3D.FrontLeft;
            this.m_YAxisPrimary3D.m_bVisible = true;
            if (this.m_YAxisPrimary3D.m_title != null)
            {
                this.m_YAxisPrimary3D.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_YAxisPrimary3D.m_title.m_strTitleText);
            }
            this.m_YAxisPrimary3D.SetCurrentValue(AxisY3D.LocationProperty, this.m_YAxisPrimary3D.m_location);
            this.m_YAxisPrimary3D.SetCurrentValue(AxisBase.VisibleProperty, this.m_YAxisPrimary3D.m_bVisible);
            base.SetCurrentValue(View3D.YAxisPrimary3DProperty, this.m_YAxisPrimary3D);
        }
        /// <summary>
        /// Creates the secondary Y axis of the 3D view.
        /// </summary>
        private void CreateYAxisSecondary()
        {
            // Reuses an existing secondary Y axis and keeps its settings.
            if (this.m_YAxisSecondary3D != null)
            {
                this.m_YAxisSecondary3D.OwnerNode = this;
                return;
            }
            this.m_YAxisSecondary3D = new AxisY3D(this, false);
            if (this.m_YAxisSecondary3D.m_title != null)
            {
                this.m_YAxisSecondary3D.m_title.m_strTitleText = StringResources.GetString(0xAB34);
            }
            // Placed on the back right edge, diagonally opposite the primary's front left edge,
            // and hidden by default.
            this.m_YAxisSecondary3D.m_location = AxisYLocation3D.BackRight;
            this.m_YAxisSecondary3D.m_bVisible = false;
            if (this.m_YAxisSecondary3D.m_title != null)
            {
                this.m_YAxisSecondary3D.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_YAxisSecondary3D.m_title.m_strTitleText);
            }
            this.m_YAxisSecondary3D.SetCurrentValue(AxisY3D.LocationProperty, this.m_YAxisSecondary3D.m_location);
            this.m_YAxisSecondary3D.SetCurrentValue(AxisBase.VisibleProperty, this.m_YAxisSecondary3D.m_bVisible);
            base.SetCurrentValue(View3D.YAxisSecondary3DProperty, this.m_YAxisSecondary3D);
        }

        /// <summary>
        /// Creates the primary Z axis of the 3D view.
        /// </summary>
        private void CreateZAxisPrimary()
        {
            // Reuses an existing primary Z axis and keeps its settings.
            if (this.m_ZAxisPrimary3D != null)
            {
                this.m_ZAxisPrimary3D.OwnerNode = this;
                return;
            }
            this.m_ZAxisPrimary3D = new AxisZ3D(this, true);
            if (this.m_ZAxisPrimary3D.m_title != null)
            {
                this.m_ZAxisPrimary3D.m_title.m_strTitleText = StringResources.GetString(0xAB00);
            }
            // Defaults for the primary Z axis: bottom right edge, drawn in the XZ plane, labels
            // outside, visible.
            this.m_ZAxisPrimary3D.m_location = AxisZLocation3D.BottomRight;
            this.m_ZAxisPrimary3D.m_orientationPlane = PlaneZAxis3D.XZ;
            this.m_ZAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            this.m_ZAxisPrimary3D.m_bVisible = true;
            if (this.m_ZAxisPrimary3D.m_title != null)
            {
                this.m_ZAxisPrimary3D.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_ZAxisPrimary3D.m_title.m_strTitleText);
            }
            this.m_ZAxisPrimary3D.SetCurrentValue(AxisZ3D.LocationProperty, this.m_ZAxisPrimary3D.m_location);
            this.m_ZAxisPrimary3D.SetCurrentValue(AxisZ3D.OrientationProperty, this.m_ZAxisPrimary3D.m_orientationPlane);
            this.m_ZAxisPrimary3D.SetCurrentValue(Axis3DBase.CornerAlignmentProperty, this.m_ZAxisPrimary3D.m_alignment);
            this.m_ZAxisPrimary3D.SetCurrentValue(AxisBase.VisibleProperty, this.m_ZAxisPrimary3D.m_bVisible);
            base.SetCurrentValue(View3D.ZAxisPrimary3DProperty, this.m_ZAxisPrimary3D);
        }
        /// <summary>
        /// Creates the secondary Z axis of the 3D view.
        /// </summary>
        private void CreateZAxisSecondary()
        {
            // Reuses an existing secondary Z axis and keeps its settings.
            if (this.m_ZAxisSecondary3D != null)
            {
                this.m_ZAxisSecondary3D.OwnerNode = this;
                return;
            }
            this.m_ZAxisSecondary3D = new AxisZ3D(this, false);
            if (this.m_ZAxisSecondary3D.m_title != null)
            {
                this.m_ZAxisSecondary3D.m_title.m_strTitleText = StringResources.GetString(0xAB11);
            }
            // Placed on the bottom left edge, opposite the primary's bottom right edge, and hidden
            // by default.
            this.m_ZAxisSecondary3D.m_location = AxisZLocation3D.BottomLeft;
            this.m_ZAxisSecondary3D.m_bVisible = false;
            if (this.m_ZAxisSecondary3D.m_title != null)
            {
                this.m_ZAxisSecondary3D.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_ZAxisSecondary3D.m_title.m_strTitleText);
            }
            this.m_ZAxisSecondary3D.SetCurrentValue(AxisZ3D.LocationProperty, this.m_ZAxisSecondary3D.m_location);
            // m_orientationPlane is not assigned in this method, so the property receives the
            // constructor's default orientation.
            this.m_ZAxisSecondary3D.SetCurrentValue(AxisZ3D.OrientationProperty, this.m_ZAxisSecondary3D.m_orientationPlane);
            this.m_ZAxisSecondary3D.SetCurrentValue(AxisBase.VisibleProperty, this.m_ZAxisSecondary3D.m_bVisible);
            base.SetCurrentValue(View3D.ZAxisSecondary3DProperty, this.m_ZAxisSecondary3D);
        }
        /// <summary>
        /// Creates the bar view options of the 3D view.
        /// </summary>
        private void CreateBarViewOptions()
        {
            // Reuses existing bar view options and keeps their settings.
            if (this.m_barViewOptions != null)
            {
                this.m_barViewOptions.OwnerNode = this;
                return;
            }
            // No defaults are set here; the object is published with whatever its constructor
            // gives it.
            this.m_barViewOptions = new BarViewOptions3D(this);
            base.SetCurrentValue(View3D.BarViewOptionsProperty, this.m_barViewOptions);
        }
        /// <summary>
        /// Creates the orientation arrows of the 3D view.
        /// </summary>
        private void CreateOrientationArrows()
        {
            // Reuses existing orientation arrow options and keeps their settings.
            if (this.m_orientationArrowsOptions != null)
            {
                this.m_orientationArrowsOptions.OwnerNode = this;
                return;
            }
            this.m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);
            base.SetCurrentValue(View3D.OrientationArrowsProperty, this.m_orientationArrowsOptions);
        }

        /// <summary>
        /// Creates the bottom wall of the 3D view.
        /// </summary>
        private void CreateWallBottom()
        {
            // An existing bottom wall is re-owned but not appended to m_allWalls again, which
            // keeps that list free of duplicates.
            if (this.m_wallBottom != null)
            {
                this.m_wallBottom.OwnerNode = this;
                return;
            }
            this.m_wallBottom = new WallXZ(this, WallType.Bottom);
            this.m_wallBottom.m_bVisible = true;
            // The internal grid strip value and the public one written to GridStripsProperty must
            // describe the same choice (both directions here), so a change to one needs the
            // matching change to the other.
            this.m_wallBottom.m_wallGridStrips = WallGridStripsInternal.XZBoth;
            this.m_wallBottom.SetCurrentValue(WallBase.VisibleProperty, this.m_wallBottom.m_bVisible);
            this.m_wallBottom.SetCurrentValue(WallXZ.GridStripsProperty, WallGridStripXZ.Both);
            base.SetCurrentValue(View3D.WallOnBottomProperty, this.m_wallBottom);
            // Walls are appended in creation order: bottom, top, left, right, back, front.
            this.m_allWalls.Add(this.m_wallBottom);
        }
        /// <summary>
        /// Creates the top wall of the 3D view.
        /// </summary>
        private void CreateWallTop()
        {
            // An existing top wall is re-owned but not appended to m_allWalls again.
            if (this.m_wallTop != null)
            {
                this.m_wallTop.OwnerNode = this;
                return;
            }
            this.m_wallTop = new WallXZ(this, WallType.Top);
            // Of the six walls, this is the only one hidden by default.
            this.m_wallTop.m_bVisible = false;
            this.m_wallTop.m_wallGridStrips = WallGridStripsInternal.XZBoth;
            this.m_wallTop.SetCurrentValue(WallBase.VisibleProperty, this.m_wallTop.m_bVisible);
            this.m_wallTop.SetCurrentValue(WallXZ.GridStripsProperty, WallGridStripXZ.Both);
            base.SetCurrentValue(View3D.WallOnTopProperty, this.m_wallTop);
            this.m_allWalls.Add(this.m_wallTop);
        }
        /// <summary>
        /// Creates the left wall of the 3D view.
        /// </summary>
        private void CreateWallLeft()
        {
            // An existing left wall is re-owned but not appended to m_allWalls again.
            if (this.m_wallLeft != null)
            {
                this.m_wallLeft.OwnerNode = this;
                return;
            }
            this.m_wallLeft = new WallYZ(this, WallType.Left);
            this.m_wallLeft.m_bVisible = true;
            // Side walls default to Y-only grid strips, set in both the internal field and the
            // public property.
            this.m_wallLeft.m_wallGridStrips = WallGridStripsInternal.YZOnlyY;
            this.m_wallLeft.SetCurrentValue(WallBase.VisibleProperty, this.m_wallLeft.m_bVisible);
            this.m_wallLeft.SetCurrentValue(WallYZ.GridStripsProperty, WallGridStripYZ.Y);
            base.SetCurrentValue(View3D.WallOnLeftProperty, this.m_wallLeft);
            this.m_allWalls.Add(this.m_wallLeft);
        }
        /// <summary>
        /// Creates the right wall of the 3D view.
        /// </summary>
        private void CreateWallRight()
        {
            // An existing right wall is re-owned but not appended to m_allWalls again.
            if (this.m_wallRight != null)
            {
                this.m_wallRight.OwnerNode = this;
                return;
            }
            this.m_wallRight = new WallYZ(this, WallType.Right);
            this.m_wallRight.m_bVisible = true;
            this.m_wallRight.m_wallGridStrips = WallGridStripsInternal.YZOnlyY;
            this.m_wallRight.SetCurrentValue(WallBase.VisibleProperty, this.m_wallRight.m_bVisible);
            this.m_wallRight.SetCurrentValue(WallYZ.GridStripsProperty, WallGridStripYZ.Y);
            base.SetCurrentValue(View3D.WallOnRightProperty, this.m_wallRight);
            this.m_allWalls.Add(this.m_wallRight);
        }
        /// <summary>
        /// Creates the back wall of the 3D view.
        /// </summary>
        private void CreateWallBack()
        {
            // An existing back wall is re-owned but not appended to m_allWalls again.
            if (this.m_wallBack != null)
            {
                this.m_wallBack.OwnerNode = this;
                return;
            }
            this.m_wallBack = new WallXY(this, WallType.Back);
            this.m_wallBack.m_bVisible = true;
            // The two grid colours are swapped through a temporary: if dim1 is A and dim2 is B,
            // afterward dim1 is B and dim2 is A, and the UI fields are passed by reference
            // alongside.
            ColorRD tempColorX = this.m_wallBack.m_colorWallGridDim1;
            ChartTools.SetColor(ref this.m_wallBack.m_colorWallGridDim1, this.m_wallBack.m_colorWallGridDim2, ref this.m_wallBack.m_colorWallGridDim1UI);
            ChartTools.SetColor(ref this.m_wallBack.m_colorWallGridDim2, tempColorX, ref this.m_wallBack.m_colorWallGridDim2UI);
            this.m_wallBack.m_wallGridStrips = WallGridStripsInternal.XYOnlyY;
            this.m_wallBack.SetCurrentValue(WallBase.VisibleProperty, this.m_wallBack.m_bVisible);
            // After the swap, the X strip colour gets dim2 (the original dim1) and the Y strip
            // colour gets dim1 (the original dim2).
            this.m_wallBack.SetCurrentValue(WallXY.GridStripColorXProperty, ColorConversion.ToMediaColor(this.m_wallBack.m_colorWallGridDim2));
            this.m_wallBack.SetCurrentValue(WallXY.GridStripColorYProperty, ColorConversion.ToMediaColor(this.m_wallBack.m_colorWallGridDim1));
            this.m_wallBack.SetCurrentValue(WallXY.GridStripsProperty, WallGridStripXY.Y);
            base.SetCurrentValue(View3D.WallOnBackProperty, this.m_wallBack);
            this.m_allWalls.Add(this.m_wallBack);
        }
        /// <summary>
        /// Creates the front wall of the 3D view.
        /// </summary>
        private void CreateWallFront()
        {
            // An existing front wall is re-owned but not appended to m_allWalls again.
            if (this.m_wallFront != null)
            {
                this.m_wallFront.OwnerNode = this;
                return;
            }
            ColorRD wallBackGridColor = this.m_wallBack.m_colorWallGridDim1;
            this.m_wallFront = new WallXY(this, WallType.Front);
            this.m_wallFront.m_bVisible = true;
            // The temporary is reloaded from the front wall's own first grid colour, so the two
            // calls below swap the front wall's two colours just as the back wall's were swapped.
            wallBackGridColor = this.m_wallFront.m_colorWallGridDim1;
            ChartTools.SetColor(ref this.m_wallFront.m_colorWallGridDim1, this.m_wallFront.m_colorWallGridDim2, ref this.m_wallFront.m_colorWallGridDim1UI);
            ChartTools.SetColor(ref this.m_wallFront.m_colorWallGridDim2, wallBackGridColor, ref this.m_wallFront.m_colorWallGridDim2UI);
            this.m_wallFront.m_wallGridStrips = WallGridStripsInternal.XYOnlyY;
            this.m_wallFront.SetCurrentValue(WallBase.VisibleProperty, this.m_wallFront.m_bVisible);
            // As on the back wall, the X strip colour comes from dim2 and the Y strip colour from
            // dim1 after the swap.
            this.m_wallFront.SetCurrentValue(WallXY.GridStripColorXProperty, ColorConversion.ToMediaColor(this.m_wallFront.m_colorWallGridDim2));
            this.m_wallFront.SetCurrentValue(WallXY.GridStripColorYProperty, ColorConversion.ToMediaColor(this.m_wallFront.m_colorWallGridDim1));
            this.m_wallFront.SetCurrentValue(WallXY.GridStripsProperty, WallGridStripXY.Y);
            base.SetCurrentValue(View3D.WallOnFrontProperty, this.m_wallFront);
            this.m_allWalls.Add(this.m_wallFront);
        }

        /// <summary>
        /// Creates the legend box of the 3D view.
        /// </summary>
        private void CreateLegendBox()
        {
            // Reuses an existing legend box and keeps its settings.
            if (this.m_legendBox3D != null)
            {
                this.m_legendBox3D.OwnerNode = this;
                return;
            }
            this.m_legendBox3D = new LegendBox3D(this);
            // Defaults: bottom right, vertical column-span layout, visible.
            this.m_legendBox3D.m_position = LegendBoxPosition.BottomRight;
            this.m_legendBox3D.m_layout = LegendBoxLayout.VerticalColumnSpan;
            this.m_legendBox3D.m_bVisible = true;
            this.m_legendBox3D.SetCurrentValue(LegendBox3DBase.PositionProperty, this.m_legendBox3D.m_position);
            this.m_legendBox3D.SetCurrentValue(LegendBoxBase.LayoutProperty, this.m_legendBox3D.m_layout);
            // The offset keeps the values its constructor set; they are only mirrored into the
            // offset's X and Y properties so the properties match the fields.
            this.m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.XProperty, this.m_legendBox3D.m_offset.m_iX);
            this.m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.YProperty, this.m_legendBox3D.m_offset.m_iY);
            this.m_legendBox3D.SetCurrentValue(LegendBoxBase.VisibleProperty, this.m_legendBox3D.m_bVisible);
            base.SetCurrentValue(View3D.LegendBoxProperty, this.m_legendBox3D);
        }
        /// <summary>
        /// Creates the zoom and pan options of the 3D view.
        /// </summary>
        private void CreateZoomPanOptions()
        {
            // Reuses existing zoom and pan options and keeps their settings.
            if (this.m_zoomPanOptions != null)
            {
                this.m_zoomPanOptions.OwnerNode = this;
                return;
            }
            // Like the bar view options, published with constructor defaults and no extra setup.
            this.m_zoomPanOptions = new ZoomPanOptions3D(this);
            base.SetCurrentValue(View3D.ZoomPanOptionsProperty, this.m_zoomPanOptions);
        }
    }
}

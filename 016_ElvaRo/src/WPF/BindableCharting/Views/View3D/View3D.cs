/*
 * Builds and tears down the parts owned by a 3D chart view: six axes, six walls, a legend box,
 * option objects, a frame box, a data cursor and the series, model and annotation collections.
 * Both constructors end in Construct, which runs one Create helper per part and then assigns fresh
 * collections through the view's properties. Each shown Create helper either points an existing
 * part's owner back at this view, or builds a default part, copies its field values into its
 * dependency properties with SetCurrentValue and publishes it through the matching view property.
 * Dispose frees series, models, collections, axes, walls and options, then nulls the fields and
 * calls the base Dispose.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using GDI = System.Drawing;
using ElvaRo.WPF.BindableCharting.DataCursor;
using SharpDX;
#endregion // Using Directives

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    /// <remarks>
    /// This is the 3D extension to the <see cref="T:System.Windows.DependencyObject"/> class.
    /// </remarks>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Primary and secondary axis for each dimension, built by the Create helpers below; only
        /// the three primary axes start visible.
        /// </summary>
        internal AxisX3D m_XAxisPrimary3D;
        internal AxisX3D m_XAxisSecondary3D;
        internal AxisY3D m_YAxisPrimary3D;
        internal AxisY3D m_YAxisSecondary3D;
        internal AxisZ3D m_ZAxisPrimary3D;
        internal AxisZ3D m_ZAxisSecondary3D;

        /// <summary>
        /// Walls of the plot box: left and right lie in the YZ plane, back and front in XY, top and
        /// bottom in XZ.
        /// </summary>
        internal WallYZ m_wallLeft;
        internal WallYZ m_wallRight;
        internal WallXY m_wallBack;
        internal WallXY m_wallFront;
        internal WallXZ m_wallTop;
        internal WallXZ m_wallBottom;

        /// <summary>
        /// Excluded from serialization by NonSerialized; Dispose disposes its items and clears it
        /// along with m_listWalls.
        /// </summary>
        [NonSerialized]
        internal List<WallBase> m_listWallsSorted = new List<WallBase>();
        /// <summary>
        /// Each wall Create helper appends the wall it builds, so after Construct this holds up to
        /// six walls in the order bottom, top, left, right, back, front.
        /// </summary>
        [NonSerialized]
        internal List<WallBase> m_listWalls = new List<WallBase>();

        /// <summary>
        /// Initialized inline, but Dispose sets these series list fields to null, so they are only
        /// usable until the view is disposed.
        /// </summary>
        internal SurfaceMeshSeries3DCollection m_listSurfaceMeshSeries3D = new SurfaceMeshSeries3DCollection();
        internal SurfaceGridSeries3DCollection m_listSurfaceGridSeries3D = new SurfaceGridSeries3DCollection();
        internal WaterfallSeries3DCollection m_listWaterfallSeries3D = new WaterfallSeries3DCollection();
        internal Annotation3DCollection m_listAnnotations = new Annotation3DCollection();
        int m_listPreviousSeriesCount = 0;

        internal bool m_bUseFlatShading = false;
        internal bool m_bClipDrawingOnAxesRange = false;

        /// <summary>
        /// Starts at float.MaxValue so that any real squared distance compared against it is
        /// smaller and replaces it as the closest one.
        /// </summary>
        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;


        /// <summary>
        /// Per-kind object counters, excluded from serialization by NonSerialized.
        /// </summary>
        [NonSerialized]
        int m_iSurfaceMeshSeriesCount = 0;
        [NonSerialized]
        int m_iSurfaceGridSeriesCount = 0;
        [NonSerialized]
        int m_iWaterfallSeriesCount = 0;
        [NonSerialized]
        int m_iPointLineSeriesCount = 0;
        [NonSerialized]
        int m_iBarSeriesCount = 0;
        [NonSerialized]
        int m_iMeshModelCount = 0;
        [NonSerialized]
        int m_iVolumeModelCount = 0;
        [NonSerialized]
        int m_iRectanglesCount = 0;

        //Range Pan or zoom starting values
        internal double m_rangePanOrZoomStartAMin = 0;
        /// <summary>
        /// These four values start at zero and have no other assignment in this class.
        /// </summary>
        internal double m_rangePanOrZoomStartAMax = 0;
        internal double m_rangePanOrZoomStartBMin = 0;
        internal double m_rangePanOrZoomStartBMax = 0;

        /// <summary>
        /// Draw data and style for the zoom box; not serialized.
        /// </summary>
        [NonSerialized]
        internal DrawData m_ddZoomBox;
        [NonSerialized]
        internal DrawData m_ddZoomBoxEdge;
        [NonSerialized]
        internal ZoomBoxStyle m_eZoomBoxStyle;

        /// <summary>
        /// Starts with every coordinate at double.MinValue rather than zero.
        /// </summary>
        [NonSerialized]
        PointDouble3D m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        [NonSerialized]
        Vector3 m_v3FrontTopLeft;
        [NonSerialized]
        Vector3 m_v3BackBottomRight;

        /// <summary>
        /// Transient picking state kept between input events (rays, a plane, a distance and
        /// intersection points); NonSerialized keeps it out of serialized output.
        /// </summary>
        [NonSerialized]
        Ray m_rayMouseDown;
        [NonSerialized]
        Vector3 m_zoomPointIntersectStartW;
        [NonSerialized]
        UserInteractiveDeviceButtonAction3D m_zoomPlaneForSingleAxis;

        [NonSerialized]
        PointDouble3D m_movePointStart;
        [NonSerialized]
        Plane m_planeOnMovePointLast;
        [NonSerialized]
        Ray m_rayOnMovePoint;
        [NonSerialized]
        float m_fDistanceMovePoint;
        [NonSerialized]
        Vector3 m_pointIntersectStartW;

        /// <summary>
        /// Constructor for 3D view class.
        /// </summary>
        /// <remarks>
        /// This is the 3D extension to the <see cref="T:System.Windows.DependencyObject"/> class.
        /// </remarks>
        public View3D()
            : this(null)
        { }
        /// <summary>
        /// Not initialized where declared; Dispose checks each of these for null before touching
        /// it.
        /// </summary>
        internal BarSeries3DCollection m_listBarSeries3D;
        internal PointLineSeries3DCollection m_listPointLineSeries3D;
        internal MeshModelCollection m_listMeshModels;
        internal Rectangle3DCollection m_listRectangles;
        internal Polygon3DCollection m_listPolygons;
        /// <summary>
        /// The instance created here is replaced by a new FrameBox in CreateFrameBox when no frame
        /// box object exists yet.
        /// </summary>
        FrameBox m_frameBoxInt = new FrameBox();

        /// <summary>
        /// Wraps m_frameBoxInt; built and owned together with it in CreateFrameBox.
        /// </summary>
        [NonSerialized]
        FrameBoxObject m_frameBoxObject;

        /// <summary>
        /// Start and end values of a zoom operation; not serialized.
        /// </summary>
        [NonSerialized]
        internal PointDouble3D m_valueZoomStart;
        [NonSerialized]
        internal PointDouble3D m_valueZoomEnd;

        /// <summary>
        /// Nearest objects under the pointer, as hit info records; not serialized.
        /// </summary>
        [NonSerialized]
        List<UserInteractiveObjectHitInfo3D> m_listNearestMousedObjects;

        /// <summary>
        /// Constructor for 3D view class.
        /// </summary>
        /// <remarks>
        /// This is the 3D extension to the <see cref="T:System.Windows.DependencyObject"/> class.
        /// </remarks>
        public View3D(LightningChart owner)
            : base(owner)
        {
            // Runs only after the base constructor has finished with the owner.
            Construct();
        }
        /// <summary>
        /// The order of the Create calls matters: CreateWallFront reads m_wallBack, so the back
        /// wall must be built before the front wall or that read throws on null. The wall helpers
        /// also fill m_listWalls in this call order. The collections are assigned last, after every
        /// sub-object exists.
        /// </summary>
        void Construct()
        {
            CreateXAxisPrimary3D();
            CreateXAxisSecondary3D();
            CreateYAxisPrimary3D();
            CreateYAxisSecondary3D();
            CreateZAxisPrimary3D();
            CreateZAxisSecondary3D();
            CreateaBarViewOptions();
            CreateaOrientationArrowsOptions();
            CreateWallBottom();
            CreateWallTop();
            CreateWallLeft();
            CreateWallRight();
            CreateWallBack();
            CreateWallFront();
            CreateLegendBox3D();
            CreateZoomPanOptions();
            CreateFrameBox();
            CreateDataCursor();
            
            // Each collection is assigned through its property, so whatever that property's setter
            // does runs for the new empty collection.
            Annotations = new Annotation3DCollection();            
            BarSeries3D = new BarSeries3DCollection();
            Lights = new Light3DCollection();
            MeshModels = new MeshModelCollection();
            VolumeModels = new VolumeModelCollection();
            PointLineSeries3D = new PointLineSeries3DCollection();
            Polygons = new Polygon3DCollection();            
            Rectangles = new Rectangle3DCollection();           
            SurfaceGridSeries3D = new SurfaceGridSeries3DCollection();
            SurfaceMeshSeries3D = new SurfaceMeshSeries3DCollection();
            WaterfallSeries3D = new WaterfallSeries3DCollection();
        }
        void CreateXAxisPrimary3D()
        {
            // An axis already present only gets its owner set back to this view; none of its
            // settings are touched.
            if (m_XAxisPrimary3D != null)
            {
                m_XAxisPrimary3D.m_owner = this;
            }
            else
            {
                // Passes true as the second argument, where the secondary X axis passes false.
                m_XAxisPrimary3D = new AxisX3D(this, true);
                // The title can be null, so every title access in these helpers is guarded.
                if (m_XAxisPrimary3D.m_title != null)
                {
                    m_XAxisPrimary3D.m_title.m_strTitleText = "Primary X";
                }
                m_XAxisPrimary3D.m_location = AxisXLocation3D.BottomFront;
                m_XAxisPrimary3D.m_orientationPlane = PlaneXAxis3D.XY;
                m_XAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
                m_XAxisPrimary3D.m_bVisible = true;
                if (m_XAxisPrimary3D.m_title != null)
                {
                    m_XAxisPrimary3D.m_title.SetCurrentValue(TitleBase.TextProperty,
                        m_XAxisPrimary3D.m_title.m_strTitleText);
                }
                // Fields are set first and then copied into the dependency properties, so both
                // hold the same defaults; SetCurrentValue changes the effective value without
                // replacing a local value or binding.
                m_XAxisPrimary3D.SetCurrentValue(AxisX3D.LocationProperty,
                    m_XAxisPrimary3D.m_location);
                m_XAxisPrimary3D.SetCurrentValue(AxisX3D.OrientationProperty,
                    m_XAxisPrimary3D.m_orientationPlane);
                m_XAxisPrimary3D.SetCurrentValue(Axis3DBase.CornerAlignmentProperty,
                    m_XAxisPrimary3D.m_alignment);
                m_XAxisPrimary3D.SetCurrentValue(AxisBase.VisibleProperty,
                    m_XAxisPrimary3D.m_bVisible);
                // Publishes the new axis through the view's own property once it is fully set up.
                SetCurrentValue(XAxisPrimary3DProperty, m_XAxisPrimary3D);
            }
        }
        /// <summary>
        /// Same pattern as the primary X axis, but only location, visibility and title are set;
        /// orientation and corner alignment keep the values the AxisX3D constructor gave them. The
        /// axis starts hidden.
        /// </summary>
        void CreateXAxisSecondary3D()
        {
            if (m_XAxisSecondary3D != null)
            {
                m_XAxisSecondary3D.m_owner = this;
            }
            else
            {
                m_XAxisSecondary3D = new AxisX3D(this, false);
                if (m_XAxisSecondary3D.m_title != null)
                {
                    m_XAxisSecondary3D.m_title.m_strTitleText = "Secondary X";
                }
                m_XAxisSecondary3D.m_location = AxisXLocation3D.BottomBack;
                m_XAxisSecondary3D.m_bVisible = false;
                if (m_XAxisSecondary3D.m_title != null)
                {
                    m_XAxisSecondary3D.m_title.SetCurrentValue(TitleBase.TextProperty,
                        m_XAxisSecondary3D.m_title.m_strTitleText);
                }
                m_XAxisSecondary3D.SetCurrentValue(AxisX3D.LocationProperty,
                    m_XAxisSecondary3D.m_location);
                m_XAxisSecondary3D.SetCurrentValue(AxisBase.VisibleProperty,
                    m_XAxisSecondary3D.m_bVisible);
                SetCurrentValue(XAxisSecondary3DProperty, m_XAxisSecondary3D);
            }
        }
        /// <summary>
        /// Builds the primary Y axis at the front left, visible; unlike X and Z, no orientation
        /// plane or alignment is set here.
        /// </summary>
        void CreateYAxisPrimary3D()
        {
            if (m_YAxisPrimary3D != null)
            {
                m_YAxisPrimary3D.m_owner = this;
            }
            else
            {
                m_YAxisPrimary3D = new AxisY3D(this, true);
                if (m_YAxisPrimary3D.m_title != null)
                {
                    m_YAxisPrimary3D.m_title.m_strTitleText = "Primary Y";
                }
                m_YAxisPrimary3D.m_location = AxisYLocation3D.FrontLeft;
                m_YAxisPrimary3D.m_bVisible = true;
                if (m_YAxisPrimary3D.m_title != null)
                {
                    m_YAxisPrimary3D.m_title.SetCurrentValue(TitleBase.TextProperty,
                        m_YAxisPrimary3D.m_title.m_strTitleText);
                }
                m_YAxisPrimary3D.SetCurrentValue(AxisY3D.LocationProperty,
                    m_YAxisPrimary3D.m_location);
                m_YAxisPrimary3D.SetCurrentValue(AxisBase.VisibleProperty,
                    m_YAxisPrimary3D.m_bVisible);
                SetCurrentValue(YAxisPrimary3DProperty, m_YAxisPrimary3D);
            }
        }
        /// <summary>
        /// Builds the hidden secondary Y axis at the back right, with the same steps as the primary
        /// Y axis.
        /// </summary>
        void CreateYAxisSecondary3D()
        {
            if (m_YAxisSecondary3D != null)
            {
                m_YAxisSecondary3D.m_owner = this;
            }
            else
            {
                m_YAxisSecondary3D = new AxisY3D(this, false);
                if (m_YAxisSecondary3D.m_title != null)
                {
                    m_YAxisSecondary3D.m_title.m_strTitleText = "Secondary Y";
                }
                m_YAxisSecondary3D.m_location = AxisYLocation3D.BackRight;
                m_YAxisSecondary3D.m_bVisible = false;
                if (m_YAxisSecondary3D.m_title != null)
                {
                    m_YAxisSecondary3D.m_title.SetCurrentValue(TitleBase.TextProperty,
                        m_YAxisSecondary3D.m_title.m_strTitleText);
                }
                m_YAxisSecondary3D.SetCurrentValue(AxisY3D.LocationProperty,
                    m_YAxisSecondary3D.m_location);
                m_YAxisSecondary3D.SetCurrentValue(AxisBase.VisibleProperty,
                    m_YAxisSecondary3D.m_bVisible);
                SetCurrentValue(YAxisSecondary3DProperty, m_YAxisSecondary3D);
            }
        }
        /// <summary>
        /// Builds the visible primary Z axis at the bottom right, laid in the XZ plane with Outside
        /// corner alignment.
        /// </summary>
        void CreateZAxisPrimary3D()
        {
            if (m_ZAxisPrimary3D != null)
            {
                m_ZAxisPrimary3D.m_owner = this;
            }
            else
            {
                m_ZAxisPrimary3D = new AxisZ3D(this, true);
                if (m_ZAxisPrimary3D.m_title != null)
                {
                    m_ZAxisPrimary3D.m_title.m_strTitleText = "Primary Z";
                }
                m_ZAxisPrimary3D.m_location = AxisZLocation3D.BottomRight;
                m_ZAxisPrimary3D.m_orientationPlane = PlaneZAxis3D.XZ;
                m_ZAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
                m_ZAxisPrimary3D.m_bVisible = true;
                if (m_ZAxisPrimary3D.m_title != null)
                {
                    m_ZAxisPrimary3D.m_title.SetCurrentValue(TitleBase.TextProperty,
                        m_ZAxisPrimary3D.m_title.m_strTitleText);
                }
                m_ZAxisPrimary3D.SetCurrentValue(AxisZ3D.LocationProperty,
                    m_ZAxisPrimary3D.m_location);
                m_ZAxisPrimary3D.SetCurrentValue(AxisZ3D.OrientationProperty,
                    m_ZAxisPrimary3D.m_orientationPlane);
                m_ZAxisPrimary3D.SetCurrentValue(Axis3DBase.CornerAlignmentProperty,
                    m_ZAxisPrimary3D.m_alignment);
                m_ZAxisPrimary3D.SetCurrentValue(AxisBase.VisibleProperty,
                    m_ZAxisPrimary3D.m_bVisible);
                SetCurrentValue(ZAxisPrimary3DProperty, m_ZAxisPrimary3D);
            }
        }
        /// <summary>
        /// Builds the hidden secondary Z axis at the bottom left.
        /// </summary>
        void CreateZAxisSecondary3D()
        {
            if (m_ZAxisSecondary3D != null)
            {
                m_ZAxisSecondary3D.m_owner = this;
            }
            else
            {
                m_ZAxisSecondary3D = new AxisZ3D(this, false);
                if (m_ZAxisSecondary3D.m_title != null)
                {
                    m_ZAxisSecondary3D.m_title.m_strTitleText = "Secondary Z";
                }
                m_ZAxisSecondary3D.m_location = AxisZLocation3D.BottomLeft;
                m_ZAxisSecondary3D.m_bVisible = false;
                if (m_ZAxisSecondary3D.m_title != null)
                {
                    m_ZAxisSecondary3D.m_title.SetCurrentValue(TitleBase.TextProperty,
                        m_ZAxisSecondary3D.m_title.m_strTitleText);
                }
                // m_orientationPlane is not assigned in this helper, so the value pushed below is
                // whatever the AxisZ3D constructor set.
                m_ZAxisSecondary3D.SetCurrentValue(AxisZ3D.LocationProperty,
                    m_ZAxisSecondary3D.m_location);
                m_ZAxisSecondary3D.SetCurrentValue(AxisZ3D.OrientationProperty,
                    m_ZAxisSecondary3D.m_orientationPlane);
                m_ZAxisSecondary3D.SetCurrentValue(AxisBase.VisibleProperty,
                    m_ZAxisSecondary3D.m_bVisible);
                SetCurrentValue(ZAxisSecondary3DProperty, m_ZAxisSecondary3D);
            }
        }
        /// <summary>
        /// Same reuse-or-create pattern with no defaults beyond what the BarViewOptions3D
        /// constructor sets.
        /// </summary>
        void CreateaBarViewOptions()
        {
            if (m_barViewOptions != null)
            {
                m_barViewOptions.m_owner = this;
            }
            else
            {
                m_barViewOptions = new BarViewOptions3D(this);
                SetCurrentValue(BarViewOptionsProperty, m_barViewOptions);
            }
        }
        /// <summary>
        /// Same reuse-or-create pattern for the orientation arrows options.
        /// </summary>
        void CreateaOrientationArrowsOptions()
        {
            if (m_orientationArrowsOptions != null)
            {
                m_orientationArrowsOptions.m_owner = this;
            }
            else
            {
                m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);
                SetCurrentValue(OrientationArrowsProperty, m_orientationArrowsOptions);
            }
        }
        /// <summary>
        /// Builds the visible bottom wall with grid strips in both directions.
        /// </summary>
        void CreateWallBottom()
        {
            if (m_wallBottom != null)
            {
                m_wallBottom.m_owner = this;
            }
            else
            {
                m_wallBottom = new WallXZ(this, WallType.Bottom);
                m_wallBottom.m_bVisible = true;
                // The field uses the shared WallGridStrip enum while the dependency property below
                // takes the wall-specific WallGridStripXZ; both are set to Both so they match.
                m_wallBottom.m_wallGridStrips = WallGridStrip.Both;

                m_wallBottom.SetCurrentValue(WallBase.VisibleProperty, m_wallBottom.m_bVisible);
                m_wallBottom.SetCurrentValue(WallXZ.GridStripsProperty, WallGridStripXZ.Both);
                SetCurrentValue(WallOnBottomProperty, m_wallBottom);
                m_listWalls.Add(m_wallBottom);
            }
        }
        /// <summary>
        /// Builds the top wall like the bottom one but hidden, so only the property is registered
        /// and the wall joins m_listWalls.
        /// </summary>
        void CreateWallTop()
        {
            if (m_wallTop != null)
            {
                m_wallTop.m_owner = this;
            }
            else
            {
                m_wallTop = new WallXZ(this, WallType.Top);
                m_wallTop.m_bVisible = false;
                m_wallTop.m_wallGridStrips = WallGridStrip.Both;
                
                m_wallTop.SetCurrentValue(WallBase.VisibleProperty, m_wallTop.m_bVisible);
                m_wallTop.SetCurrentValue(WallXZ.GridStripsProperty, WallGridStripXZ.Both);
                SetCurrentValue(WallOnTopProperty, m_wallTop);
                m_listWalls.Add(m_wallTop);
            }
        }
        /// <summary>
        /// Builds the visible left wall; the field value Dim1 is paired with WallGridStripYZ.Y on
        /// the dependency property.
        /// </summary>
        void CreateWallLeft()
        {
            if (m_wallLeft != null)
            {
                m_wallLeft.m_owner = this;
            }
            else
            {
                m_wallLeft = new WallYZ(this, WallType.Left);
                m_wallLeft.m_bVisible = true;
                m_wallLeft.m_wallGridStrips = WallGridStrip.Dim1;
                
                m_wallLeft.SetCurrentValue(WallBase.VisibleProperty, m_wallLeft.m_bVisible);
                m_wallLeft.SetCurrentValue(WallYZ.GridStripsProperty, WallGridStripYZ.Y);
                SetCurrentValue(WallOnLeftProperty, m_wallLeft);
                m_listWalls.Add(m_wallLeft);
            }
        }
        /// <summary>
        /// Builds the visible right wall, with the same settings as the left wall.
        /// </summary>
        void CreateWallRight()
        {
            if (m_wallRight != null)
            {
                m_wallRight.m_owner = this;
            }
            else
            {
                m_wallRight = new WallYZ(this, WallType.Right);
                m_wallRight.m_bVisible = true;
                m_wallRight.m_wallGridStrips = WallGridStrip.Dim1;

                m_wallRight.SetCurrentValue(WallBase.VisibleProperty, m_wallRight.m_bVisible);
                m_wallRight.SetCurrentValue(WallYZ.GridStripsProperty, WallGridStripYZ.Y);
                SetCurrentValue(WallOnRightProperty, m_wallRight);
                m_listWalls.Add(m_wallRight);
            }
        }
        /// <summary>
        /// Builds the visible back wall and swaps its two grid strip colors before publishing them.
        /// </summary>
        void CreateWallBack()
        {
            if (m_wallBack != null)
            {
                m_wallBack.m_owner = this;
            }
            else
            {
                m_wallBack = new WallXY(this, WallType.Back);
                m_wallBack.m_bVisible = true;
                // Swap trace: if Dim1 starts as color A and Dim2 as color B, colorTemp keeps A,
                // Dim1 becomes B, then Dim2 becomes A. Each call also receives the matching UI
                // field by ref.
                ColorRD
                    colorTemp = m_wallBack.m_colorWallGridDim1;
                ChartTools.SetColorRD(ref m_wallBack.m_colorWallGridDim1,
                    m_wallBack.m_colorWallGridDim2,
                        ref m_wallBack.m_colorWallGridDim1UI);
                ChartTools.SetColorRD(ref m_wallBack.m_colorWallGridDim2,
                    colorTemp,
                       ref m_wallBack.m_colorWallGridDim2UI);
                // The field value Dim2 is paired with WallGridStripXY.Y on the dependency
                // property.
                m_wallBack.m_wallGridStrips = WallGridStrip.Dim2;

                m_wallBack.SetCurrentValue(WallBase.VisibleProperty, m_wallBack.m_bVisible);
                // After the swap, the X strip color property takes Dim2 and the Y strip color
                // property takes Dim1.
                m_wallBack.SetCurrentValue(WallXY.GridStripColorXProperty,
                    m_wallBack.m_colorWallGridDim2.ToPlatColor());
                m_wallBack.SetCurrentValue(WallXY.GridStripColorYProperty,
                    m_wallBack.m_colorWallGridDim1.ToPlatColor());
                m_wallBack.SetCurrentValue(WallXY.GridStripsProperty, WallGridStripXY.Y);
                SetCurrentValue(WallOnBackProperty, m_wallBack);
                m_listWalls.Add(m_wallBack);
            }
        }
        /// <summary>
        /// Builds the visible front wall with the same color swap and strip settings as the back
        /// wall.
        /// </summary>
        void CreateWallFront()
        {
            if (m_wallFront != null)
            {
                m_wallFront.m_owner = this;
            }
            else
            {
                ColorRD colorTemp = m_wallBack.m_colorWallGridDim1;
                m_wallFront = new WallXY(this, WallType.Front);
                m_wallFront.m_bVisible = true;
                // colorTemp now holds the front wall's own original Dim1 color, which the second
                // SetColorRD call moves into Dim2.
                colorTemp = m_wallFront.m_colorWallGridDim1;
                ChartTools.SetColorRD(ref m_wallFront.m_colorWallGridDim1,
                    m_wallFront.m_colorWallGridDim2,
                        ref m_wallFront.m_colorWallGridDim1UI);
                ChartTools.SetColorRD(ref m_wallFront.m_colorWallGridDim2,
                    colorTemp,
                        ref m_wallFront.m_colorWallGridDim2UI);
                m_wallFront.m_wallGridStrips = WallGridStrip.Dim2;

                m_wallFront.SetCurrentValue(WallBase.VisibleProperty, m_wallFront.m_bVisible);
                m_wallFront.SetCurrentValue(WallXY.GridStripColorXProperty,
                    m_wallFront.m_colorWallGridDim2.ToPlatColor());
                m_wallFront.SetCurrentValue(WallXY.GridStripColorYProperty,
                    m_wallFront.m_colorWallGridDim1.ToPlatColor());
                m_wallFront.SetCurrentValue(WallXY.GridStripsProperty, WallGridStripXY.Y);
                SetCurrentValue(WallOnFrontProperty, m_wallFront);
                m_listWalls.Add(m_wallFront);
            }
        }
        /// <summary>
        /// Builds a visible legend box at the bottom right with the VerticalColumnSpan layout.
        /// </summary>
        void CreateLegendBox3D()
        {
            if (m_legendBox3D != null)
            {
                m_legendBox3D.m_owner = this;
            }
            else
            {
                m_legendBox3D = new LegendBox3D(this);
                m_legendBox3D.m_position = LegendBoxPosition.BottomRight;
                m_legendBox3D.m_layout = LegendBoxLayout.VerticalColumnSpan;
                m_legendBox3D.m_bVisible = true;
                m_legendBox3D.SetCurrentValue(LegendBox3DBase.PositionProperty,
                    m_legendBox3D.m_position);
                m_legendBox3D.SetCurrentValue(LegendBoxBase.LayoutProperty,
                    m_legendBox3D.m_layout);
                // The offset is its own dependency object, so its X and Y field values are pushed
                // into its own properties separately.
                m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.XProperty,
                    m_legendBox3D.m_offset.m_iX);
                m_legendBox3D.m_offset.SetCurrentValue(PointIntXY.YProperty,
                    m_legendBox3D.m_offset.m_iY);
                m_legendBox3D.SetCurrentValue(LegendBoxBase.VisibleProperty,
                    m_legendBox3D.m_bVisible);
                SetCurrentValue(LegendBoxProperty, m_legendBox3D);
            }
        }
        /// <summary>
        /// Same reuse-or-create pattern for the zoom and pan options.
        /// </summary>
        void CreateZoomPanOptions()
        {
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.m_owner = this;
            }
            else
            {
                m_zoomPanOptions = new ZoomPanOptions3D(this);
                SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
            }
        }
        /// <summary>
        /// The reuse check looks at the wrapper object, not at m_frameBoxInt.
        /// </summary>
        void CreateFrameBox()
        {
            if (m_frameBoxObject != null)
            {
                m_frameBoxObject.m_owner = this;
            }
            else
            {
                // A fresh FrameBox replaces the one from the field initializer; the wrapper is
                // built around it, and the FrameBox itself, not the wrapper, is published through
                // FrameBoxProperty.
                m_frameBoxInt = new FrameBox();
                m_frameBoxObject = new FrameBoxObject(this, m_frameBoxInt);
                SetCurrentValue(FrameBoxProperty, m_frameBoxInt);
            }
        }
        /// <summary>
        /// Frees the data cursor's item draw data (ViewXY.LayoutAndCallbacks and ViewSmith hold the same helper).
        /// </summary>
        private void DisposeDataCursorItemsDD(bool disposing)
        {
            // Does nothing when the view has no data cursor; the disposing flag is passed through
            // unchanged.
            if (m_dataCursor != null)
            {
                m_dataCursor.DisposeDataCursorItems(disposing);
            }
        }
        /// <summary>
        /// Disposes owned parts only when disposing is true; the data cursor item cleanup, nulling
        /// the fields and the base call run in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposes the 3D series collected by GetAll3DSeriesML and clears their lists
                // before models and other collections are freed.
                GetAll3DSeriesML().
                    TryDisposeAndClearLists();
                if (m_listMeshModels != null)
                {
                    // Each model frees its draw data before it is disposed, and the list is
                    // cleared afterwards so it holds no disposed models.
                    foreach (MeshModel model in m_listMeshModels)
                    {
                        model.FreeDrawData();
                        model.Dispose();
                    }
                    m_listMeshModels.Clear();
                }
                if (m_listVolumeModels != null)
                {
                    foreach (VolumeModel model in m_listVolumeModels)
                    {
                        model.FreeDrawData();
                        model.Dispose();
                    }
                    m_listVolumeModels.Clear();
                }
                // DisposeAllAndClear disposes each item and empties the collection in one call.
                if (m_listAnnotations != null)
                {
                    m_listAnnotations.DisposeAllAndClear();
                }
                if (m_listBarSeries3D != null)
                {
                    m_listBarSeries3D.DisposeAllAndClear();
                }
                if (m_listRectangles != null)
                {
                    m_listRectangles.DisposeAllAndClear();
                }
                if (m_listPolygons != null)
                {
                    m_listPolygons.DisposeAllAndClear();
                }
                // Each axis is disposed only if present; the Create helpers may have left a field
                // null if construction did not finish.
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
                // Walls are disposed one by one here and again through m_listWalls and
                // m_listWallsSorted below.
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
                if (m_frameBoxObject != null)
                {
                    m_frameBoxObject.Dispose();
                }
                if (m_listWalls != null)
                {
                    m_listWalls.DisposeAllAndClear();
                }
                if (m_listWallsSorted != null)
                {
                    m_listWallsSorted.DisposeAllAndClear();
                }
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }
            // Runs outside the disposing check so the data cursor's item draw data is handled on
            // both paths, with the flag passed on.
            DisposeDataCursorItemsDD(disposing);
            // Clearing the references means that, after disposal, the disposed parts can no longer
            // be reached through this view's fields.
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
            m_listWallsSorted = null;
            m_listWalls = null;
            m_frameBoxObject = null;
            m_frameBoxInt = null;
            m_dataCursor = null;
            // The base class is disposed last, after every part this class owns has been released.
            base.Dispose(disposing);
        }
    }
}

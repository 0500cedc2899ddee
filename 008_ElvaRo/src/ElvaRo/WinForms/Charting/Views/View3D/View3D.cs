/*
 * Builds and tears down a 3D chart view that owns a primary and a secondary axis for each of X, Y
 * and Z, six walls, option objects, a legend, a frame box, a data cursor and typed lists of series
 * and scene objects. The constructor runs a fixed sequence of ConstructFromEmpty helpers, and each
 * helper either points an existing member's parent at this view or creates a default. The setters
 * dispose a replaced instance, store the new one and re-parent it; the axis setters then refresh
 * every 3D series and call wsnvw. ImplDispose drops a node from the list matching its runtime
 * type, and Dispose disposes the owned parts, then nulls the fields before the base disposal. The
 * TRACE symbol defined here lets Trace calls in this file compile.
 */
#define TRACE
using System;
using System.ComponentModel;
using System.Collections.Generic;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using System.Windows.Forms;
using System.Xml.XPath;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Series3D;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using WallGridStrip = ElvaRo.Common.InternalEnums.WallGridStrip; // the walls' grid-strip choice

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// The 3-dimensional chart.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("3D view class.")]
    public partial class View3D : View3DBase
    { 
        #region members

        /// <summary>
        /// Passes a null owner to the main constructor, so a view built this way still gets the
        /// full default set of axes, walls and options.
        /// </summary>
        public View3D() : this(null)
        {
        }

        int m_listPreviousSeriesCount;

        /// <summary>
        /// The primary X axis defaults to visible at the bottom front in the XY plane. The
        /// secondary X axis defaults to hidden at the bottom back.
        /// </summary>
        internal ElvaRo.WinForms.Charting.Axes.AxisX3D m_XAxisPrimary3D;
        internal ElvaRo.WinForms.Charting.Axes.AxisX3D m_XAxisSecondary3D;

        /// <summary>
        /// The primary Y axis defaults to visible at the front left. The secondary Y axis defaults
        /// to hidden at the back right.
        /// </summary>
        internal ElvaRo.WinForms.Charting.Axes.AxisY3D m_YAxisPrimary3D;
        internal ElvaRo.WinForms.Charting.Axes.AxisY3D m_YAxisSecondary3D;

        /// <summary>
        /// The primary Z axis defaults to visible at the bottom right in the XZ plane. The
        /// secondary Z axis defaults to hidden at the bottom left.
        /// </summary>
        internal ElvaRo.WinForms.Charting.Axes.AxisZ3D m_ZAxisPrimary3D;
        internal ElvaRo.WinForms.Charting.Axes.AxisZ3D m_ZAxisSecondary3D;

        /// <summary>
        /// Each wall created by a ConstructFromEmpty helper is appended here, in the order bottom,
        /// top, left, right, back, front. Walls handed in through the SetValue_Wall methods are not
        /// added. Dispose disposes and clears the items.
        /// </summary>
        [NonSerialized] internal List<WallBase> m_listWallsInWalls1D = new List<WallBase>();
        /// <summary>
        /// Dispose disposes and clears its items like the one-dimension list.
        /// </summary>
        [NonSerialized] internal List<WallBase> m_listWallsInWalls2D = new List<WallBase>();
        /// <summary>
        /// The two walls in the YZ plane. Their setters force the normal to -X for the left wall
        /// and +X for the right wall.
        /// </summary>
        internal WallYZ m_wallLeft;
        internal WallYZ m_wallRight;

        /// <summary>
        /// The two walls in the XY plane. Their setters force the normal to +Z for the back wall
        /// and -Z for the front wall.
        /// </summary>
        internal WallXY m_wallBack;
        internal WallXY m_wallFront;

        /// <summary>
        /// The two walls in the XZ plane. Their setters force the normal to +Y for the top wall and
        /// -Y for the bottom wall.
        /// </summary>
        internal WallXZ m_wallTop;
        internal WallXZ m_wallBottom;

        internal bool m_bUseFlatShading;

        internal bool m_bClipDrawingOnAxesRange;
        /// <summary>
        /// When this is false, an axis setter given null stores null and returns before the series
        /// refresh and wsnvw run. The option setters then simply leave the field null.
        /// </summary>
        internal bool m_bInitComponents = true; // a null axis/option is replaced by a new default

        internal OrientationArrowsOptions3D m_orientationArrowsOptions;
        internal BarViewOptions3D m_barViewOptions;

        internal LegendBox3D m_legendBox3D;

        /// <summary>
        /// Starts at float.MaxValue, so any finite squared distance compares smaller than the
        /// initial value.
        /// </summary>
        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;

        internal ZoomPanOptions3D m_zoomPanOptions;

        [NonSerialized] private int m_iInternalState1;
        [NonSerialized] private int m_iInternalState2;
        [NonSerialized] private int m_iInternalState3;
        [NonSerialized] private int m_iInternalState4;
        [NonSerialized] private int m_iInternalState5;
        [NonSerialized] private int m_iInternalState6;
        [NonSerialized] private int m_iInternalState7;
        [NonSerialized] private int m_iInternalState8;
        [NonSerialized] private int m_iInternalState9;

        /// <summary>
        /// Every coordinate starts at double.MinValue, so any finite coordinate compares greater
        /// than the initial value.
        /// </summary>
        [NonSerialized] private PointDouble3D m_ptSeriesBoundingVertexWithCameraDistanceMax = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        internal double m_rangePanOrZoomStartAMin, m_rangePanOrZoomStartAMax, m_rangePanOrZoomStartBMin, m_rangePanOrZoomStartBMax; // ranges start values

        /// <summary>
        /// This FrameBox is handed to the ViewFrameBox stored in natxx. The field initializer
        /// creates one, and the frame-box helper replaces it with a new one whenever natxx is null.
        /// Dispose only nulls it.
        /// </summary>
        private FrameBox m_frameBoxInt = new FrameBox();

        [NonSerialized] internal PixelDataProvider m_pixelDataProviderA;
        [NonSerialized] internal PixelDataProvider m_pixelDataProviderB;
        [NonSerialized] internal PixelDataCache m_pixelDataCache;

        /// <summary>
        /// There is one list per kind of content. ImplDispose picks lists by the node's runtime
        /// type, and Dispose empties most of them.
        /// </summary>
        internal SurfaceMeshSeries3DList m_listSurfaceMeshSeries3D = new SurfaceMeshSeries3DList();
        internal SurfaceGridSeries3DList m_listSurfaceGridSeries3D = new SurfaceGridSeries3DList();
        internal WaterfallSeries3DList m_listWaterfallSeries3D = new WaterfallSeries3DList();
        internal PointLineSeries3DList m_listPointLineSeries3D = new PointLineSeries3DList();
        internal BarSeries3DList m_listBarSeries3D = new BarSeries3DList();
        internal MeshModelList m_listMeshModels = new MeshModelList();
        internal Rectangle3DList m_listRectangles = new Rectangle3DList();
        internal Annotation3DList m_listAnnotations = new Annotation3DList();
        internal Polygon3DList m_listPolygons = new Polygon3DList();
        internal VolumeModelList m_listVolumeModels = new VolumeModelList();

        #endregion members

        #region Initialization and disposing



        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner"></param>
        public View3D(LightningChart owner) : base(owner)
        {
            // Runs after the base constructor. Each helper takes its create-default branch for any
            // field that is still null at this point.
            View_ConstructFromEmpty();
        }

        #region View_ConstructFromEmpty

        /// <summary>
        /// Sets everything up in code.
        /// </summary>
        private void View_ConstructFromEmpty()
        {
            // Axes come first, then the bar and arrow options, the six walls, the legend, zoom/pan
            // and the frame box. The wall order fixes the order of m_listWallsInWalls1D.
            View3D_ConstructFromEmpty_XAxisPrimary3D();
            View3D_ConstructFromEmpty_XAxisSecondary3D();
            View3D_ConstructFromEmpty_YAxisPrimary3D();
            View3D_ConstructFromEmpty_YAxisSecondary3D();
            View3D_ConstructFromEmpty_ZAxisPrimary3D();
            View3D_ConstructFromEmpty_ZAxisSecondary3D();
            View3D_ConstructFromEmpty_BarOptions3D();
            View3D_ConstructFromEmpty_OrientationArrowsOptions3D();
            View3D_ConstructFromEmpty_WallBottom();
            View3D_ConstructFromEmpty_WallTop();
            View3D_ConstructFromEmpty_WallLeft();
            View3D_ConstructFromEmpty_WallRight();
            // The front-wall helper reads m_wallBack before it creates the front wall, so WallBack
            // must run first. Otherwise m_wallBack is null and the read throws.
            View3D_ConstructFromEmpty_WallBack();
            View3D_ConstructFromEmpty_WallFront();
            View3D_ConstructFromEmpty_LegendBox();
            View3D_ConstructFromEmpty_ZoomPanOptions();
            View3D_ConstructFromEmpty_FrameBox();
            CreateDataCursor(); // CreateDataCursor after CreateFrameBox
        }

        /// <summary>
        /// An axis that is already present only has its parent reference set to this view, and all
        /// its settings are kept. When the field is null, a new axis is built with true as the
        /// second constructor argument; the secondary-axis helpers pass false there.
        /// </summary>
        private void View3D_ConstructFromEmpty_XAxisPrimary3D()
        {
            if (m_XAxisPrimary3D != null)
            {
                m_XAxisPrimary3D.m_Parent = this;
            }
            else
            {
                m_XAxisPrimary3D = new ElvaRo.WinForms.Charting.Axes.AxisX3D(this, true);
                // The default title text is written only when the new axis came with a title
                // object, so a null title is left untouched.
                if (m_XAxisPrimary3D.m_title != null)
                {
                    m_XAxisPrimary3D.m_title.m_strTitleText = Localization.Strings.View3D_DefaultAxisXTitle;
                }
                // The primary X axis sits at the bottom front, is oriented in the XY plane, is
                // aligned outside and is visible.
                m_XAxisPrimary3D.m_location = ElvaRo.WinForms.Charting.AxisXLocation3D.BottomFront;
                m_XAxisPrimary3D.m_orientationPlane = ElvaRo.WinForms.Charting.PlaneXAxis3D.XY;
                m_XAxisPrimary3D.m_alignment = ElvaRo.WinForms.Charting.AxisAlignment3D.Outside;
                m_XAxisPrimary3D.m_bVisible = true;
            }
        }

        /// <summary>
        /// Each type test is independent rather than an else-chain. A node that matches several
        /// list types is removed from each of them, and a node matching none is ignored. A null
        /// node returns at once.
        /// </summary>
        internal override void ImplDispose(ChartNode node)
        {
            if (node == null)
            {
                return;
            }

            if (node is Series3D.PointLineSeries3D)
            {
                m_listPointLineSeries3D.Remove(node as Series3D.PointLineSeries3D);
            }

            if (node is Series3D.SurfaceMeshSeries3D)
            {
                m_listSurfaceMeshSeries3D.Remove(node as Series3D.SurfaceMeshSeries3D);
            }

            if (node is Series3D.SurfaceGridSeries3D)
            {
                m_listSurfaceGridSeries3D.Remove(node as Series3D.SurfaceGridSeries3D);
            }

            if (node is Series3D.WaterfallSeries3D)
            {
                m_listWaterfallSeries3D.Remove(node as Series3D.WaterfallSeries3D);
            }

            if (node is Series3D.BarSeries3D)
            {
                m_listBarSeries3D.Remove(node as Series3D.BarSeries3D);
            }

            if (node is MeshModel)
            {
                m_listMeshModels.Remove(node as MeshModel);
            }

            if (node is Rectangle3D)
            {
                m_listRectangles.Remove(node as Rectangle3D);
            }

            if (node is ElvaRo.WinForms.Charting.Annotations.Annotation3D)
            {
                m_listAnnotations.Remove(node as ElvaRo.WinForms.Charting.Annotations.Annotation3D);
            }

            if (node is Polygon3D)
            {
                m_listPolygons.Remove(node as Polygon3D);
            }

            if (node is VolumeModel)
            {
                m_listVolumeModels.Remove(node as VolumeModel);
            }

            // m_listLights is not declared in this class; lights are removed from it like the
            // other node kinds.
            if (node is Light3D)
            {
                m_listLights.Remove(node as Light3D);
            }
        }

        #endregion


        /// <summary>
        /// Follows the primary-X pattern with false as the constructor flag. Only the title, the
        /// bottom-back location and hidden visibility are set, so the orientation plane and
        /// alignment stay as the constructor leaves them.
        /// </summary>
        private void View3D_ConstructFromEmpty_XAxisSecondary3D()
        {
            if (m_XAxisSecondary3D != null)
            {
                m_XAxisSecondary3D.m_Parent = this;
            }
            else
            {
                m_XAxisSecondary3D = new ElvaRo.WinForms.Charting.Axes.AxisX3D(this, false);
                if (m_XAxisSecondary3D.m_title != null)
                {
                    m_XAxisSecondary3D.m_title.m_strTitleText = Localization.Strings.View3D_DefaultAxisX2Title;
                }
                m_XAxisSecondary3D.m_location = ElvaRo.WinForms.Charting.AxisXLocation3D.BottomBack;
                m_XAxisSecondary3D.m_bVisible = false;
            }
        }

        /// <summary>
        /// The primary Y axis gets its default title and the front-left location and is visible.
        /// Its orientation plane and alignment stay as the constructor leaves them.
        /// </summary>
        private void View3D_ConstructFromEmpty_YAxisPrimary3D()
        {
            if (m_YAxisPrimary3D != null)
            {
                m_YAxisPrimary3D.m_Parent = this;
            }
            else
            {
                m_YAxisPrimary3D = new ElvaRo.WinForms.Charting.Axes.AxisY3D(this, true);
                if (m_YAxisPrimary3D.m_title != null)
                {
                    m_YAxisPrimary3D.m_title.m_strTitleText = Localization.Strings.View3D_DefaultAxisYTitle;
                }
                m_YAxisPrimary3D.m_location = ElvaRo.WinForms.Charting.AxisYLocation3D.FrontLeft;
                m_YAxisPrimary3D.m_bVisible = true;
            }
        }

        /// <summary>
        /// The secondary Y axis is created with false, placed back right and hidden.
        /// </summary>
        private void View3D_ConstructFromEmpty_YAxisSecondary3D()
        {
            if (m_YAxisSecondary3D != null)
            {
                m_YAxisSecondary3D.m_Parent = this;
            }
            else
            {
                m_YAxisSecondary3D = new ElvaRo.WinForms.Charting.Axes.AxisY3D(this, false);
                if (m_YAxisSecondary3D.m_title != null)
                {
                    m_YAxisSecondary3D.m_title.m_strTitleText = Localization.Strings.View3D_DefaultAxisY2Title;
                }
                m_YAxisSecondary3D.m_location = ElvaRo.WinForms.Charting.AxisYLocation3D.BackRight;
                m_YAxisSecondary3D.m_bVisible = false;
            }
        }

        /// <summary>
        /// The primary Z axis sits at the bottom right, is oriented in the XZ plane, is aligned
        /// outside and is visible, mirroring the primary X defaults.
        /// </summary>
        private void View3D_ConstructFromEmpty_ZAxisPrimary3D()
        {
            if (m_ZAxisPrimary3D != null)
            {
                m_ZAxisPrimary3D.m_Parent = this;
            }
            else
            {
                m_ZAxisPrimary3D = new ElvaRo.WinForms.Charting.Axes.AxisZ3D(this, true);
                if (m_ZAxisPrimary3D.m_title != null)
                {
                    m_ZAxisPrimary3D.m_title.m_strTitleText = Localization.Strings.View3D_DefaultAxisZTitle;
                }
                m_ZAxisPrimary3D.m_location = ElvaRo.WinForms.Charting.AxisZLocation3D.BottomRight;
                m_ZAxisPrimary3D.m_orientationPlane = ElvaRo.WinForms.Charting.PlaneZAxis3D.XZ;
                m_ZAxisPrimary3D.m_alignment = ElvaRo.WinForms.Charting.AxisAlignment3D.Outside;
                m_ZAxisPrimary3D.m_bVisible = true;
            }
        }

        /// <summary>
        /// The secondary Z axis is created with false, placed bottom left and hidden.
        /// </summary>
        private void View3D_ConstructFromEmpty_ZAxisSecondary3D()
        {
            if (m_ZAxisSecondary3D != null)
            {
                m_ZAxisSecondary3D.m_Parent = this;
            }
            else
            {
                m_ZAxisSecondary3D = new ElvaRo.WinForms.Charting.Axes.AxisZ3D(this, false);
                if (m_ZAxisSecondary3D.m_title != null)
                {
                    m_ZAxisSecondary3D.m_title.m_strTitleText = Localization.Strings.View3D_DefaultAxisZ2Title;
                }
                m_ZAxisSecondary3D.m_location = ElvaRo.WinForms.Charting.AxisZLocation3D.BottomLeft;
                m_ZAxisSecondary3D.m_bVisible = false;
            }
        }

        /// <summary>
        /// No settings are changed beyond the constructor's own, either for an existing instance or
        /// for a new one.
        /// </summary>
        private void View3D_ConstructFromEmpty_BarOptions3D()
        {
            if (m_barViewOptions != null)
            {
                m_barViewOptions.m_Parent = this;
            }
            else
            {
                m_barViewOptions = new BarViewOptions3D(this);
            }
        }

        private void View3D_ConstructFromEmpty_OrientationArrowsOptions3D()
        {
            if (m_orientationArrowsOptions != null)
            {
                m_orientationArrowsOptions.m_Parent = this;
            }
            else
            {
                m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);
            }
        }

        /// <summary>
        /// The bottom wall is visible with grid strips in both dimensions and is appended to the
        /// one-dimension wall list.
        /// </summary>
        private void View3D_ConstructFromEmpty_WallBottom()
        {
            if (m_wallBottom != null)
            {
                m_wallBottom.m_Parent = this;
            }
            else
            {
                m_wallBottom = new WallXZ(this, ElvaRo.WinForms.Charting.WallType.Bottom);
                m_wallBottom.m_bVisible = true;
                m_wallBottom.m_wallGridStrips = WallGridStrip.Both;
                m_listWallsInWalls1D.Add(m_wallBottom);
            }
        }

        /// <summary>
        /// The top wall is built like the bottom wall but starts hidden.
        /// </summary>
        private void View3D_ConstructFromEmpty_WallTop()
        {
            if (m_wallTop != null)
            {
                m_wallTop.m_Parent = this;
            }
            else
            {
                m_wallTop = new WallXZ(this, ElvaRo.WinForms.Charting.WallType.Top);
                m_wallTop.m_bVisible = false;
                m_wallTop.m_wallGridStrips = WallGridStrip.Both;
                m_listWallsInWalls1D.Add(m_wallTop);
            }
        }

        /// <summary>
        /// The left wall is visible with grid strips only along Dim1.
        /// </summary>
        private void View3D_ConstructFromEmpty_WallLeft()
        {
            if (m_wallLeft != null)
            {
                m_wallLeft.m_Parent = this;
            }
            else
            {
                m_wallLeft = new WallYZ(this, ElvaRo.WinForms.Charting.WallType.Left);
                m_wallLeft.m_bVisible = true;
                m_wallLeft.m_wallGridStrips = WallGridStrip.Dim1;
                m_listWallsInWalls1D.Add(m_wallLeft);
            }
        }

        /// <summary>
        /// The right wall matches the left wall: visible, with Dim1 grid strips.
        /// </summary>
        private void View3D_ConstructFromEmpty_WallRight()
        {
            if (m_wallRight != null)
            {
                m_wallRight.m_Parent = this;
            }
            else
            {
                m_wallRight = new WallYZ(this, ElvaRo.WinForms.Charting.WallType.Right);
                m_wallRight.m_bVisible = true;
                m_wallRight.m_wallGridStrips = WallGridStrip.Dim1;
                m_listWallsInWalls1D.Add(m_wallRight);
            }
        }

        /// <summary>
        /// The back wall is visible with grid strips only along Dim2.
        /// </summary>
        private void View3D_ConstructFromEmpty_WallBack()
        {
            if (m_wallBack != null)
            {
                m_wallBack.m_Parent = this;
            }
            else
            {
                m_wallBack = new WallXY(this, ElvaRo.WinForms.Charting.WallType.Back);
                m_wallBack.m_bVisible = true;
                // temp keeps the original Dim1 color, so after Dim1 is assigned from Dim2, Dim2
                // can receive the old Dim1 value. For example, constructor colors Dim1 = A and
                // Dim2 = B end as Dim1 = B and Dim2 = A. Each call also passes the matching UI
                // color field by ref.
                ElvaRo.RenderingDefinitions.ColorRD temp = m_wallBack.m_colorWallGridDim1;
                ChartTools.AssignColor(ref m_wallBack.m_colorWallGridDim1, m_wallBack.m_colorWallGridDim2, ref m_wallBack.m_colorWallGridDim1UI);
                ChartTools.AssignColor(ref m_wallBack.m_colorWallGridDim2, temp, ref m_wallBack.m_colorWallGridDim2UI);
                m_wallBack.m_wallGridStrips = WallGridStrip.Dim2;
                m_listWallsInWalls1D.Add(m_wallBack);
            }
        }

        private void View3D_ConstructFromEmpty_WallFront()
        {
            if (m_wallFront != null)
            {
                m_wallFront.m_Parent = this;
            }
            else
            {
                // This read dereferences m_wallBack, which is why WallBack must be constructed
                // first.
                ElvaRo.RenderingDefinitions.ColorRD temp = m_wallBack.m_colorWallGridDim1;
                m_wallFront = new WallXY(this, ElvaRo.WinForms.Charting.WallType.Front);
                m_wallFront.m_bVisible = true;
                // temp is reloaded from the new front wall, so the exchange below swaps the front
                // wall's own Dim1 and Dim2 grid colors.
                temp = m_wallFront.m_colorWallGridDim1;
                ChartTools.AssignColor(ref m_wallFront.m_colorWallGridDim1, m_wallFront.m_colorWallGridDim2, ref m_wallFront.m_colorWallGridDim1UI);
                ChartTools.AssignColor(ref m_wallFront.m_colorWallGridDim2, temp, ref m_wallFront.m_colorWallGridDim2UI);
                m_wallFront.m_wallGridStrips = WallGridStrip.Dim2;
                m_listWallsInWalls1D.Add(m_wallFront);
            }
        }

        /// <summary>
        /// The legend defaults to the bottom-right position with a vertical column-span layout and
        /// is visible.
        /// </summary>
        private void View3D_ConstructFromEmpty_LegendBox()
        {
            if (m_legendBox3D != null)
            {
                m_legendBox3D.m_Parent = this;
            }
            else
            {
                m_legendBox3D = new LegendBox3D(this);
                m_legendBox3D.m_position = LegendBoxPosition.BottomRight;
                m_legendBox3D.m_layout = LegendBoxLayout.VerticalColumnSpan;
                m_legendBox3D.m_bVisible = true;
            }
        }

        private void View3D_ConstructFromEmpty_ZoomPanOptions()
        {
            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.m_Parent = this;
            }
            else
            {
                m_zoomPanOptions = new ZoomPanOptions3D(this);
            }
        }

        /// <summary>
        /// When natxx is null, a fresh FrameBox replaces m_frameBoxInt and is wrapped in a new
        /// ViewFrameBox stored in natxx. An existing natxx only gets its parent reset, and
        /// m_frameBoxInt is left as it is.
        /// </summary>
        private void View3D_ConstructFromEmpty_FrameBox()
        {
            if (natxx != null)
            {
                natxx.m_Parent = this;
            }
            else
            {
                m_frameBoxInt = new FrameBox();
                natxx = new ElvaRo.WinForms.Charting.Components.ViewFrameBox(this, m_frameBoxInt);
            }
        }     

        #region IDisposable Members

        /// <summary>
        /// Disposal routine.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Managed parts are disposed only on the explicit path. The steps after this block run
            // for both values of disposing.
            if (disposing)
            {
                // All 3D series are disposed before any other owned part.
                GetAll3DSeries().DisposeAllAndClear();
                // Dispose of any managed resources
                // Call Dispose(bool disposing) for all owned objects.
                if (m_listMeshModels != null)
                {
                    // The null checks let each call skip a member that is already null, which is
                    // the state the end of this method leaves these fields in.
                    m_listMeshModels.DisposeAllAndClear();
                }
                if (m_listVolumeModels != null)
                {
                    m_listVolumeModels.DisposeAllAndClear();
                }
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

                // The axes, legend, option objects, the six wall fields, zoom/pan and natxx are
                // each disposed once here, after the content lists.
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
                if (natxx != null)
                {
                    natxx.Dispose();
                }
                // The wall lists are disposed after the individual wall fields, so they hold the
                // same default walls that were created by the helpers.
                if (m_listWallsInWalls1D != null)
                {
                    m_listWallsInWalls1D.DisposeAllAndClear();
                }
                if (m_listWallsInWalls2D != null)
                {
                    m_listWallsInWalls2D.DisposeAllAndClear();
                }
                if (m_listSurfaceGridSeries3D != null)
                {
                    m_listSurfaceGridSeries3D.DisposeAllAndClear();
                }

                if (m_listSurfaceMeshSeries3D != null)
                {
                    m_listSurfaceMeshSeries3D.DisposeAllAndClear();
                }

                if (m_listWaterfallSeries3D != null)
                {
                    m_listWaterfallSeries3D.DisposeAllAndClear();
                }

                if (m_listPointLineSeries3D != null)
                {
                    m_listPointLineSeries3D.DisposeAllAndClear();
                }

                if (m_listBarSeries3D != null)
                {
                    m_listBarSeries3D.DisposeAllAndClear();
                }


                // The data cursor is disposed last among the managed parts.
                if (m_dataCursor != null)
                {
                    m_dataCursor.Dispose();
                }
            }

            // This runs whether or not disposing is true, so unmanaged resources are also released
            // on the non-explicit path.
            ReleaseUnmanagedResources(disposing);
            // Nulling the fields drops the view's references to the parts disposed above. A later
            // Dispose call then skips them through the null checks.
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
            m_listWallsInWalls1D = null;
            m_listWallsInWalls2D = null;
            natxx = null;
            m_frameBoxInt = null;
            m_dataCursor = null;

            // The base class is disposed only after this class has released its own parts.
            base.Dispose(disposing);
    
        }

        #endregion

        #endregion initialization and disposing

        #region set/get

        /// <summary>
        /// An old axis is disposed only when a different instance is passed, so assigning the same
        /// axis again keeps it alive. A non-null axis is re-parented to this view. A null value
        /// either builds a default axis (m_bInitComponents true) or leaves the field null and
        /// returns before the refresh. Example: passing null with m_bInitComponents true disposes
        /// the old axis, the helper sees a null field and creates a default axis, and then every
        /// series is refreshed.
        /// </summary>
        private void SetValue_XAxisPrimary3D(ElvaRo.WinForms.Charting.Axes.AxisX3D XAxis)
        {
            // If instance is replaced
            if (m_XAxisPrimary3D != null && this.m_XAxisPrimary3D != XAxis)
            {
                m_XAxisPrimary3D.Dispose();
            }

            // Set new instance and do other maintenance
            m_XAxisPrimary3D = XAxis;

            if (m_XAxisPrimary3D != null)
            {
                m_XAxisPrimary3D.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_XAxisPrimary3D();
                }
                else
                {
                    return;
                }
            }

            // Runs only when an axis is in place, either the one passed in or a default. It
            // refreshes every 3D series, then calls wsnvw.
            WallsToDefaultOriented();
            wsnvw();
        }

        /// <summary>
        /// Follows the same sequence as the primary X setter for the secondary X axis, and null is
        /// replaced by a hidden bottom-back axis.
        /// </summary>
        private void SetValue_XAxisSecondary3D(ElvaRo.WinForms.Charting.Axes.AxisX3D XAxis)
        {
            // If instance is replaced
            if (m_XAxisSecondary3D != null && this.m_XAxisSecondary3D != XAxis)
            {
                m_XAxisSecondary3D.Dispose();
            }

            // Set new instance and do other maintenance
            m_XAxisSecondary3D = XAxis;

            if (m_XAxisSecondary3D != null)
            {
                m_XAxisSecondary3D.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_XAxisSecondary3D();
                }
                else
                {
                    return;
                }
            }

            WallsToDefaultOriented();
            wsnvw();
        }

        /// <summary>
        /// Follows the same sequence for the primary Y axis, and null is replaced by the default
        /// front-left axis.
        /// </summary>
        private void SetValue_YAxisPrimary3D(ElvaRo.WinForms.Charting.Axes.AxisY3D YAxis)
        {
            // If instance is replaced
            if (m_YAxisPrimary3D != null && this.m_YAxisPrimary3D != YAxis)
            {
                m_YAxisPrimary3D.Dispose();
            }

            // Set new instance and do other maintenance
            m_YAxisPrimary3D = YAxis;

            if (m_YAxisPrimary3D != null)
            {
                m_YAxisPrimary3D.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_YAxisPrimary3D();
                }
                else
                {
                    return;
                }
            }

            WallsToDefaultOriented();
            wsnvw();
        }

        /// <summary>
        /// Follows the same sequence for the secondary Y axis, and null is replaced by a hidden
        /// back-right axis.
        /// </summary>
        private void SetValue_YAxisSecondary3D(ElvaRo.WinForms.Charting.Axes.AxisY3D YAxis)
        {
            // If instance is replaced
            if (m_YAxisSecondary3D != null && this.m_YAxisSecondary3D != YAxis)
            {
                m_YAxisSecondary3D.Dispose();
            }

            // Set new instance and do other maintenance
            m_YAxisSecondary3D = YAxis;

            if (m_YAxisSecondary3D != null)
            {
                m_YAxisSecondary3D.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_YAxisSecondary3D();
                }
                else
                {
                    return;
                }
            }

            WallsToDefaultOriented();

            wsnvw();
        }

        /// <summary>
        /// Follows the same sequence for the primary Z axis, and null is replaced by the default
        /// bottom-right axis.
        /// </summary>
        private void SetValue_ZAxisPrimary3D(ElvaRo.WinForms.Charting.Axes.AxisZ3D ZAxis)
        {
            // If instance is replaced
            if (m_ZAxisPrimary3D != null && this.m_ZAxisPrimary3D != ZAxis)
            {
                m_ZAxisPrimary3D.Dispose();
            }

            // Set new instance and do other maintenance
            m_ZAxisPrimary3D = ZAxis;

            if (m_ZAxisPrimary3D != null)
            {
                m_ZAxisPrimary3D.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_ZAxisPrimary3D();
                }
                else
                {
                    return;
                }
            }

            WallsToDefaultOriented();

            wsnvw();
        }

        /// <summary>
        /// Follows the same sequence for the secondary Z axis, and null is replaced by a hidden
        /// bottom-left axis.
        /// </summary>
        private void SetValue_ZAxisSecondary3D(ElvaRo.WinForms.Charting.Axes.AxisZ3D ZAxis)
        {
            // If instance is replaced
            if (m_ZAxisSecondary3D != null && this.m_ZAxisSecondary3D != ZAxis)
            {
                m_ZAxisSecondary3D.Dispose();
            }

            // Set new instance and do other maintenance
            m_ZAxisSecondary3D = ZAxis;

            if (m_ZAxisSecondary3D != null)
            {
                m_ZAxisSecondary3D.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_ZAxisSecondary3D();
                }
                else
                {
                    return;
                }
            }

            WallsToDefaultOriented();
            wsnvw();
        }

        /// <summary>
        /// Calls PullNodesViewInL on every series returned by GetAll3DSeries, and no wall is
        /// touched in its body. An empty series collection makes it a no-op. Only the axis setters
        /// call it here.
        /// </summary>
        private void WallsToDefaultOriented()
        {
            foreach (ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series3D in GetAll3DSeries())
            {
                series3D.PullNodesViewInL();
            }
        }

        /// <summary>
        /// Unlike the axis setters, a null wall stays null and is never replaced by a default. A
        /// non-null wall has its type forced to Left and its normal to (-1, 0, 0) whatever it held
        /// before, so a wall built as Right becomes a left wall here. The pre-render flag is set on
        /// every call, including null and same-instance calls.
        /// </summary>
        private void SetValue_WallLeft(WallYZ wallLeft)
        {
            // If instance is replaced
            if (m_wallLeft != null && this.m_wallLeft != wallLeft)
            {
                m_wallLeft.Dispose();
            }

            // Set new instance and do other maintenance
            m_wallLeft = wallLeft;

            if (m_wallLeft != null)
            {
                m_wallLeft.m_wallType = WallType.Left;
                m_wallLeft.m_vWallNormal.X = -1.0f;
                m_wallLeft.m_vWallNormal.Y = 0.0f;
                m_wallLeft.m_vWallNormal.Z = 0.0f;
                m_wallLeft.ChangeParentChartNode(this);
            }

            m_bForcePreRenderComplete = true;
        }

        /// <summary>
        /// The wall type is forced to Right with normal (1, 0, 0). The other steps match the
        /// left-wall setter.
        /// </summary>
        private void SetValue_WallRight(WallYZ wallRight)
        {
            // If instance is replaced
            if (m_wallRight != null && this.m_wallRight != wallRight)
            {
                m_wallRight.Dispose();
            }

            // Set new instance and do other maintenance
            m_wallRight = wallRight;

            if (m_wallRight != null)
            {
                m_wallRight.m_wallType = WallType.Right;
                m_wallRight.m_vWallNormal.X = 1.0f;
                m_wallRight.m_vWallNormal.Y = 0.0f;
                m_wallRight.m_vWallNormal.Z = 0.0f;
                m_wallRight.ChangeParentChartNode(this);
            }

            m_bForcePreRenderComplete = true;
        }

        /// <summary>
        /// The wall type is forced to Back with normal (0, 0, 1).
        /// </summary>
        private void SetValue_WallBack(WallXY wallBack)
        {
            // If instance is replaced
            if (m_wallBack != null && this.m_wallBack != wallBack)
            {
                m_wallBack.Dispose();
            }

            // Set new instance and do other maintenance
            m_wallBack = wallBack;

            if (m_wallBack != null)
            {
                m_wallBack.m_wallType = WallType.Back;
                m_wallBack.m_vWallNormal.X = 0.0f;
                m_wallBack.m_vWallNormal.Y = 0.0f;
                m_wallBack.m_vWallNormal.Z = 1.0f;
                m_wallBack.ChangeParentChartNode(this);
            }

            m_bForcePreRenderComplete = true;
        }

        /// <summary>
        /// The wall type is forced to Front with normal (0, 0, -1), opposite to the back wall.
        /// </summary>
        private void SetValue_WallFront(WallXY wallFront)
        {
            // If instance is replaced
            if (m_wallFront != null && this.m_wallFront != wallFront)
            {
                m_wallFront.Dispose();
            }

            // Set new instance and do other maintenance
            m_wallFront = wallFront;

            if (m_wallFront != null)
            {
                m_wallFront.m_wallType = WallType.Front;
                m_wallFront.m_vWallNormal.X = 0.0f;
                m_wallFront.m_vWallNormal.Y = 0.0f;
                m_wallFront.m_vWallNormal.Z = -1.0f;
                m_wallFront.ChangeParentChartNode(this);
            }

            m_bForcePreRenderComplete = true;
        }

        /// <summary>
        /// The wall type is forced to Top with normal (0, 1, 0).
        /// </summary>
        private void SetValue_WallTop(WallXZ wallTop)
        {
            // If instance is replaced
            if (m_wallTop != null && this.m_wallTop != wallTop)
            {
                m_wallTop.Dispose();
            }

            // Set new instance and do other maintenance
            m_wallTop = wallTop;

            if (m_wallTop != null)
            {
                m_wallTop.m_wallType = WallType.Top;
                m_wallTop.m_vWallNormal.X = 0.0f;
                m_wallTop.m_vWallNormal.Y = 1.0f;
                m_wallTop.m_vWallNormal.Z = 0.0f;
                m_wallTop.ChangeParentChartNode(this);
            }

            m_bForcePreRenderComplete = true;
        }

        /// <summary>
        /// The wall type is forced to Bottom with normal (0, -1, 0), opposite to the top wall.
        /// </summary>
        private void SetValue_WallBottom(WallXZ wallBottom)
        {
            // If instance is replaced
            if (m_wallBottom != null && this.m_wallBottom != wallBottom)
            {
                m_wallBottom.Dispose();
            }

            // Set new instance and do other maintenance
            m_wallBottom = wallBottom;

            if (m_wallBottom != null)
            {
                m_wallBottom.m_wallType = WallType.Bottom;
                m_wallBottom.m_vWallNormal.X = 0.0f;
                m_wallBottom.m_vWallNormal.Y = -1.0f;
                m_wallBottom.m_vWallNormal.Z = 0.0f;
                m_wallBottom.ChangeParentChartNode(this);
            }

            m_bForcePreRenderComplete = true;
        }

        /// <summary>
        /// Follows the dispose, store and re-parent pattern without the series refresh. With
        /// m_bInitComponents false, a null value leaves the field null.
        /// </summary>
        private void SetValue_barViewOptions(BarViewOptions3D barViewOptions3D)
        {
            // If instance is replaced
            if (m_barViewOptions != null && this.m_barViewOptions != barViewOptions3D)
            {
                m_barViewOptions.Dispose();
            }

            // Set new instance and do other maintenance
            m_barViewOptions = barViewOptions3D;

            if (m_barViewOptions != null)
            {
                m_barViewOptions.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_BarOptions3D();
                }
            }
        }

        /// <summary>
        /// Matches the bar-options setter. A null value is replaced by a default only when
        /// m_bInitComponents is true.
        /// </summary>
        private void SetValue_orientationArrowsOptions(OrientationArrowsOptions3D arrowsOptions)
        {
            // If instance is replaced
            if (m_orientationArrowsOptions != null && this.m_orientationArrowsOptions != arrowsOptions)
            {
                m_orientationArrowsOptions.Dispose();
            }

            // Set new instance and do other maintenance
            m_orientationArrowsOptions = arrowsOptions;

            if (m_orientationArrowsOptions != null)
            {
                m_orientationArrowsOptions.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_OrientationArrowsOptions3D();
                }
            }
        }

        /// <summary>
        /// The early return applies only to the same non-null legend. In every other case any
        /// current legend is disposed and the argument is stored, including null, and no default is
        /// rebuilt whatever m_bInitComponents holds.
        /// </summary>
        private void SetValue_LegendBox3D(LegendBox3D legendBox)
        {
            if (m_legendBox3D == legendBox && legendBox != null)
            {
                return;
            }
            if (m_legendBox3D != null)
            {
                m_legendBox3D.Dispose();
            }

            m_legendBox3D = legendBox;
            if (m_legendBox3D != null)
            {
                m_legendBox3D.ChangeParentChartNode(this);
            }
        }

        /// <summary>
        /// Matches the other option setters. A null value is rebuilt as a default ZoomPanOptions3D
        /// only when m_bInitComponents is true.
        /// </summary>
        private void SetValue_zoomPanOptions3D(ZoomPanOptions3D zoomPanOptions)
        {
            // If instance is replaced
            if (m_zoomPanOptions != null && this.m_zoomPanOptions != zoomPanOptions)
            {
                m_zoomPanOptions.Dispose();
            }

            // Set new instance and do other maintenance
            m_zoomPanOptions = zoomPanOptions;

            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bInitComponents)
                {
                    View3D_ConstructFromEmpty_ZoomPanOptions();
                }
            }
        }

        #endregion set/get

        #region Service methods

        #region Zoom and Pan

        [NonSerialized] private SharpDX.Vector3 m_vec3RayCastingStart;
        [NonSerialized] private SharpDX.Vector3 m_vec3RayCastingEnd;
        [NonSerialized] private SharpDX.Vector3 m_v3FrontTopLeft;
        [NonSerialized] private SharpDX.Vector3 m_v3BackBottomRight;
        [NonSerialized] private SharpDX.Ray m_rayRayCastingStart;

        [NonSerialized] private SharpDX.Vector3 m_vec3RayCastingStartForRotate;

        [NonSerialized] private UserInteractiveDeviceButtonAction3D m_activeButtonAction;
        [NonSerialized] private PointDouble3D m_ptInteractionStart;
        [NonSerialized] private SharpDX.Plane m_planeInteraction;
        [NonSerialized] private SharpDX.Ray m_rayInteraction;
        [NonSerialized] private float m_fInteractionDistance;
        [NonSerialized] private SharpDX.Vector3 m_vec3InteractionStart;

        [NonSerialized] CameraViewChangedHandler m_cameraViewChangedHandler;
        [NonSerialized] DimensionsChangedHandler m_dimensionsChangedHandler;

        [NonSerialized] internal PointDouble3D m_ptSeriesBoundingBoxMin;
        [NonSerialized] internal PointDouble3D m_ptSeriesBoundingBoxMax;

        [NonSerialized] List<_MouseOverDistance> m_listSeriesRenderItems;

        /// <summary>
        /// Created by CreateDataCursor as the last construction step, after the frame box. Dispose
        /// disposes it and then nulls it.
        /// </summary>
        internal DataCursor3D m_dataCursor;

        #endregion

        #endregion

    }
}

/*
 * Builds, swaps and tears down the parts of a 3D chart view: six axes, six walls, bar-view and
 * orientation-arrow options, a legend box, zoom/pan options, a frame box, a data cursor, and typed
 * lists of 3D series and scene objects. The constructor runs Initialize, which creates each part
 * with its default settings and puts the six walls into _walls_2d. Each setter replaces one part
 * by re-parenting the new object to this view, or rebuilding a default when given null; axis
 * setters then make every 3D series refresh its axis references and drop cached axis drawing data.
 * rbriy takes a child node out of whichever typed lists match its runtime type. Dispose releases
 * owned parts when asked and then clears the fields before calling the base class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Series3D;

using SharpDX;

namespace ElvaRo.WPF.Charting.Views.View3D {
    /// <summary>
    /// 3D view class.
	/// </summary>
    [Serializable]
    [Description("3D view class.")]
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Walls kept as lists for bulk handling; Initialize fills _walls_2d with all six walls,
        /// and Dispose disposes and clears both lists. Being [NonSerialized], these lists are null
        /// after binary deserialization, because field initializers do not run then.
        /// </summary>
        [NonSerialized]
        internal System.Collections.Generic.List<WallBase> _walls_3d = new System.Collections.Generic.List<WallBase>();
        [NonSerialized]
        internal System.Collections.Generic.List<WallBase> _walls_2d = new System.Collections.Generic.List<WallBase>();

        /// <summary>
        /// Starts at float.MaxValue, the largest float, so it holds no real squared distance until
        /// code assigns one.
        /// </summary>
        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
        [NonSerialized]
Vector3 _mouseDownPointWorld = new Vector3();
        [NonSerialized]
        Vector3 _lastMousePointWorld = new Vector3();
        [NonSerialized]
        private SharpDX.Ray _mouseDown_XMin_XMaxYInterectionRayWithYPlane;
        [NonSerialized]
        private Vector3 _mouseDown_XMinYPlaneInterectionPoint2WithZPlane;
        [NonSerialized]
        private UserInteractiveDeviceButtonAction3D _dragOperation;
        /// <summary>
        /// double.MinValue is the most negative double (about -1.8e308), not the smallest positive
        /// one, so each coordinate starts far below any real data value.
        /// </summary>
        [NonSerialized]
        private PointDouble3D _xMinYMinZMin = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);

        /// <summary>
        /// Only plain FrameBox field here without [NonSerialized]; CreateFrameBox replaces it with
        /// a fresh instance whenever it builds a new _boundingBox wrapper.
        /// </summary>
        private FrameBox m_frameBoxInt = new FrameBox();

        /// <summary>
        /// One list per kind of 3D content; rbriy picks the list by the node's runtime type, and
        /// Dispose disposes and clears most of them.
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

        /// <summary>
        /// Current data cursor; it can be null after SetDataCursor(null) or after Dispose.
        /// </summary>
        internal DataCursor3D m_dataCursor;

        /// <summary>
        /// Called last in Initialize, so the cursor is built after the axes, walls and other parts
        /// already exist.
        /// </summary>
        internal override void CreateDataCursor()
        {
            m_dataCursor = new Charting.DataCursor.DataCursor3D(this);
        }

        /// <summary>
        /// Replaces the cursor. The old one is disposed only if it is a different object, so
        /// passing the current cursor again keeps it alive and only re-parents it. Passing null
        /// leaves the view with no cursor, because no default is rebuilt.
        /// </summary>
        internal void SetDataCursor(DataCursor3D dataCursor)
        {
            if( m_dataCursor != null && m_dataCursor != dataCursor ) {
                m_dataCursor.Dispose();
            }

            m_dataCursor = dataCursor;

            // Guarded because null is accepted and simply clears the cursor.
            if( m_dataCursor != null ) {
                m_dataCursor.SetNewParent(this);
            }
        }

		/// <summary>
		/// Returns the 3D cursor through the base DataCursor type; this may be null.
		/// </summary>
		internal override Charting.DataCursor.DataCursor GetActiveDataCursor()
		{
			return m_dataCursor;
		}

        /// <summary>
        /// Passes the dispose flag to the cursor so it can update its visibility; it does nothing
        /// when no cursor is set.
        /// </summary>
        private void NotifyDataCursorDisposing(bool disposing)
        {
            if( m_dataCursor != null ) {
                m_dataCursor.UpdateVisibility(disposing);
            }
        }

        /// <summary>
        /// Series count kept from an earlier pass; it starts at zero.
        /// </summary>
        int m_listPreviousSeriesCount = 0;

        #region Data members

        /// <summary>
        /// Start values of two ranges, named A and B, kept as internal state for pan or zoom.
        /// </summary>
        internal double m_rangePanOrZoomStartAMin;
        internal double m_rangePanOrZoomStartAMax;
        internal double m_rangePanOrZoomStartBMin;
        internal double m_rangePanOrZoomStartBMax;

        /// <summary>
        /// Primary and secondary axis for each dimension. Secondaries start hidden, and a setter
        /// given null rebuilds a default axis instead of leaving the field null.
        /// </summary>
        internal AxisX3D m_XAxisPrimary3D;
        internal AxisX3D m_XAxisSecondary3D;
        internal AxisY3D m_YAxisPrimary3D;
        internal AxisY3D m_YAxisSecondary3D;
        internal AxisZ3D m_ZAxisPrimary3D;
        internal AxisZ3D m_ZAxisSecondary3D;

        /// <summary>
        /// Walls come in pairs facing opposite ways; the setters fix each wall's type and outward
        /// normal whatever object is passed in.
        /// </summary>
        internal WallYZ m_wallLeft;
        internal WallYZ m_wallRight;
        internal WallXY m_wallBack;
        internal WallXY m_wallFront;
        internal WallXZ m_wallTop;
        internal WallXZ m_wallBottom;

        internal bool m_bUseFlatShading = false;
        internal bool m_bClipDrawingOnAxesRange = false;

        internal OrientationArrowsOptions3D m_orientationArrowsOptions;
        internal BarViewOptions3D m_barViewOptions;

        internal LegendBox3D m_legendBox3D;

        internal ZoomPanOptions3D m_zoomPanOptions;

        #endregion


        #region Public methods

        /// <summary>
        /// Default constructor.
        /// </summary>
        public View3D() : this(null)
        {
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="owner">Pointer/reference to owner chart.</param>
        public View3D(LightningChart owner) : base(owner)
        {
            // Initialize runs from both constructors, because the parameterless one chains here
            // with a null owner.
            this.Initialize();
        }
        #endregion
        #region Internal/Private methods

        /// <summary>
        /// Order matters: CreateWallFront reads m_wallBack, so CreateWallBack must run before it.
        /// The data cursor is created last so everything it may use already exists.
        /// </summary>
        private void Initialize()
        {
            this.CreateXAxisPrimary();
            this.CreateXAxisSecondary();
            this.CreateYAxisPrimary();
            this.CreateYAxisSecondary();
            this.CreateZAxisPrimary();
            this.CreateZAxisSecondary();
            this.CreateBarViewOptions();
            this.CreateOrientationArrowsOptions();
            this.CreateWallBottom();
            this.CreateWallTop();
            this.CreateWallLeft();
            this.CreateWallRight();
            this.CreateWallBack();
            this.CreateWallFront();
            this.CreateLegendBox();
            this.CreateZoomPanOptions();
            this.CreateFrameBox();
            this.CreateDataCursor();
        }

        /// <summary>
        /// With disposing true, each owned part is disposed first. Then, in either case, the cursor
        /// is notified and fields are set to null before the base Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // GetAll3DSeriesWithinRevisionList gathers the series so they can be disposed together
            // before the per-type lists are disposed and cleared.
            if( disposing ) {
                this.GetAll3DSeriesWithinRevisionList().TryDisposeAndClearLists();
                if( m_listMeshModels != null ) m_listMeshModels.DisposeAllAndClear();
                if( m_listVolumeModels != null ) m_listVolumeModels.DisposeAllAndClear();
                if( m_listAnnotations != null ) m_listAnnotations.DisposeAllAndClear();
                if( m_listBarSeries3D != null ) m_listBarSeries3D.DisposeAllAndClear();
                if( m_listRectangles != null ) m_listRectangles.DisposeAllAndClear();
                if( m_listPolygons != null ) m_listPolygons.DisposeAllAndClear();
                if( m_XAxisPrimary3D != null ) m_XAxisPrimary3D.Dispose();
                if( m_XAxisSecondary3D != null ) m_XAxisSecondary3D.Dispose();
                if( m_YAxisPrimary3D != null ) m_YAxisPrimary3D.Dispose();
                if( m_YAxisSecondary3D != null ) m_YAxisSecondary3D.Dispose();
                if( m_ZAxisPrimary3D != null ) m_ZAxisPrimary3D.Dispose();
                if( m_ZAxisSecondary3D != null ) m_ZAxisSecondary3D.Dispose();
                if( m_legendBox3D != null ) m_legendBox3D.Dispose();
                if( m_barViewOptions != null ) m_barViewOptions.Dispose();
                if( m_orientationArrowsOptions != null ) m_orientationArrowsOptions.Dispose();
                if( m_wallBack != null ) m_wallBack.Dispose();
                if( m_wallBottom != null ) m_wallBottom.Dispose();
                if( m_wallFront != null ) m_wallFront.Dispose();
                if( m_wallLeft != null ) m_wallLeft.Dispose();
                if( m_wallRight != null ) m_wallRight.Dispose();
                if( m_wallTop != null ) m_wallTop.Dispose();
                if( m_zoomPanOptions != null ) m_zoomPanOptions.Dispose();
                if( _boundingBox != null ) _boundingBox.Dispose();
                if( _walls_2d != null ) _walls_2d.DisposeAllAndClear();
                if( _walls_3d != null ) _walls_3d.DisposeAllAndClear();
                if( m_listSurfaceGridSeries3D != null ) m_listSurfaceGridSeries3D.DisposeAllAndClear();
                if( m_listSurfaceMeshSeries3D != null ) m_listSurfaceMeshSeries3D.DisposeAllAndClear();
                if( m_listWaterfallSeries3D != null ) m_listWaterfallSeries3D.DisposeAllAndClear();
                if( m_listPointLineSeries3D != null ) m_listPointLineSeries3D.DisposeAllAndClear();
                if( m_listBarSeries3D != null ) m_listBarSeries3D.DisposeAllAndClear();
                if( m_dataCursor != null ) m_dataCursor.Dispose();
            }

            // Runs after the disposal block and before m_dataCursor is set to null, so the cursor,
            // if any, still gets the flag.
            this.NotifyDataCursorDisposing(disposing);

            // Fields are set to null even when disposing is false, so later calls see null parts
            // and the setters or Create methods must rebuild them.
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

            _walls_3d = null;
            _walls_2d = null;
            _boundingBox = null;

            m_frameBoxInt = null;
            m_dataCursor = null;

            // The base class is disposed last, after this view has let go of all its parts.
            base.Dispose(disposing);
        }

        /// <summary>
        /// If the field already holds an axis, only its parent link is restored and nothing else
        /// changes, so the axis keeps its current settings. Otherwise a new primary X axis is made
        /// with the defaults below.
        /// </summary>
        private void CreateXAxisPrimary()
        {
            if( m_XAxisPrimary3D != null ) {
                m_XAxisPrimary3D.m_Parent = this;
                return;
            }

            // The second constructor argument is true here and false for the secondary axes, so it
            // tells primary and secondary apart.
            m_XAxisPrimary3D = new AxisX3D(this, true);

            // Title text is set only when the new axis has a title object.
            if( m_XAxisPrimary3D.m_title != null ) {
                m_XAxisPrimary3D.m_title.m_strTitleText = global::tawgm.rbqwg(48289 /*X Axis Primary*/);
            }

            // Primary X sits at the bottom front in the XY plane, aligned outside, and is visible;
            // the secondary X sets only its location and hidden state.
            m_XAxisPrimary3D.m_location = AxisXLocation3D.BottomFront;
            m_XAxisPrimary3D.m_orientationPlane = PlaneXAxis3D.XY;
            m_XAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            m_XAxisPrimary3D.m_bVisible = true;
        }

		/// <summary>
		/// Removes a child node from this view's lists. Each type check stands alone, with no else,
		/// so a node matching more than one listed type is removed from every matching list.
		/// </summary>
		internal override void rbriy(ChartNode node)
		{
			// A node with no parent is ignored and no list changes.
			if( node.m_Parent == null ) {
				return;
			}

			if( node is PointLineSeries3D ) {
				m_listPointLineSeries3D.Remove((PointLineSeries3D)node);
			}

			if( node is SurfaceMeshSeries3D ) {
				m_listSurfaceMeshSeries3D.Remove((SurfaceMeshSeries3D)node);
			}

			if( node is SurfaceGridSeries3D ) {
				m_listSurfaceGridSeries3D.Remove((SurfaceGridSeries3D)node);
			}

			if( node is WaterfallSeries3D ) {
				m_listWaterfallSeries3D.Remove((WaterfallSeries3D)node);
			}

			if( node is BarSeries3D ) {
				m_listBarSeries3D.Remove((BarSeries3D)node);
			}

			if( node is MeshModel ) {
				m_listMeshModels.Remove((MeshModel)node);
			}

			if( node is Rectangle3D ) {
				m_listRectangles.Remove((Rectangle3D)node);
			}

			if( node is Annotation3D ) {
				m_listAnnotations.Remove((Annotation3D)node);
			}

			if( node is Polygon3D ) {
				m_listPolygons.Remove((Polygon3D)node);
			}

			if( node is VolumeModel ) {
				m_listVolumeModels.Remove((VolumeModel)node);
			}

			// Lights live in m_listLights, which is declared outside this file.
			if( node is Light3D ) {
				m_listLights.Remove((Light3D)node);
			}
		}

        /// <summary>
        /// Same reuse-or-create pattern as the primary X axis; the secondary goes to the bottom
        /// back and starts hidden.
        /// </summary>
        private void CreateXAxisSecondary()
        {
            if( m_XAxisSecondary3D != null ) {
                m_XAxisSecondary3D.m_Parent = this;
                return;
            }

            m_XAxisSecondary3D = new AxisX3D(this, false);

            if( m_XAxisSecondary3D.m_title != null ) {
                m_XAxisSecondary3D.m_title.m_strTitleText = global::tawgm.rbqwg(48252 /*X Axis Secondary*/);
            }

            m_XAxisSecondary3D.m_location = AxisXLocation3D.BottomBack;
            m_XAxisSecondary3D.m_bVisible = false;
        }

        /// <summary>
        /// Primary Y sits at the front left and is visible; its orientation plane and alignment
        /// keep the axis constructor's defaults.
        /// </summary>
        private void CreateYAxisPrimary()
        {
            if( m_YAxisPrimary3D != null ) {
                m_YAxisPrimary3D.m_Parent = this;
                return;
            }

            m_YAxisPrimary3D = new AxisY3D(this, true);

            if( m_YAxisPrimary3D.m_title != null ) {
                m_YAxisPrimary3D.m_title.m_strTitleText = global::tawgm.rbqwg(48224 /*Y Axis Primary*/);
            }

            m_YAxisPrimary3D.m_location = AxisYLocation3D.FrontLeft;
            m_YAxisPrimary3D.m_bVisible = true;
        }

        /// <summary>
        /// Secondary Y sits at the back right and starts hidden.
        /// </summary>
        private void CreateYAxisSecondary()
        {
            if( m_YAxisSecondary3D != null ) {
                m_YAxisSecondary3D.m_Parent = this;
                return;
            }

            m_YAxisSecondary3D = new AxisY3D(this, false);

            if( m_YAxisSecondary3D.m_title != null ) {
                m_YAxisSecondary3D.m_title.m_strTitleText = global::tawgm.rbqwg(48152 /*Y Axis Secondary*/);
            }

            m_YAxisSecondary3D.m_location = AxisYLocation3D.BackRight;
            m_YAxisSecondary3D.m_bVisible = false;
        }

        /// <summary>
        /// Primary Z sits at the bottom right in the XZ plane, aligned outside, and is visible.
        /// </summary>
        private void CreateZAxisPrimary()
        {
            if( m_ZAxisPrimary3D != null ) {
                m_ZAxisPrimary3D.m_Parent = this;
                return;
            }

            m_ZAxisPrimary3D = new AxisZ3D(this, true);

            if( m_ZAxisPrimary3D.m_title != null ) {
                m_ZAxisPrimary3D.m_title.m_strTitleText = global::tawgm.rbqwg(48177 /*Z Axis Primary*/);
            }

            m_ZAxisPrimary3D.m_location = AxisZLocation3D.BottomRight;
            m_ZAxisPrimary3D.m_orientationPlane = PlaneZAxis3D.XZ;
            m_ZAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            m_ZAxisPrimary3D.m_bVisible = true;
        }

        /// <summary>
        /// Secondary Z sits at the bottom left and starts hidden.
        /// </summary>
        private void CreateZAxisSecondary()
        {
            if( m_ZAxisSecondary3D != null ) {
                m_ZAxisSecondary3D.m_Parent = this;
                return;
            }

            m_ZAxisSecondary3D = new AxisZ3D(this, false);

            if( m_ZAxisSecondary3D.m_title != null ) {
                m_ZAxisSecondary3D.m_title.m_strTitleText = global::tawgm.rbqwg(48105 /*Z Axis Secondary*/);
            }

            m_ZAxisSecondary3D.m_location = AxisZLocation3D.BottomLeft;
            m_ZAxisSecondary3D.m_bVisible = false;
        }

        /// <summary>
        /// Reuses an existing options object by re-parenting it, or else creates one with the
        /// constructor's defaults.
        /// </summary>
        private void CreateBarViewOptions()
        {
            if( m_barViewOptions != null ) {
                m_barViewOptions.m_Parent = this;
                return;
            }

            m_barViewOptions = new BarViewOptions3D(this);
        }

        private void CreateOrientationArrowsOptions()
        {
            if( m_orientationArrowsOptions != null ) {
                m_orientationArrowsOptions.m_Parent = this;
                return;
            }

            m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);
        }

        /// <summary>
        /// Each wall is created once and added to _walls_2d. When the wall already exists, it is
        /// only re-parented and not added again, so the list gets no duplicates.
        /// </summary>
        private void CreateWallBottom()
        {
            if( m_wallBottom != null ) {
                m_wallBottom.m_Parent = this;
                return;
            }

            m_wallBottom = new WallXZ(this, WallType.Bottom);
            m_wallBottom.m_bVisible = true;
            // Grid strips differ by wall: bottom and top use Both, left and right use Dim1, and
            // back and front use Dim2.
            m_wallBottom.m_wallGridStrips = global::ElvaRo.Common.InternalEnums.WallGridStrip.Both;
            _walls_2d.Add(m_wallBottom);
        }

        /// <summary>
        /// The top wall is built like the bottom one but starts hidden.
        /// </summary>
        private void CreateWallTop()
        {
            if( m_wallTop != null ) {
                m_wallTop.m_Parent = this;
                return;
            }

            m_wallTop = new WallXZ(this, WallType.Top);
            m_wallTop.m_bVisible = false;
            m_wallTop.m_wallGridStrips = global::ElvaRo.Common.InternalEnums.WallGridStrip.Both;
            _walls_2d.Add(m_wallTop);
        }

        /// <summary>
        /// Left and right walls are YZ walls with Dim1 grid strips and are visible.
        /// </summary>
        private void CreateWallLeft()
        {
            if( m_wallLeft != null ) {
                m_wallLeft.m_Parent = this;
                return;
            }

            m_wallLeft = new WallYZ(this, WallType.Left);
            m_wallLeft.m_bVisible = true;
            m_wallLeft.m_wallGridStrips = global::ElvaRo.Common.InternalEnums.WallGridStrip.Dim1;
            _walls_2d.Add(m_wallLeft);
        }

        private void CreateWallRight()
        {
            if( m_wallRight != null ) {
                m_wallRight.m_Parent = this;
                return;
            }

            m_wallRight = new WallYZ(this, WallType.Right);
            m_wallRight.m_bVisible = true;
            m_wallRight.m_wallGridStrips = global::ElvaRo.Common.InternalEnums.WallGridStrip.Dim1;
            _walls_2d.Add(m_wallRight);
        }

        /// <summary>
        /// The back wall swaps the colors of its two grid dimensions. The Dim1 color is saved in a
        /// temp, Dim1 takes the Dim2 color, then Dim2 takes the saved value; each call also updates
        /// the matching WPF color field.
        /// </summary>
        private void CreateWallBack()
        {
            if( m_wallBack != null ) {
                m_wallBack.m_Parent = this;
                return;
            }

            m_wallBack = new WallXY(this, WallType.Back);
            m_wallBack.m_bVisible = true;

            // Without this temp, the first call would overwrite Dim1 and the swap would copy the
            // same color into both.
            ColorRD colorWallGridTemp = m_wallBack.m_colorWallGridDim1;
            ChartTools.SetColorAndUpdateColorWPF(ref m_wallBack.m_colorWallGridDim1, m_wallBack.m_colorWallGridDim2, ref m_wallBack.m_colorWallGridDim1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_wallBack.m_colorWallGridDim2, colorWallGridTemp, ref m_wallBack.m_colorWallGridDim2UI);
            m_wallBack.m_wallGridStrips = global::ElvaRo.Common.InternalEnums.WallGridStrip.Dim2;
            _walls_2d.Add(m_wallBack);
        }

        /// <summary>
        /// Reads m_wallBack before the early return check is passed, so the back wall must already
        /// exist when this creates a new front wall.
        /// </summary>
        private void CreateWallFront()
        {
            if( m_wallFront != null ) {
                m_wallFront.m_Parent = this;
                return;
            }

            ColorRD colorWallGridTemp = m_wallBack.m_colorWallGridDim1;

            m_wallFront = new WallXY(this, WallType.Front);
            m_wallFront.m_bVisible = true;

            // The temp is set again from the front wall's own Dim1 color, so the swap below
            // mirrors the back wall.
            colorWallGridTemp = m_wallFront.m_colorWallGridDim1;
            ChartTools.SetColorAndUpdateColorWPF(ref m_wallFront.m_colorWallGridDim1, m_wallFront.m_colorWallGridDim2, ref m_wallFront.m_colorWallGridDim1UI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_wallFront.m_colorWallGridDim2, colorWallGridTemp, ref m_wallFront.m_colorWallGridDim2UI);
            m_wallFront.m_wallGridStrips = global::ElvaRo.Common.InternalEnums.WallGridStrip.Dim2;
            _walls_2d.Add(m_wallFront);
        }

        /// <summary>
        /// A new legend box goes to the bottom right with a vertical column-span layout and is
        /// visible.
        /// </summary>
        private void CreateLegendBox()
        {
            if( m_legendBox3D != null ) {
                m_legendBox3D.m_Parent = this;
                return;
            }

            m_legendBox3D = new LegendBox3D(this);
            m_legendBox3D.m_position = LegendBoxPosition.BottomRight;
            m_legendBox3D.m_layout = LegendBoxLayout.VerticalColumnSpan;
            m_legendBox3D.m_bVisible = true;
        }

        /// <summary>
        /// Reuses or creates the zoom/pan options in the same way as the other option objects.
        /// </summary>
        private void CreateZoomPanOptions()
        {
            if( m_zoomPanOptions != null ) {
                m_zoomPanOptions.m_Parent = this;
                return;
            }

            m_zoomPanOptions = new ZoomPanOptions3D(this);
        }

        /// <summary>
        /// The existing check is on _boundingBox, not m_frameBoxInt. When a new wrapper is built,
        /// it gets a fresh FrameBox, which replaces the one from the field initializer.
        /// </summary>
        private void CreateFrameBox()
        {
            if( _boundingBox != null ) {
                _boundingBox.m_Parent = this;
                return;
            }

            m_frameBoxInt = new FrameBox();
            _boundingBox = new FrameBoxObject(this, m_frameBoxInt);
        }

        /// <summary>
        /// Used by all six axis setters. The old axis is disposed only if it is a different object.
        /// Null rebuilds a default through the matching Create method, because that method finds
        /// the field null. Each 3D series is then told to refresh its axis references, and the axis
        /// drawing data is freed.
        /// </summary>
        private void SetXAxisPrimary(AxisX3D axis)
        {
            if( m_XAxisPrimary3D != null && m_XAxisPrimary3D != axis ) {
                m_XAxisPrimary3D.Dispose();
            }

            m_XAxisPrimary3D = axis;

            if( m_XAxisPrimary3D != null ) {
                m_XAxisPrimary3D.SetNewParent(this);
            }
            else {
                this.CreateXAxisPrimary();
            }

            // Series are updated before the draw data is freed, so they refer to the new axis
            // before any axis drawing is rebuilt.
            this.NotifySeriesAxesChanged();
            this.FreeAxesDrawData();
        }

        /// <summary>
        /// Same steps as SetXAxisPrimary; null rebuilds a hidden secondary X at the bottom back.
        /// </summary>
        private void SetXAxisSecondary(AxisX3D axis)
        {
            if( m_XAxisSecondary3D != null && m_XAxisSecondary3D != axis ) {
                m_XAxisSecondary3D.Dispose();
            }

            m_XAxisSecondary3D = axis;

            if( m_XAxisSecondary3D != null ) {
                m_XAxisSecondary3D.SetNewParent(this);
            }
            else {
                this.CreateXAxisSecondary();
            }

            this.NotifySeriesAxesChanged();
            this.FreeAxesDrawData();
        }

        /// <summary>
        /// Same steps as SetXAxisPrimary; null rebuilds a visible primary Y at the front left.
        /// </summary>
        private void SetYAxisPrimary(AxisY3D axis)
        {
            if( m_YAxisPrimary3D != null && m_YAxisPrimary3D != axis ) {
                m_YAxisPrimary3D.Dispose();
            }

            m_YAxisPrimary3D = axis;

            if( m_YAxisPrimary3D != null ) {
                m_YAxisPrimary3D.SetNewParent(this);
            }
            else {
                this.CreateYAxisPrimary();
            }

            this.NotifySeriesAxesChanged();
            this.FreeAxesDrawData();
        }

        /// <summary>
        /// Same steps as SetXAxisPrimary; null rebuilds a hidden secondary Y at the back right.
        /// </summary>
        private void SetYAxisSecondary(AxisY3D axis)
        {
            if( m_YAxisSecondary3D != null && m_YAxisSecondary3D != axis ) {
                m_YAxisSecondary3D.Dispose();
            }

            m_YAxisSecondary3D = axis;

            if( m_YAxisSecondary3D != null ) {
                m_YAxisSecondary3D.SetNewParent(this);
            }
            else {
                this.CreateYAxisSecondary();
            }

            this.NotifySeriesAxesChanged();
            this.FreeAxesDrawData();
        }

        /// <summary>
        /// Same steps as SetXAxisPrimary; null rebuilds a visible primary Z at the bottom right.
        /// </summary>
        private void SetZAxisPrimary(AxisZ3D axis)
        {
            if( m_ZAxisPrimary3D != null && m_ZAxisPrimary3D != axis ) {
                m_ZAxisPrimary3D.Dispose();
            }

            m_ZAxisPrimary3D = axis;

            if( m_ZAxisPrimary3D != null ) {
                m_ZAxisPrimary3D.SetNewParent(this);
            }
            else {
                this.CreateZAxisPrimary();
            }

            this.NotifySeriesAxesChanged();
            this.FreeAxesDrawData();
        }

        /// <summary>
        /// Same steps as SetXAxisPrimary; null rebuilds a hidden secondary Z at the bottom left.
        /// </summary>
        private void SetZAxisSecondary(AxisZ3D axis)
        {
            if( m_ZAxisSecondary3D != null && m_ZAxisSecondary3D != axis ) {
                m_ZAxisSecondary3D.Dispose();
            }

            m_ZAxisSecondary3D = axis;

            if( m_ZAxisSecondary3D != null ) {
                m_ZAxisSecondary3D.SetNewParent(this);
            }
            else {
                this.CreateZAxisSecondary();
            }
            this.NotifySeriesAxesChanged();
            this.FreeAxesDrawData();
        }


        /// <summary>
        /// Runs through GetAll3DSeries and calls UpdateAxisReferences on each series.
        /// </summary>
        private void NotifySeriesAxesChanged()
        {
            foreach( SeriesBase3D series3D in this.GetAll3DSeries() ) {
                series3D.UpdateAxisReferences();
            }
        }

        /// <summary>
        /// The wall setters take the object as given. A non-null wall gets its type and a unit
        /// outward normal, then is re-parented. Null is stored as is, with no default rebuilt.
        /// Every path sets rbmym to true.
        /// </summary>
        private void SetWallLeft(WallYZ wall)
        {
            m_wallLeft = wall;

            if( m_wallLeft != null ) {
                m_wallLeft.m_wallType = WallType.Left;
                // Outward normals point away from the box on their own axis: left -X, right +X,
                // bottom -Y, top +Y, front -Z, back +Z.
                m_wallLeft.m_vNormalOut.X = -1;
                m_wallLeft.m_vNormalOut.Y = 0;
                m_wallLeft.m_vNormalOut.Z = 0;
                m_wallLeft.SetNewParent(this);
            }

            rbmym = true;
        }

        /// <summary>
        /// The right wall gets the normal (1, 0, 0), the opposite of the left wall's.
        /// </summary>
        private void SetWallRight(WallYZ wall)
        {
            m_wallRight = wall;

            if( m_wallRight != null ) {
                m_wallRight.m_wallType = WallType.Right;
                m_wallRight.m_vNormalOut.X = 1;
                m_wallRight.m_vNormalOut.Y = 0;
                m_wallRight.m_vNormalOut.Z = 0;
                m_wallRight.SetNewParent(this);
            }

            rbmym = true;
        }

        /// <summary>
        /// The back wall gets the normal (0, 0, 1).
        /// </summary>
        private void SetWallBack(WallXY wall)
        {
            m_wallBack = wall;

            if( m_wallBack != null ) {
                m_wallBack.m_wallType = WallType.Back;
                m_wallBack.m_vNormalOut.X = 0;
                m_wallBack.m_vNormalOut.Y = 0;
                m_wallBack.m_vNormalOut.Z = 1;
                m_wallBack.SetNewParent(this);
            }

            rbmym = true;
        }

        /// <summary>
        /// The front wall gets the normal (0, 0, -1), the opposite of the back wall's.
        /// </summary>
        private void SetWallFront(WallXY wall)
        {
            m_wallFront = wall;

            if( m_wallFront != null ) {
                m_wallFront.m_wallType = WallType.Front;
                m_wallFront.m_vNormalOut.X = 0;
                m_wallFront.m_vNormalOut.Y = 0;
                m_wallFront.m_vNormalOut.Z = -1;
                m_wallFront.SetNewParent(this);
            }

            rbmym = true;
        }

        /// <summary>
        /// The top wall gets the normal (0, 1, 0).
        /// </summary>
        private void SetWallTop(WallXZ wall)
        {
            m_wallTop = wall;

            if( m_wallTop != null ) {
                m_wallTop.m_wallType = WallType.Top;
                m_wallTop.m_vNormalOut.X = 0;
                m_wallTop.m_vNormalOut.Y = 1;
                m_wallTop.m_vNormalOut.Z = 0;
                m_wallTop.SetNewParent(this);
            }
            rbmym = true;
        }

        /// <summary>
        /// The bottom wall gets the normal (0, -1, 0).
        /// </summary>
        private void SetWallBottom(WallXZ wall)
        {
            m_wallBottom = wall;

            if( m_wallBottom != null ) {
                m_wallBottom.m_wallType = WallType.Bottom;
                m_wallBottom.m_vNormalOut.X = 0;
                m_wallBottom.m_vNormalOut.Y = -1;
                m_wallBottom.m_vNormalOut.Z = 0;
                m_wallBottom.SetNewParent(this);
            }
            rbmym = true;
        }

        /// <summary>
        /// Stores the given options without disposing the previous object. Null goes through
        /// CreateBarViewOptions, which finds the field null and builds a default.
        /// </summary>
        private void SetBarViewOptions(BarViewOptions3D options)
        {
            m_barViewOptions = options;

            if( m_barViewOptions != null ) {
                m_barViewOptions.SetNewParent(this);
            }
            else {
                this.CreateBarViewOptions();
            }
        }

        /// <summary>
        /// Same as SetBarViewOptions, for orientation-arrow options.
        /// </summary>
        private void SetOrientationArrowsOptions(OrientationArrowsOptions3D options)
        {
            m_orientationArrowsOptions = options;

            if( m_orientationArrowsOptions != null ) {
                m_orientationArrowsOptions.SetNewParent(this);
            }
            else {
                this.CreateOrientationArrowsOptions();
            }
        }

        /// <summary>
        /// Unlike the axis setters, null is kept here and no default legend box is rebuilt, so the
        /// view can be left without a legend box.
        /// </summary>
        private void SetLegendBox(LegendBox3D legendBox)
        {
            // Setting the same non-null legend box again does nothing, so it is not disposed while
            // still in use.
            if( m_legendBox3D == legendBox && legendBox != null ) return;
            
            if( m_legendBox3D != null ) {
                m_legendBox3D.Dispose();
            }

            m_legendBox3D = legendBox;

            if( m_legendBox3D != null ) {
                m_legendBox3D.SetNewParent(this);
            }
        }

        /// <summary>
        /// Same as SetBarViewOptions; null builds default zoom/pan options.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptions3D options)
        {
            m_zoomPanOptions = options;

            if( m_zoomPanOptions != null ) {
                m_zoomPanOptions.SetNewParent(this);
            }
            else {
                this.CreateZoomPanOptions();
            }
        }

        #region Private data
                /// <summary>
                /// Pointer and touch state kept between events. All of it is [NonSerialized], so it
                /// returns to zero or null after binary deserialization.
                /// </summary>
                [NonSerialized]
        private int m_nLastMouseX;
        [NonSerialized]
        private int m_nLastMouseY;
        [NonSerialized]
        int m_nLastMouseXandYinContorlViewPortCoords;
        [NonSerialized]
        private int m_nLastMouseWheelVal = 0;
        [NonSerialized]
        private int m_nLastTouchX;
        [NonSerialized]
        private int m_nLastTouchY;
        [NonSerialized]
        int m_nLastTouchXandYinContorlViewPortCoords;
        [NonSerialized]
        private int m_nLastTouchWheelVal = 0;
        [NonSerialized]
        private int m_nLastInteractionValue;
        [NonSerialized]
        
        Ray _mouseDownYMinRay = new Ray();

        /// <summary>
        /// Drawing-engine data and zoom-box style kept for this view and not serialized.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_matrix;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_invertedMatrix;
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ZoomBoxStyle m_viewPortConversion;

        /// <summary>
        /// Plane, ray distance and travel length kept for panning between events.
        /// </summary>
        [NonSerialized]
        Plane _panXZplane = new Plane();
        [NonSerialized]
        float _rayDistance = 0;
        [NonSerialized]
        Vector3 _panningTravelLength = new Vector3();

        /// <summary>
        /// Range limits and hit info from the last pointer interaction; they are null or default
        /// until assigned.
        /// </summary>
        [NonSerialized]
        private PointDouble3D m_mouseDownPoint;
        /// <summary>
        /// Created by CreateFrameBox and disposed and set to null in Dispose.
        /// </summary>
        [NonSerialized]
        FrameBoxObject _boundingBox = null;
        [NonSerialized]
        internal PointDouble3D _rangeEndLimits;
        [NonSerialized]
        internal PointDouble3D _rangeStartLimits;
        [NonSerialized]
        private System.Collections.Generic.List<UserInteractiveObjectHitInfo3D> m_listNearestMousedObjects;


        #endregion

        /// <summary>
        /// Handler fields for camera-view and dimension changes; they are not serialized, so they
        /// are null after binary deserialization.
        /// </summary>
        [NonSerialized]
        private CameraViewChangedHandler _cameraViewChanged;
        [NonSerialized]
        private DimensionsChangedHandler _dimensionsChanged;
        #endregion
    }
}

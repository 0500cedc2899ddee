/*
 * Gathers the 3D view's scene content for zoom-to-fit, lists its series in a fixed drawing order,
 * frees cached draw data, and maps series values into world coordinates. The zoom-to-fit and
 * freeing methods walk the same per-type lists (point-line, bar, surface grid, surface mesh,
 * waterfall, polygons, rectangles, mesh and volume models, annotations), skipping any list that is
 * null. Conversions read the shared m_dimensions width, height and depth together with each
 * series' X, Y and Z axes. Series whose axes are not yet set get them through PullNodesViewInL
 * before any mapping. Linear axes map their minimum to minus half the dimension and their maximum
 * to plus half, or the other way round when reversed.
 */
using ElvaRo.WinForms.Charting;
using SharpDX;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;


namespace ElvaRo.WinForms.Charting.Views.View3D {
    public partial class View3D : View3DBase {


        #region Override methods

        /// <summary>
        /// Collects every point the camera should fit. The base points come first, then the corners
        /// of visible axes, the boxes of visible walls, the frame box in AllEdges style, and
        /// finally visible series and objects. Series and objects are added only while drawing is
        /// not clipped to the axes range.
        /// </summary>
        internal override List<SharpDX.Vector3> GetZoomToFitPoints()
         {
            // This list is grown in place by every step below, including the ref calls into walls,
            // series and objects, and it is the list that is returned.
            List<SharpDX.Vector3> preMarginCornerPoints = base.GetZoomToFitPoints();




            /// ALL AXES


            foreach (Axis3DBase axis3D in GetAxes())
             {
                // Hidden axes add nothing, so their labels and ticks do not widen the fitted
                // volume.
                if (axis3D.Visible)
                {
                    // Each corner of the axis draw data is appended as it is, so axis geometry
                    // takes part in the fit in world units.
                    foreach (SharpDX.Vector3 point in axis3D.m_axisDrawData.GetCorners())
                    {
                        preMarginCornerPoints.Add(point);
                    }
                }
            }


            /// ALL WALLS


            foreach ( WallBase w in this.GetWalls() ) {

                // Only visible walls take part. Hidden walls leave the list unchanged.
                if ( w.m_bVisible ) {

                    // The wall appends its bounding-box points itself through the shared ref list.
                    w.UpdateWallBoundingBox( ref preMarginCornerPoints );
                }
            }




            /// FRAME BOX


            if(m_frameBoxInt.StyleInt == FrameBox.FrameBoxStyle.AllEdges) {

                // The frame box uses the view's width, height and depth, cast from double to
                // float.
                SizeFloat3D sizeF = new SizeFloat3D( ( float )m_dimensions.m_dWidth, ( float )m_dimensions.m_dHeight, ( float )m_dimensions.m_dDepth );
                // The box is built at the default PointFloat3D with that size, and every one of
                // its corners is copied into the list as a Vector3.
                RectFloat3D frameBox = new RectFloat3D( default(ElvaRo.RenderingDefinitions.PointFloat3D), sizeF );
                for(int i = 0; i < frameBox.Corners.Length; i++) {

                    preMarginCornerPoints.Add( new Vector3( frameBox.Corners[ i ].X, frameBox.Corners[ i ].Y, frameBox.Corners[ i ].Z ) );
                }
            }
            




            /// ALL SERIES & CUSTOM OBJECTS
            foreach ( SeriesBase3D series3D in GetAll3DSeries() ) {

                // When m_bClipDrawingOnAxesRange is set, no series is added at all. The fit then
                // rests only on axes, walls and the frame box.
                if ( series3D.m_bVisible && ! m_bClipDrawingOnAxesRange ) {



                    // Point-line series add their world positions through their own method. Every
                    // other series type fills the list through FillVectors.
                    if ( series3D is PointLineSeries3D) {

                        ( series3D as PointLineSeries3D ).AddWorldPositions( ref preMarginCornerPoints );
                    }

                    else {

                        series3D.FillVectors( ref preMarginCornerPoints );
                    }
                }
            }



            /// RECTANGLE
            if ( m_listRectangles != null ) {

                // The rectangle, polygon, mesh and volume blocks all follow the same rule as
                // series: the object must be visible and clipping must be off.
                foreach ( Rectangle3D rectangle3D in m_listRectangles ) {

                    if ( rectangle3D.m_bVisible && ! m_bClipDrawingOnAxesRange ) {

                        rectangle3D.GetCornerPoints( ref preMarginCornerPoints );
                    }
                }
            }


            /// POLYGON
            if ( m_listPolygons != null ) {

                foreach ( Polygon3D polygon3D in m_listPolygons ) {

                    if ( polygon3D.m_bVisible && ! m_bClipDrawingOnAxesRange ) {

                        // The polygon adds its points to the shared list through mtyxy.
                        polygon3D.mtyxy( ref preMarginCornerPoints );
                    }
                }
            }

            /// MESH MODEL
        
            if ( m_listMeshModels != null ) {

                foreach ( MeshModel obj3D in m_listMeshModels ) {

                    if ( obj3D.m_bVisible && ! m_bClipDrawingOnAxesRange ) {

                        // Mesh models append their points through GetPoints, while volume models
                        // below append only their bounding-box corners.
                        obj3D.GetPoints(ref preMarginCornerPoints);
                    }
                }
            }

            /// VOLUME MODEL

            if (m_listVolumeModels != null)
            {

                foreach (VolumeModel obj3D in m_listVolumeModels)
                {

                    if (obj3D.m_bVisible && !m_bClipDrawingOnAxesRange)
                    {

                        obj3D.GetBoundingBoxCorners(ref preMarginCornerPoints);
                    }
                }
            }



            // The result may hold duplicate points, for example shared corners, because nothing
            // here removes repeats.
            return preMarginCornerPoints;

        }

        /// <summary>
        /// Returns a new list on each call, always holding six entries in the order X primary, X
        /// secondary, Y primary, Y secondary, Z primary, Z secondary. GetZoomToFitPoints relies on
        /// this list to visit every axis.
        /// </summary>
        public List<Axis3DBase> GetAxes() {

            return new List<Axis3DBase> {

                       ( Axis3DBase ) m_XAxisPrimary3D
                     , ( Axis3DBase ) m_XAxisSecondary3D

                     , ( Axis3DBase ) m_YAxisPrimary3D
                      , ( Axis3DBase ) m_YAxisSecondary3D

                     , ( Axis3DBase ) m_ZAxisPrimary3D
                     , ( Axis3DBase ) m_ZAxisSecondary3D

            };
        
        }



        /// <summary>
        /// Builds a new list of the objects the user can interact with, in the order polygons,
        /// rectangles, mesh models. Volume models are not included, and null lists are skipped.
        /// </summary>
        internal List<UserInteractiveObject> GetUserInteractableObjects() {

            List<UserInteractiveObject> objects = new List<UserInteractiveObject>();

            if ( m_listPolygons != null ) {

                foreach ( Polygon3D polygon in m_listPolygons ) {

                    objects.Add(polygon);
                }
            }

            if ( m_listRectangles != null ) {

                foreach ( Rectangle3D rect in m_listRectangles ) {

                    objects.Add(rect);
                }
            }

            if ( m_listMeshModels != null ) {

                foreach ( MeshModel obj in m_listMeshModels ) {

                    objects.Add(obj);
                }
            }

            return objects;

        }

        /// <summary>
        /// Produces all series in drawing order: surface grid then surface mesh series marked
        /// BeforePointLineSeries, waterfall, point-line, grid then mesh marked
        /// AfterPointLineSeries, and finally bar series. For example, a grid series set to
        /// AfterPointLineSeries comes out after every point-line series.
        /// </summary>
        internal enumerator<SeriesBase3D> Get3DSeriesOfDepthRenderOrder() {


            enumerator<SeriesBase3D> series3DWithSwappedRenderingPositions = new enumerator<SeriesBase3D>();


            // The helper splits the grid and mesh lists by their rendering order, so each surface
            // series appears in only one of the two slots.
            series3DWithSwappedRenderingPositions.Add(dateSurfaceGridSeriesList3D(m_listSurfaceGridSeries3D, SurfaceRenderingOrder.BeforePointLineSeries));

            series3DWithSwappedRenderingPositions.Add(dateSurfaceGridSeriesList3D(m_listSurfaceMeshSeries3D, SurfaceRenderingOrder.BeforePointLineSeries));

            series3DWithSwappedRenderingPositions.Add(m_listWaterfallSeries3D);

            series3DWithSwappedRenderingPositions.Add(m_listPointLineSeries3D);

            series3DWithSwappedRenderingPositions.Add(dateSurfaceGridSeriesList3D(m_listSurfaceGridSeries3D, SurfaceRenderingOrder.AfterPointLineSeries));

            series3DWithSwappedRenderingPositions.Add(dateSurfaceGridSeriesList3D(m_listSurfaceMeshSeries3D, SurfaceRenderingOrder.AfterPointLineSeries));

            // Bar series are added last in the sequence.
            series3DWithSwappedRenderingPositions.Add(m_listBarSeries3D);


            return series3DWithSwappedRenderingPositions;
        
        }

        /// <summary>
        /// Filters a surface list down to the series whose m_renderingOrder matches. It returns
        /// null when the input is null or nothing matches, and only creates the list on the first
        /// match. With three grid series of which one is AfterPointLineSeries, the Before call
        /// returns two and the After call returns one.
        /// </summary>
        private static List<SeriesBase3D> dateSurfaceGridSeriesList3D<T>(IEnumerable<T> listSurface3DBase, SurfaceRenderingOrder renderingOrder) where T : SurfaceSeries3DBase {

            if ( listSurface3DBase == null ) {

                return null;
            }

            List<SeriesBase3D> list = null;

            foreach ( T series3D in listSurface3DBase ) {

                if ( series3D.m_renderingOrder == renderingOrder ) {

                    if ( list == null ) {

                        list = new List<SeriesBase3D>();
                    }

                    list.Add(series3D);
                }
            }

            return list;
        
        }

        public List<SeriesBase3D> GetAll3DSeries() {
            // The enumerator is disposed by the using block once its contents are copied.
            using (enumerator<SeriesBase3D> enu = Get3DSeriesOfDepthRenderOrder()) {
                List<SeriesBase3D> list = new List<SeriesBase3D>();
                // AddRange keeps the depth render order, so callers of GetAll3DSeries see series
                // in the same order they are drawn.
                list.AddRange(enu);
                return list;
            }
        }

   
        /// <summary>
        /// Despite the wider name, only point-line series and then bar series are collected.
        /// Waterfall, grid and mesh series are left out.
        /// </summary>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries() {

            List<SeriesBase3D> refs = new List<SeriesBase3D>();

            if ( m_listPointLineSeries3D != null ) {

                foreach ( PointLineSeries3D series3D in m_listPointLineSeries3D ) {

                    refs.Add(series3D);
                }
            }

            if ( m_listBarSeries3D != null ) {

                foreach ( BarSeries3D series3D in m_listBarSeries3D ) {

                    refs.Add(series3D);
                }
            }

            return refs;
        }

        /// <summary>
        /// Hands out the view's own zoom and pan options instance rather than a copy made here.
        /// </summary>
        internal override ZoomPanOptions3DBase GetZoomPanOptions() {

            return m_zoomPanOptions;
        }
        /// <summary>
        /// The accessors only add handlers to and remove them from the backing delegate. Raising
        /// the event happens elsewhere through m_cameraViewChangedHandler.
        /// </summary>
        [Description( "Camera viewpoint has changed." )]
        public event CameraViewChangedHandler CameraViewChanged {
            add {
                m_cameraViewChangedHandler += value;
            }
            remove {
                m_cameraViewChangedHandler -= value;
            }
        }
        /// <summary>
        /// Same pattern as CameraViewChanged, but backed by m_dimensionsChangedHandler.
        /// </summary>
        [Description( "Dimensions have changed." )]
        public event DimensionsChangedHandler DimensionsChanged {

            add {
                m_dimensionsChangedHandler += value;
            }
            remove {
                m_dimensionsChangedHandler -= value;
            }
        }

        /// <summary>
        /// Collects the surface-type series in the order waterfall, grid, mesh into a new list,
        /// which is empty when all three lists are null.
        /// </summary>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries() {

            List<SurfaceSeries3DBase> list = new List<SurfaceSeries3DBase>();

            if ( m_listWaterfallSeries3D != null ) {

                foreach ( WaterfallSeries3D series3D in m_listWaterfallSeries3D ) {

                    list.Add(series3D);
                }
            }

            if ( m_listSurfaceGridSeries3D != null ) {

                foreach ( SurfaceGridSeries3D series3D in m_listSurfaceGridSeries3D ) {

                    list.Add(series3D);
                }
            }

            if ( m_listSurfaceMeshSeries3D != null ) {

                foreach ( SurfaceMeshSeries3D series3D in m_listSurfaceMeshSeries3D ) {

                    list.Add(series3D);
                }
            }

            return list;
        }
        /// <summary>
        /// Returns a new list, so callers can iterate over it while the view's own bar list
        /// changes.
        /// </summary>
        internal List<BarSeries3D> GetAllBarSeries3D() {

            List<BarSeries3D> list = new List<BarSeries3D>();

            if ( m_listBarSeries3D != null ) {

                foreach ( BarSeries3D series3D in m_listBarSeries3D ) {

                    list.Add( series3D );
                }
            }

            return list;
        }
        /// <summary>
        /// Copies the mesh models into a new list, which is empty when the source list is null.
        /// </summary>
        internal List<MeshModel> GetAllMeshModels()
        {

            List<MeshModel> list = new List<MeshModel>();

            if (m_listMeshModels != null)
            {

                foreach (MeshModel series3D in m_listMeshModels)
                {

                    list.Add(series3D);
                }
            }

            return list;
        }

        /// <summary>
        /// Copies the volume models in the same way, also empty when their list is null.
        /// </summary>
        internal List<VolumeModel> GetAllVolumeModels()
        {

            List<VolumeModel> list = new List<VolumeModel>();

            if (m_listVolumeModels != null)
            {

                foreach (VolumeModel series3D in m_listVolumeModels)
                {

                    list.Add(series3D);
                }
            }

            return list;
        }



        protected override void HandleMarginsChanged() {

            // The base class handles the margin change first, and the camera scaling is then
            // recomputed from its result.
            base.HandleMarginsChanged();

            // Without an owning chart there is nothing to rescale, so the camera step is skipped.
            if ( m_Chart != null ) {

                this.CalcCameraProjectionScaling(); // UpdateAspectRatio(): the aspect ratio affects the margins
            }
        }

        /// <summary>
        /// Series draw data is always freed. The annotations are then freed with EngineChanged when
        /// bitmapOnly is set, else NeedsUpdateData.
        /// </summary>
        internal override void InvalidateDrawData(bool bitmapOnly = false) {

            // Series draw data is freed in depth render order, which covers every series list,
            // including surface series.
            foreach ( SeriesBase3D series3D in GetAll3DSeries() )
                series3D.FreeDrawData();

            FreeObjectsInternalBitmap( bitmapOnly ? ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged : ElvaRo.Common.InternalEnums.FreeDrawDataReason.NeedsUpdateData );
        }

        /// <summary>
        /// Frees draw data only for bar series, taken from the copy GetAllBarSeries3D returns.
        /// </summary>
        internal void FreeAllBarSeriesDrawData() {

            List<BarSeries3D> series3D = GetAllBarSeries3D();

            foreach ( BarSeries3D series3D2 in series3D ) {

                series3D2.FreeDrawData();
            }

        }

        /// <summary>
        /// Releases the draw data of each mesh model, leaving the models themselves in the list.
        /// </summary>
        internal void FreeAllMeshModelBuffers()
        {

            if (m_listMeshModels != null)
            {

                foreach (MeshModel obj in m_listMeshModels)
                {

                    obj.FreeDrawData();
                }
            }

        }

        /// <summary>
        /// Calls DisposeVolume on each volume model. A null list is skipped.
        /// </summary>
        internal void FreeAllVolumeModelBuffers()
        {

            if (m_listVolumeModels != null)
            {

                foreach (VolumeModel obj in m_listVolumeModels)
                {

                    obj.DisposeVolume();
                }
            }

        }

        /// <summary>
        /// Calls Reset on each mesh model, unlike FreeAllMeshModelBuffers, which only frees draw
        /// data.
        /// </summary>
        internal void FreeAllMeshModelsData()
        {

            if (m_listMeshModels != null)
            {

                foreach (MeshModel obj in m_listMeshModels)
                {

                    obj.Reset();
                }
            }

        }

        /// <summary>
        /// For each volume model this calls ProcessChartResize, not a dispose method.
        /// </summary>
        internal void FreeAllVolumeModelsData()
        {

            if (m_listVolumeModels != null)
            {

                foreach (VolumeModel obj in m_listVolumeModels)
                {

                    obj.ProcessChartResize();
                }
            }

        }

        /// <summary>
        /// Sets the transparency render-pass flag on every series, mesh model, polygon, rectangle
        /// and volume model. The flag becomes true only when that object's mode is
        /// OrderingTriangles, and false for any other mode. Rerunning it after a mode change brings
        /// the flags back in step.
        /// </summary>
        internal void ValidateSeriesZAndTransparencyOrder() {

            List<SeriesBase3D> series3DList = GetAll3DSeries();

            if (series3DList != null)
            {

                foreach (SeriesBase3D obj in series3DList)
                {

                    obj.m_transparencyRenderpass = obj.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

            if (m_listMeshModels != null)
            {

                foreach (MeshModel obj in m_listMeshModels)
                {

                    obj.m_transparencyRenderpass = obj.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons)
                {
                    polygon.m_transparencyRenderpass = polygon.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_listRectangles)
                {
                    rect.m_transparencyRenderpass = rect.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel obj in m_listVolumeModels)
                {
                    obj.m_transparencyRenderpass = obj.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
                }
            }

        }

        /// <summary>
        /// Calls mtuov on each polygon. A null list is skipped.
        /// </summary>
        internal void FreeAllPolygonObjectsData() {

            if ( m_listPolygons != null ) {

                foreach ( Polygon3D polygon in m_listPolygons ) {

                    polygon.mtuov();
                }
            }
        }
        /// <summary>
        /// Frees the draw data of each rectangle.
        /// </summary>
        internal void FreeAllRectangleObjectsData() {

            if ( m_listRectangles != null ) {

                foreach ( Rectangle3D rect in m_listRectangles ) {

                    rect.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Lists the series that take part in auto-fit, keeping only those with m_bIncludeInAutoFit
        /// set, in the order point-line, bar, grid, mesh, waterfall. The initial capacity of 10
        /// only sizes the list and does not limit it.
        /// </summary>
        internal override List<SeriesBase3D> GetAllSeries() {

            List<SeriesBase3D> refs = new List<SeriesBase3D>( 10 );

            if ( m_listPointLineSeries3D != null ) {

                foreach ( PointLineSeries3D series in m_listPointLineSeries3D ) {

                    if ( series.m_bIncludeInAutoFit ) {

                        refs.Add(series);
                    }
                }
            }

            if ( m_listBarSeries3D != null ) {

                foreach ( BarSeries3D series in m_listBarSeries3D ) {

                    if ( series.m_bIncludeInAutoFit ) {

                        refs.Add(series);
                    }
                }
            }


            // These three surface loops run over their lists directly, with no null check in front
            // of them.
            foreach ( SurfaceGridSeries3D series in m_listSurfaceGridSeries3D ) {

                if ( series.m_bIncludeInAutoFit ) {

                    refs.Add(series);
                }
            }

            foreach ( SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D ) {

                if ( series.m_bIncludeInAutoFit ) {

                    refs.Add(series);
                }
            }

            foreach ( WaterfallSeries3D series in m_listWaterfallSeries3D ) {

                if ( series.m_bIncludeInAutoFit ) {

                    refs.Add(series);
                }
            }

            return refs;
        }

        /// <summary>
        /// The base class frees its objects first, and then every annotation is freed for the same
        /// reason, so annotations and other objects stay in step.
        /// </summary>
        internal override void FreeObjectsInternalBitmap(ElvaRo.Common.InternalEnums.FreeDrawDataReason freeMode = ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged) {

            base.FreeObjectsInternalBitmap(freeMode);

            if ( m_listAnnotations != null ) {

                foreach ( Annotation3D annotation in m_listAnnotations ) {

                    annotation.FreeDrawData(freeMode);
                }
            }
        }

        /// <summary>
        /// Frees the draw data of each point-line series. A null list is skipped.
        /// </summary>
        private void FreeAllPointLinedData() {

            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D lineSeries in m_listPointLineSeries3D)
                {
                    lineSeries.FreeDrawData();
                }
            }
        }

              #endregion  Override methods

              #region Axis3D

        /// <summary>
        /// Gets a list of series which are set to follow a 3D View axis.
        /// </summary>
        /// <param name="axis">The axis of which assigned series should be returned</param>
        /// <returns>List of SeriesBase3D objects.</returns>
        public List<SeriesBase3D> Get3DSeriesOfAxis( Axis3DBase axis ) {
            // Walks the grid, mesh, waterfall, point-line and bar lists in that order. Each series
            // is re-parented to this view and pulls its axes if any of the three is missing. A
            // series is added once if any of its X, Y or Z axes is the given axis. Calling this
            // has side effects on every series visited, not only on the ones returned.
            List<SeriesBase3D> refs = new List<SeriesBase3D>();

            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D series in m_listSurfaceGridSeries3D)
                {
                    if (series != null) series.ChangeParentChartNode(this);
                    if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
                    {
                        series.PullNodesViewInL();
                    }

                    if (series.m_XAxis == axis || series.m_YAxis == axis || series.m_ZAxis == axis)
                    {
                        refs.Add(series);
                    }
                }
            }


            if(m_listSurfaceMeshSeries3D != null){
                foreach (SurfaceMeshSeries3D series in m_listSurfaceMeshSeries3D) {

                    if ( series != null ) series.ChangeParentChartNode( this );
                    if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                        series.PullNodesViewInL();
                    }

                    if(series.m_XAxis == axis || series.m_YAxis == axis || series.m_ZAxis == axis ) {

                        refs.Add(series);
                    }
                }
            }
            
           

            
            if(m_listWaterfallSeries3D != null){
                foreach (WaterfallSeries3D series in m_listWaterfallSeries3D) {

                    if ( series != null ) series.ChangeParentChartNode( this );
                    if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                        series.PullNodesViewInL();
                    }

                    if(series.m_XAxis == axis || series.m_YAxis == axis || series.m_ZAxis == axis ) {

                        refs.Add(series);
                    }
                }
            }

            if(m_listPointLineSeries3D != null){
                foreach (PointLineSeries3D series in m_listPointLineSeries3D) {

                    if ( series != null ) series.ChangeParentChartNode( this );
                    if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                        series.PullNodesViewInL();
                    }

                    if(series.m_XAxis == axis || series.m_YAxis == axis || series.m_ZAxis == axis) {

                        refs.Add(series);
                    }
                }
            }
            

            if ( m_listBarSeries3D != null ) {

                foreach ( BarSeries3D series in m_listBarSeries3D ) {
                    
                    if ( series != null ) series.ChangeParentChartNode( this );
                    if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                        series.PullNodesViewInL();
                    }

                    if(series.m_XAxis == axis || series.m_YAxis == axis || series.m_ZAxis == axis ) {

                        refs.Add(series);
                    }
                }
            }

            return refs;
        }

        /// <summary>
        /// Frees the draw data of series and annotations tied to the axis, so they are rebuilt with
        /// its new settings.
        /// </summary>
        private void InvalidateSeriesForAxis( Axis3DBase axis ) {

            foreach ( SeriesBase3D series in Get3DSeriesOfAxis( axis ) ) {

                if ( series != null ) {

                    // The re-parent here runs only while an axis is still missing, after
                    // Get3DSeriesOfAxis has already pulled the axes.
                    if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                        series.ChangeParentChartNode( this );
                    }

                    if ( series.m_XAxis == axis || series.m_YAxis == axis || series.m_ZAxis == axis ) {

                        series.FreeDrawData();
                    }

                    // When the changed axis is the Y dimension, surface series also refresh their
                    // palette range.
                    if( (series as SurfaceSeries3DBase) != null && axis.m_dimension == AxisDimension3D.Y) {

                        (series as SurfaceSeries3DBase).UpdatePaletteRange();
                    }

                }
            }

            // Each annotation is checked against the axis through its natwa, natwb and natwc
            // fields, and re-parented first if any of them is null.
            foreach ( Annotation3D annotation in m_listAnnotations ) {

                if ( annotation != null ) {

                    if ( annotation.natwa == null || annotation.natwb == null || annotation.natwc == null ) {

                        annotation.ChangeParentChartNode( this );
                    }

                    if ( annotation.natwa == axis || annotation.natwb == axis || annotation.natwc == axis ) {

                        // Matching annotations are freed with the EngineChanged reason, the same
                        // reason InvalidateDrawData passes when only bitmaps are freed.
                        annotation.FreeDrawData( ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged );
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the resources of every grid wall that the axis reports, so those walls are
        /// rebuilt on their next use.
        /// </summary>
        private void InvalidateGridWallsForAxis( Axis3DBase axis ) {

            foreach ( WallBase wall in axis.GetGridWalls() ) {

                wall.Resources_Dispose();
            }
        }

        #endregion Axis3D



        #region Point converions


        /// <summary>
        /// Maps one value triple through the series' own axes. If the axes are still missing after
        /// PullNodesViewInL, the result is the zero vector rather than an exception.
        /// </summary>
        internal Vector3 Point3DToCoordW( double xValue, double yValue, double zValue, SeriesBase3D series ) {

            if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                series.PullNodesViewInL();
            }

            if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                // Returning the world origin keeps callers running, but the point then sits at the
                // centre of the scene.
                return new Vector3( 0,0,0 );
            }

                // The work is done by the overload that takes the three values followed by the
                // three axes.
                return this.Point3DToCoordW( xValue, yValue, zValue, series.m_XAxis, series.m_YAxis, series.m_ZAxis );

        }

        /// <summary>
        /// Public form of the series mapping in double precision. X is scaled against the width, Y
        /// against the height and Z against the depth, each by its own axis.
        /// </summary>
        public PointDouble3D ConvertSeriesValueTo3DWorldCoord(SeriesBase3D series, double x, double y, double z) {

            if ( series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null ) {

                series.PullNodesViewInL();
            }

            double num = series.m_XAxis.AxisValueToCoord(x, m_dimensions.m_dWidth);
            double num2 = series.m_YAxis.AxisValueToCoord(y, m_dimensions.m_dHeight);
            double num3 = series.m_ZAxis.AxisValueToCoord(z, m_dimensions.m_dDepth);
            return new PointDouble3D(num, num2, num3);
        }

        /// <summary>
        /// Uses the polygon's own three axis fields, in the order X, Y, Z against width, height and
        /// depth. If any field is null it returns PointDouble3D.NaN instead of a point.
        /// </summary>
        internal PointDouble3D Point3DToCoordW(Polygon3D polygon, PointDouble3D point3D) {

            if ( polygon.mtywy == null || polygon.mtywz == null || polygon.mtyxa == null ) {

                return PointDouble3D.NaN;
            }

            double num = polygon.mtywy.AxisValueToCoord( point3D.X, m_dimensions.m_dWidth );
            double num2 = polygon.mtywz.AxisValueToCoord( point3D.Y, m_dimensions.m_dHeight );
            double num3 = polygon.mtyxa.AxisValueToCoord( point3D.Z, m_dimensions.m_dDepth );
            return new PointDouble3D( num, num2, num3 );
        }

        /// <summary>
        /// Float variant taking the axes first. Each axis maps its value over its matching
        /// dimension, so, for example, Y uses the height.
        /// </summary>
        internal Vector3 Point3DToCoordW(AxisX3D xAxis, AxisY3D yAxis, AxisZ3D zAxis, double x, double y, double z) {
            
            float num = xAxis.AxisValueToCoord(x, m_dimensions.m_dWidth);
            float num2 = yAxis.AxisValueToCoord(y, m_dimensions.m_dHeight);
            float num3 = zAxis.AxisValueToCoord(z, m_dimensions.m_dDepth);

            return new Vector3 (num, num2, num3);
        }

        /// <summary>
        /// Same mapping as the overload above, but it takes the coordinates from a PointDouble3D.
        /// </summary>
        internal Vector3 Point3DToCoordW(AxisX3D xAxis, AxisY3D yAxis, AxisZ3D zAxis, PointDouble3D point) {

            float num = xAxis.AxisValueToCoord(point.X, m_dimensions.m_dWidth);
            float num2 = yAxis.AxisValueToCoord(point.Y, m_dimensions.m_dHeight);
            float num3 = zAxis.AxisValueToCoord(point.Z, m_dimensions.m_dDepth);

            return new Vector3(num, num2, num3);
        }

        /// <summary>
        /// Converts series points to real world coordinates in 3D View.
        /// </summary>
        /// <param name="series">Used axes to convert points are taken from the series.</param>
        /// <param name="points">Points to convert.</param>
        /// <returns>Collection of points in 3D World coordinates corresponding the index of parameter points.</returns>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords( SeriesBase3D series, SeriesPointCompact3D[] points ) {

            // All three public overloads route to FillPoints, which accepts the three point types
            // shown here.
            return FillPoints( series, points );
        }

        /// <summary>
        /// Converts series points to real world coordinates in 3D View.
        /// </summary>
        /// <param name="series">Used axes to convert points are taken from the series.</param>
        /// <param name="points">Points to convert.</param>
        /// <returns>Collection of points in 3D World coordinates corresponding the index of parameter points.</returns>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords( SeriesBase3D series, SeriesPointCompactColored3D[] points ) {

            return FillPoints( series, points );
        }

        /// <summary>
        /// Converts series points to real world coordinates in 3D View.
        /// </summary>
        /// <param name="series">Used axes to convert points are taken from the series.</param>
        /// <param name="points">Points to convert.</param>
        /// <returns>Collection of points in 3D World coordinates corresponding the index of parameter points.</returns>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords( SeriesBase3D series, SeriesPoint3D[] points ) {

            return FillPoints( series, points );
        }


        // ConvertSeriesPointsTo3DWorldCoordsInternal (the same three public callers), on m_XAxis/m_YAxis/m_ZAxis, PullNodesViewInL,
        // LogAxisValueToCoord, DataBreakingOptions m_bEnabled/m_bNaNValue/m_dValue.
        private CoordXYZ[] FillPoints<T>(SeriesBase3D chartSeries, T[] points) {

            // A null or empty input gives null, not an empty array, so callers must check for
            // null.
            int pointsCount = points == null ? 0 : points.Length;
            if (pointsCount <= 0 || points == null)
                return null;

            // Missing axes are pulled once before the axes are cast to their concrete types below.
            if ((chartSeries.m_XAxis == null) || (chartSeries.m_YAxis == null) || (chartSeries.m_ZAxis == null)) {
                chartSeries.PullNodesViewInL();
            }

            // The output has one entry per input point, so output index i always belongs to input
            // point i.
            CoordXYZ[] convertedPoints = new CoordXYZ[pointsCount];
            AxisX3D axisX = (AxisX3D)chartSeries.m_XAxis;
            AxisY3D axisY = (AxisY3D)chartSeries.m_YAxis;
            AxisZ3D axisZ = (AxisZ3D)chartSeries.m_ZAxis;
            double w = m_dimensions.m_dWidth;
            double h = m_dimensions.m_dHeight;
            double d = m_dimensions.m_dDepth;
            double minX = axisX.m_dMinimum;
            double maxX = axisX.m_dMaximum;
            double minY = axisY.m_dMinimum;
            double maxY = axisY.m_dMaximum;
            double minZ = axisZ.m_dMinimum;
            double maxZ = axisZ.m_dMaximum;
            // Each coefficient is world units per axis unit. With a width of 100, minimum 0 and
            // maximum 50, coeffX is 2. A zero range leaves the coefficient at 0, so every value
            // maps to the axis edge.
            double coeffX = 0;
            if (maxX - minX != 0)
                coeffX = w / (maxX - minX);
            double coeffY = 0;
            if (maxY - minY != 0)
                coeffY = h / (maxY - minY);
            double coeffZ = 0;
            if (maxZ - minZ != 0)
                coeffZ = d / (maxZ - minZ);

            // A reversed axis mirrors the linear mapping around zero.
            bool reversedX = axisX.m_bReversed;
            bool reversedY = axisY.m_bReversed;
            bool reversedZ = axisZ.m_bReversed;

            // Only the linear case is done inline; any other scale type is handed to the axis log
            // mapping.
            bool isLinearX = axisX.m_scaleType == ScaleType.Linear;
            bool isLinearY = axisY.m_scaleType == ScaleType.Linear;
            bool isLinearZ = axisZ.m_scaleType == ScaleType.Linear;

            // Exactly one of these casts succeeds for the three public callers. For any other T,
            // all three are null and every coordinate stays 0.
            SeriesPoint3D[] seriesPoints = points as SeriesPoint3D[];
            SeriesPointCompact3D[] compactPoints = points as SeriesPointCompact3D[];
            SeriesPointCompactColored3D[] coloredPoints = points as SeriesPointCompactColored3D[];

            // Data breaking is read only from point-line series, so points of other series types
            // are never turned into gaps.
            bool dbEnabled = false;
            bool dbIsNaN = false;
            double dbValue = 0;

            PointLineSeries3D pls = chartSeries as PointLineSeries3D;
            if (pls != null)
            {
                dbEnabled = pls.m_dataBreaking != null && pls.m_dataBreaking.m_bEnabled;
                if (dbEnabled)
                {
                    dbIsNaN = pls.m_dataBreaking.m_bNaNValue;
                    dbValue = pls.m_dataBreaking.m_dValue;
                }
            }

            // The coordinates are copied into plain double arrays first, so the mapping loop below
            // does not depend on the point type.
            double[] arrX = new double[pointsCount];
            double[] arrY = new double[pointsCount];
            double[] arrZ = new double[pointsCount];
            for (int i = 0; i < pointsCount; i++)
            {
                if (seriesPoints != null)
                {
                    arrX[i] = seriesPoints[i].X; arrY[i] = seriesPoints[i].Y; arrZ[i] = seriesPoints[i].Z;
                }
                else if (compactPoints != null)
                {
                    arrX[i] = compactPoints[i].X; arrY[i] = compactPoints[i].Y; arrZ[i] = compactPoints[i].Z;
                }
                else if (coloredPoints != null)
                {
                    arrX[i] = coloredPoints[i].X; arrY[i] = coloredPoints[i].Y; arrZ[i] = coloredPoints[i].Z;
                }
            }

            for (int i = 0; i < pointsCount; i++)
            {
                double dX = arrX[i], dY = arrY[i], dZ = arrZ[i];

                // In NaN mode, a point is a gap if any coordinate is NaN. Otherwise it is a gap if
                // any coordinate exactly equals the break value: with a break value of -1, the
                // point (3, -1, 5) becomes a gap.
                if (dbEnabled)
                {
                    bool isInvalid = false;
                    if (dbIsNaN)
                    {
                        if (ChartTools.IsNaN(dX) || ChartTools.IsNaN(dY) || ChartTools.IsNaN(dZ))
                            isInvalid = true;
                    }
                    else if ((dX == dbValue) || (dY == dbValue) || (dZ == dbValue))
                    {
                        isInvalid = true;
                    }

                    if (isInvalid)
                    {
                        // Gap points are stored as NaN so that later stages can split the line at
                        // them; output indices stay aligned with the input.
                        convertedPoints[i].X = float.NaN;
                        convertedPoints[i].Y = float.NaN;
                        convertedPoints[i].Z = float.NaN;
                        // A gap skips the axis mapping, so its NaN values are never overwritten.
                        continue;
                    }
                }

                float convX, convY, convZ;
                // Linear mapping from the example above: x = 10 gives -50 + 10 × 2 = -30, and
                // gives 50 - 20 = 30 when the axis is reversed. Other scale types use the axis log
                // mapping over the same dimension.
                if (isLinearX)
                    convX = reversedX ? (float)(w / 2 - (dX - minX) * coeffX) : (float)(-w / 2 + (dX - minX) * coeffX);
                else
                    convX = axisX.LogAxisValueToCoord(dX, w);
                if (isLinearY)
                    convY = reversedY ? (float)(h / 2 - (dY - minY) * coeffY) : (float)(-h / 2 + (dY - minY) * coeffY);
                else
                    convY = axisY.LogAxisValueToCoord(dY, h);
                if (isLinearZ)
                    convZ = reversedZ ? (float)(d / 2 - (dZ - minZ) * coeffZ) : (float)(-d / 2 + (dZ - minZ) * coeffZ);
                else
                    convZ = axisZ.LogAxisValueToCoord(dZ, d);

                // The converted coordinates are narrowed to float only at this point, after the
                // calculation was done in double.
                convertedPoints[i].X = convX;
                convertedPoints[i].Y = convY;
                convertedPoints[i].Z = convZ;
            }
            // The result holds either mapped coordinates or NaN gaps, at the same indices as the
            // input points.
            return convertedPoints;
        }

        #endregion


    }
}

/*
 * Collects the view's 3D series, mesh and volume models, polygons, rectangles and annotations from
 * their per-kind lists, and drives bulk operations over them: freeing draw data, releasing
 * resources, invalidating data, resetting triangle ordering and refreshing. GetSeriesInRenderOrder
 * fixes the order of the series; GetAll3DSeries, FreeAllDrawData, RefreshSeries and
 * ResetTriangleOrdering all run through it and so follow that order. Get3DSeriesOfAxis and
 * FreeDrawDataOfAxis also assign missing axes to series before matching them against an axis, so
 * they change series state. The conversion helpers map series values to world coordinates, scaling
 * X, Y and Z by the view's width, height and depth.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Annotations;
using SharpDX;
using ElvaRo.WPF.Charting.Series3D;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Builds a new list of polygons, then rectangles, then mesh models, skipping any list that
        /// is null. Volume models and series are not included, and an empty list comes back when
        /// all three lists are null.
        /// </summary>
        internal List<UserInteractiveObject> GetUserInteractiveObjects()
        {
            List<UserInteractiveObject> list = new List<UserInteractiveObject>();
            if (this.m_listPolygons != null)
            {
                foreach (Polygon3D item in this.m_listPolygons)
                {
                    list.Add(item);
                }
            }
            if (this.m_listRectangles != null)
            {
                foreach (Rectangle3D item2 in this.m_listRectangles)
                {
                    list.Add(item2);
                }
            }
            if (this.m_listMeshModels != null)
            {
                foreach (MeshModel item3 in this.m_listMeshModels)
                {
                    list.Add(item3);
                }
            }
            return list;
        }

        /// <summary>
        /// Assembles every 3D series into one sequence: first surface grid and surface mesh series
        /// set to an "After" order, then waterfall and point-line series, then "Before" grid and
        /// mesh series, and bar series last. For example, grid series A set to AfterHeightMap,
        /// point-line P, grid series B set to BeforeNonSurfaces and bar Q come out as A, P, B, Q.
        /// </summary>
        internal DisposableList<SeriesBase3D> GetSeriesInRenderOrder()
        {
            DisposableList<SeriesBase3D> disposableList = new DisposableList<SeriesBase3D>();
            // FindAll returns a new filtered list. For grid series, only AfterNonSurfaces,
            // AfterHeightMap and AfterSimpleGrid qualify here; the mesh filter on the next line
            // uses AfterSurfaceGrid in place of AfterSimpleGrid.
            disposableList.AddItems(this.m_listSurfaceGridSeries3D?.FindAll((ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D s3d) => s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.AfterNonSurfaces || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.AfterHeightMap || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.AfterSimpleGrid));
            disposableList.AddItems(this.m_listSurfaceMeshSeries3D?.FindAll((ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D s3d) => s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.AfterNonSurfaces || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.AfterHeightMap || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.AfterSurfaceGrid));
            // Waterfall and point-line series are added whole, with no render-order filter, so
            // they sit between the After and Before surface groups.
            disposableList.AddItems(this.m_listWaterfallSeries3D);
            disposableList.AddItems(this.m_listPointLineSeries3D);
            // Second pass over the same lists, taking only the Before counterparts of the values
            // matched above.
            disposableList.AddItems(this.m_listSurfaceGridSeries3D?.FindAll((ElvaRo.WPF.Charting.Series3D.SurfaceGridSeries3D s3d) => s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.BeforeNonSurfaces || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.BeforeHeightMap || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.BeforeSimpleGrid));
            disposableList.AddItems(this.m_listSurfaceMeshSeries3D?.FindAll((ElvaRo.WPF.Charting.Series3D.SurfaceMeshSeries3D s3d) => s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.BeforeNonSurfaces || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.BeforeHeightMap || s3d.m_seriesSurfaceRenderOrder == SeriesSurfaceRenderOrder.BeforeSurfaceGrid));
            // Bar series are added after every surface series, whatever their render-order
            // setting.
            disposableList.AddItems(this.m_listBarSeries3D);
            return disposableList;
        }

        /// <summary>
        /// Get all 3D series.
        /// </summary>
        public List<SeriesBase3D> GetAll3DSeries()
        {
            // The series references are copied into a plain List before the temporary
            // DisposableList is disposed at the end of the using block, so the caller keeps a list
            // that outlives it, in the same order.
            using (DisposableList<SeriesBase3D> disposableList = this.GetSeriesInRenderOrder())
            {
                List<SeriesBase3D> list = new List<SeriesBase3D>();
                list.AddRange(disposableList);
                return list;
            }
        }

        /// <summary>
        /// Gets all 3D series except surface series.
        /// </summary>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            // Returns point-line series followed by bar series. Waterfall, surface grid and
            // surface mesh series are left out.
            List<SeriesBase3D> list = new List<SeriesBase3D>();
            if (this.m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D item in this.m_listPointLineSeries3D)
                {
                    list.Add(item);
                }
            }
            if (this.m_listBarSeries3D != null)
            {
                foreach (BarSeries3D item2 in this.m_listBarSeries3D)
                {
                    list.Add(item2);
                }
            }
            return list;
        }

        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return this.m_zoomPanOptions;
        }

        /// <summary>
        /// Event is triggered when the viewpoint of the 3D camera has changed.
        /// </summary>
        [Description("Camera viewpoint has changed.")]
        public event CameraViewChangedHandler CameraViewChanged
        {
            add
            {
                // Lock-free subscription: the current delegate is read, combined with the new
                // handler, and written back only if the field still holds what was read. If
                // another thread changed it in between, the loop retries with the newer value.
                CameraViewChangedHandler camerachangedhandler = rjsrz;
                CameraViewChangedHandler value2;
                do
                {
                    value2 = camerachangedhandler;
                    CameraViewChangedHandler value3 = (CameraViewChangedHandler)Delegate.Combine(value2, value);
                    // CompareExchange returns the value the field held before the call. It equals
                    // value2 only when the swap happened, which is what ends the loop.
                    camerachangedhandler = Interlocked.CompareExchange(ref rjsrz, value3, value2);
                }
                while ((object)camerachangedhandler != value2);
            }
            remove
            {
                CameraViewChangedHandler camerachangedhandler = rjsrz;
                CameraViewChangedHandler value2;
                do
                {
                    value2 = camerachangedhandler;
                    // Same retry loop as add, using Delegate.Remove. Removing a handler that is
                    // not subscribed leaves the delegate unchanged, so that swap simply writes the
                    // same value back.
                    CameraViewChangedHandler value3 = (CameraViewChangedHandler)Delegate.Remove(value2, value);
                    camerachangedhandler = Interlocked.CompareExchange(ref rjsrz, value3, value2);
                }
                while ((object)camerachangedhandler != value2);
            }
        }

        /// <summary>
        /// Event is triggered when the dimensions of the 3D chart have changed.
        /// </summary>
        [Description("Dimensions have changed.")]
        public event DimensionsChangedHandler DimensionsChanged
        {
            add
            {
                // Same compare-and-swap pattern as CameraViewChanged, applied to the field rjssa.
                DimensionsChangedHandler dimensionsChangedHandler = rjssa;
                DimensionsChangedHandler value2;
                do
                {
                    value2 = dimensionsChangedHandler;
                    DimensionsChangedHandler value3 = (DimensionsChangedHandler)Delegate.Combine(value2, value);
                    dimensionsChangedHandler = Interlocked.CompareExchange(ref rjssa, value3, value2);
                }
                while ((object)dimensionsChangedHandler != value2);
            }
            remove
            {
                DimensionsChangedHandler dimensionsChangedHandler = rjssa;
                DimensionsChangedHandler value2;
                do
                {
                    value2 = dimensionsChangedHandler;
                    DimensionsChangedHandler value3 = (DimensionsChangedHandler)Delegate.Remove(value2, value);
                    dimensionsChangedHandler = Interlocked.CompareExchange(ref rjssa, value3, value2);
                }
                while ((object)dimensionsChangedHandler != value2);
            }
        }

        /// <summary>
        /// Gets all 3D surface series.
        /// </summary>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            // Gathers waterfall, then surface grid, then surface mesh series under their shared
            // base type. Point-line and bar series are excluded.
            List<SurfaceSeries3DBase> list = new List<SurfaceSeries3DBase>();
            if (this.m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D item in this.m_listWaterfallSeries3D)
                {
                    list.Add(item);
                }
            }
            if (this.m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D item2 in this.m_listSurfaceGridSeries3D)
                {
                    list.Add(item2);
                }
            }
            if (this.m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D item3 in this.m_listSurfaceMeshSeries3D)
                {
                    list.Add(item3);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns a new list, so callers can iterate it while the view's own bar series list
        /// changes.
        /// </summary>
        internal List<BarSeries3D> GetBarSeries()
        {
            List<BarSeries3D> list = new List<BarSeries3D>();
            if (this.m_listBarSeries3D != null)
            {
                foreach (BarSeries3D item in this.m_listBarSeries3D)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns a new list of the mesh models, or an empty one when the field is null.
        /// </summary>
        internal List<MeshModel> GetMeshModels()
        {
            List<MeshModel> list = new List<MeshModel>();
            if (this.m_listMeshModels != null)
            {
                foreach (MeshModel item in this.m_listMeshModels)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Returns a new list of the volume models, or an empty one when the field is null.
        /// </summary>
        internal List<VolumeModel> GetVolumeModels()
        {
            List<VolumeModel> list = new List<VolumeModel>();
            if (this.m_listVolumeModels != null)
            {
                foreach (VolumeModel item in this.m_listVolumeModels)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        protected override void HandleMarginsChanged()
        {
            // The base handling runs first, so the viewport is recalculated after it.
            base.HandleMarginsChanged();
            // Without a renderer there is no viewport to recalculate, so the margin change is only
            // passed to the base class.
            if (this.m_renderer != null)
            {
                this.RecalculateViewport();
            }
        }

        internal override void FreeAllDrawData(bool minimal = false)
        {
            // Every series frees its own draw data in render order, whether or not minimal is set.
            foreach (SeriesBase3D seriesBase3D in this.GetAll3DSeries())
            {
                seriesBase3D.FreeDrawData();
            }
            // When minimal is true, DrawDataFreeMode.None reaches the base class and each
            // annotation, so only the series data above is freed for certain.
            this.FreeViewDrawData((minimal ? DrawDataFreeMode.None : DrawDataFreeMode.All));
        }
        internal void FreeBarSeriesDrawData()
        {
            foreach (BarSeries3D barSeries3D in this.GetBarSeries())
            {
                barSeries3D.FreeDrawData();
            }
        }
        internal void ReleaseMeshModels()
        {
            if (this.m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in this.m_listMeshModels)
                {
                    meshModel.ReleaseResources();
                }
            }
        }
        internal void ReleaseVolumeModels()
        {
            if (this.m_listVolumeModels != null)
            {
                foreach (VolumeModel volumeModel in this.m_listVolumeModels)
                {
                    volumeModel.ReleaseResources();
                }
            }
        }
        internal void InvalidateMeshModels()
        {
            if (this.m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in this.m_listMeshModels)
                {
                    meshModel.InvalidateData();
                }
            }
        }
        internal void InvalidateVolumeModels()
        {
            if (this.m_listVolumeModels != null)
            {
                foreach (VolumeModel volumeModel in this.m_listVolumeModels)
                {
                    volumeModel.InvalidateData();
                }
            }
        }
        internal void ResetTriangleOrdering()
        {
            // Sets each object's m_orderTriangles to true exactly when its transparency mode is
            // OrderingTriangles and to false otherwise, overwriting any earlier value. Series,
            // mesh models, polygons, rectangles and volume models are all covered.
            foreach (SeriesBase3D item in this.GetAll3DSeries())
            {
                item.m_orderTriangles = (item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);
            }
            foreach (MeshModel item2 in this.m_listMeshModels)
            {
                item2.m_orderTriangles = (item2.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);
            }
            foreach (Polygon3D item3 in this.m_listPolygons)
            {
                item3.m_orderTriangles = (item3.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);
            }
            foreach (Rectangle3D item4 in this.m_listRectangles)
            {
                item4.m_orderTriangles = (item4.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);
            }
            foreach (VolumeModel item5 in this.m_listVolumeModels)
            {
                item5.m_orderTriangles = (item5.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);
            }
        }

        /// <summary>
        /// Only for internal use
        /// </summary>
        internal override void RefreshSeries()
        {
            // Each series is refreshed in the order set by GetSeriesInRenderOrder.
            foreach (SeriesBase3D current in this.GetAll3DSeries())
            {
                current.Refresh();
            }
        }

        internal void ReleasePolygons()
        {
            if (this.m_listPolygons != null)
            {
                foreach (Polygon3D polygon3D in this.m_listPolygons)
                {
                    polygon3D.ReleaseResources();
                }
            }
        }

        internal void FreeRectanglesDrawData()
        {
            if (this.m_listRectangles != null)
            {
                foreach (Rectangle3D rectangle3D in this.m_listRectangles)
                {
                    rectangle3D.FreeDrawData();
                }
            }
        }
        internal override List<SeriesBase3D> GetAutoFitSeries()
        {
            // The starting capacity of 10 is only a pre-allocation; the list grows past it as
            // needed.
            List<SeriesBase3D> list = new List<SeriesBase3D>(10);
            if (this.m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D pointLineSeries3D in this.m_listPointLineSeries3D)
                {
                    if (pointLineSeries3D.m_bIncludeInAutoFit)
                    {
                        list.Add(pointLineSeries3D);
                    }
                }
            }
            if (this.m_listBarSeries3D != null)
            {
                foreach (BarSeries3D barSeries3D in this.m_listBarSeries3D)
                {
                    if (barSeries3D.m_bIncludeInAutoFit)
                    {
                        list.Add(barSeries3D);
                    }
                }
            }
            // Surface grid, mesh and waterfall series follow point-line and bar series, each kept
            // only when m_bIncludeInAutoFit is set.
            foreach (SurfaceGridSeries3D surfaceGridSeries3D in this.m_listSurfaceGridSeries3D)
            {
                if (surfaceGridSeries3D.m_bIncludeInAutoFit)
                {
                    list.Add(surfaceGridSeries3D);
                }
            }
            foreach (SurfaceMeshSeries3D surfaceMeshSeries3D in this.m_listSurfaceMeshSeries3D)
            {
                if (surfaceMeshSeries3D.m_bIncludeInAutoFit)
                {
                    list.Add(surfaceMeshSeries3D);
                }
            }
            foreach (WaterfallSeries3D waterfallSeries3D in this.m_listWaterfallSeries3D)
            {
                if (waterfallSeries3D.m_bIncludeInAutoFit)
                {
                    list.Add(waterfallSeries3D);
                }
            }
            return list;
        }
        internal override void FreeViewDrawData(DrawDataFreeMode mode = DrawDataFreeMode.All)
        {
            // The base class frees its data before the annotations, and every annotation receives
            // the same mode.
            base.FreeViewDrawData(mode);
            if (this.m_listAnnotations != null)
            {
                foreach (Annotation3D annotation3D in this.m_listAnnotations)
                {
                    annotation3D.FreeDrawData(mode);
                }
            }
        }
        private void FreePointLineSeriesDrawData()
        {
            if (this.m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D pointLineSeries3D in this.m_listPointLineSeries3D)
                {
                    pointLineSeries3D.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Returns 3D series related to an axis.
        /// </summary>
        /// <param name="axis">Related axis in order to search involved 3D series.</param>
        /// <returns>List of related 3D series.</returns>
        public List<SeriesBase3D> Get3DSeriesOfAxis(Axis3DBase axis)
        {
            // Not a pure query: every series first gets its axes assigned through SetInvolvedAxes,
            // and then through SetDefaultAxes if any axis is still missing. Only then is it
            // compared with the axis. Results come in kind order (grid, mesh, waterfall,
            // point-line, bar), not render order.
            List<SeriesBase3D> list = new List<SeriesBase3D>();

            if (this.m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D surfaceGridSeries3D in this.m_listSurfaceGridSeries3D)
                {
                    // Assigning axes before the comparison means a series whose axes were never
                    // set can still match, as long as the assignment resolves them.
                    if (surfaceGridSeries3D != null)
                        surfaceGridSeries3D.SetInvolvedAxes(this);
                    if (surfaceGridSeries3D.m_axisX == null || surfaceGridSeries3D.m_axisY == null || surfaceGridSeries3D.m_axisZ == null)
                    {
                        surfaceGridSeries3D.SetDefaultAxes();
                    }
                    // The match uses reference equality, so a series is included when any one of
                    // its three axes is this exact axis object.
                    if (surfaceGridSeries3D.m_axisX == axis || surfaceGridSeries3D.m_axisY == axis || surfaceGridSeries3D.m_axisZ == axis)
                    {
                        list.Add(surfaceGridSeries3D);
                    }
                }
            }
            if (this.m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D surfaceMeshSeries3D in this.m_listSurfaceMeshSeries3D)
                {
                    if (surfaceMeshSeries3D != null)
                        surfaceMeshSeries3D.SetInvolvedAxes(this);
                    if (surfaceMeshSeries3D.m_axisX == null || surfaceMeshSeries3D.m_axisY == null || surfaceMeshSeries3D.m_axisZ == null)
                    {
                        surfaceMeshSeries3D.SetDefaultAxes();
                    }
                    if (surfaceMeshSeries3D.m_axisX == axis || surfaceMeshSeries3D.m_axisY == axis || surfaceMeshSeries3D.m_axisZ == axis)
                    {
                        list.Add(surfaceMeshSeries3D);
                    }
                }
            }
            if (this.m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D waterfallSeries3D in this.m_listWaterfallSeries3D)
                {
                    if (waterfallSeries3D != null)
                        waterfallSeries3D.SetInvolvedAxes(this);
                    if (waterfallSeries3D.m_axisX == null || waterfallSeries3D.m_axisY == null || waterfallSeries3D.m_axisZ == null)
                    {
                        waterfallSeries3D.SetDefaultAxes();
                    }
                    if (waterfallSeries3D.m_axisX == axis || waterfallSeries3D.m_axisY == axis || waterfallSeries3D.m_axisZ == axis)
                    {
                        list.Add(waterfallSeries3D);
                    }
                }
            }
            if (this.m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D pointLineSeries3D in this.m_listPointLineSeries3D)
                {
                    if (pointLineSeries3D != null)
                        pointLineSeries3D.SetInvolvedAxes(this);

                    if (pointLineSeries3D.m_axisX == null || pointLineSeries3D.m_axisY == null || pointLineSeries3D.m_axisZ == null)
                    {
                        pointLineSeries3D.SetDefaultAxes();
                    }
                    if (pointLineSeries3D.m_axisX == axis || pointLineSeries3D.m_axisY == axis || pointLineSeries3D.m_axisZ == axis)
                    {
                        list.Add(pointLineSeries3D);
                    }
                }
            }
            if (this.m_listBarSeries3D != null)
            {
                foreach (BarSeries3D barSeries3D in this.m_listBarSeries3D)
                {
                    if (barSeries3D != null)
                        barSeries3D.SetInvolvedAxes(this);
                    if (barSeries3D.m_axisX == null || barSeries3D.m_axisY == null || barSeries3D.m_axisZ == null)
                    {
                        barSeries3D.SetDefaultAxes();
                    }
                    if (barSeries3D.m_axisX == axis || barSeries3D.m_axisY == axis || barSeries3D.m_axisZ == axis)
                    {
                        list.Add(barSeries3D);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Cause recalculation of all series and annotations involved with specific axis.
        /// </summary>
        /// <param name="axis">Axis to recalculate.</param>
        private void FreeDrawDataOfAxis(Axis3DBase axis)
        {
            // Every series returned by Get3DSeriesOfAxis already has an axis that matches, so the
            // axis check below passes for each of them and its draw data is freed.
            foreach (SeriesBase3D seriesBase in this.Get3DSeriesOfAxis(axis))
            {
                if (seriesBase != null)
                {
                    if (seriesBase.m_axisX == null || seriesBase.m_axisY == null || seriesBase.m_axisZ == null)
                    {
                        seriesBase.SetInvolvedAxes(this);
                    }
                    if (seriesBase.m_axisX == axis || seriesBase.m_axisY == axis || seriesBase.m_axisZ == axis)
                    {
                        seriesBase.FreeDrawData();
                    }
                    // An axis whose dimension is Y also makes each surface series invalidate its
                    // coloring, in addition to freeing its draw data.
                    if (seriesBase is SurfaceSeries3DBase && axis.m_dimension == AxisDimension3D.Y)
                    {
                        ((SurfaceSeries3DBase)seriesBase).InvalidateColoring();
                    }
                }
            }

            // Annotations are not covered by Get3DSeriesOfAxis, so they are checked here. Missing
            // axes are filled in first, and only data tied to axes is freed
            // (DrawDataFreeMode.Axes).
            foreach (Annotation3D annotation3D in this.m_listAnnotations)
            {
                if (annotation3D != null)
                {
                    if (annotation3D.m_axisX == null || annotation3D.m_axisY == null || annotation3D.m_axisZ == null)
                    {
                        annotation3D.SetInvolvedAxes(this);
                    }
                    if (annotation3D.m_axisX == axis || annotation3D.m_axisY == axis || annotation3D.m_axisZ == axis)
                    {
                        annotation3D.FreeDrawData(DrawDataFreeMode.Axes);
                    }
                }
            }
        }

        /// <summary>
        /// Release grid walls of specified axis.
        /// </summary>
        /// <param name="axis">Axis whose walls are released.</param>
        private void ReleaseAxisWalls(Axis3DBase axis)
        {
            // Releases the resources of every grid wall the axis reports. The axis itself and the
            // series that use it are left as they are.
            foreach (WallBase wallBase in axis.GetGridWalls())
            {
                wallBase.ReleaseResources();
            }
        }

        /// <summary>
        /// Convert series value as an 3D world coordinate, compatible with axis zoom and pan.
        /// </summary>
        /// <param name="x">Series value X.</param>
        /// <param name="y">Series value Y.</param>
        /// <param name="z">Series value Z.</param>
        /// <param name="series">Series information.</param>
        /// <returns>3D world coordinate.</returns>
        internal Vector3 SeriesValueToWorldCoord(double x, double y, double z, SeriesBase3D series)
        {
            // Default axes are tried first when any axis is missing, and the check is repeated
            // because the defaults may still leave one unset.
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.SetDefaultAxes();
            }
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                // When no full set of axes can be found, the world origin is returned as a
                // fallback instead of throwing.
                return new Vector3(0, 0, 0);
            }
            else
            {
                return this.Point3DToCoordW(x, y, z, series.m_axisX, series.m_axisY, series.m_axisZ);
            }
        }

        /// <summary>
        /// Convert series coordinate as a 3D world coordinate, compatible with axis zoom and pan.
        /// </summary>
        public PointDouble3D ConvertSeriesValueTo3DWorldCoord(SeriesBase3D series, double x, double y, double z)
        {
            // Unlike SeriesValueToWorldCoord, there is no origin fallback here: the conversion
            // below runs right after SetDefaultAxes.
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.SetDefaultAxes();
            }

            // Each axis scales its value by the matching view dimension: X by width, Y by height
            // and Z by depth.
            return new PointDouble3D(
                (double)series.m_axisX.ValueToWorldCoord(x, this.m_dimensions.m_dWidth),
                (double)series.m_axisY.ValueToWorldCoord(y, this.m_dimensions.m_dHeight),
                (double)series.m_axisZ.ValueToWorldCoord(z, this.m_dimensions.m_dDepth));

        }

        internal PointDouble3D PolygonPointToWorldCoord(Polygon3D polygon, PointDouble3D point)
        {
            // Polygons get no default axes; when any axis is missing, PointDouble3D.Invalid is
            // returned so callers can tell that the conversion did not happen.
            if (polygon.m_axisX == null || polygon.m_axisY == null || polygon.m_axisZ == null)
            {
                return PointDouble3D.Invalid;
            }
            return new PointDouble3D((double)polygon.m_axisX.ValueToWorldCoord(point.X, this.m_dimensions.m_dWidth), (double)polygon.m_axisY.ValueToWorldCoord(point.Y, this.m_dimensions.m_dHeight), (double)polygon.m_axisZ.ValueToWorldCoord(point.Z, this.m_dimensions.m_dDepth));
        }

        internal Vector3 AxisValuesToWorldCoord(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, double x, double y, double z)
        {
            // Takes the axes directly, so there is no null check or default assignment; X, Y and Z
            // are scaled by width, height and depth as elsewhere.
            return new Vector3(axisX.ValueToWorldCoord(x, this.m_dimensions.m_dWidth), axisY.ValueToWorldCoord(y, this.m_dimensions.m_dHeight), axisZ.ValueToWorldCoord(z, this.m_dimensions.m_dDepth));
        }

        internal Vector3 AxisValuesToWorldCoord(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, PointDouble3D point)
        {
            // Same mapping as the overload above, taking the coordinates from a PointDouble3D.
            return new Vector3(axisX.ValueToWorldCoord(point.X, this.m_dimensions.m_dWidth), axisY.ValueToWorldCoord(point.Y, this.m_dimensions.m_dHeight), axisZ.ValueToWorldCoord(point.Z, this.m_dimensions.m_dDepth));
        }

        /// <summary>
        /// Converts points values into 3D world coords.
        /// </summary>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
        {
            // All three public overloads pass to the generic ConvertToWorldCoords, differing only
            // in the point type they accept.
            return this.ConvertToWorldCoords<SeriesPointCompact3D>(series, points);
        }

        /// <summary>
        /// Converts points values into 3D world coords.
        /// </summary>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return this.ConvertToWorldCoords<SeriesPointCompactColored3D>(series, points);
        }

        /// <summary>
        /// Converts points values into 3D world coords.
        /// </summary>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPoint3D[] points)
        {
            return this.ConvertToWorldCoords<SeriesPoint3D>(series, points);
        }
    }
}

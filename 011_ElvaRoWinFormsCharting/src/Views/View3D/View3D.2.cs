/*
 * Collects the view's 3D series, models, polygons, rectangles and annotations into lists, releases
 * or invalidates their draw data, and converts values between axis values and 3D world
 * coordinates. The type-specific series lists are the shared state, and each list field may be
 * null. Most query methods merge these lists in a fixed order into a new list, and the freeing and
 * invalidation methods walk the same fields. Axis changes reach FreeDrawDataOfAxis, which uses
 * Get3DSeriesOfAxis to find the affected series and annotations. The conversion methods scale each
 * value against its axis, using the view's width for X, height for Y and depth for Z.
 */
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Cursors;
using ElvaRo.WinForms.Charting.ExternalSeries;
using ElvaRo.WinForms.Charting.Series;
using ElvaRo.WinForms.Charting.Track;
using ElvaRo.WinForms.Charting.Tools;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.Attributes;
using ElvaRo.WinForms.Charting.EventArguments;
using ElvaRo.WinForms.Charting.Effects;
using ElvaRo.WinForms.Charting.Colors;
using ElvaRo.WinForms.Charting.Legends;
using ElvaRo.WinForms.Charting.Utils;
using SharpDX;
using SharpDX.Direct3D;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Combined list of all 3D series.
        /// </summary>
        internal UniversalManagedList<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> CreateAll3DSeriesList()
        {
            // The merge order fixes which series come first for callers that walk this list: solid
            // grids, solid meshes, waterfalls, point lines, bar-type grids, wireframe meshes, then
            // bar series. A grid or mesh series appears only in the pass that matches its type, so
            // it is added once. A grid whose type is neither Grid nor Bars is left out, and so is
            // a mesh that is neither Solid nor Wireframe.
            UniversalManagedList<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> texel = new UniversalManagedList<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D>();

            // The null-conditional FindAll yields null instead of a filtered list when the grid
            // series list field is null.
            texel.AddRange(m_listSurfaceGridSeries3D?.FindAll(item => item.m_surfaceGridType == SurfaceGridType.Grid));
            texel.AddRange(m_listSurfaceMeshSeries3D?.FindAll(item => item.m_surfaceMeshType == SurfaceMeshType.Solid));
            texel.AddRange(m_listWaterfallSeries3D);
            texel.AddRange(m_listPointLineSeries3D);
            texel.AddRange(m_listSurfaceGridSeries3D?.FindAll(item => item.m_surfaceGridType == SurfaceGridType.Bars));
            texel.AddRange(m_listSurfaceMeshSeries3D?.FindAll(item => item.m_surfaceMeshType == SurfaceMeshType.Wireframe));
            texel.AddRange(m_listBarSeries3D);

            return texel;
        }

        /// <summary>Get <em>all</em> 3D series of the view.</summary>
        public List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> GetAll3DSeries()
        {
            // The temporary managed list is disposed when the using block ends. Its items are
            // first copied into a plain List, so the caller gets a list that outlives the
            // temporary.
            using (var all = CreateAll3DSeriesList())
            {
                List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> ret = new List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D>();
                ret.AddRange(all);
                return ret;
            }
        }

        /// <summary>Get a list of all 3D series, <em>but</em> 3D surface series types.</summary>
        public List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            // Only point line and bar series are gathered here. Waterfall, grid and mesh series
            // are the ones GetAll3DSurfaceSeries returns instead.
            List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> texel = new List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D>();

            if (m_listPointLineSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D item in m_listPointLineSeries3D)
                {
                    texel.Add(item);
                }
            }
            if (m_listBarSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.BarSeries3D item in m_listBarSeries3D)
                {
                    texel.Add(item);
                }
            }

            return texel;
        }

        /// <summary>
        /// Returns the view's own zoom and pan options object, not a copy.
        /// </summary>
        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>The camera viewpoint of this view has been changed.</summary>
        [Description("Camera viewpoint has changed.")]
        public event CameraViewChangedHandler CameraViewChanged;

        /// <summary>The dimensions of this view have changed.</summary>
        [Description("Dimensions have changed.")]
        public event DimensionsChangedHandler DimensionsChanged;

        /// <summary>Get a vector of all 3D surface series. (Waterfall, surface grid, surface mesh)</summary>
        public List<ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            // The result lists waterfalls first, then surface grids, then surface meshes. A list
            // field that is null adds nothing.
            List<ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase> texel = new List<ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase>();

            if (m_listWaterfallSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D item in m_listWaterfallSeries3D)
                {
                    texel.Add(item);
                }
            }
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D item in m_listSurfaceGridSeries3D)
                {
                    texel.Add(item);
                }
            }
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D item in m_listSurfaceMeshSeries3D)
                {
                    texel.Add(item);
                }
            }

            return texel;
        }

        internal List<ElvaRo.WinForms.Charting.Series3D.BarSeries3D> GetBarSeries3DList()
        {
            // Returns a new list that is empty when the field is null. Callers such as
            // FreeBarSeriesDrawData iterate this copy rather than the field itself.
            List<ElvaRo.WinForms.Charting.Series3D.BarSeries3D> list = new List<ElvaRo.WinForms.Charting.Series3D.BarSeries3D>();
            if (m_listBarSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.BarSeries3D item in m_listBarSeries3D)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        internal List<MeshModel> GetMeshModelList()
        {
            // Copies the mesh models into a fresh list. The result is empty when the field is
            // null.
            List<MeshModel> list = new List<MeshModel>();
            if (m_listMeshModels != null)
            {
                foreach (MeshModel item in m_listMeshModels)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        internal List<VolumeModel> GetVolumeModelList()
        {
            // Copies the volume models into a fresh list. The result is empty when the field is
            // null.
            List<VolumeModel> list = new List<VolumeModel>();
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel item in m_listVolumeModels)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        protected override void HandleMarginsChanged()
        {
            // The base margin handling runs first. After it, if an element is being dragged with
            // the mouse, the legend object move handler runs again.
            base.HandleMarginsChanged();

            if (m_mouseDragElement != null)
            {
                HandleMouseDrag_RenderLegendObjectMove();
            }
        }

        #region Free resources
        /// <summary>
        /// Request all drawables to release draw objects.
        /// </summary>
        internal override void FreeAllDrawData(bool bOnlyNonDynamicityData = false)
        {
            // Iterates the snapshot from GetAll3DSeries, so the loop does not walk the live series
            // lists.
            foreach (ElvaRo.WinForms.Charting.Series3D.SeriesBase3D item in GetAll3DSeries())
            {
                item.FreeDrawData();
            }
            // Passes flag value 1 when only non-dynamicity data is requested and 4 otherwise. The
            // override below forwards the same value to every annotation.
            RequestDeviceCleanupFlags((DeviceCleanupFlags)(bOnlyNonDynamicityData ? 1 : 4));
        }

        internal void FreeBarSeriesDrawData()
        {
            // Walks the copy returned by GetBarSeries3DList, so a null bar list simply frees
            // nothing.
            foreach (ElvaRo.WinForms.Charting.Series3D.BarSeries3D item in GetBarSeries3DList())
            {
                item.FreeDrawData();
            }
        }

        internal void FreeMeshData()
        {
            // Releases mesh data of every mesh model. This does nothing when the list field is
            // null.
            if (m_listMeshModels != null)
            {
                foreach (MeshModel item in m_listMeshModels)
                {
                    item.FreeMeshData();
                }
            }
        }

        internal void FreeVolumeData()
        {
            // Releases volume data of every volume model. This does nothing when the list field is
            // null.
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel item in m_listVolumeModels)
                {
                    item.FreeVolumeData();
                }
            }
        }

        internal void InvalidateMeshModels()
        {
            // Marks each mesh model's data as invalid instead of freeing it.
            if (m_listMeshModels != null)
            {
                foreach (MeshModel item in m_listMeshModels)
                {
                    item.InvalidateMeshData();
                }
            }
        }

        internal void InvalidateVolumeModels()
        {
            // Marks each volume model's data as invalid instead of freeing it.
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel item in m_listVolumeModels)
                {
                    item.InvalidateVolumeData();
                }
            }
        }

        internal void UpdateOrderTrianglesCache()
        {
            // Refreshes each series' cached flag so that it is true only when the transparency
            // mode is OrderingTriangles. Mesh, grid, waterfall and point line series are updated;
            // bar series are not touched. Run this after a transparency mode changes, or the
            // cached flag keeps its old value.
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D item in m_listSurfaceMeshSeries3D)
                {
                    item.m_bOrderTriangles = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles; // Update cached
                }
            }
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D item in m_listSurfaceGridSeries3D)
                {
                    item.m_bOrderTriangles = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles; // Update cached
                }
            }
            if (m_listWaterfallSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D item in m_listWaterfallSeries3D)
                {
                    item.m_bOrderTriangles = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles; // Update cached
                }
            }
            if (m_listPointLineSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D item in m_listPointLineSeries3D)
                {
                    item.m_bOrderTriangles = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles; // Update cached
                }
            }
        }

        /// <summary>
        /// Request dynamicity data to release draw objects.
        /// </summary>
        internal override void FreeAllDynamicityDrawData()
        {
            // Frees only the dynamicity data of each series and leaves its other draw data in
            // place.
            foreach (ElvaRo.WinForms.Charting.Series3D.SeriesBase3D item in GetAll3DSeries())
            {
                item.FreeDynamicityData();
            }
        }

        internal void FreePolygons()
        {
            // Asks each 3D polygon to release its polygon data. This does nothing when the list
            // field is null.
            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons)
                {
                    polygon.FreePolygonData();
                }
            }
        }

        internal void FreeShapeRectangles()
        {
            // Frees the draw data of every 3D rectangle in the view's rectangle list.
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D item in m_listRectangles)
                {
                    item.FreeDrawData();
                }
            }
        }

        internal override List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> GetRubberbandSeries()
        {
            // Collects only series whose m_bIncludeInAutoFit flag is set. The order is point
            // lines, bars, surface grids, surface meshes, then waterfalls. The initial capacity of
            // 10 is only a sizing hint; the list grows as needed.
            List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> listRubberbandSeries = new List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D>(10);
            
            if (m_listPointLineSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D item in m_listPointLineSeries3D)
                {
                    if (item.m_bIncludeInAutoFit)
                        listRubberbandSeries.Add(item);
                }
            }
            if (m_listBarSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.BarSeries3D item in m_listBarSeries3D)
                {
                    if (item.m_bIncludeInAutoFit)
                        listRubberbandSeries.Add(item);
                }
            }

            // The grid, mesh and waterfall lists are iterated without a null check, unlike the
            // point line and bar lists above.
            foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D item in m_listSurfaceGridSeries3D)
            {
                if (item.m_bIncludeInAutoFit)
                    listRubberbandSeries.Add(item);
            }
            foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D item in m_listSurfaceMeshSeries3D)
            {
                if (item.m_bIncludeInAutoFit)
                    listRubberbandSeries.Add(item);
            }
            foreach (ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D item in m_listWaterfallSeries3D)
            {
                if (item.m_bIncludeInAutoFit)
                    listRubberbandSeries.Add(item);
            }

            return listRubberbandSeries;
        }

        internal override void RequestDeviceCleanupFlags(DeviceCleanupFlags eDeviceCleanupFlags = 0)
        {
            // Base cleanup runs first. Each annotation then frees its draw data with the same
            // flags, so annotations follow every device cleanup request made through this method.
            base.RequestDeviceCleanupFlags(eDeviceCleanupFlags);
            if (m_listAnnotations != null)
            {
                foreach (ElvaRo.WinForms.Charting.Annotations.Annotation3D item in m_listAnnotations)
                {
                    item.FreeDrawData(eDeviceCleanupFlags);
                }
            }
        }

        private void FreeAllPolygon3DData()
        {
            // Despite the region it sits in, this frees the draw data of point line series only.
            if (m_listPointLineSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D item in m_listPointLineSeries3D)
                {
                    item.FreeDrawData();
                }
            }
        }
        #endregion Free resources

        #region Series positioning
        public List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> Get3DSeriesOfAxis(Axis3DBase axis)
        {
            // Each series first gets HandleSeriesAxes(this). If any of its three axis references
            // is still null, it then refreshes them. A series is added once if it uses the given
            // axis in any dimension; for example, a series bound to this axis as both X and Z is
            // still listed one time. Results follow the order grid, mesh, waterfall, point line,
            // bar.
            List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> ret = new List<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D>();
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceGridSeries3D item in m_listSurfaceGridSeries3D)
                {
                    if (item != null)
                    {
                        item.HandleSeriesAxes(this);
                    }
                    if (item.m_axisX == null || item.m_axisY == null || item.m_axisZ == null)
                    {
                        item.UpdateAxisReferences();
                    }
                    if (item.m_axisX == axis || item.m_axisY == axis || item.m_axisZ == axis)
                    {
                        ret.Add(item);
                    }
                }
            }
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceMeshSeries3D item in m_listSurfaceMeshSeries3D)
                {
                    if (item != null)
                    {
                        item.HandleSeriesAxes(this);
                    }
                    if (item.m_axisX == null || item.m_axisY == null || item.m_axisZ == null)
                    {
                        item.UpdateAxisReferences();
                    }
                    if (item.m_axisX == axis || item.m_axisY == axis || item.m_axisZ == axis)
                    {
                        ret.Add(item);
                    }
                }
            }
            if (m_listWaterfallSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.WaterfallSeries3D item in m_listWaterfallSeries3D)
                {
                    if (item != null)
                    {
                        item.HandleSeriesAxes(this);
                    }
                    if (item.m_axisX == null || item.m_axisY == null || item.m_axisZ == null)
                    {
                        item.UpdateAxisReferences();
                    }
                    if (item.m_axisX == axis || item.m_axisY == axis || item.m_axisZ == axis)
                    {
                        ret.Add(item);
                    }
                }
            }
            if (m_listPointLineSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D item in m_listPointLineSeries3D)
                {
                    if (item != null)
                    {
                        item.HandleSeriesAxes(this);
                    }
                    if (item.m_axisX == null || item.m_axisY == null || item.m_axisZ == null)
                    {
                        item.UpdateAxisReferences();
                    }
                    if (item.m_axisX == axis || item.m_axisY == axis || item.m_axisZ == axis)
                    {
                        ret.Add(item);
                    }
                }
            }
            if (m_listBarSeries3D != null)
            {
                foreach (ElvaRo.WinForms.Charting.Series3D.BarSeries3D item in m_listBarSeries3D)
                {
                    if (item != null)
                    {
                        item.HandleSeriesAxes(this);
                    }
                    if (item.m_axisX == null || item.m_axisY == null || item.m_axisZ == null)
                    {
                        item.UpdateAxisReferences();
                    }
                    if (item.m_axisX == axis || item.m_axisY == axis || item.m_axisZ == axis)
                    {
                        ret.Add(item);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// On changed to a new <seealso cref="Axis3DBase"/>, the 3D world coordinates data
        /// of all <seealso cref="ElvaRo.WinForms.Charting.Series3D.SeriesBase3D"/> and
        /// <seealso cref="Annotations.Annotation3D"/> must readjusted.
        /// </summary>
        private void FreeDrawDataOfAxis(Axis3DBase axis)
        {
            // The series list already holds only series bound to the axis. The axis check before
            // freeing repeats that test after HandleSeriesAxes has run again for series with
            // missing references.
            foreach (ElvaRo.WinForms.Charting.Series3D.SeriesBase3D item in Get3DSeriesOfAxis(axis))
            {
                if (item != null)
                {
                    if (item.m_axisX == null || item.m_axisY == null || item.m_axisZ == null)
                    {
                        item.HandleSeriesAxes(this);
                    }
                    
                    if (item.m_axisX == axis || item.m_axisY == axis || item.m_axisZ == axis)
                    {
                        item.FreeDrawData();
                    }

                    // If surface series Y axis changed, update surface series MinY value (relative minimum Y point)
                    if (item is ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase && axis.m_dimension == AxisDimension3D.Y)
                    {
                        ((ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase)item).UpdateRelativeMinimumY();
                    }
                }
            }
            // Annotations are checked directly. One that uses the changed axis in any dimension
            // frees all its draw data via DeviceCleanupFlags.Everything. HandleSeriesAxes runs
            // only when an axis reference is missing.
            foreach (ElvaRo.WinForms.Charting.Annotations.Annotation3D item in m_listAnnotations)
            {
                if (item != null)
                {
                    if (item.m_axisX == null || item.m_axisY == null || item.m_axisZ == null)
                    {
                        item.HandleSeriesAxes(this);
                    }

                    if (item.m_axisX == axis || item.m_axisY == axis || item.m_axisZ == axis)
                    {
                        item.FreeDrawData(DeviceCleanupFlags.Everything);
                    }
                }
            }
        }

        private void InvalidateGridWalls(Axis3DBase axis)
        {
            // Marks the grid data of every wall that the axis reports, so the walls rebuild their
            // grid lines.
            foreach (WallBase wall in axis.GetGridWalls())
            {
                wall.InvalidateGridData();
            }
        }
        #endregion Series positioning

        #region Axis ranges
        internal SharpDX.Vector3 SeriesValueToCoordW(double dXvalue, double dYvalue, double dZvalue, ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series)
        {
            // Tries to resolve missing axis references once. If any axis is still null afterwards,
            // the origin vector (0,0,0) is returned instead of a mapped point.
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.UpdateAxisReferences();
            }

            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
                return new SharpDX.Vector3(0,0,0);

            SharpDX.Vector3 ret = Point3DToCoordW(dXvalue, dYvalue, dZvalue, series.m_axisX, series.m_axisY, series.m_axisZ);

            return ret;
        }

        public PointDouble3D ConvertSeriesValueTo3DWorldCoord(ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series, double x, double y, double z)
        {
            // Missing axis references are refreshed first. Each axis then maps its own value with
            // the matching view extent: X uses width, Y uses height and Z uses depth.
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.UpdateAxisReferences();
            }
            return new PointDouble3D(series.m_axisX.ValueToCoordW(x, m_dimensions.m_dWidth), series.m_axisY.ValueToCoordW(y, m_dimensions.m_dHeight), series.m_axisZ.ValueToCoordW(z, m_dimensions.m_dDepth));
        }

        internal PointDouble3D PolygonPointToWorldCoord(Polygon3D polygon, PointDouble3D point)
        {
            // Unlike the series conversions, a polygon with a missing axis is not repaired. The
            // method returns PointDouble3D.Empty straight away.
            if (polygon.m_axisX == null || polygon.m_axisY == null || polygon.m_axisZ == null)
            {
                return PointDouble3D.Empty;
            }
            return new PointDouble3D(polygon.m_axisX.ValueToCoordW(point.X, m_dimensions.m_dWidth), polygon.m_axisY.ValueToCoordW(point.Y, m_dimensions.m_dHeight), polygon.m_axisZ.ValueToCoordW(point.Z, m_dimensions.m_dDepth));
        }

        /// <summary>
        /// Takes the axes explicitly, so no series or axis lookup is involved.
        /// </summary>
        internal SharpDX.Vector3 ValuesToCoordW(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, double x, double y, double z)
        {
            // Rescale given arguments to 3D coordinates using current dimensions.
            return new SharpDX.Vector3(axisX.ValueToCoordW(x, m_dimensions.m_dWidth), axisY.ValueToCoordW(y, m_dimensions.m_dHeight), axisZ.ValueToCoordW(z, m_dimensions.m_dDepth));
        }

        /// <summary>
        /// Same mapping as ValuesToCoordW, with the three values taken from a PointDouble3D.
        /// </summary>
        internal SharpDX.Vector3 PointToCoordW(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ,  PointDouble3D pt)
        {
            // Rescale given arguments to 3D coordinates using current dimensions.
            return new SharpDX.Vector3(axisX.ValueToCoordW(pt.X, m_dimensions.m_dWidth), axisY.ValueToCoordW(pt.Y, m_dimensions.m_dHeight), axisZ.ValueToCoordW(pt.Z, m_dimensions.m_dDepth));
        }

        /// <summary>
        /// The three public overloads differ only in point type. Each forwards to the generic
        /// converter, which picks its branch from the runtime array type.
        /// </summary>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series, SeriesPointCompact3D[] points)
        {
            return ConvertPointsToWorldCoords(series, points);
        }
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return ConvertPointsToWorldCoords(series, points);
        }
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series, SeriesPoint3D[] points)
        {
            return ConvertPointsToWorldCoords(series, points);
        }

        private CoordXYZ[] ConvertPointsToWorldCoords<TSeriesPointCompaceColorStyle3D>(ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series, TSeriesPointCompaceColorStyle3D[] points)
        {
            // Collects every input that the per-point conversion needs into one object, so the
            // parallel loop body can read them without touching the view.
            DATA_CONVERT_A<TSeriesPointCompaceColorStyle3D> dataa = new DATA_CONVERT_A<TSeriesPointCompaceColorStyle3D>();

            // A null or empty point array returns null rather than an empty array.
            if (points == null || points.Length <= 0)
            {
                return null;
            }
            int pointCount = points.Length;

            // Missing axis references are refreshed before the casts below, which take the series
            // axes as the concrete X, Y and Z axis types.
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.UpdateAxisReferences();
            }

            dataa.points3dreteval = new CoordXYZ[pointCount];

            dataa.axisX = (AxisX3D)series.m_axisX;
            dataa.axisY = (AxisY3D)series.m_axisY;
            dataa.axisZ = (AxisZ3D)series.m_axisZ;

            dataa.dWidth = m_dimensions.m_dWidth;
            dataa.dHeight = m_dimensions.m_dHeight;
            dataa.dDepth = m_dimensions.m_dDepth;

            // Only the minimums are stored; each maximum is needed just to compute the scale
            // factors below.
            dataa.dMinimumX = dataa.axisX.m_dMinimum;
            double dMaximumX = dataa.axisX.m_dMaximum;

            dataa.dMinimumY = dataa.axisY.m_dMinimum;
            double dMaximumY = dataa.axisY.m_dMaximum;

            dataa.dMinimumZ = dataa.axisZ.m_dMinimum;
            double dMaximumZ = dataa.axisZ.m_dMaximum;

            // The scale factor is world units per axis unit. For example, width 200 with an X axis
            // running 0 to 10 gives 200 / 10 = 20. A zero range leaves the factor at 0 instead of
            // dividing by zero.
            dataa.dWidthPerX = 0.0;
            if ((dMaximumX - dataa.dMinimumX) != 0.0)
            {
                dataa.dWidthPerX = dataa.dWidth / (dMaximumX - dataa.dMinimumX);
            }

            dataa.dHeightPerY = 0.0;
            if ((dMaximumY - dataa.dMinimumY) != 0.0)
            {
                dataa.dHeightPerY = dataa.dHeight / (dMaximumY - dataa.dMinimumY);
            }

            dataa.dDepthPerZ = 0.0;
            if ((dMaximumZ - dataa.dMinimumZ) != 0.0)
            {
                dataa.dDepthPerZ = dataa.dDepth / (dMaximumZ - dataa.dMinimumZ);
            }

            // Axis reversal and linear-scale flags are copied into the data object along with the
            // scales.
            dataa.bReversedX = dataa.axisX.m_bReversed;
            dataa.bReversedY = dataa.axisY.m_bReversed;
            dataa.bReversedZ = dataa.axisZ.m_bReversed;

            dataa.bAxisXIsLinear = dataa.axisX.m_scaleType == ScaleType.Linear;
            dataa.bAxisYIsLinear = dataa.axisY.m_scaleType == ScaleType.Linear;
            dataa.bAxisZIsLinear = dataa.axisZ.m_scaleType == ScaleType.Linear;

            dataa.punkts3 = null;
            dataa.punkts2 = null;
            dataa.punkts1 = null;

            // At most one of the three typed arrays is set, chosen by the runtime type of the
            // points array. This lets the conversion read each point's fields without a generic
            // constraint.
            if ((object)points is SeriesPoint3D[])
            {
                dataa.punkts3 = (object)points as SeriesPoint3D[];
            }
            else if ((object)points is SeriesPointCompact3D[])
            {
                dataa.punkts2 = (object)points as SeriesPointCompact3D[];
            }
            else if ((object)points is SeriesPointCompactColored3D[])
            {
                dataa.punkts1 = (object)points as SeriesPointCompactColored3D[];
            }

            // Data breaking defaults to off. Only a point line series that reports data breaking
            // supplies its on flag and break value.
            dataa.bBreakY = false;
            dataa.bValueY = false;
            dataa.dBreakYValue = 0;
            if (series is ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D)
            {
                ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D pointLineSeries = series as ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D;

                dataa.bBreakY = pointLineSeries.UsesDataBreaking();
                if (dataa.bBreakY)
                {
                    dataa.bValueY = pointLineSeries.m_dataBreaking.m_bOn;
                    dataa.dBreakYValue = pointLineSeries.m_dataBreaking.m_dValue;
                }
            }

            // ConvertPoint is called once for each index from 0 to pointCount - 1, and these calls
            // may run concurrently. That is why the inputs and the result array are all set up
            // beforehand in dataa.
            Parallel.For(0, pointCount, ParallelSettings.Options, dataa.ConvertPoint);

            return dataa.points3dreteval;
        }

        public PointDouble3D Convert3DWorldCoordToSeriesValue(ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series, double x, double y, double z)
        {
            // This is the inverse of ConvertSeriesValueTo3DWorldCoord. Missing axis references are
            // refreshed first, and each coordinate is turned back into an axis value with the
            // matching view extent.
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.UpdateAxisReferences();
            }

            return new PointDouble3D(series.m_axisX.CoordWToValue(x, m_dimensions.m_dWidth), series.m_axisY.CoordWToValue(y, m_dimensions.m_dHeight), series.m_axisZ.CoordWToValue(z, m_dimensions.m_dDepth));
        }

        internal PointDouble3D CoordWToValues(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, SharpDX.Vector3 coord)
        {
            // Each component is converted with its own axis and the view extent for that
            // dimension: width for X, height for Y and depth for Z.
            var point = new PointDouble3D(
                axisX.CoordWToValue(coord.X, m_dimensions.m_dWidth),
                axisY.CoordWToValue(coord.Y, m_dimensions.m_dHeight),
                axisZ.CoordWToValue(coord.Z, m_dimensions.m_dDepth));

            return point;
        }

        #endregion Axis ranges
    }
}

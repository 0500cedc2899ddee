/*
 * Gathers the 3D view's content for zoom-to-fit, typed lookups, draw-data release and
 * value-to-world coordinate conversion. GetZoomToFitPoints adds the corners of visible axes,
 * walls, the frame box and, unless drawing is clipped to the axis range, the points of every
 * visible series and model. The Get* helpers copy the per-type lists into fresh lists, skipping
 * lists that are null, so callers can change the result without touching the view's own lists. The
 * FreeMemoryOnly* methods release draw data per object type, and the axis-based ones touch only
 * objects bound to that axis. The coordinate methods resolve a series' axes and map each value
 * through those axes onto the view's width, height and depth.
 */
namespace ElvaRo.WPF.Charting.Views.View3D
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using SharpDX;
    using ElvaRo.WPF.Charting.Annotations;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.Series3D;
    using ElvaRo.RenderingDefinitions;
    using PointDouble3D = ElvaRo.WPF.Charting.PointDouble3D;
    using System.Threading.Tasks;

    public partial class View3D : View3DBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bNoLegendInteraction;
        internal global::SharpDX.Plane m_planeOnMovePointLast;

        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bDrawDataNeedUpdate;
        internal global::ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction3D m_deviceButtonActionZoomed;
        internal global::ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction3D m_prevDeviceButtonActionMode;
        internal global::SharpDX.Ray m_rayPointer;
        internal int rbmkg;
        /// <summary>
        /// Holds the delegate chain behind the CameraViewChanged event; the event's add and remove
        /// accessors are the only code here that writes it.
        /// </summary>
        internal global::ElvaRo.WPF.Charting.Views.View3D.View3D.CameraViewChangedHandler rbmkj;
        /// <summary>
        /// Holds the delegate chain behind the DimensionsChanged event, updated through the same
        /// compare-and-swap loop as rbmkj.
        /// </summary>
        internal global::ElvaRo.WPF.Charting.Views.View3D.View3D.DimensionsChangedHandler rbmkk;
        internal global::SharpDX.Ray rbmot;
        internal global::System.Collections.Generic.List<global::ElvaRo.WPF.Charting.Views.View3D.WallBase> rbmrb;
        internal global::System.Collections.Generic.List<global::ElvaRo.WPF.Charting.Views.View3D.WallBase> rbmrc;
        internal int rbmrd;
        internal int rbmre;
        internal int rbmrf;
        internal int rbmrg;
        internal int rbmrh;
        internal int rbmri;
        internal int rbmrj;
        internal int rbmrk;
        internal global::SharpDX.Vector3 rbmro;
        internal global::SharpDX.Vector3 rbmrp;
        internal global::SharpDX.Ray m_rayMouseDown;
        internal global::ElvaRo.WPF.Charting.UserInteractiveDeviceButtonAction3D m_zoomPlaneForSingleAxis;
        internal global::ElvaRo.RenderingDefinitions.PointDouble3D rbmrt;
        internal int rbmxk;
        internal bool rbmym;

        /// <summary>
        /// Builds the point cloud that zoom-to-fit frames, starting from the base class's points
        /// and appending in place. Series, rectangles, polygons, mesh models and volume models add
        /// points only when they are visible and m_bClipDrawingOnAxesRange is false. When clipping
        /// is on, the fit is driven only by axes, walls and the frame box.
        /// </summary>
        internal override List<Vector3> GetZoomToFitPoints()
        {
            List<Vector3> pointsBase = base.GetZoomToFitPoints();

            // Each visible axis adds all corners of its axis-area bounding box, so labels and
            // ticks lie inside the fitted view.
            foreach (Axis3DBase axis in GetAxes())
            {
                if (axis.Visible)
                {
                    foreach (Vector3 X in axis.m_axisAreaBB.GetCorners())
                    {
                        pointsBase.Add(X);
                    }
                }
            }

            // Walls append their own points into the same list by reference; hidden walls add
            // nothing.
            foreach (WallBase wall in GetWalls())
            {
                if (wall.m_bVisible)
                {
                    wall.GetPoints(ref pointsBase);
                }
            }



            SizeFloat3D size;
            ElvaRo.RenderingDefinitions.RectFloat3D cube;
            // Only the AllEdges frame style adds points. Any other style falls through the switch
            // and adds no frame corners.
            switch (m_frameBoxInt.m_frameBoxStyle)
            {
                case FrameBox.FrameBoxStyle.AllEdges:
                    // The frame box spans the view's width, height and depth, cast to float for
                    // the SharpDX-side vectors.
                    size = new SizeFloat3D((float)m_dimensions.m_dWidth, (float)m_dimensions.m_dHeight, (float)m_dimensions.m_dDepth);
                    cube = new ElvaRo.RenderingDefinitions.RectFloat3D(new ElvaRo.RenderingDefinitions.PointFloat3D(), size);
                    for (int i = 0; i < cube.Corners.Length; i++)
                    {
                        pointsBase.Add(new Vector3(cube.Corners[i].X, cube.Corners[i].Y, cube.Corners[i].Z));
                    }

                    break;
            }




            foreach (SeriesBase3D series in GetAll3DSeries())
            {                
                if (series.m_bVisible && !m_bClipDrawingOnAxesRange)
                {
                    // Point-line series contribute through GetDataPoints, while every other series
                    // type uses the general GetPoints.
                    if (series is PointLineSeries3D)
                    {
                        (series as PointLineSeries3D).GetDataPoints(ref pointsBase);
                    }
                    else
                    {
                        series.GetPoints(ref pointsBase);
                    }
                }
            }

            // The annotation lists may be null, so each is checked before it is enumerated.
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_listRectangles)
                {
                    if (rect.m_bVisible && !m_bClipDrawingOnAxesRange)
                    {
                        rect.GetCoordinates(ref pointsBase);
                    }
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D poly in m_listPolygons)
                {
                    if (poly.m_bVisible && !m_bClipDrawingOnAxesRange)
                    {
                        // Polygons append the points of their bounding box rather than each
                        // vertex.
                        poly.AppendBoundingCollectionBoxPoints(ref pointsBase);
                    }
                }
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel model in m_listMeshModels)
                {
                    if (model.m_bVisible && !m_bClipDrawingOnAxesRange)
                    {
                        model.GetPoints(ref pointsBase);
                    }
                }
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel model in m_listVolumeModels)
                {
                    if (model.m_bVisible && !m_bClipDrawingOnAxesRange)
                    {
                        // Volume models append their outline points.
                        model.Get_Outlines(ref pointsBase);
                    }
                }
            }
            return pointsBase;
        }


        /// <summary>
        /// Always returns a new six-entry list in a fixed order: primary then secondary, for X,
        /// then Y, then Z.
        /// </summary>
        public List<Axis3DBase> GetAxes()
        {
            return new List<Axis3DBase>()
            {
                m_XAxisPrimary3D,
                m_XAxisSecondary3D,
                m_YAxisPrimary3D,
                m_YAxisSecondary3D,
                m_ZAxisPrimary3D,
                m_ZAxisSecondary3D
            };
        }

        /// <summary>
        /// Gets polygons, rectangles and mesh models as user interactive objects.
        /// </summary>
        internal List<UserInteractiveObject> GetUserInteractiveObject()
        {
            // The result order is polygons, then rectangles, then mesh models. Volume models are
            // not included.
            List<UserInteractiveObject> ret = new List<UserInteractiveObject>();
            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons)
                {
                    ret.Add(polygon);
                }
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D rect in m_listRectangles)
                {
                    ret.Add(rect);
                }
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel mod in m_listMeshModels)
                {
                    ret.Add(mod);
                }
            }
            return ret;
        }

        /// <summary>
        /// Collects the series lists in draw and legend order. Background surface-grid and
        /// surface-mesh series go first, then waterfall, point-line, the non-background surface
        /// series, and bar series last. Each surface list is split in two by its BackgroundMesh
        /// flag, so every surface series appears exactly once. The ?. operator passes null for a
        /// missing surface list instead of throwing.
        /// </summary>
        internal MultiList<SeriesBase3D> GetAll3DSeriesWithinRevisionList()
        {
            MultiList<SeriesBase3D> revi = new MultiList<SeriesBase3D>();
            revi.Add(m_listSurfaceGridSeries3D?.FindAll(ser => ser.BackgroundMesh == true));
            revi.Add(m_listSurfaceMeshSeries3D?.FindAll(ser => ser.BackgroundMesh == true)); //add background meshes before normal series (so the legend gets ordered correctly)
            revi.Add(m_listWaterfallSeries3D);
            revi.Add(m_listPointLineSeries3D);
            revi.Add(m_listSurfaceGridSeries3D?.FindAll(ser => ser.BackgroundMesh != true));
            revi.Add(m_listSurfaceMeshSeries3D?.FindAll(ser => ser.BackgroundMesh != true));
            revi.Add(m_listBarSeries3D);
            return revi;
        }


        /// <summary>
        /// Gets all 3d series of 3D view.
        /// </summary>
        /// <returns>Gets all 3d series of 3D view.</returns>
        public List<SeriesBase3D> GetAll3DSeries()
        {
            // The MultiList is disposed when the using block ends, so its contents are copied into
            // a plain list first and the copy is returned.
            using (MultiList<SeriesBase3D> ser = GetAll3DSeriesWithinRevisionList())
            {
                List<SeriesBase3D> retVal = new List<SeriesBase3D>();
                retVal.AddRange(ser);
                return retVal;
            }
        }

        /// <summary>
        /// Gets all 3d series but  3D surface series
        /// </summary>
        /// <returns>Gets all 3d series but  3D surface series</returns>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            // Returns point-line series followed by bar series. Waterfall, surface-grid and
            // surface-mesh series are left out.
            List<SeriesBase3D> lst = new List<SeriesBase3D>();
            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D pls in m_listPointLineSeries3D)
                {
                    lst.Add(pls);
                }
            }
            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D bs in m_listBarSeries3D)
                {
                    lst.Add(bs);
                }
            }
            return lst;
        }

        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Camera viewpoint has changed.
        /// </summary>
        [Description("Camera viewpoint has changed.")]
        public event CameraViewChangedHandler CameraViewChanged
        {
            // Adds the handler without a lock. It reads the current chain, builds a combined
            // chain, and stores it only if the field still holds the chain that was read. If
            // another thread changed the field in between, CompareExchange returns a different
            // reference and the loop retries with the new chain.
            add
            {
                CameraViewChangedHandler h;
                CameraViewChangedHandler f;
                do
                {
                    h = rbmkj;
                    f = (CameraViewChangedHandler)Delegate.Combine(h, value);
                } while (System.Threading.Interlocked.CompareExchange(ref rbmkj, f, h) != (object)h);
            }
            // Removes the handler with the same retry loop. Removing a handler that was never
            // added leaves the chain unchanged.
            remove
            {
                CameraViewChangedHandler h;
                CameraViewChangedHandler f;
                do
                {
                    h = rbmkj;
                    f = (CameraViewChangedHandler)Delegate.Remove(h, value);
                } while (System.Threading.Interlocked.CompareExchange(ref rbmkj, f, h) != (object)h);
            }
        }

        /// <summary>
        /// Dimensions have changed.
        /// </summary>
        [Description("Dimensions have changed.")]
        public event DimensionsChangedHandler DimensionsChanged
        {
            // Same lock-free combine loop as CameraViewChanged, here on the rbmkk chain.
            add
            {
                DimensionsChangedHandler h;
                DimensionsChangedHandler f;
                do
                {
                    h = rbmkk;
                    f = (DimensionsChangedHandler)Delegate.Combine(h, value);
                } while (System.Threading.Interlocked.CompareExchange(ref rbmkk, f, h) != (object)h);
            }
            // Lock-free removal, mirroring the add accessor.
            remove
            {
                DimensionsChangedHandler h;
                DimensionsChangedHandler f;
                do
                {
                    h = rbmkk;
                    f = (DimensionsChangedHandler)Delegate.Remove(h, value);
                } while (System.Threading.Interlocked.CompareExchange(ref rbmkk, f, h) != (object)h);
            }
        }

        /// <summary>
        /// Returns waterfall, then surface-grid, then surface-mesh series, all typed as
        /// SurfaceSeries3DBase. Background meshes are included here.
        /// </summary>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            List<SurfaceSeries3DBase> lst = new List<SurfaceSeries3DBase>();
            if (m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D wf in m_listWaterfallSeries3D)
                {
                    lst.Add(wf);
                }
            }
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D sfg in m_listSurfaceGridSeries3D)
                {
                    lst.Add(sfg);
                }
            }
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D sfm in m_listSurfaceMeshSeries3D)
                {
                    lst.Add(sfm);
                }

            }

            return lst;
        }

        /// <summary>
        /// Returns a copy of the bar series list, or an empty list when the list is null.
        /// </summary>
        internal List<BarSeries3D> GetAllBarSeries()
        {
            List<BarSeries3D> lst = new List<BarSeries3D>();
            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D bar in m_listBarSeries3D)
                {
                    lst.Add(bar);
                }
            }
            return lst;
        }

        internal List<MeshModel> GetAllMeshModels()
        {
            List<MeshModel> lst = new List<MeshModel>();
            if (m_listMeshModels != null)
            {
                foreach (MeshModel mod in m_listMeshModels)
                {
                    lst.Add(mod);
                }
            }
            return lst;
        }

        internal List<VolumeModel> GetAllVolumeModels()
        {
            List<VolumeModel> lst = new List<VolumeModel>();
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel mod in m_listVolumeModels)
                {
                    lst.Add(mod);
                }
            }
            return lst;
        }

        /// <summary>
        /// Margins change the area the camera projects into, so the projection scaling is
        /// recalculated. This happens only once a chart owns the view, because the calculation
        /// needs m_Chart.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();

            if (m_Chart != null)
            {
                CalcCameraProjectionScaling();
            }
        }

        /// <summary>
        /// Frees the draw data of every 3D series, then the annotations' draw data. With
        /// bOnlyMemory true, the annotations get the EngineChanged reason; otherwise they get None.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool bOnlyMemory = false)
        {
            foreach (SeriesBase3D series in GetAll3DSeries())
            {
                series.FreeDrawData();
            }

            FreeAnnotationsDrawData(bOnlyMemory ? ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged : ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
        }

        internal void FreeMemoryOnlyBarSeries3D()
        {
            foreach (BarSeries3D series in GetAllBarSeries())
            {
                series.FreeDrawData();
            }
        }

        /// <summary>
        /// Mesh models release their draw data here. FreeMemoryOnlyMeshModelsMemory instead calls
        /// Reset on each model.
        /// </summary>
        internal void FreeMemoryOnlyMeshModels()
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel item in m_listMeshModels)
                {
                    item.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Volume models are released by deleting the model. FreeMemoryOnlyVolumeModelsMemory
        /// instead resets only their DirectX resources.
        /// </summary>
        internal void FreeMemoryOnlyVolumeModels()
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel item in m_listVolumeModels)
                {
                    item.DeleteModel();
                }
            }
        }

        internal void FreeMemoryOnlyMeshModelsMemory()
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel item in m_listMeshModels)
                {
                    item.Reset();
                }
            }
        }

        internal void FreeMemoryOnlyVolumeModelsMemory()
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel item in m_listVolumeModels)
                {
                    item.ResetModelDXResources();
                }
            }
        }

        /// <summary>
        /// Sets each object's triangle-ordering flag to true exactly when its transparency mode is
        /// OrderingTriangles, and clears it otherwise. This covers every series, mesh model,
        /// polygon, rectangle and volume model. Mesh models store the flag in
        /// m_bRequireOrderingOfTriangles; the other types store it in rbmqz.
        /// </summary>
        internal void UpdateTransparencyForce3D()
        {
            foreach (SeriesBase3D series in GetAll3DSeries())
            {
                series.rbmqz = series.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            foreach (MeshModel item in m_listMeshModels)
            {
                item.m_bRequireOrderingOfTriangles = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            foreach (Polygon3D item in m_listPolygons)
            {
                item.rbmqz = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            foreach (Rectangle3D item in m_listRectangles)
            {
                item.rbmqz = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            foreach (VolumeModel item in m_listVolumeModels)
            {
                item.rbmqz = item.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }
        }

        /// <summary>
        /// Polygons are released by invalidating their drawable object rather than by calling
        /// FreeDrawData.
        /// </summary>
        internal void FreeMemoryOnlyPolygons()
        {
            if (m_listPolygons != null)
            {
                foreach (Polygon3D item in m_listPolygons)
                {
                    item.InvalidateDrawableObject();
                }
            }
        }

        internal void FreeMemoryOnlyRectangles()
        {
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D item in m_listRectangles)
                {
                    item.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Returns only series whose m_bIncludeInAutoFit is set, in the order point-line, bar,
        /// surface-grid, surface-mesh, waterfall. For example, a view with two point-line series,
        /// one of them excluded, and one waterfall series returns a list of two.
        /// </summary>
        internal override List<SeriesBase3D> GetAllSeries()
        {
            // The starting capacity of 10 only presizes the list and does not limit its size.
            List<SeriesBase3D> privateListXYsorted = new List<SeriesBase3D>(10);

            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D item in m_listPointLineSeries3D)
                {
                    if (item.m_bIncludeInAutoFit)
                    {
                        privateListXYsorted.Add(item);
                    }
                }
            }

            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D item in m_listBarSeries3D)
                {
                    if (item.m_bIncludeInAutoFit)
                    {
                        privateListXYsorted.Add(item);
                    }
                }
            }

            foreach (SurfaceGridSeries3D item in m_listSurfaceGridSeries3D)
            {
                if (item.m_bIncludeInAutoFit)
                {
                    privateListXYsorted.Add(item);
                }
            }

            foreach (SurfaceMeshSeries3D item in m_listSurfaceMeshSeries3D)
            {
                if (item.m_bIncludeInAutoFit)
                {
                    privateListXYsorted.Add(item);
                }
            }

            foreach (WaterfallSeries3D item in m_listWaterfallSeries3D)
            {
                if (item.m_bIncludeInAutoFit)
                {
                    privateListXYsorted.Add(item);
                }
            }
            return privateListXYsorted;
        }

        /// <summary>
        /// Lets the base class free its annotation data first, then passes the same reason to each
        /// 3D annotation in m_listAnnotations.
        /// </summary>
        internal override void FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason mode = ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged)
        {
            base.FreeAnnotationsDrawData(mode);
            if (m_listAnnotations != null)
            {
                foreach (Annotation3D ann in m_listAnnotations)
                {
                    ann.FreeDrawData(mode);
                }
            }
        }

        private void FreeMemoryOnlyPointLineSeries()
        {
            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D item in m_listPointLineSeries3D)
                {
                    item.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Finds the series that use the given axis for X, Y or Z. The search order is
        /// surface-grid, surface-mesh, waterfall, point-line, bar. Each series first refreshes its
        /// axis references, so the match reflects the current axis assignment. A series that uses
        /// the axis in more than one dimension is still added only once.
        /// </summary>
        public List<SeriesBase3D> Get3DSeriesOfAxis(Axis3DBase axis)
        {
            List<SeriesBase3D> series = new List<SeriesBase3D>();

            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D surfaceGridSeries3D in m_listSurfaceGridSeries3D)
                {
                    if (surfaceGridSeries3D != null)
                    {
                        surfaceGridSeries3D.UpdateAxisReferences();
                    }
                    if (surfaceGridSeries3D.m_axisX == null || surfaceGridSeries3D.m_axisY == null || surfaceGridSeries3D.m_axisZ == null)
                    {
                        surfaceGridSeries3D.UpdateAxisReferences();
                    }

                    if (surfaceGridSeries3D.m_axisX == axis || surfaceGridSeries3D.m_axisY == axis || surfaceGridSeries3D.m_axisZ == axis)
                    {
                        series.Add(surfaceGridSeries3D);
                    }
                }
            }

            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D surfaceMeshSeries3D in m_listSurfaceMeshSeries3D)
                {
                    if (surfaceMeshSeries3D != null)
                    {
                        surfaceMeshSeries3D.UpdateAxisReferences();
                    }
                    if (surfaceMeshSeries3D.m_axisX == null || surfaceMeshSeries3D.m_axisY == null || surfaceMeshSeries3D.m_axisZ == null)
                    {
                        surfaceMeshSeries3D.UpdateAxisReferences();
                    }

                    if (surfaceMeshSeries3D.m_axisX == axis || surfaceMeshSeries3D.m_axisY == axis || surfaceMeshSeries3D.m_axisZ == axis)
                    {
                        series.Add(surfaceMeshSeries3D);
                    }
                }
            }

            if (m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D waterfallSeries3D in m_listWaterfallSeries3D)
                {
                    if (waterfallSeries3D != null)
                    {
                        waterfallSeries3D.UpdateAxisReferences();
                    }
                    if (waterfallSeries3D.m_axisX == null || waterfallSeries3D.m_axisY == null || waterfallSeries3D.m_axisZ == null)
                    {
                        waterfallSeries3D.UpdateAxisReferences();
                    }

                    if (waterfallSeries3D.m_axisX == axis || waterfallSeries3D.m_axisY == axis || waterfallSeries3D.m_axisZ == axis)
                    {
                        series.Add(waterfallSeries3D);
                    }
                }
            }

            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D pointLineSeries3D in m_listPointLineSeries3D)
                {
                    if (pointLineSeries3D != null)
                    {
                        pointLineSeries3D.UpdateAxisReferences();
                    }
                    if (pointLineSeries3D.m_axisX == null || pointLineSeries3D.m_axisY == null || pointLineSeries3D.m_axisZ == null)
                    {
                        pointLineSeries3D.UpdateAxisReferences();
                    }

                    if (pointLineSeries3D.m_axisX == axis || pointLineSeries3D.m_axisY == axis || pointLineSeries3D.m_axisZ == axis)
                    {
                        series.Add(pointLineSeries3D);
                    }
                }
            }

            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D barSeries3D in m_listBarSeries3D)
                {
                    if (barSeries3D != null)
                    {
                        barSeries3D.UpdateAxisReferences();
                    }
                    if (barSeries3D.m_axisX == null || barSeries3D.m_axisY == null || barSeries3D.m_axisZ == null)
                    {
                        barSeries3D.UpdateAxisReferences();
                    }

                    if (barSeries3D.m_axisX == axis || barSeries3D.m_axisY == axis || barSeries3D.m_axisZ == axis)
                    {
                        series.Add(barSeries3D);
                    }
                }
            }
            return series;
        }

        /// <summary>
        /// Invalidates drawing that depends on the given axis. It frees the draw data of each
        /// series bound to the axis, and also of each annotation whose x, y or z axis is that axis.
        /// Annotations are freed with reason None.
        /// </summary>
        private void FreeMemoryOnlyAnnotations(Axis3DBase axis)
        {
            foreach (SeriesBase3D series in Get3DSeriesOfAxis(axis))
            {
                if (series != null)
                {
                    if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
                    {
                        series.UpdateAxisReferences();
                    }

                    if (series.m_axisX == axis || series.m_axisY == axis || series.m_axisZ == axis)
                    {
                        series.FreeDrawData();
                    }

                    // Y axis of a surface series: update its Y range
                    if (series is SurfaceSeries3DBase && axis.m_dimension == AxisDimension3D.Y)
                    {
                        ((SurfaceSeries3DBase)series).UpdateRangeYAxis();
                    }

                }
            }

            foreach (Annotation3D ann in m_listAnnotations)
            {
                if (ann != null)
                {
                    // Annotations with any unset axis refresh their axes from their owner before
                    // they are compared.
                    if (ann.xAxis == null || ann.yAxis == null || ann.zAxis == null)
                    {
                        ann.UpdateAxesFromOwner();
                    }

                    if (ann.xAxis == axis || ann.yAxis == axis || ann.zAxis == axis)
                    {
                        ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
                    }
                }
            }
        }

        /// <summary>
        /// Frees only the grid walls that the given axis reports, not every wall of the view.
        /// </summary>
        private void FreeMemoryOnlyWalls(Axis3DBase axis)
        {
            foreach (WallBase item in axis.GetGridWalls())
            {
                item.FreeDrawData();
            }
        }

        /// <summary>
        /// Maps one series value to world coordinates through the series' own axes. If the axes are
        /// still unresolved after a refresh, it returns the zero vector instead of converting.
        /// </summary>
        internal Vector3 Point3DToCoordW(double valueOfX, double valueOfY, double valueOfZ, SeriesBase3D series)
        {
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.UpdateAxisReferences();
            }
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                return new Vector3(0, 0, 0);
            }

            return Point3DToCoordW(valueOfX, valueOfY, valueOfZ, series.m_axisX, series.m_axisY, series.m_axisZ);
        }

        /// <summary>
        /// Converts each value with its own axis onto the matching view extent: X onto width, Y
        /// onto height, Z onto depth. Unlike Point3DToCoordW, it does not check again whether the
        /// axes are null after the refresh.
        /// </summary>
        public PointDouble3D ConvertSeriesValueTo3DWorldCoord(SeriesBase3D series, double x, double y, double z)
        {
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.UpdateAxisReferences();
            }

            return new PointDouble3D(
                series.m_axisX.ValueToCoordinate(x, m_dimensions.m_dWidth),
                series.m_axisY.ValueToCoordinate(y, m_dimensions.m_dHeight),
                series.m_axisZ.ValueToCoordinate(z, m_dimensions.m_dDepth)
                );

        }

        /// <summary>
        /// Uses the axes that the polygon has already resolved. If any of them is null, it returns
        /// PointDouble3D.Empty rather than a partial point.
        /// </summary>
        internal PointDouble3D GetValueTo3DWorldCoord(Polygon3D polygon, PointDouble3D pointF)
        {
            if (polygon.m_axisXUsed == null || polygon.m_axisYUsed == null || polygon.m_axisZUsed == null)
            {
                return PointDouble3D.Empty;
            }

            return new PointDouble3D(
                polygon.m_axisXUsed.ValueToCoordinate(pointF.X, m_dimensions.m_dWidth),
                polygon.m_axisYUsed.ValueToCoordinate(pointF.Y, m_dimensions.m_dHeight),
                polygon.m_axisZUsed.ValueToCoordinate(pointF.Z, m_dimensions.m_dDepth)
                );
        }

        /// <summary>
        /// Maps each value through the given axis onto the view's width, height or depth. This
        /// overload takes the axes directly, so no series lookup or refresh happens here.
        /// </summary>
        internal Vector3 Point3DToCoordW(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, double valueOfX, double valueOfY, double valueOfZ)
        {
            return new Vector3(
                axisX.ValueToCoordinate(valueOfX, m_dimensions.m_dWidth),
                axisY.ValueToCoordinate(valueOfY, m_dimensions.m_dHeight),
                axisZ.ValueToCoordinate(valueOfZ, m_dimensions.m_dDepth)
                );
        }
        /// <summary>
        /// Same mapping as the overload above, taking the three values from one PointDouble3D.
        /// </summary>
        internal Vector3 Point3DToCoordW(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, PointDouble3D point3d)
        {
            return new Vector3(
                axisX.ValueToCoordinate(point3d.X, m_dimensions.m_dWidth),
                axisY.ValueToCoordinate(point3d.Y, m_dimensions.m_dHeight),
                axisZ.ValueToCoordinate(point3d.Z, m_dimensions.m_dDepth)
                );
        }

        #region Get Series points as 3D world coordinate

        /// <summary>
        /// The three public overloads differ only in point type, and all of them forward to
        /// GetCoords3D.
        /// </summary>
        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
        {
            return GetCoords3D(series, points);
        }

        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
        {
            return GetCoords3D(series, points);
        }

        public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(SeriesBase3D series, SeriesPoint3D[] points)
        {
            return GetCoords3D(series, points);
        }

        /// <summary>
        /// Converts a whole point array into world coordinates. It fills one shared state object
        /// with the axes, extents, zoom factors and flags, then has Parallel.For compute each
        /// index. A null or empty array returns null rather than an empty array.
        /// </summary>
        private CoordXYZ[] GetCoords3D<t>(SeriesBase3D series, t[] points)
        {
            CoordConversionState<t> memoization = new CoordConversionState<t>();
            if (points == null || points.Length <= 0)
            {
                return null;
            }
            // The result array has exactly one entry per input point.
            int count = points.Length;

            // get axes
            if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
            {
                series.UpdateAxisReferences();
            }
            // The state is shared by all parallel iterations, so every field is set before the
            // loop starts.
            memoization.m_resultData = new CoordXYZ[count];
            memoization.m_xAxis = (AxisX3D)series.m_axisX;
            memoization.m_yAxis = (AxisY3D)series.m_axisY;
            memoization.m_zAxis = (AxisZ3D)series.m_axisZ;

            // get bounds
            memoization.m_fBoundX1 = m_dimensions.m_dWidth;
            memoization.m_fBoundX2 = m_dimensions.m_dHeight;
            memoization.m_fBoundX3 = m_dimensions.m_dDepth;

            // get ranges
            memoization.m_xMin = memoization.m_xAxis.m_dMinimum;
            double xMax = memoization.m_xAxis.m_dMaximum;
            memoization.m_yMin = memoization.m_yAxis.m_dMinimum;
            double yMax = memoization.m_yAxis.m_dMaximum;
            memoization.m_zMin = memoization.m_zAxis.m_dMinimum;
            double zMax = memoization.m_zAxis.m_dMaximum;

            // Each zoom factor is view extent divided by axis range. For example, a width of 100
            // on an X axis from 0 to 50 gives 100 / 50 = 2 world units per value. A zero-width
            // range leaves the factor at 0 instead of dividing by zero.
            memoization.m_fZoomX = 0;
            if ((xMax - memoization.m_xMin) != 0)
            {
                memoization.m_fZoomX = (memoization.m_fBoundX1) / (xMax - memoization.m_xMin);
            }
            memoization.m_fZoomY = 0;
            if ((yMax - memoization.m_yMin) != 0)
            {
                memoization.m_fZoomY = (memoization.m_fBoundX2) / (yMax - memoization.m_yMin);
            }
            memoization.m_fZoomZ = 0;
            if ((zMax - memoization.m_zMin) != 0)
            {
                memoization.m_fZoomZ = (memoization.m_fBoundX3) / (zMax - memoization.m_zMin);
            }

            // axes
            memoization.m_fReversedX = memoization.m_xAxis.m_bReversed;
            memoization.m_fReversedY = memoization.m_yAxis.m_bReversed;
            memoization.m_fReversedZ = memoization.m_zAxis.m_bReversed;

            memoization.m_fLinearX = (memoization.m_xAxis.m_scaleType == ScaleType.Linear);
            memoization.m_fLinearY = (memoization.m_yAxis.m_scaleType == ScaleType.Linear);
            memoization.m_fLinearZ = (memoization.m_zAxis.m_scaleType == ScaleType.Linear);

            //points
            memoization.m_Points = null;
            memoization.m_PointsCompact = null;
            memoization.m_PointsCompactColored = null;
            // The is checks test the runtime array type; the cast through object is needed because
            // t is an unconstrained generic.
            if (points is SeriesPoint3D[])
            {
                memoization.m_Points = (object)points as SeriesPoint3D[];
            }
            if (points is SeriesPointCompact3D[])
            {
                memoization.m_PointsCompact = (object)points as SeriesPointCompact3D[];
            }
            if (points is SeriesPointCompactColored3D[])
            {
                memoization.m_PointsCompactColored = (object)points as SeriesPointCompactColored3D[];
            }

            // Line breaking applies only to point-line series. The enabled flag and the break
            // value are copied only when DataBreakingIsActive reports true; otherwise they stay
            // false and 0.
            memoization.m_bBreakedLine = false;
            memoization.m_bBreakingLine = false;
            memoization.m_dLineBreakingVal = 0;
            PointLineSeries3D line = null;
            if (series is PointLineSeries3D)
            {
                line = series as PointLineSeries3D;
                memoization.m_bBreakedLine = line.DataBreakingIsActive();
                if (memoization.m_bBreakedLine)
                {
                    memoization.m_bBreakingLine = line.m_dataBreaking.m_bEnabled;
                    memoization.m_dLineBreakingVal = line.m_dataBreaking.m_dValue;
                }
            }



            // calculate coordinates
            Parallel.For(0, count, global::ElvaRo.LCMultiThreading.Options, new Action<int>(memoization.CalculateCoord));


            // Returns the array the iterations filled.
            return memoization.m_resultData;
        }
        #endregion
    }
}

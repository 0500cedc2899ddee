/*
 * Connects component objects (axes, walls, option objects, legend box) to the 3D view and collects
 * the view's scene content into lists for zoom checks, auto-fit, render order and freeing cached
 * draw data. Each setter stores its value and calls SetSubNodeOwners(this) on it. The axis and
 * option setters install a default object when given null, and the axis setters then refresh every
 * 3D series and free axis draw data. The collection helpers copy the nullable per-type lists into
 * new lists, so adding to or removing from a returned list leaves the view's own lists unchanged.
 * The Free and Reset methods walk those same lists to drop cached geometry.
 */
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D; // engine-side 3D points (the public PointFloat3D is MeshModel's API type)
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// The old axis is disposed only when a different object replaces it, so assigning the
        /// current instance again keeps it alive. Null is never kept: CreateXAxisPrimary3D installs
        /// a default axis. After that, series rebind to the new axis and axis draw data is freed so
        /// it is rebuilt.
        /// </summary>
        private void SetXAxisPrimary3D(AxisX3D value)
        {
            // Without the inequality check, reassigning the same axis would dispose the very
            // object being installed.
            if (m_XAxisPrimary3D != null && m_XAxisPrimary3D != value)
            {
                m_XAxisPrimary3D.Dispose();
            }
            m_XAxisPrimary3D = value;

            if (m_XAxisPrimary3D != null)
                m_XAxisPrimary3D.SetSubNodeOwners(this);
            else
                CreateXAxisPrimary3D();
            // Runs after the field is set, or the default created, because each series reads its
            // axes back from this owner and must see the new one.
            UpdateAxesToComponents();
            // Drops cached axis geometry built for the previous axis.
            FreeAxesDrawData();
        }

        /// <summary>
        /// Same replace, dispose, own or default, refresh sequence as the primary X axis, applied
        /// to the secondary X slot.
        /// </summary>
        private void SetXAxisSecondary3D(AxisX3D value)
        {
            if (m_XAxisSecondary3D != null && m_XAxisSecondary3D != value)
            {
                m_XAxisSecondary3D.Dispose();
            }
            m_XAxisSecondary3D = value;

            if (m_XAxisSecondary3D != null)
                m_XAxisSecondary3D.SetSubNodeOwners(this);
            else
                CreateXAxisSecondary3D();
            UpdateAxesToComponents();
            FreeAxesDrawData();
        }

        /// <summary>
        /// Same sequence for the primary Y axis; null yields a default from CreateYAxisPrimary3D.
        /// </summary>
        private void SetYAxisPrimary3D(AxisY3D value)
        {
            if (m_YAxisPrimary3D != null && m_YAxisPrimary3D != value)
                m_YAxisPrimary3D.Dispose();
            m_YAxisPrimary3D = value;

            if (m_YAxisPrimary3D != null)
                m_YAxisPrimary3D.SetSubNodeOwners(this);
            else
                CreateYAxisPrimary3D();
            UpdateAxesToComponents();
            FreeAxesDrawData();
        }

        /// <summary>
        /// Same sequence for the secondary Y axis.
        /// </summary>
        private void SetYAxisSecondary3D(AxisY3D value)
        {
            if (m_YAxisSecondary3D != null && m_YAxisSecondary3D != value)
                m_YAxisSecondary3D.Dispose();
            m_YAxisSecondary3D = value;

            if (m_YAxisSecondary3D != null)
                m_YAxisSecondary3D.SetSubNodeOwners(this);
            else
                CreateYAxisSecondary3D();
            UpdateAxesToComponents();
            FreeAxesDrawData();
        }

        /// <summary>
        /// Same sequence for the primary Z axis.
        /// </summary>
        private void SetZAxisPrimary3D(AxisZ3D value)
        {
            if (m_ZAxisPrimary3D != null && m_ZAxisPrimary3D != value)
                m_ZAxisPrimary3D.Dispose();
            m_ZAxisPrimary3D = value;

            if (m_ZAxisPrimary3D != null)
                m_ZAxisPrimary3D.SetSubNodeOwners(this);
            else
                CreateZAxisPrimary3D();

            UpdateAxesToComponents();
            FreeAxesDrawData();
        }

        /// <summary>
        /// Same sequence for the secondary Z axis.
        /// </summary>
        private void SetZAxisSecondary3D(AxisZ3D value)
        {
            if (m_ZAxisSecondary3D != null && m_ZAxisSecondary3D != value)
                m_ZAxisSecondary3D.Dispose();
            m_ZAxisSecondary3D = value;
            if (m_ZAxisSecondary3D != null)
                m_ZAxisSecondary3D.SetSubNodeOwners(this);
            else
                CreateZAxisSecondary3D();
            UpdateAxesToComponents();
            FreeAxesDrawData();
        }

        /// <summary>
        /// Asks every series from GetAll3DSeries, in render order, to re-read its axis references
        /// from this view after an axis slot changes.
        /// </summary>
        private void UpdateAxesToComponents()
        {
            List<SeriesBase3D> listSeries = GetAll3DSeries();
            foreach (SeriesBase3D current in listSeries)
            {
                current.UpdateAxesFromOwner();
            }
        }

        /// <summary>
        /// Marks the wall as the left one and gives it an outward normal of (-1, 0, 0). Null is
        /// accepted and leaves no left wall, because no default is created. The sorting flag is
        /// raised in both cases.
        /// </summary>
        private void SetWallOnLeft(WallYZ value)
        {
            m_wallLeft = value;
            if (m_wallLeft != null)
            {
                m_wallLeft.m_wallType = WallType.Left;
                // All three components are written, so any earlier normal on a reused wall object
                // is fully overwritten.
                m_wallLeft.m_vNormalOut.X = -1f;
                m_wallLeft.m_vNormalOut.Y = 0f;
                m_wallLeft.m_vNormalOut.Z = 0f;

                m_wallLeft.SetSubNodeOwners(this);
            }

            // Any wall change, including removal, flags the sorting state as dirty.
            m_bSortingDirty = true;
        }

        /// <summary>
        /// Right wall: outward normal (1, 0, 0), the mirror of the left wall. Null leaves no wall.
        /// </summary>
        private void SetWallOnRight(WallYZ value)
        {
            m_wallRight = value;
            if (m_wallRight != null)
            {
                m_wallRight.m_wallType = WallType.Right;
                m_wallRight.m_vNormalOut.X = 1f;
                m_wallRight.m_vNormalOut.Y = 0f;
                m_wallRight.m_vNormalOut.Z = 0f;

                m_wallRight.SetSubNodeOwners(this);
            }

            m_bSortingDirty = true;
        }

        /// <summary>
        /// Back wall: outward normal (0, 0, 1). Null leaves no wall.
        /// </summary>
        private void SetWallOnBack(WallXY value)
        {
            m_wallBack = value;
            if (m_wallBack != null)
            {
                m_wallBack.m_wallType = WallType.Back;
                m_wallBack.m_vNormalOut.X = 0f;
                m_wallBack.m_vNormalOut.Y = 0f;
                m_wallBack.m_vNormalOut.Z = 1f;

                m_wallBack.SetSubNodeOwners(this);
            }

            m_bSortingDirty = true;
        }

        /// <summary>
        /// Front wall: outward normal (0, 0, -1), opposite the back wall.
        /// </summary>
        private void SetWallOnFront(WallXY value)
        {
            m_wallFront = value;
            if (m_wallFront != null)
            {
                m_wallFront.m_wallType = WallType.Front;
                m_wallFront.m_vNormalOut.X = 0f;
                m_wallFront.m_vNormalOut.Y = 0f;
                m_wallFront.m_vNormalOut.Z = -1f;

                m_wallFront.SetSubNodeOwners(this);
            }

            m_bSortingDirty = true;
        }

        /// <summary>
        /// Top wall: outward normal (0, 1, 0).
        /// </summary>
        private void SetWallOnTop(WallXZ value)
        {
            m_wallTop = value;
            if (m_wallTop != null)
            {
                m_wallTop.m_wallType = WallType.Top;
                m_wallTop.m_vNormalOut.X = 0f;
                m_wallTop.m_vNormalOut.Y = 1f;
                m_wallTop.m_vNormalOut.Z = 0f;

                m_wallTop.SetSubNodeOwners(this);
            }

            m_bSortingDirty = true;
        }

        /// <summary>
        /// Bottom wall: outward normal (0, -1, 0), opposite the top wall.
        /// </summary>
        private void SetWallOnBottom(WallXZ value)
        {
            m_wallBottom = value;
            if (m_wallBottom != null)
            {
                m_wallBottom.m_wallType = WallType.Bottom;
                m_wallBottom.m_vNormalOut.X = 0f;
                m_wallBottom.m_vNormalOut.Y = -1f;
                m_wallBottom.m_vNormalOut.Z = 0f;

                m_wallBottom.SetSubNodeOwners(this);
            }

            m_bSortingDirty = true;
        }

        /// <summary>
        /// Null is replaced by a default from CreateaBarViewOptions, so the bar options field is
        /// never left null by this setter.
        /// </summary>
        private void SetBarViewOptions(BarViewOptions3D value)
        {
            m_barViewOptions = value;
            if (m_barViewOptions != null)
                m_barViewOptions.SetSubNodeOwners(this);
            else
                CreateaBarViewOptions();
        }

        /// <summary>
        /// Same rule as the bar options: null gets a default from CreateaOrientationArrowsOptions.
        /// </summary>
        private void SetOrientationArrowsOptions(OrientationArrowsOptions3D value)
        {
            m_orientationArrowsOptions = value;
            if (m_orientationArrowsOptions != null)
                m_orientationArrowsOptions.SetSubNodeOwners(this);
            else
                CreateaOrientationArrowsOptions();
        }

        /// <summary>
        /// Unlike the other setters, null is allowed to stay and means no legend box. A different
        /// value disposes the old box first.
        /// </summary>
        private void SetLegendBox(LegendBox3D value)
        {
            // Returns early only for the same non-null instance. Null over null falls through
            // harmlessly, because the dispose step is skipped.
            if (m_legendBox3D == value && value != null) //no change
                return;

            if (m_legendBox3D != null)
                m_legendBox3D.Dispose();
            m_legendBox3D = value;

            if (m_legendBox3D != null)
                m_legendBox3D.SetSubNodeOwners(this);
        }

        /// <summary>
        /// Null gets a default from CreateZoomPanOptions, so GetZoomPanOptions returns a non-null
        /// object after any call to this setter.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptions3D value)
        {
            m_zoomPanOptions = value;
            if (m_zoomPanOptions != null)
                m_zoomPanOptions.SetSubNodeOwners(this);
            else
                CreateZoomPanOptions();
        }

        /// <summary>
        /// The attribute targets the event's backing field, so subscribed handlers are not
        /// serialized with the view.
        /// </summary>
        [field: NonSerialized]
        [Description("Camera viewpoint has changed.")]
        public event CameraViewChangedHandler CameraViewChanged;

        [field: NonSerialized]
        [Description("Dimensions have changed.")]
        public event DimensionsChangedHandler DimensionsChanged;

        /// <summary>
        /// Starts from the base class's points and appends corners of visible axes' bounding boxes,
        /// points of visible walls, and the full chart box corners when the frame box draws all
        /// edges. While m_bClipDrawingOnAxesRange is false, it also adds geometry from visible
        /// series, rectangles, polygons, mesh models and volume models. Each contributor appends to
        /// the same list through ref.
        /// </summary>
        internal override List<SharpDX.Vector3> GetZoomCheckPoints()
        {
            List<SharpDX.Vector3> listPoints = base.GetZoomCheckPoints();

            //adding axis points
            List<Axis3DBase> listAxes = GetAxes();
            foreach (Axis3DBase current in listAxes)
            {
                // Hidden axes add no corners.
                if (current.Visible == false) continue;

                // Uses the axis's stored bounding box, so the result reflects the box as last
                // computed for that axis.
                SharpDX.Vector3[] axisCorners = current.m_boundingBox.GetCorners();
                foreach (SharpDX.Vector3 axisCorner in axisCorners)
                {
                    listPoints.Add(axisCorner);
                }
            }

            //adding walls
            List<WallBase> listWalls = GetWalls();
            foreach (WallBase current in listWalls)
            {
                // Wall visibility is read from m_bVisible here, while axes use the Visible
                // property.
                if (current.m_bVisible == false) continue;
                current.GetPoints(ref listPoints);
            }

            // Only the AllEdges frame style adds the outer chart box corners. Other styles
            // contribute nothing at this step.
            if (m_frameBoxInt.m_eStyle == FrameBox.FrameBoxStyle.AllEdges)
            {
                //add frame box corners, the big framebox.
                SizeFloat3D szChart = new SizeFloat3D((float)m_dimensions.m_dWidth, (float)m_dimensions.m_dHeight, (float)m_dimensions.m_dDepth);
                // The box sits at a default PointFloat3D and takes the chart's width, height and
                // depth, converted from double to float.
                RectFloat3D rcChart = new RectFloat3D(new PointFloat3D(), szChart);
                for (int i = 0; i < rcChart.Corners.Length; i++)
                {
                    listPoints.Add(new SharpDX.Vector3(rcChart.Corners[i].X, rcChart.Corners[i].Y, rcChart.Corners[i].Z));
                }
            }

            //add series
            List<SeriesBase3D> listSeries = GetAll3DSeries();
            foreach (SeriesBase3D current in listSeries)
            {
                // With clipping on, no series adds points, so series data outside the axis ranges
                // never enlarges the check set. The same flag gates rectangles, polygons, mesh
                // models and volume models below.
                if (m_bClipDrawingOnAxesRange == false && current.m_bVisible)
                {
                    // Point-line series supply points through GetPointLinePoints instead of the
                    // general GetPoints.
                    if (current is PointLineSeries3D)
                    {
                        (current as PointLineSeries3D).GetPointLinePoints(ref listPoints);
                    }
                    else
                    {
                        current.GetPoints(ref listPoints);
                    }
                }
            }

            //rectangles
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D current in m_listRectangles)
                {
                    if (m_bClipDrawingOnAxesRange == false && current.m_bVisible)
                    {
                        current.GetPoints(ref listPoints);
                    }
                }
            }

            //polygons
            if (m_listPolygons != null)
                foreach (Polygon3D current in m_listPolygons)
                {
                    if (m_bClipDrawingOnAxesRange == false && current.m_bVisible)
                    {
                        current.GetPoints(ref listPoints);
                    }
                }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel current in m_listMeshModels)
                {
                    if (m_bClipDrawingOnAxesRange == false && current.m_bVisible)
                    {
                        current.GetPoints(ref listPoints);
                    }
                }
            }

            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel current in m_listVolumeModels)
                {
                    if (m_bClipDrawingOnAxesRange == false && current.m_bVisible)
                    {
                        current.GetPoints(ref listPoints);
                    }
                }
            }

            return listPoints;
        }

        /// <summary>
        /// Returns the six axis fields in a fixed order: X primary, X secondary, Y primary, Y
        /// secondary, Z primary, Z secondary. A new list is built on each call.
        /// </summary>
        public List<Axis3DBase> GetAxes()
        {
            List<Axis3DBase> listAxes = new List<Axis3DBase>()
            {
                m_XAxisPrimary3D,
                m_XAxisSecondary3D,
                m_YAxisPrimary3D,
                m_YAxisSecondary3D,
                m_ZAxisPrimary3D,
                m_ZAxisSecondary3D
            };
            return listAxes;
        }

        /// <summary>
        /// Gathers polygons, rectangles and mesh models, in that order, as UserInteractiveObject.
        /// Volume models are not part of this list.
        /// </summary>
        internal List<UserInteractiveObject> GetPolygonsEtc()
        {
            List<UserInteractiveObject> lst = new List<UserInteractiveObject>();
            if (m_listPolygons != null)
            {
                foreach (Polygon3D current in m_listPolygons)
                {
                    lst.Add(current);
                }
            }
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D current in m_listRectangles)
                {
                    lst.Add(current);
                }
            }
            if (m_listMeshModels != null)
            {
                foreach (MeshModel current in m_listMeshModels)
                {
                    lst.Add(current);
                }
            }
            return lst;
        }

        /// <summary>
        /// Builds the series sequence in render order: surface grid and surface mesh series marked
        /// BeforePointLineSeries, then waterfall, point-line, surface grid and mesh marked
        /// AfterPointLineSeries, and finally bars. FindAll splits each surface list into two
        /// filtered copies, so a surface appears in the group matching its m_renderingOrder. For
        /// example, grid A (Before), grid B (After) and point-line P give A, P, B. A null source
        /// list becomes a null entry. The caller owns the returned MultiList, as GetAll3DSeries
        /// shows by disposing it.
        /// </summary>
        internal MultiList<SeriesBase3D> GetAll3DSeriesML()
        {
            MultiList<SeriesBase3D> lstAll = new MultiList<SeriesBase3D>()
            {
                (System.Collections.IList)((m_listSurfaceGridSeries3D == null)?null:m_listSurfaceGridSeries3D.FindAll((SurfaceGridSeries3D series)=>{ return series.m_renderingOrder == SurfaceRenderingOrder.BeforePointLineSeries;})) ,
                (System.Collections.IList)((m_listSurfaceMeshSeries3D == null)?null:m_listSurfaceMeshSeries3D.FindAll((SurfaceMeshSeries3D series) => { return series.m_renderingOrder == SurfaceRenderingOrder.BeforePointLineSeries;})),
                m_listWaterfallSeries3D,
                m_listPointLineSeries3D,
                (System.Collections.IList)((m_listSurfaceGridSeries3D == null)?null:m_listSurfaceGridSeries3D.FindAll((SurfaceGridSeries3D series) => { return series.m_renderingOrder == SurfaceRenderingOrder.AfterPointLineSeries;})),
                (System.Collections.IList)((m_listSurfaceMeshSeries3D == null)?null:m_listSurfaceMeshSeries3D.FindAll((SurfaceMeshSeries3D series) => { return series.m_renderingOrder == SurfaceRenderingOrder.AfterPointLineSeries;})),
                m_listBarSeries3D
            };

            return lstAll;
        }

        /// <summary>
        /// Flattens the MultiList into a plain list in the same render order and disposes the
        /// MultiList before returning. Every per-series loop in this class iterates this copy.
        /// </summary>
        public List<SeriesBase3D> GetAll3DSeries()
        {
            using (MultiList<SeriesBase3D> lstAll = GetAll3DSeriesML())
            {
                List<SeriesBase3D> lst = new List<SeriesBase3D>();
                lst.AddRange(lstAll);

                return lst;
            }
        }

        /// <summary>
        /// Only point-line and bar series. Waterfall series are left out as well, since
        /// GetAll3DSurfaceSeries groups them with the surfaces.
        /// </summary>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            List<SeriesBase3D> lst = new List<SeriesBase3D>();
            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D current in m_listPointLineSeries3D)
                {
                    lst.Add(current);
                }
            }
            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D current in m_listBarSeries3D)
                {
                    lst.Add(current);
                }
            }

            return lst;
        }

        /// <summary>
        /// Returns the field directly, not a copy.
        /// </summary>
        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Waterfall, surface grid and surface mesh series, in that order, typed as
        /// SurfaceSeries3DBase.
        /// </summary>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            List<SurfaceSeries3DBase> lst = new List<SurfaceSeries3DBase>();
            if (m_listWaterfallSeries3D != null)
            {
                foreach (WaterfallSeries3D current in m_listWaterfallSeries3D)
                {
                    lst.Add(current);
                }
            }
            if (m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D current in m_listSurfaceGridSeries3D)
                {
                    lst.Add(current);
                }
            }
            if (m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D current in m_listSurfaceMeshSeries3D)
                {
                    lst.Add(current);
                }
            }

            return lst;
        }

        /// <summary>
        /// A copy of the bar series list, empty when the view has none.
        /// </summary>
        internal List<BarSeries3D> GetAllBarSeries()
        {
            List<BarSeries3D> lst = new List<BarSeries3D>();
            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D current in m_listBarSeries3D)
                {
                    lst.Add(current);
                }
            }
            return lst;
        }

        /// <summary>
        /// A copy of the mesh model list, empty when the list is null.
        /// </summary>
        internal List<MeshModel> GetAllMeshModels()
        {
            List<MeshModel> lst = new List<MeshModel>();
            if (m_listMeshModels != null)
            {
                foreach (MeshModel current in m_listMeshModels)
                {
                    lst.Add(current);
                }
            }

            return lst;
        }

        /// <summary>
        /// A copy of the volume model list, empty when the list is null.
        /// </summary>
        internal List<VolumeModel> GetAllVolumeModels()
        {
            List<VolumeModel> lst = new List<VolumeModel>();
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel current in m_listVolumeModels)
                {
                    lst.Add(current);
                }
            }

            return lst;
        }

        /// <summary>
        /// The base class handles the margin change first. Aspect ratio is recalculated only once
        /// m_chart is set.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();
            if (m_chart != null)
            {
                UpdateAspectRatio();//because aspect ratio effects margins.
            }
        }

        /// <summary>
        /// Frees cached geometry of every 3D series, then annotation draw data. The reason passed
        /// on is EngineChanged when engineChanged is true, otherwise NeedsUpdateData. Mesh models,
        /// polygons, rectangles and volume models are not freed here; separate methods below handle
        /// them.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool engineChanged = false)
        {
            List<SeriesBase3D> lst = GetAll3DSeries();
            foreach (SeriesBase3D current in lst)
            {
                current.FreeDrawData();
            }
            FreeAnnotationsDrawData(engineChanged ? InternalEnums.FreeDrawDataReason.EngineChanged : InternalEnums.FreeDrawDataReason.NeedsUpdateData);
        }

        /// <summary>
        /// Bars only. Other series keep their draw data.
        /// </summary>
        internal void FreeBarSeries3DDrawData()
        {
            List<BarSeries3D> lst = GetAllBarSeries();
            foreach (BarSeries3D current in lst)
            {
                current.FreeDrawData();
            }
        }

        /// <summary>
        /// Frees cached geometry of each mesh model. A null list is skipped.
        /// </summary>
        internal void FreeMeshModelDrawData()
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel current in m_listMeshModels)
                {
                    current.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Frees cached geometry of each volume model. A null list is skipped.
        /// </summary>
        internal void FreeVolumeModelsDrawData()
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel current in m_listVolumeModels)
                {
                    current.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Calls Reset on each mesh model. A null list is skipped.
        /// </summary>
        internal void ResetMeshModels()
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel current in m_listMeshModels)
                {
                    current.Reset();
                }
            }
        }

        /// <summary>
        /// Calls Reset on each volume model. A null list is skipped.
        /// </summary>
        internal void ResetVolumeModels()
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel current in m_listVolumeModels)
                {
                    current.Reset();
                }
            }
        }

        /// <summary>
        /// Recomputes the triangle-ordering flag for every transparent item type: series, mesh
        /// models, polygons, rectangles and volume models. The flag becomes true exactly when the
        /// item's transparency mode is OrderingTriangles, and false for any other mode.
        /// </summary>
        internal void ResetRotationAndZoomStateOf3DTransparencyItems()
        {
            //Surfaces.
            List<SeriesBase3D> lst = GetAll3DSeries();
            foreach (SeriesBase3D current in lst)
            {
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            //MeshModels.
            foreach (MeshModel current in m_listMeshModels)
            {
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            //Polygons
            foreach (Polygon3D current in m_listPolygons)
            {
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            //Rectangles
            foreach (Rectangle3D current in m_listRectangles)
            {
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }

            //Volumemodels.
            foreach (VolumeModel current in m_listVolumeModels)
            {
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            }
        }

        /// <summary>
        /// Asks every 3D series to drop its legend box icon data.
        /// </summary>
        internal override void PendingFreeLegendBoxIconData()
        {
            List<SeriesBase3D> lst = GetAll3DSeries();
            foreach (SeriesBase3D current in lst)
            {
                current.FreeLegendBoxIconData();
            }
        }

        /// <summary>
        /// Frees cached geometry of each polygon. A null list is skipped.
        /// </summary>
        internal void FreePolygonDrawData()
        {
            if (m_listPolygons != null)
            {
                foreach (Polygon3D current in m_listPolygons)
                {
                    current.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Frees cached geometry of each rectangle. A null list is skipped.
        /// </summary>
        internal void FreeRectangleDrawData()
        {
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D current in m_listRectangles)
                {
                    current.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Collects only series with m_bIncludeInAutoFit set, in this order: point-line, bar,
        /// surface grid, surface mesh, waterfall. The capacity of 10 is just an initial size hint.
        /// </summary>
        internal override List<SeriesBase3D> GetAutoFitSeries()
        {
            List<SeriesBase3D> lst = new List<SeriesBase3D>(10);

            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D current in m_listPointLineSeries3D)
                {
                    if (current.m_bIncludeInAutoFit)
                    {
                        lst.Add(current);
                    }
                }
            }

            if (m_listBarSeries3D != null)
            {
                foreach (BarSeries3D current in m_listBarSeries3D)
                {
                    if (current.m_bIncludeInAutoFit)
                    {
                        lst.Add(current);
                    }
                }
            }

            foreach (SurfaceGridSeries3D current in m_listSurfaceGridSeries3D)
            {
                if (current.m_bIncludeInAutoFit)
                {
                    lst.Add(current);
                }
            }

            foreach (SurfaceMeshSeries3D current in m_listSurfaceMeshSeries3D)
            {
                if (current.m_bIncludeInAutoFit)
                {
                    lst.Add(current);
                }
            }

            foreach (WaterfallSeries3D current in m_listWaterfallSeries3D)
            {
                if (current.m_bIncludeInAutoFit)
                {
                    lst.Add(current);
                }
            }

            return lst;
        }

        /// <summary>
        /// The base class frees its own annotation data first with the same reason, then each
        /// Annotation3D is freed with that reason. The default reason is PropertyChanged.
        /// </summary>
        internal override void FreeAnnotationsDrawData(InternalEnums.FreeDrawDataReason reason = InternalEnums.FreeDrawDataReason.PropertyChanged)
        {
            base.FreeAnnotationsDrawData(reason);
            if (m_listAnnotations == null)
                return;
            foreach (Annotation3D current in m_listAnnotations)
            {
                current.FreeDrawData(reason);
            }
        }

        /// <summary>
        /// Frees cached geometry of each point-line series only. A null list is skipped.
        /// </summary>
        private void FreePointLineSeriesDrawData()
        {
            if (m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D current in m_listPointLineSeries3D)
                {
                    current.FreeDrawData();
                }
            }
        }
    }
}

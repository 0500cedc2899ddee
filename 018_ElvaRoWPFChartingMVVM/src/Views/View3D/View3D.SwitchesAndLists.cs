/*
 * Handles swapping the view's sub-objects and gathering its scene contents into lists. Each
 * *Switched handler stores the new object and calls SetSubNodeOwners(this) on it. A null
 * replacement makes some handlers call a Views3DInit* method, while the wall and legend handlers
 * leave the field null. Wall handlers also stamp each wall's type and axis-aligned unit normal and
 * mark depth sorting dirty. The collection helpers build fresh lists from the per-type series,
 * model and annotation lists, and GetZoomToFitPoints, the free-draw-data helpers and AxesSwitched
 * walk those lists. The last methods map axis values into world coordinates and nudge points
 * toward the camera to stop z-fighting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using System.Windows.Markup;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    /// <seealso cref="ElvaRo.WPF.ChartingMVVM.Views.View3D.View3DBase" />
    public partial class View3D : View3DBase
    {
        #region declarations

        /// <summary>
        /// Camera viewpoint has changed.
        /// </summary>
        [DescriptionAttribute("Camera viewpoint has changed.")]
        public event CameraViewChangedHandler CameraViewChanged
        {
            // Subscribing combines the handler into the private _cameraChangedHandler delegate and
            // unsubscribing removes it, so the event keeps no storage of its own.
            add { _cameraChangedHandler += value; }
            remove { _cameraChangedHandler -= value; }
        }

        /// <summary>
        /// Dimensions have changed.
        /// </summary>
        [DescriptionAttribute("Dimensions have changed.")]
        public event DimensionsChangedHandler DimensionsChanged
        {
            // Forwards to the _dimensionsChangedHandler delegate field in the same way as
            // CameraViewChanged.
            add { _dimensionsChangedHandler += value; }
            remove { _dimensionsChangedHandler -= value; }
        }

        #endregion

        /// <summary>
        /// Replaces the primary Z axis, re-parents it or re-creates it when null, then makes every
        /// series re-read its axes and drops cached axis drawing data; series must see the new axis
        /// before the axis data is rebuilt.
        /// </summary>
        private void AxisZ3DHandleSwitched(AxisZ3D oZAxisNew)
        {
            // The identity check stops a reassignment of the current axis from disposing the live
            // instance that is about to be stored again.
            if (m_ZAxisPrimary3D != null && m_ZAxisPrimary3D != oZAxisNew) m_ZAxisPrimary3D.Dispose();

            m_ZAxisPrimary3D = oZAxisNew;

            // A null argument does not leave the field null, because Views3DInitZAxisPrimary is
            // called in place of re-parenting.
            if (m_ZAxisPrimary3D != null)
                m_ZAxisPrimary3D.SetSubNodeOwners(this);
            else
                Views3DInitZAxisPrimary();

            // Update series axis.
            AxesSwitched();

            // Update theme.
            FreeAxesDrawData();
        }

        /// <summary>
        /// Same sequence as AxisZ3DHandleSwitched, applied to the secondary Z axis and
        /// Views3DInitZAxisSecondary.
        /// </summary>
        private void AxisZ3DSecondaryHandleSwitched(AxisZ3D oZAxisNew)
        {
            if (m_ZAxisSecondary3D != null && m_ZAxisSecondary3D != oZAxisNew) m_ZAxisSecondary3D.Dispose();

            m_ZAxisSecondary3D = oZAxisNew;

            if (m_ZAxisSecondary3D != null)
                m_ZAxisSecondary3D.SetSubNodeOwners(this);
            else
                Views3DInitZAxisSecondary();

            // Update series axis.
            AxesSwitched();

            // Update theme.
            FreeAxesDrawData();
        }

        /// <summary>
        /// Updates series axes.
        /// </summary>
        private void AxesSwitched()
        {
            // GetAll3DSeries builds a new list on each call, so each series gets UpdateAxis
            // exactly once even if a list is modified during the update.
            foreach (SeriesBase3D series3D in GetAll3DSeries())
            {
                series3D.UpdateAxis();
            }
        }

        /// <summary>
        /// Unlike the Z axis handlers, the previous wall is not disposed here, and a null argument
        /// leaves the left wall unset without any re-initialisation.
        /// </summary>
        private void WallLeftSwitched(WallYZ oWallLeftNew)
        {
            m_wallLeft = oWallLeftNew;

            if (m_wallLeft != null)
            {
                m_wallLeft.m_wallType = WallType.Left;
                // The left wall faces negative X: its normal is (-1, 0, 0). Across all six walls
                // the normals are left -X, right +X, back +Z, front -Z, top +Y, bottom -Y.
                m_wallLeft.m_vWallNormal.X = -1;
                m_wallLeft.m_vWallNormal.Y = 0;
                m_wallLeft.m_vWallNormal.Z = 0;

                // Ownership is assigned only after the type and normal are set, so the wall is
                // fully stamped before it is linked to this view.
                m_wallLeft.SetSubNodeOwners(this);
            }

            // The set of walls taken into depth sorting changed.
            m_bSortingDirtyInternal = true;
        }

        /// <summary>
        /// Mirror of WallLeftSwitched for the right YZ wall; sorting is flagged dirty even when
        /// null is passed.
        /// </summary>
        private void WallRightSwitched(WallYZ oWallRightNew)
        {
            m_wallRight = oWallRightNew;

            if (m_wallRight != null)
            {
                m_wallRight.m_wallType = WallType.Right;
                // The right wall faces positive X, normal (1, 0, 0), opposite the left wall.
                m_wallRight.m_vWallNormal.X = 1;
                m_wallRight.m_vWallNormal.Y = 0;
                m_wallRight.m_vWallNormal.Z = 0;

                m_wallRight.SetSubNodeOwners(this);
            }

            // The set of walls taken into depth sorting changed.
            m_bSortingDirtyInternal = true;
        }

        /// <summary>
        /// Back XY wall handler; like the other wall handlers it neither disposes the old wall nor
        /// re-creates one on null.
        /// </summary>
        private void WallBackSwitched(WallXY oWallBackNew)
        {
            m_wallBack = oWallBackNew;

            if (m_wallBack != null)
            {
                m_wallBack.m_wallType = WallType.Back;
                m_wallBack.m_vWallNormal.X = 0;
                m_wallBack.m_vWallNormal.Y = 0;
                // The back wall's normal points along positive Z, normal (0, 0, 1), while the
                // front wall uses -Z.
                m_wallBack.m_vWallNormal.Z = 1;

                m_wallBack.SetSubNodeOwners(this);
            }

            // The set of walls taken into depth sorting changed.
            m_bSortingDirtyInternal = true;
        }

        /// <summary>
        /// Front XY wall handler; sets the Front type and its -Z normal before linking it to the
        /// view.
        /// </summary>
        private void WallFrontSwitched(WallXY oWallFrontNew)
        {
            m_wallFront = oWallFrontNew;

            if (m_wallFront != null)
            {
                m_wallFront.m_wallType = WallType.Front;
                m_wallFront.m_vWallNormal.X = 0;
                m_wallFront.m_vWallNormal.Y = 0;
                m_wallFront.m_vWallNormal.Z = -1;

                m_wallFront.SetSubNodeOwners(this);
            }

            // The set of walls taken into depth sorting changed.
            m_bSortingDirtyInternal = true;
        }

        /// <summary>
        /// Top XZ wall handler; its normal is (0, 1, 0).
        /// </summary>
        private void WallTopSwitched(WallXZ oWallTopNew)
        {
            m_wallTop = oWallTopNew;

            if (m_wallTop != null)
            {
                m_wallTop.m_wallType = WallType.Top;
                m_wallTop.m_vWallNormal.X = 0;
                m_wallTop.m_vWallNormal.Y = 1;
                m_wallTop.m_vWallNormal.Z = 0;

                m_wallTop.SetSubNodeOwners(this);
            }

            // The set of walls taken into depth sorting changed.
            m_bSortingDirtyInternal = true;
        }

        /// <summary>
        /// Bottom XZ wall handler; its normal is (0, -1, 0), opposite the top wall.
        /// </summary>
        private void WallBottomSwitched(WallXZ oWallBottomNew)
        {
            m_wallBottom = oWallBottomNew;

            if (m_wallBottom != null)
            {
                m_wallBottom.m_wallType = WallType.Bottom;
                m_wallBottom.m_vWallNormal.X = 0;
                m_wallBottom.m_vWallNormal.Y = -1;
                m_wallBottom.m_vWallNormal.Z = 0;

                m_wallBottom.SetSubNodeOwners(this);
            }

            // The set of walls taken into depth sorting changed.
            m_bSortingDirtyInternal = true;
        }

        /// <summary>
        /// Stores the bar view options; when null is passed, Views3DInitBarViewOptions is called
        /// instead of re-parenting.
        /// </summary>
        private void BarViewOptionsSwitched(BarViewOptions3D oBarViewOptions)
        {
            m_barViewOptions = oBarViewOptions;

            if (m_barViewOptions != null)
                m_barViewOptions.SetSubNodeOwners(this);
            else
                Views3DInitBarViewOptions();
        }

        /// <summary>
        /// Stores the orientation arrow options, with the same null fallback pattern through
        /// Views3DInitOrientationArrowsOptions.
        /// </summary>
        private void OrientationArrowsOptionsSwitched(OrientationArrowsOptions3D oOrientationArrowsOptions)
        {
            m_orientationArrowsOptions = oOrientationArrowsOptions;

            if (m_orientationArrowsOptions != null)
                m_orientationArrowsOptions.SetSubNodeOwners(this);
            else
                Views3DInitOrientationArrowsOptions();
        }

        /// <summary>
        /// Replaces the legend box. The old box is disposed whenever the new value differs, and a
        /// null replacement leaves the view with no legend box.
        /// </summary>
        private void LegendBoxSwitched(LegendBox3D oLegendBox)
        {
            // Returns early only for the same non-null instance, so re-assigning the current box
            // does not dispose it. Passing null twice falls through harmlessly because the dispose
            // step is skipped on null.
            if (m_legendBox3D == oLegendBox && oLegendBox != null) return;

            // Dispose old LegendBox.
            if (m_legendBox3D != null)
            {
                m_legendBox3D.Dispose();
            }

            m_legendBox3D = oLegendBox;

            if (m_legendBox3D != null)
            {
                m_legendBox3D.SetSubNodeOwners(this);
            }
        }

        /// <summary>
        /// Stores the zoom and pan options; when null is passed, Views3DInitZoomPanOptions is
        /// called. GetZoomPanOptions returns this field.
        /// </summary>
        private void ZoomPanOptionsSwitched(ZoomPanOptions3D oZoomPanOptions)
        {
            m_zoomPanOptions = oZoomPanOptions;

            if (m_zoomPanOptions != null)
                m_zoomPanOptions.SetSubNodeOwners(this);
            else
                Views3DInitZoomPanOptions();
        }

        /// <summary>
        /// Checks every 3d object for all points.
        /// </summary>
        /// <returns>An array of points.</returns>
        internal override List<Vector3> GetZoomToFitPoints()
        {
            // Generic points.
            List<Vector3> arrPoints = base.GetZoomToFitPoints();

            // Axis points.
            foreach (Axis3DBase axis in GetAxes())
            {
                // Hidden axes add nothing. Each visible axis contributes every corner returned by
                // its bounds, so its full box is inside the fit.
                if (axis.Visible)
                {
                    foreach (Vector3 point in axis.m_axisBounds.GetCorners())
                    {
                        arrPoints.Add(point);
                    }
                }
            }

            // Walls points.
            foreach (WallBase wall in GetWalls())
            {
                // Visible walls append their own bounding points through UpdateWallBoundingBox,
                // which receives the shared list by reference.
                if (wall.m_bVisible)
                {
                    wall.UpdateWallBoundingBox(ref arrPoints);
                }
            }
            
            {
                // With the AllEdges frame style the whole frame cuboid must stay in view, so the
                // corners of a box sized width by height by depth from the view dimensions are
                // added.
                if (this.FrameBox.Style == FrameBox.FrameBoxStyle.AllEdges)
                {
                    // The double dimensions are narrowed to float because RectFloat3D and Vector3
                    // are single precision.
                    SizeFloat3D size = new SizeFloat3D((float)m_dimensions.m_dWidth, (float)m_dimensions.m_dHeight, (float)m_dimensions.m_dDepth);
                    RectFloat3D cuboidFloat = new RectFloat3D(new ElvaRo.RenderingDefinitions.PointFloat3D(), size);
                    for (int i = 0; i < cuboidFloat.Corners.Length; i++)
                        arrPoints.Add(new Vector3(cuboidFloat.Corners[i].X, cuboidFloat.Corners[i].Y, cuboidFloat.Corners[i].Z));
                }
                
                // SeriesBase3D points.
                foreach (SeriesBase3D series in GetAll3DSeries())
                {
                    // Only visible series count. When drawing is clipped to the axes range, no
                    // series points are added at all, because the series cannot draw beyond the
                    // axis box.
                    if (series.m_bVisible == true)
                    {
                        if (!this.m_bClipDrawingOnAxesRange)
                        {
                            // Point-line series supply their points through GetPointsArr. Every
                            // other series converts its data through the shared
                            // ConvertToWorldPoints.
                            if (series is PointLineSeries3D)
                            {
                                ((PointLineSeries3D)series).GetPointsArr(ref arrPoints);
                            }
                            else
                            {
                                series.ConvertToWorldPoints(ref arrPoints);
                            }
                        }
                    }
                }

                // Rectangles, polygons, mesh models and volume models follow the same rule as
                // series: they count only when visible and when clipping on the axes range is off.
                if (m_listRectangles != null)
                {

                    foreach (Rectangle3D rect in m_listRectangles ?? Enumerable.Empty<Rectangle3D>())
                    {
                        if (rect.m_bVisible == true && !this.m_bClipDrawingOnAxesRange)
                        {
                            rect.AddCornerPoints(ref arrPoints);
                        }
                    }
                }

                if (m_listPolygons != null)
                {

                    foreach (Polygon3D poly in m_listPolygons ?? Enumerable.Empty<Polygon3D>())
                    {
                        if (poly.m_bVisible == true && !this.m_bClipDrawingOnAxesRange)
                        {
                            // Polygons add their points through mtyxy, which appends to the same
                            // list.
                            poly.mtyxy(ref arrPoints);
                        }
                    }
                }

                if (m_listMeshModels != null)
                {

                    foreach (MeshModel meshModel in m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                    {
                        if (meshModel.m_bVisible == true && !this.m_bClipDrawingOnAxesRange)
                        {
                            meshModel.GetPoints(ref arrPoints);
                        }
                    }
                }

                if (m_listVolumeModels != null)
                {

                    foreach (VolumeModel volumeModel in m_listVolumeModels ?? Enumerable.Empty<VolumeModel>())
                    {
                        if (volumeModel.m_bVisible == true && !this.m_bClipDrawingOnAxesRange)
                        {
                            // Volume models contribute only their bounding box corners, not
                            // individual voxels.
                            volumeModel.GetBoundingBoxCorners(ref arrPoints);
                        }
                    }
                }

                // The list holds the base points first, then axes, walls, frame, series,
                // rectangles, polygons, meshes and volumes, in that order.
                return arrPoints;
            }
        }

        /// <summary>
        /// Gets all 3D axes.
        /// </summary>
        public List<Axis3DBase> GetAxes()
        {
            // Always six entries in fixed order: X, Y and Z, primary before secondary. Fields are
            // placed in the list as they stand, without a null check.
            return new List<Axis3DBase>
            {
                m_XAxisPrimary3D,
                m_XAxisSecondary3D,
                m_YAxisPrimary3D,
                m_YAxisSecondary3D,
                m_ZAxisPrimary3D,
                m_ZAxisSecondary3D,
            };
        }

        /// <summary>
        /// Gets all interactive objects.
        /// </summary>
        /// <returns>An array of object references.</returns>
        internal List<UserInteractiveObject> GetAllInteractiveObjects()
        {
            // Collects polygons, rectangles and mesh models, in that order. Volume models and
            // series are not included, so only these three kinds are returned as interactive
            // objects.
            List<UserInteractiveObject> arrTypes = new List<UserInteractiveObject>();

            if (m_listPolygons != null)
                foreach (Polygon3D poly in m_listPolygons ?? Enumerable.Empty<Polygon3D>())
                {
                    arrTypes.Add(poly);
                }

            if (m_listRectangles != null)
                foreach (Rectangle3D rect in m_listRectangles ?? Enumerable.Empty<Rectangle3D>())
                {
                    arrTypes.Add(rect);
                }

            if (m_listMeshModels != null)
                foreach (MeshModel meshModel in m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                {
                    arrTypes.Add(meshModel);
                }

            return arrTypes;
        }

        /// <summary>
        /// Collects series of type <see cref="SeriesBase3D"/> into a collection.
        /// </summary>
        /// <returns>Collection.</returns>
        internal MultiList<SeriesBase3D> GetAll3DSeriesCollectionCached()
        {

            // The order of additions sets the series order for every caller of GetAll3DSeries.
            // Non-interpolated surfaces come first, then waterfalls, point-lines, interpolated
            // surfaces and bars last.
            MultiList<SeriesBase3D> arrTypes = new MultiList<SeriesBase3D>();

            // 3D Surface Series Grid
            arrTypes.Add(
                m_listSurfaceGridSeries3D?.Where(surface => surface.m_Interpolate == false).ToList());

            // 3D Surface Series Mesh
            arrTypes.Add(
                m_listSurfaceMeshSeries3D?.Where(surface => surface.m_Interpolate == false).ToList());

            // Waterfall Series.
            arrTypes.Add(m_listWaterfallSeries3D);

            // PointLineSeries 3Ds.
            arrTypes.Add(m_listPointLineSeries3D);

            // 3D Surface Series Grid
            arrTypes.Add(
                m_listSurfaceGridSeries3D?.Where(surface => surface.m_Interpolate == true).ToList());

            // 3D Surface Series Mesh
            arrTypes.Add(
                m_listSurfaceMeshSeries3D?.Where(surface => surface.m_Interpolate == true).ToList());

            // Bar Series.
            arrTypes.Add(m_listBarSeries3D);

            // Worked example: grid surfaces A (m_Interpolate false) and B (true), waterfall W,
            // point-line P and bar C enumerate as A, W, P, B, C. Each surface lands in exactly one
            // filtered sublist because the two Where filters are complementary.
            return arrTypes;
        }

        /// <summary>
        /// Collects series of type <see cref="SeriesBase3D"/> into a list.
        /// </summary>
        /// <returns>List of series.</returns>
        public List<SeriesBase3D> GetAll3DSeries()
        {
            // The MultiList is disposed at the end of the using block, so its items are copied
            // into a plain List first. The returned list stays valid after disposal.
            using (var xx = GetAll3DSeriesCollectionCached())
            {
                var retVal = new List<SeriesBase3D>();
                retVal.AddRange(xx);

                return retVal;
            }
        }

        /// <summary>
        /// Collects series of type <see cref="SeriesBase3D"/> into a list without surfaces.
        /// </summary>
        /// <returns>List of series.</returns>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            // Only point-line series and then bar series. Waterfalls and both surface kinds are
            // left out.
            List<SeriesBase3D> arrTypes = new List<SeriesBase3D>();

            // PointLineSeries 3Ds.
            if (m_listPointLineSeries3D != null)
                foreach (PointLineSeries3D pointLine in m_listPointLineSeries3D ?? Enumerable.Empty<PointLineSeries3D>())
                {
                    arrTypes.Add(pointLine);
                }
            // Bar Series.
            if (m_listBarSeries3D != null)
                foreach (BarSeries3D bar in m_listBarSeries3D ?? Enumerable.Empty<BarSeries3D>())
                {
                    arrTypes.Add(bar);
                }

            return arrTypes;
        }

        /// <summary>
        /// Returns the field set by ZoomPanOptionsSwitched.
        /// </summary>
        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Collects Surface series of type <see cref="SurfaceSeries3DBase"/> into a collection.
        /// </summary>
        /// <returns>List of series.</returns>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            // Series.
            List<SurfaceSeries3DBase> arrTypes = new List<SurfaceSeries3DBase>();

            // Waterfall Series.
            if (m_listWaterfallSeries3D != null)
                foreach (WaterfallSeries3D waterfall in m_listWaterfallSeries3D ?? Enumerable.Empty<WaterfallSeries3D>())
                {
                    // Waterfall series go into the surface list ahead of grid and mesh surfaces,
                    // since they are handled here as SurfaceSeries3DBase.
                    arrTypes.Add(waterfall);
                }

            // 3D Surface Series.
            if (m_listSurfaceGridSeries3D != null)
                foreach (SurfaceGridSeries3D surface in m_listSurfaceGridSeries3D ?? Enumerable.Empty<SurfaceGridSeries3D>())
                {
                    arrTypes.Add(surface);
                }

            if (m_listSurfaceMeshSeries3D != null)
                foreach (SurfaceMeshSeries3D surface in m_listSurfaceMeshSeries3D ?? Enumerable.Empty<SurfaceMeshSeries3D>())
                {
                    arrTypes.Add(surface);
                }

            return arrTypes;
        }

        /// <summary>
        /// Returns a new list, so callers may change it without affecting m_listBarSeries3D.
        /// </summary>
        internal List<BarSeries3D> GetAllBar3DSeries()
        {
            // Series.
            List<BarSeries3D> arrTypes = new List<BarSeries3D>();

            // Bar Series.
            if (m_listBarSeries3D != null)
                foreach (BarSeries3D bar in m_listBarSeries3D ?? Enumerable.Empty<BarSeries3D>())
                {
                    arrTypes.Add(bar);
                }

            return arrTypes;
        }

        /// <summary>
        /// Collects MeshModel series of type <see cref="MeshModel"/> into a collection.
        /// </summary>
        /// <returns>List of models.</returns>
        internal List<MeshModel> GetAllMeshModelSeries()
        {
            // Array.
            List<MeshModel> arrTypes = new List<MeshModel>();

                // Returns a copy of the mesh model list, or an empty list when none exists.
                if (m_listMeshModels != null)
                    foreach (MeshModel meshModel in m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                    {
                        arrTypes.Add(meshModel);
                    }


            return arrTypes;
        }

        /// <summary>
        /// Collects VolumeModel series of type <see cref="VolumeModel"/> into a collection.
        /// </summary>
        /// <returns>List of models.</returns>
        internal List<VolumeModel> GetAllVolumeModelSeries()
        {
            // Array.
            List<VolumeModel> arrTypes = new List<VolumeModel>();

                // Returns a copy of the volume model list, or an empty list when none exists.
                if (m_listVolumeModels != null)
                    foreach (VolumeModel volumeModel in m_listVolumeModels ?? Enumerable.Empty<VolumeModel>())
                    {
                        arrTypes.Add(volumeModel);
                    }

            return arrTypes;
        }

        /// <summary>
        /// Handles useful things when View3D margins change.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            // The base handling runs first so that the camera projection scaling is computed from
            // the updated margins.
            base.HandleMarginsChanged();

            // The scaling is recalculated only once the view belongs to a chart; before that it is
            // skipped.
            if (m_chart != null)
            {
                CalcCameraProjectionScaling();
            }
        }

        /// <summary>
        /// Frees buffers of all 3D series.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool markDirty = false)
        {
            // Series.
            foreach (SeriesBase3D series in GetAll3DSeries())
            {
                // Every series from GetAll3DSeries has its buffers freed before the annotations
                // are processed.
                series.FreeDrawData();
            }
            // markDirty selects the reason passed to the annotations: true gives EngineChanged,
            // false gives NeedsUpdateData.
            FreeAnnotationsDrawData(markDirty ? ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged : ElvaRo.Common.InternalEnums.FreeDrawDataReason.NeedsUpdateData);
        }

        /// <summary>
        /// Frees buffers of bar series.
        /// </summary>
        internal void FreeDrawDataOfMeshModels()
        {
            // Array.
            foreach (BarSeries3D series in GetAllBar3DSeries())
            {
                // Despite the method name, this loop frees the draw data of the bar series from
                // GetAllBar3DSeries. Mesh model buffers are freed by FreeDrawDataOfMeshModels2.
                series.FreeDrawData();
            }
        }






        /// <summary>
        /// Frees buffers of MeshModels.
        /// </summary>
        internal void FreeDrawDataOfMeshModels2()
        {
                if (m_listMeshModels != null)
                    foreach (MeshModel meshModel in m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                    {
                        // Each mesh model releases its own buffers. An absent list is a no-op.
                        meshModel.FreeDrawData();
                    }
        }
        // The chart calls these as anboh / anboi (LightningChart.OverlaysAndHighlights :63/:68).
        /// <summary>
        /// Frees buffers of VolumeModels.
        /// </summary>
        internal void FreeDrawDataOfVolumeModels()
        {
                if (m_listVolumeModels != null)
                    foreach (VolumeModel volumeModel in m_listVolumeModels ?? Enumerable.Empty<VolumeModel>())
                    {
                        // Volume models are released through DisposeVolume rather than a
                        // FreeDrawData call.
                        volumeModel.DisposeVolume();
                    }
        }
        /// <summary>
        /// Rerender MeshModel.
        /// </summary>
        internal void OnMeshModelRerender()
        {
            if (m_listMeshModels != null)
                foreach (MeshModel meshModel in m_listMeshModels ?? Enumerable.Empty<MeshModel>())
                {
                    // Reset is called on every mesh model to force it to be rebuilt on the next
                    // render.
                    meshModel.Reset();
                }
        }


        /// <summary>
        /// Frees buffers of all polygons.
        /// </summary>
        internal void FreeDrawDataOfPolygons()
        {
            // Array.
            if (m_listPolygons != null)
                foreach (Polygon3D polygon in m_listPolygons ?? Enumerable.Empty<Polygon3D>())
                {
                    // Each polygon's buffers are released through mtuov.
                    polygon.mtuov();
                }
        }
        /// <summary>
        /// Frees buffers of all rectangles.
        /// </summary>
        internal void FreeDrawDataOfRectangles()
        {
            // Array.
            if (m_listRectangles != null)
                foreach (Rectangle3D rect in m_listRectangles ?? Enumerable.Empty<Rectangle3D>())
                {
                    // Frees every rectangle's buffers. An absent list is a no-op.
                    rect.FreeDrawData();
                }
        }

        /// <summary>
        /// Gets autoFittable series.
        /// </summary>
        /// <returns>A list of series which can be used to Fit the Axes.</returns>
        internal override List<SeriesBase3D> GetAllSeries()
        {
            // Create a list for autoFittable series.
            List<SeriesBase3D> tempSeriesArray = new List<SeriesBase3D>(10);

            // LineSeries 3Ds
            if (m_listPointLineSeries3D != null)
                foreach (PointLineSeries3D pointLine in m_listPointLineSeries3D ?? Enumerable.Empty<PointLineSeries3D>())
                {
                    // Only series flagged with m_bIncludeInAutoFit are returned. The order is
                    // point-lines, bars, grid surfaces, mesh surfaces, then waterfalls, which
                    // differs from GetAll3DSeries.
                    if (pointLine.m_bIncludeInAutoFit)
                    {
                        tempSeriesArray.Add(pointLine);
                    }
                }

            // Bar Series.
            if (m_listBarSeries3D != null)
                foreach (BarSeries3D bar in m_listBarSeries3D ?? Enumerable.Empty<BarSeries3D>())
                {
                    if (bar.m_bIncludeInAutoFit)
                    {
                        tempSeriesArray.Add(bar);
                    }
                }

            // SurfaceGrid Series.
            foreach (SurfaceGridSeries3D surface in m_listSurfaceGridSeries3D)
            {
                if (surface.m_bIncludeInAutoFit)
                {
                    tempSeriesArray.Add(surface);
                }
            }

            // SurfaceMesh Series.
            foreach (SurfaceMeshSeries3D surface in m_listSurfaceMeshSeries3D)
            {
                if (surface.m_bIncludeInAutoFit)
                {
                    tempSeriesArray.Add(surface);
                }
            }

            // Waterfall Series.
            foreach (WaterfallSeries3D waterfall in m_listWaterfallSeries3D)
            {
                if (waterfall.m_bIncludeInAutoFit)
                {
                    tempSeriesArray.Add(waterfall);
                }
            }

            // The list starts with capacity 10 but grows as needed, so more series are not a
            // problem.
            return tempSeriesArray;
        }

        /// <summary>
        /// Frees all drawing data of the <see cref="ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D"/> objects.
        /// </summary>
        internal override void FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason type)
        {
            // The base annotations are freed first, then each 3D annotation with the same reason.
            base.FreeAnnotationsDrawData(type);
            // With no annotation list, only the base annotations are freed.
            if (m_listAnnotations == null) return;

            foreach (ElvaRo.WPF.ChartingMVVM.Annotations.Annotation3D annotation3D in m_listAnnotations)
            {
                annotation3D.FreeDrawData(type);
            }
        }

        /// <summary>
        /// Frees buffers of all PointLineSeries 3Ds.
        /// </summary>
        private void FreeDrawDataOfPointLines3D()
        {
            // Array.
            if (m_listPointLineSeries3D != null)
                foreach (PointLineSeries3D pointLine in m_listPointLineSeries3D ?? Enumerable.Empty<PointLineSeries3D>())
                {
                    // Frees buffers of the point-line series only; the other series kinds are
                    // untouched here.
                    pointLine.FreeDrawData();
                }
        }

        // ConvertValueTo3DWorldCoord and the Vector3 overloads of ShiftTowardsCameraRemoveZFight; AxisValueToCoord converts
        // the axis values.
        internal SharpDX.Vector3 ConvertValueTo3DWorldCoord(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, double x, double y, double z)
        {
            // Each axis maps its own value onto its own world extent: X over width, Y over height,
            // Z over depth. A point must therefore be paired with the axes its series uses.
            return new SharpDX.Vector3(axisX.AxisValueToCoord(x, m_dimensions.m_dWidth), axisY.AxisValueToCoord(y, m_dimensions.m_dHeight), axisZ.AxisValueToCoord(z, m_dimensions.m_dDepth));
        }

        internal SharpDX.Vector3 ConvertValueTo3DWorldCoord(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, PointDouble3D point)
        {
            // Same mapping as the overload above, reading the coordinates from a PointDouble3D.
            return new SharpDX.Vector3(axisX.AxisValueToCoord(point.X, m_dimensions.m_dWidth), axisY.AxisValueToCoord(point.Y, m_dimensions.m_dHeight), axisZ.AxisValueToCoord(point.Z, m_dimensions.m_dDepth));
        }

        internal SharpDX.Vector3 ShiftTowardsCameraRemoveZFight(SharpDX.Vector3 sourceVector, float amount)
        {
            // Moves a point the given distance toward the camera location, along the line to the
            // camera. This lifts the point off coplanar geometry to avoid z-fighting.
            SharpDX.Vector3 dir = m_camera.relativeViewPos - sourceVector;
            // Normalising makes amount an exact world distance. Example: camera (0,0,10), point
            // (0,0,0), amount 0.5 gives direction (0,0,1) and result (0,0,0.5).
            dir.Normalize();
            // A negative amount moves the point away from the camera by the same rule.
            return sourceVector + dir * amount;
        }

        internal SharpDX.Vector3[] ShiftTowardsCameraRemoveZFight(SharpDX.Vector3[] sourceVectors, float amount)
        {
            // Returns a new array and leaves the input unchanged.
            int iLenght = sourceVectors.Length;
            SharpDX.Vector3[] retVal = new SharpDX.Vector3[iLenght];
            // Each point gets its own direction to the camera, so points at different places move
            // along different lines, each by the same distance amount.
            for (int i = 0; i < iLenght; i++)
            {
                SharpDX.Vector3 dir = m_camera.relativeViewPos - sourceVectors[i];
                dir.Normalize();
                // Example: camera (0,0,10), point (0,10,0), amount 1 gives direction
                // (0,-0.707,0.707) and result about (0,9.29,0.71).
                retVal[i] = sourceVectors[i] + dir * amount;
            }
            // An empty input gives an empty array.
            return retVal;
        }
    }
}

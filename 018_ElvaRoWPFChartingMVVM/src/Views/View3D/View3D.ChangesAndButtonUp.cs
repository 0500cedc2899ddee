/*
 * Part of the 3D chart view that turns screen drags into moves in axis values, reacts to property
 * changes of axes, series, camera, walls, dimensions and annotations by freeing the affected draw
 * data, and routes pointer button down and up events to the view's interactive items.
 * ChildPropertyChanged uses the sender type and the flag bits to decide what to free, then
 * forwards to the base class with the view as sender. The free methods reset the start point that
 * MovePoint caches, so after axes or walls are rebuilt the next drag recomputes its reference
 * plane. Button down hands the event to the first item that leaves its idle state, in a fixed
 * priority: chart title, scroll bars, legend box, annotations, axis titles, then 3D picking.
 * Button up either finishes a pending zoom box or releases items and sets the rest idle.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using SharpDX;
using Int32Std = System.Int32;
using Int32Cl = System.Int32;
using Int16 = System.Int32;
using UInt16 = System.UInt32;
using Color = System.Windows.Media.Color;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.Common.InternalEnums;


namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    /// <summary>
    /// Class representing a 3D view
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Maps a screen position to a moved point in axis values. The start point and the
        /// destination are both projected onto one world plane, and the difference in axis values
        /// between the two hits is added to the start point. Only axes named in dimension change;
        /// the others keep the start value. Example: with only X set, start X 5, the start hit read
        /// back as 5.02 and the destination hit as 7.02, the result X is 5 + 2.00 = 7, while Y and
        /// Z stay as given. The start hit is cached, so repeated calls with the same start point
        /// reuse it.
        /// </summary>
        public PointDouble3D MovePoint(Axis3DBinding axisBinding, PointDouble3D startPoint, PointFloatXY destinationScreenCoordinate, MovementDimension dimension, bool useDIP = true)
        {
            Axes.AxisX3D xAxis3D;
            Axes.AxisY3D yAxis3D;
            Axes.AxisZ3D zAxis3D;
            // Any binding other than Primary selects the three secondary axes.
            if (axisBinding == Axis3DBinding.Primary)
            {
                xAxis3D = m_XAxisPrimary3D;
                yAxis3D = m_YAxisPrimary3D;
                zAxis3D = m_ZAxisPrimary3D;
            }
            else
            {
                xAxis3D = m_XAxisSecondary3D;
                yAxis3D = m_YAxisSecondary3D;
                zAxis3D = m_ZAxisSecondary3D;
            }

            // The start plane, ray and reference values are rebuilt only when the start point
            // differs from the cached one. FreeAxesDrawData and InvalidateRenderObjectsUsingWalls
            // set the cache to double.MinValue, so the next call rebuilds.
            if (startPoint.X != m_movePointLast.X || startPoint.Y != m_movePointLast.Y || startPoint.Z != m_movePointLast.Z)
            {
                // World position of the start point, each axis scaled by its matching dimension
                // (width, height, depth).
                float x = xAxis3D.AxisValueToCoord(startPoint.X, m_dimensions.m_dWidth);
                float y = yAxis3D.AxisValueToCoord(startPoint.Y, m_dimensions.m_dHeight);
                float z = zAxis3D.AxisValueToCoord(startPoint.Z, m_dimensions.m_dDepth);
                SharpDX.Vector3 position3D = new SharpDX.Vector3(x, y, z);
                // The start point's screen position is an integer pixel, so the ray through it can
                // miss the exact world point slightly. Reading the start back from the plane hit
                // keeps that rounding out of the difference computed later.
                PointInt screenCoordinate = ConvertSeriesValueToScreenCoord(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);
                m_rayOnMovePoint = CreatePickRay(new SharpDX.Vector2(screenCoordinate.X, screenCoordinate.Y));

                // Make the direction vector longer to ensure the intersection
                SharpDX.Vector3 rayDirectionUnit = new SharpDX.Vector3(m_rayOnMovePoint.Direction.X, m_rayOnMovePoint.Direction.Y, m_rayOnMovePoint.Direction.Z);
                // Distance from the camera to the point, kept for the all-three-axes case below,
                // which holds the moved point at this distance.
                m_fDistanceMovePoint = SharpDX.Vector3.Distance(position3D, m_camera.relativeViewPos);
                rayDirectionUnit.Normalize();
                rayDirectionUnit.X *= m_fDistanceMovePoint * 1.5f;
                rayDirectionUnit.Y *= m_fDistanceMovePoint * 1.5f;
                rayDirectionUnit.Z *= m_fDistanceMovePoint * 1.5f;
                // The plane passes through the start point with its normal along the view
                // direction from the camera, so it faces the camera.
                SharpDX.Vector3 planeDirection = position3D - m_camera.relativeViewPos;
                m_planeOnMovePointLast = new SharpDX.Plane(position3D, planeDirection);
                // When this intersection fails the cache is not updated, so the next call tries
                // again with the same start point.
                if (m_planeOnMovePointLast.Intersects(ref m_rayOnMovePoint, out m_pointIntersectStartW))
                {
                    // Convert intersection 3D point back to axis coordinates
                    m_movePointStart.X = xAxis3D.CoordToAxisValue(m_pointIntersectStartW.X, m_dimensions.m_dWidth);
                    m_movePointStart.Y = yAxis3D.CoordToAxisValue(m_pointIntersectStartW.Y, m_dimensions.m_dHeight);
                    m_movePointStart.Z = zAxis3D.CoordToAxisValue(m_pointIntersectStartW.Z, m_dimensions.m_dDepth);
                    // Stored only after a successful hit, so the cache marks just a start point
                    // whose reference values are valid.
                    m_movePointLast.X = startPoint.X;
                    m_movePointLast.Y = startPoint.Y;
                    m_movePointLast.Z = startPoint.Z;
                }
            }

            // A destination given in device-independent units is converted to pixels, because the
            // pick ray works in pixels.
            float newX = (float)destinationScreenCoordinate.X;
            float newY = (float)destinationScreenCoordinate.Y;
            if (useDIP)
            {
                newX = DpiHelper.DipToPx(newX, true);
                newY = DpiHelper.DipToPx(newY, true);
            }
            SharpDX.Ray ray = CreatePickRay(new SharpDX.Vector2(newX, newY));

            // NaN placeholder; every branch below overwrites all three components before
            // returning.
            PointDouble3D moveValue = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            // The camera-facing plane is used for one axis alone and for all three; two-axis moves
            // replace it with an axis-aligned plane.
            SharpDX.Plane intersectionPlane = m_planeOnMovePointLast;
            if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && !dimension.HasFlag(MovementDimension.Z))
            {
                // X and Y: a plane of constant Z through the start hit, so Z of the hit does not
                // change.
                intersectionPlane = new SharpDX.Plane(m_pointIntersectStartW, new SharpDX.Vector3(0, 0, 1));
            }
            else if (dimension.HasFlag(MovementDimension.X) && !dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
            {
                // X and Z: a plane of constant Y through the start hit.
                intersectionPlane = new SharpDX.Plane(m_pointIntersectStartW, new SharpDX.Vector3(0, 1, 0));
            }
            else if (!dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
            {
                // Y and Z: a plane of constant X through the start hit.
                intersectionPlane = new SharpDX.Plane(m_pointIntersectStartW, new SharpDX.Vector3(1, 0, 0));
            }
            SharpDX.Vector3 intersectionPoint;
            // A ray parallel to the plane gives no hit, and the start point is then returned
            // unchanged.
            if (intersectionPlane.Intersects(ref ray, out intersectionPoint))
            {
                // All three axes: the hit is moved along the camera ray to the start point's
                // camera distance, so the drag stays on a sphere around the camera instead of a
                // flat plane. Example: a start distance of 10 and a hit distance of 12 shift the
                // hit 2 units back toward the camera.
                if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
                {
                    float distance = SharpDX.Vector3.Distance(intersectionPoint, m_camera.relativeViewPos);
                    SharpDX.Vector3 intersectionPointDirection = intersectionPoint - m_camera.relativeViewPos;
                    intersectionPointDirection.Normalize();
                    intersectionPoint += intersectionPointDirection * (m_fDistanceMovePoint - distance);
                }
                moveValue.X = startPoint.X;
                moveValue.Y = startPoint.Y;
                moveValue.Z = startPoint.Z;
                // Each flagged axis adds the hit's axis value minus the cached start value;
                // unflagged axes keep the start value copied above.
                if (dimension.HasFlag(MovementDimension.X))
                {
                    moveValue.X += xAxis3D.CoordToAxisValue(intersectionPoint.X, m_dimensions.m_dWidth) - m_movePointStart.X;

                }
                if (dimension.HasFlag(MovementDimension.Y))
                {
                    moveValue.Y += yAxis3D.CoordToAxisValue(intersectionPoint.Y, m_dimensions.m_dHeight) - m_movePointStart.Y;
                }
                if (dimension.HasFlag(MovementDimension.Z))
                {
                    moveValue.Z += zAxis3D.CoordToAxisValue(intersectionPoint.Z, m_dimensions.m_dDepth) - m_movePointStart.Z;
                }

                // On the unusual world coordinates where the number may be NAN or Infinity, we should give the original coordinate.
                if (double.IsNaN(moveValue.X) || double.IsNaN(moveValue.Y) || double.IsNaN(moveValue.Z)
                    || double.IsInfinity(moveValue.X) || double.IsInfinity(moveValue.Y) || double.IsInfinity(moveValue.Z))
                {
                    moveValue.X = startPoint.X;
                    moveValue.Y = startPoint.Y;
                    moveValue.Z = startPoint.Z;
                }
            }
            else
            {
                // No intersection: the point stays where it started.
                moveValue.X = startPoint.X;
                moveValue.Y = startPoint.Y;
                moveValue.Z = startPoint.Z;
            }
            return moveValue;
        }

        //
        // OnChildPropertyChanged
        //
        internal override void ChildPropertyChanged(object sender, object childSender, uint propertyFlags, string propertyName)
        {
            // Set by the axis, camera and dimensions branches; at the end it marks every
            // point-line series to rebuild its 2D points.
            bool bView3DNeedsRepositioning = false;
            if (sender is Axis3DBase)
            {
                // Each flag test masks the flags and compares the result to the flag itself, so it
                // is true only when all bits of that flag are set.
                if ((propertyFlags & (uint)ChildPropertyChangedFlags.FreeAllSeriesDrawDataOf3DAxis) == (uint)ChildPropertyChangedFlags.FreeAllSeriesDrawDataOf3DAxis
                    || (propertyFlags & (uint)ChildPropertyChangedFlags.FreeAllSeriesDrawDataOfAxis) == (uint)ChildPropertyChangedFlags.FreeAllSeriesDrawDataOfAxis)
                {
                    // When an axis asks for its series data to be freed, the polygon, mesh and
                    // volume models are also invalidated. Each helper checks whether a model uses
                    // this axis.
                    Free3DSeriesOfAxis((Axis3DBase)sender);
                    InvalidateRenderObjectsUsingPolygonModels((Axis3DBase)sender);
                    InvalidateRenderObjectsUsingMeshModels((Axis3DBase)sender);
                    InvalidateRenderObjectsUsingVolumeModels((Axis3DBase)sender);
                }
                // Grid walls are updated on every axis property change, whatever the flags.
                UpdateGridWalls((Axis3DBase)sender);
                bView3DNeedsRepositioning = true;
            }
            if (sender is Series3D.SeriesBase3D && (propertyFlags & (uint)ChildPropertyChangedFlags.FreeSeriesDrawData) == (uint)ChildPropertyChangedFlags.FreeSeriesDrawData)
            {
                ((Series3D.SeriesBase3D)sender).FreeDrawData();
            }
            // Walls are tested on childSender, not sender. Freeing them also marks the sorting
            // state dirty.
            if (childSender is WallBase)
            {
                InvalidateRenderObjectsUsingWalls();
                m_bSortingDirtyInternal = true;
            }
            // Legend icons are freed only while a legend box exists and is visible.
            if (childSender is Titles.SeriesTitle3D || childSender is LegendBox3D)
            {
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    FreeAllLegendBoxIconData();
                }
            }
            // Camera changes free axes, annotations and walls. The camera's remaining state and
            // its event are handled in a second camera branch below.
            if (sender is Camera3D)
            {
                FreeAxesDrawData();
                FreeAnnotationsDrawData(FreeDrawDataReason.PropertyChanged);
                InvalidateRenderObjectsUsingWalls();
                bView3DNeedsRepositioning = true;
                // Transparency re-ordering is requested only when the flags report a change in
                // rotation or zoom.
                if (((ChildPropertyChangedFlags)propertyFlags).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
                {
                    NotifyCameraRotationAndOrZoomChanged();
                }
            }
            if (childSender is BarViewOptions3D)
            {
                FreeAllSeriesDrawData(false);
            }
            // A change in the view dimensions rescales every world position, so axes, walls,
            // series, meshes, annotations, polygons and rectangles are all freed.
            if (childSender == m_dimensions)
            {
                FreeAxesDrawData();
                InvalidateRenderObjectsUsingWalls();
                FreeAllSeriesDrawData(false);
                FreeDrawDataOfMeshModels2();
                FreeAnnotationsDrawData(FreeDrawDataReason.PropertyChanged);
                FreeDrawDataOfPolygons();
                FreeDrawDataOfRectangles();
                // Surface series invalidate their render objects and point-line series are marked
                // to rebuild their 2D points; other series types rely on FreeAllSeriesDrawData
                // above.
                foreach (SeriesBase3D series in GetAll3DSeries())
                {
                    if (series is Series3D.SurfaceSeries3DBase)
                    {
                        ((Series3D.SurfaceSeries3DBase)series).InvalidateSurfaceRenderObjects();
                    }
                    else if (series is Series3D.PointLineSeries3D)
                    {
                        (series as Series3D.PointLineSeries3D).m_bShouldRecreate2DPoints = true;
                    }
                }
                bView3DNeedsRepositioning = true;
            }
            if (sender is Annotations.Annotation3D)
            {
                var annotation = sender as Annotations.Annotation3D;
                // An annotation either changes order or frees its own draw data, never both.
                if ((propertyFlags & (uint)ChildPropertyChangedFlags.ChangeAnnotationOrder) == (uint)ChildPropertyChangedFlags.ChangeAnnotationOrder)
                {
                    ChangeAnnotationOrder(annotation, propertyName, this);
                }
                else
                {
                    annotation.FreeDrawData(FreeDrawDataReason.None);
                }
            }
            // Because of short-circuit evaluation, Initialize3DTypeSeriesCounts runs on every
            // notification while a visible legend box exists. Legend icons are freed whenever it
            // returns true.
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && Initialize3DTypeSeriesCounts())
            {
                FreeAllLegendBoxIconData();
            }

            // Any sender can request freeing of all legend icons through this flag.
            if ((propertyFlags & (uint)ChildPropertyChangedFlags.FreeAllSeriesLegendIcons) == (uint)ChildPropertyChangedFlags.FreeAllSeriesLegendIcons)
            {
                FreeAllLegendBoxIconData();
            }

            // Runs after the freeing above: clears the cached camera target, marks sorting dirty
            // and raises the camera-changed event with the camera, the view and the owner.
            if (sender is Camera3D)
            {
                m_ddCamTargetPoint = null;
                m_bSortingDirtyInternal = true;
                if (_cameraChangedHandler != null)
                {
                    m_chart.RaiseEvent(_cameraChangedHandler, new object[] { m_camera, this, m_owner });
                }
            }

            // Same pattern for dimensions; the event carries width, height and depth, then the
            // view and the owner.
            if (childSender == m_dimensions)
            {
                m_ddCamTargetPoint = null;
                m_bSortingDirtyInternal = true;
                if (_dimensionsChangedHandler != null)
                {
                    m_chart.RaiseEvent(_dimensionsChangedHandler, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_owner });
                }
            }

            if (bView3DNeedsRepositioning)
            {
                // A null list is replaced by an empty one, so no series is touched.
                var pointLine3Ds = m_listPointLineSeries3D;
                foreach (PointLineSeries3D series in ((System.Collections.Generic.IList<PointLineSeries3D>)pointLine3Ds) ?? new List<PointLineSeries3D>())
                {
                    series.m_bShouldRecreate2DPoints = true;
                }
            }


            // The base class receives this view as sender, not the original sender.
            base.ChildPropertyChanged(this, childSender, propertyFlags, propertyName);
        }

        //
        // InvalidateRenderObjects
        //
        internal void InvalidateRenderObjects(FreeDrawDataReason device)
        {
            // The reason is stored in a field so that FreeDrawData, which takes no argument, can
            // pass it to annotations and the data cursor. A direct FreeDrawData call uses the last
            // stored reason.
            m_freeDrawDataReason = device;
            FreeDrawData();
        }

        //
        // FreeDrawData
        //
        internal override void FreeDrawData()
        {
            // Frees everything the view draws: legend box and icons, axes, walls, meshes, series,
            // polygons, rectangles, annotations, frame box, zoom box and data cursor, then the
            // base class. FreeAxesDrawData and InvalidateRenderObjectsUsingWalls also reset the
            // MovePoint cache here.
            if (m_legendBox3D != null)
            {
                m_legendBox3D.FreeDrawData();
            }
            FreeAxesDrawData();
            InvalidateRenderObjectsUsingWalls();
            FreeAllLegendBoxIconData();
            PendingFreeLegendBoxIconData();
            FreeDrawDataOfMeshModels2();
            FreeAllSeriesDrawData(false);
            FreeDrawDataOfPolygons();
            FreeDrawDataOfRectangles();
            FreeAnnotationsDrawData(m_freeDrawDataReason);
            if (_frameBoxHandler != null)
            {
                _frameBoxHandler.FreeDrawData();
            }
            // The zoom box objects are disposed and set to null, so a second call skips them.
            if (m_ddZoomBox != null)
            {
                m_ddZoomBox.Dispose();
                m_ddZoomBox = null;
            }
            if (m_ddZoomBoxEdge != null)
            {
                m_ddZoomBoxEdge.Dispose();
                m_ddZoomBoxEdge = null;
            }
            if (m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(m_freeDrawDataReason);
            }
            base.FreeDrawData();
        }

        // Resets the rotation and zoom state of the 3D transparency items, under the name ChildPropertyChanged above calls.
        // Volume models are left out: VolumeModel (HighlightingItemBase) has no triangle-ordering state.
        internal void NotifyCameraRotationAndOrZoomChanged()
        {
            // The flag is set true only for items in OrderingTriangles mode and cleared for all
            // others.
            foreach (SeriesBase3D current in GetAll3DSeries())
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            foreach (MeshModel current in m_listMeshModels)
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            foreach (Polygon3D current in m_listPolygons)
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
            foreach (Rectangle3D current in m_listRectangles)
                current.m_bRequireOrderingOfTriangles = current.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
        }

        /// <summary>
        /// Order PolygonModel3D render objects to be freed 
        /// </summary>
        private void InvalidateRenderObjectsUsingPolygonModels(Axis3DBase axis)
        {
            // Marks the polygons that use the given axis; a null list and null entries are
            // skipped.
            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon in m_listPolygons)
                {
                    if (polygon != null)
                    {
                        // A polygon with any of these references null gets SetSubNodeOwners(this)
                        // before the match test below.
                        if (polygon.mtywy == null || polygon.m_yAxis == null || polygon.mtyxa == null)
                        {
                            polygon.SetSubNodeOwners(this);
                        }
                        // Since the rectangle has default axis(X Y Z axis) when no preset ,check on <Axises were set by user or axis changed
                        if (polygon.mtywy == axis || polygon.m_yAxis == axis || polygon.mtyxa == axis)
                        {
                            // Called only for polygons whose references include the changed axis.
                            polygon.mtuov();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Order MeshModel3D render objects to be freed 
        /// </summary>
        private void InvalidateRenderObjectsUsingMeshModels(Axis3DBase axis)
        {
            // Frees the draw data of meshes bound to the given axis, with the same null handling
            // as the polygon case.
            if (m_listMeshModels != null)
            {
                foreach (MeshModel mesh in m_listMeshModels)
                {
                    if (mesh != null)
                    {
                        if (mesh.m_xAxis == null || mesh.m_yAxis == null || mesh.m_zAxis == null)
                        {
                            mesh.SetSubNodeOwners(this);
                        }
                        if (mesh.m_xAxis == axis || mesh.m_yAxis == axis || mesh.m_zAxis == axis)
                        {
                            mesh.FreeDrawData();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order VolumeModel3D render objects to be freed 
        /// </summary>
        private void InvalidateRenderObjectsUsingVolumeModels(Axis3DBase axis)
        {
            // Volumes bound to the given axis are disposed through DisposeVolume instead of
            // FreeDrawData; null handling matches the polygon case.
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volume in m_listVolumeModels)
                {
                    if (volume != null)
                    {
                        if (volume.m_XAxisFinal == null || volume.m_YAxisFinal == null || volume.m_ZAxisFinal == null)
                        {
                            volume.SetSubNodeOwners(this);
                        }
                        // Since the rectangle has default axis(X Y Z axis) when no preset ,check on <Axises were set by user or axis changed
                        if (volume.m_XAxisFinal == axis || volume.m_YAxisFinal == axis || volume.m_ZAxisFinal == axis)
                        {
                            volume.DisposeVolume();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Frees all axis render objects
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            // All six axes, primary and secondary, are freed; FreeAxisRenderObjects skips null
            // axes.
            FreeAxisRenderObjects(m_XAxisPrimary3D);
            FreeAxisRenderObjects(m_XAxisSecondary3D);
            FreeAxisRenderObjects(m_YAxisPrimary3D);
            FreeAxisRenderObjects(m_YAxisSecondary3D);
            FreeAxisRenderObjects(m_ZAxisPrimary3D);
            FreeAxisRenderObjects(m_ZAxisSecondary3D);
            // double.MinValue makes the next MovePoint call with any other start point rebuild its
            // cached plane.
            m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        }
        /// <summary>
        /// Frees a single axis render object
        /// </summary>
        /// <param name="axis"></param>
        private void FreeAxisRenderObjects(Axis3DBase axis)
        {
            if (axis != null)
            {
                axis.FreeDrawData();
            }
        }

        /// <summary>
        /// Frees wall render objects
        /// </summary>
        internal void InvalidateRenderObjectsUsingWalls()
        {
            // Each of the six walls releases its resources if it exists.
            if (m_wallBack != null)
            {
                m_wallBack.Resources_Dispose();
            }
            if (m_wallFront != null)
            {
                m_wallFront.Resources_Dispose();
            }
            if (m_wallLeft != null)
            {
                m_wallLeft.Resources_Dispose();
            }
            if (m_wallRight != null)
            {
                m_wallRight.Resources_Dispose();
            }
            if (m_wallTop != null)
            {
                m_wallTop.Resources_Dispose();
            }
            if (m_wallBottom != null)
            {
                m_wallBottom.Resources_Dispose();
            }
            // Same cache reset as in FreeAxesDrawData.
            m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        }

        /// <summary>
        /// Gets all walls
        /// </summary>
        /// <returns>List of walls</returns>
        public List<WallBase> GetWalls()
        {
            // Returns a new list on each call, in the order back, front, bottom, top, left, right,
            // leaving out missing walls; it holds at most six walls.
            List<WallBase> list = new List<WallBase>();
            if (m_wallBack != null)
            {
                list.Add(m_wallBack);
            }
            if (m_wallFront != null)
            {
                list.Add(m_wallFront);
            }
            if (m_wallBottom != null)
            {
                list.Add(m_wallBottom);
            }
            if (m_wallTop != null)
            {
                list.Add(m_wallTop);
            }
            if (m_wallLeft != null)
            {
                list.Add(m_wallLeft);
            }
            if (m_wallRight != null)
            {
                list.Add(m_wallRight);
            }

            return list;
        }

        /// <summary>
        /// Determines whether a point is over the graph area.
        /// If the position is not anchored to the graph area (for example over a data range axis),
        /// this function returns false, even if the position is visually over the graph area.
        /// </summary>
        /// <param name="x">X coordinate of the position to be tested</param>
        /// <param name="y">Y coordinate of the position to be tested</param>
        /// <param name="useDIP">Used to define if values are in DIP units or screen pixel units</param>
        /// <returns>True if the position is over the graph area, false if not</returns>
        [Description("Finds out if the given position is over graph area")]
        public bool IsPositionOverGraphArea(int x, int y, bool useDIP = false)
        {
            // Converts DIPs to pixels in place. The default here is pixels, unlike MovePoint,
            // whose default is DIPs.
            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }
            return PositionOverGraph(new CoordXY(x, y));
        }

        /// <summary>
        /// Determines whether a point is over the graph area
        /// </summary>
        /// <param name="coord"></param>
        /// <returns></returns>
        protected override bool PositionOverGraph(CoordXY coord)
        {
            // The int casts truncate fractional coordinates toward zero.
            PointInt p = new PointInt((int)coord.X, (int)coord.Y);
            int x = p.X;
            int y = p.Y;

            // First a 2D test against the margins. Example: a client width of 800 with a left
            // margin of 50 and a right margin of 30 accepts x from 50 to 770 inclusive.
            if (x < m_iMarginLeft || x > m_chart.m_iClientSizeW - m_iMarginRight ||
                y < m_iMarginTop || y > m_chart.m_iClientSizeH - m_iMarginBottom)
            {
                return false;
            }
            // Next, the pick ray must hit one of the three coordinate planes inside a box centred
            // on the origin, sized by the view's width, height and depth.
            SharpDX.Ray ray = CreatePickRay(new SharpDX.Vector2(x, y));
            SharpDX.Vector3 v3;

            // Half extents: a width of 200 accepts hit X from -100 to 100.
            float xMidPoint = (float)(m_dimensions.m_dWidth / 2.0);
            float yMidPoint = (float)(m_dimensions.m_dHeight / 2.0);
            float zMidPoint = (float)(m_dimensions.m_dDepth / 2.0);

            // Each plane test needs the hit to lie within the two half extents of that plane; the
            // first plane that passes returns true.
            if (CalcUI3DHoverRayXY(ref ray, out v3) && -xMidPoint <= v3.X && v3.X <= xMidPoint && -yMidPoint <= v3.Y && v3.Y <= yMidPoint)
            {
                return true;
            }
            if (CalcUI3DHoverRayXZ(ref ray, out v3) && -xMidPoint <= v3.X && v3.X <= xMidPoint && -zMidPoint <= v3.Z && v3.Z <= zMidPoint)
            {
                return true;
            }
            if (CalcUI3DHoverRayYZ(ref ray, out v3) && -yMidPoint <= v3.Y && v3.Y <= yMidPoint && -zMidPoint <= v3.Z && v3.Z <= zMidPoint)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handler for mouse left button down
        /// </summary>
        /// <returns></returns>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base handler runs first; its result is ignored.
            base.DeviceButtonClicked(eventArguments, eventType, chart);
            // Passed to every child handler below as the negation of the over-graph state.
            bool bUserInteractive = !m_bUserInteractiveDeviceIsOverGraph;

            Double2 d2 = m_chart.m_d2UserInteractiveDeviceEventCoord;

            int iDeviceX = (int)d2.X;
            int iDeviceY = (int)d2.Y;

            // Items are tried in a fixed priority. The first one that leaves the idle state
            // becomes m_mousedObject.Item, and the method returns true.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bUserInteractive, false);
                if (m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = m_chart.m_title;
                    return true;
                }
            }

            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bUserInteractive))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bUserInteractive))
            {
                return true;
            }

            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // Legend entries are tested only when the press lies inside the legend border
                // rectangle, edges included.
                if (iDeviceX >= m_legendBox3D.m_borderRect.X &&
                    iDeviceX <= m_legendBox3D.m_borderRect.Right &&
                    iDeviceY >= m_legendBox3D.m_borderRect.Y &&
                    iDeviceY <= m_legendBox3D.m_borderRect.Bottom)
                {
                    List<SeriesBase3D> list = GetAll3DSeries();
                    m_legendBox3D.mtxgc = null;
                    m_legendBox3D.mtxgb = null;
                    // Checkbox and no-checkbox layouts use separate hit handlers; the first series
                    // that reports a hit ends the search.
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D ss in list)
                        {
                            if (((LegendBoxObject)ss).HandleDeviceButtonClickedOnLegendBox(iDeviceX, iDeviceY, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D ss in list)
                        {
                            if (((LegendBoxObject)ss).HandleDeviceButtonClickedOnLegendBoxNoCheckBox(iDeviceX, iDeviceY, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // The legend scroll bars, and then the box itself, are tried even when the press
                // lies outside the border rectangle.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bUserInteractive))
                {
                    return true;
                }

                m_legendBox3D.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bUserInteractive, false);
                if (m_legendBox3D.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = m_legendBox3D;
                    return true;
                }
            }

            // Annotations are tried from the last in the list to the first.
            for (int iCore = (m_listAnnotations.Count - 1); iCore >= 0; iCore--)
            {
                Annotations.Annotation3D ann = m_listAnnotations[iCore];
                ann.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bUserInteractive, false);
                if (ann.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = ann;
                    #region Single Annotation Selecting Mode
                    // When the hit annotation keeps its state, every other annotation that also
                    // kept its state is cleared and its draw data freed, so only one stays in that
                    // state.
                    if (ann.m_bKeepCurrentState)
                    {
                        Boolean bNeedsRepaint = false;
                        foreach (Annotations.Annotation3D ia in m_listAnnotations)
                        {
                            if (ia != ann && ia.m_bKeepCurrentState)
                            {
                                ia.m_bKeepCurrentState = false;
                                ia.FreeDrawData(FreeDrawDataReason.None);
                                bNeedsRepaint = true;
                            }
                        }
                        if (bNeedsRepaint)
                        {
                            // A single notification with no flags covers all cleared annotations;
                            // it is sent only if at least one was cleared.
                            ChildPropertyChanged(this, this, 0, "");
                        }
                    }
                    #endregion

                    return true;
                }
            }

            // Title test
            var axisTitles = GetVisibleAndUserInputableTitles(null);
            foreach (Titles.AxisTitle3D axisTitle in axisTitles)
            {
                axisTitle.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bUserInteractive, false);
                if (axisTitle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = axisTitle;
                    return true;
                }
            }

            // Anything not claimed above is found by ray picking in the 3D scene. Each item type
            // has its own handler, called with IsOver.
            m_pickRay = CreatePickRay(new SharpDX.Vector2(iDeviceX, iDeviceY));
            UserInteractiveObject objectAt = FindObjectUnderMouseCursor(eventArguments, m_pickRay) as UserInteractiveObject;
            if (objectAt != null)
            {
                if (objectAt is Axis3DBase)
                {
                    (objectAt as Axis3DBase).HandleUserInteraction(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (objectAt is WallBase)
                {
                    (objectAt as WallBase).ScreenPositionOverTest(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (objectAt is SeriesBase3D)
                {
                    (objectAt as SeriesBase3D).ProcessUserInteraction(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (objectAt is MeshModel)
                {
                    (objectAt as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (objectAt is VolumeModel)
                {
                    (objectAt as VolumeModel).MoveModel(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (objectAt is Rectangle3D)
                {
                    (objectAt as Rectangle3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (objectAt is Polygon3D)
                {
                    (objectAt as Polygon3D).mtyxw(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                // The picked item becomes the moused object only if its handler left it non-idle.
                if (objectAt.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = objectAt;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Handler for on mouse left button release
        /// </summary>
        /// <returns></returns>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an owner, nothing is handled.
            if (m_owner == null)
            {
                return false;
            }
            bool bUserInteractive = !m_bUserInteractiveDeviceIsOverGraph;

            // Starts true; the ref handlers below can clear it, and a claimed 3D item clears it as
            // well.
            bool bViewNeedsUpdate = true;
            bool bFoundObjectForDevice = false;
            // The zoom box style at entry, compared with the current style to form the return
            // value.
            ZoomBoxStyle dragAction = m_eZoomBoxStyle;
            // A pending zoom box ends here: the zoom is applied, the style is reset to None, and
            // the method returns before any other handler runs.
            if (m_eZoomBoxStyle != ZoomBoxStyle.None)
            {
                switch (m_eZoomBoxStyle)
                {
                    case ZoomBoxStyle.In:
                        // Each box corner is converted per axis with Min and Max, so a box dragged
                        // in any direction gives a start below its end. Example: corner X values
                        // 30 and -10 give the start from -10 and the end from 30.
                        m_valueZoomStart.X = m_XAxisPrimary3D.CoordToAxisValue(Math.Min(m_v3FrontTopLeft.X, m_v3BackBottomRight.X), m_dimensions.m_dWidth);
                        m_valueZoomStart.Y = m_YAxisPrimary3D.CoordToAxisValue(Math.Min(m_v3FrontTopLeft.Y, m_v3BackBottomRight.Y), m_dimensions.m_dHeight);
                        m_valueZoomStart.Z = m_ZAxisPrimary3D.CoordToAxisValue(Math.Min(m_v3FrontTopLeft.Z, m_v3BackBottomRight.Z), m_dimensions.m_dDepth);
                        m_valueZoomEnd.X = m_XAxisPrimary3D.CoordToAxisValue(Math.Max(m_v3FrontTopLeft.X, m_v3BackBottomRight.X), m_dimensions.m_dWidth);
                        m_valueZoomEnd.Y = m_YAxisPrimary3D.CoordToAxisValue(Math.Max(m_v3FrontTopLeft.Y, m_v3BackBottomRight.Y), m_dimensions.m_dHeight);
                        m_valueZoomEnd.Z = m_ZAxisPrimary3D.CoordToAxisValue(Math.Max(m_v3FrontTopLeft.Z, m_v3BackBottomRight.Z), m_dimensions.m_dDepth);

                        m_XAxisPrimary3D.SetRange(m_valueZoomStart.X, m_valueZoomEnd.X);
                        m_YAxisPrimary3D.SetRange(m_valueZoomStart.Y, m_valueZoomEnd.Y);
                        m_ZAxisPrimary3D.SetRange(m_valueZoomStart.Z, m_valueZoomEnd.Z);

                        // The secondary axes get the same conversion through their own value
                        // mapping, with the value from the smaller coordinate passed first.
                        double dMaximumX = m_XAxisSecondary3D.CoordToAxisValue(Math.Min(m_v3FrontTopLeft.X, m_v3BackBottomRight.X), m_dimensions.m_dWidth);
                        double dMaximumY = m_YAxisSecondary3D.CoordToAxisValue(Math.Min(m_v3FrontTopLeft.Y, m_v3BackBottomRight.Y), m_dimensions.m_dHeight);
                        double dMaximumZ = m_ZAxisSecondary3D.CoordToAxisValue(Math.Min(m_v3FrontTopLeft.Z, m_v3BackBottomRight.Z), m_dimensions.m_dDepth);
                        double dMinimumX = m_XAxisSecondary3D.CoordToAxisValue(Math.Max(m_v3FrontTopLeft.X, m_v3BackBottomRight.X), m_dimensions.m_dWidth);
                        double dMinimumY = m_YAxisSecondary3D.CoordToAxisValue(Math.Max(m_v3FrontTopLeft.Y, m_v3BackBottomRight.Y), m_dimensions.m_dHeight);
                        double dMinimumZ = m_ZAxisSecondary3D.CoordToAxisValue(Math.Max(m_v3FrontTopLeft.Z, m_v3BackBottomRight.Z), m_dimensions.m_dDepth);

                        m_XAxisSecondary3D.SetRange(dMaximumX, dMinimumX);
                        m_YAxisSecondary3D.SetRange(dMaximumY, dMinimumY);
                        m_ZAxisSecondary3D.SetRange(dMaximumZ, dMinimumZ);

                        break;
                    case ZoomBoxStyle.Out:
                        // The axes zoomed out depend on the action recorded at button down; an
                        // action not listed here zooms nothing.
                        if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomXY)
                        {
                            ZoomOut(m_XAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_YAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);

                            ZoomOut(m_XAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_YAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                        }
                        else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomXZ)
                        {
                            ZoomOut(m_XAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_XAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);

                            ZoomOut(m_ZAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_ZAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                        }
                        else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomYZ)
                        {
                            ZoomOut(m_ZAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_YAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);

                            ZoomOut(m_YAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_ZAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                        }
                        else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomX)
                        {
                            ZoomOut(m_XAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_XAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                        }
                        else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomY)
                        {
                            ZoomOut(m_YAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_YAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                        }
                        else if (m_userInteractiveDeviceActionStart == UserInteractiveDeviceButtonAction3D.ZoomZ)
                        {
                            ZoomOut(m_ZAxisPrimary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                            ZoomOut(m_ZAxisSecondary3D, m_zoomPanOptions.m_dAxisZoomOutFactor);
                        }

                        // Only the Out branch clears the recorded action.
                        m_userInteractiveDeviceActionStart = UserInteractiveDeviceButtonAction3D.None;

                        break;
                }

                m_eZoomBoxStyle = ZoomBoxStyle.None;
                // dragAction was not None here and the style is now None, so this is always true.
                return dragAction != m_eZoomBoxStyle;
            }

            Double2 d2 = m_chart.m_d2UserInteractiveDeviceEventCoord;

            int iDeviceX = (int)d2.X;
            int iDeviceY = (int)d2.Y;

            // Unlike button down, each handler below runs even after an earlier one claimed the
            // event; they share bViewNeedsUpdate and bFoundObjectForDevice by reference.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractive, ref bViewNeedsUpdate, ref bFoundObjectForDevice, m_chart.m_title);
            }

            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bUserInteractive, ref bViewNeedsUpdate, ref bFoundObjectForDevice);
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bUserInteractive, ref bViewNeedsUpdate, ref bFoundObjectForDevice);

            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                if (iDeviceX >= m_legendBox3D.m_borderRect.X &&
                    iDeviceX <= m_legendBox3D.m_borderRect.Right &&
                    iDeviceY >= m_legendBox3D.m_borderRect.Y &&
                    iDeviceY <= m_legendBox3D.m_borderRect.Bottom)
                {
                    m_legendBox3D.mtxgb = null;
                    m_legendBox3D.mtxgc = null;
                    List<SeriesBase3D> list = GetAll3DSeries();
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D ss in list)
                        {
                            if (((LegendBoxObject)ss).HandleDeviceButtonUpOnLegendBox(iDeviceX, iDeviceY, m_legendBox3D, this))
                            {
                                // The series visibility is flipped only when mtxgb is non-null
                                // after the hit; both mtxgb and mtxgc were cleared before the
                                // loop.
                                Boolean hitLightning = false;

                                // Toggling a series off / on from the legend box
                                if (m_legendBox3D.mtxgb != null)
                                {
                                    ss.m_bVisible = !ss.m_bVisible;
                                    hitLightning |= ss is BarSeries3D;
                                    // SetCurrentValue writes the new visibility into the
                                    // dependency property without replacing a binding on it.
                                    ss.SetCurrentValue(SeriesBase3D.VisibleProperty, ss.m_bVisible);
                                }

                                // Toggling a bar series also frees the draw data of mesh models.
                                if (hitLightning)
                                {
                                    FreeDrawDataOfMeshModels();
                                }

                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D ss in list)
                        {
                            if (((LegendBoxObject)ss).HandleDeviceButtonUpOnLegendBoxNoCheckboxes(iDeviceX, iDeviceY, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bUserInteractive, ref bViewNeedsUpdate, ref bFoundObjectForDevice);

                HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractive, ref bViewNeedsUpdate, ref bFoundObjectForDevice, m_legendBox3D);
            }
            // Annotations are processed from last to first, as on button down.
            int iAnnotationNum = m_listAnnotations.Count;
            if (iAnnotationNum > 0)
            {
                for (int iCore = iAnnotationNum - 1; iCore >= 0; iCore--)
                {
                    HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractive, ref bViewNeedsUpdate, ref bFoundObjectForDevice, m_listAnnotations[iCore]);
                }
            }
            var axisTitles = GetVisibleAndUserInputableTitles(null);
            foreach (Titles.AxisTitle3D axisTitle in axisTitles)
            {
                // Each axis title gets its own flag, starting false. A title that is the moused
                // object but no longer under the pointer is dropped, and the flags are then merged
                // into bFoundObjectForDevice.
                Boolean bAxisTitleActionMode = false;
                HandleDeviceButtonUpAction(eventArguments, eventType, bUserInteractive, ref bViewNeedsUpdate, ref bAxisTitleActionMode, axisTitle);
                if (m_mousedObject.Item == axisTitle && !axisTitle.m_bMouseIsOver)
                {
                    m_mousedObject.Item = null;
                }
                bFoundObjectForDevice |= bAxisTitleActionMode;
            }

            m_pickRay = CreatePickRay(new SharpDX.Vector2(iDeviceX, iDeviceY));
            UserInteractiveObject foundObject = FindObjectUnderMouseCursor(eventArguments, m_pickRay) as UserInteractiveObject;

            // The camera's pointer drag ends on every button up that reaches this point, whether
            // or not an item is picked.
            m_camera.EndPointerDrag();
            bool bIsInteractive = false;
            if (foundObject != null)
            {
                if (foundObject is Axis3DBase)
                {
                    bIsInteractive = (foundObject as Axis3DBase).HandleUserInteraction(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (foundObject is WallBase)
                {
                    bIsInteractive = (foundObject as WallBase).ScreenPositionOverTest(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (foundObject is SeriesBase3D)
                {
                    bIsInteractive = (foundObject as SeriesBase3D).ProcessUserInteraction(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (foundObject is MeshModel)
                {
                    bIsInteractive = (foundObject as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (foundObject is VolumeModel)
                {
                    bIsInteractive = (foundObject as VolumeModel).MoveModel(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (foundObject is Rectangle3D)
                {
                    bIsInteractive = (foundObject as Rectangle3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (foundObject is Polygon3D)
                {
                    bIsInteractive = (foundObject as Polygon3D).mtyxw(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                // A claimed item is set idle when an earlier handler already cleared
                // bViewNeedsUpdate. It becomes the moused object only if none is set yet.
                if (bIsInteractive)
                {
                    if (!bViewNeedsUpdate)
                    {
                        SetInteractiveObjectToIdle(foundObject);
                    }
                    if (m_mousedObject.Item == null)
                    {
                        m_mousedObject.Item = foundObject;
                    }
                    bViewNeedsUpdate = false;
                    bFoundObjectForDevice = true;
                }
            }

            // Every nearest moused object except the first in the list is set idle.
            int iDeviceCount = m_listNearestMousedObjects.Count;
            if (iDeviceCount > 1)
            {
                for (int iDev = 1; iDev < iDeviceCount; iDev++)
                {
                    SetInteractiveObjectToIdle(m_listNearestMousedObjects[iDev].UserInteractiveObject as UserInteractiveObject);
                }
            }

            // Without a claimed item, the result is true only if the zoom box style changed while
            // the handlers ran.
            return (bFoundObjectForDevice == false) ? dragAction != m_eZoomBoxStyle : true;
        }

        // ZoomOut: the body of the ZoomOut(axis, factor) calls above.
        /// <summary>
        /// Zooms out an 3D axis by given factor.
        /// </summary>
        private void ZoomOut(Axes.Axis3DBase axis, double factor)
        {
            // Linear axes keep the centre and scale the half-range by factor. Example: 0..10 with
            // factor 2 gives half-range 5, centre 5 and new half-range 10, so -10..20; a factor
            // below 1 narrows the range instead.
            if (axis.m_scaleType == ScaleType.Linear)
            {
                double range = (axis.m_dMaximum - axis.m_dMinimum) / 2;
                double center = axis.m_dMinimum + range;
                range = range * factor;

                double min = center - range;
                double max = center + range;

                // SetRange is skipped when the range would not change.
                if (axis.m_dMinimum != min || axis.m_dMaximum != max)
                {
                    axis.SetRange(min, max);
                }
            }
            else
            {
                double newMax;
                double newMin;

                // Log axes scale the exponents rather than the values. Dividing log(min) and
                // multiplying log(max) by the same factor moves both ends outward when min is
                // above 1. Example with base 10 and factor 2: 10..1000 gives exponents 1 and 3, so
                // 1 and 6, and a new range of 10..1000000. A negative exponent is multiplied for
                // the minimum and divided for the maximum, so both ends still move outward.
                double logMin = Math.Log(axis.m_dMinimum, axis.m_dLogBase);
                logMin = logMin < 0 ? logMin * factor : logMin / factor;
                newMin = Math.Pow(axis.m_dLogBase, logMin);

                double logMax = Math.Log(axis.m_dMaximum, axis.m_dLogBase);
                logMax = logMax < 0 ? logMax / factor : logMax * factor;
                newMax = Math.Pow(axis.m_dLogBase, logMax);

                // An infinite maximum from the power is capped at double.MaxValue, and the minimum
                // is kept at or above the axis's zero clamp.
                if (double.IsInfinity(newMax))
                {
                    newMax = double.MaxValue;
                }
                if (newMin < axis.m_dZeroLogClamp)
                {
                    newMin = axis.m_dZeroLogClamp;
                }
                if (axis.m_dMinimum != newMin || axis.m_dMaximum != newMax)
                {
                    axis.SetRange(newMin, newMax);
                }
            }

            // In both cases the dependency properties are written back from the fields, even when
            // SetRange was skipped.
            axis.SetCurrentValue(Axes.AxisBase.MinimumProperty, axis.m_dMinimum);
            axis.SetCurrentValue(Axes.AxisBase.MaximumProperty, axis.m_dMaximum);
        }
    }
}

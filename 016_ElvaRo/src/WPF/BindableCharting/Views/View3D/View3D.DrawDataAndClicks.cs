/*
 * Converts surface data points into 3D world coordinates, turns a screen drag into a moved 3D axis
 * value, and reacts to child property changes by freeing cached draw data. It also routes mouse
 * button clicks to the first interactive item that claims them. MovePoint keeps a drag setup in
 * m_movePointLast, m_movePointStart, m_planeOnMovePointLast, m_pointIntersectStartW,
 * m_rayOnMovePoint and m_fDistanceMovePoint between calls. FreeAxesDrawData and
 * FreeAllWallsDrawData reset m_movePointLast to a sentinel, so the next MovePoint call rebuilds
 * that setup. ChildPropertyChanged frees whatever depends on the changed child and then forwards
 * to the base class. DeviceButtonClicked tries the chart title, scroll bars, legend box,
 * annotations and axis titles before falling back to a ray pick.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using SharpDX;
using InternalEnums = ElvaRo.Common.InternalEnums;
using static ElvaRo.WPF.BindableCharting.UserInteractiveObject; // nested InteractionState

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Represents a three dimensional view in the chart.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Maps a grid of surface points, row by row, into world coordinates, where each axis spans
        /// from minus half to plus half of the view's width, height or depth. Returns null when the
        /// view has no owner. The column count is read from the first row and used for every row,
        /// so the grid must have at least one row.
        /// </summary>
        internal SharpDX.Vector3[][] SurfacePoints3DToCoordsW(SurfacePointMatrix points, SeriesBase3D series)
        {
            if (null == m_owner)
            {
                return null;
            }

            // Axes are resolved from the owner only when one of them is not yet set.
            if (null == series.m_xAxis || null == series.m_yAxis || null == series.m_zAxis)
                series.UpdateAxesFromOwner();

            Axis3DBase axisX = series.m_xAxis;
            Axis3DBase axisY = series.m_yAxis;
            Axis3DBase axisZ = series.m_zAxis;


            // Each Range value is world units per axis unit. A zero-span axis keeps a scale of 0,
            // so every point on it maps to minus half the size instead of dividing by zero.
            Double RangeX = 0.0;
            Double RangeY = 0.0;
            Double RangeZ = 0.0;

            // Example: width 100 with an X axis from 0 to 50 gives RangeX = 2, so X = 10 maps to
            // -50 + 10 * 2 = -30.
            if ((axisX.m_dMaximum - axisX.m_dMinimum) != 0)
            {
                RangeX = m_dimensions.m_dWidth / (axisX.m_dMaximum - axisX.m_dMinimum);
            }
            if ((axisY.m_dMaximum - axisY.m_dMinimum) != 0)
            {
                RangeY = m_dimensions.m_dHeight / (axisY.m_dMaximum - axisY.m_dMinimum);
            }
            if ((axisZ.m_dMaximum - axisZ.m_dMinimum) != 0)
            {
                RangeZ = m_dimensions.m_dDepth / (axisZ.m_dMaximum - axisZ.m_dMinimum);
            }

            int countOfRows = points.Count;
            int countOfColumns = points[0].Count;

            bool bReversedX = axisX.m_bReversed;
            bool bReversedY = axisY.m_bReversed;
            bool bReversedZ = axisZ.m_bReversed;

            bool bIsLinearX = axisX.m_scaleType == ScaleType.Linear;
            bool bIsLinearY = axisY.m_scaleType == ScaleType.Linear;
            bool bIsLinearZ = axisZ.m_scaleType == ScaleType.Linear;

            Double viewWidth = m_dimensions.m_dWidth;
            Double viewHeight = m_dimensions.m_dHeight;
            Double viewDepth = m_dimensions.m_dDepth;

            Double minX = axisX.m_dMinimum;
            Double minY = axisY.m_dMinimum;
            Double minZ = axisZ.m_dMinimum;

            SharpDX.Vector3[][] result = new SharpDX.Vector3[countOfRows][];

            // Reversal negates both the size and the scale. The linear formula then becomes size/2
            // - (value - min) * range. Example: width 100, axis 0..50, X = 10 gives 50 - 20 = 30,
            // so the minimum lands at +50 and the maximum at -50.
            if (bReversedX)
            {
                viewWidth = -viewWidth;
                RangeX = -RangeX;
            }

            if (bReversedY)
            {
                viewHeight = -viewHeight;
                RangeY = -RangeY;
            }

            if (bReversedZ)
            {
                viewDepth = -viewDepth;
                RangeZ = -RangeZ;
            }


            for (int i = 0; i < countOfRows; ++i)
            {
                result[i] = new SharpDX.Vector3[countOfColumns];

                for (int j = 0; j < countOfColumns; ++j)
                {
                    SharpDX.Vector3 tmp = new SharpDX.Vector3();
                    SurfacePoint surfacePoint = points[i][j];
                    if (bIsLinearX)
                    {
                        // Both branches use the same expression, because the reversal is already
                        // carried by the signs of viewWidth and RangeX.
                        if (bReversedX)
                            tmp.X = (float)(-viewWidth / 2 + (surfacePoint.X - minX) * RangeX);
                        else // X NOT reversed
                            tmp.X = (float)(-viewWidth / 2 + (surfacePoint.X - minX) * RangeX);
                    }
                    else // LOGARITHMIC SCALE
                    {
                        // On logarithmic axes the axis does its own conversion, and it receives
                        // the possibly negated width so that reversal still applies.
                        tmp.X = axisX.LogAxisValueToCoordW(surfacePoint.X, viewWidth);
                    }

                    if (bIsLinearY)
                    {
                        if (bReversedY)
                            tmp.Y = (float)(-viewHeight / 2 + (surfacePoint.Y - minY) * RangeY);
                        else // Y NOT reversed
                            tmp.Y = (float)(-viewHeight / 2 + (surfacePoint.Y - minY) * RangeY);
                    }
                    else // LOGARITHMIC SCALE
                    {
                        // Same rule as for X: the possibly negated height carries any reversal
                        // into the axis conversion.
                        tmp.Y = axisY.LogAxisValueToCoordW(surfacePoint.Y, viewHeight);
                    }

                    if (bIsLinearZ)
                    {
                        if (bReversedZ)
                            tmp.Z = (float)(-viewDepth / 2 + (surfacePoint.Z - minZ) * RangeZ);
                        else // Z NOT reversed
                            tmp.Z = (float)(-viewDepth / 2 + (surfacePoint.Z - minZ) * RangeZ);
                    }
                    else // LOGARITHMIC SCALE
                    {
                        // Same rule as for X: the possibly negated depth carries any reversal into
                        // the axis conversion.
                        tmp.Z = axisZ.LogAxisValueToCoordW(surfacePoint.Z, viewDepth);
                    }

                    result[i][j] = tmp;

                }


            }

            return result;
        }

        /// <summary>
        /// Moves the point in 3D.
        /// </summary>        
        /// <param name="axisBinding">The axes used for the conversion.</param>
        /// <param name="startPoint">The start point.</param>
        /// <param name="destinationScreenCoordinate">The destination location.</param>
        /// <param name="dimension">The dimensions to where the point is moved.</param>
        /// <param name="useDIP">Whether to use device independent pixels or real pixels.</param>
        public PointDouble3D MovePoint(Axis3DBinding axisBinding, PointDouble3D startPoint, PointFloatXY destinationScreenCoordinate, MovementDimension dimension, bool useDIP = true)
        {
            // Primary binding uses the primary axes; any other binding value falls to the
            // secondary axes.
            AxisX3D xAxis;
            AxisY3D yAxis;
            AxisZ3D zAxis;

            if (axisBinding == Axis3DBinding.Primary)
            {
                xAxis = m_XAxisPrimary3D;
                yAxis = m_YAxisPrimary3D;
                zAxis = m_ZAxisPrimary3D;

            }
            else //secondary
            {
                xAxis = m_XAxisSecondary3D;
                yAxis = m_YAxisSecondary3D;
                zAxis = m_ZAxisSecondary3D;
            }
            // If the start point is changed, we have to recalculate the setups for movement
            if (startPoint.X != m_movePointLast.X || startPoint.Y != m_movePointLast.Y || startPoint.Z != m_movePointLast.Z)
            {
                // The start point's world position is found from its axis values; it is the anchor
                // for the drag plane and for the camera distance.
                float fStartX = xAxis.ValueToCoordW(startPoint.X, m_dimensions.m_dWidth);
                float fStartY = yAxis.ValueToCoordW(startPoint.Y, m_dimensions.m_dHeight);
                float fStartZ = zAxis.ValueToCoordW(startPoint.Z, m_dimensions.m_dDepth);
                SharpDX.Vector3 pointStart = new SharpDX.Vector3(fStartX, fStartY, fStartZ);
                // The start point's screen pixel is cast back into a ray. Because the pixel is an
                // integer, the ray's hit can differ slightly from pointStart. Later deltas are
                // measured between two hits on the same plane, so this offset cancels out.
                PointInt startInt = ConvertAxisValueToScreenCoord(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);

                m_rayOnMovePoint = ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(startInt.X, startInt.Y)); // This is the ray from the camera position to the mouse movin location
                m_fDistanceMovePoint = SharpDX.Vector3.Distance(pointStart, m_camera.m_vLocation); //The distance between the camera and the start location

                // The normal runs from the camera to the start point, so the plane passes through
                // the start point and faces the camera.
                SharpDX.Vector3 normalVector = pointStart - m_camera.m_vLocation;
                m_planeOnMovePointLast = new SharpDX.Plane(pointStart, normalVector); //The plane where m_rayOnMovePoint intersects this plane perpendicular to the normal vector
                // m_movePointLast is updated only when this intersection succeeds, so a failed
                // setup is tried again on the next call.
                if (m_planeOnMovePointLast.Intersects(ref m_rayOnMovePoint, out m_pointIntersectStartW)) // m_pointIntersectStartW between cam and intersection
                {
                    m_movePointStart.X = xAxis.CoordWToValue(m_pointIntersectStartW.X, m_dimensions.m_dWidth); //Convert into axis coordinates
                    m_movePointStart.Y = yAxis.CoordWToValue(m_pointIntersectStartW.Y, m_dimensions.m_dHeight);
                    m_movePointStart.Z = zAxis.CoordWToValue(m_pointIntersectStartW.Z, m_dimensions.m_dDepth);
                    m_movePointLast.X = startPoint.X;
                    m_movePointLast.Y = startPoint.Y;
                    m_movePointLast.Z = startPoint.Z;
                }
            }

            float moveX = (float)destinationScreenCoordinate.X;//This is the destination point on the screen.
            float moveY = (float)destinationScreenCoordinate.Y;
            // The destination arrives in device independent pixels by default. It is converted to
            // pixels to match the pixel coordinates used to build the start ray.
            if (useDIP)
            {
                moveX = DpiHelper.DipToPx(moveX, true);
                moveY = DpiHelper.DipToPx(moveY, true);

            }
            SharpDX.Ray rayFromCamOnMove = ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(moveX, moveY)); //Convert the screen point into ray from camlocation to the mouse location

            // The NaN placeholder is overwritten in every branch below; the start point is the
            // fallback whenever no valid move is found.
            PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            SharpDX.Plane newPlane = m_planeOnMovePointLast;
            // When exactly two axes may move, the point is dragged on the world plane of those two
            // axes through the start hit, so the third coordinate stays fixed. With one axis or
            // all three, the camera-facing plane from the setup is used.
            if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && !dimension.HasFlag(MovementDimension.Z))
            {
                newPlane = new SharpDX.Plane(m_pointIntersectStartW, new SharpDX.Vector3(0, 0, 1));
            }
            else if (dimension.HasFlag(MovementDimension.X) && !dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
            {
                newPlane = new SharpDX.Plane(m_pointIntersectStartW, new SharpDX.Vector3(0, 1, 0));
            }
            else if (!dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
            {
                newPlane = new SharpDX.Plane(m_pointIntersectStartW, new SharpDX.Vector3(1, 0, 0));
            }
            SharpDX.Vector3 pointIntersectStartOnMove;
            if (newPlane.Intersects(ref rayFromCamOnMove, out pointIntersectStartOnMove))// pointIntersectStartOnMove holds the new destination
            {
                // For free movement in all three axes, the hit is pulled back or pushed out along
                // the camera ray so it stays at the original camera distance. Example: setup
                // distance 10 and new hit at distance 12 gives hit + dir * (10 - 12), which is
                // back at distance 10.
                if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
                {
                    // next section is done in order to normalize the movement vector by setting the direction from the camera location* the distance by the last distance from the camera to the startpoint
                    // this is the vector from camera to intersect point / rotate the vector / camlocation

                    float distance = SharpDX.Vector3.Distance(pointIntersectStartOnMove, m_camera.m_vLocation);
                    SharpDX.Vector3 normnVector = pointIntersectStartOnMove - m_camera.m_vLocation;


                    normnVector.Normalize();

                    pointIntersectStartOnMove = pointIntersectStartOnMove + normnVector * (m_fDistanceMovePoint - distance);
                }

                // The result starts at the start point; only the axes named in dimension receive a
                // delta, so the other coordinates stay exactly as given.
                result.X = startPoint.X; // Convert back the result into value coordinates
                result.Y = startPoint.Y;
                result.Z = startPoint.Z;

                // The delta is the axis value at the new hit minus the axis value at the start
                // hit. Example: start hit X value 5, new hit X value 7, startPoint.X 3 gives
                // result.X = 5.
                if (dimension.HasFlag(MovementDimension.X))
                {
                    result.X += xAxis.CoordWToValue(pointIntersectStartOnMove.X, m_dimensions.m_dWidth) - m_movePointStart.X;
                }

                if (dimension.HasFlag(MovementDimension.Y))
                {
                    result.Y += yAxis.CoordWToValue(pointIntersectStartOnMove.Y, m_dimensions.m_dHeight) - m_movePointStart.Y;
                }

                if (dimension.HasFlag(MovementDimension.Z))
                {
                    result.Z += zAxis.CoordWToValue(pointIntersectStartOnMove.Z, m_dimensions.m_dDepth) - m_movePointStart.Z;
                }

                // This section is for potential zero division error
                if (double.IsNaN(result.X) || double.IsNaN(result.Y) || double.IsNaN(result.Z) ||
                    double.IsInfinity(result.X) || double.IsInfinity(result.Y) || double.IsInfinity(result.Z))
                {
                    result.X = startPoint.X;
                    result.Y = startPoint.Y;
                    result.Z = startPoint.Z;
                }
            }
            else // The moving point wasn't meant to be moved.
            {
                // No intersection, as when the ray runs parallel to the plane, leaves the point
                // where it was.
                result.X = startPoint.X;
                result.Y = startPoint.Y;
                result.Z = startPoint.Z;

            }
            return result;
        }
        /// <summary>
        /// A single displayed value was modified.
        /// </summary>
        /// <param name="relayer">The childedit is relayed from the relayer.</param>
        /// <param name="source">Object that changed.</param>
        /// <param name="flags">Modification flags.</param>
        /// <param name="param">Modification parameters.</param>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param = null)
        {
            // Set by axis, camera and dimension changes. At the end it makes every point line
            // series rebuild its 2D points.
            bool bMakePointline2DOperations = false;
            if (relayer is Axis3DBase)
            {
                // Either free flag releases the series, polygon, mesh and volume data bound to
                // this axis. Wall data is freed on any axis change, whatever the flags.
                if ((flags & (uint)ChildPropertyChangedFlags.ShouldFreeSeriesDrawData) == (uint)ChildPropertyChangedFlags.ShouldFreeSeriesDrawData
                 || (flags & (uint)ChildPropertyChangedFlags.ShouldFreeSeriesDrawDataFull) == (uint)ChildPropertyChangedFlags.ShouldFreeSeriesDrawDataFull)
                {
                    FreeSeriesDrawDataOfAxis3D((Axis3DBase)relayer);
                    FreePolygonDrawDataOfAxis3D((Axis3DBase)relayer);
                    FreeMeshModelDrawDataOfAxis3D((Axis3DBase)relayer);
                    FreeVolumeModelDrawDataOfAxis3D((Axis3DBase)relayer);
                }
                FreeWallDrawDataOfAxis3D((Axis3DBase)relayer);
                bMakePointline2DOperations = true;
            }
            if (relayer is SeriesBase3D)
            {
                // A series relaying a change frees its own draw data only when asked to free its
                // data list.
                if ((flags & (uint)ChildPropertyChangedFlags.ShouldFreeSeriesDataList) == (uint)ChildPropertyChangedFlags.ShouldFreeSeriesDataList)
                {
                    ((SeriesBase3D)relayer).FreeDrawData();
                }
            }
            // Any wall change frees all walls and marks depth sorting dirty.
            if (source is WallBase)
            {
                FreeAllWallsDrawData();
                m_bSortingDirty = true;
            }
            // Series title or legend box changes invalidate the legend icons, but only while a
            // visible legend box exists.
            if (source is ElvaRo.WPF.BindableCharting.Titles.SeriesTitle3D || source is LegendBox3D)
            {
                if (null != m_legendBox3D && m_legendBox3D.m_bVisible)
                {
                    FreeAllLegendBoxIconData();
                }
            }
            // Axes, annotations and walls depend on the camera view, so they are rebuilt after a
            // camera change. Transparency items reset their state only when rotation or zoom
            // changed.
            if (relayer is Camera3D)
            {
                FreeAxesDrawData();
                FreeAnnotationsDrawData(FreeDrawDataReason.PropertyChanged);
                FreeAllWallsDrawData();
                bMakePointline2DOperations = true;
                if (((ChildPropertyChangedFlags)flags).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
                {
                    ResetRotationAndZoomStateOf3DTransparencyItems();

                }
            }
            if (source is BarViewOptions3D)
            {
                FreeAllSeriesDrawData(false);
            }
            // A change in view dimensions alters every world coordinate, so nearly all draw data
            // is freed. Surface series also refresh their palette range, and point line series are
            // marked to rebuild their 2D points.
            if (source == m_dimensions)
            {
                FreeAxesDrawData();
                FreeAllWallsDrawData();
                FreeAllSeriesDrawData(false);
                FreeMeshModelDrawData();
                FreeAnnotationsDrawData(FreeDrawDataReason.PropertyChanged);
                FreePolygonDrawData();
                FreeRectangleDrawData();
                foreach (SeriesBase3D series in GetAll3DSeries())
                {
                    if (series is SurfaceSeries3DBase)
                    {
                        ((SurfaceSeries3DBase)series).UpdatePaletteRange();
                    }
                    if (series is PointLineSeries3D)
                    {
                        (series as PointLineSeries3D).m_bShouldRecreate2DPoints = true;
                    }
                }
                bMakePointline2DOperations = true;
            }
            // An order-change flag moves the annotation within the list, with param passed on; any
            // other annotation change just frees that annotation's draw data.
            if (relayer is Annotation3D)
            {
                var annotation3D = (Annotation3D)relayer;
                if ((flags & (uint)ChildPropertyChangedFlags.ShouldChangeAnnotationOrder) == (uint)ChildPropertyChangedFlags.ShouldChangeAnnotationOrder)
                {
                    ChangeAnnotationOrder(annotation3D, param, this);
                }
                else
                {
                    annotation3D.FreeDrawData(FreeDrawDataReason.None);
                }
            }
            // UpdateViewItemCount is called only when a visible legend box exists, because of the
            // short-circuit. The legend icons are freed when it returns true.
            if (null != m_legendBox3D && m_legendBox3D.m_bVisible && UpdateViewItemCount())
            {
                FreeAllLegendBoxIconData();
            }

            if ((flags & (uint)ChildPropertyChangedFlags.ShouldFreeIconData) == (uint)ChildPropertyChangedFlags.ShouldFreeIconData)
            {
                FreeAllLegendBoxIconData();
            }


            // After a camera change the cached camera target point is cleared, sorting is marked
            // dirty, and CameraViewChanged is raised through the chart with the camera, this view
            // and the owner.
            if (relayer is Camera3D)
            {
                m_ddCamTargetPoint = null;
                m_bSortingDirty = true;
                if (CameraViewChanged != null)
                {
                    m_chart.RaiseEvent(CameraViewChanged, new object[] { m_camera, this, m_owner });
                }

            }
            // After a dimension change the same caches are cleared, and DimensionsChanged is
            // raised with the new width, height and depth.
            if (source == m_dimensions)
            {
                m_ddCamTargetPoint = null;
                m_bSortingDirty = true;
                if (DimensionsChanged != null)
                {
                    m_chart.RaiseEvent(DimensionsChanged, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_owner });
                }
            }

            if (bMakePointline2DOperations)
            {
                // A null series list is replaced by an empty sequence, so the loop simply does
                // nothing.
                foreach (PointLineSeries3D series in (IEnumerable<PointLineSeries3D>)m_listPointLineSeries3D ?? EmptyList<PointLineSeries3D>.Value)
                {
                    series.m_bShouldRecreate2DPoints = true;
                }
            }
            // This view is passed as the relayer, so the base class sees the change as coming from
            // this view.
            base.ChildPropertyChanged(this, source, flags, param);
        }
        /// <summary>
        /// The reason is stored in a field that the parameterless overload hands to annotations and
        /// the data cursor. It stays stored for later parameterless calls until the next call of
        /// this overload.
        /// </summary>
        internal void FreeDrawData(FreeDrawDataReason reason)
        {
            m_freeDrawDataReason = reason;
            FreeDrawData();

        }
        /// <summary>
        /// Frees the renderer data (data items) of this view.
        /// If the value of DrawData is != null before calling this, then Dispose or UnregisterOnGraphicsContextChanged
        /// will be called to make sure there are no leaks.
        /// </summary>
        internal override void FreeDrawData()
        {
            // Frees every renderer item owned by the view, then lets the base class free its own.
            if (null != m_legendBox3D)
            {
                m_legendBox3D.FreeDrawData();
            }
            FreeAxesDrawData();
            FreeAllWallsDrawData();
            FreeAllLegendBoxIconData();
            PendingFreeLegendBoxIconData();
            FreeMeshModelDrawData();
            FreeAllSeriesDrawData(false);
            FreePolygonDrawData();
            FreeRectangleDrawData();
            FreeAnnotationsDrawData(m_freeDrawDataReason);
            if (null != m_frameBoxObject)
            {
                m_frameBoxObject.FreeDrawData();
            }
            // The zoom box and its edge are disposed and set to null, so they are created again
            // when next needed.
            if (null != m_ddZoomBox)
            {
                m_ddZoomBox.Dispose();
                m_ddZoomBox = null;
            }
            if (null != m_ddZoomBoxEdge)
            {
                m_ddZoomBoxEdge.Dispose();
                m_ddZoomBoxEdge = null;
            }
            if (null != m_dataCursor)
            {
                m_dataCursor.FreeDrawData(m_freeDrawDataReason);
            }
            base.FreeDrawData();
        }

        /// <summary>
        /// Frees only the polygons bound to the given axis. Null entries are skipped. A polygon
        /// with an unset axis first gets its owners set, so the comparison sees its current axes.
        /// </summary>
        private void FreePolygonDrawDataOfAxis3D(Axis3DBase axis3DBase)
        {
            if (null != m_listPolygons)
            {
                foreach (Polygon3D polygon3D in m_listPolygons)
                {
                    if (null != polygon3D)
                    {
                        if (null == polygon3D.m_xAxis || null == polygon3D.m_yAxis || null == polygon3D.m_zAxis)
                            polygon3D.SetSubNodeOwners(this);

                        if (polygon3D.m_xAxis == axis3DBase || polygon3D.m_yAxis == axis3DBase || polygon3D.m_zAxis == axis3DBase)
                        {
                            polygon3D.FreeDrawData();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same rule for mesh models: only meshes using the given axis are freed, after unset axes
        /// are filled in from this view.
        /// </summary>
        private void FreeMeshModelDrawDataOfAxis3D(Axis3DBase axis3DBase)
        {
            if (null != m_listMeshModels)
            {
                foreach (MeshModel mesh in m_listMeshModels)
                {
                    if (mesh != null)
                    {

                        if (null == mesh.m_xAxis || null == mesh.m_yAxis || null == mesh.m_zAxis)
                            mesh.SetSubNodeOwners(this);

                        if (mesh.m_xAxis == axis3DBase || mesh.m_yAxis == axis3DBase || mesh.m_zAxis == axis3DBase)
                        {


                            mesh.FreeDrawData();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rule for volume models: only volumes using the given axis are freed, after unset
        /// axes are filled in from this view.
        /// </summary>
        private void FreeVolumeModelDrawDataOfAxis3D(Axis3DBase axis3DBase)
        {
            if (null != m_listVolumeModels)
            {
                foreach (VolumeModel volume in m_listVolumeModels)
                {
                    if (null != volume)
                    {
                        if (null == volume.m_xAxis || null == volume.m_yAxis || null == volume.m_zAxis)
                            volume.SetSubNodeOwners(this);

                        if (volume.m_xAxis == axis3DBase || volume.m_yAxis == axis3DBase || volume.m_zAxis == axis3DBase)
                        {
                            volume.FreeDrawData();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Frees the DrawData and font objects used by 3D axes.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
            FreeAxisDrawData(m_XAxisPrimary3D);
            FreeAxisDrawData(m_XAxisSecondary3D);
            FreeAxisDrawData(m_YAxisPrimary3D);
            FreeAxisDrawData(m_YAxisSecondary3D);
            FreeAxisDrawData(m_ZAxisPrimary3D);
            FreeAxisDrawData(m_ZAxisSecondary3D);

            // Axis data changes the value-to-world mapping. The MinValue sentinel makes the next
            // MovePoint call see a new start point and rebuild its drag setup.
            m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        }

        /// <summary>
        /// Missing axes are skipped.
        /// </summary>
        private void FreeAxisDrawData(Axis3DBase axis)
        {
            if (null != axis)
            {
                axis.FreeDrawData();
            }
        }

        /// <summary>
        /// Frees the DrawData and font objects used by 3D walls.
        /// </summary>
        internal void FreeAllWallsDrawData()
        {
            // Each missing wall is skipped.
            if (null != m_wallBack)
            {
                m_wallBack.FreeDrawData();
            }
            if (null != m_wallFront)
            {
                m_wallFront.FreeDrawData();
            }
            if (null != m_wallLeft)
            {
                m_wallLeft.FreeDrawData();
            }
            if (null != m_wallRight)
            {
                m_wallRight.FreeDrawData();
            }
            if (null != m_wallTop)
            {
                m_wallTop.FreeDrawData();
            }
            if (null != m_wallBottom)
            {
                m_wallBottom.FreeDrawData();
            }
            // The move-point setup is reset here too, so MovePoint rebuilds it on its next call.
            m_movePointLast = new PointDouble3D(double.MinValue ,double.MinValue ,double.MinValue);
        }

        /// <summary>
        /// Returns a new list on each call with the existing walls in the order back, front,
        /// bottom, top, left, right; walls that are null are left out.
        /// </summary>
        public System.Collections.Generic.List<WallBase> GetWalls()
        {
            System.Collections.Generic.List<WallBase> result = new System.Collections.Generic.List<WallBase>();
            if (null != m_wallBack)
            {
                result.Add(m_wallBack);
            }
            if (null != m_wallFront)
            {
                result.Add(m_wallFront);
            }
            if (null != m_wallBottom)
            {
                result.Add(m_wallBottom);
            }
            if (null != m_wallTop)
            {
                result.Add(m_wallTop);
            }
            if (null != m_wallLeft)
            {
                result.Add(m_wallLeft);
            }
            if (null != m_wallRight)
            {
                result.Add(m_wallRight);
            }
            return result;
        }

        [Description("Finds out if the given position is over graph area")]
        public bool IsPositionOverGraphArea(int x,  int y,  bool useDIP = false)
        {
            // Coordinates are taken as pixels unless useDIP is true, in which case they are first
            // converted from device independent pixels.
            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }

            return PositionOverGraph(new CoordXY(x, y));
        }

        protected override bool PositionOverGraph( CoordXY coord)
        {
            // The coordinate is rounded to an integer pixel before the margin test.
            PointInt point = (new Double2(coord.X, coord.Y)).ToPointInt(RoundingType.Direct);
            int iX = point.X;
            int iY = point.Y;

            // Positions outside the client area minus the margins are rejected without any ray
            // casting; the edges themselves count as inside.
            if (m_iMarginLeft > iX || iX > m_chart.m_iClientSizeW - m_iMarginRight ||
                m_iMarginTop > iY || iY > m_chart.m_iClientSizeH - m_iMarginBottom)
            {
                return false;
            }
            // A pick ray is cast from the camera through the pixel and tested against three
            // planes. A hit counts only when it lies within the box's half-extents on both axes of
            // that plane; for example, width 100 allows X from -50 to 50.
            SharpDX.Ray boxPickRay = ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(iX, iY));
            SharpDX.Vector3 pointOverChart;
            float fHalfWidth = (float)(m_dimensions.m_dWidth / 2);
            float fHalfHeight = (float)(m_dimensions.m_dHeight / 2);
            float fHalfDepth = (float)(m_dimensions.m_dDepth / 2);
            if (GetXYPlaneIntersectPoint(ref boxPickRay, out pointOverChart) && (-fHalfWidth <= pointOverChart.X && pointOverChart.X <= fHalfWidth)
                && (-fHalfHeight <= pointOverChart.Y && pointOverChart.Y <= fHalfHeight))
            {
                return true;
            }
            if (GetXZPlaneIntersectPoint(ref boxPickRay, out pointOverChart) && ((-fHalfWidth <= pointOverChart.X && pointOverChart.X <= fHalfWidth)
                && (-fHalfDepth <= pointOverChart.Z && pointOverChart.Z <= fHalfDepth)))
            {
                return true;
            }
            if (GetYZPlaneIntersectPoint(ref boxPickRay, out pointOverChart) && (-fHalfHeight <= pointOverChart.Y && pointOverChart.Y <= fHalfHeight)
                && (-fHalfDepth <= pointOverChart.Z && pointOverChart.Z <= fHalfDepth))
            {
                return true;
            }
            return false;
        }

        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base class runs first; its state is then used to derive the moused flag passed
            // to every handler below.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // Handlers are tried in a fixed order. The first one that leaves its item in a
            // non-Unspecified interaction state gets stored in m_mousedObject and ends the method
            // with true.
            bool bChartIsMousedNow = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 point = m_chart.m_d2UserInteractiveDeviceEventCoord;
            // The event coordinates are truncated to integer pixels for the hit tests below.
            int iX = (int)point.X;
            int iY = (int)point.Y;

            //Check containers.
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bChartIsMousedNow, false);
                if (m_chart.m_title.m_interactionState != InteractionState.Unspecified)
                {
                    m_mousedObject.Item = m_chart.m_title;
                    return true;
                }

            }
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bChartIsMousedNow))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bChartIsMousedNow))
            {
                return true;
            }
            if (null != m_legendBox3D && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // Series titles and checkboxes are hit tested only inside the legend border. The
                // two pending state-change fields are cleared first, so only this click can set
                // them.
                if (iX >= m_legendBox3D.m_borderRect.X && iX <= m_legendBox3D.m_borderRect.Right && iY >= m_legendBox3D.m_borderRect.Y && iY <= m_legendBox3D.m_borderRect.Bottom)
                {
                    List<SeriesBase3D> collection = GetAll3DSeries();
                    m_legendBox3D.m_seriesTitleMouseStateChanged = null;
                    m_legendBox3D.m_seriesVisibleStateChanged = null;

                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D series3D in collection)
                        {
                            if (series3D.HandleButtonDownOrClickCheckBoxAndTitle(iX, iY, m_legendBox3D, this))
                            { return true; }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D series3D in collection)
                        {
                            if (series3D.HandleButtonDownOrClickTitleText(iX, iY, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }
                // The legend scroll bars and the legend box itself are still tried when the click
                // falls outside the border rectangle.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, bChartIsMousedNow))
                {
                    return true;
                }
                m_legendBox3D.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bChartIsMousedNow, false);
                if (m_legendBox3D.m_interactionState != InteractionState.Unspecified)
                {
                    m_mousedObject.Item = m_legendBox3D;
                    return true;
                }
            }
            // Annotations are tried from the end of the list, so later entries win over earlier
            // ones at the same spot.
            for (int i = m_listAnnotations.Count - 1; i >= 0; --i)
            {
                Annotation3D annotation3D = m_listAnnotations[i];

                annotation3D.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bChartIsMousedNow, false);
                if (annotation3D.m_interactionState != InteractionState.Unspecified)
                {
                    m_mousedObject.Item = annotation3D;

                    // Selecting an annotation deselects every other one and frees its draw data.
                    // The view reports a change, with flags 0, only when something was actually
                    // deselected.
                    if (annotation3D.m_bSelected)
                    {
                        bool otherWasAlsoSelected = false;
                        foreach (Annotation3D other in m_listAnnotations)
                        {
                            if (other != annotation3D && other.m_bSelected)
                            {
                                other.m_bSelected = false;
                                other.FreeDrawData(FreeDrawDataReason.None);
                                otherWasAlsoSelected = true;
                            }
                        }
                        if (otherWasAlsoSelected)
                        {
                            ChildPropertyChanged(this, this, 0, "");
                        }
                    }
                    return true;
                }
            }

            // Axis titles are tried before the 3D pick, so a title over a wall or series takes the
            // click.
            foreach (AxisTitle3D title in GetAxisTitlesForMouseInteraction(null))
            {
                title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bChartIsMousedNow, false);
                if (title.m_interactionState != InteractionState.Unspecified)
                {
                    m_mousedObject.Item = title;
                    return true;
                }
            }
            // The pick ray is kept in m_pickRay. DetectNearestObjectAtMousePosition returns the
            // nearest hit object, which is then given the same ray with an IsOver status.
            m_pickRay = ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(iX, iY));
            UserInteractiveObject userInteractiveObject = DetectNearestObjectAtMousePosition(eventArguments, m_pickRay) as UserInteractiveObject;
            if (null != userInteractiveObject)
            {
                if (userInteractiveObject is Axis3DBase)
                {
                    (userInteractiveObject as Axis3DBase).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (userInteractiveObject is WallBase)
                {
                    (userInteractiveObject as WallBase).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (userInteractiveObject is SeriesBase3D)
                {
                    (userInteractiveObject as SeriesBase3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (userInteractiveObject is MeshModel)
                {
                    (userInteractiveObject as MeshModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (userInteractiveObject is VolumeModel)
                {
                    (userInteractiveObject as VolumeModel).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (userInteractiveObject is Rectangle3D)
                {
                    (userInteractiveObject as Rectangle3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                else if (userInteractiveObject is Polygon3D)
                {
                    (userInteractiveObject as Polygon3D).InteractiveObjectStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }
                // An object that was hit but left its state Unspecified did not take the click, so
                // the method returns false.
                if (userInteractiveObject.m_interactionState != InteractionState.Unspecified)
                {
                    m_mousedObject.Item = userInteractiveObject;
                    return true;
                }
            }
            return false;
        }
    }
}

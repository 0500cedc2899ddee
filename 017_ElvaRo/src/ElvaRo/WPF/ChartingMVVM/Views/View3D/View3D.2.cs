/*
 * Manages the 3D chart view's owned objects and builds the combined lists other code iterates. The
 * axis, wall and option setters attach each object to this view through SetParentObject; a null
 * axis or option is replaced by a default, while walls and the legend may stay null. Axis changes
 * then rescale every series and invalidate data ranges, and wall changes mark the wall bundles
 * dirty. Query methods build fresh lists from the member collections each time, and
 * GetOrderedSeries fixes the series order the other methods use. Invalidation methods free draw
 * data per object type, and Dispose releases everything before nulling the fields.
 */
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using SharpDX;
using GDI = System.Drawing;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view. This is the main 3D view class that shows axes, series, walls, annotations and so on.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region protected override - View3DBase

        /// <summary>
        /// Free managed and unmanaged internal resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned child objects are disposed only when disposing is true; DisposeViewResources,
            // the field nulling and the base call run on both paths.
            if (disposing)
            {
                // Series are reached through the temporary combined list from GetOrderedSeries,
                // not through each series collection one by one; what this releases depends on
                // OrderedList.Dispose.
                GetOrderedSeries().Dispose();

                // Every owned field is null-checked first, because setters such as SetLegendBox3D
                // and the wall setters accept null and can leave a field empty.
                if (null != m_listMeshModels)
                {
                    m_listMeshModels.Dispose();
                }

                if (null != m_listVolumeModels)
                {
                    m_listVolumeModels.Dispose();
                }

                if (null != m_listAnnotations)
                {
                    m_listAnnotations.Dispose();
                }

                if (null != m_listBarSeries3D)
                {
                    m_listBarSeries3D.Dispose();
                }

                if (null != m_listRectangles)
                {
                    m_listRectangles.Dispose();
                }

                if (null != m_listPolygons)
                {
                    m_listPolygons.Dispose();
                }

                if (null != m_XAxisPrimary3D)
                {
                    m_XAxisPrimary3D.Dispose();
                }

                if (null != m_XAxisSecondary3D)
                {
                    m_XAxisSecondary3D.Dispose();
                }

                if (null != m_YAxisPrimary3D)
                {
                    m_YAxisPrimary3D.Dispose();
                }

                if (null != m_YAxisSecondary3D)
                {
                    m_YAxisSecondary3D.Dispose();
                }

                if (null != m_ZAxisPrimary3D)
                {
                    m_ZAxisPrimary3D.Dispose();
                }

                if (null != m_ZAxisSecondary3D)
                {
                    m_ZAxisSecondary3D.Dispose();
                }

                if (null != m_legendBox3D)
                {
                    m_legendBox3D.Dispose();
                }

                if (null != m_barViewOptions)
                {
                    m_barViewOptions.Dispose();
                }

                if (null != m_orientationArrowsOptions)
                {
                    m_orientationArrowsOptions.Dispose();
                }

                if (null != m_wallBack)
                {
                    m_wallBack.Dispose();
                }

                if (null != m_wallBottom)
                {
                    m_wallBottom.Dispose();
                }

                if (null != m_wallFront)
                {
                    m_wallFront.Dispose();
                }

                if (null != m_wallLeft)
                {
                    m_wallLeft.Dispose();
                }

                if (null != m_wallRight)
                {
                    m_wallRight.Dispose();
                }

                if (null != m_wallTop)
                {
                    m_wallTop.Dispose();
                }

                if (null != m_zoomPanOptions)
                {
                    m_zoomPanOptions.Dispose();
                }

                if (null != m_ChartSurface)
                {
                    m_ChartSurface.Dispose();
                }

                // The wall bundles use DisposeAllAndClear, which disposes their members and
                // empties the lists, rather than a plain Dispose.
                if (null != m_classicWalls)
                {
                    m_classicWalls.DisposeAllAndClear();
                }

                if (null != m_transparentWalls)
                {
                    m_transparentWalls.DisposeAllAndClear();
                }

                if (null != m_dataCursor)
                {
                    m_dataCursor.Dispose();
                }
            }

            // The disposing flag is passed on so the view-level resources can also tell the
            // explicit path from the finalizer path.
            DisposeViewResources(disposing);

            // Fields are nulled after release so a later access finds null, which the null checks
            // in this class treat as absent, instead of a disposed object.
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
            m_transparentWalls = null;
            m_classicWalls = null;
            m_ChartSurface = null;
            m_frameBoxInt = null;
            m_dataCursor = null;

            // The base class is disposed last, after every object this class owns has been
            // released.
            base.Dispose(disposing);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Replaces the primary X axis. The old axis is disposed only when a different object
        /// replaces it, so assigning the same instance again keeps it usable. A non-null axis is
        /// attached to this view; null calls BuildDefaultAxisXPrimary instead. All series are then
        /// rescaled and data ranges invalidated, because the scale each series uses depends on the
        /// axes.
        /// </summary>
        private void SetPrimaryAxisX(AxisX3D xhamp)
        {
            if (null != m_XAxisPrimary3D && m_XAxisPrimary3D != xhamp)
            {
                m_XAxisPrimary3D.Dispose();
            }
            
            m_XAxisPrimary3D = xhamp;

            if (null != m_XAxisPrimary3D)
            {
                m_XAxisPrimary3D.SetParentObject(this);
            }
            else
            {
                BuildDefaultAxisXPrimary();
            }
            
            UpdateScaleForAll3DSeries();
            InvalidateSeriesDataRanges();
        }
        /// <summary>
        /// Same replace, attach or default, then rescale sequence as SetPrimaryAxisX, applied to
        /// the secondary X axis.
        /// </summary>
        private void SetSecondaryAxisX(AxisX3D xhamp)
        {
            if (null != m_XAxisSecondary3D && m_XAxisSecondary3D != xhamp)
            {
                m_XAxisSecondary3D.Dispose();
            }
            
            m_XAxisSecondary3D = xhamp;

            if (null != m_XAxisSecondary3D)
            {
                m_XAxisSecondary3D.SetParentObject(this);
            }
            else
            {
                BuildDefaultAxisXSecondary();
            }

            UpdateScaleForAll3DSeries();
            InvalidateSeriesDataRanges();
        }
        /// <summary>
        /// Same sequence for the primary Y axis; a null argument calls BuildDefaultAxisYPrimary.
        /// </summary>
        private void SetPrimaryAxisY(AxisY3D xhamp)
        {
            if (null != m_YAxisPrimary3D && m_YAxisPrimary3D != xhamp)
            {
                m_YAxisPrimary3D.Dispose();
            }
            
            m_YAxisPrimary3D = xhamp;

            if (null != m_YAxisPrimary3D)
            {
                m_YAxisPrimary3D.SetParentObject(this);
            }
            else
            {
                BuildDefaultAxisYPrimary();
            }
            
            UpdateScaleForAll3DSeries();
            InvalidateSeriesDataRanges();
        }
        /// <summary>
        /// Same sequence for the secondary Y axis; a null argument calls
        /// BuildDefaultAxisYSecondary.
        /// </summary>
        private void SetSecondaryAxisY(AxisY3D xhamp)
        {
            if (null != m_YAxisSecondary3D && m_YAxisSecondary3D != xhamp)
            {
                m_YAxisSecondary3D.Dispose();
            }
            
            m_YAxisSecondary3D = xhamp;

            if (null != m_YAxisSecondary3D)
            {
                m_YAxisSecondary3D.SetParentObject(this);
            }
            else
            {
                BuildDefaultAxisYSecondary();
            }

            UpdateScaleForAll3DSeries();
            InvalidateSeriesDataRanges();
        }
        /// <summary>
        /// Same sequence for the primary Z axis; a null argument calls BuildDefaultAxisZPrimary.
        /// </summary>
        private void SetPrimaryAxisZ(AxisZ3D xhamp)
        {
            if (null != m_ZAxisPrimary3D && m_ZAxisPrimary3D != xhamp)
            {
                m_ZAxisPrimary3D.Dispose();
            }
            
            m_ZAxisPrimary3D = xhamp;

            if (null != m_ZAxisPrimary3D)
            {
                m_ZAxisPrimary3D.SetParentObject(this);
            }
            else
            {
                BuildDefaultAxisZPrimary();
            }
            
            UpdateScaleForAll3DSeries();
            InvalidateSeriesDataRanges();
        }
        /// <summary>
        /// Same sequence for the secondary Z axis; a null argument calls
        /// BuildDefaultAxisZSecondary.
        /// </summary>
        private void SetSecondaryAxisZ(AxisZ3D xhamp)
        {
            if (null != m_ZAxisSecondary3D && m_ZAxisSecondary3D != xhamp)
            {
                m_ZAxisSecondary3D.Dispose();
            }
            
            m_ZAxisSecondary3D = xhamp;

            if (null != m_ZAxisSecondary3D)
            {
                m_ZAxisSecondary3D.SetParentObject(this);
            }
            else
            {
                BuildDefaultAxisZSecondary();
            }
            
            UpdateScaleForAll3DSeries();
            InvalidateSeriesDataRanges();
        }
        /// <summary>
        /// Walks the list from GetAll3DSeries, which is rebuilt on each call, so series added since
        /// the last call are included and the order follows GetOrderedSeries.
        /// </summary>
        private void UpdateScaleForAll3DSeries()
        {
            foreach (SeriesBase3D ser in GetAll3DSeries())
            {
                ser.UpdateScale();
            }
        }
        /// <summary>
        /// Unlike the axis setters, the wall setters do not dispose the previous wall. A non-null
        /// wall gets its type and an outward unit normal; for the left wall this is (-1, 0, 0). The
        /// dirty flag is set even for null so the wall bundles are rebuilt without that wall.
        /// </summary>
        private void SetWallLeft(WallYZ xhamp)
        {
            m_wallLeft = xhamp;
            if (null != m_wallLeft)
            {
                m_wallLeft.m_wallType = WallType.Left;
                m_wallLeft.m_normalVector.X = -1.0f;
                m_wallLeft.m_normalVector.Y = 0.0f;
                m_wallLeft.m_normalVector.Z = 0.0f;
                m_wallLeft.SetParentObject(this);
            }
            m_bWallBundlesDirty = true;
        }
        /// <summary>
        /// The right wall faces +X with normal (1, 0, 0), the mirror of the left wall.
        /// </summary>
        private void SetWallRight(WallYZ xhamp)
        {
            m_wallRight = xhamp;
            if (null != m_wallRight)
            {
                m_wallRight.m_wallType = WallType.Right;
                m_wallRight.m_normalVector.X = 1.0f;
                m_wallRight.m_normalVector.Y = 0.0f;
                m_wallRight.m_normalVector.Z = 0.0f;
                m_wallRight.SetParentObject(this);
            }
            m_bWallBundlesDirty = true;
        }
        /// <summary>
        /// The back wall gets normal (0, 0, 1), so +Z points toward the back of the box.
        /// </summary>
        private void SetWallBack(WallXY xhamp)
        {
            m_wallBack = xhamp;
            if (null != m_wallBack)
            {
                m_wallBack.m_wallType = WallType.Back;
                m_wallBack.m_normalVector.X = 0.0f;
                m_wallBack.m_normalVector.Y = 0.0f;
                m_wallBack.m_normalVector.Z = 1.0f;
                m_wallBack.SetParentObject(this);
            }
            m_bWallBundlesDirty = true;
        }
        /// <summary>
        /// The front wall gets normal (0, 0, -1), opposite to the back wall.
        /// </summary>
        private void SetWallFront(WallXY xhamp)
        {
            m_wallFront = xhamp;
            if (null != m_wallFront)
            {
                m_wallFront.m_wallType = WallType.Front;
                m_wallFront.m_normalVector.X = 0.0f;
                m_wallFront.m_normalVector.Y = 0.0f;
                m_wallFront.m_normalVector.Z = -1.0f;
                m_wallFront.SetParentObject(this);
            }
            m_bWallBundlesDirty = true;
        }
        /// <summary>
        /// The bottom wall gets normal (0, -1, 0).
        /// </summary>
        private void SetWallBottom(WallXZ xhamp)
        {
            m_wallBottom = xhamp;
            if (null != m_wallBottom)
            {
                m_wallBottom.m_wallType = WallType.Bottom;
                m_wallBottom.m_normalVector.X = 0.0f;
                m_wallBottom.m_normalVector.Y = -1.0f;
                m_wallBottom.m_normalVector.Z = 0.0f;
                m_wallBottom.SetParentObject(this);
            }
            m_bWallBundlesDirty = true;
        }
        /// <summary>
        /// The top wall gets normal (0, 1, 0), opposite to the bottom wall.
        /// </summary>
        private void SetWallTop(WallXZ xhamp)
        {
            m_wallTop = xhamp;
            if (null != m_wallTop)
            {
                m_wallTop.m_wallType = WallType.Top;
                m_wallTop.m_normalVector.X = 0.0f;
                m_wallTop.m_normalVector.Y = 1.0f;
                m_wallTop.m_normalVector.Z = 0.0f;
                m_wallTop.SetParentObject(this);
            }
            m_bWallBundlesDirty = true;
        }

        /// <summary>
        /// Does not dispose the previous options object; null calls BuildDefaultBarViewOptions
        /// instead of leaving the field empty.
        /// </summary>
        private void SetBarViewOptions(BarViewOptions3D xhamp)
        {
            m_barViewOptions = xhamp;
            if (null != m_barViewOptions)
            {
                m_barViewOptions.SetParentObject(this);
            }
            else
            {
                BuildDefaultBarViewOptions();
            }
        }
        /// <summary>
        /// Same pattern as SetBarViewOptions: attach when non-null, otherwise call
        /// BuildDefaultOrientationArrowsOptions.
        /// </summary>
        private void SetOrientationArrowsOptions(OrientationArrowsOptions3D xhamp)
        {
            m_orientationArrowsOptions = xhamp;
            if (null != m_orientationArrowsOptions)
            {
                m_orientationArrowsOptions.SetParentObject(this);
            }
            else
            {
                BuildDefaultOrientationArrowsOptions();
            }
        }
        /// <summary>
        /// Returns early when the same non-null legend is set again, so it is not disposed and then
        /// reattached. Otherwise the current legend is disposed even when the new value is null.
        /// Null leaves the field null, and no default is built.
        /// </summary>
        private void SetLegendBox3D(LegendBox3D xhamp)
        {
            if (m_legendBox3D == xhamp && null != xhamp)
            {
                return;
            }

            if (null != m_legendBox3D)
            {
                m_legendBox3D.Dispose();
            }
            m_legendBox3D = xhamp;
            if (null != m_legendBox3D)
            {
                m_legendBox3D.SetParentObject(this);
            }
        }
        /// <summary>
        /// Same pattern as SetBarViewOptions; null calls BuildDefaultZoomPanOptions.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptions3D xhamp)
        {
            m_zoomPanOptions = xhamp;
            if (null != m_zoomPanOptions)
            {
                m_zoomPanOptions.SetParentObject(this);
            }
            else
            {
                BuildDefaultZoomPanOptions();
            }
        }

        #endregion

        #region internal

        /// <summary>
        /// Extends the base corner points with points from visible axes, visible walls, the frame
        /// box when it draws all edges, and visible data objects. The list is passed by ref to each
        /// CalculateVisibilityRelev so every object appends to the same list.
        /// </summary>
        internal override List<SharpDX.Vector3> GetViewCornerPoints()
        {
            List<SharpDX.Vector3> points = base.GetViewCornerPoints();

            foreach (Axis3DBase axis in GetAxes())
            {
                if (axis.Visible)
                {
                    // Each visible axis adds the corners of its assembly, so labels and ticks
                    // outside the data box are counted.
                    foreach (SharpDX.Vector3 p in (axis as Axis3DBase).AxisAssemblyInfo.GetCorners())
                    {
                        points.Add(p);
                    }
                }
            }

            foreach (WallBase wa in GetWalls())
            {
                if (wa.m_bVisible)
                {
                    wa.CalculateVisibilityRelev(ref points);
                }
            }

            // With the AllEdges style, the box from the origin to the view dimensions adds its
            // corners. For example, width 100, height 50 and depth 80 give a box from (0,0,0) to
            // (100,50,80). Each corner is converted from PointFloat3D to SharpDX.Vector3.
            if (m_frameBoxInt.myFrameBoxStyle == FrameBox.FrameBoxStyle.AllEdges)
            {
                SizeFloat3D end = new ElvaRo.RenderingDefinitions.SizeFloat3D(
                    (float)m_dimensions.m_dWidth,
                    (float)m_dimensions.m_dHeight, 
                    (float)m_dimensions.m_dDepth);
                BoxGeometry aBox = new BoxGeometry(new PointFloat3D(), end);
                ElvaRo.RenderingDefinitions.PointFloat3D[] aPoints = aBox.CornerPoints;
                for (int n = 0; n < aPoints.Length; n++)
                {
                    points.Add(new SharpDX.Vector3(aPoints[n].X, aPoints[n].Y, aPoints[n].Z));
                }
            }


            // When m_bClipDrawingOnAxesRange is true, no series, rectangle, polygon, mesh or
            // volume adds points, since their drawing is clipped to the axis range.
            foreach (SeriesBase3D ser in GetAll3DSeries())
            {
                if (ser.m_bVisible && false == m_bClipDrawingOnAxesRange)
                {
                    // The cast binds the call to the method as declared on PointLineSeries3D,
                    // which matters if that type declares its own version that does not override
                    // the base one.
                    if (ser is PointLineSeries3D)
                    {
                        (ser as PointLineSeries3D).CalculateVisibilityRelev(ref points);
                    }
                    else
                    {
                        ser.CalculateVisibilityRelev(ref points);
                    }
                }
            }

            if (m_listRectangles != null)
            {
                foreach (Rectangle3D ser in m_listRectangles)
                {
                    if (ser.m_bVisible && false == m_bClipDrawingOnAxesRange)
                    {
                        ser.CalculateVisibilityRelev(ref points);
                    }
                }
            }

            if (m_listPolygons != null)
            {
                foreach (Polygon3D ser in m_listPolygons)
                {
                    if (ser.m_bVisible && false == m_bClipDrawingOnAxesRange)
                    {
                        ser.CalculateVisibilityRelev(ref points);
                    }
                }
            }

            if (m_listMeshModels != null)
            {
                foreach (MeshModel ser in m_listMeshModels)
                {
                    if (ser.m_bVisible && false == m_bClipDrawingOnAxesRange)
                    {
                        ser.CalculateVisibilityRelev(ref points);
                    }
                }
            }
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel ser in m_listVolumeModels)
                {
                    if (ser.m_bVisible && false == m_bClipDrawingOnAxesRange)
                    {
                        ser.CalculateVisibilityRelev(ref points);
                    }
                }
            }
            // The returned list is the base list, extended in place.
            return points;
        }

        #endregion

        #region methods

        /// <summary>
        /// Get all axes.
        /// </summary>
        /// <returns></returns>
        public List<Axis3DBase> GetAxes()
        {
            // The axes come in a fixed order: X primary, X secondary, Y primary, Y secondary, Z
            // primary, Z secondary. The fields are taken as they are, so a null field gives a null
            // entry.
            return new List<Axis3DBase>() { (Axis3DBase)m_XAxisPrimary3D, (Axis3DBase)m_XAxisSecondary3D, (Axis3DBase)m_YAxisPrimary3D, (Axis3DBase)m_YAxisSecondary3D, (Axis3DBase)m_ZAxisPrimary3D, (Axis3DBase)m_ZAxisSecondary3D };
        }
        /// <summary>
        /// Collects polygons, then rectangles, then mesh models, skipping null lists; volume models
        /// and series are not included.
        /// </summary>
        internal List<UserInteractiveObject> GetAllUserInteractiveObjects()
        {
            List<UserInteractiveObject> ret = new List<UserInteractiveObject>();
            if (null != m_listPolygons)
            {
                foreach (Polygon3D p in m_listPolygons)
                {
                    ret.Add(p);
                }
            }
            if (null != m_listRectangles)
            {
                foreach (Rectangle3D r in m_listRectangles)
                {
                    ret.Add(r);
                }
            }
            if (null != m_listMeshModels)
            {
                foreach (MeshModel r in m_listMeshModels)
                {
                    ret.Add(r);
                }
            }
            return ret;
        }



        /// <summary>
        /// Combined order: triangle surface grids, triangle surface meshes, waterfalls,
        /// point-lines, rectangle surface grids, rectangle surface meshes, bars. For example, a
        /// grid list with one Triangle and one Rectangle series puts the Triangle first and the
        /// Rectangle after every point-line series. Only grid and mesh series whose m_surfaceType
        /// is Triangle or Rectangle are taken.
        /// </summary>
        internal OrderedList<SeriesBase3D> GetOrderedSeries()
        {
            //Order series so that computations are kept to minimum.
            OrderedList<SeriesBase3D> orderedSeries = new OrderedList<SeriesBase3D>();
            // A null source list passes null to AddRange, so how a missing list is handled is up
            // to OrderedList.AddRange.
            orderedSeries.AddRange(((m_listSurfaceGridSeries3D != null) ?
                m_listSurfaceGridSeries3D.FindAll(c => c.m_surfaceType == SurfaceGridSeries3D.SurfaceType.Triangle) : null));
            orderedSeries.AddRange(((m_listSurfaceMeshSeries3D != null) ?
                m_listSurfaceMeshSeries3D.FindAll(c => c.m_surfaceType == SurfaceMeshSeries3D.SurfaceType.Triangle) : null));
            orderedSeries.AddRange(((m_listWaterfallSeries3D != null) ?
                m_listWaterfallSeries3D : null));
            orderedSeries.AddRange(m_listPointLineSeries3D);
            orderedSeries.AddRange(((m_listSurfaceGridSeries3D != null) ?
                m_listSurfaceGridSeries3D.FindAll(c => c.m_surfaceType == SurfaceGridSeries3D.SurfaceType.Rectangle) : null));
            orderedSeries.AddRange(((m_listSurfaceMeshSeries3D != null) ?
                m_listSurfaceMeshSeries3D.FindAll(c => c.m_surfaceType == SurfaceMeshSeries3D.SurfaceType.Rectangle) : null));
            orderedSeries.AddRange(m_listBarSeries3D);

            return orderedSeries;
        }

        /// <summary>
        /// Gets all 3D series in current view. 
        /// Will include all series that a based on SeriesBase3D.
        /// </summary>    
        /// <returns>All 3D series in current view.</returns>
        public List<SeriesBase3D> GetAll3DSeries()
        {
            // Copies the ordered series into a plain list, then disposes the OrderedList through
            // using. The result keeps the GetOrderedSeries order, and each call allocates both
            // lists.
            using (OrderedList<SeriesBase3D> ordered = GetOrderedSeries())
            {
                List<SeriesBase3D> all3dSeries = new List<SeriesBase3D>();
                all3dSeries.AddRange(ordered);
                return all3dSeries;
            }
        }

        /// <summary>
        /// Gets all 3D series in current view, excluding PointLine and Bar series.
        /// </summary>
        /// <returns>List of all 3D series in current view, excluding PointLine and Bar series.</returns>
        public List<SeriesBase3D> GetAllBut3DSurfaceSeries()
        {
            // Returns point-line series followed by bar series; waterfall, grid and mesh series
            // are left out. Null lists are skipped.
            List<SeriesBase3D> retVal = new List<SeriesBase3D>();
            if (null != m_listPointLineSeries3D)
            {
                foreach (PointLineSeries3D ser in m_listPointLineSeries3D)
                {
                    retVal.Add(ser as SeriesBase3D);
                }
            }
            if (null != m_listBarSeries3D)
            {
                foreach (BarSeries3D ser in m_listBarSeries3D)
                {
                    retVal.Add(ser as SeriesBase3D);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns the field directly; after Dispose it is null.
        /// </summary>
        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        #endregion

        #region event

        /// <summary>
        /// Camera viewpoint has changed.
        /// </summary>
        [Description("Camera viewpoint has changed.")]
        public event CameraViewChangedHandler CameraViewChanged;

        /// <summary>
        /// Dimensions have changed.
        /// </summary>
        [Description("Dimensions have changed.")]
        public event DimensionsChangedHandler DimensionsChanged;

        #endregion

        #region get all 3D series

        /// <summary>
        /// Gets all 3D series that are based on SurfaceSeries3DBase.
        /// </summary>
        /// <returns>All 3D series that are based on SurfaceSeries3DBase.</returns>
        public List<SurfaceSeries3DBase> GetAll3DSurfaceSeries()
        {
            // Gathers waterfall, then surface grid, then surface mesh series, whatever their
            // m_surfaceType, unlike GetOrderedSeries, which filters grids and meshes by type.
            List<SurfaceSeries3DBase> retVal = new List<SurfaceSeries3DBase>();

            if (null != m_listWaterfallSeries3D)
            {
                foreach (WaterfallSeries3D ser in m_listWaterfallSeries3D)
                {
                    retVal.Add(ser as SurfaceSeries3DBase);
                }
            }

            if (null != m_listSurfaceGridSeries3D)
            {
                foreach (SurfaceGridSeries3D ser in m_listSurfaceGridSeries3D)
                {
                    retVal.Add(ser as SurfaceSeries3DBase);
                }
            }

            if (null != m_listSurfaceMeshSeries3D)
            {
                foreach (SurfaceMeshSeries3D ser in m_listSurfaceMeshSeries3D)
                {
                    retVal.Add(ser as SurfaceSeries3DBase);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds a new list, so changes to the returned list do not change m_listBarSeries3D. A
        /// null member list gives an empty result.
        /// </summary>
        internal List<BarSeries3D> GetAllBarSeries3D()
        {
            List<BarSeries3D> retVal = new List<BarSeries3D>();

            if (null != m_listBarSeries3D)
            {
                foreach (BarSeries3D ser in m_listBarSeries3D)
                {
                    retVal.Add(ser as BarSeries3D);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Copies m_listMeshModels into a new list; a null member list gives an empty list.
        /// </summary>
        internal List<MeshModel> GetAllMeshModel()
        {
            List<MeshModel> retVal = new List<MeshModel>();

            if (null != m_listMeshModels)
            {
                foreach (MeshModel ser in m_listMeshModels)
                {
                    retVal.Add(ser as MeshModel);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Copies m_listVolumeModels into a new list; a null member list gives an empty list.
        /// </summary>
        internal List<VolumeModel> GetAllVolumeModel()
        {
            List<VolumeModel> retVal = new List<VolumeModel>();

            if (null != m_listVolumeModels)
            {
                foreach (VolumeModel ser in m_listVolumeModels)
                {
                    retVal.Add(ser as VolumeModel);
                }
            }

            return retVal;
        }
        /// <summary>
        /// The base handles the margin change first; the visibility manager is refreshed only if it
        /// already exists.
        /// </summary>
        protected override void HandleMarginsChanged()
        {
            base.HandleMarginsChanged();

            if (null != m_visibilityManager)
            {
                UpdateViewVisibilityManager();
            }
        }
        /// <summary>
        /// Frees draw data on every series whatever bSkipDataSeries is; the flag only picks
        /// ViewOnly or Full for the chart surface invalidation. Mesh, volume, polygon and rectangle
        /// draw data are not freed here, but annotations are, through the InvalidateChartSurface
        /// override.
        /// </summary>
        internal override void InvalidateAll(bool bSkipDataSeries = false)
        {
            foreach (SeriesBase3D ser in GetAll3DSeries())
            {
                ser.FreeDrawData();
            }
            InvalidateChartSurface(bSkipDataSeries ? InvalidationType.ViewOnly : InvalidationType.Full);
        }
        /// <summary>
        /// Touches bar series only and does not invalidate the chart surface.
        /// </summary>
        internal void InvalidateBarSeriesDrawData()
        {
            foreach (BarSeries3D ser in GetAllBarSeries3D())
            {
                ser.FreeDrawData();
            }
        }

        /// <summary>
        /// Calls FreeDrawData on each mesh model; the *DrawDataOnly variants below call
        /// FreeDrawDataOnly instead.
        /// </summary>
        internal void InvalidateMeshModelDrawData()
        {
            if (null != m_listMeshModels)
            {
                foreach (MeshModel ser in m_listMeshModels)
                {
                    ser.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Calls FreeDrawData on each volume model; a null list is skipped.
        /// </summary>
        internal void InvalidateVolumeModelDrawData()
        {
            if (null != m_listVolumeModels)
            {
                foreach (VolumeModel ser in m_listVolumeModels)
                {
                    ser.FreeDrawData();
                }
            }
        }
        /// <summary>
        /// Same loop as InvalidateMeshModelDrawData, but calls FreeDrawDataOnly.
        /// </summary>
        internal void InvalidateMeshModelDrawDataOnly()
        {
            if (null != m_listMeshModels)
            {
                foreach (MeshModel ser in m_listMeshModels)
                {
                    ser.FreeDrawDataOnly();
                }
            }
        }
        /// <summary>
        /// Same loop as InvalidateVolumeModelDrawData, but calls FreeDrawDataOnly.
        /// </summary>
        internal void InvalidateVolumeModelDrawDataOnly()
        {
            if (null != m_listVolumeModels)
            {
                foreach (VolumeModel ser in m_listVolumeModels)
                {
                    ser.FreeDrawDataOnly();
                }
            }
        }

        /// <summary>
        /// Sets each object's invalidate flag to true only when its mode is OrderingTriangles and
        /// to false otherwise, so each call resets the flags for series, mesh models, polygons,
        /// rectangles and volume models.
        /// </summary>
        internal void InvalidateTransparencyRanderingModes()
        {
            foreach (SeriesBase3D ser in GetAll3DSeries())
            {
                ser.m_bInvalidateTransparencyRenderMode =
                    ser.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles ? true:false;
            }
            foreach (MeshModel model in m_listMeshModels)
            {
                model.m_bInvalidateTransparencyRenderMode =
                    model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles ? true : false;
            }
            foreach (Polygon3D model in m_listPolygons)
            {
                model.m_bInvalidateTransparencyRenderMode =
                    model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles ? true : false;
            }
            foreach (Rectangle3D model in m_listRectangles)
            {
                model.m_bInvalidateTransparencyRenderMode =
                    model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles ? true : false;
            }
            foreach (VolumeModel model in m_listVolumeModels)
            {
                model.m_bInvalidateTransparencyRenderMode =
                    model.m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles ? true : false;
            }
        }

        /// <summary>
        /// The legend-dirty state is forwarded to the series only; other objects are not told.
        /// </summary>
        internal override void IndicateLegendDirty()
        {
            foreach (SeriesBase3D ser in GetAll3DSeries())
            {
                ser.IndicateLegendDirty();
            }
        }

        internal void InvalidatePolygonDrawData()
        {
            if (null != m_listPolygons)
            {
                foreach (Polygon3D ser in m_listPolygons)
                {
                    ser.FreeDrawData();
                }
            }
        }

        internal void InvalidateRectangleDrawData()
        {
            if (null != m_listRectangles)
            {
                foreach (Rectangle3D ser in m_listRectangles)
                {
                    ser.FreeDrawData();
                }
            }
        }

        /// <summary>
        /// Collects series whose m_bIncludeInAutoFit is set, in this order: point-line, bar,
        /// surface grid, surface mesh, waterfall. The capacity of 10 is only an initial size hint.
        /// </summary>
        internal override List<SeriesBase3D> GetEnabledSeriesInAutoFit()
        {
            List<SeriesBase3D> seriesList = new List<SeriesBase3D>(10);

            if (null != m_listPointLineSeries3D)
            {
                foreach(PointLineSeries3D s in m_listPointLineSeries3D)
                {
                    if (s.m_bIncludeInAutoFit)
                    {
                        seriesList.Add(s);
                    }
                }
            }

            if(null != m_listBarSeries3D)
            {
                foreach(BarSeries3D s in m_listBarSeries3D)
                {
                    if (s.m_bIncludeInAutoFit)
                    {
                        seriesList.Add(s);
                    }
                }
            }

            foreach (SurfaceGridSeries3D s in m_listSurfaceGridSeries3D)
            {
                if (s.m_bIncludeInAutoFit)
                {
                    seriesList.Add(s);
                }
            }

            foreach (SurfaceMeshSeries3D s in m_listSurfaceMeshSeries3D)
            {
                if (s.m_bIncludeInAutoFit)
                {
                    seriesList.Add(s);
                }
            }

            foreach (WaterfallSeries3D s in m_listWaterfallSeries3D)
            {
                if (s.m_bIncludeInAutoFit)
                {
                    seriesList.Add(s);
                }
            }

            return seriesList;
        }

        /// <summary>
        /// After the base invalidation, each annotation frees its draw data with the same
        /// invalidation type.
        /// </summary>
        internal override void InvalidateChartSurface(InvalidationType invalidationType = InvalidationType.Default)
        {
            base.InvalidateChartSurface(invalidationType);

            if (null != m_listAnnotations)
            {
                foreach (Annotation3D a in m_listAnnotations)
                {
                    a.FreeDrawData(invalidationType);
                }
            }
        }
     
        /// <summary>
        /// Frees draw data on point-line series only; a null list is skipped.
        /// </summary>
        private void InvalidatePointlineSeriesDrawData()
        {
            if (null != m_listPointLineSeries3D)
            {
                foreach (PointLineSeries3D ser in m_listPointLineSeries3D)
                {
                    ser.FreeDrawData();
                }
            }
        }

        #endregion

    }
}

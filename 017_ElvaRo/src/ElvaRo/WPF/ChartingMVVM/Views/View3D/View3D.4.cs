/*
 * Moves a 3D point with the pointer, frees cached drawing data when parts of the 3D view change,
 * and tests and routes clicks for that view. MovePoint casts a screen ray (built by mtzip) onto a
 * plane through the start point. It caches that plane, its ray, its hit and the hit's axis values
 * in mtzbe, mtzbf, mtzbg, mtzbh, mtzbi and mtzbj, so repeated calls with the same start point
 * reuse them. mtvef and FreeDrawData3DWalls set mtzbe to double.MinValue, so the next MovePoint
 * rebuilds that cache. muegl frees draw data for whatever a change notification names and then
 * forwards it to the base class. DeviceButtonClicked offers a click to one candidate after another
 * and stops at the first that consumes it.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Titles;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using SharpDX;
using SharpDX.Direct3D;
using SharpDX.Direct3D9;
using DXBuffer = SharpDX.Direct3D9.Buffer;
using DXMatrix = SharpDX.Matrix;
using DXFont = SharpDX.Direct3D9.Font;
using DXPlane = SharpDX.Plane;
using DXRay = SharpDX.Ray;
using ElvaRo.WPF.ChartingMVVM;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region Public methods

        /// <summary>
        /// Gets point by moving it from startPoint to destinationScreenCoordinate, respecting given axisBinding and limiting movement dimension by using <b>dimension</b> parameter.
        /// </summary>
        /// <param name="axisBinding">An <see cref="Axis3DBinding"/> enumeration member that represents used axis.</param>
        /// <param name="startPoint">Start point to move.</param>
        /// <param name="destinationScreenCoordinate">Point where the cursor moves.</param>
        /// <param name="dimension">A <see cref="MovementDimension"/> enumeration member that represents limit.</param>
        /// <param name="useDIP">If if <b>true</b>, <b>destinationScreenCoordinate</b> is given in DIP's. Default is <b>true</b></param>
        /// <returns>New point after movement with given setup.</returns>
        public PointDouble3D MovePoint(Axis3DBinding axisBinding, PointDouble3D startPoint, PointFloatXY destinationScreenCoordinate, MovementDimension dimension, bool useDIP = true)
        {
            AxisX3D axisX3D;
            AxisY3D axisY3D;
            AxisZ3D axisZ3D;

            // Any binding other than Primary uses the three secondary axes.
            if (axisBinding == Axis3DBinding.Primary)
            {
                axisX3D = m_XAxisPrimary3D;
                axisY3D = m_YAxisPrimary3D;
                axisZ3D = m_ZAxisPrimary3D;
            }
            else
            {
                axisX3D = m_XAxisSecondary3D;
                axisY3D = m_YAxisSecondary3D;
                axisZ3D = m_ZAxisSecondary3D;
            }

            SharpDX.Vector3 intersectionWithPlanePoint;
            float destinationScreenCoordinate_x = (float)destinationScreenCoordinate.X;
            float destinationScreenCoordinate_y = (float)destinationScreenCoordinate.Y;

            // mtzbe holds the start point the cached plane was built for, so the plane is rebuilt
            // only when some component differs. mtvef and FreeDrawData3DWalls reset it to
            // double.MinValue to force a rebuild. If the intersection below fails, mtzbe keeps its
            // old value and the next call tries again.
            if (startPoint.X != mtzbe.X || startPoint.Y != mtzbe.Y || startPoint.Z != mtzbe.Z)
            {
                // we create the selected point
                float x3D = axisX3D.mucqf(startPoint.X, m_dimensions.m_dWidth);
                float y3D = axisY3D.mucqf(startPoint.Y, m_dimensions.m_dHeight);
                float z3D = axisZ3D.mucqf(startPoint.Z, m_dimensions.m_dDepth);
                Vector3 start3DPoint = new Vector3(x3D, y3D, z3D);

                // We create the ray of the screen start location
                PointInt projectedPoint3D = mtzdn(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);
                // mtzdn projects the start point to an integer screen position, and mtzbh is the
                // ray through that pixel.
                mtzbh = mtzip(new Vector2(projectedPoint3D.X, projectedPoint3D.Y));

                // mtzbi keeps the start point's distance from the camera position; free movement
                // on all three axes uses it to hold the point at that distance.
                mtzbi = SharpDX.Vector3.Distance(start3DPoint, m_camera.mtysd);

                // Here we create a plane from the point where we clicked,
                // That plane is perpendicular to the camera
                Vector3 planeNormal = start3DPoint - m_camera.mtysd;

                // The normal runs from the camera to the point, so the plane faces the camera and
                // passes through the start point.
                mtzbg = new DXPlane(start3DPoint, planeNormal);

                // mtzbf stores the axis values of the ray's hit mtzbj, not of startPoint itself.
                // Both ends of the later delta then come from ray hits on planes through mtzbj, so
                // a cursor resting on the projected pixel produces zero movement, even though that
                // pixel is rounded.
                if (mtzbg.Intersects(ref mtzbh, out mtzbj))
                {
                    mtzbf.X = axisX3D.mucqd(mtzbj.X, m_dimensions.m_dWidth);
                    mtzbf.Y = axisY3D.mucqd(mtzbj.Y, m_dimensions.m_dHeight);
                    mtzbf.Z = axisZ3D.mucqd(mtzbj.Z, m_dimensions.m_dDepth);
                    mtzbe.X = startPoint.X;
                    mtzbe.Y = startPoint.Y;
                    mtzbe.Z = startPoint.Z;
                }
            }

            // The cached ray was built from a pixel position, so a destination given in DIPs is
            // converted to pixels first.
            if (useDIP)
            {
                destinationScreenCoordinate_x = DpiHelper.DipToPx(destinationScreenCoordinate_x, true);
                destinationScreenCoordinate_y = DpiHelper.DipToPx(destinationScreenCoordinate_y, true);
            }
            DXRay newActualPointProylection3D = mtzip(new Vector2(destinationScreenCoordinate_x, destinationScreenCoordinate_y));

            // The NaN start values never escape, because every branch below overwrites all three
            // components.
            PointDouble3D ret = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            // The camera-facing plane is kept for single-axis movement, for movement on all three
            // axes, and when no flag is set.
            DXPlane selectedPlane = mtzbg;

            // Exactly X and Y: the plane passes through mtzbj with a Z normal, so every hit on it
            // has mtzbj.Z. Exactly X and Z uses a Y normal, and exactly Y and Z uses an X normal.
            if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && !dimension.HasFlag(MovementDimension.Z))
            {
                selectedPlane = new DXPlane(mtzbj, new Vector3(0, 0, 1));
            }
            else if (dimension.HasFlag(MovementDimension.X) && !dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
            {
                selectedPlane = new DXPlane(mtzbj, new Vector3(0, 1, 0));
            }
            else if (!dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
            {
                selectedPlane = new DXPlane(mtzbj, new Vector3(1, 0, 0));
            }

            if (selectedPlane.Intersects(ref newActualPointProylection3D, out intersectionWithPlanePoint))
            {
                // With all three flags, the hit is moved along the line from the camera by mtzbi
                // minus its own distance. For example, with mtzbi 10 and a hit 12 from the camera,
                // it moves 2 toward the camera and ends 10 away, as the start point was.
                if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
                {
                    float newDistance = SharpDX.Vector3.Distance(intersectionWithPlanePoint, m_camera.mtysd);
                    var intersectionNormal = intersectionWithPlanePoint - m_camera.mtysd;
                    intersectionNormal.Normalize();

                    intersectionWithPlanePoint = intersectionWithPlanePoint + intersectionNormal * (mtzbi - newDistance);

                }

                // Each flagged axis adds the axis-value difference between the new hit and the
                // cached start hit; unflagged components keep the start value. Example: start X 5,
                // mtzbf.X 5.1, new hit maps to 7.1, so ret.X is 7.
                ret.X = startPoint.X;
                ret.Y = startPoint.Y;
                ret.Z = startPoint.Z;
                if (dimension.HasFlag(MovementDimension.X))
                {
                    ret.X += axisX3D.mucqd(intersectionWithPlanePoint.X, m_dimensions.m_dWidth) - mtzbf.X;
                }
                if (dimension.HasFlag(MovementDimension.Y))
                {
                    ret.Y += axisY3D.mucqd(intersectionWithPlanePoint.Y, m_dimensions.m_dHeight) - mtzbf.Y;
                }
                if (dimension.HasFlag(MovementDimension.Z))
                {
                    ret.Z += axisZ3D.mucqd(intersectionWithPlanePoint.Z, m_dimensions.m_dDepth) - mtzbf.Z;
                }

                // If any axis conversion yields NaN or infinity, the start point is returned
                // unchanged, so the caller never gets an unusable coordinate.
                if (double.IsNaN(ret.X) || double.IsNaN(ret.Y) || double.IsNaN(ret.Z) || double.IsInfinity(ret.X) || double.IsInfinity(ret.Y) || double.IsInfinity(ret.Z))
                {
                    ret.X = startPoint.X;
                    ret.Y = startPoint.Y;
                    ret.Z = startPoint.Z;
                }
            }
            else // if we don't hit the plane return the original point
            {
                ret.X = startPoint.X;
                ret.Y = startPoint.Y;
                ret.Z = startPoint.Z;
            }

            return ret;
        }
        #endregion

        #region Internal methods

        /// <summary>
        /// Each test below is independent, so one notification can match several branches. The
        /// axis, camera and dimension branches also set modificationIn3D, which marks every
        /// point-line series near the end.
        /// </summary>
        internal override void muegl(object source, object changedObject, uint flags, string propertyName)
        {
            bool modificationIn3D = false;

            if (source is Axis3DBase)
            {
                // Only with flag bit 2048 or 128 are polygons, mesh models and volume models tied
                // to this axis invalidated; mtzdh runs for every axis change.
                if ((flags & 2048u) == 2048u || (flags & 128u) == 128u)
                {
                    mtzdg((Axis3DBase)source);

                    InvalidateKnownPolygon3DConnections((Axis3DBase)source);

                    InvalidateKnownMeshModelConnectionsUsingAxis((Axis3DBase)source);

                    InvalidateKnownVolumeModelConnectionsUsingAxis((Axis3DBase)source);
                }
                mtzdh((Axis3DBase)source);
                modificationIn3D = true;
            }
            if (source is SeriesBase3D)
            {
                // Flag bit 32 makes a 3D series free only its own draw data.
                if ((flags & 32u) == 32u)
                {
                    ((SeriesBase3D)source).FreeDrawData();
                }
            }
            if (changedObject is WallBase)
            {
                // A change to any one wall frees all six walls and sets mtzja.
                FreeDrawData3DWalls();
                mtzja = true;
            }
            if (changedObject is ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3D || changedObject is LegendBox3D)
            {
                // Title and legend changes matter only while the legend box exists and is visible.
                if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
                {
                    muehf();
                }
            }
            // A camera change invalidates the axes through mtvef, which also clears the MovePoint
            // cache, then calls mtybf synchronously and frees the walls. mtzdc runs only when the
            // flags report a rotation or zoom change.
            if (source is Camera3D)
            {
                mtvef();
                mtybf(BufferDrawDataSynchronicityType.Synchronous);
                FreeDrawData3DWalls();
                modificationIn3D = true;
                if (((ChildPropertyChangedFlags)flags).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
                {
                    mtzdc();
                }
            }
            if (changedObject is BarViewOptions3D)
            {
                mtveg(false);
            }
            // A change to m_dimensions frees axes, walls and view data and calls mtybf
            // synchronously. Surface series get muadw, and point-line series get muavd set.
            if (changedObject == m_dimensions)
            {
                mtvef();
                FreeDrawData3DWalls();
                mtveg(false);
                mtzcy();
                mtybf(BufferDrawDataSynchronicityType.Synchronous);
                mtzdd();
                mtzde();
                foreach (SeriesBase3D seriesThreeDimensions in GetAll3DSeries())
                {
                    if (seriesThreeDimensions is SurfaceSeries3DBase)
                    {
                        ((SurfaceSeries3DBase)seriesThreeDimensions).muadw();
                    }
                    else if (seriesThreeDimensions is PointLineSeries3D)
                    {
                        ((seriesThreeDimensions as PointLineSeries3D)).muavd = true;
                    }
                }
                modificationIn3D = true;
            }
            if (source is Annotation3D)
            {
                Annotation3D annotation = (Annotation3D)source;
                // Flag bit 8192 passes the annotation and property name to mtxnv; any other
                // annotation change frees its draw data asynchronously.
                if ((flags & 8192u) == 8192u)
                {
                    mtxnv(annotation, propertyName, this);
                }
                else
                {
                    annotation.FreeDrawData(BufferDrawDataSynchronicityType.Asynchronous);
                }
            }
            // When the visible legend box's mtzeg call returns true, muehf runs; the code's
            // comment says that call measures the new size and position of its content.
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
            {
                // Must be called to calculate the new size and position of the content of the LegendBox
                if (mtzeg())
                {
                    muehf();
                }
            }

            // Flag bit 16 calls muehf whatever the source is, even if it already ran above.
            if ((flags & 16u) == 16u)
            {
                muehf();
            }

            // This runs after the camera's draw data has been freed above. It clears mtzhw, sets
            // mtzja, and passes the camera, this view and mtucu to mtqcj.mtvej, but only when
            // mtyql is set.
            if (source is Camera3D)
            {
                mtzhw = null;
                mtzja = true;
                if (mtyql != null)
                {
                    mtqcj.mtvej(mtyql, new object[] { m_camera, this, mtucu });
                }
            }
            // For a dimension change, the width, height, depth, this view and mtucu go to
            // mtqcj.mtvej, but only when mtyqm is set.
            if (changedObject == m_dimensions)
            {
                mtzhw = null;
                mtzja = true;
                if (mtyqm != null)
                {
                    mtqcj.mtvej(mtyqm, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, mtucu });
                }
            }

            if (modificationIn3D && m_listPointLineSeries3D != null)
            {
                foreach (PointLineSeries3D pointLineSeries3D in m_listPointLineSeries3D)
                {
                    pointLineSeries3D.muavd = true;
                }
            }

            // The base class receives this view as the source, not the object that sent the
            // notification.
            base.muegl(this, changedObject, flags, propertyName);
        }

        /// <summary>
        /// The synchronicity type must be stored before FreeDrawData runs, because FreeDrawData
        /// passes mtxnh to mtybf and to the data cursor.
        /// </summary>
        internal void mtuov(BufferDrawDataSynchronicityType synchronicityType)
        {
            mtxnh = synchronicityType;
            FreeDrawData();
        }

        /// <summary>
        /// Frees the draw data of the legend box, the axes (which also clears the MovePoint cache),
        /// the walls and mtzbk, then releases the view's own buffers before the base class frees
        /// its part.
        /// </summary>
        internal override void FreeDrawData()
        {
            if (m_legendBox3D != null)
            {
                m_legendBox3D.FreeDrawData();
            }

            mtvef();
            FreeDrawData3DWalls();
            muehf();
            muehg();
            mtzcy();
            mtveg(false);
            mtzdd();
            mtzde();

            mtybf(mtxnh);

            if (mtzbk != null)
            {
                mtzbk.FreeDrawData();
            }
            if (mtzaw != null)
            {
                // mtzaw and mtzax are disposed and set to null, so a later FreeDrawData skips them
                // instead of disposing them twice.
                mtzaw.Dispose();
                mtzaw = null;
            }
            if (mtzax != null)
            {
                mtzax.Dispose();
                mtzax = null;
            }
            if(m_dataCursor != null)
            {
                m_dataCursor.FreeDrawData(mtxnh);
            }
            base.FreeDrawData();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A polygon missing any of its three axis references gets muegn(this) first, so the
        /// comparison below can see its axes. Only polygons that reference the changed axis get
        /// mtuov; null entries are skipped.
        /// </summary>
        private void InvalidateKnownPolygon3DConnections(Axis3DBase axis)
        {
            if (m_listPolygons != null)
            {
                foreach (Polygon3D polygon3D in m_listPolygons)
                {
                    if (polygon3D != null)
                    {
                        if (polygon3D.mtywy == null || polygon3D.mtywz == null || polygon3D.mtyxa == null)
                        {
                            polygon3D.muegn(this);
                        }
                        if (polygon3D.mtywy == axis || polygon3D.mtywz == axis || polygon3D.mtyxa == axis)
                        {
                            polygon3D.mtuov();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for mesh models: fill missing axis references with muegn(this),
        /// then call mtuov on those using the given axis.
        /// </summary>
        private void InvalidateKnownMeshModelConnectionsUsingAxis(Axis3DBase axis)
        {
            if (m_listMeshModels != null)
            {
                foreach (MeshModel meshModel in m_listMeshModels)
                {
                    if (meshModel != null)
                    {
                        if (meshModel.mtywy == null || meshModel.mtywz == null || meshModel.mtyxa == null)
                        {
                            meshModel.muegn(this);
                        }
                        if (meshModel.mtywy == axis || meshModel.mtywz == axis || meshModel.mtyxa == axis)
                        {
                            meshModel.mtuov();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same pattern for volume models; a null list or a null entry is simply
        /// skipped.
        /// </summary>
        private void InvalidateKnownVolumeModelConnectionsUsingAxis(Axis3DBase axis)
        {
            if (m_listVolumeModels != null)
            {
                foreach (VolumeModel volumeModel in m_listVolumeModels)
                {
                    if (volumeModel != null)
                    {
                        if (volumeModel.mtywy == null || volumeModel.mtywz == null || volumeModel.mtyxa == null)
                        {
                            volumeModel.muegn(this);
                        }
                        if (volumeModel.mtywy == axis || volumeModel.mtywz == axis || volumeModel.mtyxa == axis)
                        {
                            volumeModel.mtuov();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each of the six axes is freed if present. mtzbe is then reset so that MovePoint rebuilds
        /// its plane against the current axes.
        /// </summary>
        internal override void mtvef()
        {
            FreeDrawData3DAxis(m_XAxisPrimary3D);
            FreeDrawData3DAxis(m_XAxisSecondary3D);
            FreeDrawData3DAxis(m_YAxisPrimary3D);
            FreeDrawData3DAxis(m_YAxisSecondary3D);
            FreeDrawData3DAxis(m_ZAxisPrimary3D);
            FreeDrawData3DAxis(m_ZAxisSecondary3D);

            mtzbe = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        }

        private void FreeDrawData3DAxis(Axis3DBase axis)
        {
            if (axis != null)
            {
                axis.FreeDrawData();
            }
        }

        /// <summary>
        /// Calls mtuov on each existing wall and resets mtzbe, as mtvef does, so the next MovePoint
        /// recomputes its plane.
        /// </summary>
        internal void FreeDrawData3DWalls()
        {
            if (m_wallBack != null)
            {
                m_wallBack.mtuov();
            }
            if (m_wallFront != null)
            {
                m_wallFront.mtuov();
            }
            if (m_wallLeft != null)
            {
                m_wallLeft.mtuov();
            }
            if (m_wallRight != null)
            {
                m_wallRight.mtuov();
            }
            if (m_wallTop != null)
            {
                m_wallTop.mtuov();
            }
            if (m_wallBottom != null)
            {
                m_wallBottom.mtuov();
            }

            mtzbe = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
        }

        /// <summary>
        /// Returns a new list on every call, holding only the walls that exist, in the order back,
        /// front, bottom, top, left, right. With no walls it is empty.
        /// </summary>
        public List<WallBase> GetWalls()
        {

            List<WallBase> ret = new List<WallBase>();
            if (m_wallBack != null)
            {
                ret.Add((WallBase)m_wallBack);
            }
            if (m_wallFront != null)
            {
                ret.Add((WallBase)m_wallFront);
            }
            if (m_wallBottom != null)
            {
                ret.Add((WallBase)m_wallBottom);
            }
            if (m_wallTop != null)
            {
                ret.Add((WallBase)m_wallTop);
            }
            if (m_wallLeft != null)
            {
                ret.Add((WallBase)m_wallLeft);
            }
            if (m_wallRight != null)
            {
                ret.Add((WallBase)m_wallRight);
            }
            return ret;
        }

        /// <summary>
        /// Returns whether the given position is over the 3D graph or not.
        /// </summary>
        /// <param name="x">Position x coordinate.</param>
        /// <param name="y">Position y coordinate.</param>
        /// <param name="useDIP">If <b>true</b>, given position is in DIP (Device Independent Pixels), which is used on WPF. Otherwise position is in pixels.</param>
        /// <returns>If <b>true</b>, the given position is over graph.</returns>
        [Description("Finds out if the given position is over graph area")]
        public bool IsPositionOverGraphArea(int x, int y, bool useDIP = false)
        {
            // Unlike MovePoint, this method treats coordinates as pixels by default; with useDIP
            // set, mtwmo adjusts x and y in place first.
            if (useDIP)
            {
                UserInteractiveObject.mtwmo(ref x, ref y);
            }
            return PositionOverGraph(new CoordXY(x, y));
        }

        protected override bool PositionOverGraph(CoordXY coord)
        {
            // mttld maps the coordinate with RenderingSurface.mtrvz to the integer position that
            // the margin test and the ray use.
            PointInt graphCoordinate = MathHelper.mttld(new ElvaRo.RenderingDefinitions.Double2(coord.X, coord.Y), RenderingSurface.mtrvz);
            int x = graphCoordinate.X;
            int y = graphCoordinate.Y;
            // Positions outside the margins inset from mtqcj.mturc and mtqcj.mturb fail at once,
            // with no ray test.
            if (m_iMarginLeft > x || x > mtqcj.mturc - this.m_iMarginRight || m_iMarginTop > y || y > mtqcj.mturb - this.m_iMarginBottom)
            {
                // Over the device but out of the graph
                return false;
            }
            var mouseRay = mtzip(new Vector2(x, y));
            SharpDX.Vector3 intersectionPlaneXY;
            //We calculate the half values since the 3D axis at rendering time are centered
            float widthIn3DAxis = (float)(m_dimensions.m_dWidth / 2.0);
            float heightIn3DAxis = (float)(m_dimensions.m_dHeight / 2.0);
            float depthIn3DAxis = (float)(m_dimensions.m_dDepth / 2.0);
            if (mtzeh(ref mouseRay, out intersectionPlaneXY)
                && -widthIn3DAxis <= intersectionPlaneXY.X && intersectionPlaneXY.X <= widthIn3DAxis
                && -heightIn3DAxis <= intersectionPlaneXY.Y && intersectionPlaneXY.Y <= heightIn3DAxis
            )
            {
                return true;
            }
            // The hit variable is reused. This test checks X and Z, and the next one checks Y and
            // Z; the first plane hit that fits returns true.
            if (mtzei(ref mouseRay, out intersectionPlaneXY)
                && -widthIn3DAxis <= intersectionPlaneXY.X && intersectionPlaneXY.X <= widthIn3DAxis
                && -depthIn3DAxis <= intersectionPlaneXY.Z && intersectionPlaneXY.Z <= depthIn3DAxis
            )
            {
                return true;
            }
            if (mtzej(ref mouseRay, out intersectionPlaneXY)
                && -heightIn3DAxis <= intersectionPlaneXY.Y && intersectionPlaneXY.Y <= heightIn3DAxis
                && -depthIn3DAxis <= intersectionPlaneXY.Z && intersectionPlaneXY.Z <= depthIn3DAxis
            )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Takes the end results of the user interactive device and performs all button related actions.
        /// Returns whether the button event was consumed or not.
        /// </summary>
        /// <param name="eventArguments">An <see cref="UserInteractiveDeviceEventArgs"/> instance defines effects of the event given to the device.</param>
        /// <param name="eventType">An <see cref="UserInteractiveDeviceEventType"/> value that instructs to check if user interaction is enabled before executing user actions.</param>
        /// <param name="chart">The <see cref="LightningChart"/> object reference related to this event.</param>
        /// <returns>Returns <b>true</b> if the end results of the user interactive device were consumed in this method. Returns <b>false</b> otherwise.</returns>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // The base result is ignored. Every handler below follows the same rule: if the target
            // reports a non-Empty mtwlw, it is stored in mtxni.mtsbb and the method returns true.
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            // shouldBeInteractive is the negation of m_bUserInteractiveDeviceIsOverGraph and is
            // passed unchanged to every handler.
            bool shouldBeInteractive = !m_bUserInteractiveDeviceIsOverGraph;
            ElvaRo.RenderingDefinitions.Double2 mousePositionBeforeEvent = mtqcj.mtutn;
            // The pointer position is read from mtqcj.mtutn and truncated to integers for the
            // rectangle tests.
            int x = (int)mousePositionBeforeEvent.X;
            int y = (int)mousePositionBeforeEvent.Y;
            {
                if (mtqcj.m_title.m_bVisible && mtqcj.m_title.m_bUserInteraction)
                {
                    mtqcj.m_title.muegv(eventArguments, eventType, UserInteractionModification.mttmw, true, shouldBeInteractive, false);
                    if (mtqcj.m_title.mtwlw != WmContainerActionType.Empty)
                    {
                        mtxni.mtsbb = mtqcj.m_title;
                        return true;
                    }
                }
            }
            // Candidates are tried in this order: the title, the horizontal and then the vertical
            // scroll bars, the legend box, the annotations, the axis titles, and finally the
            // object under the picking ray.
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, shouldBeInteractive))
            {
                return true;
            }
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, shouldBeInteractive))
            {
                return true;
            }
            if (m_legendBox3D != null && m_legendBox3D.m_bVisible && m_legendBox3D.m_bUserInteraction)
            {
                // The legend rectangle test includes its edges. With checkboxes shown each series
                // tests mtxkl, otherwise mtxkm, and the first series returning true ends the
                // method.
                if (x >= m_legendBox3D.mtxfx.X && x <= m_legendBox3D.mtxfx.Right && y >= m_legendBox3D.mtxfx.Y && y <= m_legendBox3D.mtxfx.Bottom)
                {
                    List<SeriesBase3D> seriesList = GetAll3DSeries();
                    m_legendBox3D.mtxgc = null;
                    m_legendBox3D.mtxgb = null;
                    if (m_legendBox3D.m_bShowCheckboxes)
                    {
                        foreach (SeriesBase3D serie in seriesList)
                        {
                            if (serie.mtxkl(x, y, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        foreach (SeriesBase3D serie in seriesList)
                        {
                            if (serie.mtxkm(x, y, m_legendBox3D, this))
                            {
                                return true;
                            }
                        }
                    }
                }
                // The legend box scroll bars and the legend box itself are offered the click even
                // when it falls outside the legend rectangle.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3D, eventArguments, eventType, shouldBeInteractive))
                {
                    return true;
                }
                m_legendBox3D.muegv(eventArguments, eventType, UserInteractionModification.mttmw, false, shouldBeInteractive, false);
                if (m_legendBox3D.mtwlw != WmContainerActionType.Empty)
                {
                    mtxni.mtsbb = m_legendBox3D;
                    return true;
                }
            }
            // Annotations are tried from the end of the list, so the last annotation gets the
            // click first.
            for (int i = m_listAnnotations.Count - 1; i >= 0; i--)
            {
                Annotation3D annotation = m_listAnnotations[i];
                annotation.muegv(eventArguments, eventType, UserInteractionModification.mttmw, false, shouldBeInteractive, false);
                if (annotation.mtwlw != WmContainerActionType.Empty)
                {
                    mtxni.mtsbb = annotation;
                    // If the annotation was selected all other annotations will lose the selection.
                    if (annotation.mtwlz)
                    {
                        bool changedAnnotations = false;
                        foreach (Annotation3D otherAnnotation in m_listAnnotations)
                        {
                            if (otherAnnotation != annotation && otherAnnotation.mtwlz)
                            {
                                otherAnnotation.mtwlz = false;
                                otherAnnotation.FreeDrawData(BufferDrawDataSynchronicityType.Asynchronous);
                                changedAnnotations = true;
                            }
                        }

                        if (changedAnnotations)
                        {
                            muegl(this, this, 0U, "");
                        }
                    }
                    return true;
                }
            }
            List<AxisTitle3D> axesTitlesMerged = mtzee(null);
            foreach (AxisTitle3D axisTitle3D in axesTitlesMerged)
            {
                axisTitle3D.muegv(eventArguments, eventType, UserInteractionModification.mttmw, false, shouldBeInteractive, false);
                if (axisTitle3D.mtwlw != WmContainerActionType.Empty)
                {
                    mtxni.mtsbb = axisTitle3D;
                    return true;
                }
            }
            // The picking ray is kept in mtywx, and mtzea uses it to find the object under the
            // pointer. Objects here get mttmu, while the handlers above get mttmw.
            mtywx = mtzip(new Vector2(x, y));
            UserInteractiveObject objectInPosition = mtzea(eventArguments, mtywx) as UserInteractiveObject;
            if (objectInPosition != null)
            {
                if (objectInPosition is Axis3DBase)
                {
                    ((objectInPosition as Axis3DBase)).mtyxw(eventArguments, eventType, mtywx, UserInteractionModification.mttmu);
                }
                else if (objectInPosition is WallBase)
                {
                    ((objectInPosition as WallBase)).mtyxw(eventArguments, eventType, mtywx, UserInteractionModification.mttmu);
                }
                else if (objectInPosition is SeriesBase3D)
                {
                    ((objectInPosition as SeriesBase3D)).mtyxw(eventArguments, eventType, mtywx, UserInteractionModification.mttmu);
                }
                else if (objectInPosition is MeshModel)
                {
                    ((objectInPosition as MeshModel)).mtyxw(eventArguments, eventType, mtywx, UserInteractionModification.mttmu);
                }
                else if (objectInPosition is VolumeModel)
                {
                    ((objectInPosition as VolumeModel)).mtyxw(eventArguments, eventType, mtywx, UserInteractionModification.mttmu);
                }
                else if (objectInPosition is Rectangle3D)
                {
                    ((objectInPosition as Rectangle3D)).mtyxw(eventArguments, eventType, mtywx, UserInteractionModification.mttmu);
                }
                else if (objectInPosition is Polygon3D)
                {
                    ((objectInPosition as Polygon3D)).mtyxw(eventArguments, eventType, mtywx, UserInteractionModification.mttmu);
                }

                // Objects not of the listed types get no mtyxw call, but their mtwlw is still
                // checked.
                if (objectInPosition.mtwlw != WmContainerActionType.Empty)
                {
                    mtxni.mtsbb = objectInPosition;
                    return true;
                }
            }
            // Reached only when no candidate consumed the click.
            return false;
        }

        #endregion
    }
}

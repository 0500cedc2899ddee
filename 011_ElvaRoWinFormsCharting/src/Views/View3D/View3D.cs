/*
 * Builds, replaces and tears down the objects a 3D chart view owns: six axes (primary and
 * secondary X, Y and Z), six walls, bar and orientation-arrow options, a legend box, zoom/pan
 * options and a frame box. The constructor runs ursvz, which creates these defaults in a fixed
 * order and registers each wall in the list nvjrl. The private setters swap in a replacement,
 * attach it to this view through ysrit, and for axes and most options rebuild the default when
 * handed null. urszx collects corner points from the base class, visible axes, walls, the frame
 * box and visible drawable objects to size the bounding box. Dispose releases models, series,
 * axes, walls and lists, then nulls the fields before calling the base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.RD3D;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Annotations;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    ///<summary>
    ///3D view class.
    ///</summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D view class.")]
    public partial class View3D : View3DBase
    {
        #region constructor
        ///<summary>
        ///View3D constructor.
        ///</summary>
        public View3D() : this(null)
        { }
        /// <summary>
        /// View3D constructor.
        /// </summary>
        /// <param name="owner">Parent LanneRen control</param>
        public View3D(LanneRen owner) : base(owner)
        {
            // Runs after the base constructor has taken the owner, which is null when the
            // parameterless constructor is used, so the defaults are built whether or not the view
            // has a parent control yet.
            this.ursvz();
        }
        #endregion

        #region initialize view-owned objects
        /// <summary>
        /// Creates every view-owned object in a set order: the six axes, then bar and arrow
        /// options, then the walls, legend, zoom/pan options and frame box. urswm must run before
        /// urswn, because urswn reads m_wallBack.nvjtn on its first line and would hit a null wall
        /// otherwise.
        /// </summary>
        private void ursvz()
        {
            this.urswa();
            this.urswb();
            this.urswc();
            this.urswd();
            this.urswe();
            this.urswf();
            this.urswg();
            this.urswh();
            this.urswi();
            this.urswj();
            this.urswk();
            this.urswl();
            this.urswm();
            this.urswn();
            this.urswo();
            this.urswp();
            this.urswq();
            // yipqb runs only after every view-owned object above exists.
            this.yipqb();
        }

        #region axes
        /// <summary>
        /// Builds the primary X axis; the second constructor argument is true for the three primary
        /// axes and false for the three secondary ones. It is placed bottom front in the XY plane,
        /// aligned outside and shown.
        /// </summary>
        private void urswa()
        {
            this.m_XAxisPrimary3D = new ElvaRo.WinForms.Charting.Axes.AxisX3D(this, true);
            if (this.m_XAxisPrimary3D.m_title != null)
            {
                // The title text comes from a lookup keyed by a number, and the null check leaves
                // axes that were built without a title object untouched.
                this.m_XAxisPrimary3D.m_title.m_strTitleText = global::tcxcn.pwimw(33960);
            }
            this.m_XAxisPrimary3D.m_location = AxisXLocation3D.BottomFront;
            this.m_XAxisPrimary3D.m_orientationPlane = PlaneXAxis3D.XY;
            this.m_XAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            this.m_XAxisPrimary3D.m_bVisible = true;
        }

        /// <summary>
        /// Builds the secondary X axis at the bottom back, hidden; its orientation plane and
        /// alignment keep whatever AxisX3D sets in its own constructor.
        /// </summary>
        private void urswb()
        {
            this.m_XAxisSecondary3D = new ElvaRo.WinForms.Charting.Axes.AxisX3D(this, false);
            if (this.m_XAxisSecondary3D.m_title != null)
            {
                this.m_XAxisSecondary3D.m_title.m_strTitleText = global::tcxcn.pwimw(33958);
            }
            this.m_XAxisSecondary3D.m_location = AxisXLocation3D.BottomBack;
            this.m_XAxisSecondary3D.m_bVisible = false;
        }

        /// <summary>
        /// Builds the primary Y axis at the front left edge and shows it; unlike the X and Z axes,
        /// no orientation plane or alignment is set here.
        /// </summary>
        private void urswc()
        {
            this.m_YAxisPrimary3D = new ElvaRo.WinForms.Charting.Axes.AxisY3D(this, true);
            if (this.m_YAxisPrimary3D.m_title != null)
            {
                this.m_YAxisPrimary3D.m_title.m_strTitleText = global::tcxcn.pwimw(33938);
            }
            this.m_YAxisPrimary3D.m_location = AxisYLocation3D.FrontLeft;
            this.m_YAxisPrimary3D.m_bVisible = true;
        }

        /// <summary>
        /// Builds the secondary Y axis at the back right edge, hidden by default.
        /// </summary>
        private void urswd()
        {
            this.m_YAxisSecondary3D = new ElvaRo.WinForms.Charting.Axes.AxisY3D(this, false);
            if (this.m_YAxisSecondary3D.m_title != null)
            {
                this.m_YAxisSecondary3D.m_title.m_strTitleText = global::tcxcn.pwimw(33928);
            }
            this.m_YAxisSecondary3D.m_location = AxisYLocation3D.BackRight;
            this.m_YAxisSecondary3D.m_bVisible = false;
        }

        /// <summary>
        /// Builds the primary Z axis at the bottom right, in the XZ plane, aligned outside and
        /// shown, mirroring the settings of the primary X axis.
        /// </summary>
        private void urswe()
        {
            this.m_ZAxisPrimary3D = new ElvaRo.WinForms.Charting.Axes.AxisZ3D(this, true);
            if (this.m_ZAxisPrimary3D.m_title != null)
            {
                this.m_ZAxisPrimary3D.m_title.m_strTitleText = global::tcxcn.pwimw(33924);
            }
            this.m_ZAxisPrimary3D.m_location = AxisZLocation3D.BottomRight;
            this.m_ZAxisPrimary3D.m_orientationPlane = PlaneZAxis3D.XZ;
            this.m_ZAxisPrimary3D.m_alignment = AxisAlignment3D.Outside;
            this.m_ZAxisPrimary3D.m_bVisible = true;
        }

        /// <summary>
        /// Builds the secondary Z axis at the bottom left, hidden, leaving its plane and alignment
        /// at the AxisZ3D defaults.
        /// </summary>
        private void urswf()
        {
            this.m_ZAxisSecondary3D = new ElvaRo.WinForms.Charting.Axes.AxisZ3D(this, false);
            if (this.m_ZAxisSecondary3D.m_title != null)
            {
                this.m_ZAxisSecondary3D.m_title.m_strTitleText = global::tcxcn.pwimw(34034);
            }
            this.m_ZAxisSecondary3D.m_location = AxisZLocation3D.BottomLeft;
            this.m_ZAxisSecondary3D.m_bVisible = false;
        }
        #endregion
        #region other elements

        /// <summary>
        /// Replaces the bar view options with a fresh instance bound to this view; ursxe also calls
        /// this when it is given null.
        /// </summary>
        private void urswg()
        {
            this.m_barViewOptions = new BarViewOptions3D(this);
        }

        /// <summary>
        /// Replaces the orientation-arrow options with a fresh instance bound to this view; ursxf
        /// calls this when it is given null.
        /// </summary>
        private void urswh()
        {
            this.m_orientationArrowsOptions = new OrientationArrowsOptions3D(this);
        }

        /// <summary>
        /// Creates the bottom wall, disposing any wall already in the slot first, so a second run
        /// does not leave the old instance undisposed.
        /// </summary>
        private void urswi()
        {
            if (this.m_wallBottom != null)
            {
                this.m_wallBottom.Dispose();
            }
            this.m_wallBottom = new WallXZ(this, WallType.Bottom);
            this.m_wallBottom.m_bVisible = true;
            // Both XZ walls (bottom and top) use the bwohy grid-strip setting, the YZ walls use
            // bwohw, and the XY walls use bwohx.
            this.m_wallBottom.m_wallGridStrips = global::tcwxr.bwohy;
            // Registers the wall in nvjrl, the list Dispose later empties with DisposeAllAndClear.
            this.nvjrl.Add(this.m_wallBottom);
        }

        /// <summary>
        /// Creates the top wall the same way as the bottom one, but hidden by default.
        /// </summary>
        private void urswj()
        {
            if (this.m_wallTop != null)
            {
                this.m_wallTop.Dispose();
            }
            this.m_wallTop = new WallXZ(this, WallType.Top);
            this.m_wallTop.m_bVisible = false;
            this.m_wallTop.m_wallGridStrips = global::tcwxr.bwohy;
            this.nvjrl.Add(this.m_wallTop);
        }

        /// <summary>
        /// Creates the left YZ wall, visible, and registers it in nvjrl.
        /// </summary>
        private void urswk()
        {
            if (this.m_wallLeft != null)
            {
                this.m_wallLeft.Dispose();
            }
            this.m_wallLeft = new WallYZ(this, WallType.Left);
            this.m_wallLeft.m_bVisible = true;
            this.m_wallLeft.m_wallGridStrips = global::tcwxr.bwohw;
            this.nvjrl.Add(this.m_wallLeft);
        }

        /// <summary>
        /// Creates the right YZ wall, visible, and registers it in nvjrl.
        /// </summary>
        private void urswl()
        {
            if (this.m_wallRight != null)
            {
                this.m_wallRight.Dispose();
            }
            this.m_wallRight = new WallYZ(this, WallType.Right);
            this.m_wallRight.m_bVisible = true;
            this.m_wallRight.m_wallGridStrips = global::tcwxr.bwohw;
            this.nvjrl.Add(this.m_wallRight);
        }

        /// <summary>
        /// Creates the back XY wall, then runs its two colors through ChartTools.cyjfg together
        /// with the two grid-dimension UI colors.
        /// </summary>
        private void urswm()
        {
            if (this.m_wallBack != null)
            {
                this.m_wallBack.Dispose();
            }
            this.m_wallBack = new WallXY(this, WallType.Back);
            this.m_wallBack.m_bVisible = true;
            // color1RD keeps nvjtn as it was before the first call, so the second call receives
            // that earlier value even if the first call changed nvjtn through its ref parameter.
            ElvaRo.RenderingDefinitions.ColorRD color1RD = this.m_wallBack.nvjtn;
            ChartTools.cyjfg(ref this.m_wallBack.nvjtn, this.m_wallBack.nvjto, ref this.m_wallBack.m_colorWallGridDim1UI);
            ChartTools.cyjfg(ref this.m_wallBack.nvjto, color1RD, ref this.m_wallBack.m_colorWallGridDim2UI);
            this.m_wallBack.m_wallGridStrips = global::tcwxr.bwohx;
            this.nvjrl.Add(this.m_wallBack);
        }

        private void urswn()
        {
            ElvaRo.RenderingDefinitions.ColorRD color1RD = this.m_wallBack.nvjtn;
            if (this.m_wallFront != null)
            {
                this.m_wallFront.Dispose();
            }
            this.m_wallFront = new WallXY(this, WallType.Front);
            this.m_wallFront.m_bVisible = true;
            color1RD = this.m_wallFront.nvjtn;
            // Same two-call sequence as the back wall: the saved nvjtn value is passed on as the
            // second call's middle argument.
            ChartTools.cyjfg(ref this.m_wallFront.nvjtn, this.m_wallFront.nvjto, ref this.m_wallFront.m_colorWallGridDim1UI);
            ChartTools.cyjfg(ref this.m_wallFront.nvjto, color1RD, ref this.m_wallFront.m_colorWallGridDim2UI);
            this.m_wallFront.m_wallGridStrips = global::tcwxr.bwohx;
            this.nvjrl.Add(this.m_wallFront);
        }

        /// <summary>
        /// Replaces the legend box, disposing any previous one, and places it at the bottom right
        /// with a vertical column-span layout, visible.
        /// </summary>
        private void urswo()
        {
            if (this.m_legendBox3D != null)
            {
                this.m_legendBox3D.Dispose();
            }
            this.m_legendBox3D = new LegendBox3D(this);
            this.m_legendBox3D.m_position = LegendBoxPosition.BottomRight;
            this.m_legendBox3D.m_layout = LegendBoxLayout.VerticalColumnSpan;
            this.m_legendBox3D.m_bVisible = true;
        }

        /// <summary>
        /// Replaces the zoom/pan options with a fresh instance; ursxh calls this when it is given
        /// null.
        /// </summary>
        private void urswp()
        {
            this.m_zoomPanOptions = new ZoomPanOptions3D(this);
        }

        /// <summary>
        /// Replaces the frame box created by the field initializer and wraps the new one, with this
        /// view, in nvjsi; Dispose releases nvjsi and nulls m_frameBoxInt.
        /// </summary>
        private void urswq()
        {
            this.m_frameBoxInt = new FrameBox();
            this.nvjsi = new global::tcxaz(this, this.m_frameBoxInt);
        }
        #endregion
        #endregion

        #region Disposing
        /// <summary>
        /// Releases memory.
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Managed objects are released only when disposing is true; the urszl call and the
            // field nulling below run on both paths.
            if (disposing)
            {
                #region Common
                // Runs before any list is touched, so the models and series are still in place
                // when it is called.
                this.ursxj().topsr();
                #endregion

                #region DirectX methods cycling
                // Each mesh model gets obuyh and then Dispose, and the list is cleared but kept,
                // so the field stays non-null.
                if (this.m_listMeshModels != null)
                {
                    foreach (MeshModel mm in this.m_listMeshModels)
                    {
                        mm.obuyh();
                        mm.Dispose();
                    }
                    this.m_listMeshModels.Clear();
                }
                // Volume models follow the same two-step release as mesh models, using varjz
                // before Dispose.
                if (this.m_listVolumeModels != null)
                {
                    foreach (VolumeModel vm in this.m_listVolumeModels)
                    {
                        vm.varjz();
                        vm.Dispose();
                    }
                    this.m_listVolumeModels.Clear();
                }
                #endregion

                #region Others

                // DisposeAllAndClear disposes every annotation and empties the list; the list
                // object itself stays assigned after Dispose.
                if (this.m_listAnnotations != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listAnnotations);
                }


                // Releases bar series here, ahead of the axes and walls.
                if (this.m_listBarSeries3D != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listBarSeries3D);
                }


                if (this.m_listRectangles != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listRectangles);
                }


                if (this.m_listPolygons != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listPolygons);
                }


                #endregion


                #region view-owned objects destroying
                // Every view-owned object is null-checked, since Dispose can run after a setter
                // such as ursxg has cleared a slot.
                if (this.m_XAxisPrimary3D != null)
                {
                    this.m_XAxisPrimary3D.Dispose();
                }
                if (this.m_XAxisSecondary3D != null)
                {
                    this.m_XAxisSecondary3D.Dispose();
                }
                if (this.m_YAxisPrimary3D != null)
                {
                    this.m_YAxisPrimary3D.Dispose();
                }
                if (this.m_YAxisSecondary3D != null)
                {
                    this.m_YAxisSecondary3D.Dispose();
                }
                if (this.m_ZAxisPrimary3D != null)
                {
                    this.m_ZAxisPrimary3D.Dispose();
                }
                if (this.m_ZAxisSecondary3D != null)
                {
                    this.m_ZAxisSecondary3D.Dispose();
                }
                if (this.m_legendBox3D != null)
                {
                    m_legendBox3D.Dispose();
                }
                if (this.m_barViewOptions != null)
                {
                    m_barViewOptions.Dispose();
                }
                if (this.m_orientationArrowsOptions != null)
                {
                    m_orientationArrowsOptions.Dispose();
                }
                if (this.m_wallBack != null)
                {
                    m_wallBack.Dispose();
                }
                if (this.m_wallBottom != null)
                {
                    m_wallBottom.Dispose();
                }
                if (this.m_wallFront != null)
                {
                    m_wallFront.Dispose();
                }
                if (this.m_wallLeft != null)
                {
                    m_wallLeft.Dispose();
                }
                if (this.m_wallRight != null)
                {
                    m_wallRight.Dispose();
                }
                if (this.m_wallTop != null)
                {
                    m_wallTop.Dispose();
                }


                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }

                // nvjsi wraps the frame box built in urswq.
                if (this.nvjsi != null)
                {
                    this.nvjsi.Dispose();
                }
                #endregion


                #region lists destroying


                // nvjrl holds the same wall instances disposed just above, so each of those walls
                // reaches Dispose a second time through this list.
                if (this.nvjrl != null)
                {

                    ExtensionsClass.DisposeAllAndClear(this.nvjrl);
                }
                // nvjrk is disposed and cleared in the same way; nothing in this class adds to it.
                if (this.nvjrk != null)
                {

                    ExtensionsClass.DisposeAllAndClear(this.nvjrk);
                }


                // The series lists are emptied here, after the axes they were attached to have
                // already been disposed.
                if (m_listSurfaceGridSeries3D != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listSurfaceGridSeries3D);
                }

                if (m_listSurfaceMeshSeries3D != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listSurfaceMeshSeries3D);
                }

                if (m_listWaterfallSeries3D != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listWaterfallSeries3D);
                }


                if (m_listPointLineSeries3D != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listPointLineSeries3D);
                }

                if (m_listBarSeries3D != null)
                {
                    ExtensionsClass.DisposeAllAndClear(this.m_listBarSeries3D);
                }


                #endregion

                // The data cursor is released last in the managed branch.
                if (this.m_dataCursor != null)
                {
                    this.m_dataCursor.Dispose();
                }


            }


            // urszl runs on both the managed and the finalizer path and receives the same flag.
            this.urszl(disposing);

            // Clearing these references on both paths lets the view drop them even when disposing
            // is false; the annotation, rectangle, polygon, mesh and volume lists stay assigned,
            // emptied when disposing was true.
            this.m_orientationArrowsOptions = null;
            this.m_barViewOptions = null;
            this.m_wallBack = null;
            this.m_wallBottom = null;
            this.m_wallFront = null;
            this.m_wallLeft = null;
            this.m_wallRight = null;
            this.m_wallTop = null;
            this.m_XAxisPrimary3D = null;
            this.m_XAxisSecondary3D = null;
            this.m_YAxisPrimary3D = null;
            this.m_YAxisSecondary3D = null;
            this.m_ZAxisPrimary3D = null;
            this.m_ZAxisSecondary3D = null;
            this.m_legendBox3D = null;
            this.m_zoomPanOptions = null;
            this.m_listBarSeries3D = null;
            this.m_listPointLineSeries3D = null;
            this.m_listWaterfallSeries3D = null;
            this.m_listSurfaceGridSeries3D = null;
            this.m_listSurfaceMeshSeries3D = null;
            this.nvjrk = null;
            this.nvjrl = null;
            this.nvjsi = null;
            this.m_frameBoxInt = null;
            this.m_dataCursor = null;
            // The base class is disposed only after all the fields of this class have been
            // released and cleared.
            base.Dispose(disposing);
        }

        #endregion

        #region setters
        /// <summary>
        /// Replaces the primary X axis. The old axis is disposed only when it is a different
        /// instance, so passing the current axis again keeps it alive and just re-runs ysrit.
        /// Passing null rebuilds the default through urswa. Every series is then notified through
        /// urswx, and yipqa runs last.
        /// </summary>
        private void urswr(AxisX3D axis)
        {
            if (this.m_XAxisPrimary3D != null && this.m_XAxisPrimary3D != axis)
            {
                this.m_XAxisPrimary3D.Dispose();
            }
            this.m_XAxisPrimary3D = axis;
            if (this.m_XAxisPrimary3D != null)
            {
                this.m_XAxisPrimary3D.ysrit(this);
            }
            else
            {
                this.urswa();
            }
            this.urswx();
            this.yipqa();
        }

        /// <summary>
        /// Same pattern for the secondary X axis; null restores the hidden bottom-back default.
        /// </summary>
        private void ursws(AxisX3D axis)
        {
            if (this.m_XAxisSecondary3D != null && this.m_XAxisSecondary3D != axis)
            {
                this.m_XAxisSecondary3D.Dispose();
            }
            this.m_XAxisSecondary3D = axis;
            if (this.m_XAxisSecondary3D != null)
            {
                this.m_XAxisSecondary3D.ysrit(this);
            }
            else
            {
                this.urswb();
            }
            this.urswx();
            this.yipqa();
        }

        /// <summary>
        /// Same pattern for the primary Y axis; null restores the front-left default.
        /// </summary>
        private void urswt(AxisY3D axis)
        {
            if (this.m_YAxisPrimary3D != null && this.m_YAxisPrimary3D != axis)
            {
                this.m_YAxisPrimary3D.Dispose();
            }
            this.m_YAxisPrimary3D = axis;
            if (this.m_YAxisPrimary3D != null)
            {
                this.m_YAxisPrimary3D.ysrit(this);
            }
            else
            {
                this.urswc();
            }
            this.urswx();
            this.yipqa();
        }

        /// <summary>
        /// Same pattern for the secondary Y axis; null restores the hidden back-right default.
        /// </summary>
        private void urswu(AxisY3D axis)
        {
            if (this.m_YAxisSecondary3D != null && this.m_YAxisSecondary3D != axis)
            {
                this.m_YAxisSecondary3D.Dispose();
            }
            this.m_YAxisSecondary3D = axis;
            if (this.m_YAxisSecondary3D != null)
            {
                this.m_YAxisSecondary3D.ysrit(this);
            }
            else
            {
                this.urswd();
            }
            this.urswx();
            this.yipqa();
        }

        /// <summary>
        /// Same pattern for the primary Z axis; null restores the bottom-right default in the XZ
        /// plane.
        /// </summary>
        private void urswv(AxisZ3D axis)
        {
            if (this.m_ZAxisPrimary3D != null && this.m_ZAxisPrimary3D != axis)
            {
                this.m_ZAxisPrimary3D.Dispose();
            }
            this.m_ZAxisPrimary3D = axis;
            if (this.m_ZAxisPrimary3D != null)
            {
                this.m_ZAxisPrimary3D.ysrit(this);
            }
            else
            {
                this.urswe();
            }
            this.urswx();
            this.yipqa();
        }

        /// <summary>
        /// Same pattern for the secondary Z axis; null restores the hidden bottom-left default.
        /// </summary>
        private void ursww(AxisZ3D axis)
        {
            if (this.m_ZAxisSecondary3D != null && this.m_ZAxisSecondary3D != axis)
            {
                this.m_ZAxisSecondary3D.Dispose();
            }
            this.m_ZAxisSecondary3D = axis;
            if (this.m_ZAxisSecondary3D != null)
            {
                this.m_ZAxisSecondary3D.ysrit(this);
            }
            else
            {
                this.urswf();
            }
            this.urswx();
            this.yipqa();
        }


        /// <summary>
        /// Calls wsqit on every series returned by GetAll3DSeries; every axis setter runs this
        /// after it has swapped in the new axis.
        /// </summary>
        private void urswx()
        {
            IEnumerable<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> allSeries = this.GetAll3DSeries();
            foreach (ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series3d in allSeries)
            {
                series3d.wsqit();
            }
        }

        /// <summary>
        /// Installs the given wall as the left wall, overwriting its wall type and setting nvjth to
        /// the unit vector (-1, 0, 0) whatever the wall carried before. Null leaves the slot empty,
        /// with no default rebuilt, and rsgjh is set to true in both cases.
        /// </summary>
        private void urswy(WallYZ wall)
        {
            this.m_wallLeft = wall;
            if (this.m_wallLeft != null)
            {
                this.m_wallLeft.m_wallType = WallType.Left;
                this.m_wallLeft.nvjth.X = -1f; this.m_wallLeft.nvjth.Y = 0f; this.m_wallLeft.nvjth.Z = 0f;
                this.m_wallLeft.ysrit(this);
            }
            this.rsgjh = true;
        }

        /// <summary>
        /// Right wall: type forced to Right, nvjth set to (1, 0, 0), rsgjh set to true even when
        /// the wall is null.
        /// </summary>
        private void urswz(WallYZ wall)
        {
            this.m_wallRight = wall;
            if (this.m_wallRight != null)
            {
                this.m_wallRight.m_wallType = WallType.Right;
                this.m_wallRight.nvjth.X = 1f; this.m_wallRight.nvjth.Y = 0f; this.m_wallRight.nvjth.Z = 0f;
                this.m_wallRight.ysrit(this);
            }
            this.rsgjh = true;
        }

        /// <summary>
        /// Back wall: type forced to Back, nvjth set to (0, 0, 1).
        /// </summary>
        private void ursxa(WallXY wall)
        {
            this.m_wallBack = wall;
            if (this.m_wallBack != null)
            {
                this.m_wallBack.m_wallType = WallType.Back;
                this.m_wallBack.nvjth.X = 0f; this.m_wallBack.nvjth.Y = 0f; this.m_wallBack.nvjth.Z = 1f;
                this.m_wallBack.ysrit(this);
            }
            this.rsgjh = true;
        }

        /// <summary>
        /// Front wall: type forced to Front, nvjth set to (0, 0, -1), the opposite sign of the back
        /// wall.
        /// </summary>
        private void ursxb(WallXY wall)
        {
            this.m_wallFront = wall;
            if (this.m_wallFront != null)
            {
                this.m_wallFront.m_wallType = WallType.Front;
                this.m_wallFront.nvjth.X = 0f; this.m_wallFront.nvjth.Y = 0f; this.m_wallFront.nvjth.Z = -1f;
                this.m_wallFront.ysrit(this);
            }
            this.rsgjh = true;
        }

        /// <summary>
        /// Top wall: type forced to Top, nvjth set to (0, 1, 0).
        /// </summary>
        private void ursxc(WallXZ wall)
        {
            this.m_wallTop = wall;
            if (this.m_wallTop != null)
            {
                this.m_wallTop.m_wallType = WallType.Top;
                this.m_wallTop.nvjth.X = 0f; this.m_wallTop.nvjth.Y = 1f; this.m_wallTop.nvjth.Z = 0f;
                this.m_wallTop.ysrit(this);
            }
            this.rsgjh = true;
        }

        /// <summary>
        /// Bottom wall: type forced to Bottom, nvjth set to (0, -1, 0).
        /// </summary>
        private void ursxd(WallXZ wall)
        {
            this.m_wallBottom = wall;
            if (this.m_wallBottom != null)
            {
                this.m_wallBottom.m_wallType = WallType.Bottom;
                this.m_wallBottom.nvjth.X = 0f; this.m_wallBottom.nvjth.Y = -1f; this.m_wallBottom.nvjth.Z = 0f;
                this.m_wallBottom.ysrit(this);
            }
            this.rsgjh = true;
        }

        /// <summary>
        /// Installs the bar view options and attaches them through ysrit; null rebuilds a default
        /// instance, so the field is non-null after any call.
        /// </summary>
        private void ursxe(BarViewOptions3D options)
        {
            this.m_barViewOptions = options;
            if (this.m_barViewOptions != null)
            {
                this.m_barViewOptions.ysrit(this);
            }
            else
            {
                this.urswg();
            }
        }

        /// <summary>
        /// Installs the orientation-arrow options; null rebuilds the default through urswh.
        /// </summary>
        private void ursxf(OrientationArrowsOptions3D options)
        {
            this.m_orientationArrowsOptions = options;
            if (this.m_orientationArrowsOptions != null)
            {
                this.m_orientationArrowsOptions.ysrit(this);
            }
            else
            {
                this.urswh();
            }
        }

        /// <summary>
        /// Passing the legend already installed returns at once, so it is not disposed. Any other
        /// value disposes the current legend first. A new non-null legend is attached through
        /// ysrit, while null leaves the view with no legend, because no default is rebuilt here.
        /// </summary>
        private void ursxg(LegendBox3D legendBox)
        {
            if (this.m_legendBox3D == legendBox && legendBox != null)
            {
                return;
            }
            if (this.m_legendBox3D != null)
            {
                this.m_legendBox3D.Dispose();
            }
            this.m_legendBox3D = legendBox;
            if (this.m_legendBox3D != null)
            {
                this.m_legendBox3D.ysrit(this);
            }
        }

        /// <summary>
        /// Installs the zoom/pan options; null rebuilds the default through urswp.
        /// </summary>
        private void ursxh(ZoomPanOptions3D options)
        {
            this.m_zoomPanOptions = options;
            if (this.m_zoomPanOptions != null)
            {
                this.m_zoomPanOptions.ysrit(this);
            }
            else
            {
                this.urswp();
            }
        }
        #endregion

        #region Making 3D Bounding Box (Dimension - sized solid box ILLUSTRATING space of visibility of 3D objects in the 3D view)
        /// <summary>
        /// Creates list of 3D Bounding Box Vectors.
        /// Bounding box defines both - dimensions of view and visibility of axes
        /// Returns list of 3D Bounding Box Vectors.
        /// </summary>
        internal override List<SharpDX.Vector3> urszx()
        {
            // Begins with the points supplied by the base class and appends to that same list, so
            // base contributions are never dropped.
            List<SharpDX.Vector3> list = base.urszx();
            IEnumerable<Axis3DBase> axes = this.GetAxes();
            #region making dimensions across visible axes
            foreach (Axis3DBase a3db in axes)
            {
                // Only visible axes contribute, each adding the corners returned by its nvjtj.
                if (a3db.Visible == true)
                {
                    var list1 = a3db.nvjtj.GetCorners();
                    foreach (SharpDX.Vector3 vert in list1)
                    {
                        list.Add(vert);
                    }
                }
            }
            #endregion

            #region making dimensions across visible walls
            IEnumerable<WallBase> walls = this.GetWalls();
            foreach (WallBase wall in walls)
            {
                // Each visible wall appends its own points to the list through ydjtj.
                if (wall.m_bVisible == true)
                {
                    wall.ydjtj(ref list);
                }
            }
            #endregion

            #region making dimensions across visible series objects
            #region FrameBox 
            ElvaRo.RenderingDefinitions.SizeFloat3D dims3Dw;
            global::tcwue boxFramePoints;
            // The style None adds no points. AllEdges builds a tcwue from the origin and the view
            // dimensions cast from double to float, for example width 100, height 50 and depth 80
            // become the floats 100, 50 and 80. Every entry of its rgcng array is then added.
            switch (this.m_frameBoxInt.wfgvn)
            {
                case FrameBox.FrameBoxStyle.None:
                    break;
                case FrameBox.FrameBoxStyle.AllEdges:
                    dims3Dw = new ElvaRo.RenderingDefinitions.SizeFloat3D((float)this.m_dimensions.m_dWidth, (float)this.m_dimensions.m_dHeight, (float)this.m_dimensions.m_dDepth);
                    boxFramePoints = new global::tcwue(new ElvaRo.RenderingDefinitions.PointFloat3D(0, 0, 0), dims3Dw);

                    for (int i = 0; i < boxFramePoints.rgcng.Length; i++)
                    {
                        list.Add(new SharpDX.Vector3(boxFramePoints.rgcng[i].X, boxFramePoints.rgcng[i].Y, boxFramePoints.rgcng[i].Z));
                    }
                    break;
                default:
                    break;
            }

            #endregion
            IEnumerable<ElvaRo.WinForms.Charting.Series3D.SeriesBase3D> allSeries = this.GetAll3DSeries();
            foreach (ElvaRo.WinForms.Charting.Series3D.SeriesBase3D series3d in allSeries)
            {
                // Series contribute only when they are visible and clipping to the axis range is
                // off; with m_bClipDrawingOnAxesRange true, no series, rectangle, polygon, mesh or
                // volume points are added, so the box comes only from the base points, axes, walls
                // and frame.
                if (series3d.m_bVisible == true && this.m_bClipDrawingOnAxesRange == false)
                {
                    // Point-line series use their own ufsmg collector, and every other series type
                    // uses wsqiz.
                    if (series3d is global::ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D)
                    {
                        (series3d as global::ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D).ufsmg(ref list);
                    }
                    else
                    {
                        series3d.wsqiz(ref list);
                    }
                }
            }
            #endregion
            #region making dimensions across visible rectangles objects
            // Rectangles follow the same visibility and clipping rule as the series.
            if (this.m_listRectangles != null)
            {
                IList<Rectangle3D> rectangles = this.m_listRectangles;
                foreach (Rectangle3D r in rectangles ?? global::tcwyt<Rectangle3D>.nknce)
                {
                    if (r.m_bVisible)
                    {
                        if (!m_bClipDrawingOnAxesRange)
                        {
                            r.caggg(ref list);
                        }
                    }
                }
            }
            #endregion

            #region making dimensions across visible polygon objects
            // Polygons add their points through iilxg under the same rule.
            if (this.m_listPolygons != null)
            {
                IList<Polygon3D> polygons = this.m_listPolygons;
                foreach (Polygon3D p in polygons ?? global::tcwyt<Polygon3D>.nknce)
                {
                    if (p.m_bVisible)
                    {
                        if (!m_bClipDrawingOnAxesRange)
                        {
                            p.iilxg(ref list);
                        }
                    }
                }
            }
            #endregion

            #region making dimensions across visible mesh model objects
            // Mesh models add their points through obuys under the same rule.
            if (this.m_listMeshModels != null)
            {
                IList<MeshModel> meshModels = this.m_listMeshModels;
                foreach (MeshModel mm in meshModels ?? global::tcwyt<MeshModel>.nknce)
                {
                    if (mm.m_bVisible)
                    {
                        if (!m_bClipDrawingOnAxesRange)
                        {
                            mm.obuys(ref list);
                        }
                    }
                }
            }
            #endregion

            #region making dimensions across visible volume model objects
            // Volume models add their points through varkf under the same rule.
            if (this.m_listVolumeModels != null)
            {
                IList<VolumeModel> volumeModels = this.m_listVolumeModels;
                foreach (VolumeModel vm in volumeModels ?? global::tcwyt<VolumeModel>.nknce)
                {
                    if (vm.m_bVisible)
                    {
                        if (!m_bClipDrawingOnAxesRange)
                        {
                            vm.varkf(ref list);
                        }
                    }
                }
            }
            #endregion
            // The list may hold repeated points, since each contributor appends its own points
            // without checking for duplicates.
            return list;
        }
        #endregion


        /// <summary>
        /// Returns list of Axes
        /// </summary>
        /// <returns>List of Axes</returns>
        public List<Axis3DBase> GetAxes()
        {

            // Always returns six entries in the order X, X secondary, Y, Y secondary, Z, Z
            // secondary, in a new list on each call; entries can be null after Dispose has cleared
            // the fields.
            List<Axis3DBase> axes = new List<Axis3DBase>() { this.m_XAxisPrimary3D, this.m_XAxisSecondary3D, this.m_YAxisPrimary3D, this.m_YAxisSecondary3D, this.m_ZAxisPrimary3D, this.m_ZAxisSecondary3D };
            return axes;
        }


        /// <summary>
        /// Returns list of all interactive objects.
        /// </summary>
        internal List<UserInteractiveObject> ursxi()
        {
            // Builds a new list each call with polygons first, then rectangles, then mesh models;
            // volume models, series and annotations are not included.
            List<UserInteractiveObject> list = new List<UserInteractiveObject>();

            if (this.m_listPolygons != null)
            {
                IList<Polygon3D> polygons = this.m_listPolygons;
                foreach (Polygon3D p in polygons ?? global::tcwyt<Polygon3D>.nknce)
                {
                    list.Add(p);
                }
            }

            if (this.m_listRectangles != null)
            {
                IList<Rectangle3D> rectangles = this.m_listRectangles;
                foreach (Rectangle3D r in rectangles ?? global::tcwyt<Rectangle3D>.nknce)
                {
                    list.Add(r);
                }
            }

            if (this.m_listMeshModels != null)
            {
                IList<MeshModel> meshModels = this.m_listMeshModels;
                foreach (MeshModel mm in meshModels ?? global::tcwyt<MeshModel>.nknce)
                {
                    list.Add(mm);
                }
            }


            return list;
        }

        /// <summary>Internal List of all 3D series</summary>
        internal List<SurfaceMeshSeries3D> m_listSurfaceMeshSeries3D = new List<SurfaceMeshSeries3D>();
        /// <summary>Internal List of all 3D series</summary>
        internal List<SurfaceGridSeries3D> m_listSurfaceGridSeries3D = new List<SurfaceGridSeries3D>();
        /// <summary>Internal List of all Trace series</summary>
        internal List<WaterfallSeries3D> m_listWaterfallSeries3D = new List<WaterfallSeries3D>();
        /// <summary>Internal List of all 3D series</summary>
        internal List<PointLineSeries3D> m_listPointLineSeries3D = new List<PointLineSeries3D>();
        /// <summary>Internal List of all 3D series</summary>
        internal List<BarSeries3D> m_listBarSeries3D = new List<BarSeries3D>();
        /// <summary>Internal List of all MeshObject3D</summary>
        internal List<MeshModel> m_listMeshModels = new List<MeshModel>();
        /// <summary>Internal List of all Rectangle3D</summary>
        internal List<Rectangle3D> m_listRectangles = new List<Rectangle3D>();
        /// <summary>Internal List of annotations</summary>
        internal List<Annotation3D> m_listAnnotations = new List<Annotation3D>();
        /// <summary>Internal List of Polygon3D</summary>
        internal List<Polygon3D> m_listPolygons = new List<Polygon3D>();
        /// <summary>Internal List of all VolumeModel</summary>
        internal List<VolumeModel> m_listVolumeModels = new List<VolumeModel>();

        /// <summary>Internal list of 3D walls</summary>
        [NonSerialized] internal List<WallBase> nvjrk = new List<WallBase>();
        /// <summary>Internal list of 3D walls</summary>
        [NonSerialized] internal List<WallBase> nvjrl = new List<WallBase>();

        /// <summary>
        /// The initial value, float.MaxValue, is larger than any finite squared distance.
        /// </summary>
        internal float m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;

        private int m_listPreviousSeriesCount = 0;

        /// <summary>
        /// The axis setters keep these six slots non-null by rebuilding defaults on null; only
        /// Dispose clears them.
        /// </summary>
        internal AxisX3D m_XAxisPrimary3D;
        internal AxisX3D m_XAxisSecondary3D;
        internal AxisY3D m_YAxisPrimary3D;
        internal AxisY3D m_YAxisSecondary3D;
        internal AxisZ3D m_ZAxisPrimary3D;
        internal AxisZ3D m_ZAxisSecondary3D;
        /// <summary>
        /// The wall setters accept null and leave a slot empty, and urszx, through GetWalls, then
        /// works with whatever walls remain.
        /// </summary>
        internal WallYZ m_wallLeft;
        internal WallYZ m_wallRight;
        internal WallXY m_wallBack;
        internal WallXY m_wallFront;
        internal WallXZ m_wallTop;
        internal WallXZ m_wallBottom;
        internal bool m_bUseFlatShading;
        /// <summary>
        /// When true, urszx leaves series and other drawable objects out of the bounding box.
        /// </summary>
        internal bool m_bClipDrawingOnAxesRange;
        /// <summary>
        /// The bar, arrow and zoom/pan setters rebuild a default on null, while the legend setter
        /// does not, so m_legendBox3D is the one of these four that may legitimately be null.
        /// </summary>
        internal OrientationArrowsOptions3D m_orientationArrowsOptions;
        internal BarViewOptions3D m_barViewOptions;
        internal LegendBox3D m_legendBox3D;
        internal ZoomPanOptions3D m_zoomPanOptions;


        /// <summary>
        /// Starts with Double.MinValue in all three coordinates. Binary deserialization runs no
        /// field initializers, so this field and the other NonSerialized fields, including the wall
        /// lists nvjrk and nvjrl, hold default values after it; Dispose's null checks on those
        /// lists cover that case.
        /// </summary>
        [NonSerialized] private PointDouble3D nvjsc = new PointDouble3D(Double.MinValue, Double.MinValue, Double.MinValue);
        [NonSerialized] private int nvjrm;
        [NonSerialized] private int nvjrn;
        [NonSerialized] private int nvjro;
        [NonSerialized] private int nvjrp;
        [NonSerialized] private int nvjrq;
        [NonSerialized] private int nvjrr;
        [NonSerialized] private int nvjrs;
        [NonSerialized] private int nvjrt;
        [NonSerialized] private int nvjoj;

        /// <summary>
        /// These four range values are serialized, unlike the NonSerialized fields declared around
        /// them.
        /// </summary>
        internal double m_rangePanOrZoomStartAMin;
        internal double m_rangePanOrZoomStartAMax;
        internal double m_rangePanOrZoomStartBMin;
        internal double m_rangePanOrZoomStartBMax;
        [NonSerialized] internal global::tcwpc nvjru;
        [NonSerialized] internal global::tcwpc nvjrv;
        [NonSerialized] internal global::tcwtq nvjrw;
        [NonSerialized] private SharpDX.Vector3 nvjrx;
        [NonSerialized] private SharpDX.Vector3 nvjry;
        [NonSerialized] private SharpDX.Ray nvjrz;
        [NonSerialized] private SharpDX.Vector3 nvjsa;
        [NonSerialized] private UserInteractiveDeviceButtonAction3D nvjsb;
        [NonSerialized] private PointDouble3D nvjsd;
        [NonSerialized] private SharpDX.Plane nvjse;
        [NonSerialized] private SharpDX.Ray nvjsf;
        [NonSerialized] private float nvjsg;
        [NonSerialized] private SharpDX.Vector3 nvjsh;
        /// <summary>
        /// Set by urswq and disposed in Dispose; it is not serialized, so after deserialization it
        /// stays unset until urswq runs again.
        /// </summary>
        [NonSerialized] private global::tcxaz nvjsi;
        /// <summary>
        /// The handler fields are NonSerialized, so subscribers are not written out with the view.
        /// </summary>
        [NonSerialized] private CameraViewChangedHandler nvjom;
        [NonSerialized] private DimensionsChangedHandler nvjon;
        [NonSerialized] internal PointDouble3D nvjsj;
        [NonSerialized] internal PointDouble3D nvjsk;
        [NonSerialized] private List<global::tcwzo> nvjol;

        /// <summary>
        /// Frame and box.
        /// </summary>
        private FrameBox m_frameBoxInt = new FrameBox();

        /// <summary>
        /// DataCursor instance (kind-of tracking nodule)
        /// </summary>
        internal DataCursor3D m_dataCursor;
    }
}

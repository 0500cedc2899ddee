/*
 * Exposes the 3D view's parts as designer-browsable properties: six axes, six walls, series,
 * model, shape and annotation lists, option objects, legend box, frame box and data cursor. Most
 * setters store the value, either through a SetValue_ helper or directly, and then call
 * ExecPropertyChanged. The list setters follow one pattern: they store the new list, re-parent
 * each non-null item to this view, and swap a null list for a new empty one. ClipContents,
 * BarViewOptions and OrientationArrows also discard cached draw data before notifying. The data
 * cursor is created by CreateDataCursor and replaced through SetDataCursor3D, which disposes any
 * different previous cursor.
 */
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    using ElvaRo.WinForms.Charting;
    using ElvaRo.WinForms.Charting.Annotations;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.DataCursor;
    using ElvaRo.WinForms.Charting.Series3D;
    using ElvaRo.WinForms.Charting.Views;
    using SharpDX;
    using SharpDX.D3DCompiler;
    using SharpDX.Direct3D11;
    using SharpDX.DXGI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Strings = ElvaRo.WinForms.Charting.Localization.Strings; // the localisation table (Views/View3D/Localization.Strings.cs)

    public partial class View3D : View3DBase
    {
        #region Methods

        #region Methods (private helpers in View3D)

        /// <summary>
        /// Builds the 3D cursor by passing this view to the constructor. It writes m_dataCursor
        /// directly instead of going through SetDataCursor3D, so neither the dispose step nor the
        /// ChangeParentChartNode step runs here.
        /// </summary>
        internal override void CreateDataCursor()
        {
            m_dataCursor = new DataCursor3D(this);
        }

        #endregion

        #endregion

        #region Properties

        #region Axes
        /// <summary>
        /// X-Axis for 3D, primary.
        /// </summary>
        [Category("Axes 3D"), Description("X-Axis for 3D, primary.")]
        public virtual AxisX3D XAxisPrimary3D
        {
            get
            {
                return this.m_XAxisPrimary3D;
            }
            // Stores the axis through SetValue_XAxisPrimary3D, then raises a change with this view
            // as both first arguments, a zero code and an empty name. The other five axis setters
            // and the six wall setters use the same two steps.
            set
            {
                this.SetValue_XAxisPrimary3D(value);

                // The notification comes after the store, so anything that reacts to it and reads
                // XAxisPrimary3D through the getter sees the new axis.
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// X-Axis for 3D, secondary.
        /// </summary>
        [Category("Axes 3D"), Description("X-Axis for 3D, secondary.")]
        public virtual AxisX3D XAxisSecondary3D
        {
            get
            {
                return this.m_XAxisSecondary3D;
            }
            // Same store-then-notify order as the primary X axis, using this axis's own field and
            // SetValue helper.
            set
            {
                this.SetValue_XAxisSecondary3D(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Y-Axis for 3D, primary.
        /// </summary>
        [Category("Axes 3D"), Description("Y-Axis for 3D, primary.")]
        public virtual AxisY3D YAxisPrimary3D
        {
            get
            {
                return this.m_YAxisPrimary3D;
            }
            // Y axes use AxisY3D. The primary and secondary Y axes each have a separate field and
            // a separate SetValue helper.
            set
            {
                this.SetValue_YAxisPrimary3D(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Y-Axis for 3D, secondary.
        /// </summary>
        [Category("Axes 3D"), Description("Y-Axis for 3D, secondary.")]
        public virtual AxisY3D YAxisSecondary3D
        {
            get
            {
                return this.m_YAxisSecondary3D;
            }
            set
            {
                this.SetValue_YAxisSecondary3D(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Z-Axis for 3D, primary.
        /// </summary>
        [Category("Axes 3D"), Description("Z-Axis for 3D, primary.")]
        public virtual AxisZ3D ZAxisPrimary3D
        {
            get
            {
                return this.m_ZAxisPrimary3D;
            }
            // Z axes use AxisZ3D. This follows the same store-then-notify order as the X and Y
            // axes.
            set
            {
                this.SetValue_ZAxisPrimary3D(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Z-Axis for 3D, secondary.
        /// </summary>
        [Category("Axes 3D"), Description("Z-Axis for 3D, secondary.")]
        public virtual AxisZ3D ZAxisSecondary3D
        {
            get
            {
                return this.m_ZAxisSecondary3D;
            }
            set
            {
                this.SetValue_ZAxisSecondary3D(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion

        /// <summary>
        /// Left wall on 3D view.
        /// </summary>
        [Category("Walls"), Description("Left wall on 3D view.")]
        public WallYZ WallOnLeft
        {
            get
            {
                return this.m_wallLeft;
            }
            // The walls come in pairs of shared types: left and right are WallYZ, back and front
            // are WallXY, and top and bottom are WallXZ. Each wall still has its own field and
            // SetValue_Wall helper.
            set
            {
                this.SetValue_WallLeft(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Right wall on 3D view.
        /// </summary>
        [Category("Walls"), Description("Right wall on 3D view.")]
        public WallYZ WallOnRight
        {
            get
            {
                return this.m_wallRight;
            }
            set
            {
                this.SetValue_WallRight(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Back wall on 3D view.
        /// </summary>
        [Category("Walls"), Description("Back wall on 3D view.")]
        public WallXY WallOnBack
        {
            get
            {
                return this.m_wallBack;
            }
            set
            {
                this.SetValue_WallBack(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Front wall on 3D view.
        /// </summary>
        [Category("Walls"), Description("Front wall on 3D view.")]
        public WallXY WallOnFront
        {
            get
            {
                return this.m_wallFront;
            }
            set
            {
                this.SetValue_WallFront(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Top wall (ceiling) on 3D view.
        /// </summary>
        [Category("Walls"), Description("Top wall (ceiling) on 3D view.")]
        public WallXZ WallOnTop
        {
            get
            {
                return this.m_wallTop;
            }
            // The ceiling setter follows the same store-then-notify order as the other walls.
            set
            {
                this.SetValue_WallTop(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Bottom wall (floor) on 3D view.
        /// </summary>
        [Category("Walls"), Description("Bottom wall (floor) on 3D view.")]
        public WallXZ WallOnBottom
        {
            get
            {
                return this.m_wallBottom;
            }
            set
            {
                this.SetValue_WallBottom(value);

                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Clip series and Mesh model inside space limited axis ranges.
        /// </summary>
        [Description("Clip series and Mesh model inside space limited axis ranges.")]
        public bool ClipContents
        {
            get
            {
                return this.m_bClipDrawingOnAxesRange;
            }
            // Unlike the axes and walls, this flag is written straight to the field with no
            // SetValue helper.
            set
            {
                this.m_bClipDrawingOnAxesRange = value;
                // The point-line data is released before the notification, so no point-line draw
                // data built under the previous clipping setting outlives the change.
                this.FreeAllPointLinedData(); // frees the point-line draw data here (ClipContents)
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }

        // The legend's item groups (ViewBase.wsnvz) on LegendItemGroup: every shown 3D series in one untitled group, or one titled group per
        // series type.
        internal override List<LegendItemGroup> wsnvz(int legendBoxIndex)
        {
            // With no legend box, the method returns null rather than an empty list, so callers of
            // this override must handle null.
            if (m_legendBox3D == null)
                return null;
            // The categorization setting is converted with ToLegendGrouping3D. Each of the five
            // series lists is paired with its localized type title, in this order: point-line,
            // bar, surface grid, surface mesh, waterfall. Mesh models, volume models, rectangles,
            // polygons and annotations are not passed in, so they cannot contribute legend items
            // here.
            return MakeLegendItemGroups(legendBoxIndex, m_legendBox3D.m_enumCategorization.ToLegendGrouping3D(),
                LegendList(m_listPointLineSeries3D, Strings.LegendBox3DSeriesType_PointLine3D), LegendList(m_listBarSeries3D, Strings.LegendBox3DSeriesType_Bar3D),
                LegendList(m_listSurfaceGridSeries3D, Strings.LegendBox3DSeriesType_SurfaceGrid3D), LegendList(m_listSurfaceMeshSeries3D, Strings.LegendBox3DSeriesType_SurfaceMesh3D),
                LegendList(m_listWaterfallSeries3D, Strings.LegendBox3DSeriesType_Waterfall3D));
        }

        #region List
        /// <summary>
        /// Surface mesh series list.
        /// </summary>
        [Category("ChartSeries3D"), Description("Surface mesh series list.")]
        public SurfaceMeshSeries3DList SurfaceMeshSeries3D
        {
            get
            {
                return this.m_listSurfaceMeshSeries3D;
            }
            // The new list is assigned first and then walked. Each non-null series gets
            // ChangeParentChartNode(this), so the series is tied to this view. Null entries are
            // skipped, not removed, and stay in the list.
            set
            {
                this.m_listSurfaceMeshSeries3D = value;
                if (this.m_listSurfaceMeshSeries3D != null)
                {
                    foreach(SurfaceMeshSeries3D series in this.m_listSurfaceMeshSeries3D)
                    {
                        if(series != null)
                        {
                            series.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    // A null assignment is replaced with a fresh empty list. For example, after
                    // SurfaceMeshSeries3D = null, the getter returns an empty
                    // SurfaceMeshSeries3DList, so a later foreach or Add on it does not hit a null
                    // reference.
                    this.m_listSurfaceMeshSeries3D = new SurfaceMeshSeries3DList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Surface grid series list.
        /// </summary>
        [Category("ChartSeries3D"), Description("Surface grid series list.")]
        public SurfaceGridSeries3DList SurfaceGridSeries3D
        {
            get
            {
                return this.m_listSurfaceGridSeries3D;
            }
            // Same assign, re-parent and null-to-empty steps as SurfaceMeshSeries3D, applied to
            // surface grid series.
            set
            {
                this.m_listSurfaceGridSeries3D = value;
                if (this.m_listSurfaceGridSeries3D != null)
                {
                    foreach(SurfaceGridSeries3D series in this.m_listSurfaceGridSeries3D)
                    {
                        if(series != null)
                        {
                            series.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    this.m_listSurfaceGridSeries3D = new SurfaceGridSeries3DList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Waterfall series list.
        /// </summary>
        [Category("ChartSeries3D"), Description("Waterfall series list.")]
        public WaterfallSeries3DList WaterfallSeries3D
        {
            get
            {
                return this.m_listWaterfallSeries3D;
            }
            // Waterfall series follow the same pattern. A null value becomes a new
            // WaterfallSeries3DList before the notification.
            set
            {
                this.m_listWaterfallSeries3D = value;
                if (this.m_listWaterfallSeries3D != null)
                {
                    foreach(WaterfallSeries3D series in this.m_listWaterfallSeries3D)
                    {
                        if(series != null)
                        {
                            series.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    this.m_listWaterfallSeries3D = new WaterfallSeries3DList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// 3D point line series list.
        /// </summary>
        [Category("ChartSeries3D"), Description("3D point line series list.")]
        public PointLineSeries3DList PointLineSeries3D
        {
            get
            {
                return this.m_listPointLineSeries3D;
            }
            // Point-line series follow the same pattern. This list is also the first one passed to
            // the legend grouping.
            set
            {
                this.m_listPointLineSeries3D = value;
                if (this.m_listPointLineSeries3D != null)
                {
                    foreach(PointLineSeries3D series in this.m_listPointLineSeries3D)
                    {
                        if(series != null)
                        {
                            series.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    this.m_listPointLineSeries3D = new PointLineSeries3DList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// 3D bar series list.
        /// </summary>
        [Category("ChartSeries3D"), Description("3D bar series list.")]
        public BarSeries3DList BarSeries3D
        {
            get
            {
                return this.m_listBarSeries3D;
            }
            // Bar series are re-parented the same way. Settings shared across bar series live
            // separately, in BarViewOptions.
            set
            {
                this.m_listBarSeries3D = value;
                if (this.m_listBarSeries3D != null)
                {
                    foreach(BarSeries3D series in this.m_listBarSeries3D)
                    {
                        if(series != null)
                        {
                            series.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    this.m_listBarSeries3D = new BarSeries3DList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Mesh model list.
        /// </summary>
        [Category("ChartSeries3D"), Description("Mesh model list.")]
        public MeshModelList MeshModels
        {
            get
            {
                return this.m_listMeshModels;
            }
            // Mesh models use the same pattern. They are not among the lists handed to the legend
            // grouping above.
            set
            {
                this.m_listMeshModels = value;
                if (this.m_listMeshModels != null)
                {
                    foreach(MeshModel model in this.m_listMeshModels)
                    {
                        if(model != null)
                        {
                            model.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    this.m_listMeshModels = new MeshModelList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Rectangle3D list.
        /// </summary>
        [Category("ChartSeries3D"), Description("Rectangle3D list.")]
        public Rectangle3DList Rectangles
        {
            get
            {
                return this.m_listRectangles;
            }
            // Rectangles are re-parented one by one, and a null list becomes an empty
            // Rectangle3DList.
            set
            {
                this.m_listRectangles = value;
                if (this.m_listRectangles != null)
                {
                    foreach(Rectangle3D rect in this.m_listRectangles)
                    {
                        if(rect != null)
                        {
                            rect.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    this.m_listRectangles = new Rectangle3DList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// List of 3D annotations.
        /// </summary>
        [Description("List of 3D annotations.")]
        public Annotation3DList Annotations
        {
            get
            {
                return m_listAnnotations;
            }
            // Annotations use the same re-parent and null-to-empty steps.
            set
            {
                m_listAnnotations = value;
                if (m_listAnnotations != null)
                {
                    foreach(Annotation3D annotationsValue in m_listAnnotations)
                    {
                        if(annotationsValue != null)
                        {
                            annotationsValue.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    m_listAnnotations = new Annotation3DList();
                }

                // Unlike most setters here, this call passes 0 rather than this as the second
                // argument to ExecPropertyChanged.
                this.ExecPropertyChanged(this, 0, 0u, "");
            }
        }

        /// <summary>
        /// List of 3D polygons.
        /// </summary>
        [Description("List of 3D polygons.")]
        public Polygon3DList Polygons
        {
            get
            {
                return m_listPolygons;
            }
            // Polygons use the same re-parent and null-to-empty steps as the annotation list.
            set
            {
                m_listPolygons = value;
                if (m_listPolygons != null)
                {
                    foreach(Polygon3D polygonValue in m_listPolygons)
                    {
                        if(polygonValue != null)
                        {
                            polygonValue.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    m_listPolygons = new Polygon3DList();
                }

                // Like the Annotations setter, this passes 0 as the second argument.
                this.ExecPropertyChanged(this, 0, 0u, "");
            }
        }
        #endregion

        /// <summary>
        /// Bar view options 3D.
        /// </summary>
        [Category("ChartSeries3D"), Description("Bar view options 3D.")]
        public BarViewOptions3D BarViewOptions
        {
            get
            {
                return this.m_barViewOptions;
            }
            // Bar options are stored through their SetValue helper. The draw data is then
            // invalidated with false before the notification, so series geometry built under the
            // old bar options is dropped rather than reused.
            set
            {
                this.SetValue_barViewOptions(value);
                this.InvalidateDrawData(false); // FreeAllSeriesDrawData(false) in the options callbacks
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Orientation arrows options.
        /// </summary>
        [Description("Orientation arrows options.")]
        public OrientationArrowsOptions3D OrientationArrows
        {
            get
            {
                return m_orientationArrowsOptions;
            }
            // Orientation arrow options follow the same three steps as BarViewOptions: store,
            // invalidate draw data with false, then notify.
            set
            {
                this.SetValue_orientationArrowsOptions(value);
                this.InvalidateDrawData(false); // FreeAllSeriesDrawData(false) in the options callbacks
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Legend box for 3D view.
        /// </summary>
        [Category("LegendBox3D"), Description("Legend box for 3D view.")]
        public LegendBox3D LegendBox
        {
            get
            {
                return this.m_legendBox3D;
            }
            // The legend box setter only stores and notifies. It does not invalidate any draw
            // data.
            set
            {
                this.SetValue_LegendBox3D(value);
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Zoom, pan and rotation options.
        /// </summary>
        [Description("Zoom, pan and rotation options.")]
        public ZoomPanOptions3D ZoomPanOptions
        {
            get
            {
                return this.m_zoomPanOptions;
            }
            // Zoom, pan and rotation options are stored through SetValue_zoomPanOptions3D and then
            // announced.
            set
            {
                this.SetValue_zoomPanOptions3D(value);
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Framebox that shows the graph area, in extension to walls.
        /// </summary>
        [Description("Framebox that shows the graph area, in extension to walls.")]
        public FrameBox FrameBox
        {
            get
            {
                return FrameBoxGraphic3D; // m_frameBox (the settings, m_frameBoxInt)
            }
            // Forwards to FrameBoxGraphic3D without calling ExecPropertyChanged itself, so any
            // notification for this property depends on that property's setter.
            set
            {
                FrameBoxGraphic3D = value;
            }
        }

        /// <summary>
        /// VolumeModel list
        /// </summary>
        [Category("ChartSeries3D"), Description("VolumeModel list")]
        public VolumeModelList VolumeModels
        {
            get
            {
                return this.m_listVolumeModels;
            }
            // Volume models follow the same assign, re-parent non-null items, null-to-empty and
            // notify steps as the other model lists.
            set
            {
                this.m_listVolumeModels = value;
                if (this.m_listVolumeModels != null)
                {
                    foreach (VolumeModel model in this.m_listVolumeModels)
                    {
                        if (model != null)
                        {
                            model.ChangeParentChartNode(this);
                        }
                    }
                }
                else
                {
                    this.m_listVolumeModels = new VolumeModelList();
                }
                this.ExecPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Data cursor shows series data value at or near mouse position.
        /// </summary>
        [Category("Chart"), Description("Data cursor shows series data value at or near mouse position.")]
        public DataCursor3D DataCursor
        {
            get
            {
                return m_dataCursor;
            }
            // Goes through SetDataCursor3D rather than writing the field, so a replaced cursor is
            // disposed and the new one is re-parented before the notification.
            set
            {
                SetDataCursor3D(value);
                ExecPropertyChanged(this, this, 0u, "");
            }
        }

        #endregion

        #region Methods (private helpers in View3D)
        /// <summary>
        /// A previous cursor is disposed only when it differs from the incoming one. For example,
        /// assigning the current cursor again skips Dispose and just re-parents it. Assigning null
        /// disposes the old cursor and leaves the field null.
        /// </summary>
        internal void SetDataCursor3D(DataCursor3D dataCursor)
        {
            // The reference comparison keeps the method from disposing the very cursor it is about
            // to store.
            if (m_dataCursor != null && m_dataCursor != dataCursor)
            {
                m_dataCursor.Dispose();
            }
            m_dataCursor = dataCursor;
            if (m_dataCursor != null)
            {
                // Re-parenting is skipped for null, so a cleared cursor leaves m_dataCursor null.
                m_dataCursor.ChangeParentChartNode(this);
            }
        }

        /// <summary>
        /// Returns the stored DataCursor3D typed as the base DataCursor. This is null after the
        /// DataCursor property has been set to null.
        /// </summary>
        internal override DataCursor FetchAssociatedDataCursor()
        {
            return m_dataCursor;
        }

        #endregion

    }
}

/*
 * Implements a 3D data cursor that finds the data value nearest the mouse and builds what is
 * needed to show it: axis value labels, triangular value indicators on the axis walls, a haircross
 * line set, a tracking marker and result table rows. TrackPosition does the search over every
 * visible, tracking-enabled series, polygon and mesh model of the owning View3D, stores the winner
 * in m_cursorData, and then calls the Prepare and Update methods that turn it into draw data. The
 * Render methods only draw that stored draw data, each between BeginCursorDrawing and
 * EndCursorDrawing, so a TrackPosition call must come before them. m_view is assigned in
 * SetSubNodeOwners and must be set before tracking, because every coordinate conversion goes
 * through it. Dependency property callbacks copy new values into the m_ fields that the drawing
 * code reads, then invalidate the chart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.RenderingDefinitions;
using RenderingEngine = ElvaRo.RenderingEngine;
using View3D = ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// LanneRen 3D data cursor setup class.
    /// </summary>
    [Serializable]
    [DescriptionAttribute("DataCursor shows information about the closest data value to the mouse cursor."), TypeConverter(typeof(GeneralTypeConverter))]
    public class DataCursor3D : DataCursor
    {
        /// <summary>
        /// Axis indicator length.
        /// </summary>
        internal double m_dAxisIndicatorLength = 5.0;
        /// <summary>
        /// Axis indicator width.
        /// </summary>
        internal double m_dAxisIndicatorWidth = 2.5;
        /// <summary>
        /// True if the axis value indicators are drawn towards the inside of the axis walls.
        /// </summary>
        internal bool m_bLabelIndicatorInside = true;
        /// <summary>
        ///  Step width for axis value indicator line.
        /// </summary>
        [NonSerialized] private float m_fIndicatorStep = 0.55f;
        /// <summary>
        /// Label format for X-axis indicator
        /// </summary>
        [NonSerialized] private string m_strIndicatorLabelX = global::tastd.anfys(33194);
        /// <summary>
        /// Label format for Y-axis indicator
        /// </summary>
        [NonSerialized] private string m_strIndicatorLabelY = global::tastd.anfys(33194);
        /// <summary>
        /// Label format for Z-axis indicator
        /// </summary>
        [NonSerialized] private string m_strIndicatorLabelZ = global::tastd.anfys(33194);
        /// <summary>
        /// Marker style for tracking.
        /// </summary>
        internal PointStyleBasic3D m_trackingPointStyle;
        /// <summary>
        /// Style for haircross line.
        /// </summary>
        internal LineStyle m_lineStyle;

        #region non-serialisable variables

        /// <summary>
        /// Working state for one tracking pass: closest item and data point, formatted label
        /// strings, their measured rectangles, indicator triangles and their draw data.
        /// UpdateTrackingState sets it to null, and TrackPosition recreates it on its next call.
        /// </summary>
        [NonSerialized] internal DataCursorItems3D m_cursorData;
        /// <summary>
        /// The owning view, taken from m_owner in SetSubNodeOwners. It stays null when the owner is
        /// not a View3D, and the conversion and drawing code here uses it without a check.
        /// </summary>
        [NonSerialized] private View3D m_view;
        /// <summary>
        /// Caches the world-space haircross and tick points for the current cursor value.
        /// PrepareLabels resets it and fills it on each pass.
        /// </summary>
        [NonSerialized] internal DataCursorAxisTickGrid m_axisTickGrid;

        #region shader program IDs

        /// <summary>
        /// Passed to LoadEffect, followed by a trailing 0, in ApplyTrackingPointEffect. Until
        /// SetShaderProgramIds is called, these hold the int default of 0.
        /// </summary>
        [NonSerialized] private int m_iShaderProgramId0;
        [NonSerialized] private int m_iShaderProgramId1;
        [NonSerialized] private int m_iShaderProgramId2;

        #endregion

        #endregion

        #region dependency

        /// <summary>
        /// Axis value indicator length
        /// </summary>
        [DescriptionAttribute("Axis value indicator length. This is a dependency property.")]
        public double IndicatorLength
        {
            // The drawing code does not read this getter. It reads m_dAxisIndicatorLength, which
            // OnIndicatorLengthChanged keeps in step with the property.
            get { return (double)GetValue(IndicatorLengthProperty); }
            set { SetValue(IndicatorLengthProperty, value); }
        }

        /// <summary>
        /// Common callback pattern: ChartNode.UpdateValue writes the new value into the field
        /// passed by reference and returns a flag. The chart is invalidated only when that flag is
        /// true.
        /// </summary>
        internal static void OnIndicatorLengthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursor3D instance = (DataCursor3D)sender;
            // The length sets how far each indicator triangle reaches from its axis edge. When
            // indicators point inside, it also sets how far the tick points in
            // DataCursorAxisTickGrid are pushed inward.
            bool redraw = ChartNode.UpdateValue(ref instance.m_dAxisIndicatorLength, (double)e.NewValue);
            if (redraw)
            {
                instance.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Axis value indicator width. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Axis value indicator width. This is a dependency property.")]
        public double IndicatorWidth
        {
            // Backed by m_dAxisIndicatorWidth, which is the full base width of each indicator
            // triangle.
            get { return (double)GetValue(IndicatorWidthProperty); }
            set { SetValue(IndicatorWidthProperty, value); }
        }

        /// <summary>
        /// Same pattern as OnIndicatorLengthChanged. The width is applied as plus and minus half
        /// its value around the indicator apex; for example, 2.5 gives ±1.25.
        /// </summary>
        internal static void OnIndicatorWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursor3D instance = (DataCursor3D)sender;
            bool redraw = ChartNode.UpdateValue(ref instance.m_dAxisIndicatorWidth, (double)e.NewValue);
            if (redraw)
            {
                instance.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Track series following its line. Applicable to LineSeries. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Track series following its line. Applicable to LineSeries. This is a dependency property.")]
        public bool TrackSeries
        {
            get { return (bool)GetValue(TrackSeriesProperty); }
            set { SetValue(TrackSeriesProperty, value); }
        }

        /// <summary>
        /// Writes into m_bTrackSeries, a field declared in the base class rather than here.
        /// </summary>
        internal static void OnTrackSeriesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursor3D instance = (DataCursor3D)sender;
            bool redraw = ChartNode.UpdateValue(ref instance.m_bTrackSeries, (bool)e.NewValue);
            if (redraw)
            {
                instance.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Pixel tolerance for series line tracking. This is a dependency property.
        /// </summary>
        [DescriptionAttribute("Pixel tolerance for series line tracking. This is a dependency property.")]
        public double TrackSeriesPixelTolerance
        {
            get { return (double)GetValue(TrackSeriesPixelToleranceProperty); }
            set { SetValue(TrackSeriesPixelToleranceProperty, value); }
        }

        /// <summary>
        /// Writes into m_dPixelToleranceForTracking, a field declared in the base class.
        /// </summary>
        internal static void OnTrackSeriesPixelToleranceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursor3D instance = (DataCursor3D)sender;
            bool redraw = ChartNode.UpdateValue(ref instance.m_dPixelToleranceForTracking, (double)e.NewValue);
            if (redraw)
            {
                instance.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// TrackingPointStyle has no CLR wrapper in this class and is reached only through its
        /// dependency property. This callback copies the new style into m_trackingPointStyle, which
        /// PrepareTrackingPoint and RenderTrackingPoint read.
        /// </summary>
        internal static void OnTrackingPointStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursor3D instance = (DataCursor3D)sender;
            bool redraw = ChartNode.UpdateValue(ref instance.m_trackingPointStyle, (PointStyleBasic3D)e.NewValue);
            if (redraw)
            {
                instance.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Gets and sets line style. This is a dependency property.
        /// </summary>
        [Description("Gets and sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get { return (LineStyle)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }

        /// <summary>
        /// Unlike the other callbacks, this one compares by reference and does not use UpdateValue.
        /// The value is stored and the chart invalidated unless the field already holds that same
        /// non-null instance. So setting null while the field is null still stores null and still
        /// invalidates.
        /// </summary>
        internal static void OnLineStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataCursor3D cursor = (DataCursor3D)sender;
            LineStyle newValue = (LineStyle)e.NewValue;
            bool unchanged = cursor.m_lineStyle != null && cursor.m_lineStyle == newValue;
            if (!unchanged)
            {
                cursor.m_lineStyle = newValue;
                cursor.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Property names come from tastd.anfys. The registered defaults for length (5.0) and width
        /// (2.5) match the initial field values. TrackSeries defaults to true and the tolerance to
        /// 20.0.
        /// </summary>
        public static readonly DependencyProperty IndicatorLengthProperty = ChartNode.RegisterDependencyProperty<double, DataCursor3D>(global::tastd.anfys(33121), 5.0, new PropertyChangedCallback(OnIndicatorLengthChanged), null, null);
        public static readonly DependencyProperty IndicatorWidthProperty = ChartNode.RegisterDependencyProperty<double, DataCursor3D>(global::tastd.anfys(97937), 2.5, new PropertyChangedCallback(OnIndicatorWidthChanged), null, null);
        public static readonly DependencyProperty TrackSeriesProperty = ChartNode.RegisterDependencyProperty<bool, DataCursor3D>(global::tastd.anfys(97920), true, new PropertyChangedCallback(OnTrackSeriesChanged), null, null);
        public static readonly DependencyProperty TrackSeriesPixelToleranceProperty = ChartNode.RegisterDependencyProperty<double, DataCursor3D>(global::tastd.anfys(97972), 20.0, new PropertyChangedCallback(OnTrackSeriesPixelToleranceChanged), null, null);
        /// <summary>
        /// Both style properties default to null here. SetInitialPropertyValues replaces that by
        /// pushing the instances that Initialize creates.
        /// </summary>
        public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.RegisterDependencyProperty<PointStyleBasic3D, DataCursor3D>(global::tastd.anfys(97966), null, new PropertyChangedCallback(OnTrackingPointStyleChanged), null, null);
        public static readonly DependencyProperty LineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, DataCursor>(global::tastd.anfys(98009), null, new PropertyChangedCallback(OnLineStyleChanged), null, null);

        #endregion

        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public DataCursor3D() : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">IChartNode (owner)</param>
        public DataCursor3D(IChartNode owner) : base(owner)
        {
            // The constructor with no arguments passes a null owner, so the styles and tick grid
            // created in Initialize start without a view. SetSubNodeOwners supplies the view
            // later.
            Initialize();
        }

        /// <summary>
        /// Performs initialization steps.
        /// </summary>
        private void Initialize()
        {
            // A fresh, empty result holder. ClosestItem stays null until TrackPosition finds a
            // match.
            m_cursorData = new DataCursorItems3D();
            // The tick grid is owned by this cursor and reaches the view through this cursor's own
            // owner. Its constructor therefore depends on m_owner already having been set by the
            // base constructor.
            m_axisTickGrid = new DataCursorAxisTickGrid(this);
            // The default haircross line pattern is dotted.
            m_lineStyle = new LineStyle((IChartNode)this) { m_enumPattern = LinePattern.Dot };
            m_trackingPointStyle = new PointStyleBasic3D((IChartNode)this);
            // The default tracking marker is a sphere with detail level 20, sized 2.0 on every
            // axis.
            m_trackingPointStyle.m_shape = PointShape3D.Sphere;
            m_trackingPointStyle.m_iDetailLevel = 20;
            double size = 2.0;
            m_trackingPointStyle.m_size = new SizeDoubleXYZ(size, size, size);
            // Must run after the styles above exist, because it copies their field values into
            // dependency properties.
            SetInitialPropertyValues();
        }
        #endregion

        #region Initialization and updating

        /// <summary>
        /// Updates data series and data cursor visual properties. This method is called automatically by UpdateChartVisualProperties when needed.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt node)
        {
            // Each child's result is ORed into the flag, so the method returns true if the base
            // call or any child call returned true.
            bool flag = false;

            // The base call runs first, before m_owner is read on the next line.
            flag |= base.SetSubNodeOwners(node);

            // This refreshes the view each time owners are reassigned. If the owner is not a
            // View3D, m_view becomes null.
            m_view = m_owner as View3D;

            if (m_results != null)
            {
                // m_results is the result table node from the base class. It is re-owned to this
                // cursor.
                flag |= m_results.SetSubNodeOwners(this);
            }

            if (m_trackingPointStyle != null)
            {
                flag |= m_trackingPointStyle.SetSubNodeOwners(this);
            }

            if (m_axisTickGrid != null)
            {
                // The tick grid's override also re-reads the view through this cursor's owner, so
                // both objects end up with the same View3D.
                flag |= m_axisTickGrid.SetSubNodeOwners(this);
            }

            return flag;
        }

        /// <summary>
        /// Sets the initial line style and tracking point style values into the dependency properties.
        /// </summary>
        private void SetInitialPropertyValues()
        {
            m_lineStyle.Dispose();
            // SetCurrentValue changes the effective value without replacing a local value or
            // binding, so styles bound by a user keep their bindings. Each call feeds the field
            // value back into its own dependency property.
            m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.ShapeProperty, m_trackingPointStyle.m_shape);
            m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.SizeProperty, m_trackingPointStyle.m_size);
            m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.DetailLevelProperty, m_trackingPointStyle.m_iDetailLevel);
            // These calls fire OnTrackingPointStyleChanged and OnLineStyleChanged with the
            // instances that are already in the fields.
            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

        #endregion

        #region overrides

        #region resource management

        /// <summary>
        /// Frees resources, depending on what object is provided.
        /// </summary>
        /// <param name="disposing"></param>
        internal override void UpdateTrackingState(bool disposing)
        {
            // The cursor data is disposed only on the disposing path. The field is cleared in
            // every case, so the next TrackPosition call builds a new DataCursorItems3D.
            if (disposing && m_cursorData != null)
            {
                m_cursorData.Dispose();
            }

            m_cursorData = null;
        }

        /// <summary>
        /// Frees resources on invalidation.
        /// </summary>
        /// <param name="operation"></param>
        internal override void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason operation)
        {
            // Base cleanup runs first. On an engine change, the cursor data, which holds draw data
            // made by the engine, is then released.
            base.FreeDrawData(operation);
            if (operation == global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged)
            {
                UpdateTrackingState(true);
            }
        }
        #endregion

        /// <summary>
        /// Gets snapped annotation color.
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal override ColorRD GetIndicatorColor(ChartNode node)
        {
            // White is the fallback used when the node is null or matches none of the cases below.
            // A mesh model with no materials and no wireframe also stays white.
            ColorRD result = ColorRD.White;
            SeriesBase3D seriesBase3D = node as SeriesBase3D;
            if (seriesBase3D != null)
            {
                // For a series, the color comes from the series itself through
                // GetDataCursorLabelColor.
                result = seriesBase3D.GetDataCursorLabelColor();
            }
            else
            {
                Polygon3D polygon3D = node as Polygon3D;
                if (polygon3D != null)
                {
                    // For a polygon, its material's UI diffuse color is converted to ColorRD.
                    result = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(polygon3D.m_material.m_diffuseColorUI);
                }
                else
                {
                    MeshModel meshModel = node as MeshModel;
                    if (meshModel != null)
                    {
                        // For a mesh, the first material's diffuse color is used first. The
                        // wireframe color is used only when the mesh has no materials and
                        // wireframe rendering is on.
                        if (meshModel.m_materials != null && meshModel.m_materials.Length != 0)
                        {
                            result = meshModel.m_materials[0].m_diffuseColor;
                        }
                        else if (meshModel.m_bRenderWireframe)
                        {
                            result = meshModel.m_colorWireframe;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Gets border color
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        internal override ColorRD GetTitleColor(ChartNode node)
        {
            // Series take their title text color. BarSeries3D is checked next, and any other node
            // falls back to the base class's color.
            ColorRD result;
            SeriesBase3D seriesBase3D = node as SeriesBase3D;
            if (seriesBase3D != null)
            {
                result = seriesBase3D.GetTitleTextColor();
            }
            else
            {
                BarSeries3D barSeries3D = node as BarSeries3D;
                if (barSeries3D != null)
                {
                    result = barSeries3D.GetTitleTextColor();
                }
                else
                {
                    result = base.GetTitleColor(node);
                }
            }
            return result;
        }

        /// <summary>
        /// Renders the tracking point.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="point"></param>
        internal override void PrepareTrackingPoint(RenderingEngine.IRenderingEngine engine, PointFloat point)
        {
            // TrackPosition also checks m_bShowTrackingPoint, so this early return matters only
            // for direct callers.
            if (!m_bShowTrackingPoint)
            {
                return;
            }

            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            // The point parameter is not used for placement. The marker is placed at
            // m_cursorData.ClosestDataPoint, converted with the closest item's own axes.
            // ClosestItem must therefore be a series, polygon or mesh whose axes are all set.
            GetAxes(m_cursorData.ClosestItem, out axisX, out axisY, out axisZ);
            SharpDX.Vector3 position = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, m_cursorData.ClosestDataPoint);
            PointShapeData point3DDrawData = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_trackingPointStyle);
            // The packed color from the style's shape data is replaced with the ARGB of the
            // material's UI diffuse color. The same value is also passed as the single per-point
            // color.
            point3DDrawData.color1 = ExtensionsClass.ToArgb(m_trackingPointStyle.m_material.m_diffuseColorUI);
            // One position, one color, no third array, and a unit scale vector (1,1,1) are passed.
            // The result goes by reference into m_trackingPointDrawData, which RenderTrackingPoint
            // draws later.
            engine.MakePointDrawData3D(ref m_trackingPointDrawData, new SharpDX.Vector3[] { position }, new int[] { point3DDrawData.color1 }, null, new SharpDX.Vector3[]
            {
                new SharpDX.Vector3(1f, 1f, 1f)
            }, point3DDrawData, false);
        }

        /// <summary>
        /// Executes any actions to be done in the beginning of cursor drawing.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="fullSetup"></param>
        internal void BeginCursorDrawing(RenderingEngine.IRenderingEngine engine, bool fullSetup)
        {
            // The view's margins, viewport and clip rectangle are applied, so cursor graphics are
            // limited to the view's margin area.
            engine.SetMargins(m_view.m_iMarginLeft, m_view.m_iMarginTop, m_view.m_iMarginRight, m_view.m_iMarginBottom);
            engine.SetRenderState<ZBufferType>(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
            engine.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);
            RectangleRD viewport = m_view.m_rectfMarginArea;
            engine.SetViewPort(viewport);
            engine.SetClipRect(viewport);
            // CalcCameraProjectionScaling runs before matViewProjection is read on the following
            // lines, so the matrix handed to the engine comes after that update.
            m_view.CalcCameraProjectionScaling();
            engine.PrepareFor3D(m_view.m_bUseFlatShading);
            engine.SetViewAndProjectionMatrix(m_view.m_camera.matViewProjection);
            engine.EnableAntiAlias(true);
            // With culling off, triangles draw from either side. The indicator triangles and the
            // tracking marker therefore show whichever way they face the camera.
            engine.SetRenderState<Cull>(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.None);
            // A full setup is used only for the tracking marker. It loads the view's lights and
            // the camera position, and turns on lighting and specular. Labels and the haircross
            // pass false and draw unlit.
            if (fullSetup)
            {
                ElvaRo.WPF.BindableCharting.RDLight3DList pointsForFloor = LightningChart.amxrn(m_view);
                engine.SetLighting(pointsForFloor, m_view.m_camera.relativeViewPos);
            }

            // m_chart.amxrs receives the opposite of fullSetup.
            m_chart.amxrs(!fullSetup);
            engine.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, fullSetup);
            // Ambient is forced to black, so when lighting is on the marker's shading comes only
            // from the loaded lights.
            engine.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.Color);
            engine.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, fullSetup);
        }

        /// <summary>
        /// Executes any actions to be done after cursor drawing.
        /// </summary>
        /// <param name="engine"></param>
        internal void EndCursorDrawing(RenderingEngine.IRenderingEngine engine)
        {
            // Every render method in this class ends with this call after its 3D draws, which
            // returns the engine to its XY drawing setup.
            engine.InitializeXYDraw();
        }

        /// <summary>
        /// Writes the axis values of the given node into the cursor results.
        /// </summary>
        /// <param name="node"></param>
        internal void UpdateResultValues(ChartNode node)
        {
            // A null node adds nothing. This happens when TrackPosition found no match, because it
            // passes the null ClosestItem here.
            if (node == null)
            {
                return;
            }

            SeriesBase3D series = node as SeriesBase3D;
            string title = null;
            if (series != null)
            {
                // A series uses its description text as the row title.
                title = series.GetDescriptionText();
            }
            else
            {
                Polygon3D polygon = node as Polygon3D;
                if (polygon != null)
                {
                    // A polygon's title is chosen in this order: its Tag text, then its ToString,
                    // then a generated label containing its index in the view's polygon list.
                    // IndexOf gives -1 for a polygon that is not in that list.
                    if (polygon.Tag != null)
                    {
                        title = polygon.Tag.ToString();
                    }
                    if (string.IsNullOrEmpty(title))
                    {
                        title = polygon.ToString();
                        if (string.IsNullOrEmpty(title))
                        {
                            title = $"{tastd.anfys(33236)}{m_view.m_listPolygons.IndexOf(polygon)}{tastd.anfys(33247)}";
                        }
                    }
                }
                else
                {
                    MeshModel meshModel = node as MeshModel;
                    if (meshModel != null)
                    {
                        // A mesh's title is chosen in this order: its model file name without the
                        // extension, then its Tag text, then a generated label with its index in
                        // the view's mesh list. A null file name yields null, so the next step is
                        // used.
                        title = Path.GetFileNameWithoutExtension(meshModel.m_strModelFileName);
                        if (string.IsNullOrEmpty(title))
                        {
                            if (meshModel.Tag != null)
                            {
                                title = meshModel.Tag.ToString();
                            }
                            if (string.IsNullOrEmpty(title))
                            {
                                title = $"{tastd.anfys(33241)}{m_view.m_listMeshModels.IndexOf(meshModel)}{tastd.anfys(33247)}";
                            }
                        }
                    }
                }
            }

            // One row is added per axis, in X, Y, Z order. Each row holds the label text formatted
            // by UpdateAxisValueIndicators. If that method returned early on this pass, the
            // strings are whatever m_cursorData already held.
            List<string> values = new List<string>();
            values.Add(m_cursorData.StrXLabel);
            AddResultRow(node, title, global::tastd.anfys(33228), values);
            values.Clear();
            values.Add(m_cursorData.StrYLabel);
            AddResultRow(node, title, global::tastd.anfys(33230), values);
            values.Clear();
            values.Add(m_cursorData.StrZLabel);
            AddResultRow(node, title, global::tastd.anfys(33224), values);
        }

        /// <summary>
        /// Sets the shader program IDs used for the tracking point effect.
        /// </summary>
        internal void SetShaderProgramIds(int shaderProgramId0, int shaderProgramId1, int shaderProgramId2)
        {
            // The IDs take effect only if set before the first effect load.
            // ApplyTrackingPointEffect loads an effect only when none is loaded yet.
            m_iShaderProgramId0 = shaderProgramId0;
            m_iShaderProgramId1 = shaderProgramId1;
            m_iShaderProgramId2 = shaderProgramId2;
        }

        /// <summary>
        /// Sets up the effect and its parameters for rendering the tracking point.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="color"></param>
        private void ApplyTrackingPointEffect(RenderingEngine.IRenderingEngine engine, ColorRD color)
        {
            // The effect is loaded once and then reused. The second check below skips all
            // parameter setup if the load did not produce a loaded effect.
            if (!engine.CurrentEffectLoaded())
            {
                engine.CurrentEffectSet(engine.LoadEffect(EffectFlags.BasicEffect, new int[] { m_iShaderProgramId0, m_iShaderProgramId1, m_iShaderProgramId2, 0 }));
            }

            if (engine.CurrentEffectLoaded())
            {
                // The technique and parameter names come from tastd.anfys. The values set are the
                // view-projection matrix, the camera position, two integer zeros and the given
                // color.
                engine.CurrentEffectSetTechnique(global::tastd.anfys(33226));
                engine.CurrentEffectSetValue(global::tastd.anfys(33278), m_view.m_camera.matViewProjection);
                engine.CurrentEffectSetValue(global::tastd.anfys(33258), m_view.m_camera.relativeViewPos);
                engine.CurrentEffectSetValue(global::tastd.anfys(33054), 0);
                engine.CurrentEffectSetValue(global::tastd.anfys(33026), 0);
                engine.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::tastd.anfys(33072), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(color));
                // The three offsets are minus half of the view's width, height and depth. For
                // example, a width of 200 gives -100.
                engine.CurrentEffectSetValue(global::tastd.anfys(33062), (float)(-m_view.m_dimensions.m_dWidth / 2.0));
                engine.CurrentEffectSetValue(global::tastd.anfys(33059), (float)(-m_view.m_dimensions.m_dHeight / 2.0));
                engine.CurrentEffectSetValue(global::tastd.anfys(33066), (float)(-m_view.m_dimensions.m_dDepth / 2.0));
                // The axis-range clipping flag is passed as an integer: 1 when
                // m_bClipDrawingOnAxesRange is set, otherwise 0.
                engine.CurrentEffectSetValue(global::tastd.anfys(33111), m_chart.m_bClipDrawingOnAxesRange ? 1 : 0);
                // The reciprocal of the client size is passed. For example, 800 by 600 pixels
                // gives (0.00125, 0.0016667).
                engine.CurrentEffectSetValue<SharpDX.Vector2>(global::tastd.anfys(33114), new SharpDX.Vector2(1f / m_chart.m_iClientSizeW, 1f / m_chart.m_iClientSizeH));
                engine.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::tastd.anfys(33095), new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 0f));
                // Changes are committed before m_chart.amxrr is called with the view.
                engine.CurrentEffectCommitChanges();
                m_chart.amxrr(m_view);
            }
        }

        /// <summary>
        /// Renders the tracking point into the scene.
        /// </summary>
        /// <param name="engine"></param>
        internal override void RenderTrackingPoint(RenderingEngine.IRenderingEngine engine)
        {
            // A full setup is used, so the marker is lit, unlike the labels and the haircross.
            BeginCursorDrawing(engine, true);
            RenderingEngine.RenderingEngineBase.Material material = m_trackingPointStyle.m_material.m_material;
            // The effect path runs only when the engine reports DirectX version 9. The material's
            // specular color is passed to the effect as its color value.
            bool useEffect = engine.GetDirectX() == 9;
            if (useEffect)
            {
                ApplyTrackingPointEffect(engine, material.m_specularColor);
                // The effect begin and pass 0 wrap the single draw and are closed in reverse order
                // after it.
                engine.CurrentEffectBegin();
                engine.CurrentEffectBeginPass(0);
            }

            engine.SetMaterial(material);
            engine.DrawWithDrawData(m_trackingPointDrawData);
            if (useEffect)
            {
                engine.CurrentEffectEndPass();
                engine.CurrentEffectEnd();
            }

            EndCursorDrawing(engine);
        }

        /// <summary>
        /// Calculates coordinates in screen coordinates and assigns to results as well as calls the drawing of axis value indicator.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="mousePoint"></param>
        /// <param name="update"></param>
        internal override PointFloat TrackPosition(RenderingEngine.IRenderingEngine engine, PointFloat mousePoint, bool update)
        {
            // The cursor data is recreated here after UpdateTrackingState or an engine change
            // cleared it. That keeps every later step in this method able to use it.
            if (m_cursorData == null)
            {
                m_cursorData = new DataCursorItems3D();
            }

            // A pick ray is cast from the mouse position, and a Moved event with no button is
            // built. The view's ray casting fills the hit list below with the series it hits.
            SharpDX.Ray ray = m_view.CreatePickRay(new SharpDX.Vector2(mousePoint.X, mousePoint.Y));
            UserInteractiveDeviceEventArgs userInteractiveDeviceEventArgs = new UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton.None, UserInteractiveDeviceButtonState.Pressed, new CoordXY(mousePoint.X, mousePoint.Y), 0, UserInteractiveDeviceEventType.Moved);
            List<SeriesBase3D> all3DSeries = m_view.GetAll3DSeries();
            List<UserInteractiveObjectHitInfo3D> combinedSortedSeriesPointsDuringRealTime = new List<UserInteractiveObjectHitInfo3D>();
            m_view.HandleSeriesRayCastings(all3DSeries, combinedSortedSeriesPointsDuringRealTime, (int)mousePoint.X, (int)mousePoint.Y, ray, userInteractiveDeviceEventArgs);
            List<IDataCursor<PointDouble3D>> trackables = new List<IDataCursor<PointDouble3D>>();
            // Series, polygons and meshes each count only when cursor tracking is enabled on them
            // and they are visible. The null checks drop empty entries in the view's lists.
            foreach (SeriesBase3D seriesBase3D in all3DSeries)
            {
                IDataCursor<PointDouble3D> dataCursor = seriesBase3D;
                if (dataCursor != null && seriesBase3D.m_bEnableCursorTracking && seriesBase3D.m_bVisible)
                {
                    trackables.Add(dataCursor);
                }
            }

            foreach (Polygon3D polygon3D in m_view.m_listPolygons)
            {
                if (polygon3D != null && polygon3D.m_bEnableCursorTracking && polygon3D.m_bVisible)
                {
                    trackables.Add(polygon3D);
                }
            }

            foreach (MeshModel meshModel in m_view.m_listMeshModels)
            {
                if (meshModel != null && meshModel.m_bEnableCursorTracking && meshModel.m_bVisible)
                {
                    trackables.Add(meshModel);
                }
            }

            // The search state starts empty. nearestDistance begins at float.MaxValue, so the
            // first candidate with a usable value is always accepted.
            float nearestDistance = float.MaxValue;
            PointFloat result = PointFloat.NaN;
            // ClosestItem is cleared before the search. If no candidate qualifies, later steps see
            // null and skip their work.
            m_cursorData.ClosestItem = null;
            PointDouble3D nearestValue = PointDouble3D.NaN;
            List<IDataCursor<PointDouble3D>> equalMatches = new List<IDataCursor<PointDouble3D>>(10);
            float nearestCameraDistance = float.MaxValue;
            SharpDX.Vector3 cameraPosition = m_view.m_camera.relativeViewPos;

            // Each candidate reports its nearest source point, that point's pixel position and a
            // distance metric. A NaN Y marks a candidate with no usable point, and it is skipped.
            foreach (IDataCursor<PointDouble3D> candidate in trackables)
            {
                PointFloat pixelPoint;
                float distanceMetric;
                PointDouble3D candidateValue = candidate.findNearestSourcePoint(mousePoint.ToChartType(), this, out ElvaRo.WPF.ChartingMVVM.PointFloat pixelPointChart, out distanceMetric);
                pixelPoint = pixelPointChart.ToRenderingType();
                if (!double.IsNaN(candidateValue.Y) && distanceMetric <= nearestDistance)
                {
                    // An exact tie, with the same metric and the same X, Y and Z value, does not
                    // change the winner. The candidate is only remembered so it gets its own
                    // result rows.
                    if (distanceMetric == nearestDistance && candidateValue.X == nearestValue.X && candidateValue.Y == nearestValue.Y && candidateValue.Z == nearestValue.Z)
                    {
                        equalMatches.Add(candidate);
                    }
                    else
                    {
                        AxisX3D axisX;
                        AxisY3D axisY;
                        AxisZ3D axisZ;
                        GetAxes(candidate as ChartNode, out axisX, out axisY, out axisZ);
                        SharpDX.Vector3 position = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, candidateValue);
                        // A candidate wins outright if it is the first accepted one or beats the
                        // current metric by more than 10. Otherwise the one nearer the camera
                        // wins. For example, with a current metric of 30, a candidate at 15 wins
                        // outright, while one at 25 wins only if it is closer to the camera.
                        if (nearestCameraDistance == float.MaxValue || 10f < nearestDistance - distanceMetric)
                        {
                            result = pixelPoint;
                            nearestDistance = distanceMetric;
                            nearestValue = candidateValue;
                            m_cursorData.ClosestItem = candidate as ChartNode;
                            m_cursorData.ClosestDataPoint = nearestValue;
                            // Squared distances are enough here, because they are only compared
                            // with each other.
                            nearestCameraDistance = MathRoutines.DistanceOfPointsSquared(position, cameraPosition);
                        }
                        else
                        {
                            float cameraDistance = MathRoutines.DistanceOfPointsSquared(position, cameraPosition);
                            if (cameraDistance < nearestCameraDistance)
                            {
                                // A closer-to-camera winner discards earlier tied matches, because
                                // they tied with the item it replaces.
                                equalMatches.Clear();
                                result = pixelPoint;
                                nearestDistance = distanceMetric;
                                nearestValue = candidateValue;
                                m_cursorData.ClosestItem = candidate as ChartNode;
                                m_cursorData.ClosestDataPoint = nearestValue;
                                nearestCameraDistance = cameraDistance;
                            }
                        }
                    }
                }
            }

            // Both calls also run when nothing was found. With a null node, each returns without
            // doing anything.
            UpdateAxisValueIndicators(engine, result, nearestValue, m_cursorData.ClosestItem);
            UpdateResultValues(m_cursorData.ClosestItem);

            // Each exactly tied item adds its own X, Y and Z rows under its own title, using the
            // same label strings.
            foreach (IDataCursor<PointDouble3D> match in equalMatches)
            {
                UpdateResultValues(match as ChartNode);
            }

            // A NaN result means no candidate was accepted. The haircross, marker and table are
            // then not prepared, and NaN is returned to the caller.
            if (!float.IsNaN(result.X))
            {
                if (m_bShowHaircross)
                {
                    PrepareLabels(engine, result);
                }

                if (m_bShowTrackingPoint)
                {
                    PrepareTrackingPoint(engine, result);
                }

                PrepareResultTable(engine, result);
            }

            return result;
        }

        /// <summary>
        /// Renders the haircross.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="point"></param>
        internal override void PrepareLabels(RenderingEngine.IRenderingEngine engine, PointFloat point)
        {
            // The haircross is built from the cached tick grid points. The axes of the closest
            // item must all be non-null, which TrackPosition ensures by calling this only after a
            // match.
            if (!m_bShowHaircross)
            {
                return;
            }

            PointDouble3D cursorValue = m_cursorData.ClosestDataPoint;
            // Owners are set again first, so the grid uses the current view. Reset then clears the
            // cache for the new cursor value and indicator sizes.
            m_axisTickGrid.SetSubNodeOwners(this);
            m_axisTickGrid.Reset(cursorValue, m_dAxisIndicatorLength, m_dAxisIndicatorWidth);
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(m_cursorData.ClosestItem, out axisX, out axisY, out axisZ);

            // Each axis adds four indices: the cursor point, the cursor projected onto one axis
            // bound (twice), and the tick point at the axis position. That makes 12 entries in
            // all. For example, an X axis with a location outside the three listed cases uses 0,
            // 2, 2, 10: the Y start bound, then the tick at Y start and Z start.
            List<int> list = new List<int>(12);
            AxisXLocation3D location = axisX.m_location;
            switch (location)
            {
                default:
                    list.Add(0);
                    list.Add(2);
                    list.Add(2);
                    list.Add(10);
                    break;
                case AxisXLocation3D.BottomBack:
                    list.Add(0);
                    list.Add(2);
                    list.Add(2);
                    list.Add(14);
                    break;
                case AxisXLocation3D.TopBack:
                    list.Add(0);
                    list.Add(1);
                    list.Add(1);
                    list.Add(13);
                    break;
                case AxisXLocation3D.TopFront:
                    list.Add(0);
                    list.Add(1);
                    list.Add(1);
                    list.Add(9);
                    break;
            }

            // For the Y axis, the projection is onto the X start bound (5) or the X end bound (6),
            // matching a left or right axis. The tick is at the front (Z start) or back (Z end) on
            // that side.
            AxisYLocation3D location2 = axisY.m_location;
            switch (location2)
            {
                default:
                    list.Add(0);
                    list.Add(5);
                    list.Add(5);
                    list.Add(7);
                    break;
                case AxisYLocation3D.FrontRight:
                    list.Add(0);
                    list.Add(6);
                    list.Add(6);
                    list.Add(8);
                    break;
                case AxisYLocation3D.BackLeft:
                    list.Add(0);
                    list.Add(5);
                    list.Add(5);
                    list.Add(11);
                    break;
                case AxisYLocation3D.BackRight:
                    list.Add(0);
                    list.Add(6);
                    list.Add(6);
                    list.Add(12);
                    break;
            }

            // For the Z axis, the projection is onto the Y start bound (2) or the Y end bound (1).
            // The tick is at the X start or X end corner that matches the axis location.
            AxisZLocation3D location3 = axisZ.m_location;
            switch (location3)
            {
                default:
                    list.Add(0);
                    list.Add(2);
                    list.Add(2);
                    list.Add(18);
                    break;
                case AxisZLocation3D.BottomLeft:
                    list.Add(0);
                    list.Add(2);
                    list.Add(2);
                    list.Add(17);
                    break;
                case AxisZLocation3D.TopRight:
                    list.Add(0);
                    list.Add(1);
                    list.Add(1);
                    list.Add(16);
                    break;
                case AxisZLocation3D.TopLeft:
                    list.Add(0);
                    list.Add(1);
                    list.Add(1);
                    list.Add(15);
                    break;
            }

            SharpDX.Vector3[] array = new SharpDX.Vector3[list.Count];
            // CalculatePoint skips indices it has already computed since the last Reset. Index 0
            // and the repeated projections are therefore computed once.
            for (int i = 0; i < list.Count; i++)
            {
                m_axisTickGrid.CalculatePoint(list[i]);
                array[i] = m_axisTickGrid.GetPoint(list[i]);
            }

            // Width, pattern, pattern scale, anti-aliasing and color all come from m_lineStyle.
            // The result is stored by reference in m_cursorDrawData, which RenderHaircross draws.
            engine.UpdateLineDrawData3D(ref m_cursorDrawData, array, true, (float)m_lineStyle.m_dWidth, global::ElvaRo.RenderingDefinitions.LineOptimization.Hairline, (global::ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color, global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
        }

        /// <summary>
        /// Draws value indicator on X-axis.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="value"></param>
        /// <param name="node"></param>
        /// <param name="color"></param>
        private void DrawXAxisValueIndicator(RenderingEngine.IRenderingEngine engine, PointDouble3D value, ChartNode node, ColorRD color)
        {
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(node, out axisX, out axisY, out axisZ);
            // The three-point array is allocated once and then overwritten on each call.
            if (m_cursorData.XLabelFillTriangle == null)
            {
                m_cursorData.XLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
            }

            // A reversed axis starts at its maximum. For example, a Y axis from 0 to 100 with
            // m_bReversed set gives a start of 100 and an end of 0.
            double dYStart = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            double dYEnd = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
            double dZStart = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            double dZEnd = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;
            // Bottom locations use the Y start and top locations the Y end. Front uses the Z start
            // and back the Z end. A location outside these four cases leaves the triangle array as
            // it was.
            switch (axisX.m_location)
            {
                case AxisXLocation3D.BottomFront:
                    {
                        // The apex sits at the cursor's X value on the chosen edge. Every vertex
                        // is passed through ShiftTowardsCameraRemoveZFight with step
                        // m_fIndicatorStep.
                        SharpDX.Vector3 vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, value.X, dYStart, dZStart);
                        m_cursorData.XLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        // Front edges offset by plus the length when indicators point inside, and
                        // back edges use the opposite sign, so both point into the box. For
                        // example, length 5 and width 2.5 give base points at X ± 1.25 and Z + 5.
                        float offset = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                        vector.X += (float)(m_dAxisIndicatorWidth / 2.0);
                        vector.Z += offset;
                        m_cursorData.XLabelFillTriangle[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        // Subtracting the full width moves from the +half-width base point to the
                        // -half-width base point.
                        vector.X -= (float)m_dAxisIndicatorWidth;
                        m_cursorData.XLabelFillTriangle[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        break;
                    }
                case AxisXLocation3D.TopFront:
                    {
                        SharpDX.Vector3 vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, value.X, dYEnd, dZStart);
                        m_cursorData.XLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        float offset = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                        vector.X += (float)(m_dAxisIndicatorWidth / 2.0);
                        vector.Z += offset;
                        m_cursorData.XLabelFillTriangle[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        vector.X -= (float)m_dAxisIndicatorWidth;
                        m_cursorData.XLabelFillTriangle[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        break;
                    }
                case AxisXLocation3D.BottomBack:
                    {
                        SharpDX.Vector3 vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, value.X, dYStart, dZEnd);
                        m_cursorData.XLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        // On back edges the signs are reversed. The inside base sits at Z minus
                        // the length.
                        float offset = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                        vector.X += (float)(m_dAxisIndicatorWidth / 2.0);
                        vector.Z += offset;
                        m_cursorData.XLabelFillTriangle[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        vector.X -= (float)m_dAxisIndicatorWidth;
                        m_cursorData.XLabelFillTriangle[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        break;
                    }
                case AxisXLocation3D.TopBack:
                    {
                        SharpDX.Vector3 vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, value.X, dYEnd, dZEnd);
                        m_cursorData.XLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        float offset = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                        vector.X += (float)(m_dAxisIndicatorWidth / 2.0);
                        vector.Z += offset;
                        m_cursorData.XLabelFillTriangle[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        vector.X -= (float)m_dAxisIndicatorWidth;
                        m_cursorData.XLabelFillTriangle[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                        break;
                    }
            }
            // The draw data is kept in the cursor data and drawn later by RenderLabels. The reference
            // lets the engine reuse or replace the existing object.
            engine.MakeTriangleStripDrawData(ref m_cursorData.XLabelDD, m_cursorData.XLabelFillTriangle, color.Color);
        }

        /// <summary>
        /// Draws value indicator on Y-axis.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="value"></param>
        /// <param name="node"></param>
        /// <param name="color"></param>
        private void DrawYAxisValueIndicator(RenderingEngine.IRenderingEngine engine, PointDouble3D value, ChartNode node, ColorRD color)
        {
            // Same construction as the X indicator, but for the Y value on a vertical edge. The
            // base is spread along Y instead of X.
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(node, out axisX, out axisY, out axisZ);
            if (m_cursorData.YLabelFillTriangle == null)
            {
                m_cursorData.YLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
            }

            double dXStart = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            double dXEnd = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
            double dZStart = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            double dZEnd = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;
            // A Y location outside the three named cases uses the X start and Z start edge, as on
            // the front-left edge.
            SharpDX.Vector3 vector;
            float offset;
            switch (axisY.m_location)
            {
                default:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXStart, value.Y, dZStart);
                    m_cursorData.YLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                    break;
                case AxisYLocation3D.FrontRight:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXEnd, value.Y, dZStart);
                    m_cursorData.YLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                    break;
                case AxisYLocation3D.BackLeft:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXStart, value.Y, dZEnd);
                    m_cursorData.YLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                    break;
                case AxisYLocation3D.BackRight:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXEnd, value.Y, dZEnd);
                    m_cursorData.YLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                    break;
            }

            // The second vertex is half a width above the apex and pushed along Z by the offset
            // before its shift toward the camera.
            vector.Y += (float)(m_dAxisIndicatorWidth / 2.0);
            vector.Z += offset;
            m_cursorData.YLabelFillTriangle[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
            // The third vertex is built from the already shifted apex and second vertex and is not
            // shifted again. It takes the apex's X, the apex's Y minus half the width, and the
            // second vertex's Z. With width 2.5, it is 1.25 below the apex.
            m_cursorData.YLabelFillTriangle[2].X = m_cursorData.YLabelFillTriangle[0].X;
            m_cursorData.YLabelFillTriangle[2].Y = m_cursorData.YLabelFillTriangle[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
            m_cursorData.YLabelFillTriangle[2].Z = m_cursorData.YLabelFillTriangle[1].Z;

            engine.MakeTriangleStripDrawData(ref m_cursorData.YLabelDD, m_cursorData.YLabelFillTriangle, color.Color);
        }

        /// <summary>
        /// Draws value indicator on Z-axis.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="value"></param>
        /// <param name="node"></param>
        /// <param name="color"></param>
        private void DrawZAxisValueIndicator(RenderingEngine.IRenderingEngine engine, PointDouble3D value, ChartNode node, ColorRD color)
        {
            // Same idea for the Z value. The apex sits on an X and Y edge, the triangle reaches
            // along X, and its base is spread along Z.
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(node, out axisX, out axisY, out axisZ);
            if (m_cursorData.ZLabelFillTriangle == null)
            {
                m_cursorData.ZLabelFillTriangle = new ElvaRo.RenderingDefinitions.PointFloat3D[3];
            }

            double dXStart = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            double dXEnd = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
            double dYStart = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            double dYEnd = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
            // A Z location outside the three named cases uses the X end and Y start edge.
            // Right-side edges offset by minus the length when inside, and left-side edges by plus
            // the length.
            SharpDX.Vector3 vector;
            float offset;
            switch (axisZ.m_location)
            {
                default:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXEnd, dYStart, value.Z);
                    m_cursorData.ZLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                    break;
                case AxisZLocation3D.BottomLeft:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXStart, dYStart, value.Z);
                    m_cursorData.ZLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                    break;
                case AxisZLocation3D.TopRight:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXEnd, dYEnd, value.Z);
                    m_cursorData.ZLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                    break;
                case AxisZLocation3D.TopLeft:
                    vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, dXStart, dYEnd, value.Z);
                    m_cursorData.ZLabelFillTriangle[0] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
                    offset = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                    break;
            }

            vector.X += offset;
            // The base runs from Z minus half the width to Z plus half the width. Each end is
            // shifted toward the camera separately.
            vector.Z -= (float)m_dAxisIndicatorWidth / 2f;
            m_cursorData.ZLabelFillTriangle[1] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));
            vector.Z += (float)m_dAxisIndicatorWidth;
            m_cursorData.ZLabelFillTriangle[2] = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDPointFloat3D(m_view.ShiftTowardsCameraRemoveZFight(vector, m_fIndicatorStep));

            engine.MakeTriangleStripDrawData(ref m_cursorData.ZLabelDD, m_cursorData.ZLabelFillTriangle, color.Color);
        }

        /// <summary>
        /// Gets axes
        /// </summary>
        /// <param name="node"></param>
        /// <param name="axisX"></param>
        /// <param name="axisY"></param>
        /// <param name="axisZ"></param>
        private void GetAxes(ChartNode node, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ)
        {
            // All three axes stay null for a null node or any other node type. The `as` casts also
            // give null for axes that are not the 3D axis types.
            axisX = null;
            axisY = null;
            axisZ = null;
            SeriesBase3D seriesBase3D = node as SeriesBase3D;
            if (seriesBase3D != null)
            {
                axisX = seriesBase3D.m_axisX as AxisX3D;
                axisY = seriesBase3D.m_axisY as AxisY3D;
                axisZ = seriesBase3D.m_axisZ as AxisZ3D;
                return;
            }

            // For a polygon, the axes come from its mtywy, m_yAxis and mtyxa fields.
            Polygon3D polygon3D = node as Polygon3D;
            if (polygon3D != null)
            {
                axisX = polygon3D.mtywy as AxisX3D;
                axisY = polygon3D.m_yAxis as AxisY3D;
                axisZ = polygon3D.mtyxa as AxisZ3D;
                return;
            }

            MeshModel meshModel = node as MeshModel;
            if (meshModel != null)
            {
                axisX = meshModel.m_xAxis as AxisX3D;
                axisY = meshModel.m_yAxis as AxisY3D;
                axisZ = meshModel.m_zAxis as AxisZ3D;
            }
        }

        /// <summary>
        /// Formats the axis value label and measures its size.
        /// </summary>
        private void FormatIndicatorLabel(RenderingEngine.IRenderingEngine engine, float position, Axis3DBase axis, double value, ref string format, ref string text, ref RectangleRD textBounds)
        {
            // The label format starts from a tastd.anfys string and is then replaced by one of the
            // branches below.
            string labelFormat = global::tastd.anfys(33127);
            // The axis's major division magnitude is scaled down by 100. For example, a magnitude
            // of 10 gives 0.1 for the automatic format calculation.
            double magnitude = axis.m_dMajorDivMagnitude / 100.0;
            if (axis.m_bAutoFormatLabels)
            {
                // If the magnitude is zero, NaN or infinite, the format passed in is reused. That
                // is the last format stored in the caller's field, or its initial value.
                if (magnitude == 0.0 || double.IsNaN(magnitude) || double.IsInfinity(magnitude))
                {
                    labelFormat = format;
                }
                else
                {
                    // The axis fills labelFormat from the magnitude and its minimum. The rounding
                    // value is not used afterwards.
                    double rounding = 0.0;
                    axis.CalculateAutolabelsFormat(magnitude, ref labelFormat, ref rounding, axis.m_dMinimum);
                }
            }
            else
            {
                // With automatic formatting off, the axis's own time or number format string is
                // used, depending on IsLabelTimeFormat.
                labelFormat = axis.IsLabelTimeFormat() ? axis.m_strLabelsTimeFormat : axis.m_strLabelsNumberFormat;
            }
            // The chosen format is written back, so a later call with an unusable magnitude falls
            // back to it.
            format = labelFormat;
            text = axis.FormatAxisValue(value, labelFormat, labelFormat, true);
            // The text is measured with m_labelEngineFont, and the rectangle is stored through the
            // reference into m_cursorData.
            textBounds = engine.MeasureString(text, m_labelEngineFont);
        }

        /// <summary>
        /// Formats the axis value labels and draws the axis value indicators.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="point"></param>
        /// <param name="value"></param>
        /// <param name="node"></param>
        private void UpdateAxisValueIndicators(RenderingEngine.IRenderingEngine engine, PointFloat point, PointDouble3D value, ChartNode node)
        {
            SeriesBase3D series = node as SeriesBase3D;
            Polygon3D polygon = node as Polygon3D;
            MeshModel meshModel = node as MeshModel;
            // Nothing happens when labels are hidden or the node is not a series, polygon or mesh.
            // The label strings and indicator draw data then keep their previous values.
            if (!m_bShowLabels || (series == null && polygon == null && meshModel == null))
            {
                return;
            }

            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(node, out axisX, out axisY, out axisZ);
            // All three axes are required, because each indicator is placed on an edge given by
            // the other two axes' bounds.
            if (axisX == null || axisY == null || axisZ == null)
            {
                return;
            }

            // Each axis keeps its own remembered format field, so a fallback for one axis does not
            // borrow another axis's format.
            FormatIndicatorLabel(engine, point.X, axisX, value.X, ref m_strIndicatorLabelX, ref m_cursorData.StrXLabel, ref m_cursorData.RectXLabel);
            FormatIndicatorLabel(engine, point.X, axisY, value.Y, ref m_strIndicatorLabelY, ref m_cursorData.StrYLabel, ref m_cursorData.RectYLabel);
            FormatIndicatorLabel(engine, point.X, axisZ, value.Z, ref m_strIndicatorLabelZ, ref m_cursorData.StrZLabel, ref m_cursorData.RectZLabel);
            // All three indicators share the single color from GetIndicatorColor.
            ColorRD color = GetIndicatorColor(node);
            DrawXAxisValueIndicator(engine, value, node, color);
            DrawYAxisValueIndicator(engine, value, node, color);
            DrawZAxisValueIndicator(engine, value, node, color);
        }

        /// <summary>
        /// Renders the haircross and axis value indicator into the FloorDrawing.
        /// </summary>
        /// <param name="engine"></param>
        internal override void RenderLabels(RenderingEngine.IRenderingEngine engine)
        {
            // Labels are drawn unlit, without the marker's full lighting setup. This draws the
            // three triangle draw data built by the Draw...AxisValueIndicator methods.
            BeginCursorDrawing(engine, false);
            engine.DrawWithDrawData(m_cursorData.XLabelDD);
            engine.DrawWithDrawData(m_cursorData.YLabelDD);
            engine.DrawWithDrawData(m_cursorData.ZLabelDD);
            EndCursorDrawing(engine);
        }

        /// <summary>
        /// Draws the line draw data built by PrepareLabels, using the same unlit setup as the
        /// labels.
        /// </summary>
        internal override void RenderHaircross(RenderingEngine.IRenderingEngine engine)
        {
            BeginCursorDrawing(engine, false);
            engine.DrawWithDrawData(m_cursorDrawData);
            EndCursorDrawing(engine);
        }

        /// <summary>
        /// Frees resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The line style is disposed only on the disposing path. The field is cleared in every
            // case, before the base class releases its own resources.
            if (disposing && m_lineStyle != null)
            {
                m_lineStyle.Dispose();
            }
            m_lineStyle = null;
            base.Dispose(disposing);
        }
        #endregion

        #region handling of style notifications

        /// <summary>
        /// For every child notification, this cursor is passed upward as the sender in place of the
        /// original sender.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, object source, uint flags, string propertyName)
        {
            // A change in the line style drops the cached haircross draw data. PrepareLabels then rebuilds
            // it with the new width, pattern and color.
            if (source == m_lineStyle)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_cursorDrawData);
                m_cursorDrawData = null;
            }
            base.ChildPropertyChanged(this, source, flags, propertyName);
        }
        #endregion

        /// <summary>
        /// Return text describing the current state.
        /// </summary>
        /// <returns>Text describing the current state.</returns>
        public override string ToString()
        {
            return "";
        }

        #region child class

        /// <summary>
        /// Calculates the haircross and tick points on the axis walls for the cursor position.
        /// </summary>
        internal class DataCursorAxisTickGrid : ChartNode
        {
            /// <summary>
            /// Indices into the point cache. 0 is the cursor point itself. 1 to 6 are the cursor
            /// moved onto one bound of a single axis. 7 to 18 are tick points on two bounds that
            /// keep the cursor's third coordinate.
            /// </summary>
            internal const int CursorPoint = 0;
            internal const int CursorAtYEnd = 1;
            internal const int CursorAtYStart = 2;
            internal const int CursorAtZStart = 3;
            internal const int CursorAtZEnd = 4;
            internal const int CursorAtXStart = 5;
            internal const int CursorAtXEnd = 6;
            internal const int TickXStartZStart = 7;
            internal const int TickXEndZStart = 8;
            internal const int TickYEndZStart = 9;
            internal const int TickYStartZStart = 10;
            internal const int TickXStartZEnd = 11;
            internal const int TickXEndZEnd = 12;
            internal const int TickYEndZEnd = 13;
            internal const int TickYStartZEnd = 14;
            internal const int TickXStartYEnd = 15;
            internal const int TickXEndYEnd = 16;
            internal const int TickXStartYStart = 17;
            internal const int TickXEndYStart = 18;

            /// <summary>
            /// Parallel arrays of 19 entries: the world points, and flags marking which points are
            /// valid since the last Reset.
            /// </summary>
            [NonSerialized]
            internal SharpDX.Vector3[] m_points;
            [NonSerialized]
            internal bool[] m_pointCalculated;
            [NonSerialized]
            private View3D m_view;
            [NonSerialized]
            private PointDouble3D m_cursorValue;
            [NonSerialized]
            private double m_dIndicatorWidth;
            [NonSerialized]
            private double m_dIndicatorLength;

            public DataCursorAxisTickGrid(IChartNode owner)
            : base(owner)
            {
                // The view is read from this grid's owner's owner. SetSubNodeOwners refreshes it
                // later, because at construction it can still be null.
                m_view = ((ChartNode)m_owner as DataCursor3D).m_owner as View3D;
                // The array size is one more than the highest index (18), which gives 19.
                int count = TickXEndYStart + 1;
                m_points = new SharpDX.Vector3[count];
                m_pointCalculated = new bool[count];
            }

            internal override bool SetSubNodeOwners(IChartNodeInt node)
            {
                bool result = base.SetSubNodeOwners(node);
                // Re-reads the view on each owner reassignment, so it follows the cursor's current
                // View3D.
                SetView(((ChartNode)m_owner as DataCursor3D).m_owner as View3D);
                return result;
            }

            private void SetView(View3D view)
            {
                m_view = view;
            }

            /// <summary>
            /// Only the flags are cleared. Old points stay in m_points until CalculatePoint
            /// overwrites them.
            /// </summary>
            internal void Reset(PointDouble3D cursorValue, double indicatorLength, double indicatorWidth)
            {
                m_cursorValue = cursorValue;
                m_dIndicatorLength = indicatorLength;
                m_dIndicatorWidth = indicatorWidth;
                for (int i = 0; i < m_pointCalculated.Length; i++)
                {
                    m_pointCalculated[i] = false;
                }
            }

            internal void CalculatePoint(int index)
            {
                // A point is computed at most once per Reset. Repeated requests return the cached
                // value.
                if (!m_pointCalculated[index])
                {
                    DataCursor3D dataCursor3D = m_owner as DataCursor3D;
                    // Tick points are pushed inward by the indicator length only when indicators
                    // point inside and labels are shown. Otherwise the offset is 0.
                    double offset = (dataCursor3D.m_bLabelIndicatorInside && dataCursor3D.m_bShowLabels) ? m_dIndicatorLength : 0.0;
                    AxisX3D axisX;
                    AxisY3D axisY;
                    AxisZ3D axisZ;
                    // The axes come from the cursor's closest item, so ClosestItem must have all
                    // three 3D axes.
                    dataCursor3D.GetAxes(dataCursor3D.m_cursorData.ClosestItem, out axisX, out axisY, out axisZ);
                    double dXStart = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
                    double dXEnd = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
                    double dYStart = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
                    double dYEnd = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
                    double dZStart = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
                    double dZEnd = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;
                    switch (index)
                    {
                        case CursorPoint:
                            SetPoint(index, m_cursorValue);
                            break;
                        case CursorAtYEnd:
                            SetPoint(index, m_cursorValue.X, dYEnd, m_cursorValue.Z, 0.0, 0.0, 0.0);
                            break;
                        case CursorAtYStart:
                            SetPoint(index, m_cursorValue.X, dYStart, m_cursorValue.Z, 0.0, 0.0, 0.0);
                            break;
                        case CursorAtZStart:
                            SetPoint(index, m_cursorValue.X, m_cursorValue.Y, dZStart, 0.0, 0.0, 0.0);
                            break;
                        case CursorAtZEnd:
                            SetPoint(index, m_cursorValue.X, m_cursorValue.Y, dZEnd, 0.0, 0.0, 0.0);
                            break;
                        case CursorAtXStart:
                            SetPoint(index, dXStart, m_cursorValue.Y, m_cursorValue.Z, 0.0, 0.0, 0.0);
                            break;
                        case CursorAtXEnd:
                            SetPoint(index, dXEnd, m_cursorValue.Y, m_cursorValue.Z, 0.0, 0.0, 0.0);
                            break;
                        // Ticks at the Z start get +offset along Z and ticks at the Z end get
                        // -offset, so both move into the box. For example, with length 5 and
                        // labels shown inside, index 10 for cursor (3, 7, 20) converts the value
                        // (3, Y start, Z start) and then adds 5 to its Z.
                        case TickXStartZStart:
                            SetPoint(index, dXStart, m_cursorValue.Y, dZStart, 0.0, 0.0, offset);
                            break;
                        case TickXEndZStart:
                            SetPoint(index, dXEnd, m_cursorValue.Y, dZStart, 0.0, 0.0, offset);
                            break;
                        case TickYEndZStart:
                            SetPoint(index, m_cursorValue.X, dYEnd, dZStart, 0.0, 0.0, offset);
                            break;
                        case TickYStartZStart:
                            SetPoint(index, m_cursorValue.X, dYStart, dZStart, 0.0, 0.0, offset);
                            break;
                        case TickXStartZEnd:
                            SetPoint(index, dXStart, m_cursorValue.Y, dZEnd, 0.0, 0.0, -offset);
                            break;
                        case TickXEndZEnd:
                            SetPoint(index, dXEnd, m_cursorValue.Y, dZEnd, 0.0, 0.0, -offset);
                            break;
                        case TickYEndZEnd:
                            SetPoint(index, m_cursorValue.X, dYEnd, dZEnd, 0.0, 0.0, -offset);
                            break;
                        case TickYStartZEnd:
                            SetPoint(index, m_cursorValue.X, dYStart, dZEnd, 0.0, 0.0, -offset);
                            break;
                        // For ticks on the Y bounds, the push is along X: +offset at the X start
                        // and -offset at the X end.
                        case TickXStartYEnd:
                            SetPoint(index, dXStart, dYEnd, m_cursorValue.Z, offset, 0.0, 0.0);
                            break;
                        case TickXEndYEnd:
                            SetPoint(index, dXEnd, dYEnd, m_cursorValue.Z, -offset, 0.0, 0.0);
                            break;
                        case TickXStartYStart:
                            SetPoint(index, dXStart, dYStart, m_cursorValue.Z, offset, 0.0, 0.0);
                            break;
                        case TickXEndYStart:
                            SetPoint(index, dXEnd, dYStart, m_cursorValue.Z, -offset, 0.0, 0.0);
                            break;
                    }
                }
            }

            /// <summary>
            /// The value is converted to world space and shifted toward the camera, and the offset
            /// is added after the shift. The point is then cached and marked as calculated.
            /// </summary>
            private void SetPoint(int index, double x, double y, double z, double offsetX = 0.0, double offsetY = 0.0, double offsetZ = 0.0)
            {
                DataCursor3D dataCursor3D = m_owner as DataCursor3D;
                AxisX3D axisX;
                AxisY3D axisY;
                AxisZ3D axisZ;
                // The axes are looked up again on every call, from the owner's current closest
                // item.
                dataCursor3D.GetAxes(dataCursor3D.m_cursorData.ClosestItem, out axisX, out axisY, out axisZ);
                SharpDX.Vector3 vector = m_view.ConvertValueTo3DWorldCoord(axisX, axisY, axisZ, x, y, z);
                vector = m_view.ShiftTowardsCameraRemoveZFight(vector, dataCursor3D.m_fIndicatorStep);
                vector.X += (float)offsetX;
                vector.Y += (float)offsetY;
                vector.Z += (float)offsetZ;
                m_points[index] = vector;
                m_pointCalculated[index] = true;
            }

            private void SetPoint(int index, PointDouble3D value)
            {
                SetPoint(index, value.X, value.Y, value.Z, 0.0, 0.0, 0.0);
            }

            /// <summary>
            /// Returns the cached entry without checking its flag, so callers run CalculatePoint
            /// for the same index first, as PrepareLabels does.
            /// </summary>
            internal SharpDX.Vector3 GetPoint(int index)
            {
                return m_points[index];
            }

            /// <summary>
            /// Reports whether the index has been computed since the last Reset.
            /// </summary>
            internal bool IsPointCalculated(int index)
            {
                return m_pointCalculated[index];
            }
        }
        #endregion
    }
}

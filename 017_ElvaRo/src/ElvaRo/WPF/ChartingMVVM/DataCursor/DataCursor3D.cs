using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    [Serializable]
    // START CLASS
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursor3D : DataCursor
    {
        //Table formating event.
        [Description("The delegate to use for handlers that receive the FormatText event.")]
        public delegate void ChangeResultContentEventHandler(object sender, View3DDataCursorResultTableFormatEventArgs e);
        [Description("Change result content.")]
        public event ChangeResultContentEventHandler ChangeResultContent
        {
            // Subscribes without a lock. The combined delegate is published only if the field
            // still holds the value it was built from; otherwise the loop retries with the newer
            // value. Concurrent add and remove calls therefore never lose a handler.
            add
            {
                ChangeResultContentEventHandler d = m_changeResultContentEventHandler;
                ChangeResultContentEventHandler f;
                do
                {
                    f = d;
                    ChangeResultContentEventHandler d2 = (ChangeResultContentEventHandler)Delegate.Combine(f, value);
                    d = System.Threading.Interlocked.CompareExchange(ref m_changeResultContentEventHandler, d2, f);
                }
                while (d != f);
            }
            // Uses the same compare-and-swap retry as add. Removing a handler that was never added
            // leaves the field unchanged.
            remove
            {
                ChangeResultContentEventHandler d = m_changeResultContentEventHandler;
                ChangeResultContentEventHandler f;
                do
                {
                    f = d;
                    ChangeResultContentEventHandler d2 = (ChangeResultContentEventHandler)Delegate.Remove(f, value);
                    d = System.Threading.Interlocked.CompareExchange(ref m_changeResultContentEventHandler, d2, f);
                }
                while (d != f);
            }
        }

        #region Instance fields
        // BEGIN Instance fields
        internal double m_dAxisIndicatorWidth = 2.5;
        internal double m_dAxisIndicatorLength = 5;
        internal bool m_bLabelIndicatorInside = true;

        [NonSerialized]
        float m_fUnit = 0.55f;
        [NonSerialized]
        string m_strDefaultFormatX = "DEFAULT_FORMAT";
        [NonSerialized]
        string m_strDefaultFormatY = "DEFAULT_FORMAT";
        [NonSerialized]
        string m_strDefaultFormatZ = "DEFAULT_FORMAT";

        internal PointStyleBasic3D m_trackingPointStyle;
        internal Configure3D m_configure;
        internal LineStyle m_lineStyle;
        [NonSerialized]
        internal DataCursorDrawData3D m_drawData3D;
        [NonSerialized]
        View3D m_view3D;
        [NonSerialized]
        internal AxisIndicatorCoords3D m_axisIndicatorCoords;
        [NonSerialized]
        int m_iVertexLightingROSetIndex;
        [NonSerialized]
        int m_iPixelLightingROSetIndex;
        [NonSerialized]
        int m_iDataStructureROSetIndex;
        //Table formating event.
        [NonSerialized]
        ChangeResultContentEventHandler m_changeResultContentEventHandler;

        // END Instance fields
        #endregion

        #region Public methods

        public DataCursor3D() : this(null)
        {

        }

        public DataCursor3D(IChartNode owner) : base(owner)
        {
            InitDataCursor();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Initialization reports true when the base or any child reports true. Children are
        /// initialized only if present.
        /// </summary>
        internal override bool OnInitialize(IChartNodeInt owner)
        {
            bool bDone = base.OnInitialize(owner);

            if (m_chartNodeOwner is View3D)
            {
                m_view3D = m_chartNodeOwner as View3D;
            }

            if (m_results != null)
            {
                bDone |= m_results.OnInitialize(this);
            }

            if (m_trackingPointStyle != null)
            {
                bDone |= m_trackingPointStyle.OnInitialize(this);
            }
            if (m_axisIndicatorCoords != null)
            {
                bDone |= m_axisIndicatorCoords.OnInitialize(this);
            }

            return bDone;
        }

        /// <summary>
        /// Sets the defaults: dotted cross lines and a sphere tracking point, size 2 on each axis
        /// with detail 20. The fields are then pushed into the dependency properties so both agree.
        /// </summary>
        internal void InitDataCursor()
        {
            m_drawData3D = new DataCursorDrawData3D();
            m_configure = new Configure3D(this);
            m_axisIndicatorCoords = new AxisIndicatorCoords3D(this);
            m_lineStyle = new LineStyle(this);
            m_lineStyle.m_enumPattern = LinePattern.Dot;
            m_trackingPointStyle = new PointStyleBasic3D(this);
            m_trackingPointStyle.m_shape = PointShape3D.Sphere;
            m_trackingPointStyle.m_iDetailLevel = 20;
            double s = 2.0;
            m_trackingPointStyle.m_size = new SizeDoubleXYZ(s, s, s);
            BindPropertiesAndProperties();
        }

        void BindPropertiesAndProperties()
        {
            m_lineStyle.BindPropertiesAndProperties();
            m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.ShapeProperty, m_trackingPointStyle.m_shape);
            m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.SizeProperty, m_trackingPointStyle.m_size);
            m_trackingPointStyle.SetCurrentValue(PointStyleBasic3D.DetailLevelProperty, m_trackingPointStyle.m_iDetailLevel);
            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
            SetCurrentValue(LineStyleProperty, m_lineStyle);
            SetCurrentValue(ConfigureProperty, m_configure);
        }

        /// <summary>
        /// Always drops the draw data. Stored sets are cleared first only on request, and OnFinding
        /// recreates the data on demand.
        /// </summary>
        internal override void ClearBuffer(bool bClearSets)
        {
            if (bClearSets && m_drawData3D != null)
            {
                m_drawData3D.Clear();
            }
            m_drawData3D = null;
        }

        internal override void FreeDrawData(FreeDrawDataMode mode)
        {
            base.FreeDrawData(mode);
            if (mode == FreeDrawDataMode.All)
            {
                ClearBuffer(true);
            }
        }

        /// <summary>
        /// Default is white. For mesh models, the first mesh's ambient color takes priority over
        /// the wireframe color. Other node types stay white.
        /// </summary>
        internal override RenderingDefinitions.ColorRD OnDetermineCursorColor(ChartNode chartNode)
        {
            RenderingDefinitions.ColorRD cursorColor = RenderingDefinitions.ColorRD.White;
            SeriesBase3D series3d = chartNode as SeriesBase3D;
            if (series3d != null)
            { // Series.
                cursorColor = series3d.GetDataCursorColorBrush();
            }
            else
            {
                Polygon3D polygon3d = chartNode as Polygon3D;
                if (polygon3d != null)
                { // Polygon.
                    cursorColor = polygon3d.m_material.m_diffuseColorUI.ToColorRD();
                }
                else
                {
                    MeshModel meshModel3d = chartNode as MeshModel;
                    if (meshModel3d != null)
                    { // Model.
                        if (meshModel3d.m_meshInfos != null && meshModel3d.m_meshInfos.Length > 0)
                        {
                            cursorColor = meshModel3d.m_meshInfos[0].m_ambientLightColor;
                        }
                        else if (meshModel3d.m_bRenderWireframe)
                        {
                            cursorColor = meshModel3d.m_wireframeColor;
                        }
                    }
                }
            }
            return cursorColor;
        }

        internal override RenderingDefinitions.ColorRD OnDetermineCursorTextColor(ChartNode chartNode)
        {
            RenderingDefinitions.ColorRD color = RenderingDefinitions.ColorRD.Black;

            SeriesBase3D series3d = chartNode as SeriesBase3D;
            if (series3d != null)
            {
                color = series3d.GetDataCursorTextColorBrush();
            }
            else
            {
                BarSeries3D bar = chartNode as BarSeries3D;
                if (bar != null)
                {
                    color = bar.GetDataCursorTextColorBrush();
                }
                else
                {
                    color = base.OnDetermineCursorTextColor(chartNode);
                }
            }

            return color;
        }

        /// <summary>
        /// Draws the tracking marker at the found point. Depth writing is off so the marker never
        /// hides geometry drawn after it.
        /// </summary>
        internal override void OnDrawTrackingPoint(IRenderingEngine rEngine, PointFloat mouseScreenPos)
        {
            if (m_bShowTrackingPoint == false)
            {
                return;
            }

            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes4Indicators(m_drawData3D.m_resultIsClosestToCenter, out axisX, out axisY, out axisZ);
            SharpDX.Vector3 trackingPoint3D = m_view3D.ComputePosition(axisX, axisY, axisZ, m_drawData3D.m_PointClosestToCenter);

            JoinedVerticesData verticesData = m_trackingPointStyle.ToJoinedVerticesData();
            // The packed diffuse color is passed as the per-vertex color index.
            verticesData.m_iVertexColorSetIndex = m_trackingPointStyle.m_material.m_diffuseColorUI.ToRawInt32();
            bool writeDepth = false;
            rEngine.DrawVertices(ref m_indicesToCursorVertices, new SharpDX.Vector3[] { trackingPoint3D }, new int[] { verticesData.m_iVertexColorSetIndex }, null, new SharpDX.Vector3[] { new SharpDX.Vector3(1, 1, 1) }, verticesData, writeDepth);
        }

        /// <summary>
        /// Sets shared engine state before any cursor drawing. Lights are set and depth is written
        /// only in the opaque pass. The transparent pass reads depth but does not write it.
        /// </summary>
        internal void PrepareRenderingEngine(IRenderingEngine rEngine, bool opaquePass)
        {

            rEngine.SetMarginsPixels(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);
            rEngine.SetParameter<ZBufferMode>(ParameterIndex.ZBufferMode, ZBufferMode.EnabledForReadingAndWriting);
            rEngine.SetParameter<bool>(ParameterIndex.DrawingFilledPrimitives, true);
            RectangleRD plotAreaScreenRect = m_view3D.m_rectPlotArea;
            rEngine.SetPlotAreaRectangle(plotAreaScreenRect);
            rEngine.SetViewportRectangle(plotAreaScreenRect);

            m_view3D.UpdateLighting();
            rEngine.SetUseFlatShading(m_view3D.m_bUseFlatShading);
            // Set world -> camera -> viewport transformation matrices.
            rEngine.CombineWorldViewportMatrix(m_view3D.m_camera.m_worldViewportMatrix);
            rEngine.UseZBuffer(true);
            rEngine.SetParameter<Cull>(ParameterIndex.SceneCull, Cull.None);

            if (opaquePass)
            {
                RDLight3DList lights3D = LightningChart.PrepareLightsForAction(m_view3D);
                rEngine.SetLighting(lights3D, m_view3D.m_camera.m_VectorCameraPosition);
            }

            // The chart pass flag and the engine's OpaquePass must agree.
            m_chart.SetTransparentPass(!opaquePass);
            rEngine.SetParameter(ParameterIndex.OpaquePass, opaquePass);
            rEngine.SetParameter(ParameterIndex.BackgroundColor, RenderingDefinitions.ColorRD.Black.Color);
            rEngine.SetParameter(ParameterIndex.WriteDepth, opaquePass);
        }

        internal void FinishRenderingEngine(IRenderingEngine rEngine)
        {
            rEngine.FinishDrawing();
        }

        /// <summary>
        /// Adds X, Y and Z rows from the indicator strings prepared during the search. The title
        /// falls back step by step: Tag, then ToString, then an index-based name in the view's
        /// list. The index is -1 if the node is not in the list.
        /// </summary>
        internal void WriteResult(ChartNode chartNode)
        {
            if (chartNode == null)
            {
                return;
            }

            SeriesBase3D series3D = chartNode as SeriesBase3D;
            string title = null;
            List<string> values;
            if (series3D != null)
            {
                title = series3D.GetDataCursorTitle();
            }
            else
            {
                Polygon3D polygon3D = chartNode as Polygon3D;
                if (polygon3D != null)
                {
                    if (polygon3D.Tag != null)
                    {
                        title = polygon3D.Tag.ToString();
                    }
                    if (string.IsNullOrEmpty(title))
                    {
                        title = polygon3D.ToString();
                        if (string.IsNullOrEmpty(title))
                        {
                            title = string.Format("POLYGON_TITLE_{0}", m_view3D.m_listPolygons.IndexOf(polygon3D));
                        }
                    }
                }
                else
                {
                    MeshModel model3D = chartNode as MeshModel;
                    if (model3D != null)
                    {
                        title = Path.GetFileNameWithoutExtension(model3D.m_strModelFileName);
                        if (string.IsNullOrEmpty(title))
                        {
                            if (model3D.Tag != null)
                            {
                                title = model3D.Tag.ToString();
                            }
                            if (string.IsNullOrEmpty(title))
                            {
                                title = string.Format("MODEL_TITLE_{0}", m_view3D.m_listMeshModels.IndexOf(model3D));
                            }
                        }
                    }
                }
            }

            // values is cleared between rows.
            values = new List<string>();
            values.Add(m_drawData3D.m_strXAxisIndicator);
            AddResultRow(chartNode, title, "LABEL_X", values);
            values.Clear();
            values.Add(m_drawData3D.m_strYAxisIndicator);
            AddResultRow(chartNode, title, "LABEL_Y", values);
            values.Clear();
            values.Add(m_drawData3D.m_strZAxisIndicator);
            AddResultRow(chartNode, title, "LABEL_Z", values);
        }

        internal void SetRenderingObjectSetIndices(int vertexLightingROSetIndex, int pixelLightingROSetIndex, int dataStructureROSetIndex)
        {
            m_iVertexLightingROSetIndex = vertexLightingROSetIndex;
            m_iPixelLightingROSetIndex = pixelLightingROSetIndex;
            m_iDataStructureROSetIndex = dataStructureROSetIndex;
        }

        /// <summary>
        /// Creates the basic effect once, using the rendering-object set indices supplied earlier,
        /// and then fills its parameters. Parameters are skipped if the effect still is not active.
        /// </summary>
        void ApplyEffectDiffuse(IRenderingEngine rEngine, RenderingDefinitions.ColorRD diffuse)
        {
            if (rEngine.IsEffectActive() == false)
            {
                rEngine.SetEffect(rEngine.InstantiateShaderTechnique(EffectFlags.BasicEffect,
                    new int[] { m_iVertexLightingROSetIndex, m_iPixelLightingROSetIndex, m_iDataStructureROSetIndex, 0 }));
            }

            if (rEngine.IsEffectActive())
            {
                // Select resource view type. 
                rEngine.SetResourceViewType("worldViewProjectionMatrix");
                // Set world -> viewport transformation matrix.
                rEngine.SetEffectParameter("worldViewportMatrix", m_view3D.m_camera.m_worldViewportMatrix);
                rEngine.SetEffectParameter("worldViewMatrix", m_view3D.m_camera.m_VectorCameraPosition);
                rEngine.SetEffectParameter("worldMatrix", 0);
                rEngine.SetEffectParameter("normalMatrix", 0);
                // Set diffuse material.
                rEngine.SetEffectParameter<SharpDX.Mathematics.Interop.RawColor4>("materialDiffuse", diffuse.ToRawColor4());
                // Set variables used for pixel lighting.
                rEngine.SetEffectParameter("volumeWidthDiv2", (float)(-m_view3D.m_dimensions.m_dWidth / 2));
                rEngine.SetEffectParameter("volumeHeightDiv2", (float)(-m_view3D.m_dimensions.m_dHeight / 2));
                rEngine.SetEffectParameter("volumeDepthDiv2", (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                // Set image based lighting parameters.
                rEngine.SetEffectParameter("imageBasedLighting", m_chart.m_bUseImageBasedLighting ? 1 : 0);
                // Passes reciprocals of the environment texture size. Example: a width of 512
                // gives about 0.00195. A zero size would give infinity.
                rEngine.SetEffectParameter<SharpDX.Vector2>("atlasSize", new SharpDX.Vector2(1f / m_chart.m_iEnvTexWidth, 1f / m_chart.m_iEnvTexHeight));
                rEngine.SetEffectParameter<SharpDX.Mathematics.Interop.RawColor4>("clipPlaneEqu", new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
                // Parameters must be committed before the lights are passed to the effect.
                rEngine.CommitChanges();
                // Set lighting.
                m_chart.PassLightsToEffect(m_view3D);
            }
        }

        /// <summary>
        /// Draws the stored tracking point in the opaque pass. Begin and BeginPass are matched by
        /// EndPass and End only when the effect path is taken, so both checks must use the same
        /// condition.
        /// </summary>
        internal override void OnDraw(IRenderingEngine rEngine)
        {
            PrepareRenderingEngine(rEngine, true);

            RenderingEngineBase.AirMaterials airMaterials = m_trackingPointStyle.m_material.m_airMaterials;

            bool usingFramework = rEngine.UsingFramework() == 9;
            if (usingFramework)
            {
                ApplyEffectDiffuse(rEngine, airMaterials.diffuse);
                rEngine.Begin();
                rEngine.BeginPass(0);
            }

            rEngine.ApplyMaterialForPlainAndTextureMappingOperations(airMaterials);
            rEngine.DrawStoredObject(m_indicesToCursorVertices);
            if (usingFramework)
            {
                rEngine.EndPass();
                rEngine.End();
            }

            FinishRenderingEngine(rEngine);
        }

        /// <summary>
        /// Finds the data point nearest the mouse across all visible, tracking-enabled series,
        /// polygons and mesh models. It then fills the result table and builds the cursor graphics.
        /// It returns the winning screen point, or a NaN point when nothing was hit.
        /// </summary>
        internal override PointFloat OnFinding(IRenderingEngine rEngine, PointFloat mouseScreenPos, bool writeResultTable)
        {
            // ClearBuffer sets m_drawData3D to null, so it is rebuilt lazily on the next search.
            if (m_drawData3D == null)
            {
                m_drawData3D = new DataCursorDrawData3D();
            }

            // m_view3D is only set in OnInitialize when the owner is a View3D. This falls back to
            // the chart's view otherwise.
            if (m_view3D == null)
            {
                m_view3D = m_chart.View3D;
            }

            SharpDX.Ray ray;
            ray = m_view3D.ComputeMouseRay(new SharpDX.Vector2(mouseScreenPos.X, mouseScreenPos.Y));

            UserInteractiveDeviceEventArgs e = new UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton.None, UserInteractiveDeviceButtonState.Pressed, new CoordXY(mouseScreenPos.X, mouseScreenPos.Y), 0, UserInteractiveDeviceEventType.Moved);

            List<SeriesBase3D> series = m_view3D.GetAll3DSeries();
            List<MouseIntersectionResult3D> intersections = new List<MouseIntersectionResult3D>();
            // Performs the ray hit test against the series. The event args describe a plain mouse
            // move with no button pressed.
            m_view3D.CheckMouseSeriesIntersection(series, intersections, (int)mouseScreenPos.X, (int)mouseScreenPos.Y, ray, e);

            // Only nodes implementing IDataCursor<PointDouble3D> can report a nearest point.
            // Hidden nodes and nodes with tracking disabled are excluded before the search.
            List<IDataCursor<PointDouble3D>> cursorables = new List<IDataCursor<PointDouble3D>>();

            foreach (SeriesBase3D s in series)
            {
                IDataCursor<PointDouble3D> dataCursor = s as IDataCursor<PointDouble3D>;
                if (dataCursor != null)
                {
                    // No DataCursor for some series.
                    if (s.m_bEnableCursorTracking && s.m_bVisible)
                    {
                        cursorables.Add(dataCursor);
                    }

                }
            }

            // Null entries in the polygon and mesh model lists are tolerated and skipped.
            foreach (Polygon3D p in m_view3D.m_listPolygons)
            {
                if (p != null)
                {
                    if (p.m_bEnableCursorTracking && p.m_bVisible)
                    {
                        // Polygon3D implements IDataCursor<PointDouble3D>.
                        cursorables.Add(p);
                    }
                }
            }

            foreach (MeshModel m in m_view3D.m_listMeshModels)
            {
                if (m != null)
                {
                    if (m.m_bEnableCursorTracking && m.m_bVisible)
                    {
                        cursorables.Add(m);
                    }
                }
            }

            // Seed values for the nearest-point search. bestPoint stays NaN when no candidate
            // produced a point, and the drawing block at the end tests for that. closestCoord
            // starts empty, so a first candidate can only match it by chance in the tie test.
            float dShortestDist = float.MaxValue;
            PointFloat bestPoint;
            bestPoint = PointFloat.NaN;
            // Reset on every search so a node from the previous mouse position is never reported
            // when nothing is found this time.
            m_drawData3D.m_resultIsClosestToCenter = null;
            PointDouble3D closestCoord = PointDouble3D.Empty;
            List<IDataCursor<PointDouble3D>> closestFormatter = new List<IDataCursor<PointDouble3D>>(10);
            float closestCenterDist = float.MaxValue;
            SharpDX.Vector3 cameraPos = m_view3D.m_camera.m_VectorCameraPosition;

            foreach (IDataCursor<PointDouble3D> c in cursorables)
            {
                PointDouble3D testPoint;
                PointFloat testScreenPoint;
                float dDist;
                testPoint = c.OnDetermineDataPointClosestToMousePosition(mouseScreenPos, this, out testScreenPoint, out dDist);


                // A NaN Y marks "no point found" for this candidate. The <= lets equal distances
                // through so the tie and camera-distance rules below can run. A strictly farther
                // candidate is ignored here.
                if (double.IsNaN(testPoint.Y) == false && dDist <= dShortestDist)
                {
                    // Exact ties in screen distance and in all three data coordinates mean several
                    // nodes share one point. Those nodes are collected so that each gets its own
                    // row in the result table. Equality is exact floating point comparison, so
                    // values that differ only by rounding take the else branch instead.
                    if (dDist == dShortestDist && testPoint.X == closestCoord.X && testPoint.Y == closestCoord.Y && testPoint.Z == closestCoord.Z)
                    {
                        // Add to list.
                        closestFormatter.Add(c);
                    }
                    else
                    {
                        AxisX3D a;
                        AxisY3D b;
                        AxisZ3D d;
                        GetAxes4Indicators(c as ChartNode, out a, out b, out d);

                        SharpDX.Vector3 v = m_view3D.ComputePosition(a, b, d, testPoint);

                        // A candidate replaces the current best outright when it is the first one
                        // with a valid point (closestCenterDist still float.MaxValue) or when it
                        // is more than 10 units closer to the mouse. Example: best 25, candidate
                        // 12, gap 13 > 10, so the candidate wins. With best 15 and candidate 8,
                        // the gap of 7 is not enough, and the else branch decides by distance to
                        // the camera.
                        if (closestCenterDist == float.MaxValue || 10 < dShortestDist - dDist)
                        {
                            bestPoint = testScreenPoint;
                            dShortestDist = dDist;
                            closestCoord = testPoint;
                            m_drawData3D.m_resultIsClosestToCenter = c as ChartNode;
                            m_drawData3D.m_PointClosestToCenter = closestCoord;
                            closestCenterDist = MathRoutines.Distance(v, cameraPos);
                        }
                        else
                        {
                            // Distance similiar with closest point, determine closer towards camera.

                            float f = MathRoutines.Distance(v, cameraPos);

                            // Within the 10 unit band the candidate nearer the camera wins, even
                            // though a farther one may lie closer to the mouse. Equal camera
                            // distance keeps the earlier candidate, so list order (series, then
                            // polygons, then mesh models) breaks ties. A rejected candidate never
                            // changes dShortestDist, so the band stays anchored to the current
                            // winner.
                            if (f < closestCenterDist)
                            {
                                // Closer towards camera.
                                closestFormatter.Clear();

                                bestPoint = testScreenPoint;
                                dShortestDist = dDist;
                                closestCoord = testPoint;
                                m_drawData3D.m_resultIsClosestToCenter = c as ChartNode;
                                m_drawData3D.m_PointClosestToCenter = closestCoord;
                                closestCenterDist = f;
                            }
                        }

                    }
                }
            }

            // Labels and arrow triangles are built before PrepareStringsForAxisIndicators and
            // before the result rows are written. WriteResult reads the m_str*AxisIndicator
            // strings that OnRenderResultAndResultTable fills, so this call must come first.
            OnRenderResultAndResultTable(rEngine, bestPoint, closestCoord, m_drawData3D.m_resultIsClosestToCenter);
            PrepareStringsForAxisIndicators();
            // The host handler gets the first chance to supply the row text. Default rows are
            // written only when there is no handler or it threw, because ChangeResultContentMethod
            // returns false in both cases.
            if (m_drawData3D.m_resultIsClosestToCenter != null
                && ChangeResultContentMethod(m_drawData3D.m_resultIsClosestToCenter, closestCoord.ToRawPoint()) == false)
            {
                // If Change Result Content handler exists but the text table is empty -> format using existing result formatter.
                WriteResult(m_drawData3D.m_resultIsClosestToCenter);
            }

            // Nodes tied on the same point are formatted as well. Only SeriesBase3D entries get
            // rows here; tied polygons and mesh models are passed over silently.
            foreach (IDataCursor<PointDouble3D> c in closestFormatter)
            {
                // Format result table for shortest distances.
                SeriesBase3D s = c as SeriesBase3D;

                if (s != null && ChangeResultContentMethod(s, closestCoord.ToRawPoint()) == false)
                {
                    WriteResult(s);
                }
            }

            // Cross lines, tracking point and axis indicators are drawn only when some candidate
            // produced a point. Their coordinates come from m_drawData3D, which was filled during
            // the search.
            if (!float.IsNaN(bestPoint.X))
            {
                if (m_bShowHaircross)
                {
                    OnDrawHaircrosses(rEngine, bestPoint);
                }
                if (m_bShowTrackingPoint)
                {
                    OnDrawTrackingPoint(rEngine, bestPoint);
                }

                OnDrawAxisIndicators(rEngine, bestPoint);
            }

            return bestPoint;

        }

        /// <summary>
        /// Draws the dotted cross lines from the found point to the axis walls and edges as
        /// capsules. It returns early only when cross lines are off and all three axis lines are
        /// off. The axis objects come from the winning node, so a node without all three axes is
        /// not handled here.
        /// </summary>
        internal override void OnDrawHaircrosses(IRenderingEngine rEngine, PointFloat mouseScreenPos)
        {
            if (m_bShowHaircross == false
                && m_configure.m_bXAxisLineVisible == false
                && m_configure.m_bYAxisLineVisible == false
                && m_configure.m_bZAxisLineVisible == false)
            {
                return;
            }

            PointDouble3D pos3D = m_drawData3D.m_PointClosestToCenter;

            // SetOrientation invalidates every cached vertex. Each vertex below is therefore
            // computed at most once per search, even though vertex 0 appears in every axis group.
            m_axisIndicatorCoords.OnInitialize(this);
            m_axisIndicatorCoords.SetOrientation(pos3D, m_dAxisIndicatorLength, m_dAxisIndicatorWidth);
            AxisX3D a;
            AxisY3D b;
            AxisZ3D c;

            GetAxes4Indicators(m_drawData3D.m_resultIsClosestToCenter, out a, out b, out c);
            // Each visible axis adds four vertex indices, making two segments: cursor (0) to the
            // wall point, and wall point to the edge point where the axis lies. With all three
            // axes visible that is 12 entries, which is the initial capacity.
            List<int> lineGroupIndices = new List<int>(12);
            List<int> lineGroupIndicesSelect = new List<int>(12);

            if (m_configure.m_bXAxisLineVisible == true)
            {
                // 1 asks for the extra depth offset on the edge vertex so the line reaches the
                // arrow indicator. The same flag is applied to all four entries of the group, but
                // only vertices 7 to 18 use it.
                int iArrowSelect = m_configure.m_bXAxisArrowVisible ? 1 : 0;
                // An X axis at the bottom goes through vertex 2 (Y minimum) and a top axis through
                // vertex 1 (Y maximum). The edge vertex then picks the front (Z minimum) or back
                // (Z maximum) side.
                switch (a.m_location)
                {
                    case AxisXLocation3D.BottomFront:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(10);
                        }
                        break;
                    case AxisXLocation3D.BottomBack:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(14);
                        }
                        break;
                    case AxisXLocation3D.TopBack:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(13);
                        }
                        break;
                    case AxisXLocation3D.TopFront:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(9);
                        }
                        break;
                }

                // lineGroupIndicesSelect must stay index-aligned with lineGroupIndices, so exactly
                // four flags are added per axis. If the location matched no case, the two lists
                // would differ in length.
                for (int i = 0; i < 4; i++)
                {
                    lineGroupIndicesSelect.Add(iArrowSelect);
                }
            }

            if (m_configure.m_bYAxisLineVisible == true)
            {
                int iArrowSelect = m_configure.m_bYAxisArrowVisible ? 1 : 0;
                // A Y axis on the left uses vertex 5 (X minimum) and one on the right uses vertex
                // 6 (X maximum). The edge vertex adds the front or back Z side.
                switch (b.m_location)
                {
                    case AxisYLocation3D.FrontLeft:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(5);
                            lineGroupIndices.Add(5);
                            lineGroupIndices.Add(7);
                        }
                        break;
                    case AxisYLocation3D.FrontRight:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(6);
                            lineGroupIndices.Add(6);
                            lineGroupIndices.Add(8);
                        }
                        break;
                    case AxisYLocation3D.BackLeft:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(5);
                            lineGroupIndices.Add(5);
                            lineGroupIndices.Add(11);
                        }
                        break;
                    case AxisYLocation3D.BackRight:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(6);
                            lineGroupIndices.Add(6);
                            lineGroupIndices.Add(12);
                        }
                        break;
                }

                for (int i = 0; i < 4; i++)
                {
                    lineGroupIndicesSelect.Add(iArrowSelect);
                }
            }

            if (m_configure.m_bZAxisLineVisible == true)
            {
                int iArrowSelect = m_configure.m_bZAxisArrowVisible ? 1 : 0;
                // Z axis edge vertices 15 to 18 combine the Y side (top or bottom) with the X side
                // (left or right).
                switch (c.m_location)
                {
                    case AxisZLocation3D.BottomLeft:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(17);
                        }
                        break;
                    case AxisZLocation3D.BottomRight:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(2);
                            lineGroupIndices.Add(18);
                        }
                        break;
                    case AxisZLocation3D.TopRight:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(16);
                        }
                        break;
                    case AxisZLocation3D.TopLeft:
                        {
                            lineGroupIndices.Add(0);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(1);
                            lineGroupIndices.Add(15);
                        }
                        break;
                }

                for (int i = 0; i < 4; i++)
                {
                    lineGroupIndicesSelect.Add(iArrowSelect);
                }
            }

            // Vertices are already screen-space positions produced by SetAxisIndicatorValue.
            // Consecutive pairs are drawn as segments.
            SharpDX.Vector3[] v = new SharpDX.Vector3[lineGroupIndices.Count];
            for (int i = 0; i < lineGroupIndices.Count; i++)
            {
                int iLineGroup = lineGroupIndices[i];
                int iLineCoord = lineGroupIndicesSelect[i];
                m_axisIndicatorCoords.ComputeAxisIndicatorSingleAxisIndicatorCoords(iLineGroup, iLineCoord);
                v[i] = m_axisIndicatorCoords.GetAxisIndicatorSingleAxisIndicatorCoordsResult(iLineGroup);
            }

            // m_idsCapsules keeps the stored drawing object between frames. OnPropertyChanged
            // disposes it when the line style changes so the next call rebuilds it with the new
            // style.
            rEngine.DrawCapsules(ref m_idsCapsules, v, true, (float)m_lineStyle.m_dWidth, LineCapRD.Round, (LinePatternRD)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, (LineAntiAliasingRD)m_lineStyle.m_enumAntiAliasing, (RenderingDefinitions.ColorRD)m_lineStyle.LineColorBrushForCapsules, CapsuleDrawMode.Normal);
        }

        /// <summary>
        /// Builds the X value arrow as a screen-space triangle. The tip sits at the found X value
        /// on the box edge where the X axis lies. The base is one indicator length away along Z,
        /// with half the width on each side along X. Example: width 2.5 puts the base corners at
        /// X+1.25 and.
        /// </summary>
        void OnRenderAxisIndicatorXLabel(IRenderingEngine rEngine, PointDouble3D resultInUnits, ChartNode chartNode, RenderingDefinitions.ColorRD color)
        {
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes4Indicators(chartNode, out axisX, out axisY, out axisZ);
            if (m_drawData3D.m_vaXAxisIndicatorTriangleCoords == null)
            {
                m_drawData3D.m_vaXAxisIndicatorTriangleCoords = new PointFloat3D[3];
            }
            double yMin = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            double yMax = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
            double zMin = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            double zMax = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

            switch (axisX.m_location)
            {
                case AxisXLocation3D.BottomFront:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, resultInUnits.X, yMin, zMin);
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        // For front edges, inside means toward +Z. The back cases flip the sign so
                        // "inside" still points into the box.
                        float d = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                        p.X += (float)m_dAxisIndicatorWidth / 2;
                        p.Z += d;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.X -= (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
                case AxisXLocation3D.TopFront:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, resultInUnits.X, yMax, zMin);
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        float d = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                        p.X += (float)m_dAxisIndicatorWidth / 2;
                        p.Z += d;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.X -= (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
                case AxisXLocation3D.BottomBack:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, resultInUnits.X, yMin, zMax);
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        float d = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                        p.X += (float)m_dAxisIndicatorWidth / 2;
                        p.Z += d;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.X -= (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
                case AxisXLocation3D.TopBack:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, resultInUnits.X, yMax, zMax);
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        float d = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                        p.X += (float)m_dAxisIndicatorWidth / 2;
                        p.Z += d;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.X -= (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaXAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
            }
            rEngine.DrawTriangles(ref m_drawData3D.m_trianglesIdXAxisIndicator, m_drawData3D.m_vaXAxisIndicatorTriangleCoords, color.Color);

        }

        void OnRenderAxisIndicatorYLabel(IRenderingEngine rEngine, PointDouble3D resultInUnits, ChartNode chartNode, RenderingDefinitions.ColorRD color)
        {
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes4Indicators(chartNode, out axisX, out axisY, out axisZ);
            if (m_drawData3D.m_vaYAxisIndicatorTriangleCoords == null)
            {
                m_drawData3D.m_vaYAxisIndicatorTriangleCoords = new PointFloat3D[3];
            }
            double xMin = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            double xMax = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
            double zMin = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            double zMax = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

            double x;
            double z;
            bool front;
            switch (axisY.m_location)
            {
                case AxisYLocation3D.FrontRight:
                    x = xMax;
                    z = zMin;
                    front = true;
                    break;
                case AxisYLocation3D.BackLeft:
                    x = xMin;
                    z = zMax;
                    front = false;
                    break;
                case AxisYLocation3D.BackRight:
                    x = xMax;
                    z = zMax;
                    front = false;
                    break;
                // Both FrontLeft and any unlisted location use the X minimum and Z minimum corner.
                default:
                    x = xMin;
                    z = zMin;
                    front = true;
                    break;
            }

            PointFloat3D[] coords = m_drawData3D.m_vaYAxisIndicatorTriangleCoords;
            SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, x, resultInUnits.Y, z);
            coords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
            // Inside on a front edge, or outside on a back edge, both give +length. The equality
            // test covers all four combinations in one expression.
            float d = (float)(m_bLabelIndicatorInside == front ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
            p.Y += (float)(m_dAxisIndicatorWidth / 2);
            p.Z += d;
            coords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
            // The third corner is offset by the full width in Y from the second corner in world
            // space, then projected to screen space like the other corners.
            p.Y -= (float)m_dAxisIndicatorWidth;
            coords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();

            rEngine.DrawTriangles(ref m_drawData3D.m_trianglesIdYAxisIndicator, m_drawData3D.m_vaYAxisIndicatorTriangleCoords, color.Color);
        }

        void OnRenderAxisIndicatorZLabel(IRenderingEngine rEngine, PointDouble3D resultInUnits, ChartNode chartNode, RenderingDefinitions.ColorRD color)
        {
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes4Indicators(chartNode, out axisX, out axisY, out axisZ);
            if (m_drawData3D.m_vaZAxisIndicatorTriangleCoords == null)
            {
                m_drawData3D.m_vaZAxisIndicatorTriangleCoords = new PointFloat3D[3];
            }
            double xMin = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            double xMax = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
            double yMin = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            double yMax = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;

            // The Z arrow's base is offset along X toward the box interior for the given side, and
            // it is spread ±half the width along Z.
            switch (axisZ.m_location)
            {
                case AxisZLocation3D.BottomLeft:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, xMin, yMin, resultInUnits.Z);
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        float d = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                        p.X += d;
                        p.Z -= (float)m_dAxisIndicatorWidth / 2f;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.Z += (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
                case AxisZLocation3D.BottomRight:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, xMax, yMin, resultInUnits.Z);
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        float d = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                        p.X += d;
                        p.Z -= (float)m_dAxisIndicatorWidth / 2f;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.Z += (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
                case AxisZLocation3D.TopRight:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, xMax, yMax, resultInUnits.Z);
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        float d = (float)(m_bLabelIndicatorInside ? -m_dAxisIndicatorLength : m_dAxisIndicatorLength);
                        p.X += d;
                        p.Z -= (float)m_dAxisIndicatorWidth / 2f;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.Z += (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
                case AxisZLocation3D.TopLeft:
                    {
                        SharpDX.Vector3 p = m_view3D.ComputePosition(axisX, axisY, axisZ, xMin, yMax, resultInUnits.Z);
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[0] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        float d = (float)(m_bLabelIndicatorInside ? m_dAxisIndicatorLength : -m_dAxisIndicatorLength);
                        p.X += d;
                        p.Z -= (float)m_dAxisIndicatorWidth / 2f;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[1] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                        p.Z += (float)m_dAxisIndicatorWidth;
                        m_drawData3D.m_vaZAxisIndicatorTriangleCoords[2] = m_view3D.ComputePositionScreen(p, m_fUnit).ToPointFloat3D();
                    }
                    break;
            }
            rEngine.DrawTriangles(ref m_drawData3D.m_trianglesIdZAxisIndicator, m_drawData3D.m_vaZAxisIndicatorTriangleCoords, color.Color);
        }

        /// <summary>
        /// Returns the node's X, Y and Z axes, or nulls for any other node type or axis kind.
        /// Callers that dereference the result assume the node is one of the three supported types.
        /// </summary>
        void GetAxes4Indicators(ChartNode chartNode, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ)
        {
            axisX = null;
            axisY = null;
            axisZ = null;

            SeriesBase3D series3D = chartNode as SeriesBase3D;
            if (series3D != null)
            {
                axisX = series3D.m_axisX as AxisX3D;
                axisY = series3D.m_axisY as AxisY3D;
                axisZ = series3D.m_axisZ as AxisZ3D;
                return;
            }
            Polygon3D polygon3D = chartNode as Polygon3D;
            if (polygon3D != null)
            {
                axisX = polygon3D.m_axisX as AxisX3D;
                axisY = polygon3D.m_axisY as AxisY3D;
                axisZ = polygon3D.m_axisZ as AxisZ3D;
                return;
            }
            MeshModel model3D = chartNode as MeshModel;
            if (model3D != null)
            {
                axisX = model3D.m_axisX as AxisX3D;
                axisY = model3D.m_axisY as AxisY3D;
                axisZ = model3D.m_axisZ as AxisZ3D;
            }
        }


        /// <summary>
        /// Picks the number format for one axis value, writes the formatted text, and measures its
        /// bounds. With auto formatting, the format derives from a hundredth of the major division.
        /// Example: a division of 10 gives 0.01. If that value is zero, NaN or infinite, the
        /// caller's current format is kept. The chosen format is written back so the caller
        /// remembers it.
        /// </summary>
        void GetLabelString(IRenderingEngine rEngine, float posX, Axis3DBase axis, double numberToDisplayM, ref string labelFormat, ref string labelStr, ref RectangleRD labelBounds)
        {
            string formatCorr = "#,##0.0000";
            double dVal = axis.m_dMajorDivMagnitude / 100.0;
            if (axis.m_bAutoFormatLabels == true)
            {
                if (dVal != 0 && !double.IsNaN(dVal) && !double.IsInfinity(dVal))
                {
                    double d = 0;
                    axis.GetCorrectBasedNumberFormat(dVal, ref formatCorr, ref d, axis.m_dMinimum);
                }
                else
                {
                    formatCorr = labelFormat;
                }
            }
            else if (axis.IsTimeBased())
            {
                formatCorr = axis.m_strLabelsTimeFormat;
            }
            else
            {
                formatCorr = axis.m_strLabelsNumberFormat;
            }

            labelFormat = formatCorr;

            labelStr = axis.FormatAxisValue(numberToDisplayM, formatCorr, formatCorr, true);

            labelBounds = rEngine.GetBoundsOfTextLine(labelStr, m_txtDummy);
        }


        /// <summary>
        /// Runs only when labels are shown, the node is a series, polygon or mesh model, and all
        /// three of its axes exist. Otherwise the indicator strings keep their previous values.
        /// </summary>
        void OnRenderResultAndResultTable(IRenderingEngine rEngine, PointFloat mouseScreenPos, PointDouble3D resultInUnits, ChartNode chartNode)
        {
            SeriesBase3D series3D = chartNode as SeriesBase3D;
            Polygon3D polygon = chartNode as Polygon3D;
            MeshModel model = chartNode as MeshModel;
            if (m_bShowLabels == false || series3D == null && polygon == null && model == null)
            {
                return;
            }

            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes4Indicators(chartNode, out axisX, out axisY, out axisZ);
            if (axisX == null || axisY == null || axisZ == null)
            {
                return;
            }

            GetLabelString(rEngine, mouseScreenPos.X, axisX, resultInUnits.X, ref m_strDefaultFormatX, ref m_drawData3D.m_strXAxisIndicator, ref m_drawData3D.m_boundsXAxisIndicator);
            GetLabelString(rEngine, mouseScreenPos.X, axisY, resultInUnits.Y, ref m_strDefaultFormatY, ref m_drawData3D.m_strYAxisIndicator, ref m_drawData3D.m_boundsYAxisIndicator);
            GetLabelString(rEngine, mouseScreenPos.X, axisZ, resultInUnits.Z, ref m_strDefaultFormatZ, ref m_drawData3D.m_strZAxisIndicator, ref m_drawData3D.m_boundsZAxisIndicator);


            RenderingDefinitions.ColorRD xACol;
            // Each arrow takes either the node's cursor color or its own configured background.
            if (m_configure.m_bXAxisArrowUseSeriesColor == true)
            {
                xACol = OnDetermineCursorColor(chartNode);
            }
            else
            {
                xACol = m_configure.m_XAxisArrowBackground;
            }

            RenderingDefinitions.ColorRD yACol;
            if (m_configure.m_bYAxisArrowUseSeriesColor == true)
            {
                yACol = OnDetermineCursorColor(chartNode);
            }
            else
            {
                yACol = m_configure.m_YAxisArrowBackground;
            }

            RenderingDefinitions.ColorRD zACol;
            if (m_configure.m_bZAxisArrowUseSeriesColor == true)
            {
                zACol = OnDetermineCursorColor(chartNode);
            }
            else
            {
                zACol = m_configure.m_ZAxisArrowBackground;
            }
            OnRenderAxisIndicatorXLabel(rEngine, resultInUnits, chartNode, xACol);
            OnRenderAxisIndicatorYLabel(rEngine, resultInUnits, chartNode, yACol);
            OnRenderAxisIndicatorZLabel(rEngine, resultInUnits, chartNode, zACol);
        }

        /// <summary>
        /// Arrow triangles are drawn in the transparent pass from objects stored by the last
        /// search. Nothing is drawn when all arrows are off.
        /// </summary>
        internal override void OnDrawAxisArrowIndicatorsXYZ(IRenderingEngine rEngine)
        {
            if (m_configure.m_bXAxisArrowVisible == false && m_configure.m_bYAxisArrowVisible == false
                && m_configure.m_bZAxisArrowVisible == false)
            {
                return;
            }
            PrepareRenderingEngine(rEngine, false);
            if (m_configure.m_bXAxisArrowVisible == true)
            {
                rEngine.DrawStoredObject(m_drawData3D.m_trianglesIdXAxisIndicator);
            }
            if (m_configure.m_bYAxisArrowVisible == true)
            {
                rEngine.DrawStoredObject(m_drawData3D.m_trianglesIdYAxisIndicator);
            }
            if (m_configure.m_bZAxisArrowVisible == true)
            {
                rEngine.DrawStoredObject(m_drawData3D.m_trianglesIdZAxisIndicator);
            }

            FinishRenderingEngine(rEngine);
        }

        /// <summary>
        /// The engine is prepared and finished even when no axis line is visible.
        /// </summary>
        internal override void OnDrawAxisLineIndicatorsXYZ(IRenderingEngine rEngine)
        {
            PrepareRenderingEngine(rEngine, false);
            if (m_configure.m_bXAxisLineVisible == true
                || m_configure.m_bYAxisLineVisible == true
                || m_configure.m_bZAxisLineVisible == true)
            {
                rEngine.DrawStoredObject(m_idsCapsules);
            }
            FinishRenderingEngine(rEngine);
        }

        /// <summary>
        /// Raises ChangeResultContent for one node at the given data point. Returns true only when
        /// a handler ran without throwing; its ResultContent is then appended to the final table.
        /// Returns false when there is no handler or the handler threw. In that case the final
        /// table is emptied and the caller writes default rows.
        /// </summary>
        internal bool ChangeResultContentMethod(ChartNode series, ElvaRo.RenderingDefinitions.PointDouble3D p)
        {
            if (m_changeResultContentEventHandler != null)
            {
                View3DDataCursorResultTableFormatEventArgs e = new View3DDataCursorResultTableFormatEventArgs();
                e.X = p.X;
                e.Y = p.Y;
                e.Z = p.Z;
                e.Series = series;
                try
                {
                    // Any exception from host code is swallowed here so that one bad handler
                    // cannot stop the cursor from drawing.
                    m_changeResultContentEventHandler(this, e);
                    m_results.m_finalResultTable.Add(new Tuple<ChartNode, string>(series, e.ResultContent));
                    return true;
                }
                catch
                {
                    // A failing handler falls back to the default result formatting.
                }
            }
            m_results.m_finalResultTable.Clear();
            return false;
        }

        /// <summary>
        /// Child styles are disposed only on explicit dispose, but the references are dropped
        /// either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_lineStyle != null)
                {
                    m_lineStyle.Dispose();
                }
                if (m_configure != null)
                {
                    m_configure.Dispose();
                }
                if (m_axisIndicatorCoords != null)
                {
                    m_axisIndicatorCoords.Dispose();
                }
                if (m_trackingPointStyle != null)
                {
                    m_trackingPointStyle.Dispose();
                }

            }
            m_trackingPointStyle = null;
            m_axisIndicatorCoords = null;
            m_configure = null;
            m_lineStyle = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// A new line style invalidates the stored capsules so they are rebuilt with the new style.
        /// </summary>
        internal override void OnPropertyChanged(object sender, object args, uint frameworkPropertyMetadataOptions, string propertyName)
        {
            if (args == m_lineStyle)
            {
                m_idsCapsules.SafeDispose();
                m_idsCapsules = null;
            }
            base.OnPropertyChanged(this, args, frameworkPropertyMetadataOptions, propertyName);
        }

        public override string ToString()
        {
            return "";
        }
        #endregion

        #region private/protected fields, methods
        public static readonly DependencyProperty IndicatorLengthProperty =
           ChartNode.RegisterDependencyProperty<double, DataCursor3D>("IndicatorLength", 5.0,
           OnIndicatorLengthChanged);
        [Description("Axis value indicator length. This is a dependency property.")]
        public double IndicatorLength
        {
            get { return (double)GetValue(IndicatorLengthProperty); }
            set { SetValue(IndicatorLengthProperty, value); }
        }

        public static readonly DependencyProperty IndicatorWidthProperty =
           ChartNode.RegisterDependencyProperty<double, DataCursor3D>("IndicatorWidth", 2.5,
           OnIndicatorWidthChanged);
        [Description("Axis value indicator width. This is a dependency property.")]
        public double IndicatorWidth
        {
            get { return (double)GetValue(IndicatorWidthProperty); }
            set { SetValue(IndicatorWidthProperty, value); }
        }

        public static readonly DependencyProperty TrackSeriesProperty =
           ChartNode.RegisterDependencyProperty<bool, DataCursor3D>("TrackSeries", true,
           OnTrackSeriesChanged);
        [Description("Track series following its line. Applicable to LineSeries. This is a dependency property.")]
        public bool TrackSeries
        {
            get { return (bool)GetValue(TrackSeriesProperty); }
            set { SetValue(TrackSeriesProperty, value); }
        }

        public static readonly DependencyProperty TrackSeriesPixelToleranceProperty =
           ChartNode.RegisterDependencyProperty<double, DataCursor3D>("TrackSeriesPixelTolerance", 20.0,
           OnTrackSeriesPixelToleranceChanged);
        [Description("Pixel tolerance for series line tracking. This is a dependency property.")]
        public double TrackSeriesPixelTolerance
        {
            get { return (double)GetValue(TrackSeriesPixelToleranceProperty); }
            set { SetValue(TrackSeriesPixelToleranceProperty, value); }
        }

        public static readonly DependencyProperty TrackingPointStyleProperty =
           ChartNode.RegisterDependencyProperty<PointStyleBasic3D, DataCursor3D>("TrackingPointStyle", null,
          OnPointStyleChanged);

        /// <summary>
        /// Each change handler copies the new value to its backing field and raises a change only
        /// when the value actually differs.
        /// </summary>
        internal static void OnIndicatorLengthChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs ev)
        {
            DataCursor3D dataCursor3d = (DataCursor3D)depObj;
            if (ChartNode.UpdateValue(ref dataCursor3d.m_dAxisIndicatorLength, (double)ev.NewValue))
            {
                dataCursor3d.OnPropertyChanged(0);
            }
        }

        internal static void OnIndicatorWidthChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs ev)
        {
            DataCursor3D dataCursor3d = (DataCursor3D)depObj;
            if (ChartNode.UpdateValue(ref dataCursor3d.m_dAxisIndicatorWidth, (double)ev.NewValue))
            {
                dataCursor3d.OnPropertyChanged(0);
            }
        }

        internal static void OnTrackSeriesChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs ev)
        {
            DataCursor3D dataCursor3d = (DataCursor3D)depObj;
            if (ChartNode.UpdateValue(ref dataCursor3d.m_bTrackSeries, (bool)ev.NewValue))
            {
                dataCursor3d.OnPropertyChanged(0);
            }
        }

        internal static void OnTrackSeriesPixelToleranceChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs ev)
        {
            DataCursor3D dataCursor3d = (DataCursor3D)depObj;
            if (ChartNode.UpdateValue(ref dataCursor3d.m_dPixelToleranceForTracking, (double)ev.NewValue))
            {
                dataCursor3d.OnPropertyChanged(0);
            }
        }

        internal static void OnPointStyleChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs ev)
        {
            DataCursor3D dataCursor3d = (DataCursor3D)depObj;
            if (ChartNode.UpdateValue(ref dataCursor3d.m_trackingPointStyle, (PointStyleBasic3D)ev.NewValue))
            {
                dataCursor3d.OnPropertyChanged(0);
            }
        }


        [Description("Gets and sets line style. This is a dependency property.")]
        public LineStyle LineStyle
        {
            get { return (LineStyle)GetValue(LineStyleProperty); }
            set { SetValue(LineStyleProperty, value); }
        }
        /// <summary>
        /// Re-assigning the same style object is a no-op. A null value always goes through.
        /// </summary>
        internal static void OnLineSetStyleChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs ev)
        {
            DataCursor3D m = (DataCursor3D)depObj;
            LineStyle lss = (LineStyle)ev.NewValue;
            if (m.m_lineStyle != null && m.m_lineStyle == lss)
            {
                return;
            }
            m.m_lineStyle = lss;
            m.OnPropertyChanged(0);

        }


        [Description("Gets and sets line style. This is a dependency property.")]
        public Configure3D Configuration
        {
            get { return (Configure3D)GetValue(ConfigureProperty); }
            set { SetValue(ConfigureProperty, value); }
        }
        internal static void OnConfigurationChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs ev)
        {
            DataCursor3D m = (DataCursor3D)depObj;
            Configure3D lss = (Configure3D)ev.NewValue;
            if (m.m_configure != null && m.m_configure == lss)
            {
                return;
            }
            m.m_configure = lss;
            m.OnPropertyChanged(0);

        }

        public static readonly DependencyProperty ConfigureProperty =
           ChartNode.RegisterDependencyProperty<Configure3D, DataCursor>("Configure", null,
             OnConfigurationChanged);
        public static readonly DependencyProperty LineStyleProperty =
          ChartNode.RegisterDependencyProperty<LineStyle, DataCursor>("LineStyle", null,
             OnLineSetStyleChanged);

        /// <summary>
        /// Restores non-serialized helpers after deserialization. The default formats become
        /// "#,##0.0000000" here, not the constructor's value. Line style and tracking point style
        /// are serialized fields and are not rebuilt.
        /// </summary>
        [OnDeserialized]
        void OnDeserialization(System.Runtime.Serialization.StreamingContext sc)
        {
            m_drawData3D = new DataCursorDrawData3D();
            if (m_configure == null)
            {
                m_configure = new Configure3D(this);
            }
            m_axisIndicatorCoords = new AxisIndicatorCoords3D(this);
            m_fUnit = 0.55f;
            m_strDefaultFormatX = "#,##0.0000000";
            m_strDefaultFormatY = "#,##0.0000000";
            m_strDefaultFormatZ = "#,##0.0000000";
        }

        #endregion

        #region Internal fields & internal methods
        /// <summary>
        /// Computes and caches the 19 screen-space vertices used by the cross lines. Index 0 is the
        /// cursor point, 1 to 6 are its projections onto the six walls, and 7 to 18 are points on
        /// the box edges where the axes lie. A vertex is valid only between SetOrientation and the
        /// next SetOrientation.
        /// </summary>
        internal class AxisIndicatorCoords3D : ChartNode
        {
            #region Fields
            internal const int VertexCursor = 0;
            internal const int VertexTop = 1;
            internal const int VertexBottom = 2;
            internal const int VertexFront = 3;
            internal const int VertexBack = 4;
            internal const int VertexLeft = 5;
            internal const int VertexRight = 6;
            internal const int VertexFrontLeft = 7;
            internal const int VertexFrontRight = 8;
            internal const int VertexTopFront = 9;
            internal const int VertexBottomFront = 10;
            internal const int VertexBackLeft = 11;
            internal const int VertexBackRight = 12;
            internal const int VertexTopBack = 13;
            internal const int VertexBottomBack = 14;
            internal const int VertexTopLeft = 15;
            internal const int VertexTopRight = 16;
            internal const int VertexBottomLeft = 17;
            internal const int VertexBottomRight = 18;

            /// <summary>
            /// All the points required to draw the hairclosses.
            /// </summary>
            [NonSerialized]
            internal SharpDX.Vector3[] m_trackerLineCoords;
            [NonSerialized]
            internal bool[] m_trackerLineCoordResultsIsValid;

            [NonSerialized]
            View3D m_View3D;

            [NonSerialized]
            PointDouble3D m_xyz;
            double m_axisIndicatorLength;
            double m_axisIndicatorWidth;
            #endregion

            #region  Internal methods
            [OnDeserialized]
            void OnDeserialization(System.Runtime.Serialization.StreamingContext sc)
            {
                // 19 covers the vertex constants 0 to 18. Arrays are not serialized and must be
                // recreated after deserialization.
                int iMaximumNumberOfTrackerLineCoordinates = 19;

                // Instantiate arrays.
                m_trackerLineCoords = new SharpDX.Vector3[iMaximumNumberOfTrackerLineCoordinates];
                // Mark each element of an array as not valid.
                m_trackerLineCoordResultsIsValid = new bool[iMaximumNumberOfTrackerLineCoordinates];
            }

            //----------------------------------------------------------------------
            public AxisIndicatorCoords3D(IChartNode owner) : base(owner)
            {
                // Assumes the owner is a DataCursor3D. The view may still be null here and is
                // resolved again in OnInitialize or lazily in SetAxisIndicatorValue.
                m_View3D = (m_chartNodeOwner as DataCursor3D).m_chartNodeOwner as View3D;

                int iMaximumNumberOfTrackerLineCoordinates = 19;

                // Instantiate arrays.
                m_trackerLineCoords = new SharpDX.Vector3[iMaximumNumberOfTrackerLineCoordinates];
                // Mark each element of an array as not valid.
                m_trackerLineCoordResultsIsValid = new bool[iMaximumNumberOfTrackerLineCoordinates];
            }

            internal override bool OnInitialize(IChartNodeInt owner)
            {
                bool bDone = base.OnInitialize(owner);
                OnInitializeSetChartObjectReferences(((m_chartNodeOwner as DataCursor3D).m_chartNodeOwner as View3D));
                return bDone;
            }

            void OnInitializeSetChartObjectReferences(View3D chartObject)
            {
                m_View3D = chartObject;
            }

            // Sets the basic parameter used in the calculation.
            public void SetOrientation(PointDouble3D xyz, double axisIndicatorLength, double axisIndicatorWidth)
            {
                m_xyz = xyz;
                m_axisIndicatorLength = axisIndicatorLength;
                m_axisIndicatorWidth = axisIndicatorWidth;

                // Invalidates every cached vertex so the next compute call recalculates it for the
                // new point, length and width.
                for (int p = 0; p < m_trackerLineCoordResultsIsValid.Length; p++)
                {
                    m_trackerLineCoordResultsIsValid[p] = false;
                }
            }

            // The order number (0 - ...) and extra depth offset for the haircross vertex.
            public void ComputeAxisIndicatorSingleAxisIndicatorCoords(int lineGroupId, int plusDepthArrowSelect)
            {
                // Returns early when the vertex was computed after the last SetOrientation. Any
                // arrow flag passed on a later call for the same vertex is ignored.
                if (m_trackerLineCoordResultsIsValid[lineGroupId])
                {
                    return;
                }

                DataCursor3D dc = m_chartNodeOwner as DataCursor3D;
                bool plusDepth = plusDepthArrowSelect != 0;
                // The edge vertex is pushed outward by the indicator length only when labels are
                // shown, they point inside, and the arrow is enabled. This makes the line end at
                // the arrow tip instead of the axis edge.
                double extraDepthOffset = dc.m_bLabelIndicatorInside && dc.m_bShowLabels && plusDepth ? m_axisIndicatorLength : 0;

                AxisX3D axisX;
                AxisY3D axisY;
                AxisZ3D axisZ;

                dc.GetAxes4Indicators(dc.m_drawData3D.m_resultIsClosestToCenter, out axisX, out axisY, out axisZ);

                // Reversed axes swap minimum and maximum, so "Min" always means the side drawn at
                // the low end. Example: Y reversed with range 0 to 100 gives yMin 100 and yMax 0.
                double xMin = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
                double xMax = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
                double yMin = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
                double yMax = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
                double zMin = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
                double zMax = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

                switch (lineGroupId)
                {
                    case 0: SetAxisIndicatorValue(lineGroupId, m_xyz); break;
                    case 1: SetAxisIndicatorValue(lineGroupId, m_xyz.X, yMax, m_xyz.Z); break;
                    case 2: SetAxisIndicatorValue(lineGroupId, m_xyz.X, yMin, m_xyz.Z); break;
                    case 3: SetAxisIndicatorValue(lineGroupId, m_xyz.X, m_xyz.Y, zMin); break;
                    case 4: SetAxisIndicatorValue(lineGroupId, m_xyz.X, m_xyz.Y, zMax); break;
                    case 5: SetAxisIndicatorValue(lineGroupId, xMin, m_xyz.Y, m_xyz.Z); break;
                    case 6: SetAxisIndicatorValue(lineGroupId, xMax, m_xyz.Y, m_xyz.Z); break;
                    // Front edges (Z minimum) get a positive Z offset and back edges get a
                    // negative one. Left edges get a positive X offset and right edges a negative
                    // one. The offset is added after projection to screen space, so its units are
                    // those of the screen position.
                    case 7: SetAxisIndicatorValue(lineGroupId, xMin, m_xyz.Y, zMin, 0, 0, extraDepthOffset); break;
                    case 8: SetAxisIndicatorValue(lineGroupId, xMax, m_xyz.Y, zMin, 0, 0, extraDepthOffset); break;
                    case 9: SetAxisIndicatorValue(lineGroupId, m_xyz.X, yMax, zMin, 0, 0, extraDepthOffset); break;
                    case 10: SetAxisIndicatorValue(lineGroupId, m_xyz.X, yMin, zMin, 0, 0, extraDepthOffset); break;
                    case 11: SetAxisIndicatorValue(lineGroupId, xMin, m_xyz.Y, zMax, 0, 0, -extraDepthOffset); break;
                    case 12: SetAxisIndicatorValue(lineGroupId, xMax, m_xyz.Y, zMax, 0, 0, -extraDepthOffset); break;
                    case 13: SetAxisIndicatorValue(lineGroupId, m_xyz.X, yMax, zMax, 0, 0, -extraDepthOffset); break;
                    case 14: SetAxisIndicatorValue(lineGroupId, m_xyz.X, yMin, zMax, 0, 0, -extraDepthOffset); break;
                    case 15: SetAxisIndicatorValue(lineGroupId, xMin, yMax, m_xyz.Z, extraDepthOffset, 0, 0); break;
                    case 16: SetAxisIndicatorValue(lineGroupId, xMax, yMax, m_xyz.Z, -extraDepthOffset, 0, 0); break;
                    case 17: SetAxisIndicatorValue(lineGroupId, xMin, yMin, m_xyz.Z, extraDepthOffset, 0, 0); break;
                    case 18: SetAxisIndicatorValue(lineGroupId, xMax, yMin, m_xyz.Z, -extraDepthOffset, 0, 0); break;
                }
                return;
            }

            internal void SetAxisIndicatorValue(int axisIndicatorVertexIndex, double xCoord, double yCoord, double zCoord, double extraDepthOffsetX = 0,
                double extraDepthOffsetY = 0, double extraDepthOffsetZ = 0)
            {
                DataCursor3D dc = m_chartNodeOwner as DataCursor3D;
                if (m_View3D == null)
                {
                    m_View3D = m_chart.View3D;
                }
                AxisX3D axisX;
                AxisY3D axisY;
                AxisZ3D axisZ;
                dc.GetAxes4Indicators(dc.m_drawData3D.m_resultIsClosestToCenter, out axisX, out axisY, out axisZ);
                // Projects the data coordinate to world space, then to screen space at the shared
                // m_fUnit scale, and only then applies the offset.
                SharpDX.Vector3 v = m_View3D.ComputePosition(axisX, axisY, axisZ, xCoord, yCoord, zCoord);
                v = m_View3D.ComputePositionScreen(v, dc.m_fUnit);
                v.X += (float)extraDepthOffsetX;
                v.Y += (float)extraDepthOffsetY;
                v.Z += (float)extraDepthOffsetZ;
                m_trackerLineCoords[axisIndicatorVertexIndex] = v;
                m_trackerLineCoordResultsIsValid[axisIndicatorVertexIndex] = true;
            }

            internal void SetAxisIndicatorValue(int axisIndicatorVertexIndex, PointDouble3D vertex3D)
            {
                SetAxisIndicatorValue(axisIndicatorVertexIndex, vertex3D.X, vertex3D.Y, vertex3D.Z);
            }
            #endregion

            #region Getters

            // Returns the result coordinates.
            internal SharpDX.Vector3 GetAxisIndicatorSingleAxisIndicatorCoordsResult(int axisIndicatorVertexIndex)
            {
                return m_trackerLineCoords[axisIndicatorVertexIndex];
            }

            // Returns whether results for vertex are valid.
            internal bool GetDataCursorSingleAxisIndicatorResultsIsValid(int axisIndicatorVertexIndex)
            {
                return m_trackerLineCoordResultsIsValid[axisIndicatorVertexIndex];
            }
            #endregion
        }

        #endregion
    }
}

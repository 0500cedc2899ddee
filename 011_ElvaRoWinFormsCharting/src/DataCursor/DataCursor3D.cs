/*
 * Implements the cursor for 3D views. It finds the data point nearest the mouse across tracked
 * series, polygons and mesh models, then builds draw data for a tracking sphere, dotted hair-cross
 * lines to the axis walls, small triangular value markers on each axis, and result-table rows.
 * GetNearestPointRD drives each update and stores the winner in m_hitTestInfo, which the later
 * steps read. Work is split in two: the update methods only build or refresh DrawData objects, and
 * DrawAll, DrawSignals and DrawHairCross replay them later between OnBeforeCursorRendering and
 * OnAfterCursorRendering. Axes are looked up from the hit node through GetAxes.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.TypeConverters;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.IO;
using System.Runtime.CompilerServices;
using FreeDrawDataReason = ElvaRo.Common.InternalEnums.FreeDrawDataReason;

namespace ElvaRo.WinForms.Charting.DataCursor
{
    /// <summary>
    /// DataCursor object that is a text-box showing information about the closest data value in the cursor pointer
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public partial class DataCursor3D : DataCursor
    {
        /// <summary>
        /// Constructs a DataCursor-object.
        /// </summary>
        public DataCursor3D()
            : this(null)
        { }

        /// <summary>
        /// Serialized settings: tracking-point style, indicator width and length, inside or outside
        /// placement, and the hair-cross line style. Width and length are added directly to
        /// converted coordinates in the marker code.
        /// </summary>
        internal Views.View3D.PointStyleBasic3D m_trackingPointStyle = null;
        internal double m_dAxisIndicatorWidth = 2.5;
        internal double m_dAxisIndicatorLength = 5;
        internal bool m_bLabelIndicatorInside = true;
        internal LineStyle m_lineStyle = null;

        /// <summary>
        /// Result of the last GetNearestPointRD call: the hit node, its value, the formatted
        /// strings, the label rectangles and the marker draw data. GetNearestPointRD recreates it
        /// when it is null.
        /// </summary>
        [NonSerialized]
        internal HitTest3D m_hitTestInfo = null;
        [NonSerialized]
        private Views.View3D.View3D m_view3D = null;

        /// <summary>
        /// Cache of hair-cross vertices; DrawHairCrossLinesWithAxisIndicators resets and fills it.
        /// </summary>
        [NonSerialized]
        internal VertexDraw_AxisIndicators m_axisIndicatorVertexing = null;

        /// <summary>
        /// Fraction handed to MoveTowardsCamera for every marker vertex here and every cached
        /// hair-cross slot, so both sets are shifted alike.
        /// </summary>
        [NonSerialized]
        private float m_fHeightAxisIndicatorRatio = 0.55f;
        /// <summary>
        /// Last format used for each axis. PreProcessAxisValueString falls back to it when an
        /// auto-format resolution cannot be computed.
        /// </summary>
        [NonSerialized]
        private string m_strLabelX = "DEFAULT_FORMAT";
        [NonSerialized]
        private string m_strLabelY = "DEFAULT_FORMAT";
        [NonSerialized]
        private string m_strLabelZ = "DEFAULT_FORMAT";
        /// <summary>
        /// Draw data built during the update and replayed by DrawAll and DrawHairCross.
        /// </summary>
        [NonSerialized]
        internal DrawData m_vd_TrackingPoint = null;
        [NonSerialized]
        internal DrawData m_vd_HairCross = null;
        /// <summary>
        /// Cursor color channels passed to LoadEffect when the basic effect has to be loaded;
        /// SetColorValues sets them.
        /// </summary>
        [NonSerialized]
        private int m_iCursorColorR = 0;
        [NonSerialized]
        private int m_iCursorColorG = 0;
        [NonSerialized]
        private int m_iCursorColorB = 0;

        public DataCursor3D(IChartNode owner)
            : base(owner)
        {
            Initialize();
        }

        private void Initialize()
        {
            // The vertex cache takes this cursor as its parent. The tracking point starts as a
            // sphere with detail level 20 and size 2 on each axis.
            m_hitTestInfo = new HitTest3D();
            m_axisIndicatorVertexing = new VertexDraw_AxisIndicators(this);
            m_lineStyle = new LineStyle(this) { m_enumPattern = LinePattern.Dot };
            m_trackingPointStyle = new Views.View3D.PointStyleBasic3D(this);
            m_trackingPointStyle.m_shape = PointShape3D.Sphere;
            m_trackingPointStyle.m_iDetailLevel = 20;
            double Size = 2;
            m_trackingPointStyle.m_size = new SizeDoubleXYZ(Size, Size, Size);
            InitializeExtra();
        }
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool bDirty = base.ChangeParentChartNode(owner);

            // Re-reads the view after reparenting and passes the change on to the owned child
            // nodes; any child that reports dirty makes the result dirty.
            m_view3D = m_Parent as Views.View3D.View3D;

            if (m_results != null)
            {
                bDirty |= m_results.ChangeParentChartNode(this);
            }
            if (m_trackingPointStyle != null)
            {
                bDirty |= m_trackingPointStyle.ChangeParentChartNode(this);
            }
            if (m_axisIndicatorVertexing != null)
            {
                bDirty |= m_axisIndicatorVertexing.ChangeParentChartNode(this);
            }

            return bDirty;
        }

        private void InitializeExtra()
        { }

        internal override void FreeDrawResources(bool bMainChart) 
        {
            // Only the main chart disposes the hit-test data, but the reference is cleared in
            // either case. GetNearestPointRD creates a fresh HitTest3D on its next call.
            if (bMainChart)
            {
                if (m_hitTestInfo != null)
                {
                    m_hitTestInfo.Dispose();
                }
            }
            m_hitTestInfo = null;
        }

        internal override void FreeDrawData(FreeDrawDataReason eventArgs)
        {
            base.FreeDrawData(eventArgs);
            // An engine change releases the hit-test data the same way as for the main chart.
            if (eventArgs == FreeDrawDataReason.EngineChanged)
            {
                FreeDrawResources(true);
            }
        }

        /// <summary>
        /// Color for the value markers. A series uses its legend box color and a polygon its
        /// material diffuse color. A mesh model uses its first material's diffuse color or, without
        /// materials, its wireframe color when wireframe is on. Anything else stays white.
        /// </summary>
        internal override ElvaRo.RenderingDefinitions.ColorRD IndicatorDefinition(ChartNode n)
        {
            ElvaRo.RenderingDefinitions.ColorRD retVal = ElvaRo.RenderingDefinitions.ColorRD.White;

            SeriesBase3D lineSeries = n as SeriesBase3D;
            if (lineSeries != null)
            {
                retVal = lineSeries.GetLegendBoxColor();
            }
            else
            {
                Polygon3D polygon3D = n as Polygon3D;
                if (polygon3D != null)
                {
                    retVal = ChartExtensions.ColorToRD(polygon3D.m_material.m_diffuseColorUI);
                }
                else
                {
                    MeshModel meshModel = n as MeshModel;
                    if (meshModel != null)
                    {
                        if (meshModel.m_materials != null && meshModel.m_materials.Length > 0)
                        {
                            retVal = meshModel.m_materials[0].m_diffuseColor;
                        }
                        else if (meshModel.m_bRenderWireframe == true)
                        {
                            retVal = meshModel.m_colorWireframe;
                        }
                    }
                }
            }
            return retVal;
        }

        internal override ElvaRo.RenderingDefinitions.ColorRD ForeColorDefinition(ChartNode n)
        {
            // Text color: the tone color of a series or bar series, otherwise the base class rule.
            ElvaRo.RenderingDefinitions.ColorRD retVal = ElvaRo.RenderingDefinitions.ColorRD.Black;

            SeriesBase3D lineSeries = n as SeriesBase3D;
            if (lineSeries != null)
            {
                retVal = lineSeries.GetToneColor();
            }
            else
            {
                BarSeries3D barSeries = n as BarSeries3D;
                if (barSeries != null)
                {
                    retVal = barSeries.GetToneColor();
                }
                else
                {
                    retVal = base.ForeColorDefinition(n);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Only builds the point draw data; DrawAll renders it. The device point is not used: the
        /// sphere is placed at the hit value, converted through the hit node's axes.
        /// </summary>
        internal override void DrawTrackingPointWithLabel(IRenderingEngine renderingEngine, RenderingDefinitions.PointFloat pointDevice)
        {
            if (!this.m_bShowTrackingPoint)
                return;

            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(m_hitTestInfo.m_nodeInCursorHitTest, out axisX, out axisY, out axisZ);

            Vector3 ptValue = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, m_hitTestInfo.m_ptValueInCursorHitTest);
            PointShapeData pb = ChartExtensions.BasicToShapeSettings3D(m_trackingPointStyle);
            pb.color1 = m_trackingPointStyle.m_material.m_diffuseColorUI.ToArgb();

            renderingEngine.MakePointDrawData3D(ref m_vd_TrackingPoint, new Vector3[] { ptValue }
                , new int[] { pb.color1 }, null
                , new Vector3[] { new Vector3(1.0f, 1.0f, 1.0f) }, pb, false);
        }

        /// <summary>
        /// Shared render setup for every cursor pass: margins, depth test and writes, viewport and
        /// clip on the margin rectangle, camera matrices, antialiasing and no culling. With
        /// forHdrColor true, lights, specular and lighting are on and the shader switch is off.
        /// With false, markers and lines draw without lighting.
        /// </summary>
        internal void OnBeforeCursorRendering(IRenderingEngine renderingEngine, bool forHdrColor)
        {
            renderingEngine.SetMargins(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);

            RectangleRD rectRD = m_view3D.MarginsRect;
            renderingEngine.SetViewPort(rectRD);
            renderingEngine.SetClipRect(rectRD);
            // Runs before m_camera.matViewProjection is passed to the engine below.
            m_view3D.CalcCameraProjectionScaling();

            renderingEngine.PrepareFor3D(m_view3D.m_bUseFlatShading);
            renderingEngine.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
            renderingEngine.EnableAntiAlias(true);
            renderingEngine.SetRenderState<Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.None);

            if (forHdrColor)
            {
                // Lights are built from the view and set with the camera position only for the lit
                // pass.
                ElvaRo.WPF.BindableCharting.RDLight3DList matrixes = LightningChart.CreateRELightsList(m_view3D);
                renderingEngine.SetLighting(matrixes, m_view3D.m_camera.relativeViewPos);
            }

            m_Chart.SetShaderSwitch(!forHdrColor);

            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, forHdrColor);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ColorRD.Black.Color);
            renderingEngine.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, forHdrColor);
        }

        /// <summary>
        /// Returns the engine to XY drawing; each 3D cursor pass in this class ends with this call.
        /// </summary>
        internal void OnAfterCursorRendering(IRenderingEngine renderingEngine)
        {
            renderingEngine.InitializeXYDraw();
        }

        /// <summary>
        /// Adds three result-table rows, for X, Y and Z, for one node, labeled with a name found by
        /// fallback. The value strings come from m_hitTestInfo, so DrawValueLabels must format them
        /// first; GetNearestPointRD keeps that order.
        /// </summary>
        internal void CreateAnnotationContent(ChartNode nodeInHitTest)
        {
            if(nodeInHitTest == null)
            {
                return;
            }
            SeriesBase3D lineSeries = nodeInHitTest as SeriesBase3D;
            string strSeriesName = null;
            if (lineSeries != null)
            {
                strSeriesName = lineSeries.GetTitleText();
            }
            else
            {
                // Polygon name: its Tag text, else its ToString, else a generated text with its
                // index in the view's polygon list.
                Polygon3D polygon = nodeInHitTest as Polygon3D;

                if (polygon != null)
                {
                    if (polygon.Tag != null)
                    {
                        strSeriesName = polygon.Tag.ToString();
                    }

                    if (string.IsNullOrEmpty(strSeriesName))
                    {
                        strSeriesName = polygon.ToString();
                        if (string.IsNullOrEmpty(strSeriesName))
                        {
                            strSeriesName = $"{PropertyNameBase.csLANG_ID_JAR_3D_POLYGONOBJECT_TXTPOLYGON}{m_view3D.m_listPolygons.IndexOf(polygon)} (#{0})";
                        }
                    }
                }
                else
                {
                    // Mesh name: the model file name without extension, else its Tag text, else a
                    // generated text with its index in the view's mesh list.
                    Views.View3D.MeshModel meshModel3D = nodeInHitTest as Views.View3D.MeshModel;

                    if (meshModel3D != null)
                    {
                        strSeriesName = Path.GetFileNameWithoutExtension(meshModel3D.m_strModelFileName);

                        if (string.IsNullOrEmpty(strSeriesName))
                        {
                            if (meshModel3D.Tag != null)
                            {
                                strSeriesName = meshModel3D.Tag.ToString();
                            }
                            if (string.IsNullOrEmpty(strSeriesName))
                            {
                                strSeriesName = $"{PropertyNameBase.csLANG_ID_JAR_3D_MESHMODELOBJECT_TXTMODEL}{m_view3D.m_listMeshModels.IndexOf(meshModel3D)} (#{0})";
                            }
                        }
                    }
                }
            }

            // One list is reused for the three rows; the Clear calls keep each row to its own
            // single value.
            List<string> textLines = new List<string>();
            textLines.Add(m_hitTestInfo.m_strValueX);
            UpdateResultTable(nodeInHitTest, strSeriesName, PropertyNameBase.csLANG_ID_CHARTS_3D_DATA_CURSOR_X_VALUE, textLines);
            textLines.Clear();
            textLines.Add(m_hitTestInfo.m_strValueY);

            UpdateResultTable(nodeInHitTest, strSeriesName, PropertyNameBase.csLANG_ID_CHARTS_3D_DATA_CURSOR_Y_VALUE, textLines);
            textLines.Clear();
            textLines.Add(m_hitTestInfo.m_strValueZ);

            UpdateResultTable(nodeInHitTest, strSeriesName, PropertyNameBase.csLANG_ID_CHARTS_3D_DATA_CURSOR_Z_VALUE, textLines);
        }

        /// <summary>
        /// Affects only an effect loaded after this call; once an effect is loaded,
        /// InternalSetCursorParameters does not reload it.
        /// </summary>
        internal void SetColorValues(int iColorR, int iColorG, int iColorB)
        {
            m_iCursorColorR = iColorR;
            m_iCursorColorG = iColorG;
            m_iCursorColorB = iColorB;
        }

        /// <summary>
        /// Loads the basic effect with the cursor color only when none is loaded. If an effect is
        /// then loaded, it sets the technique and the shader values and commits them; otherwise
        /// nothing is set.
        /// </summary>
        private void InternalSetCursorParameters(IRenderingEngine renderingEngine, RenderingDefinitions.ColorRD childColor)
        {
            if (!renderingEngine.CurrentEffectLoaded())
            {
                renderingEngine.CurrentEffectSet( renderingEngine.LoadEffect( EffectFlags.BasicEffect, new int [] { m_iCursorColorR, m_iCursorColorG, m_iCursorColorB, 0}));
            }
            if (renderingEngine.CurrentEffectLoaded())
            {
                renderingEngine.CurrentEffectSetTechnique( Strings.csLSE_INTERFACE_ID_BASIC_EFFECT_DLL);
                renderingEngine.CurrentEffectSetValue( Strings.csLA_VIEW, m_view3D.m_camera.matView);
                renderingEngine.CurrentEffectSetValue( Strings.csLA_PROJ, m_view3D.m_camera.relativeViewPos);
                renderingEngine.CurrentEffectSetValue( Strings.csLA_SELECTION_STATE, 0);
                renderingEngine.CurrentEffectSetValue( Strings.csLA_VISIBLE_FACE, 0);
                renderingEngine.CurrentEffectSetValue( Strings.csLA_INDIVIDUAL_COLOR, global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(childColor));
                // Point offsets are minus half the view dimensions: a width of 200 gives −100 on
                // X.
                renderingEngine.CurrentEffectSetValue( Strings.csLA_POINT_OFFSET_X, (float) (-m_view3D.m_dimensions.m_dWidth / 2.0));
                renderingEngine.CurrentEffectSetValue( Strings.csLA_POINT_OFFSET_Y, (float) (-m_view3D.m_dimensions.m_dHeight / 2.0));
                renderingEngine.CurrentEffectSetValue( Strings.csLA_POINT_OFFSET_Z, (float) (-m_view3D.m_dimensions.m_dDepth / 2.0));
                renderingEngine.CurrentEffectSetValue( Strings.csLA_HQ_LINES, (m_Chart.lmtji) ? (1) : (0));
                renderingEngine.CurrentEffectSetValue( Strings.csLA_INVERSE_CHART_SIZE, new SharpDX.Vector2( 1.0f / m_Chart.lmtct, 1.0f/ m_Chart.lmtcs));
                renderingEngine.CurrentEffectSetValue( Strings.csLA_COLOR_OFFSET, new SharpDX.Mathematics.Interop.RawColor4(0.0f, 0f, 0f, 0f));
                renderingEngine.CurrentEffectCommitChanges();
                m_Chart.SetShaderLights(m_view3D);
            }
        }

        /// <summary>
        /// Renders the tracking sphere with lighting on. On DirectX 9 the draw is wrapped in the
        /// effect's begin, pass 0 and end calls, which must stay paired; other engines draw with
        /// the material alone.
        /// </summary>
        internal override void DrawAll(IRenderingEngine renderingEngine)
        {
            OnBeforeCursorRendering(renderingEngine, true);
            RenderingEngineBase.Material drawStyle = m_trackingPointStyle.m_material.m_3DMaterial;

            bool bHdr = false;
            bHdr = renderingEngine.GetDirectX() == 9;
            if (bHdr)
            {
                InternalSetCursorParameters(renderingEngine, drawStyle.m_ambientColor);
                renderingEngine.CurrentEffectBegin();

                renderingEngine.CurrentEffectBeginPass(0);
            }

            renderingEngine.SetMaterial(drawStyle);
            renderingEngine.DrawWithDrawData(m_vd_TrackingPoint);
            if (bHdr)
            {
                renderingEngine.CurrentEffectEndPass();
                renderingEngine.CurrentEffectEnd();
            }

            OnAfterCursorRendering(renderingEngine);
        }

        /// <summary>
        /// Main update for each cursor move. It collects the tracked visible nodes and picks the
        /// winning data point. It formats labels and markers, fills the result table, and builds
        /// the hair cross and tracking point when a point was found. Returns the device point of
        /// the winner, or a NaN point when nothing qualified.
        /// </summary>
        internal override RenderingDefinitions.PointFloat GetNearestPointRD(IRenderingEngine renderingEngine
            , RenderingDefinitions.PointFloat ptDevice, bool bFindDataPointByCursor)
        {
            if (m_hitTestInfo == null)
            {
                m_hitTestInfo = new HitTest3D();
            }

            // The pick ray and hit search feed HitTestSeries; the selection below uses each node's
            // own nearest-point query.
            Ray ray = m_view3D.CreatePickRay(new Vector2(ptDevice.X, ptDevice.Y));

            List<SeriesBase3D> seriesList = m_view3D.GetAll3DSeries();
            List<_MouseOverDistance> hittingNodeList = new List<_MouseOverDistance>(); // UserInteractiveObjectHitInfo3D list
            UserInteractiveDeviceEventArgs hitSearch = new UserInteractiveDeviceEventArgs(
                UserInteractiveDeviceButton.None,
                UserInteractiveDeviceButtonState.Pressed, 
                new CoordXY(ptDevice.X, ptDevice.Y), 0, 
                UserInteractiveDeviceEventType.Moved);

            m_view3D.HitTestSeries(seriesList, hittingNodeList, (int) ptDevice.X, (int) ptDevice.Y, ray, hitSearch);

            // One list holds series, polygons and mesh models, so all three kinds compete under
            // the same rules.
            List<IDataCursor<PointDouble3D>> dataCursorList = new List<IDataCursor<PointDouble3D>>();

            // Only nodes with cursor tracking enabled that are visible take part; series must also
            // implement IDataCursor<PointDouble3D>.
            foreach (SeriesBase3D seriesBase in seriesList)
            {
                IDataCursor<PointDouble3D> node = seriesBase as IDataCursor<PointDouble3D>;
                if (node != null && seriesBase.m_bEnableCursorTracking && seriesBase.m_bVisible)
                    dataCursorList.Add(node);
            }

            foreach (Polygon3D polygon in m_view3D.m_listPolygons)
            {
                if (polygon != null && polygon.m_bEnableCursorTracking && polygon.m_bVisible)
                    dataCursorList.Add(polygon);
            }

            foreach (MeshModel meshModel in m_view3D.m_listMeshModels)
            {
                if (meshModel != null && meshModel.m_bEnableCursorTracking && meshModel.m_bVisible)
                    dataCursorList.Add(meshModel);
            }

            // Selection state. fPixelDistance is the best screen distance so far and
            // fCameraToTargetDistance is the squared camera distance of the current winner;
            // MaxValue in either means no winner yet.
            float fPixelDistance = float.MaxValue;
            PointFloat ptCursorValueDevice = PointFloat.NaN;
            m_hitTestInfo.m_nodeInCursorHitTest = null;
            PointDouble3D ptClosestDataPoint = PointDouble3D.Empty;

            List<IDataCursor<PointDouble3D>> dataCursorListTies = new List<IDataCursor<PointDouble3D>>(10);

            float fCameraToTargetDistance = float.MaxValue;
            Vector3 vecCameraPosition = m_view3D.m_camera.relativeViewPos;

            foreach (IDataCursor<PointDouble3D> node in dataCursorList)
            {
                PointDouble3D ptClosestData;
                PointFloat pointFloat;
                float distance;
                ptClosestData = node.ycqvk(ptDevice.PointRDToPoint(), this, out pointFloat, out distance);
                // A NaN Y means the node returned no usable point. A candidate farther on screen
                // than the current winner is never taken, even if it is nearer the camera.
                if (!double.IsNaN(ptClosestData.Y))
                {
                    if (distance <= fPixelDistance)
                    {
                        // Same distance and same value means another node shares the winning
                        // point; it is kept so it also gets result-table rows.
                        if (distance == fPixelDistance && ptClosestData.X == ptClosestDataPoint.X
                            && ptClosestData.Y == ptClosestDataPoint.Y && ptClosestData.Z == ptClosestDataPoint.Z)
                        {
                            dataCursorListTies.Add(node);
                        }
                        else
                        {
                            AxisX3D axisXPixel;
                            AxisY3D axisYPixel;
                            AxisZ3D axisZPixel;
                            GetAxes(node as ChartNode, out axisXPixel, out axisYPixel, out axisZPixel);
                            Vector3 vecValueInView3D = m_view3D.Point3DToCoordW(axisXPixel, axisYPixel, axisZPixel, ptClosestData);

                            // The candidate wins outright when it is the first, or when it is more
                            // than 10 pixels closer than the winner. Example: with the winner at
                            // 30 pixels, a candidate at 18 wins (12 > 10), while one at 25 is only
                            // 5 closer and goes to the camera-distance test.
                            if (fCameraToTargetDistance == float.MaxValue || 10 < fPixelDistance - distance)
                            {
                                // start of new hit test zone
                                ptCursorValueDevice = pointFloat;
                                fPixelDistance = distance;
                                ptClosestDataPoint = ptClosestData;
                                m_hitTestInfo.m_nodeInCursorHitTest = node as ChartNode;
                                m_hitTestInfo.m_ptValueInCursorHitTest = ptClosestDataPoint;

                                fCameraToTargetDistance = MathRoutines.DistanceOfPointsSquared(vecValueInView3D, vecCameraPosition);
                            }
                            else
                            {
                                // Within 10 pixels the candidate wins only if it lies nearer the
                                // camera, compared by squared distance. The tie list is then
                                // emptied because its entries matched the old point.
                                float fNewDist = MathRoutines.DistanceOfPointsSquared(vecValueInView3D, vecCameraPosition);
                                if (fNewDist < fCameraToTargetDistance)
                                {
                                    dataCursorListTies.Clear();
                                    ptCursorValueDevice = pointFloat;
                                    fPixelDistance = distance;
                                    ptClosestDataPoint = ptClosestData;
                                    m_hitTestInfo.m_nodeInCursorHitTest = node as ChartNode;
                                    m_hitTestInfo.m_ptValueInCursorHitTest = ptClosestDataPoint;
                                    fCameraToTargetDistance = fNewDist;
                                }
                            }
                        }
                    }
                }
            }

            // Runs even when nothing was found; DrawValueLabels and CreateAnnotationContent both
            // return early for a null node.
            DrawValueLabels(renderingEngine, ptCursorValueDevice, ptClosestDataPoint, m_hitTestInfo.m_nodeInCursorHitTest);
            CreateAnnotationContent(m_hitTestInfo.m_nodeInCursorHitTest);

            // Nodes tied with the winner get their own rows with the same value strings.
            foreach (IDataCursor<PointDouble3D> dataCursorNode in dataCursorListTies)
            {
                CreateAnnotationContent(dataCursorNode as ChartNode);
            }

            // A NaN X means no winner, so no hair cross, tracking point or table is built.
            if (!float.IsNaN(ptCursorValueDevice.X))
            {
                if (m_bShowHaircross)
                { 
                    DrawHairCrossLinesWithAxisIndicators(renderingEngine, ptCursorValueDevice.PointToPointRD()); 
                }

                if (m_bShowTrackingPoint)
                {
                    DrawTrackingPointWithLabel(renderingEngine, ptCursorValueDevice.PointToPointRD()); 
                }

                DrawResultTable(renderingEngine, ptCursorValueDevice.PointToPointRD());
            }
            return ptCursorValueDevice.PointToPointRD();
        }

        /// <summary>
        /// Resets the vertex cache to the hit value. For each axis it then picks, by that axis's
        /// location, two segments leading from the hit value to the axis wall. Indices are read in
        /// pairs, so twelve indices give six segments.
        /// </summary>
        internal override void DrawHairCrossLinesWithAxisIndicators(IRenderingEngine renderingEngine, RenderingDefinitions.PointFloat ptDevice)
        {
            if (!m_bShowHaircross)
                return;

            PointDouble3D ptCoords = m_hitTestInfo.m_ptValueInCursorHitTest;
            // Refreshes the cache's view before any vertex is computed.
            m_axisIndicatorVertexing.ChangeParentChartNode(this);
            m_axisIndicatorVertexing.CalculateVerticesForAxesIndicators(ptCoords, m_dAxisIndicatorLength, m_dAxisIndicatorWidth);

            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(m_hitTestInfo.m_nodeInCursorHitTest, out axisX, out axisY, out axisZ);

            List<int> alIndexPairs = new List<int>(12);
            switch (axisX.m_location)
            {
                case AxisXLocation3D.BottomFront:
                default:
                    // Example, X axis at BottomFront: slot 0 to VERTEX_REF_Y_LOW drops to the low
                    // Y plane, then VERTEX_REF_Y_LOW to VERTEX_REF_Y_LOW_Z_LOW runs along Z to the
                    // low Z end.
                    alIndexPairs.Add(0); alIndexPairs.Add(2);
                    alIndexPairs.Add(2); alIndexPairs.Add(10);
                    break;
                case AxisXLocation3D.BottomBack:
                    alIndexPairs.Add(0); alIndexPairs.Add(2);
                    alIndexPairs.Add(2); alIndexPairs.Add(14);
                    break;
                case AxisXLocation3D.TopFront:
                    alIndexPairs.Add(0); alIndexPairs.Add(1);
                    alIndexPairs.Add(1); alIndexPairs.Add(9);
                    break;
                case AxisXLocation3D.TopBack:
                    alIndexPairs.Add(0); alIndexPairs.Add(1);
                    alIndexPairs.Add(1); alIndexPairs.Add(13);
                    break;
            }
            // Y axis: from the hit value along X to the low or high X end, then along Z to the
            // front or back corner.
            switch (axisY.m_location)
            {
                case AxisYLocation3D.FrontLeft:
                default:
                    alIndexPairs.Add(0); alIndexPairs.Add(5);
                    alIndexPairs.Add(5); alIndexPairs.Add(7);
                    break;
                case AxisYLocation3D.FrontRight:
                    alIndexPairs.Add(0); alIndexPairs.Add(6);
                    alIndexPairs.Add(6); alIndexPairs.Add(8);
                    break;
                case AxisYLocation3D.BackLeft:
                    alIndexPairs.Add(0); alIndexPairs.Add(5);
                    alIndexPairs.Add(5); alIndexPairs.Add(11);
                    break;
                case AxisYLocation3D.BackRight:
                    alIndexPairs.Add(0); alIndexPairs.Add(6);
                    alIndexPairs.Add(6); alIndexPairs.Add(12);
                    break;
            }
            // Z axis: from the hit value along Y to the low or high Y end, then along X to the
            // left or right corner.
            switch (axisZ.m_location)
            {
                case AxisZLocation3D.BottomLeft:
                    alIndexPairs.Add(0); alIndexPairs.Add(2);
                    alIndexPairs.Add(2); alIndexPairs.Add(17);
                    break;
                case AxisZLocation3D.BottomRight:
                default:
                    alIndexPairs.Add(0); alIndexPairs.Add(2);
                    alIndexPairs.Add(2); alIndexPairs.Add(18);
                    break;
                case AxisZLocation3D.TopLeft:
                    alIndexPairs.Add(0); alIndexPairs.Add(1);
                    alIndexPairs.Add(1); alIndexPairs.Add(15);
                    break;
                case AxisZLocation3D.TopRight:
                    alIndexPairs.Add(0); alIndexPairs.Add(1);
                    alIndexPairs.Add(1); alIndexPairs.Add(16);
                    break;
            }

            // Each switch adds four indices in every branch, so the array length is always 12 and
            // is kept in pair order.
            Vector3[] pointsUni = new Vector3[alIndexPairs.Count];
            for (int i = 0; i < alIndexPairs.Count; i++)
            {
                // The cache computes each slot once, even though slot 0 and several wall slots are
                // requested more than once.
                m_axisIndicatorVertexing.PreRenderPointIndex(alIndexPairs[i]);
                pointsUni[i] = m_axisIndicatorVertexing.GetPoint(alIndexPairs[i]);
            }

            // Updates the cached hair-cross draw data in place with the line style's width,
            // pattern, pattern scale and antialiasing.
            renderingEngine.UpdateLineDrawData3D(ref m_vd_HairCross, pointsUni,
                true, (float) m_lineStyle.m_dWidth, ElvaRo.RenderingDefinitions.LineOptimization.Hairline, (ElvaRo.RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, 
                m_lineStyle.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.natja
                , LineJointMitering.Mitered);
        }

        /// <summary>
        /// Builds a three-vertex triangle marker on the X-axis edge at the hit X value. Vertex 0
        /// sits at the edge point; vertices 1 and 2 are offset by the length along Z and spread by
        /// the width along X, and each vertex is pushed toward the camera. Example with width 2.5
        /// and length 5, BottomFront, inside: vertex 1 is the edge point plus (1.25, 0, 5) and
        /// vertex 2 is the edge point plus (−1.25, 0, 5).
        /// </summary>
        private void DrawXAxisValueAxe(IRenderingEngine renderingEngine, PointDouble3D ptCoords, ChartNode n, ElvaRo.RenderingDefinitions.ColorRD color)
        {
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(n, out axisX, out axisY, out axisZ);

            // Vertex arrays are allocated once and overwritten on later calls.
            if (m_hitTestInfo.m_ptLabelXVertices == null)
                m_hitTestInfo.m_ptLabelXVertices = new ElvaRo.RenderingDefinitions.PointFloat3D[3];

            double dLowY = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            double dHighY = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;
            double dLowZ = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            double dHighZ = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

            switch (axisX.m_location)
            {
                case AxisXLocation3D.BottomFront:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, ptCoords.X, dLowY, dLowZ);

                        m_hitTestInfo.m_ptLabelXVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        // Front locations use +length when inside and −length otherwise; the back
                        // cases below use the opposite signs.
                        float fItemIndicatorLength = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : -(float)m_dAxisIndicatorLength;
                        vecPoint.X += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelXVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.X -= (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelXVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
                case AxisXLocation3D.TopFront:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, ptCoords.X, dHighY, dLowZ);
                        m_hitTestInfo.m_ptLabelXVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        float fItemIndicatorLength = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : -(float)m_dAxisIndicatorLength;
                        vecPoint.X += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelXVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.X -= (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelXVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
                case AxisXLocation3D.BottomBack:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, ptCoords.X, dLowY, dHighZ);
                        m_hitTestInfo.m_ptLabelXVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        float fItemIndicatorLength = m_bLabelIndicatorInside ? -(float)m_dAxisIndicatorLength : (float)m_dAxisIndicatorLength;
                        vecPoint.X += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelXVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.X -= (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelXVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
                case AxisXLocation3D.TopBack:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, ptCoords.X, dHighY, dHighZ);
                        m_hitTestInfo.m_ptLabelXVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        float fItemIndicatorLength = m_bLabelIndicatorInside ? -(float)m_dAxisIndicatorLength : (float)m_dAxisIndicatorLength;
                        vecPoint.X += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelXVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.X -= (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelXVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
            }

            // Render value indicator line
            renderingEngine.MakeTriangleStripDrawData( ref m_hitTestInfo.m_vd_ValueLabelX
                , m_hitTestInfo.m_ptLabelXVertices, color.Color);
        }

        /// <summary>
        /// Y-axis marker. Vertex 0 sits at the hit Y on the edge chosen by location, and vertex 1
        /// is offset +width/2 on Y and by the length on Z before the camera move. Vertex 2 is
        /// derived from the already moved vertices: X from vertex 0, Y from vertex 0 minus width/2,
        /// Z from vertex 1. With width 2.5, its Y is vertex 0's Y minus 1.25.
        /// </summary>
        private void DrawYAxisValueAxe(IRenderingEngine renderingEngine, PointDouble3D ptCoords, ChartNode n, ElvaRo.RenderingDefinitions.ColorRD color)
        {
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(n, out axisX, out axisY, out axisZ);

            if (m_hitTestInfo.m_ptLabelYVertices == null)
                m_hitTestInfo.m_ptLabelYVertices = new ElvaRo.RenderingDefinitions.PointFloat3D[3];

            double dLowX = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            double dLowZ = axisZ.m_bReversed ? axisZ.m_dMaximum : axisZ.m_dMinimum;
            double dHighZ = axisZ.m_bReversed ? axisZ.m_dMinimum : axisZ.m_dMaximum;

            switch (axisY.m_location)
            {
                case AxisYLocation3D.FrontLeft:
                default:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, dLowX, ptCoords.Y, dLowZ);
                        m_hitTestInfo.m_ptLabelYVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        float fItemIndicatorLength = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : -(float)m_dAxisIndicatorLength;
                        vecPoint.Y += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelYVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        m_hitTestInfo.m_ptLabelYVertices[2].X = m_hitTestInfo.m_ptLabelYVertices[0].X;
                        m_hitTestInfo.m_ptLabelYVertices[2].Y = m_hitTestInfo.m_ptLabelYVertices[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
                        m_hitTestInfo.m_ptLabelYVertices[2].Z = m_hitTestInfo.m_ptLabelYVertices[1].Z;
                    }
                    break;
                case AxisYLocation3D.FrontRight:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, axisX.m_dMaximum, ptCoords.Y, dLowZ);
                        m_hitTestInfo.m_ptLabelYVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        float fItemIndicatorLength = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : -(float)m_dAxisIndicatorLength;
                        vecPoint.Y += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelYVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        m_hitTestInfo.m_ptLabelYVertices[2].X = m_hitTestInfo.m_ptLabelYVertices[0].X;
                        m_hitTestInfo.m_ptLabelYVertices[2].Y = m_hitTestInfo.m_ptLabelYVertices[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
                        m_hitTestInfo.m_ptLabelYVertices[2].Z = m_hitTestInfo.m_ptLabelYVertices[1].Z;
                    }
                    break;
                case AxisYLocation3D.BackLeft:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, dLowX, ptCoords.Y, dHighZ);
                        m_hitTestInfo.m_ptLabelYVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        float fItemIndicatorLength = m_bLabelIndicatorInside ? -(float)m_dAxisIndicatorLength : (float)m_dAxisIndicatorLength;
                        vecPoint.Y += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelYVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        m_hitTestInfo.m_ptLabelYVertices[2].X = m_hitTestInfo.m_ptLabelYVertices[0].X;
                        m_hitTestInfo.m_ptLabelYVertices[2].Y = m_hitTestInfo.m_ptLabelYVertices[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
                        m_hitTestInfo.m_ptLabelYVertices[2].Z = m_hitTestInfo.m_ptLabelYVertices[1].Z;
                    }
                    break;
                case AxisYLocation3D.BackRight:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, axisX.m_dMaximum, ptCoords.Y, dHighZ);
                        m_hitTestInfo.m_ptLabelYVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        float fItemIndicatorLength = m_bLabelIndicatorInside ? -(float)m_dAxisIndicatorLength : (float)m_dAxisIndicatorLength;
                        vecPoint.Y += (float)m_dAxisIndicatorWidth * 0.5f;
                        vecPoint.Z += fItemIndicatorLength;
                        m_hitTestInfo.m_ptLabelYVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        m_hitTestInfo.m_ptLabelYVertices[2].X = m_hitTestInfo.m_ptLabelYVertices[0].X;
                        m_hitTestInfo.m_ptLabelYVertices[2].Y = m_hitTestInfo.m_ptLabelYVertices[0].Y - (float)(m_dAxisIndicatorWidth / 2.0);
                        m_hitTestInfo.m_ptLabelYVertices[2].Z = m_hitTestInfo.m_ptLabelYVertices[1].Z;
                    }
                    break;
            }
            // Render value indicator line
            renderingEngine.MakeTriangleStripDrawData( ref m_hitTestInfo.m_vd_ValueLabelY
                , m_hitTestInfo.m_ptLabelYVertices
                , color.Color );
        }

        /// <summary>
        /// Z-axis marker. Vertices 1 and 2 are offset by the length along X and by −width/2 and
        /// +width/2 along Z. Left locations use +length when inside and right locations −length.
        /// With width 2.5 and length 5 at BottomLeft inside, the offsets are (5, 0, −1.25) and (5,
        /// 0, 1.25).
        /// </summary>
        private void DrawZAxisValueAxe(IRenderingEngine renderingEngine, PointDouble3D ptCoords, ChartNode n, ElvaRo.RenderingDefinitions.ColorRD color)
        {
            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(n, out axisX, out axisY, out axisZ);

            if (m_hitTestInfo.m_ptLabelZVertices == null)
                m_hitTestInfo.m_ptLabelZVertices = new ElvaRo.RenderingDefinitions.PointFloat3D[3];

            double dLowX = axisX.m_bReversed ? axisX.m_dMaximum : axisX.m_dMinimum;
            double dHighX = axisX.m_bReversed ? axisX.m_dMinimum : axisX.m_dMaximum;
            double dLowY = axisY.m_bReversed ? axisY.m_dMaximum : axisY.m_dMinimum;
            double dHighY = axisY.m_bReversed ? axisY.m_dMinimum : axisY.m_dMaximum;

            switch (axisZ.m_location)
            {
                case AxisZLocation3D.BottomLeft:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, dLowX, dLowY, ptCoords.Z);
                        m_hitTestInfo.m_ptLabelZVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        float fItemIndicatorLength = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : -(float)m_dAxisIndicatorLength;
                        vecPoint.X += fItemIndicatorLength;
                        vecPoint.Z -= (float)m_dAxisIndicatorWidth * 0.5f;
                        m_hitTestInfo.m_ptLabelZVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.Z += (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelZVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
                case AxisZLocation3D.BottomRight:
                default:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW( axisX, axisY, axisZ, dHighX, dLowY, ptCoords.Z);
                        m_hitTestInfo.m_ptLabelZVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        float fItemIndicatorLength = m_bLabelIndicatorInside ? -(float)m_dAxisIndicatorLength : (float)m_dAxisIndicatorLength;
                        vecPoint.X += fItemIndicatorLength;
                        vecPoint.Z -= (float)m_dAxisIndicatorWidth * 0.5f;
                        m_hitTestInfo.m_ptLabelZVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.Z += (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelZVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
                case AxisZLocation3D.TopLeft:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, dLowX, dHighY, ptCoords.Z);
                        m_hitTestInfo.m_ptLabelZVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        float fItemIndicatorLength = m_bLabelIndicatorInside ? (float)m_dAxisIndicatorLength : -(float)m_dAxisIndicatorLength;
                        vecPoint.X += fItemIndicatorLength;
                        vecPoint.Z -= (float)m_dAxisIndicatorWidth * 0.5f;
                        m_hitTestInfo.m_ptLabelZVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.Z += (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelZVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
                case AxisZLocation3D.TopRight:
                    {
                        Vector3 vecPoint = m_view3D.Point3DToCoordW(axisX, axisY, axisZ, dHighX, dHighY, ptCoords.Z);
                        m_hitTestInfo.m_ptLabelZVertices[0] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                        float fItemIndicatorLength = m_bLabelIndicatorInside ? -(float)m_dAxisIndicatorLength : (float)m_dAxisIndicatorLength;
                        vecPoint.X += fItemIndicatorLength;
                        vecPoint.Z -= (float)m_dAxisIndicatorWidth * 0.5f;
                        m_hitTestInfo.m_ptLabelZVertices[1] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();

                        vecPoint.Z += (float)m_dAxisIndicatorWidth;
                        m_hitTestInfo.m_ptLabelZVertices[2] = m_view3D.MoveTowardsCamera(vecPoint, m_fHeightAxisIndicatorRatio).Vector3ToPoint3DRD();
                    }
                    break;
            }

            // Render value indicator line
            renderingEngine.MakeTriangleStripDrawData( ref m_hitTestInfo.m_vd_ValueLabelZ
                , m_hitTestInfo.m_ptLabelZVertices, color.Color );
        }

        /// <summary>
        /// Reads the axes of a series, polygon or mesh model, checked in that order. For any other
        /// node, or null, all three outputs stay null.
        /// </summary>
        private void GetAxes(ChartNode node, out AxisX3D axisX, out AxisY3D axisY, out AxisZ3D axisZ)
        {
            axisX = null;
            axisY = null;
            axisZ = null;

            SeriesBase3D series = node as SeriesBase3D;
            if (series != null)
            {
                axisX = series.m_XAxis as AxisX3D;
                axisY = series.m_YAxis as AxisY3D;
                axisZ = series.m_ZAxis as AxisZ3D;
                return;
            }

            Polygon3D polygon = node as Polygon3D;
            if (polygon != null)
            {
                axisX = polygon.mtywy as AxisX3D;
                axisY = polygon.mtywz as AxisY3D;
                axisZ = polygon.mtyxa as AxisZ3D;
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
        /// Chooses a number format for one axis value, formats the value and measures it with the
        /// mapped label font. Auto formatting uses one hundredth of the major division magnitude as
        /// the resolution: a magnitude of 10 gives 0.1. A zero, NaN or infinite resolution reuses
        /// the previous format.
        /// </summary>
        private void PreProcessAxisValueString(IRenderingEngine renderingEngine, float fPointDeviceX, Axis3DBase axis, double d
            , ref string labelFormatPrevString, ref string strValueLatched, ref RectangleRD rectValue)
        {
            // Constrain formatting to number resolution
            string format = "DEFAULT_FORMAT";
            double resolution = axis.m_dMajorDivMagnitude / 100;

            if (axis.m_bAutoFormatLabels)
            {
                if (resolution == 0 || double.IsNaN(resolution) || double.IsInfinity(resolution))
                {
                    format = labelFormatPrevString;
                }
                else
                {
                    double dNewformatMagnitude = 0;
                    axis.CalculateAutolabelsFormat(resolution, ref format, ref dNewformatMagnitude, axis.m_dMinimum);
                }
            }
            else
            {
                format = axis.m_strLabelsNumberFormat;
            }
            // Stored for the next call, so that a later unusable resolution still has a format to
            // fall back on.
            labelFormatPrevString = format;

            strValueLatched = axis.FormatAxisValue(d, format, format, true);
            rectValue = renderingEngine.MeasureString(strValueLatched, m_nMappedLabelFont);
        }

        /// <summary>
        /// Formats the three axis values into m_hitTestInfo and builds the three markers in the
        /// node's indicator color. It returns early when labels are hidden, when the node is not a
        /// series, polygon or mesh model, or when any axis is missing; earlier strings and markers
        /// then stay in place.
        /// </summary>
        private void DrawValueLabels(IRenderingEngine renderingEngine, PointFloat ptDevice
            , PointDouble3D ptCoords, ChartNode n)
        {
            SeriesBase3D s3D = n as SeriesBase3D;
            Polygon3D polygon3D = n as Polygon3D;
            MeshModel meshModel = n as MeshModel;
            if (!m_bShowLabels || (s3D == null && polygon3D == null && meshModel == null))
                return;

            AxisX3D axisX;
            AxisY3D axisY;
            AxisZ3D axisZ;
            GetAxes(n, out axisX, out axisY, out axisZ);
            if (axisX == null || axisY == null || axisZ == null)
                return;

            PreProcessAxisValueString(renderingEngine, ptDevice.X, axisX, ptCoords.X
                , ref m_strLabelX, ref m_hitTestInfo.m_strValueX, ref m_hitTestInfo.m_rectTitleX);
            PreProcessAxisValueString(renderingEngine, ptDevice.X, axisY, ptCoords.Y
                , ref m_strLabelY, ref m_hitTestInfo.m_strValueY, ref m_hitTestInfo.m_rectTitleY);
            PreProcessAxisValueString(renderingEngine, ptDevice.X, axisZ, ptCoords.Z
                , ref m_strLabelZ, ref m_hitTestInfo.m_strValueZ, ref m_hitTestInfo.m_rectTitleZ);

            // All three markers share one color from IndicatorDefinition.
            ElvaRo.RenderingDefinitions.ColorRD color = IndicatorDefinition(n);

            DrawXAxisValueAxe(renderingEngine, ptCoords, n, color);
            DrawYAxisValueAxe(renderingEngine, ptCoords, n, color);
            DrawZAxisValueAxe(renderingEngine, ptCoords, n, color);
        }

        /// <summary>
        /// Replays the marker draw data built by DrawValueLabels, with lighting off; it builds
        /// nothing new.
        /// </summary>
        internal override void DrawSignals(IRenderingEngine renderingEngine)
        {
            OnBeforeCursorRendering(renderingEngine, false);
            renderingEngine.DrawWithDrawData(m_hitTestInfo.m_vd_ValueLabelX);
            renderingEngine.DrawWithDrawData(m_hitTestInfo.m_vd_ValueLabelY);
            renderingEngine.DrawWithDrawData(m_hitTestInfo.m_vd_ValueLabelZ);
            OnAfterCursorRendering(renderingEngine);
        }

        /// <summary>
        /// Replays the hair-cross lines built during the update, also with lighting off.
        /// </summary>
        internal override void DrawHairCross(IRenderingEngine renderingEngine)
        {
            OnBeforeCursorRendering(renderingEngine, false);
            renderingEngine.DrawWithDrawData(m_vd_HairCross);
            OnAfterCursorRendering(renderingEngine);
        }

        /// <summary>
        /// Disposes the line style only when disposing is true, but clears the reference in both
        /// cases before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_lineStyle != null)
                {
                    this.m_lineStyle.Dispose();
                }
            }
            this.m_lineStyle = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// A change reported by the line style object discards the cached hair-cross draw data. The
        /// notification is then forwarded with this cursor as sender.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object obj, uint childID, string propertyName)
        {
            if (obj == this.m_lineStyle)
            {
                DrawData.DisposeAndNull(ref m_vd_HairCross);
            }
            base.ExecPropertyChanged(this, obj, childID, propertyName);
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Axis value indicator length.
        /// </summary>
        [Description("Axis value indicator length.")]
        public double IndicatorLength
        {
            get
            {
                return m_dAxisIndicatorLength;
            }
            // Setters in this group raise a change notification only when the stored value
            // actually differs.
            set
            {
                if (ChartNode.SetWhenVDiffers<double>(ref m_dAxisIndicatorLength, value))
                {
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Axis value indicator width.
        /// </summary>
        [Description("Axis value indicator width.")]
        public double IndicatorWidth
        {
            get
            {
                return m_dAxisIndicatorWidth;
            }
            set
            {
                if (ChartNode.SetWhenVDiffers<double>(ref m_dAxisIndicatorWidth, value))
                {
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Indicates whether label indicators should be rendered inside or outside.
        /// </summary>
        [Description("Indicates whether label indicators should be rendered inside or outside.")]
        public bool LabelIndicatorInside
        {
            get
            {
                return m_bLabelIndicatorInside;
            }
            set
            {
                if (ChartNode.SetWhenVDiffers<bool>(ref m_bLabelIndicatorInside, value))
                {
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// When enabled, tracks series by following its line.
        /// </summary>
        [Description("When enabled, tracks series by following its line. Applicable to LineSeries.")]
        public bool TrackSeries
        {
            get
            {
                return m_bTrackSeries;
            }
            set
            {
                if (ChartNode.SetWhenVDiffers<bool>(ref m_bTrackSeries, value))
                {
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Pixel tolerance for tracking.
        /// </summary>
        [Description("Pixel tolerance for tracking.")]
        public double TrackSeriesPixelTolerance
        {
            get
            {
                return m_dPixelToleranceForTracking;
            }
            set
            {
                if (ChartNode.SetWhenVDiffers<double>(ref m_dPixelToleranceForTracking, value))
                {
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Tracking point style.
        /// </summary>
        [Description("Tracking point style.")]
        public Views.View3D.PointStyleBasic3D TrackingPointStyle
        {
            get
            {
                return m_trackingPointStyle;
            }
            set
            {
                // The setter does not reparent the new style; ChangeParentChartNode passes the
                // parent on when it next runs.
                if (ChartNode.SetWhenVDiffers<Views.View3D.PointStyleBasic3D>(ref m_trackingPointStyle, value))
                {
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Line style.
        /// </summary>
        [Description("Line style.")]
        [DefaultValue(BorderType.Inner)]
        public LineStyle LineStyle
        {
            get
            {
                return m_lineStyle;
            }
            set
            {
                // Raises ExecPropertyChanged with this cursor as the object, not the line style,
                // so this setter does not discard the hair-cross draw data.
                if (ChartNode.SetWhenVDiffers<LineStyle>(ref m_lineStyle, value))
                {
                    ExecPropertyChanged(this, this, 0u, "");
                }
            }
        }
    }
}

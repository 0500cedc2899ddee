/*
 * Part of the View3D class that handles the 3D chart's geometry, rendering setup, resource
 * release, legend layout, data cursor and public properties. GetMouseOntoXWall picks one of the
 * two side walls and intersects a ray with it. CreateViewMatrix pushes lighting, camera, depth and
 * blend state into the chart provider's rendering engine and renders the rendering model while the
 * provider's DX lock is held. OnSizeChanged reruns a fixed chain of recalculations, and
 * CalculateLegendBoxLayout sizes the 3D legend from the visible series before handing off to
 * Legend3DLayoutCalculator. The series-list property setters give each non-null item this view as
 * owner and replace a null list with an empty one, which later loops rely on.
 */
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    using SharpDX;
    using System;
    using System.Collections.Generic;
    using ElvaRo.WinForms.Charting.Annotations;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.DataCursor;
    using ElvaRo.WinForms.Charting.Palettes;
    using ElvaRo.WinForms.Charting.Series3D;
    using ElvaRo.WinForms.Charting.Titles;
    using ElvaRo.WinForms.Charting.TypeConverters;
    using ElvaRo.WinForms.Charting.ViewXY;
    using ElvaRo.WinForms.Charting.Zooming;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WinForms.Charting.Internal.GDIGraphics;

    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        #region --  Private functions  --

        /// <summary>
        /// Returns true and the hit point when the ray crosses the side wall picked from the mouse
        /// ray's direction. The side is decided from m_rayMouse, while the ray argument is used
        /// only for the intersection test itself.
        /// </summary>
        private bool GetMouseOntoXWall(ref Ray ray, out Vector3 intersect)
        {
            // A plane is fixed by a point and a normal, so only the x of this point matters: it
            // puts the left wall at x = -width/2, facing -x.
            Plane planeLeft = new Plane(
                new Vector3((float)(-this.m_dimensions.m_dWidth / 2.0), 0, (float)(-this.m_dimensions.m_dDepth / 2.0)),
                new Vector3(-1, 0, 0));

            // The dot of the negated mouse direction with (-1,0,0) is just the direction's x
            // component. For a direction of (0.5, -0.2, 0.8) it is 0.5, so the left plane is kept.
            // For an x of -0.3 it is negative, so the plane at x = +width/2 facing +x is used
            // instead.
            double cos = ElvaRo.WinForms.Charting.Utils.VectorMath.dot(-this.m_rayMouse.Direction, planeLeft.Normal);
            if (cos < 0)
            {
                planeLeft = new Plane(
                new Vector3((float)(this.m_dimensions.m_dWidth / 2.0), 0, (float)(-this.m_dimensions.m_dDepth / 2.0)),
                new Vector3(1, 0, 0));
            }

            // SharpDX reports false when the ray is parallel to the plane or the plane lies behind
            // the ray's origin.
            return planeLeft.Intersects(ref ray, out intersect);
        }

        /// <summary>
        /// InternalAxisYRangeSync
        /// </summary>
        internal void InternalAxisYRangeSync()
        {
            // Gathers all six axis slots so that one loop can release their title resources. Slots
            // that hold null are skipped by the check below.
            List<Axis3DBase> all = new List<Axis3DBase>();
            all.Add(this.m_XAxisPrimary3D);
            all.Add(this.m_XAxisSecondary3D);
            all.Add(this.m_YAxisPrimary3D);
            all.Add(this.m_YAxisSecondary3D);
            all.Add(this.m_ZAxisPrimary3D);
            all.Add(this.m_ZAxisSecondary3D);

            foreach (Axis3DBase axis in all)
            {
                if (axis != null && axis.m_title != null && axis.m_title.m_fill != null)
                {
                    // The bitmap image is released first, then the fill's own texture, for every
                    // axis that has a title fill.
                    if (axis.m_title.m_fill.m_bitmapFill != null)
                    {
                        axis.m_title.m_fill.m_bitmapFill.DisposeImage();
                    }
                    axis.m_title.m_fill.DisposeTexture();
                }
            }
            // Annotations, rectangles and the surface series below get the same image and texture
            // release for their fills. Each list is checked for null before it is walked.
            if (this.m_listAnnotations != null)
            {
                foreach (Annotation3D item in this.m_listAnnotations)
                {
                    if (item.m_fill != null)
                    {
                        if (item.m_fill.m_bitmapFill != null)
                        {
                            item.m_fill.m_bitmapFill.DisposeImage();
                        }
                        item.m_fill.DisposeTexture();
                    }
                }
            }
            if (m_listRectangles != null)
            {
                foreach (Rectangle3D item in this.m_listRectangles)
                {
                    if (item.m_rectangleFill != null)
                    {
                        // Rectangle fills release their textures through a single DisposeTextures
                        // call, with no separate bitmap step.
                        item.m_rectangleFill.DisposeTextures();
                    }
                }
            }
            if (this.m_listSurfaceGridSeries3D != null)
            {
                foreach (SurfaceGridSeries3D series3D in this.m_listSurfaceGridSeries3D)
                {
                    // Surface grid and mesh series keep their bitmap fill on the series itself,
                    // and only its image texture is released here.
                    if (series3D.m_bitmapFill != null)
                    {
                        series3D.m_bitmapFill.DisposeImageTexture();
                    }
                }
            }
            if (this.m_listSurfaceMeshSeries3D != null)
            {
                foreach (SurfaceMeshSeries3D series3D in this.m_listSurfaceMeshSeries3D)
                {
                    if (series3D.m_bitmapFill != null)
                    {
                        series3D.m_bitmapFill.DisposeImageTexture();
                    }
                }
            }
            // Mesh model material textures are released only when the provider reports rendering
            // as ready. Otherwise they are left in place.
            if (this.m_chartProvider.IsRenderingReady(false))
            {
                if (this.m_listMeshModels != null)
                {
                    foreach (MeshModel mm in this.m_listMeshModels)
                    {
                        if (mm.m_model != null)
                        {
                            mm.m_model.m_material.DisposeTextures();
                        }
                    }
                }
            }           
        }

        /// <summary>
        /// Sets up the engine state for a frame and renders the rendering model. A missing provider
        /// or engine makes it return quietly, but a missing rendering model throws.
        /// </summary>
        internal void CreateViewMatrix()
        {
            if (this.m_chartProvider == null)
            {
                return;
            }
            else if (this.m_renderingModel == null)
            {
                throw new Exception("no camera matrix ");
            }
            
            IRenderingEngine renderingEngine = this.m_chartProvider.m_rd;
            if (renderingEngine == null)
            {
                return;
            }

            // Gives the engine a chance to handle a pending runtime error before any state is set.
            renderingEngine.ConsiderRuntimeError();

            // Gouraud-Lambert lighting, the stored camera matrix and depth testing are set before
            // the model renders.
            renderingEngine.SetAttribute(RenderingAttributeRD.m_enumLightingTypeRD, LightingTypeRD.LightingType_GouraudLambert);
            renderingEngine.SetAttribute(m_cameraMatrix);
            renderingEngine.SetDepthTestEnabled(true);

            // These factors give the usual alpha blend, result = source × alpha + destination × (1
            // − alpha), for both colour and alpha. For example, a source alpha of 0.25 weights the
            // source by 0.25 and the existing pixel by 0.75.
            renderingEngine.SetAttribute(RenderingAttributeRD.m_enumBlendOperationRD, BlendOperationRD.BlendOperation_Add);
            renderingEngine.SetAttribute(RenderingAttributeRD.m_enumBlendOperationRD_Alpha, BlendOperationRD.BlendOperation_Add);
            renderingEngine.SetAttribute(RenderingAttributeRD.m_enumBlendFactorRD_Source, BlendFactorRD.BlendFactor_SourceAlpha);
            renderingEngine.SetAttribute(RenderingAttributeRD.m_enumBlendFactorRD_SourceAlpha, BlendFactorRD.BlendFactor_SourceAlpha);
            renderingEngine.SetAttribute(RenderingAttributeRD.m_enumBlendFactorRD_Results, BlendFactorRD.BlendFactor_InvSourceAlpha);
            renderingEngine.SetAttribute(RenderingAttributeRD.m_enumBlendFactorRD_ResultsAlpha, BlendFactorRD.BlendFactor_InvSourceAlpha);

            // Blending and stencil are switched off for this pass, so the blend setup above does
            // not apply until something enables blending again.
            renderingEngine.SetAttribute(RenderingAttributeRD.m_bBlendingEnabledRD, false);
            renderingEngine.SetAttribute(RenderingAttributeRD.m_bStencilEnabledRD, false);

            // The provider's DX lock is held only for the Render call and released right after it.
            this.m_chartProvider.setLockDX(true);
            this.m_renderingModel.Render(renderingEngine);
            this.m_chartProvider.setLockDX(false);
        }

        /// <summary>
        /// OnSizeChanged
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        internal override void OnSizeChanged(int width, int height)
        {
            // After the base class resizes, the view rebuilds its chart queries, view matrix,
            // mouse raycaster, axis and annotation positions and complex segments, in exactly that
            // order.
            base.OnSizeChanged(width, height);

            InternalRecalculateChartQueries();
            InternalCalculateViewMatrix(false);
            InternalMouseRaycaster();
            InternalAxisAnnoPositions();
            InternalComplexesSegments();
        }

        /// <summary>
        /// FrameBoxInternal
        /// </summary>
        internal FrameBox FrameBoxInternal
        {
            get
            {
                return this.m_frameBoxInt;
            }

            private set
            {
                // Comparing as object forces a reference check, so any == overload on FrameBox is
                // bypassed. Assigning the same instance again does nothing.
                if ((object)value == (object)this.m_frameBoxInt)
                {
                    return;
                }
                this.m_frameBoxInt = value;
                // Keeps the rendering model's frame box the same as this view's. m_renderingModel
                // must be non-null whenever the value changes.
                this.m_renderingModel.m_frameBox = value;
            }
        }

        /// <summary>
        /// InternalRenderingFrameBox
        /// </summary>
        /// <param name="boxSize"></param>
        /// <param name="boxiColor"></param>
        /// <returns></returns>
        internal RenderingLineRD InternalRenderingFrameBox(Cuboid boxSize, int boxiColor)
        {
            // Turns the cuboid's corner points into a wireframe line list for the engine in the
            // given ARGB colour.
            PointFloat3D[] boxPoints = boxSize.m_arrayPoints3D;

            ColorRD boxColor = ColorRD.FromArgb(boxiColor);

            // The target array holds exactly eight corners. The loop copies as many points as the
            // cuboid supplies into it.
            Vector3[] f3dBoxPoints = new Vector3[8];
            for (int i = 0; i < boxPoints.Length; i++)
            {
                PointFloat3D point = boxPoints[i];
                f3dBoxPoints[i] = new Vector3(point.X, point.Y, point.Z);
            }

            // The endpoints are laid out in pairs, one pair per edge, giving 12 edges and 24
            // points. Corners 0–3 close one face loop, corners 4–7 close the other, and the last
            // four pairs join corner i to corner i+4.
            Vector3[] arrRearngePnts = new Vector3[] {
            f3dBoxPoints[0], f3dBoxPoints[1],
            f3dBoxPoints[1], f3dBoxPoints[2],
            f3dBoxPoints[2], f3dBoxPoints[3],
            f3dBoxPoints[3], f3dBoxPoints[0],
            f3dBoxPoints[4], f3dBoxPoints[5],
            f3dBoxPoints[5], f3dBoxPoints[6],
            f3dBoxPoints[6], f3dBoxPoints[7],
            f3dBoxPoints[7], f3dBoxPoints[4],
            f3dBoxPoints[0], f3dBoxPoints[4],
            f3dBoxPoints[1], f3dBoxPoints[5],
            f3dBoxPoints[2], f3dBoxPoints[6],
            f3dBoxPoints[3], f3dBoxPoints[7]
            };

            // Draws solid lines of width 1.0 with rounded caps and no arrows, with line connection
            // disabled.
            return this.m_chartProvider.m_rd.createLinePointListF(arrRearngePnts, true, 1.0f, enumLineConnectionType.LineConnection_Disabled, enumArrow.Arrow_None, 1, enumLine.Line_Solid, boxColor, enumCap.Cap_Rounded);
        }

        protected override void SortingDirty()
        {
            // Forwards the sorting-dirty mark to the rendering model only if one exists.
            if (this.m_renderingModel != null)
            {
                this.m_renderingModel.SortingDirty();
            }
        }

        /// <summary>
        /// CalculateLegendBoxLayout
        /// </summary>
        /// <param name="dRenderScaleFactor"></param>
        /// <param name="provider"></param>
        /// <returns></returns>
        internal Legend3DLayoutResult CalculateLegendBoxLayout(float dRenderScaleFactor, LanneRen.ILegendProvider provider)
        {
            // The result starts from the legend box, provider and scale factor. If the parent is
            // not a LanneRen, it is returned without any measuring.
            Legend3DLayoutResult result = new Legend3DLayoutResult(this.m_legendBox3D, provider, dRenderScaleFactor);
            
            LanneRen lc = this.Parent as LanneRen;
            if (lc == null)
                return result;

            
            List<SeriesBase3D> allSeries = GetAll3DSeries();
            // Any shown series that is not a surface series clears m_bPointLineSeries3DVisible,
            // and the scan stops at the first such series.
            foreach (SeriesBase3D series3D in allSeries)
            {
                if (!(series3D is SurfaceSeries3DBase))
                {
                    if (series3D.m_bShowInLegendBox)
                    {
                        result.m_bPointLineSeries3DVisible = false;
                        break;
                    }
                }
            }

            LegendBox3D lb3d = this.m_legendBox3D;
            // These counters are passed by ref into each per-series layout call, so their values
            // build up across all surface series before the final measure.
            int w = 0;
            int id = 0;
            int s = 0;
            int l = 0;
            int ml = 0;
            int data = 0;
            // The shadow space is twice the surface scale's border width, for example a border of
            // 3 gives 6.
            int iShadowSpace = lb3d.m_legendBoxSurfaceScale.m_iScaleBorderWidth * 2;
            {
                //Surface series
                bool hasPalette = false;
                List<SurfaceSeries3DBase> list = GetAll3DSurfaceSeries();
                // Surface legends are laid out only if at least one surface series exists and the
                // surface scale is visible.
                result.m_bSursSeries3DVisible = (0 < list.Count && lb3d.m_legendBoxSurfaceScale.m_bVisible);
                foreach (SurfaceSeries3DBase series3D3 in list)
                {
                    //Data
                    if (series3D3.m_bShowInLegendBox && (series3D3.m_grid != null))
                    {
                        //title, unit, palette, width scale in 3D surface series
                        //arrange non-shared element and font for each surface series
                        BorderedFilledTitle title = null;
                        ValueRangePalette palette = null;
                        string sunit = "";
                        if (series3D3 is WaterfallSeries3D)
                        {
                            WaterfallSeries3D ss3d = (series3D3 as WaterfallSeries3D);
                            title = ss3d.m_title;
                            palette = ss3d.m_palette;
                            if (ss3d.m_grid.m_units != null)
                            {
                                sunit = ss3d.m_grid.m_units.m_strTitleText;
                            }
                        }
                        else if (series3D3 is SurfaceGridSeries3D)
                        {
                            SurfaceGridSeries3D ss3d = (series3D3 as SurfaceGridSeries3D);
                            title = ss3d.m_title;
                            palette = ss3d.m_palette;
                            if (ss3d.m_grid.m_units != null)
                            {
                                sunit = ss3d.m_grid.m_units.m_strTitleText;
                            }
                        }
                        else if (series3D3 is SurfaceMeshSeries3D)
                        {
                            SurfaceMeshSeries3D ss3d = (series3D3 as SurfaceMeshSeries3D);
                            title = ss3d.m_title;
                            palette = ss3d.m_palette;
                            if (ss3d.m_grid.m_units != null)
                            {
                                sunit = ss3d.m_grid.m_units.m_strTitleText;
                            }
                        }

                        if (result.m_bSursSeries3DVisible)
                        {
                            Legend3DLayoutCalculator.GetLegendBoxLayoutSurfaceScale(lb3d, lb3d.m_legendBoxSurfaceScale, result.m_bPointLineSeries3DVisible, lb3d.m_layout, 4,
                                result.m_bPointLineSeries3DInLegend, result.m_bBarSeries3DVisible, result.m_bWaterfallSeries3DVisible,
                                iShadowSpace, series3D3, palette, title, sunit, provider,
                                ref result.m_layoutSeries3DSurfaceScale, ref result.m_layoutSeries3DSurfaceLegend, ref result.m_layoutSeries3DSurfaceGridLegend,
                                ref result.m_layoutSeries3DBarLegend, ref w, ref id, ref s, ref l, ref ml, ref data, ref result.m_floatLegendBoxAreaWidth, ref result.m_iSurfaceAreaHeight, ref result.m_nRowsCount);

                            // hasPalette becomes true if any laid-out series reports a palette,
                            // and it stays true for the rest of the loop.
                            hasPalette |= Legend3DLayoutCalculator.GetSurfaceSeries3DPalette(palette);
                        }
                        else
                        {
                            //Make sure that there is enough space for titles and units in 3d place
                            String[] arSplit = title.m_strTitleText.Split(new char[] { '\n' });
                            // With the scale hidden, the row count is only raised to the number of
                            // lines in the title. For example, "Temp\nSensor A" needs at least 2
                            // rows.
                            if (result.m_nRowsCount < arSplit.Length)
                            {
                                result.m_nRowsCount = arSplit.Length;
                            }
                        }
                    }
                }
                if (result.m_bSursSeries3DVisible)
                {
                    // Runs once after the loop, using the accumulated counters and layouts to
                    // measure surface titles that are split across lines.
                    Legend3DLayoutCalculator.MeasureSurface3DSeriesForSplittedTitles(lb3d, lb3d.m_legendBoxSurfaceScale, result.m_layoutSeries3DSurfaceScale, result.m_layoutSeries3DSurfaceLegend, result.m_layoutSeries3DSurfaceGridLegend, result.m_layoutSeries3DBarLegend,
                        w, id, s, l, ml, data, result.m_floatLegendBoxAreaWidth, result.m_iSurfaceAreaHeight, hasPalette, result.m_bBarSeries3DVisible, iShadowSpace, provider, ref result.m_layoutSeries3D, ref result.m_layoutSeries3DUnit, ref result.m_layoutSeries3DTitle);
                }

                {
                    if (0 < allSeries.Count)
                    {
                        // Generated title series from an earlier pass are cleared before new ones
                        // are made, so repeated layouts do not pile them up.
                        if (IsUsingSplittedTitles())
                        {
                            //Remove previously generated fake series titles, which will be created again below.
                            ClearSplittedTitleSeries();
                            
                            CreateSplittedTitleSeries();
                        }

                        result.m_iLegendBoxAreaHeight = 1;
                        // The scale height is at least the swatch width plus two icon quotas, and
                        // at least the surface area height. For example, swatch 16 and quota 4
                        // give 24, and a surface height of 40 then raises it to 40.
                        result.m_iScaleHeight = System.Math.Max(result.m_iScaleHeight, result.m_iSwatchWidth + result.m_distIconQuota * 2);
                        result.m_iScaleHeight = System.Math.Max(result.m_iScaleHeight, result.m_iSurfaceAreaHeight);
                        result.m_iLegendBoxAreaWidth = (int)result.m_floatLegendBoxAreaWidth;

                        float iStringAreaWidth = result.m_floatLegendBoxAreaWidth;

                        int iItemHeight = 0;
                        int i1_3dpointpoint = 0;
                        int i2_3dbar = 0;
                        int i3_3dwaterfall = 0;

                        int data3D = 0;

                        // When categorizing by series type, each series kind adds one virtual
                        // legend entry. The first shown series of a kind triggers it and the break
                        // stops further counting, so no kind is counted twice. The point-line and
                        // bar lists are null-checked; the waterfall, grid and mesh lists rely on
                        // their setters never leaving them null.
                        if (lb3d.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                        {
                            //Number of virtual series = number of series type. PointLineSeries3D, BarSeries3D and WaterfallSeries3D
                            //Surface length is not considered - it shows both series type.
                            if (m_listPointLineSeries3D != null)
                            {
                                foreach (PointLineSeries3D ss3d in this.m_listPointLineSeries3D)
                                {
                                    if (ss3d.m_bShowInLegendBox)
                                    {
                                        ViewBase.UpdateLegendBoxAreaForVirtualSeries(provider, lb3d.m_virtualPointLineSeries, result, ref result.m_bPointLineSeriesLegend3DVisible, ref data3D);
                                        break;
                                    }
                                }
                            }
                            if (m_listBarSeries3D != null)
                            {
                                foreach (BarSeries3D ss3d in this.m_listBarSeries3D)
                                {
                                    if (ss3d.m_bShowInLegendBox)
                                    {
                                        ViewBase.UpdateLegendBoxAreaForVirtualSeries(provider, lb3d.m_virtualBarSeries, result, ref result.m_bBarSeriesLegend3DVisible, ref data3D);
                                        break;
                                    }
                                }
                            }
                            foreach (WaterfallSeries3D ss3d in this.m_listWaterfallSeries3D)  //Waterfall series is also SurfaceGridSeries
                            {
                                if (ss3d.m_bShowInLegendBox)
                                {
                                    ViewBase.UpdateLegendBoxAreaForVirtualSeries(provider, lb3d.m_virtualWaterfallSeries, result, ref result.m_bWaterfallSeriesLegend3DVisible, ref data3D);
                                    break;
                                }
                            }

                            foreach (SurfaceGridSeries3D ss3d in this.m_listSurfaceGridSeries3D)
                            {
                                if (ss3d.m_bShowInLegendBox)
                                {
                                    ViewBase.UpdateLegendBoxAreaForVirtualSeries(provider, lb3d.m_virtualSurfaceGridSeries, result, ref result.m_bSursSeriesGridLegend3DVisible, ref data3D);
                                    break;
                                }
                            }
                            foreach (SurfaceMeshSeries3D ss3d in this.m_listSurfaceMeshSeries3D)
                            {
                                if (ss3d.m_bShowInLegendBox)
                                {
                                    ViewBase.UpdateLegendBoxAreaForVirtualSeries(provider, lb3d.m_virtualSurfaceMeshSeries, result, ref result.m_bSursSeriesMeshLegend3DVisible, ref data3D);
                                    break;
                                }
                            }
                            if (0 < i1_3dpointpoint)
                            {
                                i1_3dpointpoint += 8;   //maring between points line series and others
                            }
                        }


                        // Horizontal layouts count the shown series in data3D and give them one
                        // row with one column each, before any row spanning.
                        if (lb3d.m_layout == LegendBoxLayout.Horizontal || lb3d.m_layout == LegendBoxLayout.HorizontalRowSpan)
                        {
                            foreach (SeriesBase3D series3D2 in allSeries)
                            {
                                ElvaRo.WinForms.Charting.Titles.SeriesTitle3DBase title = null;
                                if (series3D2 is SurfaceSeries3DBase)
                                {
                                    title = (series3D2 as SurfaceSeries3DBase).m_title;
                                }
                                else if (series3D2 is BarSeries3D)
                                {
                                    title = (series3D2 as BarSeries3D).m_title;
                                }
                                else if (series3D2 is PointLineSeries3D)
                                {
                                    title = (series3D2 as PointLineSeries3D).m_title;
                                }
                                if (series3D2.m_bShowInLegendBox)
                                {
                                    data3D++;
                                    // The icon box is measured from the series title, and the
                                    // string width is reset from the shared area width before each
                                    // update.
                                    RectangleRD iconBoundingBox = ViewBase.RecalculateLegendBoxIconBoundingBoxVertical(provider, lb3d, result, title.m_strTitleText);
                                    iStringAreaWidth = (int)result.m_floatLegendBoxAreaWidth;
                                    LanneRen.UpdateLegendBoxVerticalArea(lb3d, provider, result.m_bPointLineSeries3DVisible, ref iStringAreaWidth,
                                        ref iItemHeight, ref i2_3dbar, ref i3_3dwaterfall, ref s, ref l, ref ml, ref id, series3D2, ref iconBoundingBox);
                                }
                            }

                            // Column count equals the number of shown series, and the area width
                            // is the larger of the measured string width and the point-line width.
                            result.m_iLegendBoxAreaWidth = System.Math.Max((int)iStringAreaWidth, i1_3dpointpoint);
                            result.m_iLegendBoxColumnCount = data3D;
                            result.m_iLegendBoxAreaHeight = 1;
                            // Row spanning applies only to HorizontalRowSpan when the total width
                            // is wider than the canvas viewport.
                            if (result.m_iLegendBoxAreaWidth * data3D > lc.CanvasViewportWidth && lb3d.m_layout == LegendBoxLayout.HorizontalRowSpan)
                            {
                                // Rows = ceil(width × count / viewport), capped at count. For
                                // example, width 120, 7 items and a viewport of 500 give 840/500 =
                                // 1.68, so 2 rows.
                                result.m_iLegendBoxAreaHeight = (int)System.Math.Ceiling((double)((float)result.m_iLegendBoxAreaWidth * (float)data3D / lc.CanvasViewportWidth));
                                if (result.m_iLegendBoxAreaHeight > data3D)
                                {
                                    result.m_iLegendBoxAreaHeight = data3D;
                                }
                                // Columns = floor(count / rows), and rows then grow until columns
                                // × rows ≥ count. Continuing the example, floor(3.5) = 3 columns,
                                // 3 × 2 = 6 < 7, so rows become 3, giving 9 cells.
                                result.m_iLegendBoxColumnCount = (int)System.Math.Floor(((float)data3D) / ((float)result.m_iLegendBoxAreaHeight));
                                if (0 < result.m_iLegendBoxColumnCount)
                                {
                                    while (result.m_iLegendBoxColumnCount * result.m_iLegendBoxAreaHeight < data3D)
                                    {
                                        ++result.m_iLegendBoxAreaHeight;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Vertical layouts add up pixel heights. Each shown series adds the
                            // larger of its measured item height and the scale height.
                            int iItemTotalHeight = 0;

                            foreach (SeriesBase3D series3D2 in allSeries)
                            {
                                ElvaRo.WinForms.Charting.Titles.SeriesTitle3DBase title = null;
                                if (series3D2 is SurfaceSeries3DBase)
                                {
                                    title = (series3D2 as SurfaceSeries3DBase).m_title;
                                }
                                else if (series3D2 is BarSeries3D)
                                {
                                    title = (series3D2 as BarSeries3D).m_title;
                                }
                                else if (series3D2 is PointLineSeries3D)
                                {
                                    title = (series3D2 as PointLineSeries3D).m_title;
                                }
                                if (series3D2.m_bShowInLegendBox)
                                {
                                    RectangleRD iconBoundingBox = ViewBase.RecalculateLegendBoxIconBoundingBoxVertical(provider, lb3d, result, title.m_strTitleText);
                                    iStringAreaWidth = (int)result.m_floatLegendBoxAreaWidth;
                                    LanneRen.UpdateLegendBoxVerticalArea(lb3d, provider, result.m_bPointLineSeries3DVisible, ref iStringAreaWidth,
                                        ref iItemHeight, ref i2_3dbar, ref i3_3dwaterfall, ref s, ref l, ref ml, ref ml, series3D2, ref iconBoundingBox);
                                    
                                    if (iItemHeight < result.m_iScaleHeight)
                                    {
                                        iItemTotalHeight += result.m_iScaleHeight;
                                    }
                                    else
                                    {
                                        iItemTotalHeight += iItemHeight;
                                    }
                                }
                            }
                            int iVirtualSeriesHeight = 0;
                            // By series type, each kind that has items and a visible virtual
                            // legend entry adds one scale height.
                            if (lb3d.m_enumCategorization == LegendBox3DCategorization.SeriesType)
                            {
                                if (m_listPointLineSeries3D != null && m_listPointLineSeries3D.Count > 0 && result.m_bPointLineSeriesLegend3DVisible)
                                {
                                    iVirtualSeriesHeight += result.m_iScaleHeight;
                                }
                                if (m_listBarSeries3D != null && m_listBarSeries3D.Count > 0 && result.m_bBarSeriesLegend3DVisible)
                                {
                                    iVirtualSeriesHeight += result.m_iScaleHeight;
                                }
                                if (m_listWaterfallSeries3D.Count > 0 && result.m_bWaterfallSeriesLegend3DVisible)
                                {
                                    iVirtualSeriesHeight += result.m_iScaleHeight;
                                }
                                if (m_listSurfaceGridSeries3D.Count > 0 && result.m_bSursSeriesGridLegend3DVisible)
                                {
                                    iVirtualSeriesHeight += result.m_iScaleHeight;
                                }
                                if (m_listSurfaceMeshSeries3D.Count > 0 && result.m_bSursSeriesMeshLegend3DVisible)
                                {
                                    iVirtualSeriesHeight += result.m_iScaleHeight;
                                }
                            }
                            int iTotalHeight = iItemTotalHeight + iVirtualSeriesHeight;

                            result.m_iLegendBoxAreaWidth = System.Math.Max((int)iStringAreaWidth, i1_3dpointpoint);
                            // Area height in rows is the total height divided by the scale height,
                            // truncated. For example, 500 / 25 gives 20.
                            result.m_iLegendBoxAreaHeight = (int)(iTotalHeight / (float)result.m_iScaleHeight);                            
                            // Column spanning applies only to VerticalColumnSpan when the total
                            // height is taller than the canvas viewport.
                            if (iTotalHeight > lc.CanvasViewportHeight && lb3d.m_layout == LegendBoxLayout.VerticalColumnSpan)
                            {
                                // Columns = ceil(total / viewport), and rows per column = total /
                                // columns / scale, truncated. For example, 500, 180 and 25 give 3
                                // columns and 6 rows.
                                result.m_iLegendBoxColumnCount = (int)System.Math.Ceiling((double)(((float)iTotalHeight) / (float)lc.CanvasViewportHeight));
                                result.m_iLegendBoxAreaHeight = (int)(((float)iTotalHeight) / result.m_iLegendBoxColumnCount / result.m_iScaleHeight);
                                if (0 < result.m_iLegendBoxAreaHeight)
                                {
                                    // Columns grow until they fit all rows, compared as total /
                                    // scale in integer division. Continuing the example, 3 × 6 =
                                    // 18 < 20, so there are 4 columns and 24 cells.
                                    while (result.m_iLegendBoxColumnCount * result.m_iLegendBoxAreaHeight < iTotalHeight / result.m_iScaleHeight)
                                    {
                                        ++result.m_iLegendBoxColumnCount;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The final position and size are computed from the column count, area size and scale
            // height. This runs even when no series exist, using the values set so far.
            Legend3DLayoutCalculator.MeasureLegend3D(this.Parent as LanneRen, lb3d, result.m_iLegendBoxColumnCount, result.m_iLegendBoxAreaWidth, result.m_iLegendBoxAreaHeight, result.m_iScaleHeight,
                    out result.m_floatLegendBoxPosX, out result.m_floatLegendBoxPosY, out result.m_floatLegendBoxWidth, out result.m_floatLegendBoxHeight, result.m_distIconQuota);

            return result;
        }
        
        public override string ToString()
        {
            return "View3D";
        }

        internal override void CreateDataCursor()
        {
            // The new cursor is given this view as its chart node.
            m_dataCursor = new DataCursor3D(this as IChartNode);
        }

        /// <summary>
        /// SetDataCursor
        /// </summary>
        /// <param name="dataCursor3D"></param>
        internal void SetDataCursor(DataCursor3D dataCursor3D)
        {
            // The old cursor is disposed unless it is the same instance being set again. Passing
            // null disposes the old cursor and leaves none.
            if (m_dataCursor != null)
            {
                if (m_dataCursor != dataCursor3D)
                {
                    m_dataCursor.Dispose();
                }
            }
            m_dataCursor = dataCursor3D;
            if (m_dataCursor != null)
            {
                // A new non-null cursor is given this view as its owner.
                m_dataCursor.SetOwner(this);
            }
        }

        internal override DataCursor GetDataCursor()
        {
            return m_dataCursor;
        }

        private void OnMouseEnter(bool bIsEnter)
        {
            // Forwards mouse enter and leave to the cursor, if one exists.
            if (m_dataCursor != null)
            {
                m_dataCursor.IsMouseEnter(bIsEnter);
            }
        }
        #endregion

        #region -- View3D public property --

        /// <summary>
        /// Define the X-Axis properties on the 3D view.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("X-Axis for 3D, primary.")]
        public virtual AxisX3D XAxisPrimary3D
        {
            get
            {
                return this.m_XAxisPrimary3D;
            }

            set
            {
                // Axis assignment goes through InternalSetXAxisPrimary3D, and the view then raises
                // a property change. The other axis and wall setters follow the same pattern.
                InternalSetXAxisPrimary3D(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// Define the X-Axis properties on the 3D view.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("X-Axis for 3D, secondary.")]
        public virtual AxisX3D XAxisSecondary3D
        {
            get
            {
                return this.m_XAxisSecondary3D;
            }

            set
            {
                InternalSetXAxisSecondary3D(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// Define the Y-Axis properties on the 3D view.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Y-Axis for 3D, primary.")]
        public virtual AxisY3D YAxisPrimary3D
        {
            get
            {
                return this.m_YAxisPrimary3D;
            }

            set
            {
                InternalSetYAxisPrimary3D(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// Define the Y-Axis properties on the 3D view.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Y-Axis for 3D, secondary.")]
        public virtual AxisY3D YAxisSecondary3D
        {
            get
            {
                return this.m_YAxisSecondary3D;
            }

            set
            {
                InternalSetYAxisSecondary3D(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// Define the Z-Axis properties on the 3D view.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Z-Axis for 3D, primary.")]
        public virtual AxisZ3D ZAxisPrimary3D
        {
            get
            {
                return this.m_ZAxisPrimary3D;
            }

            set
            {
                InternalSetZAxisPrimary3D(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// Define the Z-Axis properties on the 3D view.
        /// </summary>
        [System.ComponentModel.Category("Axes 3D")]
        [System.ComponentModel.Description("Z-Axis for 3D, secondary.")]
        public virtual AxisZ3D ZAxisSecondary3D
        {
            get
            {
                return this.m_ZAxisSecondary3D;
            }

            set
            {
                InternalSetZAxisSecondary3D(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// WallLeft
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Left wall on 3D view.")]
        public WallYZ WallOnLeft
        {
            get
            {
                return m_wallLeft;
            }
            set
            {
                // Wall setters, like the axis setters, delegate the assignment and then raise a
                // property change with code 0 and an empty string.
                InternalSetWallOnLeft(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// WallRight
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Right wall on 3D view.")]
        public WallYZ WallOnRight
        {
            get
            {
                return m_wallRight;
            }
            set
            {
                InternalSetWallOnRight(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// WallBack
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Back wall on 3D view.")]
        public WallXY WallOnBack
        {
            get
            {
                return m_wallBack;
            }
            set
            {
                InternalSetWallOnBack(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// WallFront
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Front wall on 3D view.")]
        public WallXY WallOnFront
        {
            get
            {
                return m_wallFront;
            }
            set
            {
                InternalSetWallOnFront(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// WallTop
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Top wall (ceiling) on 3D view.")]
        public WallXZ WallOnTop
        {
            get
            {
                return m_wallTop;
            }
            set
            {
                InternalSetWallOnTop(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// WallBottom
        /// </summary>
        [System.ComponentModel.Category("Walls")]
        [System.ComponentModel.Description("Bottom wall (floor) on 3D view.")]
        public WallXZ WallOnBottom
        {
            get
            {
                return this.m_wallBottom;
            }
            set
            {
                InternalSetWallOnBottom(value);
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// ClipContents
        /// </summary>
        [System.ComponentModel.Description("Clip series and Mesh model inside space limited axis ranges.")]
        [System.ComponentModel.DefaultValue(false)]
        public bool ClipContents
        {
            get
            {
                return this.m_bClipDrawingOnAxesRange;
            }
            set
            {
                // Changing clipping triggers the axis range change handling, so the new setting is
                // applied before listeners are told.
                this.m_bClipDrawingOnAxesRange = value;
                InternalAxis3DRangeChanged();
                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// List of SurfaceMeshSeries3D series.
        /// </summary> //Surface mesh series list.
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Surface mesh series list.")]
        public List<SurfaceMeshSeries3D> SurfaceMeshSeries3D
        {
            get
            {
                // The getter returns the stored list itself, so a caller that adds to it changes
                // this view's series directly, without the setter's owner assignment.
                return this.m_listSurfaceMeshSeries3D;
            }
            set
            {
                // Every non-null series in the new list gets this view as owner. Null entries are
                // left in place.
                this.m_listSurfaceMeshSeries3D = value;
                if (this.m_listSurfaceMeshSeries3D != null)
                {
                    foreach (SurfaceMeshSeries3D series3D in this.m_listSurfaceMeshSeries3D)
                    {
                        if (series3D != null)
                        {
                            series3D.SetOwner(this);
                        }
                    }
                }
                else
                {
                    // A null list is replaced with an empty one, so loops such as the legend
                    // layout, which walk the surface and waterfall lists without a null check,
                    // still work.
                    this.m_listSurfaceMeshSeries3D = new List<SurfaceMeshSeries3D>();
                }

                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// List of SurfaceGridSeries3D series.
        /// </summary> //Surface grid series list.
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Surface grid series list.")]
        public List<SurfaceGridSeries3D> SurfaceGridSeries3D
        {
            get
            {
                return this.m_listSurfaceGridSeries3D;
            }
            set
            {
                // Same contract as the mesh list: owners are set for non-null items, null becomes
                // an empty list, then a property change is raised.
                this.m_listSurfaceGridSeries3D = value;
                if (this.m_listSurfaceGridSeries3D != null)
                {
                    foreach (SurfaceGridSeries3D series3D in this.m_listSurfaceGridSeries3D)
                    {
                        if (series3D != null)
                        {
                            series3D.SetOwner(this);
                        }
                    }
                }
                else
                {
                    this.m_listSurfaceGridSeries3D = new List<SurfaceGridSeries3D>();
                }

                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// List of Waterfall series.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Waterfall series list.")]
        public List<WaterfallSeries3D> WaterfallSeries3D
        {
            get
            {
                return this.m_listWaterfallSeries3D;
            }
            set
            {
                // Same contract for waterfall series. The legend layout walks this list without a
                // null check, which the empty-list default makes possible.
                this.m_listWaterfallSeries3D = value;
                if (this.m_listWaterfallSeries3D != null)
                {
                    foreach (WaterfallSeries3D series3D in this.m_listWaterfallSeries3D)
                    {
                        if (series3D != null)
                        {
                            series3D.SetOwner(this);
                        }
                    }
                }
                else
                {
                    this.m_listWaterfallSeries3D = new List<WaterfallSeries3D>();
                }

                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// List of PointLineSeries3D series.
        /// </summary> //3D point line series list.
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("3D point line series list.")]
        public List<PointLineSeries3D> PointLineSeries3D
        {
            get
            {
                return this.m_listPointLineSeries3D;
            }
            set
            {
                // Same contract for point-line series: owners are set, null becomes an empty list,
                // and a change notice is raised.
                this.m_listPointLineSeries3D = value;
                if (this.m_listPointLineSeries3D != null)
                {
                    foreach (PointLineSeries3D series3D in this.m_listPointLineSeries3D)
                    {
                        if (series3D != null)
                        {
                            series3D.SetOwner(this);
                        }
                    }
                }
                else
                {
                    this.m_listPointLineSeries3D = new List<PointLineSeries3D>();
                }

                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// List of BarSeries3D series.
        /// </summary> //3D bar serieds list.
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("3D bar series list.")]
        public List<BarSeries3D> BarSeries3D
        {
            get
            {
                return this.m_listBarSeries3D;
            }
            set
            {
                // Same contract for bar series.
                this.m_listBarSeries3D = value;
                if (this.m_listBarSeries3D != null)
                {
                    foreach (BarSeries3D series3D in this.m_listBarSeries3D)
                    {
                        if (series3D != null)
                        {
                            series3D.SetOwner(this);
                        }
                    }
                }
                else
                {
                    this.m_listBarSeries3D = new List<BarSeries3D>();
                }

                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// List of MeshModel.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Mesh model list.")]
        public List<MeshModel> MeshModels
        {
            get
            {
                return this.m_listMeshModels;
            }
            set
            {
                // Mesh models get this view as owner. Their material textures are the ones
                // released only when rendering is ready.
                this.m_listMeshModels = value;
                if (this.m_listMeshModels != null)
                {
                    foreach (MeshModel mm in this.m_listMeshModels)
                    {
                        if (mm != null)
                        {
                            mm.SetOwner(this);
                        }
                    }
                }
                else
                {
                    this.m_listMeshModels = new List<MeshModel>();
                }

                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        /// <summary>
        /// List of Rectangle3D.
        /// </summary>
        [System.ComponentModel.Category("ChartSeries3D")]
        [System.ComponentModel.Description("Rectangle3D list.")]
        public List<Rectangle3D> Rectangles
        {
            get
            {
                return this.m_listRectangles;
            }
            set
            {
                // Rectangles get this view as owner, and null becomes an empty list. Their fills
                // are the ones released through DisposeTextures.
                this.m_listRectangles = value;
                if (this.m_listRectangles != null)
                {
                    foreach (Rectangle3D mm in this.m_listRectangles)
                    {
                        if (mm != null)
                        {
                            mm.SetOwner(this);
                        }
                    }
                }
                else
                {
                    this.m_listRectangles = new List<Rectangle3D>();
                }

                Fire_PropertyChanged(this, this, 0x00000000, "");
            }
        }

        #endregion  // public property area ends

    } // class View3D ends
} // namespace ends

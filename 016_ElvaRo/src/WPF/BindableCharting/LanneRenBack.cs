/*
 * Renders a chart's 3D view once per call. Draw3DChart first checks that the view, its camera, its
 * axes and the feature table exist. It then sets the viewport, clip rectangle and render states on
 * m_rd and draws the pieces in a fixed order: background, frame box, axes, walls, mesh models,
 * series, rectangles, polygons, zoom box, orientation arrows and volume models. Each step relies
 * on the transforms, blend states and clip settings left by the step before it, and much of that
 * state is shared through fields of the view and its camera. Text items, rectangles and legend
 * specs from the pass are kept in fields after it ends, and helpers handle triangle ordering, OIT
 * blending, the axis arrow overlay and the zoom box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Controls;
using System.Windows;


using ElvaRo;
using ElvaRo.WPF;


using ElvaRo.RenderingEngine;
using static ElvaRo.WPF.BindableCharting.Views.View3D.View3DBase;

using Color4F = System.Drawing.Color;
using Rectangle4F = ElvaRo.RenderingDefinitions.RectangleRD;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl
    {
        /// <summary>
        /// Read only by Draw3DOrientationArrows here, for its lights, camera location and
        /// world-to-screen conversion; the rest of the pass reads m_view3D.
        /// </summary>
        [NonSerialized]
        internal Views.View3D.View3DBase m_activeView3D;
        /// <summary>
        /// Read near the end of Draw3DChart: while it is false, RenderFinalObjectsForView3D is
        /// called right after the 3D pass.
        /// </summary>
        [NonSerialized]
        private bool m_bUsedOITBlending = false;
        /// <summary>
        /// The view drawn by Draw3DChart. When it, its dimensions, camera, zoom/pan options or
        /// arrow options, or any primary axis is null, the whole pass is skipped.
        /// </summary>
        internal Views.View3D.View3D m_view3D = null;

        /// <summary>
        /// Indexed by FeatureFamilyNumbers values. A zero Surface entry skips mesh models, series,
        /// rectangles, polygons and the zoom box, and a zero VolumeModel entry skips volume models.
        /// When the array is null, Draw3DChart draws nothing.
        /// </summary>
        private byte[] _featureNumbers;

        #region Accessor methods (Set and Get)

        // Accessor for the 3D view

        #endregion


        [NonSerialized]
        internal bool m_bClipDrawingOnAxesRange = false;

		/// <summary>
		/// Margin clip rectangle used by the last 3D pass, kept after Draw3DChart returns.
		/// </summary>
		[NonSerialized]
		private Rectangle4F m_rectClipWithMarginsForView3D;
		/// <summary>
		/// The rectangle SetViewPort returned before the margin viewport was applied, stored at the
		/// end of the pass.
		/// </summary>
		[NonSerialized]
        private Rectangle4F m_rectOrigViewPortForView3D;
		/// <summary>
		/// Series text items from the last pass. It is null when the Surface entry was zero,
		/// because batdisSeries then stays null. It is emptied at the start of each pass.
		/// </summary>
		[NonSerialized]
        private List<RenderingDefinitions.BatchTextDrawItem> m_listSeriesTitlesForView3D;
		/// <summary>
		/// Axis text items produced by Draw3DAxes in the last pass, emptied at the start of the
		/// next one.
		/// </summary>
		[NonSerialized]
        private List<RenderingDefinitions.BatchTextDrawItem> m_listAxisBtdisForView3D;
		/// <summary>
		/// Legend box specs computed from the DPI coefficient and the string measurer during the
		/// last pass.
		/// </summary>
		[NonSerialized]
        private LegendBox3DRenderingSpecs m_legendBoxRenderingSpecsForView3D;
        /// <summary>
        /// Client height in pixels. It places the bottom edge of the orientation arrow origin and
        /// is the viewport height passed to Unproject.
        /// </summary>
        [NonSerialized]
        internal int m_iClientSizeH = 0;
        /// <summary>
        /// Client width in pixels, used as the viewport width when the arrow origin is unprojected.
        /// </summary>
        [NonSerialized]
        internal int m_iClientSizeW = 0;

        /// <summary>
        /// Order matters here. The 2D background is drawn with the Z-buffer off. Then come the
        /// margins and the margin viewport with the Z-buffer on, then the camera matrices, then the
        /// frame and axes with premultiplied blending. Walls, series and models follow with
        /// ordinary alpha blending inside optional clip planes, and overlays come last with the
        /// Z-buffer off. Moving a step can change how the next one is blended, clipped or
        /// projected.
        /// </summary>
        private void Draw3DChart()
        {
            // The text lists from the previous pass are emptied before the early return, so a
            // skipped pass leaves them empty rather than holding old titles and labels.
            if (m_listSeriesTitlesForView3D != null)
            {
                m_listSeriesTitlesForView3D.Clear();
            }

            if (m_listAxisBtdisForView3D != null)
            {
                m_listAxisBtdisForView3D.Clear();
            }

            // Any missing piece stops the pass before any render state is touched, and nothing is
            // drawn for that frame.
            if (m_rd == null || this.m_view3D == null || this.m_view3D.m_dimensions == null || this.m_view3D.m_camera == null
                || this.m_view3D.m_zoomPanOptions == null || this.m_view3D.m_orientationArrowsOptions == null
                || this.m_view3D.XAxisPrimary3D == null || this.m_view3D.YAxisPrimary3D == null || this.m_view3D.ZAxisPrimary3D == null
                || _featureNumbers == null
                )
            {
                return;
            }

            // Initialize the draw mode.
            m_rd.InitializeXYDraw();
            // Reset alpha blending properties
            SetDefaultBlendProperties();
            if (m_rd == null || this.m_view3D == null || this.m_view3D.m_camera == null)
            {
                return;
            }

              
            // Owners are set on every pass, before any child of the view is read below.
            this.m_view3D.SetSubNodeOwners(this);
            // Pending legend icon data is handled once per request: the flag bit is cleared right
            // after, so later passes skip this until the bit is set again.
            if (this.m_view3D.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
            {
                this.m_view3D.PendingFreeLegendBoxIconData();
                this.m_view3D.m_enumFreeDrawDataTypeTarget &= ~ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;
            }

            // Disable Z-buffer
            m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferType.DontUseZBuffer);
            // 09-12-2017: Set shade mode to Gouraud
            m_rd.SetRenderState(RenderingDefinitions.RenderState.ShadeMode, ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));

            // The background is drawn with the clip rectangle set to Rectangle4F.Empty, the same
            // value restored near the end of the pass.
            Rectangle4F rectOrigViewPort = Rectangle4F.Empty;
            m_rd.SetClipRect(rectOrigViewPort);
            DrawBackground();

            LegendBox3DRenderingSpecs legendBoxRenderingSpecs = m_view3D.CalculateLegendBoxRenderingSpecs(this.m_fDPIXCoeff, this.m_measureString);

            m_rd.SetMargins(m_view3D.m_iMarginLeft,
                              m_view3D.m_iMarginTop,
                              m_view3D.m_iMarginRight,
                              m_view3D.m_iMarginBottom);
            // From here on the Z-buffer is on for the frame box, axes, walls and series.
            m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferType.UseZBuffer);

            var rectClipWithMargins = m_view3D.m_rectfMarginArea;
            // The rectangle SetViewPort returns is kept in rectOrigViewPort. It is set again
            // before the orientation arrows and at the end of the pass, around the margin viewport
            // used for the 3D scene.
            rectOrigViewPort = m_rd.SetViewPort(rectClipWithMargins);
            m_rd.SetClipRect(rectClipWithMargins);

            // The aspect ratio is refreshed before the camera matrix is read, and again after each
            // later switch back to the margin viewport.
            m_view3D.UpdateAspectRatio();
            m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
            m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);

            m_rd.EnableAntiAlias(true);

            // A null list counts as zero. Any surface grid, mesh or waterfall series means the
            // shader effect is loaded below.
            int iSurfaceGridSeries = (m_view3D.m_listSurfaceGridSeries3D != null) ? m_view3D.m_listSurfaceGridSeries3D.Count : 0;
            int iSurfaceMeshSeries = (m_view3D.m_listSurfaceMeshSeries3D != null) ? m_view3D.m_listSurfaceMeshSeries3D.Count : 0;
            int iWaterfallSeries = (m_view3D.m_listWaterfallSeries3D != null) ? m_view3D.m_listWaterfallSeries3D.Count : 0;

            bool bAnySurfaceSeries = (iSurfaceGridSeries > 0 || iSurfaceMeshSeries > 0 || iWaterfallSeries > 0);

            // A point-line series with CompactPointsColor points also needs the effect, so it sets
            // the flag. The loop stops at the first such series, so series after it don't get
            // their owners set in this loop.
            if (m_view3D.m_listPointLineSeries3D != null && 0 < m_view3D.m_listPointLineSeries3D.Count)
            {
                foreach (var scatterSeries in m_view3D.m_listPointLineSeries3D)
                {
                    if (scatterSeries.m_owner == null || scatterSeries.m_chart == null)
                    {
                        scatterSeries.SetSubNodeOwners(m_view3D);
                    }

                    if (scatterSeries.m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        bAnySurfaceSeries = true;
                        break;
                    }
                }
            }

            var listSurfaces = m_view3D.GetAll3DSurfaceSeries();

            // Largest palette size among the surface series, counted as steps plus one: a palette
            // with 4 steps gives 5, and a null step list gives 1. With no surface series it stays
            // 0. The value goes to LoadEffect and DrawSeries3D.
            int iMaxPaletteSteps = 0;
            foreach (var ss3d in listSurfaces)
            {
                int iPaletteSteps = (ss3d.m_palette.m_listSteps != null) ? ss3d.m_palette.m_listSteps.Count + 1 : 1;
                if (iPaletteSteps > iMaxPaletteSteps)
                {
                    iMaxPaletteSteps = iPaletteSteps;
                }
            }

            // Only enabled lights are counted, split into PointsLight and PointOfLight. Other
            // light types add to neither count.
            int iPointLights = 0;
            int iPointOfLights = 0;
            int iNumTotalLights = 0;
            if (m_view3D.m_listLights != null)            
            {
                foreach (var light in m_view3D.m_listLights ?? EmptyList<Light3D>.Value)
                {
                    {
                        if (light.m_bEnabled)
                        {
                            var obj = light;
                            if (obj != null)
                            {
                                light.SetSubNodeOwners(m_view3D);
                            }

                            if (light.m_type == LightType.PointsLight)
                            {
                                iPointLights++;
                            }
                            else if (light.m_type == LightType.PointOfLight)
                            {
                                iPointOfLights++;
                            }
                        }
                    }
                }
            }

            // Copied to the chart so that the ClipEnable effect value and the clip planes below
            // follow the view's setting for this pass.
            this.m_bClipDrawingOnAxesRange = m_view3D.m_bClipDrawingOnAxesRange;

            {
                // With auto-fit on, each primary axis range is set from the size and center that
                // GetAutoFitRange returns. When it returns false, the axes keep their ranges.
                if (m_view3D.m_zoomPanOptions.m_bAutoFit)
                {
                    PointDouble3D size, center;
                    if (m_view3D.m_zoomPanOptions.GetAutoFitRange(out size, out center))
                    {
                        this.m_view3D.XAxisPrimary3D.SetRange(size.X, center.X);
                        this.m_view3D.YAxisPrimary3D.SetRange(size.Y, center.Y);
                        this.m_view3D.ZAxisPrimary3D.SetRange(size.Z, center.Z);
                    }
                }

                if (bAnySurfaceSeries)
                {
                    
                    // The four counts go to LoadEffect in this order: palette steps, PointsLight
                    // count, PointOfLight count and total lights.
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(RenderingDefinitions.EffectFlags.BasicEffect, new int[] { iMaxPaletteSteps, iPointLights, iPointOfLights, iNumTotalLights }));
                    // The effect values are set only when CurrentEffectLoaded reports success.
                    // They are committed before SetLightingToBasicEffect adds the lights.
                    if (m_rd.CurrentEffectLoaded())
                    {
                        m_rd.CurrentEffectSetTechnique("BasicEffect");
                        m_rd.CurrentEffectSetValue<SharpDX.Matrix>("WorldViewProjection", this.m_view3D.m_camera.m_viewAndProjMtx);
                        m_rd.CurrentEffectSetValue<SharpDX.Vector3>("EyePosition", this.m_view3D.m_camera.m_vLocation);


                        m_rd.CurrentEffectSetValue("ShaderIndex", 0);
                        // The view box is centered on the origin, so each minimum is minus half of
                        // its dimension: a width of 200 gives an XMin of -100.
                        m_rd.CurrentEffectSetValue("XMin", (float)(-this.m_view3D.m_dimensions.m_dWidth / 2));
                        m_rd.CurrentEffectSetValue("YMin", (float)(-this.m_view3D.m_dimensions.m_dHeight / 2));
                        m_rd.CurrentEffectSetValue("ZMin", (float)(-this.m_view3D.m_dimensions.m_dDepth / 2));
                        // ClipEnable is 1 when clipping to the axis range is on and 0 otherwise,
                        // matching the clip planes set further down.
                        m_rd.CurrentEffectSetValue("ClipEnable", (this.m_bClipDrawingOnAxesRange ? 1 : 0));
                        m_rd.CurrentEffectCommitChanges();       
                        SetLightingToBasicEffect(m_view3D);                        
                    }
                }
                else
                {
                    // Without any surface or compact-color series, no effect is used for this
                    // pass.
                    m_rd.CurrentEffectSet(null);
                }

                
                // Source One with destination InverseSourceAlpha is premultiplied-alpha blending.
                // It applies to the frame box and axes, and SourceBlend switches to SourceAlpha
                // right after them.
                m_rd.SetRenderState(RenderingDefinitions.RenderState.BlendOperation, RenderingDefinitions.BlendOperation.Add);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.BlendOperationAlpha, RenderingDefinitions.BlendOperation.Add);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.SourceBlend, RenderingDefinitions.BlendOption.One);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.SourceBlendAlpha, RenderingDefinitions.BlendOption.One);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.DestinationBlend, RenderingDefinitions.BlendOption.InverseSourceAlpha);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.DestinationBlendAlpha, RenderingDefinitions.BlendOption.InverseSourceAlpha);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                // The view and projection transforms are set separately here, in addition to the
                // combined matrix set above.
                m_rd.SetTransform(RenderingDefinitions.TransformState.View, this.m_view3D.m_camera.m_viewMtx);
                m_rd.SetTransform(RenderingDefinitions.TransformState.Projection, this.m_view3D.m_camera.m_projectionMtx);

                DrawFrameBox();
                List<RenderingDefinitions.BatchTextDrawItem> batdisAxes;
                // Axis text items come back through batdisAxes and are stored in
                // m_listAxisBtdisForView3D at the end of the pass.
                Draw3DAxes(out batdisAxes);

                // From here ordinary alpha blending applies to walls, series and models.
                m_rd.SetRenderState(RenderingDefinitions.RenderState.SourceBlend, RenderingDefinitions.BlendOption.SourceAlpha);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.DestinationBlend, RenderingDefinitions.BlendOption.InverseSourceAlpha);

                // Wall order is recomputed only when m_bSortingDirty is set. The flag is then
                // cleared, so m_listWallsSorted is reused on later passes.
                if (m_view3D.m_bSortingDirty)
                {
                    // Closest squared distance from the camera to any inside corner of the view
                    // box. It starts at float.MaxValue, so the first corner always replaces it.
                    // Squared values skip the square root and keep the same order.
                    m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
                    float fBoundingDistanceSq = float.MaxValue;
                    var corners = Get3DViewInsideCorners();
                    int m = corners.Length;
                    for (int i = 0; i < m; ++i)
                    {
                        fBoundingDistanceSq = (float)SharpDX.Vector3.DistanceSquared(corners[i], m_view3D.m_camera.m_vLocation);
                        if (fBoundingDistanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                        {
                            m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = fBoundingDistanceSq;
                        }
                    }

                    // Visible walls are gathered in the order back, front, bottom, top, left,
                    // right. Before sorting, each one gets its owner set, and its draw data is
                    // rebuilt if marked dirty.
                    List<WallBase> listTempDrawDataSorting = new List<WallBase>();
                    if (m_view3D.m_wallBack != null && m_view3D.m_wallBack.m_bVisible)
                    {
                        m_view3D.m_wallBack.SetSubNodeOwners(m_view3D);
                        listTempDrawDataSorting.Add(m_view3D.m_wallBack);
                        if (m_view3D.m_wallBack.m_bIsDrawDataDirty)
                        {
                            m_view3D.m_wallBack.RebuildDrawData();
                        }
                    }
                    if (m_view3D.m_wallFront != null && m_view3D.m_wallFront.m_bVisible)
                    {
                        m_view3D.m_wallFront.SetSubNodeOwners(m_view3D);
                        listTempDrawDataSorting.Add(m_view3D.m_wallFront);
                        if (m_view3D.m_wallFront.m_bIsDrawDataDirty)
                        {
                            m_view3D.m_wallFront.RebuildDrawData();
                        }
                    }
                    if (m_view3D.m_wallBottom != null && m_view3D.m_wallBottom.m_bVisible)
                    {
                        m_view3D.m_wallBottom.SetSubNodeOwners(m_view3D);
                        listTempDrawDataSorting.Add(m_view3D.m_wallBottom);
                        if (m_view3D.m_wallBottom.m_bIsDrawDataDirty)
                        {
                            m_view3D.m_wallBottom.RebuildDrawData();
                        }
                    }
                    if (m_view3D.m_wallTop != null && m_view3D.m_wallTop.m_bVisible)
                    {
                        m_view3D.m_wallTop.SetSubNodeOwners(m_view3D);
                        listTempDrawDataSorting.Add(m_view3D.m_wallTop);
                        if (m_view3D.m_wallTop.m_bIsDrawDataDirty)
                        {
                            m_view3D.m_wallTop.RebuildDrawData();
                        }
                    }
                    if (m_view3D.m_wallLeft != null && m_view3D.m_wallLeft.m_bVisible)
                    {
                        m_view3D.m_wallLeft.SetSubNodeOwners(m_view3D);
                        listTempDrawDataSorting.Add(m_view3D.m_wallLeft);
                        if (m_view3D.m_wallLeft.m_bIsDrawDataDirty)
                        {
                            m_view3D.m_wallLeft.RebuildDrawData();
                        }
                    }
                    if (m_view3D.m_wallRight != null && m_view3D.m_wallRight.m_bVisible)
                    {
                        m_view3D.m_wallRight.SetSubNodeOwners(m_view3D);
                        listTempDrawDataSorting.Add(m_view3D.m_wallRight);
                        if (m_view3D.m_wallRight.m_bIsDrawDataDirty)
                        {
                            m_view3D.m_wallRight.RebuildDrawData();
                        }
                    }
                    // SortVisibleWalls receives the closest corner distance along with the walls.
                    m_view3D.m_listWallsSorted = SortVisibleWalls(listTempDrawDataSorting, m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);
                    m_view3D.m_bSortingDirty = false;
                }
                m_rd.SetRenderState(RenderingDefinitions.RenderState.Lighting, true);
                // Walls are drawn in two calls: with false here, before the series, and with true
                // after them.
                DrawWalls(false);

               

                // Six planes bound the scene to half of each dimension on both sides of the
                // origin. With a width of 200, plane 0 is -x + 100 and plane 1 is x + 100, which
                // are zero at x = 100 and x = -100. The mask sets bits 0 to 5, value 63, turning
                // on all six planes; otherwise the plane mask is set to 0.
                if (this.m_bClipDrawingOnAxesRange)
                {
                    m_rd.SetClipPlane(0, new SharpDX.Mathematics.Interop.RawVector4(-1, 0, 0, (float)(this.m_view3D.m_dimensions.m_dWidth / 2)));
                    m_rd.SetClipPlane(1, new SharpDX.Mathematics.Interop.RawVector4(1, 0, 0, (float)(this.m_view3D.m_dimensions.m_dWidth / 2)));
                    m_rd.SetClipPlane(2, new SharpDX.Mathematics.Interop.RawVector4(0, 0, -1, (float)(this.m_view3D.m_dimensions.m_dDepth / 2)));
                    m_rd.SetClipPlane(3, new SharpDX.Mathematics.Interop.RawVector4(0, 0, 1, (float)(this.m_view3D.m_dimensions.m_dDepth / 2)));
                    m_rd.SetClipPlane(4, new SharpDX.Mathematics.Interop.RawVector4(0, -1, 0, (float)(this.m_view3D.m_dimensions.m_dHeight / 2)));
                    m_rd.SetClipPlane(5, new SharpDX.Mathematics.Interop.RawVector4(0, 1, 0, (float)(this.m_view3D.m_dimensions.m_dHeight / 2)));
                    int clippingPlanes =
                        (1 << 0) | // plane 0
                        (1 << 1) | // plane 1
                        (1 << 2) | // plane 2
                        (1 << 3) | // plane 3
                        (1 << 4) | // plane 4
                        (1 << 5); // plane 5

                    m_rd.SetRenderState(RenderingDefinitions.RenderState.ClipPlaneEnable, clippingPlanes);
                }
                else
                {
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
                }

                List<RenderingDefinitions.BatchTextDrawItem> batdisSeries = null;
                m_rd.SetRenderState(RenderingDefinitions.RenderState.Lighting, true);
                // Mesh models are drawn before and after DrawSeries3D, and the Z-buffer is
                // switched on again after them.
                if (_featureNumbers[(int)ElvaRo.Common.InternalEnums.FeatureFamilyNumbers.Surface] > 0)
                {
                    DrawMeshModels(MeshModelRenderingOrder.BeforeSeries);

                    batdisSeries = new List<RenderingDefinitions.BatchTextDrawItem>();
                    DrawSeries3D(out batdisSeries, iMaxPaletteSteps, iPointLights, iPointOfLights);

                    DrawMeshModels(MeshModelRenderingOrder.AfterSeries);
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferType.UseZBuffer);
                }

                // Reset material right away

                if (m_rd.CurrentEffectLoaded())
                {
                    // The effect's material colors go back to white diffuse, black emissive and
                    // white specular, so values left by the series don't carry into the later
                    // draws.
                    m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("DiffuseColor", new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1)); // Color4F.White
                    m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("EmissiveColor", new SharpDX.Mathematics.Interop.RawColor4(0, 0, 0, 1)); // Color4F.Black
                    m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>("SpecularColor", new SharpDX.Mathematics.Interop.RawColor4(1, 1, 1, 1)); // Color4F.White
                    m_rd.CurrentEffectCommitChanges();
                }

                // The viewport, clip rectangle, aspect ratio and matrix are applied again before
                // rectangles and polygons, since series and models drew in between.
                m_rd.SetViewPort(rectClipWithMargins);
                m_rd.SetClipRect(rectClipWithMargins);
                m_view3D.UpdateAspectRatio();
                m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);

                if (_featureNumbers[(int)ElvaRo.Common.InternalEnums.FeatureFamilyNumbers.Surface] > 0)
                {
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.Lighting, true);
                    DrawRectangles3D();
                    DrawPolygons3D();
                }

                // The clip planes are turned off before the second wall pass, the zoom box and the
                // arrows, so those are not cut at the axis range.
                if (this.m_bClipDrawingOnAxesRange)
                {
                    m_rd.SetRenderState(RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
                }

                m_rd.SetRenderState(RenderingDefinitions.RenderState.Lighting, true);

                DrawWalls(true);

                if (_featureNumbers[(int)ElvaRo.Common.InternalEnums.FeatureFamilyNumbers.Surface] > 0)
                {
                    DrawZoomBox();
                }

                // The overlay uses the saved viewport, an empty clip rectangle and no Z-buffer.
                m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, RenderingDefinitions.ZBufferType.DontUseZBuffer);

                m_rd.SetViewPort(rectOrigViewPort);
                m_rd.SetClipRect(Rectangle4F.Empty);

                if (m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
                {
                    Draw3DOrientationArrows();
                }


                // Back to the margin viewport, with counterclockwise culling, for the volume
                // models.
                m_rd.SetViewPort(rectClipWithMargins);
                m_rd.SetClipRect(rectClipWithMargins);
                m_view3D.UpdateAspectRatio();
                // 09.12.2017: override culling
                m_rd.SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.Counterclockwise);

                if (_featureNumbers[(int)ElvaRo.Common.InternalEnums.FeatureFamilyNumbers.VolumeModel] > 0)
                {
                    DrawVolumeModels();
                }

                m_rd.SetViewPort(rectOrigViewPort);
                // Results of the pass stay in fields after return. The two text lists are emptied
                // at the start of the next Draw3DChart.
                m_rectClipWithMarginsForView3D = rectClipWithMargins;
                m_rectOrigViewPortForView3D = rectOrigViewPort;
                m_listSeriesTitlesForView3D = batdisSeries;
                m_listAxisBtdisForView3D = batdisAxes;
                m_legendBoxRenderingSpecsForView3D = legendBoxRenderingSpecs;


                m_rd.InitializeXYDraw();
                // RenderFinalObjectsForView3D runs here only while m_bUsedOITBlending is false.
                if (!m_bUsedOITBlending)
                {
                    this.RenderFinalObjectsForView3D();
                }
                if (m_rd != null && m_rd.IsValidDevice() && m_view3D != null)
                {
                    // The data cursor is drawn only while m_bMouseIsOver is set. It is placed at
                    // m_d2UserInteractiveDeviceEventCoord and uses the light counts from this
                    // pass.
                    if (m_bMouseIsOver)
                    {
                        RenderingDefinitions.PointFloat ptFMousePos = new RenderingDefinitions.PointFloat((float)m_d2UserInteractiveDeviceEventCoord.X, (float)m_d2UserInteractiveDeviceEventCoord.Y);
                        m_view3D.m_dataCursor.Set3DRenderingProperties(0, iPointLights, iPointOfLights);
                        RenderDataCursor(m_view3D.m_dataCursor, ptFMousePos, false);
                    }
                }
                // The aspect ratio is refreshed once more before FireMarginChangeEvent is raised
                // at the very end.
                m_view3D.UpdateAspectRatio();
                m_view3D.FireMarginChangeEvent();
            }
        }

        /// <summary>
        /// Sets up one transparent item by its render mode, then calls EnableOITRendering for it
        /// unless enableOIT is false. The usedOITBlending argument is only ever set to true here,
        /// never cleared, so a caller can carry it across several items.
        /// </summary>
        private void PrepareItemRenderingMode(TransparencyRenderItem item, ref bool usedOITBlending, DrawData[] listDrawData, bool enableOIT = true)
        {
            switch (item.m_transparencyRenderMode)
            {
                // ShaderApproximation reports OIT use to the caller through the ref argument, and
                // Unordered needs no preparation.
                case TransparencyRenderMode.ShaderApproximation: { usedOITBlending = true; break; }
                case TransparencyRenderMode.Unordered: { break; }
                case TransparencyRenderMode.OrderingTriangles:
                    {
                        // Triangles of each non-null draw data are sorted against the camera
                        // location only when the item asks for it. The request is then cleared, so
                        // later frames keep that order until it is set again.
                        if (item.m_bRequireOrderingOfTriangles)
                        {
                            foreach (var dd in listDrawData)
                            {
                                if (dd != null)
                                {
                                    m_rd.Order3DTriangles(dd, this.m_view3D.m_camera.m_vLocation);
                                }
                            }

                            item.m_bRequireOrderingOfTriangles = false;
                        }
                        break;
                    }
            }

            if (enableOIT)
            {
                this.EnableOITRendering(item);
            }
        }

        /// <summary>
        /// RestoreFromBlendOITRendering runs only when usedOITBlending is true; pass in the flag
        /// that PrepareItemRenderingMode set.
        /// </summary>
        private void RestoreOITBlending(bool usedOITBlending)
        {
            if (usedOITBlending)
            {
                this.m_rd.RestoreFromBlendOITRendering();
            }
        }

        /// <summary>
        /// Draws X, Y and Z arrows near the lower-left of the client area, sized so the
        /// longest-looking axis spans about m_dArrowLength pixels at any camera angle. The camera's
        /// projection and combined matrices are swapped for orthographic ones during the call.
        /// Anything reading m_viewAndProjMtx before the restore sees the orthographic matrix.
        /// </summary>
        private void Draw3DOrientationArrows()
        {
            m_rd.SetTransform(RenderingDefinitions.TransformState.View, this.m_view3D.m_camera.m_viewMtx);
            // The original matrices are saved here and restored at the end. Without the restore,
            // later drawing would keep the arrow projection.
            SharpDX.Matrix matProjOrig = this.m_view3D.m_camera.m_projectionMtx;
            m_rd.SetTransform(RenderingDefinitions.TransformState.Projection, this.m_view3D.m_camera.m_orthoProjMatrixForOrientationArrows);
            SharpDX.Matrix matOrigViewAndProj = this.m_view3D.m_camera.m_viewAndProjMtx;
            this.m_view3D.m_camera.m_viewAndProjMtx = this.m_view3D.m_camera.m_orthoViewAndProjMatrixForOrientationArrows;

            float fArrowLengthF = (float)this.m_view3D.m_orientationArrowsOptions.m_dArrowLength;
            float fFixPaddingF = 10.0f;
            // The origin sits one arrow length plus 10 pixels in from the left and bottom margins.
            // With a length of 50, a left margin of 20, a bottom margin of 30 and a height of 600,
            // it lands at (80, 510).
            SharpDX.Vector2 v2ScreenOrigin = new SharpDX.Vector2(fArrowLengthF + fFixPaddingF + this.m_view3D.m_iMarginLeft,
                                                 m_iClientSizeH - fArrowLengthF - fFixPaddingF - this.m_view3D.m_iMarginBottom);

            SharpDX.Vector3 v3ScreenOrigin = new SharpDX.Vector3(v2ScreenOrigin.X, v2ScreenOrigin.Y, 0);

            SharpDX.Vector3 v3ScreenNormal = new SharpDX.Vector3(v2ScreenOrigin.X, v2ScreenOrigin.Y, 1);

            // Unprojecting the same screen point at depth 0 and at depth 1 gives two world points
            // on the viewing ray. Their normalized difference is the ray direction, and the arrow
            // origin is placed 100 units along it.
            SharpDX.Vector3 v3WorldOrigin = SharpDX.Vector3.Unproject(v3ScreenOrigin, 0, 0, m_iClientSizeW, m_iClientSizeH,
                                                                         0, 1,
                                                                         this.m_view3D.m_camera.m_viewAndProjMtx);
            SharpDX.Vector3 v3WorldNormal = SharpDX.Vector3.Unproject(v3ScreenNormal, 0, 0, m_iClientSizeW, m_iClientSizeH, 0, 1,
                                                                          this.m_view3D.m_camera.m_viewAndProjMtx);
            v3WorldNormal = v3WorldNormal - v3WorldOrigin;
            v3WorldNormal.Normalize();

            SharpDX.Vector3 v3PlanIntersectionPoint = v3WorldOrigin + v3WorldNormal * 1 * 100.0f;

            // Lights, camera location and the world-to-screen conversion come from m_activeView3D,
            // not m_view3D.
            RDLight3DList relights = CreateRELightsList(this.m_activeView3D);
            m_rd.SetLighting(relights, this.m_activeView3D.m_camera.m_vLocation);

            EnableShading(false);
            m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, true);

            // Each axis gets a 10-unit world segment centered on the origin and projected to the
            // screen. The squared screen length of each segment measures how long that axis
            // appears.
            SharpDX.Vector2 v2XLeftUp = this.m_activeView3D.Convert3DWorldCoordToScreenCoordNoMargins(new SharpDX.Vector3(v3PlanIntersectionPoint.X - fFixPaddingF / 2.0f, v3PlanIntersectionPoint.Y, v3PlanIntersectionPoint.Z), false);
            SharpDX.Vector2 v2XRightUp = this.m_activeView3D.Convert3DWorldCoordToScreenCoordNoMargins(new SharpDX.Vector3(v3PlanIntersectionPoint.X + fFixPaddingF / 2.0f, v3PlanIntersectionPoint.Y, v3PlanIntersectionPoint.Z), false);
            SharpDX.Vector2 v2YLeftDown = this.m_activeView3D.Convert3DWorldCoordToScreenCoordNoMargins(new SharpDX.Vector3(v3PlanIntersectionPoint.X, v3PlanIntersectionPoint.Y - fFixPaddingF / 2.0f, v3PlanIntersectionPoint.Z), false);
            SharpDX.Vector2 v2YRightUp = this.m_activeView3D.Convert3DWorldCoordToScreenCoordNoMargins(new SharpDX.Vector3(v3PlanIntersectionPoint.X, v3PlanIntersectionPoint.Y + fFixPaddingF / 2.0f, v3PlanIntersectionPoint.Z), false);
            SharpDX.Vector2 v2ZNearDown = this.m_activeView3D.Convert3DWorldCoordToScreenCoordNoMargins(new SharpDX.Vector3(v3PlanIntersectionPoint.X, v3PlanIntersectionPoint.Y, v3PlanIntersectionPoint.Z - fFixPaddingF / 2.0f), false);
            SharpDX.Vector2 v2ZFarUp = this.m_activeView3D.Convert3DWorldCoordToScreenCoordNoMargins(new SharpDX.Vector3(v3PlanIntersectionPoint.X, v3PlanIntersectionPoint.Y, v3PlanIntersectionPoint.Z + fFixPaddingF / 2.0f), false);

            double distanceX = (v2XRightUp.X - v2XLeftUp.X) * (v2XRightUp.X - v2XLeftUp.X) + (v2XRightUp.Y - v2XLeftUp.Y) * (v2XRightUp.Y - v2XLeftUp.Y);
            double distanceY = (v2YRightUp.X - v2YLeftDown.X) * (v2YRightUp.X - v2YLeftDown.X) + (v2YRightUp.Y - v2YLeftDown.Y) * (v2YRightUp.Y - v2YLeftDown.Y);
            double distanceZ = (v2ZFarUp.X - v2ZNearDown.X) * (v2ZFarUp.X - v2ZNearDown.X) + (v2ZFarUp.Y - v2ZNearDown.Y) * (v2ZFarUp.Y - v2ZNearDown.Y);
            double maxDistance;
            float fArrowLenghtMax;
            // The longest of the three wins. On a tie between X and Y, the Y/Z branch chooses,
            // which still yields the largest value.
            if (distanceX > distanceY)
            {
                if (distanceX > distanceZ)
                {
                    maxDistance = System.Math.Sqrt(distanceX);
                }
                else
                {
                    maxDistance = System.Math.Sqrt(distanceZ);
                }
            }
            else
            {
                if (distanceY > distanceZ)
                {
                    maxDistance = System.Math.Sqrt(distanceY);
                }
                else
                {
                    maxDistance = System.Math.Sqrt(distanceZ);
                }
            }

            // Scales the world length so the longest axis spans the requested length on screen. If
            // 10 units project to 25 pixels, an arrow length of 50 becomes 20 world units, which
            // is 50 pixels. The width scales the same way. A maxDistance of 0 makes both values
            // infinite.
            fArrowLenghtMax = fArrowLengthF * fFixPaddingF / (float)maxDistance;

            float fArrowWidth = (float)this.m_view3D.m_orientationArrowsOptions.m_dArrowWidth * fFixPaddingF / (float)maxDistance;


            // Each shaft runs from the origin along one world axis by the scaled length.
            SharpDX.Vector3[] v3LinePoints = new SharpDX.Vector3[2];
            v3LinePoints[0] = v3PlanIntersectionPoint;
            v3LinePoints[1] = v3PlanIntersectionPoint + new SharpDX.Vector3(fArrowLenghtMax, 0, 0);

            SharpDX.Vector3[] v3LinePoints2 = new SharpDX.Vector3[2];
            v3LinePoints2[0] = v3PlanIntersectionPoint;
            v3LinePoints2[1] = v3PlanIntersectionPoint + new SharpDX.Vector3(0, fArrowLenghtMax, 0);

            SharpDX.Vector3[] v3LinePoints3 = new SharpDX.Vector3[2];
            v3LinePoints3[0] = v3PlanIntersectionPoint;
            v3LinePoints3[1] = v3PlanIntersectionPoint + new SharpDX.Vector3(0, 0, fArrowLenghtMax);

            DrawData ddLinePlanX = m_rd.MakeLineDrawData3D(v3LinePoints, true, fArrowWidth,
                                                                  RenderingDefinitions.LineOptimization.Normal, RenderingDefinitions.LinePattern.Solid, 1,
                                                                  RenderingDefinitions.LineAntialias.None, this.m_view3D.m_orientationArrowsOptions.m_colorArrowX, RenderingDefinitions.LineJointMitering.Mitered);

            DrawData ddLinePlanY = m_rd.MakeLineDrawData3D(v3LinePoints2, true, fArrowWidth,
                                                                  RenderingDefinitions.LineOptimization.Normal, RenderingDefinitions.LinePattern.Solid, 1,
                                                                  RenderingDefinitions.LineAntialias.None, this.m_view3D.m_orientationArrowsOptions.m_colorArrowY, RenderingDefinitions.LineJointMitering.Mitered);

            DrawData ddLinePlanZ = m_rd.MakeLineDrawData3D(v3LinePoints3, true, fArrowWidth,
                                                                  RenderingDefinitions.LineOptimization.Normal, RenderingDefinitions.LinePattern.Solid,
                                                                  1, RenderingDefinitions.LineAntialias.None, this.m_view3D.m_orientationArrowsOptions.m_colorArrowZ, RenderingDefinitions.LineJointMitering.Mitered);


            // The Y cone takes no rotation. The X and Z cones use the rotations that carry +Y onto
            // +X (-90 degrees about Z) and onto +Z (90 degrees about X), then each moves to its
            // shaft's tip. The cones are built from three times the line width and a fifth of the
            // arrow length.
            SharpDX.Matrix m1 = SharpDX.Matrix.RotationZ((float)(-Math.PI / 2)) *
                               SharpDX.Matrix.Translation(v3LinePoints[1]);
            DrawData dd1 = m_rd.MakeConeDrawData3D(fArrowWidth * 3, fArrowLenghtMax / 5, 20, m1, this.m_view3D.m_orientationArrowsOptions.m_colorArrowX);

            m1 = SharpDX.Matrix.Translation(v3LinePoints2[1]);
            DrawData dd2 = m_rd.MakeConeDrawData3D(fArrowWidth * 3, fArrowLenghtMax / 5, 20, m1, this.m_view3D.m_orientationArrowsOptions.m_colorArrowY);

            m1 = SharpDX.Matrix.RotationX((float)(Math.PI / 2)) * SharpDX.Matrix.Translation(v3LinePoints3[1]);
            DrawData dd3 = m_rd.MakeConeDrawData3D(fArrowWidth * 3, fArrowLenghtMax / 5, 20, m1, this.m_view3D.m_orientationArrowsOptions.m_colorArrowZ);



            m_rd.DrawWith3DDrawData(ddLinePlanX);
            m_rd.DrawWith3DDrawData(ddLinePlanY);
            m_rd.DrawWith3DDrawData(ddLinePlanZ);

            m_rd.DrawWith3DDrawData(dd1);
            m_rd.DrawWith3DDrawData(dd2);
            m_rd.DrawWith3DDrawData(dd3);

            // Draw data is built fresh on every call and released right after drawing, so none is
            // kept between frames.
            DrawData.DisposeAndNull(ref ddLinePlanX);
            DrawData.DisposeAndNull(ref ddLinePlanY);
            DrawData.DisposeAndNull(ref ddLinePlanZ);
            DrawData.DisposeAndNull(ref dd1);
            DrawData.DisposeAndNull(ref dd2);
            DrawData.DisposeAndNull(ref dd3);

            m_rd.DisableLights();

            this.m_rd.SetTransform(RenderingDefinitions.TransformState.Projection, matProjOrig);
            this.m_view3D.m_camera.m_viewAndProjMtx = matOrigViewAndProj;
            // The Z-buffer is left off, matching the state Draw3DChart set before calling here.
            m_rd.SetRenderState(RenderingDefinitions.RenderState.ZEnable, false);
        }

        /// <summary>
        /// Draws the zoom box from draw data the view already holds, using the view's lights and
        /// camera. Nothing happens when the style is None or m_ddZoomBox is null.
        /// </summary>
        private void DrawZoomBox()
        {
            if (m_view3D == null || m_view3D.m_eZoomBoxStyle == ElvaRo.RenderingDefinitions.ZoomBoxStyle.None) return;

            if (m_view3D.m_ddZoomBox != null)
            {
                RDLight3DList relights = CreateRELightsList(m_view3D);
                m_rd.SetLighting(relights, m_view3D.m_camera.m_vLocation);
                m_rd.SetTransform(RenderingDefinitions.TransformState.View, m_view3D.m_camera.m_viewMtx);
                m_rd.SetTransform(RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.m_projectionMtx);
                m_rd.SetTransform(RenderingDefinitions.TransformState.World, SharpDX.Matrix.Identity);
                m_rd.SetRenderState(RenderingDefinitions.RenderState.SpecularEnable, true);
                // Culling is off so both faces of the box show; it is set back to counterclockwise
                // at the end.
                m_rd.SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.None);
                var tmp_material = new RenderingEngineBase.Material
                {
                    m_diffuseColor = m_view3D.m_zoomPanOptions.m_colorZoomBox,
                };

                m_rd.SetMaterial(tmp_material);
                // The fill is skipped when the zoom box color is fully transparent, but the edge
                // is drawn in every case.
                if (m_view3D.m_zoomPanOptions.m_colorZoomBox.A > 0)
                {
                    m_rd.DrawWith3DDrawData(m_view3D.m_ddZoomBox);
                }

                m_rd.DrawWith3DDrawData(m_view3D.m_ddZoomBoxEdge);
                // State is reset afterwards: specular off, black ambient, the view's
                // m_materialNone, lights disabled and counterclockwise culling, so later draws
                // don't inherit the zoom box settings.
                m_rd.SetRenderState(RenderingDefinitions.RenderState.SpecularEnable, false);

                m_rd.SetRenderState(RenderingDefinitions.RenderState.Ambient,
                                      RenderingDefinitions.ColorRD.Black.ToArgb());
                m_rd.SetMaterial(m_view3D.m_materialNone);
                m_rd.DisableLights();
                m_rd.SetRenderState(RenderingDefinitions.RenderState.CullMode, RenderingDefinitions.Cull.Counterclockwise);
            }
        }
    }
}

/*
 * Renders one frame of a 3D chart view through the renderer held in m_rd, taking all scene data
 * from m_view3D. UpdateChart first checks that the renderer, view, camera, axes and feature counts
 * exist. It then sets renderer state and the lighting effect from the series and lights it counts,
 * and draws in a fixed order: walls, axes before series, mesh models, cursors, axes after series,
 * zoom rectangle, orientation arrows and the image render item. It switches between the main 3D
 * viewport and the viewport that was active before, and at the end stores the render item lists
 * and rectangles it built in the mtux* fields. The other methods are steps of that pass:
 * transparency sorting and flushing, the camera-fixed orientation arrows, the zoom rectangle and a
 * single axis line. UpdateOrientationMarkers3D swaps camera matrices to orthogonal ones and must
 * restore them before any later step reads the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Lights;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Series;
using ElvaRo.WPF.ChartingMVVM.Series.Annotation;
using ElvaRo.WPF.ChartingMVVM.ZoomPan;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Util;
using ElvaRo.WPF.ChartingMVVM.Palettes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Legends;
using ElvaRo.WPF.ChartingMVVM.ColorAssigners;
using ElvaRo.WPF.ChartingMVVM.Logging;
using System.Diagnostics;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Styles;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Design;
using ElvaRo.WPF.ChartingMVVM.DataGrid;
using ElvaRo.WPF.ChartingMVVM.Axes.Scales;
using ElvaRo.WPF.ChartingMVVM.Series.Filters;
using ElvaRo.WPF.ChartingMVVM.Markers;
using ElvaRo.WPF.ChartingMVVM.PointTools;
using ElvaRo.WPF.ChartingMVVM.Axes.Windows;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region private void UpdateChart()
        private void UpdateChart()
        {
            #region Reset cached RenderItems
            // The lists cached at the end of the previous call are emptied before anything else.
            // This drops the old model render items even when the null check below returns early.
            if (mtuxs != null)
            {
                mtuxs.Clear();
            }
            if (mtuxt != null)
            {
                mtuxt.Clear();
            }
            #endregion

            #region Check for null
            // If any object the pass dereferences is missing, the frame is skipped and nothing is
            // drawn. Renderer state is not touched in that case.
            if (m_rd == null || m_view3D == null || m_view3D.m_dimensions == null || m_view3D.m_camera == null || m_view3D.m_zoomPanOptions == null || m_view3D.m_orientationArrowsOptions == null || m_view3D.XAxisPrimary3D == null || m_view3D.YAxisPrimary3D == null || m_view3D.ZAxisPrimary3D == null
               || _featureNumbers == null)
            {
                return;
            }


            // The state cache is reset here and again near the end. Every SetState in between is
            // then applied from a known starting point.
            m_rd.ResetStateCache();

            // Set Clear Color (Renderer).
            SetClearColor();

            // The renderer, view and camera are checked again after SetClearColor, before the
            // camera matrices are first read.
            if (m_rd == null || m_view3D == null || m_view3D.m_camera == null)
            {
                return;
            }

            #endregion

            m_view3D.EnsureRegisteredForPropertyChanged(this);

            // Removing the lighting shift values and clearing the flag go together. The revert
            // therefore runs only once for each time the flag is set.
            if (m_view3D.m_3DPowerModeFlags.HasFlag(PowerMode3DFlags.FlatTerrainNeedsUpdateToRevertLighting))
            {
                m_view3D.RemoveTerrainLightingShiftValues();
                m_view3D.m_3DPowerModeFlags &= ~PowerMode3DFlags.FlatTerrainNeedsUpdateToRevertLighting;
            }

            m_rd.SetState(RasterizerStateFlag.DepthWrite, DepthWriteMask.All);
            m_rd.SetState(RasterizerStateFlag.ShadeMode, ShadeModeConverter.ToRendererShadeMode(ShadeMode.Gouraud));

            ElvaRo.RenderingDefinitions.RectangleRD rectCurrentViewport3DPriorRenderingPerformed = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

            m_rd.ClearRenderTarget(rectCurrentViewport3DPriorRenderingPerformed);

            UpdateRenderingViewports3D();

            // Created before any drawing and kept in mtuxu at the end of the pass.
            ImageRenderItem imageRenderItemAfterSeries = m_view3D.CreateImageRenderItem(mtuui, mtuvd);

            // Reset margins.
            m_rd.SetMargins(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);

            // Depth writes stay off from here. The main viewport is set up and cleared without
            // changing depth.
            m_rd.SetState(RasterizerStateFlag.DepthWrite, DepthWriteMask.Zero);

            // Create rectangle for performing the viewport rendering
            ElvaRo.RenderingDefinitions.RectangleRD rectMainViewportRect3D = m_view3D.m_rectViewportRect3D;

            // Perform the viewport rendering
            rectCurrentViewport3DPriorRenderingPerformed = m_rd.SetLocalViewport(rectMainViewportRect3D);

            m_rd.ClearRenderTarget(rectMainViewportRect3D);

            m_view3D.SetOrthographic2DMatrix();

            m_rd.SetFlatShading(m_view3D.m_bUseFlatShading);
            m_rd.SetViewProjectionMatrix(m_view3D.m_camera.CameraViewProjViewportMatrix);
            m_rd.EnableClipping(true);

            int iSurfaceGridSeries = m_view3D.m_listSurfaceGridSeries3D == null ? 0 : m_view3D.m_listSurfaceGridSeries3D.Count;
            int iSurfaceMeshSeries = m_view3D.m_listSurfaceMeshSeries3D == null ? 0 : m_view3D.m_listSurfaceMeshSeries3D.Count;
            int iWaterfall = m_view3D.m_listWaterfallSeries3D == null ? 0 : m_view3D.m_listWaterfallSeries3D.Count;
            bool bRequireDefaultAndLightShaderTogether = (iSurfaceGridSeries > 0 || iSurfaceMeshSeries > 0 || iWaterfall > 0);

            List<ModelRenderItem> listModelRenderItems3D;

            // Point line series with per-point colors also require the default and light shader.
            if (m_view3D.m_listPointLineSeries3D != null && 0 < m_view3D.m_listPointLineSeries3D.Count)
            {
                // Point line series without render items or a parent view are registered with the
                // view as they are visited. The loop stops at the first CompactPointsColor series,
                // so series after it are not visited this frame.
                foreach (ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D pointLineSeries in m_view3D.m_listPointLineSeries3D)
                {
                    if (pointLineSeries.m_renderItems == null || pointLineSeries.m_parentView == null)
                    {
                        pointLineSeries.EnsureRegisteredForPropertyChanged(m_view3D);
                    }

                    if (pointLineSeries.m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        bRequireDefaultAndLightShaderTogether = true;
                        break;
                    }
                }
            }

            System.Collections.Generic.List<ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase> surfaceSeriesC = m_view3D.GetAll3DSurfaceSeries();

            int maxPixelStepCount = 0;
            foreach (Series3D.SurfaceSeries3DBase surfSeries in surfaceSeriesC)
            {
                // The palette needs one more slot than it has steps, and a palette with no step
                // list counts as 1. For example, 4 steps give 5, and the largest value over all
                // surface series is sent to the effect.
                int stepCount = surfSeries.m_palette.m_listSteps == null ? 1 : surfSeries.m_palette.m_listSteps.Count + 1;
                if (stepCount > maxPixelStepCount)
                {
                    maxPixelStepCount = stepCount;
                }
            }

            // Get light counts
            int iAmbients3DNum = 0;
            int iSpotLight3DNum = 0;
            int iPointLight3DNum = 0;

            if (m_view3D.m_listLights != null)
            {
                // Only enabled lights are registered and counted, with ambient and point lights
                // counted separately. iSpotLight3DNum is not incremented by any case here.
                foreach (Views.View3D.Light3D light3D in m_view3D.m_listLights)
                {
                    if (light3D.m_bEnabled)
                    {
                        if (light3D != null)
                        {
                            light3D.EnsureRegisteredForPropertyChanged(m_view3D);
                        }

                        switch (light3D.m_type)
                        {
                            case LightType.Ambient:
                                iAmbients3DNum++;
                                break;
                            case LightType.PointOfLight:
                                iPointLight3DNum++;
                                break;
                        }
                    }
                }
            }

            mtuxp = m_view3D.m_bClipDrawingOnAxesRange;

            // Update automatic axes ranges if available.
            if (m_view3D.m_zoomPanOptions.m_bAutoFit)
            {
                // When auto-fit is on and GetAutoFitRange returns true, all three primary axes
                // take the fitted corner values before anything is drawn. If it returns false, the
                // current ranges are kept.
                PointDouble3D a, b;
                if (m_view3D.m_zoomPanOptions.GetAutoFitRange(out a, out b))
                {
                    m_view3D.XAxisPrimary3D.SetRange(a.X, b.X);
                    m_view3D.YAxisPrimary3D.SetRange(a.Y, b.Y);
                    m_view3D.ZAxisPrimary3D.SetRange(a.Z, b.Z);
                }
            }

            if (bRequireDefaultAndLightShaderTogether)
            {
                // Also, if there exists Surface series or Waterfalls, only default shader + light shader is
                // supported. Use it.
                m_rd.SetEffectFlags(m_rd.EnableEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { maxPixelStepCount, iAmbients3DNum, iPointLight3DNum, iSpotLight3DNum }));

                // Effect variables are set only when an effect was obtained. Without one, the pass
                // goes on with blending and matrices only.
                if (m_rd.EffectObtained())
                {
                    m_rd.ApplyEffectTechniqueAndBeginPass(global::StringTable.Get(60697));

                    m_rd.SetEffectVariable(global::StringTable.Get(60799), m_view3D.m_camera.CameraViewProjViewportMatrix);
                    m_rd.SetEffectVariable(global::StringTable.Get(60739), m_view3D.m_camera.CamPos);
                    m_rd.SetEffectVariable(global::StringTable.Get(60767), 0);
                    // The negative half extents of the view box are passed to the effect. For
                    // example, a width of 100 gives -50.
                    m_rd.SetEffectVariable(global::StringTable.Get(60843), (float)(-m_view3D.m_dimensions.m_dWidth / 2));
                    m_rd.SetEffectVariable(global::StringTable.Get(60832), (float)(-m_view3D.m_dimensions.m_dHeight / 2));
                    m_rd.SetEffectVariable(global::StringTable.Get(60837), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
                    // Passes 1 when drawing is clipped to the axis ranges and 0 otherwise.
                    m_rd.SetEffectVariable(global::StringTable.Get(60860), mtuxp ? 1 : 0);

                    // The variables set above are committed before SetLights3D, which works on the
                    // same effect.
                    m_rd.ApplyChanges();

                    SetLights3D(m_view3D);
                }
            }
            else
            {
                // Clearing the effect flags means no lighting effect is active for the rest of the
                // pass.
                m_rd.SetEffectFlags(null);
            }

            // Set blending states
            m_rd.SetState(RasterizerStateFlag.BlendOperation, BlendOp.Add);
            m_rd.SetState(RasterizerStateFlag.BlendOperationAlpha, BlendOp.Add);
            m_rd.SetState(RasterizerStateFlag.SourceBlend, BlendMode.One);
            m_rd.SetState(RasterizerStateFlag.SourceBlendAlpha, BlendMode.One);
            m_rd.SetState(RasterizerStateFlag.DestinationBlend, BlendMode.InverseSourceAlpha);
            m_rd.SetState(RasterizerStateFlag.DestinationBlendAlpha, BlendMode.InverseSourceAlpha);
            m_rd.SetState(RasterizerStateFlag.BlendEnable, true);

            m_rd.SetMatrix(ShaderMatrix.View, m_view3D.m_camera.ViewMatrix);
            m_rd.SetMatrix(ShaderMatrix.Projection, m_view3D.m_camera.ProjectionMatrix);

            // Call actual house keeping and rendering functions.

            UpdateFeatureFlags();

            UpdateWallRenderItems(out listModelRenderItems3D);

            // After the walls, the source factor becomes SourceAlpha, so later colours are
            // multiplied by their own alpha. For example, colour 0.5 with alpha 0.5 over a
            // background of 1 gives 0.25+0.5=0.75 here, compared with 0.5+0.5=1.0 under the
            // earlier One factor.
            m_rd.SetState(RasterizerStateFlag.SourceBlend, BlendMode.SourceAlpha);
            m_rd.SetState(RasterizerStateFlag.DestinationBlend, BlendMode.InverseSourceAlpha);

            // Check if series bounding box can be used as view orientation indicators: find the series closest to the screen plane
            if (m_view3D.m_bSeriesBBOrientationIndicatorUpdateNeeded)
            {
                // Squared distances keep the same order as real distances, so the nearest
                // candidate point can be found without a square root. If there are no candidates,
                // the stored minimum stays at float.MaxValue.
                m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
                float fShortestCurrDistanceSq = float.MaxValue;
                foreach (SharpDX.Vector3 currBBPoint in GetWallsThatCanBeUsedAsOrientationIndicators())
                {
                    fShortestCurrDistanceSq = (float)SharpDX.Vector3.DistanceSquared(currBBPoint, m_view3D.m_camera.CamPos);
                    if (fShortestCurrDistanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                    {
                        // Save shortest distance
                        m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = fShortestCurrDistanceSq;
                    }
                }

                // Collect visible walls
                List<ElvaRo.WPF.ChartingMVVM.Views.View3D.WallBase> walls = new List<ElvaRo.WPF.ChartingMVVM.Views.View3D.WallBase>();

                // The cast to object compares references directly, so no overloaded == on the wall
                // type is used. Only visible walls are registered, collected and have their
                // per-frame indicator flag cleared.
                if ((object)m_view3D.m_wallBack != null && m_view3D.m_wallBack.m_bVisible)
                {
                    m_view3D.m_wallBack.EnsureRegisteredForPropertyChanged(m_view3D);
                    walls.Add(m_view3D.m_wallBack);
                    if (m_view3D.m_wallBack.m_bOrientationIndicatorUpdatedThisFrame)
                    {
                        m_view3D.m_wallBack.ClearOrientationIndicatorUpdatedThisFrame();
                    }
                }
                if ((object)m_view3D.m_wallFront != null && m_view3D.m_wallFront.m_bVisible)
                {
                    m_view3D.m_wallFront.EnsureRegisteredForPropertyChanged(m_view3D);
                    walls.Add(m_view3D.m_wallFront);
                    if (m_view3D.m_wallFront.m_bOrientationIndicatorUpdatedThisFrame)
                    {
                        m_view3D.m_wallFront.ClearOrientationIndicatorUpdatedThisFrame();
                    }
                }
                if ((object)m_view3D.m_wallBottom != null && m_view3D.m_wallBottom.m_bVisible)
                {
                    m_view3D.m_wallBottom.EnsureRegisteredForPropertyChanged(m_view3D);
                    walls.Add(m_view3D.m_wallBottom);
                    if (m_view3D.m_wallBottom.m_bOrientationIndicatorUpdatedThisFrame)
                    {
                        m_view3D.m_wallBottom.ClearOrientationIndicatorUpdatedThisFrame();
                    }
                }
                if ((object)m_view3D.m_wallTop != null && m_view3D.m_wallTop.m_bVisible)
                {
                    m_view3D.m_wallTop.EnsureRegisteredForPropertyChanged(m_view3D);
                    walls.Add(m_view3D.m_wallTop);
                    if (m_view3D.m_wallTop.m_bOrientationIndicatorUpdatedThisFrame)
                    {
                        m_view3D.m_wallTop.ClearOrientationIndicatorUpdatedThisFrame();
                    }
                }
                if ((object)m_view3D.m_wallLeft != null && m_view3D.m_wallLeft.m_bVisible)
                {
                    m_view3D.m_wallLeft.EnsureRegisteredForPropertyChanged(m_view3D);
                    walls.Add(m_view3D.m_wallLeft);
                    if (m_view3D.m_wallLeft.m_bOrientationIndicatorUpdatedThisFrame)
                    {
                        m_view3D.m_wallLeft.ClearOrientationIndicatorUpdatedThisFrame();
                    }
                }
                if ((object)m_view3D.m_wallRight != null && m_view3D.m_wallRight.m_bVisible)
                {
                    m_view3D.m_wallRight.EnsureRegisteredForPropertyChanged(m_view3D);
                    walls.Add(m_view3D.m_wallRight);
                    if (m_view3D.m_wallRight.m_bOrientationIndicatorUpdatedThisFrame)
                    {
                        m_view3D.m_wallRight.ClearOrientationIndicatorUpdatedThisFrame();
                    }
                }

                // Save wall facing the camera (closest to the screen plane)
                m_view3D.m_seriesBoundingBoxThatClosestToCamera = GetWallThatClosestToCamera(walls, m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);
                m_view3D.m_bSeriesBBOrientationIndicatorUpdateNeeded = false;
            }

            // Depth testing is switched on before the first pass of axes, grid and title (argument
            // false), which is drawn before the series.
            m_rd.SetState(RasterizerStateFlag.DepthEnable, true);

            // Render axes before series.
            UpdateAxesGridAndTitle(false);

            if (mtuxp)
            {
                // Each pair of planes has opposite normals and an offset of half the box size.
                // With a width of 100, the planes give -x+50 and x+50, which are both non-negative
                // only for -50 ≤ x ≤ 50. The depth bounds z and the height bounds y in the same
                // way.
                m_rd.SetClipPlane(0, new SharpDX.Mathematics.Interop.RawVector4(-1.0f, 0.0f, 0.0f, (float)(m_view3D.m_dimensions.m_dWidth / 2)));
                m_rd.SetClipPlane(1, new SharpDX.Mathematics.Interop.RawVector4(1.0f, 0.0f, 0.0f, (float)(m_view3D.m_dimensions.m_dWidth / 2)));
                m_rd.SetClipPlane(2, new SharpDX.Mathematics.Interop.RawVector4(0.0f, 0.0f, -1.0f, (float)(m_view3D.m_dimensions.m_dDepth / 2)));
                m_rd.SetClipPlane(3, new SharpDX.Mathematics.Interop.RawVector4(0.0f, 0.0f, 1.0f, (float)(m_view3D.m_dimensions.m_dDepth / 2)));
                m_rd.SetClipPlane(4, new SharpDX.Mathematics.Interop.RawVector4(0.0f, -1.0f, 0.0f, (float)(m_view3D.m_dimensions.m_dHeight / 2)));
                m_rd.SetClipPlane(5, new SharpDX.Mathematics.Interop.RawVector4(0.0f, 1.0f, 0.0f, (float)(m_view3D.m_dimensions.m_dHeight / 2)));
                // Enable all six clip planes
                int clipPlaneFlags = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3 | 1 << 4 | 1 << 5;
                m_rd.SetState(RasterizerStateFlag.ClipPlane, clipPlaneFlags);
            }
            else
            {
                // Disable all clip planes
                m_rd.SetState(RasterizerStateFlag.ClipPlane, 0);
            }

            List<ModelRenderItem> modelRenderItemsXYZ = null;

            m_rd.SetState(RasterizerStateFlag.DepthEnable, true);
            SetClearColor();
            // Mesh models are rendered only when at least one is present.
            if (_featureNumbers[10] > 0)
            {
                UpdateMeshModelRenderingByRenderOrder(MeshModelRenderingOrder.BeforeSeries);

                modelRenderItemsXYZ = new List<ModelRenderItem>();
                UpdateMeshModels(out modelRenderItemsXYZ, maxPixelStepCount, iAmbients3DNum, iPointLight3DNum);

                // Render After series
                UpdateMeshModelRenderingByRenderOrder(MeshModelRenderingOrder.AfterSeries);
                // Depth writes are switched off again after the mesh models, so later overlays
                // still test depth but do not write it.
                m_rd.SetState(RasterizerStateFlag.DepthWrite, DepthWriteMask.Zero);
            }

            if (m_rd.EffectObtained())
            {
                // Three fixed colours (opaque white, opaque black, opaque white) are written to
                // the effect and committed together by ApplyChanges.
                m_rd.SetEffectVariable(global::StringTable.Get(60855), new SharpDX.Mathematics.Interop.RawColor4(1.0f, 1.0f, 1.0f, 1.0f));
                m_rd.SetEffectVariable(global::StringTable.Get(61210), new SharpDX.Mathematics.Interop.RawColor4(0.0f, 0.0f, 0.0f, 1.0f));
                m_rd.SetEffectVariable(global::StringTable.Get(61288), new SharpDX.Mathematics.Interop.RawColor4(1.0f, 1.0f, 1.0f, 1.0f));
                m_rd.ApplyChanges();
            }

            // The main viewport is set again and cleared, and the orthographic matrix is rebuilt
            // before cursors and axes are drawn.
            m_rd.SetLocalViewport(rectMainViewportRect3D);
            m_rd.ClearRenderTarget(rectMainViewportRect3D);

            m_view3D.SetOrthographic2DMatrix();

            m_rd.SetViewProjectionMatrix(m_view3D.m_camera.CameraViewProjViewportMatrix);

            if (_featureNumbers[10] > 0) // Mesh model count
            {
                m_rd.SetState(RasterizerStateFlag.DepthEnable, true);
                SetXYZCursor();

                UpdateAxisCursors();
            }

            // Disable clipping after clipping with respect to axis ranges
            if (mtuxp)
            {
                // Disable all clip planes
                m_rd.SetState(RasterizerStateFlag.ClipPlane, 0);
            }

            m_rd.SetState(RasterizerStateFlag.DepthEnable, true);

            // Render axes after series.
            UpdateAxesGridAndTitle(true);

            if (_featureNumbers[10] > 0)
            {
                RenderZoomRectangle3D();
            }

            // Depth writes are switched back on before the switch to the earlier viewport.
            m_rd.SetState(RasterizerStateFlag.DepthWrite, DepthWriteMask.All);

            // 2D view again.
            m_rd.SetLocalViewport(rectCurrentViewport3DPriorRenderingPerformed);
            m_rd.ClearRenderTarget(RectangleRD.Empty);

            if (m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
            {
                UpdateOrientationMarkers3D();
            }

            // The main viewport is set once more for the image render item, with multisample
            // antialiasing turned off first.
            m_rd.SetLocalViewport(rectMainViewportRect3D);
            m_rd.ClearRenderTarget(rectMainViewportRect3D);

            m_view3D.SetOrthographic2DMatrix();

            m_rd.SetState(RasterizerStateFlag.MultisampleAntialias, MultisampleAntialiasFlag.False);

            if (_featureNumbers[17] > 0) // Image render item count
            {
                UpdateImageRenderItem();
            }

            // Restore viewport
            m_rd.SetLocalViewport(rectCurrentViewport3DPriorRenderingPerformed);

            // These fields keep this frame's rectangles and render item lists. The two lists are
            // cleared at the start of the next UpdateChart.
            mtuxq = rectMainViewportRect3D;
            mtuxr = rectCurrentViewport3DPriorRenderingPerformed;
            mtuxs = modelRenderItemsXYZ;
            mtuxt = listModelRenderItems3D;
            mtuxu = imageRenderItemAfterSeries;

            SetClearColor();
            m_rd.SetState(RasterizerStateFlag.DepthWrite, false);

            m_rd.ResetStateCache();
            // CleanUpAfterRendering runs only when mtura is false.
            if (!mtura)
                CleanUpAfterRendering();

            // Only when the control is active and mtuxi is set, the data cursor is placed again
            // from the point stored in mtutn. This uses the light counts computed in this pass.
            if (m_rd != null && m_rd.IsControlActive() && m_view3D != null && mtuxi)
            {
                ElvaRo.RenderingDefinitions.PointFloat point3DBeforeDrag = new ElvaRo.RenderingDefinitions.PointFloat((float)mtutn.X, (float)mtutn.Y);
                m_view3D.m_dataCursor.UpdateCachedRenderItemCoordinates(0, iAmbients3DNum, iPointLight3DNum);
                SetDataCursorMarkerPositionFromSeries(m_view3D.m_dataCursor, point3DBeforeDrag, false);
            }

            // Update 3D status.
            m_view3D.SetOrthographic2DMatrix();
            // Axis and series ranges and the isometric status are refreshed after drawing, with
            // the orthographic matrix rebuilt first.
            m_view3D.UpdateAxesAndSeriesRanges();
            UpdateIsometric3DStatus(m_view3D);
        }
        #endregion

        #region private void RenderTransparencyObjectViaList(TransparencyRenderItem transparencyItem, ref bool bDiscardAfterSeriesImageRenderItem, RenderObject[] models, bool bGetObjects)
        /// <summary>
        /// Prepares one transparency item according to its mode and then, unless bGetObjects is
        /// false, passes it to RenderTransparencyItem. The ref flag is only ever set to true here,
        /// so the caller must give it its starting value.
        /// </summary>
        private void RenderTransparencyObjectViaList(ElvaRo.WPF.ChartingMVVM.Views.View3D.TransparencyRenderItem transparencyItem, ref bool bDiscardAfterSeriesImageRenderItem, RenderObject[] models, bool bGetObjects = true)
        {
            switch (transparencyItem.m_transparencyRenderMode)
            {
                case TransparencyRenderMode.ShaderApproximation:
                    {
                        // In shader approximation mode the caller is told to discard the image
                        // render item drawn after the series.
                        bDiscardAfterSeriesImageRenderItem = true;
                        break;
                    }
                case TransparencyRenderMode.OrderingTriangles:
                    {
                        // Process uninitialized items
                        if (transparencyItem.m_bTransparencyDataUploadAndSortOrderNeedsUpdate == true)
                        {
                            foreach (RenderObject model in models)
                            {
                                if (model != null)
                                {
                                    m_rd.UpdateTriangleCentroidDistanceFromCameraPositionForSorting(model, m_view3D.m_camera.CamPos);
                                }
                            }

                            transparencyItem.m_bTransparencyDataUploadAndSortOrderNeedsUpdate = false;
                        }

                        break;
                    }
                case TransparencyRenderMode.Unordered:
                    {
                        break;
                    }
            }

            if (bGetObjects)
            {
                RenderTransparencyItem(transparencyItem);
            }
        }
        #endregion


        #region private void EndTransparencyModel(bool bEndOrRender)
        /// <summary>
        /// Flushes all gathered transparent geometry and ends transparency only when the argument
        /// is true. A false argument does nothing.
        /// </summary>
        private void EndTransparencyModel(bool bEndOrRender)
        {
            if (bEndOrRender == true)
            {
                m_rd.RenderAllTransparencyGeometryAndEndTransparency();
            }
        }
        #endregion

        #region private void UpdateOrientationMarkers3D()
        private void UpdateOrientationMarkers3D()
        {
            m_rd.SetMatrix(ShaderMatrix.View, m_view3D.m_camera.ViewMatrix);

            SharpDX.Matrix matProjection = m_view3D.m_camera.ProjectionMatrix;

            m_rd.SetMatrix(ShaderMatrix.Projection, m_view3D.m_camera.OrthogonalProjectionMatrix);

            SharpDX.Matrix matCamViewProjViewport = m_view3D.m_camera.CameraViewProjViewportMatrix;

            // Create orthogonal matrix for this task.
            m_view3D.m_camera.CameraViewProjViewportMatrix = m_view3D.m_camera.OrthogonalViewProjViewportMatrix;

            // Get arrow parameters.
            float fArrowLength = (float)m_view3D.m_orientationArrowsOptions.m_dArrowLength;
            float fDifferenceInValue = 10f;
            // The screen anchor is offset from the left by arrow length + 10 + left margin, and
            // from the bottom (mturb) by arrow length + 10 + bottom margin. For example, length
            // 50, left margin 20, mturb 600 and bottom margin 30 give (80, 510).
            SharpDX.Vector2 arrowOrigin2D = new SharpDX.Vector2(fArrowLength + fDifferenceInValue + m_view3D.m_iMarginLeft, mturb - fArrowLength - fDifferenceInValue - m_view3D.m_iMarginBottom);

            SharpDX.Vector3 source2 = new SharpDX.Vector3(arrowOrigin2D.X, arrowOrigin2D.Y, 0);
            SharpDX.Vector3 target2 = new SharpDX.Vector3(arrowOrigin2D.X, arrowOrigin2D.Y, 1);

            // Unprojecting the anchor at depths 0 and 1 gives a ray into the scene. The origin is
            // then moved 100 units along that ray, so the arrows sit at a fixed depth in front of
            // the camera.
            SharpDX.Vector3 arrowOrigin = SharpDX.Vector3.Unproject(source2, 0f, 0f, (float)mturc, (float)mturb, 0f, 1.0f, m_view3D.m_camera.CameraViewProjViewportMatrix);
            SharpDX.Vector3 arrowDirection = SharpDX.Vector3.Unproject(target2, 0f, 0f, (float)mturc, (float)mturb, 0f, 1.0f, m_view3D.m_camera.CameraViewProjViewportMatrix) - arrowOrigin;
            arrowDirection.Normalize();

            // Draw in a fixed position relative to camera.
            SharpDX.Vector3 cameraspaceArrowOrigin = arrowOrigin + arrowDirection * 100.0f;

            // Setup view.
            RDLight3DList rdL3DList = GetLights3D(mtuqb);

            m_rd.SetShaderSetting3DLights(rdL3DList, mtuqb.m_camera.CamPos);

            SetOrthographic2DMatrix(false);

            m_rd.SetState(RasterizerStateFlag.DepthWrite, true);

            // Get coordinate in pixels.
            SharpDX.Vector2 v2OriginPixelsX = mtuqb.GetPixelPositionFromPointUnscaled(cameraspaceArrowOrigin + new SharpDX.Vector3(fDifferenceInValue / 2.0f, 0.0f, 0.0f), false);
            SharpDX.Vector2 v2OriginPixelsY = mtuqb.GetPixelPositionFromPointUnscaled(cameraspaceArrowOrigin + new SharpDX.Vector3(0.0f, fDifferenceInValue / 2.0f, 0.0f), false);
            SharpDX.Vector2 v2OriginPixelsZ = mtuqb.GetPixelPositionFromPointUnscaled(cameraspaceArrowOrigin + new SharpDX.Vector3(0.0f, 0.0f, fDifferenceInValue / 2.0f), false);

            SharpDX.Vector2 v2OriginPixelsDiffX = mtuqb.GetPixelPositionFromPointUnscaled(cameraspaceArrowOrigin - new SharpDX.Vector3(fDifferenceInValue / 2.0f, 0.0f, 0.0f), false);
            SharpDX.Vector2 v2OriginPixelsDiffY = mtuqb.GetPixelPositionFromPointUnscaled(cameraspaceArrowOrigin - new SharpDX.Vector3(0.0f, fDifferenceInValue / 2.0f, 0.0f), false);
            SharpDX.Vector2 v2OriginPixelsDiffZ = mtuqb.GetPixelPositionFromPointUnscaled(cameraspaceArrowOrigin - new SharpDX.Vector3(0.0f, 0.0f, fDifferenceInValue / 2.0f), false);

            // Create line length for info pixel length and draw a new info line.
            double dDistanceSQX = (v2OriginPixelsX.X - v2OriginPixelsDiffX.X) * (v2OriginPixelsX.X - v2OriginPixelsDiffX.X) + (v2OriginPixelsX.Y - v2OriginPixelsDiffX.Y) * (v2OriginPixelsX.Y - v2OriginPixelsDiffX.Y);
            double dDistanceSQY = (v2OriginPixelsY.X - v2OriginPixelsDiffY.X) * (v2OriginPixelsY.X - v2OriginPixelsDiffY.X) + (v2OriginPixelsY.Y - v2OriginPixelsDiffY.Y) * (v2OriginPixelsY.Y - v2OriginPixelsDiffY.Y);
            double dDistanceSQZ = (v2OriginPixelsZ.X - v2OriginPixelsDiffZ.X) * (v2OriginPixelsZ.X - v2OriginPixelsDiffZ.X) + (v2OriginPixelsZ.Y - v2OriginPixelsDiffZ.Y) * (v2OriginPixelsZ.Y - v2OriginPixelsDiffZ.Y);
            double dSQ;
            // dSQ takes the longest of the three projected spans, so sizing follows the axis that
            // appears most on screen.
            if (dDistanceSQX > dDistanceSQY)
            {
                if (dDistanceSQX > dDistanceSQZ)
                {
                    dSQ = System.Math.Sqrt(dDistanceSQX);
                }
                else
                {
                    dSQ = System.Math.Sqrt(dDistanceSQZ);
                }
            }
            else
            {
                if (dDistanceSQY > dDistanceSQZ)
                {
                    dSQ = System.Math.Sqrt(dDistanceSQY);
                }
                else
                {
                    dSQ = System.Math.Sqrt(dDistanceSQZ);
                }
            }

            // Converts pixel sizes into world sizes. For example, if 10 units cover 20 pixels (dSQ
            // 20), an arrow length of 50 gives 50*10/20 = 25 units, which draws as 50 pixels. The
            // arrow width is scaled in the same way.
            float fPercentageX = fArrowLength * fDifferenceInValue / (float)dSQ;
            float fPercentageY = (float)m_view3D.m_orientationArrowsOptions.m_dArrowWidth * fDifferenceInValue / (float)dSQ;

            SharpDX.Vector3[] xyzArray1 = new SharpDX.Vector3[2];
            xyzArray1[0] = cameraspaceArrowOrigin;
            xyzArray1[1] = cameraspaceArrowOrigin + new SharpDX.Vector3(fPercentageX, 0.0f, 0.0f);
            SharpDX.Vector3[] xyzArray2 = new SharpDX.Vector3[2];
            xyzArray2[0] = cameraspaceArrowOrigin;
            xyzArray2[1] = cameraspaceArrowOrigin + new SharpDX.Vector3(0.0f, fPercentageX, 0.0f);
            SharpDX.Vector3[] xyzArray3 = new SharpDX.Vector3[2];
            xyzArray3[0] = cameraspaceArrowOrigin;
            xyzArray3[1] = cameraspaceArrowOrigin + new SharpDX.Vector3(0.0f, 0.0f, fPercentageX);

            // Lines
            RenderObject line1 = m_rd.CreatePolyLine(xyzArray1, true, fPercentageY, UniformType.UseSingleObjectUniforms, WindowWidthType.InPixels, 1, RenderingPrimitive.TriangleList, m_view3D.m_orientationArrowsOptions.Color1, Texturing.Texturing1D);
            RenderObject line2 = m_rd.CreatePolyLine(xyzArray2, true, fPercentageY, UniformType.UseSingleObjectUniforms, WindowWidthType.InPixels, 1, RenderingPrimitive.TriangleList, m_view3D.m_orientationArrowsOptions.Color2, Texturing.Texturing1D);
            RenderObject line3 = m_rd.CreatePolyLine(xyzArray3, true, fPercentageY, UniformType.UseSingleObjectUniforms, WindowWidthType.InPixels, 1, RenderingPrimitive.TriangleList, m_view3D.m_orientationArrowsOptions.Color3, Texturing.Texturing1D);

            // Cone tip
            SharpDX.Matrix matTranslation = SharpDX.Matrix.RotationZ(-(float)(System.Math.PI * 0.5)) * SharpDX.Matrix.Translation(xyzArray1[1]);
            RenderObject cylinder1 = m_rd.CreateCylinder(fPercentageY * 3, fPercentageX / 5, 20, matTranslation, m_view3D.m_orientationArrowsOptions.Color1);
            matTranslation = SharpDX.Matrix.Translation(xyzArray2[1]);
            RenderObject cylinder2 = m_rd.CreateCylinder(fPercentageY * 3, fPercentageX / 5, 20, matTranslation, m_view3D.m_orientationArrowsOptions.Color2);
            matTranslation = SharpDX.Matrix.RotationX((float)(System.Math.PI * 0.5)) * SharpDX.Matrix.Translation(xyzArray3[1]);
            RenderObject cylinder3 = m_rd.CreateCylinder(fPercentageY * 3, fPercentageX / 5, 20, matTranslation, m_view3D.m_orientationArrowsOptions.Color3);

            // Draw.
            m_rd.RenderPolyline(line1);
            m_rd.RenderPolyline(line2);
            m_rd.RenderPolyline(line3);
            m_rd.RenderPolyline(cylinder1);
            m_rd.RenderPolyline(cylinder2);
            m_rd.RenderPolyline(cylinder3);

            // All six temporary render objects are disposed right after they are drawn. None is
            // kept between frames.
            RenderObject.SafeDispose(ref line1);
            RenderObject.SafeDispose(ref line2);
            RenderObject.SafeDispose(ref line3);
            RenderObject.SafeDispose(ref cylinder1);
            RenderObject.SafeDispose(ref cylinder2);
            RenderObject.SafeDispose(ref cylinder3);

            // Drop to normal mode again.
            m_rd.ResetShaderState();
            m_rd.SetMatrix(ShaderMatrix.Projection, matProjection);
            m_view3D.m_camera.CameraViewProjViewportMatrix = matCamViewProjViewport;
            m_rd.SetState(RasterizerStateFlag.DepthWrite, false);
        }
        #endregion

        #region private void RenderZoomRectangle3D()
        /// <summary>
        /// Draws the zoom rectangle only when a zoom rectangle is in progress and its fill object
        /// exists. The edges are drawn inside that check too.
        /// </summary>
        private void RenderZoomRectangle3D()
        {
            if (m_view3D == null || m_view3D.ZoomRectangleState == ZoomRectangleState.None)
            {
                return;
            }

            if (m_view3D.m_zoomRectangleFill != null)
            {
                RDLight3DList rdL3DList = GetLights3D(m_view3D);

                m_rd.SetShaderSetting3DLights(rdL3DList, m_view3D.m_camera.CamPos);
                m_rd.SetMatrix(ShaderMatrix.View, m_view3D.m_camera.ViewMatrix);
                m_rd.SetMatrix(ShaderMatrix.Projection, m_view3D.m_camera.ProjectionMatrix);
                m_rd.SetMatrix(ShaderMatrix.World, SharpDX.Matrix.Identity);

                m_rd.SetState(RasterizerStateFlag.Transparency, true);
                m_rd.SetState(RasterizerStateFlag.MultisampleAntialias, MultisampleAntialiasFlag.True);

                ElvaRo.RenderingEngine.RenderingEngineBase.MaterialParameters material;
                material = default(ElvaRo.RenderingEngine.RenderingEngineBase.MaterialParameters);
                // The fill colour goes in through the material's diffuse colour.
                material.DiffuseColor = m_view3D.m_zoomPanOptions.ZoomRectangleFillColor;
                m_rd.SetMaterial(material);

                // Fill is drawn only when it is not fully transparent.
                if (0 < m_view3D.m_zoomPanOptions.ZoomRectangleFillColor.A)
                {
                    m_rd.RenderPolyline(m_view3D.m_zoomRectangleFill);
                }
                // The edges are drawn even when the fill is fully transparent.
                m_rd.RenderPolyline(m_view3D.m_zoomRectangleEdges);

                // Transparency, blend factor, material, shader state and antialiasing are put back
                // to defaults so later drawing is not tinted by the zoom fill.
                m_rd.SetState(RasterizerStateFlag.Transparency, false);
                m_rd.SetState(RasterizerStateFlag.BlendFactor, ColorRD.Black.ToRawColor4());
                m_rd.SetMaterial(m_view3D.m_defaultMaterial);
                m_rd.ResetShaderState();
                m_rd.SetState(RasterizerStateFlag.MultisampleAntialias, MultisampleAntialiasFlag.False);
            }
        }
        #endregion

        #region private void RenderAxisLine(ColorRD color, SharpDX.Vector3 direction)
        /// <summary>
        /// Draws one line of half the view width from the origin along direction, with a 1-pixel
        /// width and shared uniforms. The render object is released straight after drawing.
        /// </summary>
        private void RenderAxisLine(ColorRD color, SharpDX.Vector3 direction)
        {
            float fHalfWidth = (float)(m_view3D.m_dimensions.m_dWidth / 2);

            // Line from the origin along the given direction, three times.
            SharpDX.Vector3[] points = new SharpDX.Vector3[6];
            points[0] = new SharpDX.Vector3();
            points[1] = direction * fHalfWidth;
            points[2] = new SharpDX.Vector3();
            points[3] = direction * fHalfWidth;
            points[4] = new SharpDX.Vector3();
            points[5] = direction * fHalfWidth;

            RenderObject line = m_rd.CreatePolyLine(points, true, 1f, UniformType.UseSharedUniforms, WindowWidthType.InPixels, 1, RenderingPrimitive.TriangleList, color, Texturing.Texturing1D);
            m_rd.RenderLines(line);
            RenderObject.Release(line);
        }
        #endregion
    }
}

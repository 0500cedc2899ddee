/*
 * Keeps a per-owner 3D clip box and turns it into six renderer clip planes, and draws a full 3D
 * chart frame. Boxes are stored by SetSectionClipBounds3D. TryGetEffectiveClipBounds3D resolves a
 * box either from stored coordinates or from axis values, and trims it to the view's
 * half-dimensions when lmtji is set. ApplySectionClipPlanes3D and SetClipPlanes3D push the result
 * to m_rd. RenderView3D sets render state, lights, effect and clipping, then draws walls, series,
 * models, arrows and the cursor. It stores the view rectangle and text batches in lmtjk through
 * lmtjn, and RenderCachedView3D replays those later.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Registers or replaces the clip box for one owner. Argument order per axis does not
        /// matter: x1 = 5 and x2 = -3 store -3..5. A null owner is ignored. Storing a box triggers
        /// a refresh through RefreshCallback.
        /// </summary>
        internal void SetSectionClipBounds3D(object owner, float x1, float x2, float y1, float y2, float z1, float z2)
        {
            // A null owner cannot be a dictionary key, so the call returns before any state
            // changes and no refresh is raised.
            if (owner == null)
            {
                return;
            }

            // The dictionary is created on first use, so every reader must treat a null lmtjj the
            // same as an empty one.
            if (lmtjj == null)
            {
                lmtjj = new Dictionary<object, LightningChart.dgjtc>();
            }

            LightningChart.dgjtc bounds = new LightningChart.dgjtc();
            // Each axis is stored as an ordered pair, so readers can assume min <= max. For
            // example, y1 = 10 and y2 = 2 store 2..10.
            bounds.dpulu = Math.Min(x1, x2);
            bounds.dpulv = Math.Max(x1, x2);
            bounds.dpulw = Math.Min(y1, y2);
            bounds.dpulx = Math.Max(y1, y2);
            bounds.dpuly = Math.Min(z1, z2);
            bounds.dpulz = Math.Max(z1, z2);
            lmtjj[owner] = bounds;

            // A refresh runs on every store, even when the new box equals the old one.
            RefreshCallback(this);
        }

        /// <summary>
        /// Returns the raw stored entry without resolving axis values or trimming it. A null owner,
        /// or no boxes stored yet, gives false and a null entry.
        /// </summary>
        internal bool TryGetSectionClipBounds3D(object owner, out LightningChart.dgjtc bounds)
        {
            bounds = null;
            if (owner == null || lmtjj == null)
            {
                return false;
            }
            return lmtjj.TryGetValue(owner, out bounds);
        }

        /// <summary>
        /// Produces the box actually used for clipping and point tests. It returns false when the
        /// owner has no entry, or when axis-value resolution fails. Callers such as
        /// IsInsideSectionClipBounds3D and ApplySectionClipPlanes3D treat false as "no section
        /// clipping".
        /// </summary>
        internal bool TryGetEffectiveClipBounds3D(object owner, out float minX, out float maxX, out float minY, out float maxY, out float minZ, out float maxZ)
        {
            // The out values are zeroed first so that every early false return leaves them
            // defined.
            minX = 0f;
            maxX = 0f;
            minY = 0f;
            maxY = 0f;
            minZ = 0f;
            maxZ = 0f;

            LightningChart.dgjtc bounds;
            if (!TryGetSectionClipBounds3D(owner, out bounds))
            {
                return false;
            }

            // dpult selects the mode. When it is set, the box is held as axis values in
            // dpuma..dpumf and converted per call. Otherwise dpulu..dpulz are already world
            // coordinates.
            if (bounds.dpult)
            {
                if (!TryGetAxisValueClipBounds3D(owner, bounds, out minX, out maxX, out minY, out maxY, out minZ, out maxZ))
                {
                    return false;
                }
            }
            else
            {
                minX = bounds.dpulu;
                maxX = bounds.dpulv;
                minY = bounds.dpulw;
                maxY = bounds.dpulx;
                minZ = bounds.dpuly;
                maxZ = bounds.dpulz;
            }

            // lmtji holds the view's clip-to-axes-range flag, as copied in RenderView3D, so the
            // box is also limited to the centred world box. For example, width 200 gives halfWidth
            // 100, and a stored X range of -150..50 becomes -100..50. A box lying fully outside
            // the view on an axis ends with min above max there.
            if (lmtji)
            {
                float halfWidth = (float)(m_view3D.m_dimensions.m_dWidth / 2d);
                float halfHeight = (float)(m_view3D.m_dimensions.m_dHeight / 2d);
                float halfDepth = (float)(m_view3D.m_dimensions.m_dDepth / 2d);

                minX = Math.Max(minX, -halfWidth);
                maxX = Math.Min(maxX, halfWidth);
                minY = Math.Max(minY, -halfHeight);
                maxY = Math.Min(maxY, halfHeight);
                minZ = Math.Max(minZ, -halfDepth);
                maxZ = Math.Min(maxZ, halfDepth);
            }

            return true;
        }

        /// <summary>
        /// Converts the six stored axis values to world coordinates through the owner's own X, Y
        /// and Z axes. This keeps the box tied to data values when the axis ranges change.
        /// </summary>
        private bool TryGetAxisValueClipBounds3D(object owner, LightningChart.dgjtc bounds, out float minX, out float maxX, out float minY, out float maxY, out float minZ, out float maxZ)
        {
            minX = 0f;
            maxX = 0f;
            minY = 0f;
            maxY = 0f;
            minZ = 0f;
            maxZ = 0f;

            ElvaRo.WinForms.Charting.Axes.Axis3DBase xAxis;
            ElvaRo.WinForms.Charting.Axes.Axis3DBase yAxis;
            ElvaRo.WinForms.Charting.Axes.Axis3DBase zAxis;

            // Only two owner kinds are handled: a PointLineSeries3D, and otherwise a MeshModel.
            // Each must pass its verify call, which also prepares the cached axis references read
            // below.
            ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D series = owner as ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D;
            if (series != null)
            {
                if (!VerifySeriesBelongsToAndOptionallySetUpCachedAxesIfNeeded(series))
                {
                    return false;
                }
                xAxis = series.m_XAxis;
                yAxis = series.m_YAxis;
                zAxis = series.m_ZAxis;
            }
            else
            {
                ElvaRo.WinForms.Charting.Views.View3D.MeshModel model = owner as ElvaRo.WinForms.Charting.Views.View3D.MeshModel;
                if (!VerifyModelBelongsToAndOptionallySetUpCachedAxesIfNeeded(model))
                {
                    return false;
                }
                xAxis = model.m_xAxis;
                yAxis = model.m_yAxis;
                zAxis = model.m_zAxis;
            }

            double width = m_view3D.m_dimensions.m_dWidth;
            double height = m_view3D.m_dimensions.m_dHeight;
            double depth = m_view3D.m_dimensions.m_dDepth;

            // Each axis maps its value onto the matching view dimension: width for X, height for Y
            // and depth for Z.
            float x1 = xAxis.AxisValueToCoord(bounds.dpuma, width);
            float x2 = xAxis.AxisValueToCoord(bounds.dpumb, width);
            float y1 = yAxis.AxisValueToCoord(bounds.dpumc, height);
            float y2 = yAxis.AxisValueToCoord(bounds.dpumd, height);
            float z1 = zAxis.AxisValueToCoord(bounds.dpume, depth);
            float z2 = zAxis.AxisValueToCoord(bounds.dpumf, depth);

            // Reordering after conversion keeps min <= max even when an axis maps larger values to
            // smaller coordinates.
            minX = Math.Min(x1, x2);
            maxX = Math.Max(x1, x2);
            minY = Math.Min(y1, y2);
            maxY = Math.Max(y1, y2);
            minZ = Math.Min(z1, z2);
            maxZ = Math.Max(z1, z2);
            return true;
        }

        /// <summary>
        /// Point test against the effective box. Owners with no box, or whose box cannot be
        /// resolved, count as inside, so everything passes when no section clipping applies.
        /// </summary>
        internal bool IsInsideSectionClipBounds3D(object owner, SharpDX.Vector3 point)
        {
            float minX, maxX, minY, maxY, minZ, maxZ;
            if (!TryGetEffectiveClipBounds3D(owner, out minX, out maxX, out minY, out maxY, out minZ, out maxZ))
            {
                return true;
            }

            // The tolerance grows with the largest box span but never drops below 1e-5. A span of
            // 200 gives max(1e-5, 2e-4) = 2e-4. A span of 1 gives 1e-5. Points lying on a face are
            // therefore not lost to float rounding.
            float largestSpan = Math.Max(Math.Max(Math.Abs(maxX - minX), Math.Abs(maxY - minY)), Math.Abs(maxZ - minZ));
            float tolerance = Math.Max(1e-05f, largestSpan * 1e-06f);

            // Edges are inclusive on all three axes, widened by the tolerance on both sides.
            bool insideX = minX - tolerance <= point.X && point.X <= maxX + tolerance;
            bool insideY = minY - tolerance <= point.Y && point.Y <= maxY + tolerance;
            bool insideZ = minZ - tolerance <= point.Z && point.Z <= maxZ + tolerance;
            return insideX && insideY && insideZ;
        }

        /// <summary>
        /// Raises a refresh only when an entry was actually removed, so removing an unknown owner
        /// costs nothing.
        /// </summary>
        internal void RemoveSectionClipBounds3D(object owner)
        {
            if (owner == null || lmtjj == null)
            {
                return;
            }

            if (lmtjj.Remove(owner))
            {
                RefreshCallback(this);
            }
        }

        public void ClearAllSectionClipBounds3D()
        {
            // An already empty set triggers no refresh.
            if (lmtjj == null || lmtjj.Count == 0)
            {
                return;
            }

            lmtjj.Clear();
            RefreshCallback(this);
        }

        /// <summary>
        /// Applies per-owner clipping before that owner is drawn. Without a resolvable box it falls
        /// back to the view-wide default, so one owner's box never stays active for the next owner.
        /// </summary>
        private void ApplySectionClipPlanes3D(object owner)
        {
            float minX, maxX, minY, maxY, minZ, maxZ;
            if (TryGetEffectiveClipBounds3D(owner, out minX, out maxX, out minY, out maxY, out minZ, out maxZ))
            {
                SetClipPlanes3D(minX, maxX, minY, maxY, minZ, maxZ);
            }
            else
            {
                ApplyDefaultClipPlanes3D();
            }
        }

        /// <summary>
        /// Each plane is written as (normal, d), so the kept side is where normal·p + d &gt;= 0.
        /// For example, (-1,0,0,maxX) keeps x &lt;= maxX, and (1,0,0,-minX) keeps x &gt;= minX.
        /// Slots 0-1 hold X, 2-3 hold Z and 4-5 hold Y.
        /// </summary>
        private void SetClipPlanes3D(float minX, float maxX, float minY, float maxY, float minZ, float maxZ)
        {
            m_rd.SetClipPlane(0, new SharpDX.Mathematics.Interop.RawVector4(-1f, 0f, 0f, maxX));
            m_rd.SetClipPlane(1, new SharpDX.Mathematics.Interop.RawVector4(1f, 0f, 0f, -minX));
            m_rd.SetClipPlane(2, new SharpDX.Mathematics.Interop.RawVector4(0f, 0f, -1f, maxZ));
            m_rd.SetClipPlane(3, new SharpDX.Mathematics.Interop.RawVector4(0f, 0f, 1f, -minZ));
            m_rd.SetClipPlane(4, new SharpDX.Mathematics.Interop.RawVector4(0f, -1f, 0f, maxY));
            m_rd.SetClipPlane(5, new SharpDX.Mathematics.Interop.RawVector4(0f, 1f, 0f, -minY));
            // 63 is binary 111111, which enables all six planes set above as slots 0 to 5.
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 63);
        }

        private void ApplyDefaultClipPlanes3D()
        {
            // With lmtji off, all user clip planes are turned off by a zero mask.
            if (!lmtji)
            {
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
                return;
            }

            float halfWidth = (float)(m_view3D.m_dimensions.m_dWidth / 2d);
            float halfHeight = (float)(m_view3D.m_dimensions.m_dHeight / 2d);
            float halfDepth = (float)(m_view3D.m_dimensions.m_dDepth / 2d);
            // With lmtji on, the default box is the whole centred view volume, from -half to +half
            // on each dimension.
            SetClipPlanes3D(-halfWidth, halfWidth, -halfHeight, halfHeight, -halfDepth, halfDepth);
        }

        /// <summary>
        /// Replays the overlay layer stored by the last RenderView3D run: lmtjk as the clip
        /// rectangle, the series and axis text batches, annotations placed with the saved viewport
        /// lmtjl, the legend entries and the data cursor.
        /// </summary>
        private void RenderCachedView3D()
        {
            // The projection scaling is recalculated before each overlay group, because the
            // drawing calls between them may change it.
            m_view3D.DrawMarginEdge();
            m_view3D.CalcCameraProjectionScaling();

            m_rd.SetClipRect(lmtjk);
            if (lmtjm != null)
            {
                // The series text batch can be null when the series gate was off in the last
                // frame. The axis batch in lmtjn is drawn unconditionally.
                m_rd.DrawRotatedStringBatch(lmtjm, false);
            }
            m_rd.DrawRotatedStringBatch(lmtjn, false);
            // The series text items are disposed and the list cleared after drawing, so one stored
            // series batch is drawn once by this method.
            ExtensionsClass.DisposeAllAndClear<ElvaRo.RenderingDefinitions.BatchTextDrawItem>(lmtjm);

            m_view3D.CalcCameraProjectionScaling();
            // Annotations are drawn with no clip rectangle, so they can extend outside the margins
            // rectangle.
            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            RenderAnnotations3D(lmtjl);
            m_view3D.CalcCameraProjectionScaling();

            // The same feature gate that controls series drawing in RenderView3D also controls the
            // legend entries here.
            if (_featureNumbers[3] > 0)
            {
                DrawLegendBoxEntries(m_view3D.m_legendBox3D, m_view3D, 0, false);
            }

            if (m_rd != null && m_rd.IsValidDevice() && m_view3D != null && lmtjb)
            {
                // lmtfd is converted to float screen coordinates for the cursor. lmtjb must be set
                // for the cursor to be drawn at all.
                ElvaRo.RenderingDefinitions.PointFloat cursorPoint = new ElvaRo.RenderingDefinitions.PointFloat((float)lmtfd.X, (float)lmtfd.Y);
                RenderDataCursor(m_view3D.m_dataCursor, cursorPoint, false);
            }
        }

        /// <summary>
        /// Draws one complete 3D frame. The steps run in this order: legend and margin layout,
        /// background, the camera viewport and effect setup, axes and walls, clipped series and
        /// models, unclipped front walls, zoom box, orientation arrows outside the viewport, volume
        /// models, and finally the cached overlay. The order of state changes matters because each
        /// group relies on the blend, z-buffer, clip and lighting state left by the steps before
        /// it.
        /// </summary>
        private void RenderView3D()
        {
            // Last frame's text batches are emptied first, so an early return below leaves no
            // stale text for RenderCachedView3D to redraw.
            if (lmtjm != null)
            {
                lmtjm.Clear();
            }
            if (lmtjn != null)
            {
                lmtjn.Clear();
            }

            // Any missing view part ends the frame with nothing drawn. The later code dereferences
            // all of these without further checks.
            if (m_rd == null
                || m_view3D == null
                || m_view3D.m_dimensions == null
                || m_view3D.m_camera == null
                || m_view3D.m_zoomPanOptions == null
                || m_view3D.m_orientationArrowsOptions == null
                || m_view3D.XAxisPrimary3D == null
                || m_view3D.YAxisPrimary3D == null
                || m_view3D.ZAxisPrimary3D == null
                || _featureNumbers == null)
            {
                return;
            }

            m_rd.InitializeXYDraw();
            ResetRenderStates();

            if (m_rd == null || m_view3D == null || m_view3D.m_camera == null)
            {
                return;
            }

            m_view3D.ChangeParentChartNode(this);

            // A pending release of legend box icon data is handled once, and its flag bit is
            // cleared so that it does not repeat on the next frame.
            if (m_view3D.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
            {
                m_view3D.PendingFreeLegendBoxIconData();
                m_view3D.m_enumFreeDrawDataTypeTarget &= ~ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon;
            }

            // The legend is laid out before CalcAutoMargins, because the margins depend on the
            // legend size. The position is updated afterwards using the final margins.
            int legendOffset = GetScaledPadding();
            LayoutLegendBox(m_view3D.m_legendBox3D, m_view3D, legendOffset, 0, false);
            m_view3D.CalcAutoMargins(m_title, m_view3D.m_legendBox3D, ref lmtkp, ref lmtkq, ref lmtkr, ref lmtks);
            m_legendBoxLayoutCalculator.UpdatePosition(this, m_view3D.m_legendBox3D, legendOffset);

            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Gouraud));

            // previousViewport starts empty for the background pass, then holds the viewport that
            // SetViewPort returns. It is restored later for full-control drawing such as the
            // orientation arrows.
            ElvaRo.RenderingDefinitions.RectangleRD previousViewport = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            m_rd.SetClipRect(previousViewport);
            DrawChartBackgroundFill();
            m_rd.SetMargins(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);

            ElvaRo.RenderingDefinitions.RectangleRD viewRect = m_view3D.MarginsRect;
            previousViewport = m_rd.SetViewPort(viewRect);
            m_rd.SetClipRect(viewRect);
            m_view3D.CalcCameraProjectionScaling();

            // The camera matrices are updated before the renderer receives the combined
            // view-projection matrix.
            m_view3D.m_camera.UpdateViewWithFov();
            m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
            m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
            m_rd.EnableAntiAlias(true);

            // The shader effect is needed when any surface grid, surface mesh or waterfall series
            // exists, or when a point-line series uses CompactPointsColor.
            int surfaceGridCount = m_view3D.m_listSurfaceGridSeries3D != null ? m_view3D.m_listSurfaceGridSeries3D.Count : 0;
            int surfaceMeshCount = m_view3D.m_listSurfaceMeshSeries3D != null ? m_view3D.m_listSurfaceMeshSeries3D.Count : 0;
            int waterfallCount = m_view3D.m_listWaterfallSeries3D != null ? m_view3D.m_listWaterfallSeries3D.Count : 0;
            bool useShaderEffect = surfaceGridCount > 0 || surfaceMeshCount > 0 || waterfallCount > 0;

            if (m_view3D.m_listPointLineSeries3D != null && m_view3D.m_listPointLineSeries3D.Count > 0)
            {
                // Besides the effect check, this loop re-parents series that have lost their
                // parent or chart. It stops at the first CompactPointsColor series, so series
                // after that one are not re-parented here.
                foreach (ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D series in m_view3D.m_listPointLineSeries3D)
                {
                    if (series.m_Parent == null || series.m_Chart == null)
                    {
                        series.ChangeParentChartNode(m_view3D);
                    }

                    if (series.m_pointsType == PointsType3D.CompactPointsColor)
                    {
                        useShaderEffect = true;
                        break;
                    }
                }
            }

            List<ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase> surfaces = m_view3D.GetAll3DSurfaceSeries();
            int maxPaletteSteps = 0;
            foreach (ElvaRo.WinForms.Charting.Series3D.SurfaceSeries3DBase surface in surfaces)
            {
                // A palette with n steps counts as n + 1, and a null step list counts as 1.
                // Palettes of 4 and 9 steps give maxPaletteSteps 10. This value sizes the effect
                // and is passed to RenderSeries3D.
                int steps = surface.m_palette.m_listSteps != null ? surface.m_palette.m_listSteps.Count + 1 : 1;
                if (steps > maxPaletteSteps)
                {
                    maxPaletteSteps = steps;
                }
            }

            int directionalLightCount = 0;
            int spotLightCount = 0;
            int pointLightCount = 0;
            if (m_view3D.m_listLights != null)
            {
                // Only enabled lights are counted and re-parented. Directional and point lights
                // each have their own counter, and those counters are fed into the effect, the
                // series and the data cursor.
                foreach (ElvaRo.WinForms.Charting.Views.View3D.Light3D light in m_view3D.m_listLights)
                {
                    if (!light.m_bEnabled)
                    {
                        continue;
                    }

                    if (light != null)
                    {
                        light.ChangeParentChartNode(m_view3D);
                    }

                    if (light.m_type == LightType.Directional)
                    {
                        directionalLightCount++;
                    }
                    else if (light.m_type == LightType.PointOfLight)
                    {
                        pointLightCount++;
                    }
                }
            }

            // lmtji is refreshed every frame from the view flag. The clip-box methods above and
            // the effect's clip value both read it.
            lmtji = m_view3D.m_bClipDrawingOnAxesRange;

            PointDouble3D fitMin, fitMax;
            // Auto-fit changes the primary axis ranges before anything is drawn, so axes and
            // series in this frame already use the fitted range.
            if (m_view3D.m_zoomPanOptions.m_bAutoFit && m_view3D.m_zoomPanOptions.GetAutoFitRange(out fitMin, out fitMax))
            {
                m_view3D.XAxisPrimary3D.SetRange(fitMin.X, fitMax.X);
                m_view3D.YAxisPrimary3D.SetRange(fitMin.Y, fitMax.Y);
                m_view3D.ZAxisPrimary3D.SetRange(fitMin.Z, fitMax.Z);
            }

            if (useShaderEffect)
            {
                // The effect is chosen by these four counts, in this order: palette steps,
                // directional lights, point lights, spot lights.
                int[] effectParameters = new int[] { maxPaletteSteps, directionalLightCount, pointLightCount, spotLightCount };
                m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, effectParameters));

                // Effect values are set only if loading succeeded. Otherwise drawing continues
                // with the effect that was set but not loaded.
                if (m_rd.CurrentEffectLoaded())
                {
                    m_rd.CurrentEffectSetTechnique(global::gtbbp.ljpln(83294));
                    m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83274), m_view3D.m_camera.matViewProjection);
                    m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83134), m_view3D.m_camera.relativeViewPos);
                    m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83114), 0);
                    // The effect receives the negative half-dimensions, which is the minimum
                    // corner of the centred view box, plus lmtji as 1 or 0.
                    m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83094), (float)(-m_view3D.m_dimensions.m_dWidth / 2d));
                    m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83099), (float)(-m_view3D.m_dimensions.m_dHeight / 2d));
                    m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83100), (float)(-m_view3D.m_dimensions.m_dDepth / 2d));
                    m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83073), lmtji ? 1 : 0);
                    m_rd.CurrentEffectCommitChanges();
                    SetShaderLights(m_view3D);
                }
            }
            else
            {
                // Without shader-needing content, the effect is cleared so that fixed-function
                // drawing is used.
                m_rd.CurrentEffectSet(null);
            }

            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
            // Source One with InverseSourceAlpha is premultiplied-alpha blending. It is used for
            // RefreshView3D and the axes, before the blend switches below.
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, ElvaRo.RenderingDefinitions.BlendOption.One);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.One);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);

            RefreshView3D();

            List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> overlayPrimitives;
            RenderAxes3D(out overlayPrimitives);

            // From here on, the source colour is weighted by its own alpha, which is standard
            // alpha blending for walls and series.
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);

            // Wall order is rebuilt only when the view marks sorting dirty. UpdateWallOrdering3D
            // then clears that mark.
            if (m_view3D.m_bSortingDirty)
            {
                UpdateWallOrdering3D();
            }

            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
            // The false pass runs before series and the true pass runs after them, so walls are
            // split around the series drawing.
            RenderWalls(false);

            // Series and models are clipped to the view volume only while lmtji is set. Otherwise
            // any planes left from the walls pass are disabled.
            if (lmtji)
            {
                float halfWidth = (float)(m_view3D.m_dimensions.m_dWidth / 2d);
                float halfHeight = (float)(m_view3D.m_dimensions.m_dHeight / 2d);
                float halfDepth = (float)(m_view3D.m_dimensions.m_dDepth / 2d);
                SetClipPlanes3D(-halfWidth, halfWidth, -halfHeight, halfHeight, -halfDepth, halfDepth);
            }
            else
            {
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
            }

            List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> seriesPrimitives = null;
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
            ResetRenderStates();

            // Feature slot 3 gates the series, mesh models before and after them, and the series
            // text batch. With the gate off, seriesPrimitives stays null.
            if (_featureNumbers[3] > 0)
            {
                RenderMeshModels(MeshModelRenderingOrder.BeforeSeries);
                seriesPrimitives = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                RenderSeries3D(out seriesPrimitives, maxPaletteSteps, directionalLightCount, pointLightCount);
                RenderMeshModels(MeshModelRenderingOrder.AfterSeries);
                m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
            }

            // After the series, three colour values in the effect are reset to fixed white, black
            // and white values before later drawing.
            if (m_rd.CurrentEffectLoaded())
            {
                m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(83084), new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
                m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(83193), new SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 1f));
                m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(83179), new SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
                m_rd.CurrentEffectCommitChanges();
            }

            // The viewport, clip rectangle and matrices are reapplied, because the series and
            // model drawing above may have changed them.
            m_rd.SetViewPort(viewRect);
            m_rd.SetClipRect(viewRect);
            m_view3D.CalcCameraProjectionScaling();
            m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);

            if (_featureNumbers[3] > 0)
            {
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
                RenderRectangles3D();
                RenderPolygons3D();
            }

            // Clip planes are turned off before the second wall pass, so front walls and
            // everything after are never section-clipped.
            if (lmtji)
            {
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
            }

            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
            RenderWalls(true);

            if (_featureNumbers[3] > 0)
            {
                RenderZoomBox3D();
            }

            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
            // The orientation arrows are drawn against the saved outer viewport with no clip
            // rectangle, so they sit in the margin area and not inside the plot viewport.
            m_rd.SetViewPort(previousViewport);
            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

            if (m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
            {
                RenderOrientationArrows3D();
            }

            m_rd.SetViewPort(viewRect);
            m_rd.SetClipRect(viewRect);
            m_view3D.CalcCameraProjectionScaling();
            // Counterclockwise culling is set just before volume models, which are gated by
            // feature slot 16.
            m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);

            if (_featureNumbers[16] > 0)
            {
                RenderVolumeModels();
            }

            m_rd.SetViewPort(previousViewport);

            // These four fields carry the frame's layout and text batches to RenderCachedView3D.
            // It can replay them with 2D state, which is restored just below.
            lmtjk = viewRect;
            lmtjl = previousViewport;
            lmtjm = seriesPrimitives;
            lmtjn = overlayPrimitives;

            ResetRenderStates();
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);
            m_rd.InitializeXYDraw();

            // The overlay is replayed immediately unless lmtcr is set.
            if (!lmtcr)
            {
                RenderCachedView3D();
            }

            if (m_rd != null && m_rd.IsValidDevice() && m_view3D != null && lmtjb)
            {
                ElvaRo.RenderingDefinitions.PointFloat cursorPoint = new ElvaRo.RenderingDefinitions.PointFloat((float)lmtfd.X, (float)lmtfd.Y);
                // Before the cursor is drawn, it receives this frame's light counts with the
                // palette value set to 0.
                m_view3D.m_dataCursor.SetColorValues(0, directionalLightCount, pointLightCount);
                RenderDataCursor(m_view3D.m_dataCursor, cursorPoint, false);
            }

            m_view3D.CalcCameraProjectionScaling();
            // Margin changes are processed after drawing, and the custom message is drawn last, on
            // top of everything.
            m_view3D.ProcessMarginsChanged();
            RenderCustomMessage(m_view3D);
        }

        /// <summary>
        /// Finds the camera's closest squared distance to the eight bounding-box corners, then
        /// sorts the visible walls using that distance.
        /// </summary>
        private void UpdateWallOrdering3D()
        {
            // The minimum starts at float.MaxValue, so the first corner always replaces it.
            m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;

            SharpDX.Vector3[] corners = GetBoundingBoxCorners();
            for (int index = 0; index < corners.Length; index++)
            {
                float distanceSq = SharpDX.Vector3.DistanceSquared(corners[index], m_view3D.m_camera.relativeViewPos);
                if (distanceSq < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
                {
                    m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = distanceSq;
                }
            }

            List<ElvaRo.WinForms.Charting.Views.View3D.WallBase> walls = new List<ElvaRo.WinForms.Charting.Views.View3D.WallBase>();
            // Walls are gathered in a fixed order, back, front, bottom, top, left, right, before
            // sorting. Hidden walls are left out.
            AddVisibleWall3D(walls, m_view3D.m_wallBack);
            AddVisibleWall3D(walls, m_view3D.m_wallFront);
            AddVisibleWall3D(walls, m_view3D.m_wallBottom);
            AddVisibleWall3D(walls, m_view3D.m_wallTop);
            AddVisibleWall3D(walls, m_view3D.m_wallLeft);
            AddVisibleWall3D(walls, m_view3D.m_wallRight);

            m_view3D.m_listWallsInWalls2D = GetVisibleWallsSorted(walls, m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);
            // Clearing the flag stops RenderView3D from re-sorting until the view marks sorting
            // dirty again.
            m_view3D.m_bSortingDirty = false;
        }

        /// <summary>
        /// Hidden or null walls are left out of ordering and drawing. Visible walls are prepared
        /// first, then m_bRecalculateRequired triggers a rebuild.
        /// </summary>
        private void AddVisibleWall3D(List<ElvaRo.WinForms.Charting.Views.View3D.WallBase> walls, ElvaRo.WinForms.Charting.Views.View3D.WallBase wall)
        {
            if (wall == null || !wall.m_bVisible)
            {
                return;
            }

            // The wall is re-parented before any rebuild, so Resources_Rebuild runs against the
            // current view.
            wall.ChangeParentChartNode(m_view3D);
            walls.Add(wall);
            if (wall.m_bRecalculateRequired)
            {
                wall.Resources_Rebuild();
            }
        }

        /// <summary>
        /// Prepares one transparent item for drawing. Shader approximation only sets the flag, and
        /// the caller later passes that flag to FinishTransparency3D. Triangle ordering sorts each
        /// non-null primitive against the camera position.
        /// </summary>
        private void PrepareTransparency3D(ElvaRo.WinForms.Charting.Views.View3D.TransparencyRenderItem item, ref bool useShaderApproximation, DrawData[] primitives, bool applySettings = true)
        {
            switch (item.m_transparencyRenderMode)
            {
                case TransparencyRenderMode.ShaderApproximation:
                    useShaderApproximation = true;
                    break;

                case TransparencyRenderMode.OrderingTriangles:
                    // Sorting happens only while m_transparencyRenderpass is set, and the flag is
                    // then cleared. Triangles therefore stay in their last order until something
                    // sets the flag again.
                    if (item.m_transparencyRenderpass)
                    {
                        foreach (global::ElvaRo.RenderingEngine.DrawData primitive in primitives)
                        {
                            if (primitive != null)
                            {
                                m_rd.Order3DTriangles(primitive, m_view3D.m_camera.relativeViewPos);
                            }
                        }
                        item.m_transparencyRenderpass = false;
                    }
                    break;

                case TransparencyRenderMode.Unordered:
                    break;
            }

            // With applySettings false, only the mode work runs and the item's render target is
            // left unchanged.
            if (applySettings)
            {
                SetTransparencyRenderTarget(item);
            }
        }

        private void FinishTransparency3D(bool useShaderApproximation)
        {
            // The blend-OIT restore runs only when some item chose shader approximation, and must
            // follow the drawing that used it.
            if (useShaderApproximation)
            {
                m_rd.RestoreFromBlendOITRendering();
            }
        }

        /// <summary>
        /// Draws three small axis arrows in a screen corner. It swaps in a legacy orthographic
        /// projection and view-projection and restores both at the end. The arrows are sized so
        /// that the longest projected arrow is about arrowLength pixels on screen.
        /// </summary>
        private void RenderOrientationArrows3D()
        {
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
            // savedView holds the current projection matrix. It is put back at the end, together
            // with the saved view-projection.
            SharpDX.Matrix savedView = m_view3D.m_camera.matProjection;
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjectionLegacyOrthographic);

            SharpDX.Matrix savedViewProjection = m_view3D.m_camera.matViewProjection;
            m_view3D.m_camera.matViewProjection = m_view3D.m_camera.matViewForLegacyOrthographic;

            float arrowLength = (float)m_view3D.m_orientationArrowsOptions.m_dArrowLength;
            float unit = 10f;

            // The arrow origin sits arrowLength + 10 pixels right of the left margin and the same
            // distance above the bottom margin. lmtcs is used as the screen height here.
            SharpDX.Vector2 screenOrigin = new SharpDX.Vector2(
                arrowLength + unit + m_view3D.m_iMarginLeft,
                lmtcs - arrowLength - unit - m_view3D.m_iMarginBottom);
            SharpDX.Vector3 nearPoint = new SharpDX.Vector3(screenOrigin.X, screenOrigin.Y, 0f);
            SharpDX.Vector3 farPoint = new SharpDX.Vector3(screenOrigin.X, screenOrigin.Y, 1f);

            // lmtct and lmtcs are passed as viewport width and height. Unprojecting the near (z =
            // 0) and far (z = 1) screen points gives a ray, and the origin is placed 100 units
            // along it.
            SharpDX.Vector3 nearWorld = SharpDX.Vector3.Unproject(nearPoint, 0f, 0f, lmtct, lmtcs, 0f, 1f, m_view3D.m_camera.matViewProjection);
            SharpDX.Vector3 direction = SharpDX.Vector3.Unproject(farPoint, 0f, 0f, lmtct, lmtcs, 0f, 1f, m_view3D.m_camera.matViewProjection) - nearWorld;
            direction.Normalize();
            SharpDX.Vector3 origin = nearWorld + direction * 100f;

            ElvaRo.WPF.BindableCharting.RDLight3DList lights = CreateRELightsList(lmtbs);
            m_rd.SetLighting(lights, lmtbs.m_camera.relativeViewPos);
            SetLightingEnabled(false);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, true);

            float halfUnit = unit / 2f;
            // A 10-unit segment centred on the origin is projected along each axis to measure how
            // many screen pixels one world unit covers in that direction.
            SharpDX.Vector2 xStart = lmtbs.Convert3DWorldCoordToChartCoordVector(new SharpDX.Vector3(origin.X - halfUnit, origin.Y, origin.Z), false);
            SharpDX.Vector2 xEnd = lmtbs.Convert3DWorldCoordToChartCoordVector(new SharpDX.Vector3(origin.X + halfUnit, origin.Y, origin.Z), false);
            SharpDX.Vector2 yStart = lmtbs.Convert3DWorldCoordToChartCoordVector(new SharpDX.Vector3(origin.X, origin.Y - halfUnit, origin.Z), false);
            SharpDX.Vector2 yEnd = lmtbs.Convert3DWorldCoordToChartCoordVector(new SharpDX.Vector3(origin.X, origin.Y + halfUnit, origin.Z), false);
            SharpDX.Vector2 zStart = lmtbs.Convert3DWorldCoordToChartCoordVector(new SharpDX.Vector3(origin.X, origin.Y, origin.Z - halfUnit), false);
            SharpDX.Vector2 zEnd = lmtbs.Convert3DWorldCoordToChartCoordVector(new SharpDX.Vector3(origin.X, origin.Y, origin.Z + halfUnit), false);

            double xLengthSq = (xEnd.X - xStart.X) * (xEnd.X - xStart.X) + (xEnd.Y - xStart.Y) * (xEnd.Y - xStart.Y);
            double yLengthSq = (yEnd.X - yStart.X) * (yEnd.X - yStart.X) + (yEnd.Y - yStart.Y) * (yEnd.Y - yStart.Y);
            double zLengthSq = (zEnd.X - zStart.X) * (zEnd.X - zStart.X) + (zEnd.Y - zStart.Y) * (zEnd.Y - zStart.Y);

            double longestProjection = Math.Sqrt(Math.Max(Math.Max(xLengthSq, yLengthSq), zLengthSq));

            // World length is chosen so that the longest projected axis spans arrowLength pixels.
            // For arrowLength 50 and a longest 10-unit projection of 20 px, worldLength = 50 * 10
            // / 20 = 25. Width is scaled the same way.
            float worldLength = arrowLength * unit / (float)longestProjection;
            float worldWidth = (float)m_view3D.m_orientationArrowsOptions.m_dArrowWidth * unit / (float)longestProjection;

            SharpDX.Vector3[] xLine = new SharpDX.Vector3[] { origin, origin + new SharpDX.Vector3(worldLength, 0f, 0f) };
            SharpDX.Vector3[] yLine = new SharpDX.Vector3[] { origin, origin + new SharpDX.Vector3(0f, worldLength, 0f) };
            SharpDX.Vector3[] zLine = new SharpDX.Vector3[] { origin, origin + new SharpDX.Vector3(0f, 0f, worldLength) };

            global::ElvaRo.RenderingEngine.DrawData xShaft = m_rd.MakeLineDrawData3D(xLine, true, worldWidth, ElvaRo.RenderingDefinitions.LineOptimization.Normal, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_view3D.m_orientationArrowsOptions.m_colorArrowX, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
            global::ElvaRo.RenderingEngine.DrawData yShaft = m_rd.MakeLineDrawData3D(yLine, true, worldWidth, ElvaRo.RenderingDefinitions.LineOptimization.Normal, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_view3D.m_orientationArrowsOptions.m_colorArrowY, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
            global::ElvaRo.RenderingEngine.DrawData zShaft = m_rd.MakeLineDrawData3D(zLine, true, worldWidth, ElvaRo.RenderingDefinitions.LineOptimization.Normal, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_view3D.m_orientationArrowsOptions.m_colorArrowZ, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);

            // The cone head is three times the shaft width in radius and one fifth of the shaft
            // length long.
            float headRadius = worldWidth * 3f;
            float headLength = worldLength / 5f;

            // The Y head uses no rotation. RotationZ(-π/2) turns +Y onto +X, and RotationX(π/2)
            // turns +Y onto +Z, so each cone points along its shaft from the shaft tip.
            SharpDX.Matrix headTransform = SharpDX.Matrix.RotationZ(-1.5707964f) * SharpDX.Matrix.Translation(xLine[1]);
            global::ElvaRo.RenderingEngine.DrawData xHead = m_rd.MakeConeDrawData3D(headRadius, headLength, 20, headTransform, m_view3D.m_orientationArrowsOptions.m_colorArrowX);

            headTransform = SharpDX.Matrix.Translation(yLine[1]);
            global::ElvaRo.RenderingEngine.DrawData yHead = m_rd.MakeConeDrawData3D(headRadius, headLength, 20, headTransform, m_view3D.m_orientationArrowsOptions.m_colorArrowY);

            headTransform = SharpDX.Matrix.RotationX(1.5707964f) * SharpDX.Matrix.Translation(zLine[1]);
            global::ElvaRo.RenderingEngine.DrawData zHead = m_rd.MakeConeDrawData3D(headRadius, headLength, 20, headTransform, m_view3D.m_orientationArrowsOptions.m_colorArrowZ);

            m_rd.DrawWith3DDrawData(xShaft);
            m_rd.DrawWith3DDrawData(yShaft);
            m_rd.DrawWith3DDrawData(zShaft);
            m_rd.DrawWith3DDrawData(xHead);
            m_rd.DrawWith3DDrawData(yHead);
            m_rd.DrawWith3DDrawData(zHead);

            // The six draw data objects are built and released within each call, so nothing from
            // the arrows is kept between frames.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref xShaft);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref yShaft);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref zShaft);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref xHead);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref yHead);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref zHead);

            // The auxiliary depth surface is disabled, the saved matrices are restored, and the
            // z-buffer is switched off for the later 2D drawing.
            m_rd.DisableAuxDepthStencilSurface();
            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, savedView);
            m_view3D.m_camera.matViewProjection = savedViewProjection;
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);
        }
    }
}

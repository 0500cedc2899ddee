/*
 * Renders the chart's 3D view through the rendering device m_rd in a fixed sequence of passes. The
 * passes are background, camera and effect setup, targets and axes, walls sorted by camera
 * distance, series and mesh models inside optional axis-range clip planes, the second wall pass,
 * the zoom box, orientation arrows, and finally the screen-space overlays and data cursor. Render
 * states, viewport, clip rectangle and camera matrices are set and reset between passes, so
 * reordering calls changes what each pass sees. RenderView3D stores the label lists, scene
 * rectangle and backup viewport it produced in fields, and clears the two label lists at the start
 * of its next call. CheckTransparencyPass and FinishTransparencyPass bracket the drawing of a
 * transparent item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using static ElvaRo.WPF.Charting.Views.View2D;
using ElvaRo.WPF.Charting.Views.View3D;
using SharpDX;
using PointDouble3D = ElvaRo.RenderingDefinitions.PointDouble3D;
using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D;
using RDLight3DList = global::ElvaRo.WPF.BindableCharting.RDLight3DList;


namespace ElvaRo.WPF.Charting
{
	#region Classes and Interfaces

	public sealed partial class LightningChart : ContentControl, global::System.Windows.IWeakEventListener, global::ElvaRo.WPF.Charting.IChartNode, global::ElvaRo.WPF.Charting.IChartNodeInt, global::System.IDisposable
	{
		#region Private methods

		/// <summary>
		/// Renders the 3D View
		/// </summary>
		private void RenderView3D()
		{
			// The label lists kept from the previous call are emptied first, so they are already
			// empty if the method returns early on a missing element below.
			if (rbjdt != null)
				rbjdt.Clear();
			if (rbjdu != null)
				rbjdu.Clear();

			#region Check required elements
			// Any missing device, view, dimensions, camera, option object, primary axis or feature
			// table ends the pass before anything is drawn.
			if (m_rd == null || m_view3D == null || m_view3D.m_dimensions == null || m_view3D.m_camera == null || m_view3D.m_zoomPanOptions == null || m_view3D.m_orientationArrowsOptions == null || m_view3D.XAxisPrimary3D == null || m_view3D.YAxisPrimary3D == null || m_view3D.ZAxisPrimary3D == null || _featureNumbers == null)
				return;
			#endregion

			#region Init
			this.m_rd.InitializeXYDraw();
			this.ResetRenderStates();
			// The device, view and camera are checked again after the initialisation calls, and
			// the pass ends here if any of them is null.
			if (this.m_rd == null || this.m_view3D == null || this.m_view3D.m_camera == null)
				return;

			// Prepare cube parameters
			m_view3D.SetNewParent(this);
			// The LegendBoxIcon bit asks for pending legend icon data to be freed. It is cleared
			// right after the free, so later frames skip this step while the other bits of the
			// mask stay set.
			if ((m_view3D.m_enumFreeDrawDataTypeTarget & ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon) == ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon)
			{
				m_view3D.PendingFreeLegendBoxIconData();
				m_view3D.m_enumFreeDrawDataTypeTarget &= ~(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon);
			}

			// Check background color
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
			// With the z-buffer off and an empty clip rectangle, the background is drawn over the
			// whole area before the scene viewport is applied.
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ShadeMode, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToEngineShadeMode(ShadeMode.Gouraud));
			// This empty value is replaced by the viewport that SetViewPort returns below. That
			// old viewport is restored after the scene passes so the overlays draw outside the
			// graph area.
			RectangleRD rctBakViewport = RectangleRD.Empty;
			this.m_rd.SetClipRect(rctBakViewport);
			this.DrawBackground();
			#endregion

			#region Init
			// Apply perspective projection
			global::LegendBox3DLayout projMatrix = m_view3D.CalculateLegendBoxLayout(rbjaj, this.rbjbe);

			// Apply dynamic margins
			m_rd.SetMargins(m_view3D.m_iMarginLeft, m_view3D.m_iMarginTop, m_view3D.m_iMarginRight, m_view3D.m_iMarginBottom);

			// Apply scene color
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
			// SetViewPort returns the previous viewport, which is kept in rctBakViewport. The clip
			// rectangle is narrowed to the same graph area.
			RectangleRD rctScene = m_view3D.graphArea;
			rctBakViewport = this.m_rd.SetViewPort(rctScene);
			this.m_rd.SetClipRect(rctScene);

			// Apply lighting
			m_view3D.CalcCameraProjectionScaling();

			// Apply additional settings
			this.m_rd.PrepareFor3D(m_view3D.m_bUseFlatShading);
			// The combined matrix rbmls is passed to the device only after
			// CalcCameraProjectionScaling and PrepareFor3D have run.
			this.m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.rbmls);
			this.m_rd.EnableAntiAlias(true);

			// Render scene
			int iSurfaceGridSeriesCount = m_view3D.m_listSurfaceGridSeries3D != null ? m_view3D.m_listSurfaceGridSeries3D.Count : 0;
			int iSurfaceMeshSeriesCount = m_view3D.m_listSurfaceMeshSeries3D != null ? m_view3D.m_listSurfaceMeshSeries3D.Count : 0;
			int iWaterfallSeriesCount = m_view3D.m_listWaterfallSeries3D != null ? m_view3D.m_listWaterfallSeries3D.Count : 0;
			// The shader effect is required as soon as any surface grid, surface mesh or waterfall
			// series exists. Compact colour point-line series also turn it on below.
			Boolean bEffectEnabled = (iSurfaceGridSeriesCount > 0 || iSurfaceMeshSeriesCount > 0 || iWaterfallSeriesCount > 0);
			// Check if any Point Line series require Effect (i.e. compact points)
			if (m_view3D.m_listPointLineSeries3D != null && 0 < m_view3D.m_listPointLineSeries3D.Count)
			{
				// Check and update rendering data.
				foreach (ElvaRo.WPF.Charting.Series3D.PointLineSeries3D series3D in m_view3D.m_listPointLineSeries3D)
				{
					// A series without a parent or chart is attached to this view. The loop stops
					// at the first CompactPointsColor series, so series after it are not attached
					// in this pass.
					if (series3D.m_Parent == null || series3D.m_Chart == null)
					series3D.SetNewParent(m_view3D);
					if (series3D.m_pointsType == PointsType3D.CompactPointsColor)
					{
						bEffectEnabled = true;
						break;
					}
				}
			}
			IList<ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase> listSurfaceSeries = m_view3D.GetAll3DSurfaceSeries();
			int iPalettedRenderablesCount = 0;
			foreach(ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase pSurface in listSurfaceSeries)
			{
				// Each surface adds its palette step count plus one, and the largest value wins.
				// Palettes with 3 and 5 steps give 6; a surface without steps gives 1; no surfaces
				// gives 0. This count keys the effect and is passed to RenderSeries.
				int iSeriesCount = pSurface.m_palette.m_listSteps != null ? pSurface.m_palette.m_listSteps.Count + 1 : 1;
				if(iSeriesCount > iPalettedRenderablesCount)
				{
					iPalettedRenderablesCount = iSeriesCount;
				}
			}
			// Check lights, which require Effect
			int iDirectionalLightCount = 0;
			// Only enabled lights are counted, split into directional and point lights.
			// iLaserLightCount stays 0 in this method.
			int iPointLightCount = 0;
			int iLaserLightCount = 0;
			if (m_view3D.m_listLights != null)
			{
				foreach (ElvaRo.WPF.Charting.Views.View3D.Light3D light in m_view3D.m_listLights)
				{
					if (light.m_bEnabled)
					{
						if (light != null)
						{
							light.SetNewParent(m_view3D);
						}

						if (light.m_type == LightType.Directional)
						{
							++iDirectionalLightCount;
						}
						else if (light.m_type == LightType.PointOfLight)
						{
							++iPointLightCount;
						}
					}
				}
			}
			// rbjdq caches the clip-to-axes-range switch. It feeds the shader value below, the six
			// clip planes, and their disabling after the series.
			rbjdq = m_view3D.m_bClipDrawingOnAxesRange;
			if (m_view3D.m_zoomPanOptions.m_bAutoFit)
			{
				PointDouble3D pdMin; PointDouble3D pdMax;
				// The primary axes take the auto-fit minimum and maximum only when GetAutoFitRange
				// reports success; otherwise they keep their current ranges.
				if (m_view3D.m_zoomPanOptions.GetAutoFitRange(out pdMin, out pdMax))
				{
					m_view3D.XAxisPrimary3D.SetRange(pdMin.X, pdMax.X);
					m_view3D.YAxisPrimary3D.SetRange(pdMin.Y, pdMax.Y);
					m_view3D.ZAxisPrimary3D.SetRange(pdMin.Z, pdMax.Z);
				}
			}

			if (bEffectEnabled)
			{
				// The effect is requested with the key {palette count, directional lights, point
				// lights, laser lights}, so a different light or palette setup selects a different
				// effect.
				this.m_rd.CurrentEffectSet(this.m_rd.LoadEffect(global::ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] {iPalettedRenderablesCount, iDirectionalLightCount, iPointLightCount, iLaserLightCount}));
				if (this.m_rd.CurrentEffectLoaded()) // Do it only if there has been change in parameters.
				{
					this.m_rd.CurrentEffectSetTechnique(global::tawgm.rbqwg(59692));
					this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59597), m_view3D.m_camera.rbmls);
					this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59641), m_view3D.m_camera.cameraLocation);
					this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59629), 0);
					// The three offsets are the negated half sizes of the view box, for example
					// width 200 gives -100. The clip switch that follows is passed as the integer
					// 1 or 0.
					this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59537), (float)-(m_view3D.m_dimensions.m_dWidth / 2.0));
					this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59550), (float)-(m_view3D.m_dimensions.m_dHeight / 2.0));
					this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59547), (float)-(m_view3D.m_dimensions.m_dDepth / 2.0));
					this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59520), rbjdq ? 1 : 0);
					this.m_rd.CurrentEffectCommitChanges();
					// Feed lights' parameters
					this.SetupShaderLights(m_view3D);
				}
			}
			else
			{
				// Without surfaces, waterfalls or compact colour points, a null effect makes the
				// device draw without a shader.
				this.m_rd.CurrentEffectSet(null);
			}

			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.BlendOperation, global::ElvaRo.RenderingDefinitions.BlendOperation.Add);
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, global::ElvaRo.RenderingDefinitions.BlendOperation.Add);

			// Initial check that no cull flags are in place
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SourceBlend, global::ElvaRo.RenderingDefinitions.BlendOption.One);
			// Source One with destination InverseSourceAlpha blends colour and alpha as
			// premultiplied alpha for the targets and axes drawn next.
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, global::ElvaRo.RenderingDefinitions.BlendOption.One);
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);

			// Apply default normal transforms
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);

			// Apply camera matrices
			this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
			this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);

			this.DrawTargets();

			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTempPointLineLegendsGLOES;
			// Draw3DAxes produces the marker and line legend list that is stored in rbjdu near the
			// end of the pass.
			this.Draw3DAxes(out listTempPointLineLegendsGLOES);

			// Colour blending switches to SourceAlpha over InverseSourceAlpha for everything after
			// the axes; the alpha channel keeps its One source factor.
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SourceBlend, global::ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, global::ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);

			// Check the surrounding boundaries
			if (m_view3D.rbmym)
			{
				// The wall sort runs only while rbmym is set and clears the flag at the end, so it
				// is repeated only when the flag is set again. The closest squared distance starts
				// at float.MaxValue so the first corner always replaces it.
				m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = float.MaxValue;
				float fDistance2 = float.MaxValue;
				Vector3[] vertices3 = GetWorldCubeBoundingBoxPoints();

				// Find min distance between each vertex and Camera position
				int iLength = vertices3.Length;
				for (int i = 0; i < iLength; ++i)
				{
					// Squared distances are compared to avoid square roots; the smallest squared
					// distance over all corner points is kept on the view.
					fDistance2 = global::SharpDX.Vector3.DistanceSquared(vertices3[i], m_view3D.m_camera.cameraLocation);
					if (fDistance2 < m_view3D.m_fSeriesBoundingBoxClosestDistanceSq)
					{
						m_view3D.m_fSeriesBoundingBoxClosestDistanceSq = fDistance2;
					}
				}

				// Find what box is closest to Camera...
				List<ElvaRo.WPF.Charting.Views.View3D.WallBase> listBoxCandidates = new List<ElvaRo.WPF.Charting.Views.View3D.WallBase>();
				// Each visible wall is attached to the view, added as a candidate, and rebuilt
				// first if its draw data is dirty. The candidates are added in the order back,
				// front, bottom, top, left, right.
				if (m_view3D.m_wallBack != null && m_view3D.m_wallBack.m_bVisible)
				{
					m_view3D.m_wallBack.SetNewParent(m_view3D);
					listBoxCandidates.Add(m_view3D.m_wallBack);
					if (m_view3D.m_wallBack.m_bIsDrawDataDirty)
					{
						m_view3D.m_wallBack.RebuildDrawData(); // Recalc shape with axis divisions, if needed..
					}
				}
				if (m_view3D.m_wallFront != null && m_view3D.m_wallFront.m_bVisible)
				{
					m_view3D.m_wallFront.SetNewParent(m_view3D);
					listBoxCandidates.Add(m_view3D.m_wallFront);
					if (m_view3D.m_wallFront.m_bIsDrawDataDirty)
					{
						m_view3D.m_wallFront.RebuildDrawData(); // Recalc shape with axis divisions, if needed..
					}
				}
				if (m_view3D.m_wallBottom != null && m_view3D.m_wallBottom.m_bVisible)
				{
					m_view3D.m_wallBottom.SetNewParent(m_view3D);
					listBoxCandidates.Add(m_view3D.m_wallBottom);
					if (m_view3D.m_wallBottom.m_bIsDrawDataDirty)
					{
						m_view3D.m_wallBottom.RebuildDrawData(); // Recalc shape with axis divisions, if needed..
					}
				}
				if (m_view3D.m_wallTop != null && m_view3D.m_wallTop.m_bVisible)
				{
					m_view3D.m_wallTop.SetNewParent(m_view3D);
					listBoxCandidates.Add(m_view3D.m_wallTop);
					if (m_view3D.m_wallTop.m_bIsDrawDataDirty)
					{
						m_view3D.m_wallTop.RebuildDrawData(); // Recalc shape with axis divisions, if needed..
					}
				}
				if (m_view3D.m_wallLeft != null && m_view3D.m_wallLeft.m_bVisible)
				{
					m_view3D.m_wallLeft.SetNewParent(m_view3D);
					listBoxCandidates.Add(m_view3D.m_wallLeft);
					if (m_view3D.m_wallLeft.m_bIsDrawDataDirty)
					{
						m_view3D.m_wallLeft.RebuildDrawData(); // Recalc shape with axis divisions, if needed..
					}
				}
				if (m_view3D.m_wallRight != null && m_view3D.m_wallRight.m_bVisible)
				{
					m_view3D.m_wallRight.SetNewParent(m_view3D);
					listBoxCandidates.Add(m_view3D.m_wallRight);
					if (m_view3D.m_wallRight.m_bIsDrawDataDirty)
					{
						m_view3D.m_wallRight.RebuildDrawData(); // Recalc shape with axis divisions, if needed..
					}
				}
				// SortWalls receives the candidates and the closest squared distance, and its
				// result is stored in rbmrb.
				m_view3D.rbmrb = this.SortWalls(listBoxCandidates, m_view3D.m_fSeriesBoundingBoxClosestDistanceSq);

				m_view3D.rbmym = false;
			}
			

			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
			// This wall pass runs before the series, and the pass with true runs after them once
			// the clip planes are off.
			this.DrawWalls(false);

			if (rbjdq)
			{
				// Each plane (a, b, c, d) keeps points where ax + by + cz + d is at least 0. Width
				// 200 gives -x + 100 ≥ 0 and x + 100 ≥ 0, so x stays within -100 to 100; the other
				// planes do the same for depth and height.
				this.m_rd.SetClipPlane(0, new global::SharpDX.Mathematics.Interop.RawVector4(-1f, 0f, 0f, (float)(m_view3D.m_dimensions.m_dWidth / 2.0))); // Move left
				this.m_rd.SetClipPlane(1, new global::SharpDX.Mathematics.Interop.RawVector4(1f, 0f, 0f, (float)(m_view3D.m_dimensions.m_dWidth / 2.0))); // Move right
				this.m_rd.SetClipPlane(2, new global::SharpDX.Mathematics.Interop.RawVector4(0f, 0f, -1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0))); // Move back
				this.m_rd.SetClipPlane(3, new global::SharpDX.Mathematics.Interop.RawVector4(0f, 0f, 1f, (float)(m_view3D.m_dimensions.m_dDepth / 2.0))); // Move front
				this.m_rd.SetClipPlane(4, new global::SharpDX.Mathematics.Interop.RawVector4(0f, -1f, 0f, (float)(m_view3D.m_dimensions.m_dHeight / 2.0))); // Move bottom
				this.m_rd.SetClipPlane(5, new global::SharpDX.Mathematics.Interop.RawVector4(0f, 1f, 0f, (float)(m_view3D.m_dimensions.m_dHeight / 2.0))); // Move top
				// Bits 0 to 5 give 63, enabling exactly the six planes set above.
				int iEnabledClipPlaneFlags = (1 << 0) | (1 << 1) | (1 << 2) | (1 << 3) | (1 << 4) | (1 << 5);
				this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, iEnabledClipPlaneFlags);
			}
			else
			{
				this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
			}

			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listTempPointLineLabels_MMOES = null;
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
			this.ResetRenderStates();
			// Feature entry 10 gates the mesh models, series, rectangles, polygons and zoom box.
			// When it is 0, the labels list stays null and null is stored in rbjdt.
			if (_featureNumbers[10] > 0)
			{
				this.DrawMeshModels(MeshModelRenderingOrder.BeforeSeries);
				// Needs separate list for labels in order to allow point-line series labels always to be rendered over graphics layer.
				listTempPointLineLabels_MMOES = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
				this.RenderSeries(out listTempPointLineLabels_MMOES, iPalettedRenderablesCount, iDirectionalLightCount, iPointLightCount);

				this.DrawMeshModels(MeshModelRenderingOrder.AfterSeries);
				this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
			}

			if (this.m_rd.CurrentEffectLoaded())
			{
				// After the series, three effect colours go back to opaque white, opaque black and
				// opaque white before the commit.
				this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59531), new global::SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
				this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59576), new global::SharpDX.Mathematics.Interop.RawColor4(0f, 0f, 0f, 1f));
				this.m_rd.CurrentEffectSetValue(global::tawgm.rbqwg(59502), new global::SharpDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
				this.m_rd.CurrentEffectCommitChanges();
			}

			// The scene viewport, clip rectangle and freshly computed camera matrix are applied
			// again before the rectangles and polygons are drawn.
			this.m_rd.SetViewPort(rctScene);
			this.m_rd.SetClipRect(rctScene);
			m_view3D.CalcCameraProjectionScaling();
			this.m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.rbmls);
			if (_featureNumbers[10] > 0)
			{
				this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
				this.DrawRectangles3D();
				this.DrawPolygons3D();
			}
			if (rbjdq)
			{
				// Clip planes are turned off before the second wall pass so the walls are not cut
				// at the axis ranges.
				this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ClipPlaneEnable, 0);
			}
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Lighting, true);
			this.DrawWalls(true);
			if (_featureNumbers[10] > 0)
			{
				this.RenderPointLineDrawModes();
			}
			// With depth testing off, the old viewport and an empty clip rectangle restored, the
			// orientation arrows draw outside the graph area.
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);

			// Reset viewports
			this.m_rd.SetViewPort(rctBakViewport);
			this.m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

			if (m_view3D.m_orientationArrowsOptions.m_bArrowVisible)
			{
				this.RenderOrientationArrows();

			}

			// The scene viewport is applied again for the volume model step, then replaced by the
			// old viewport once it is done.
			this.m_rd.SetViewPort(rctScene);
			this.m_rd.SetClipRect(rctScene);
			#endregion

			#region Draw Point-Line series 3D Marker and Line Legends
			m_view3D.CalcCameraProjectionScaling();

			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
			// Feature entry 17 gates the volume model step.
			if (_featureNumbers[17] > 0)
			{
				VolumeModelPreDraw();
			}
			this.m_rd.SetViewPort(rctBakViewport);
			// The scene rectangle, old viewport, both label lists and legend box layout are kept
			// in fields after this method returns.
			rbjdr = rctScene;
			rbjds = rctBakViewport;

			rbjdt = listTempPointLineLabels_MMOES;
			rbjdu = listTempPointLineLegendsGLOES;
			rbjdv = projMatrix;

			this.ResetRenderStates();
			#endregion

			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);

			// The device goes back to 2D drawing for the overlay objects and the data cursor.
			this.m_rd.InitializeXYDraw();

			// Update Legends's Y-positions.
			if (!rbixb)
			{
				RenderFinalObjectsForView3D();
			}

			#region Draw Data Cursor
			// Draw Data Cursor
			if (this.m_rd != null && this.m_rd.IsValidDevice() && this.m_view3D != null && rbjdj)
			{
				// The cursor position rjped is converted to float chart coordinates, and the light
				// counts from this pass are handed to the cursor before it is updated.
				ElvaRo.RenderingDefinitions.PointFloat ptCPosition = new ElvaRo.RenderingDefinitions.PointFloat((float)rjped.X, (float)rjped.Y);
				m_view3D.m_dataCursor.rbpjx(0, iDirectionalLightCount, iPointLightCount);
				this.UpdateDataCursor(m_view3D.m_dataCursor, ptCPosition.ToChartType(), false);
			}
			#endregion
			// The camera scaling is recomputed once more and the view is told its margins changed
			// before the custom message is drawn.
			m_view3D.CalcCameraProjectionScaling();
			m_view3D.OnMarginsChanged();

			this.RenderCustomMessage(m_view3D);
		}

		/// <summary>
		/// Perform transparency pass check, and re-sort if required
		/// </summary>
		/// <param name="transRender">transparency object that is being rendered</param>
		private void CheckTransparencyPass(global::ElvaRo.WPF.Charting.Views.View3D.TransparencyRenderItem transRender, ref bool performTransparencyAdapter, global::ElvaRo.RenderingEngine.DrawData[] pudds, bool bProceedWithRender = true)
		{
			// ShaderApproximation only sets the caller's flag to true; no case sets it to false.
			// OrderingTriangles sorts triangles once, while rbmqz is set, against the camera
			// location. Unordered does nothing.
			switch (transRender.m_transparencyRenderMode)
			{
				case TransparencyRenderMode.ShaderApproximation:
					performTransparencyAdapter = true;
					break;
				case TransparencyRenderMode.OrderingTriangles:
					if (transRender.rbmqz == true)
					{
						foreach (global::ElvaRo.RenderingEngine.DrawData pPudds in pudds)
						{
							// Null draw data entries are skipped, and rbmqz is cleared after
							// sorting so unchanged items are not sorted again on later frames.
							if (pPudds != null)
								this.m_rd.Order3DTriangles(pPudds, this.m_view3D.m_camera.cameraLocation);
						}
						transRender.rbmqz = false;
					}
					break;
				case TransparencyRenderMode.Unordered:
					break;
			}


			// A caller can run only the sorting and flag steps by passing false, which skips
			// BeginTransparencyRenderItem.
			if (bProceedWithRender)
			{
				this.BeginTransparencyRenderItem(transRender);
			}
		}

		/// <summary>
		/// Restores the device from OIT blend rendering only when bFinish is true. The flag
		/// CheckTransparencyPass sets for shader-approximated transparency is a fitting value to
		/// pass here.
		/// </summary>
		private void FinishTransparencyPass(bool bFinish)
		{
			if (bFinish)
			{
				this.m_rd.RestoreFromBlendOITRendering();
			}
		}
		#endregion Private methods

		#region 3D Render

		/// <summary>
		/// The projection transform is switched to orthoMinMatrix and rbmls to viewMinMatrix while
		/// the arrows are built and drawn. Both values are saved first and restored at the end, so
		/// the main camera matrices are unchanged afterwards.
		/// </summary>
		private void RenderOrientationArrows()
		{
			#region Get Camera matrices
			this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
			SharpDX.Matrix orientBak = m_view3D.m_camera.projMatrix;
			this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.orthoMinMatrix);
			SharpDX.Matrix projBak = m_view3D.m_camera.rbmls;
			m_view3D.m_camera.rbmls = m_view3D.m_camera.viewMinMatrix; // <- Temporary change to Projection Matrix
			#endregion
			#region Calc 3D position
			float arrowSize = (float)m_view3D.m_orientationArrowsOptions.m_dArrowLength;
			float shaftWidthFitted = 10;
			// The arrows are centred arrowSize plus 10 pixels in from the left and bottom margins.
			// For example, an arrow length of 50, left margin 20, rbixc 400 and bottom margin 30
			// give the centre (80, 310).
			Vector2 view2Center = new Vector2(arrowSize + shaftWidthFitted + m_view3D.m_iMarginLeft, (this.rbixc) - arrowSize - shaftWidthFitted - m_view3D.m_iMarginBottom);
			Vector3 screenCenter = new Vector3(view2Center.X, view2Center.Y, 0);
			Vector3 screenCenterForward = new Vector3(view2Center.X, view2Center.Y, 1);
			// Unprojecting the centre at depths 0 and 1 gives a ray into the scene, and the arrow
			// origin is placed 100 units along it.
			Vector3 origin = Vector3.Unproject(screenCenter, (float)0, (float)0, (float)this.rbixd, (float)this.rbixc, (float)0, (float)1, m_view3D.m_camera.rbmls);
			Vector3 dir = Vector3.Unproject(screenCenterForward, (float)0, (float)0, (float)this.rbixd, (float)this.rbixc, (float)0, (float)1, m_view3D.m_camera.rbmls) - origin;
			dir.Normalize();
			Vector3 tip = origin + (dir * 100);
			#endregion

			#region Lighting
			RDLight3DList lightList = CreateLightList(rbiwc);
			this.m_rd.SetLighting(lightList, rbiwc.m_camera.cameraLocation);
			this.SetSpecularEnabled(false);
			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, true);
			#endregion

			#region Fit arrow size to screen
			Vector2 ptXStart = rbiwc.Convert3DWorldCoordToChartCoordVector(new Vector3(tip.X - shaftWidthFitted / 2f, tip.Y, tip.Z), false);
			Vector2 ptXEnd = rbiwc.Convert3DWorldCoordToChartCoordVector(new Vector3(tip.X + shaftWidthFitted / 2f, tip.Y, tip.Z), false);
			Vector2 ptYStart = rbiwc.Convert3DWorldCoordToChartCoordVector(new Vector3(tip.X, tip.Y - shaftWidthFitted / 2f, tip.Z), false);
			Vector2 ptYEnd = rbiwc.Convert3DWorldCoordToChartCoordVector(new Vector3(tip.X, tip.Y + shaftWidthFitted / 2f, tip.Z), false);
			Vector2 ptZStart = rbiwc.Convert3DWorldCoordToChartCoordVector(new Vector3(tip.X, tip.Y, tip.Z - shaftWidthFitted / 2f), false);
			Vector2 ptZEnd = rbiwc.Convert3DWorldCoordToChartCoordVector(new Vector3(tip.X, tip.Y, tip.Z + shaftWidthFitted / 2f), false);
			// A 10-unit segment along each world axis is projected to the screen, and the longest
			// screen length is used for the fit.
			double dXLengthSq = (ptXEnd.X - ptXStart.X) * (ptXEnd.X - ptXStart.X) + (ptXEnd.Y - ptXStart.Y) * (ptXEnd.Y - ptXStart.Y);
			double dYLengthSq = (ptYEnd.X - ptYStart.X) * (ptYEnd.X - ptYStart.X) + (ptYEnd.Y - ptYStart.Y) * (ptYEnd.Y - ptYStart.Y);
			double dZLengthSq = (ptZEnd.X - ptZStart.X) * (ptZEnd.X - ptZStart.X) + (ptZEnd.Y - ptZStart.Y) * (ptZEnd.Y - ptZStart.Y);
			double dScreenLength;
			if (dXLengthSq > dYLengthSq)
			{
				if (dXLengthSq > dZLengthSq)
					dScreenLength = Math.Sqrt(dXLengthSq);
				else
					dScreenLength = Math.Sqrt(dZLengthSq);
			}
			else if (dYLengthSq > dZLengthSq)
			{
				dScreenLength = Math.Sqrt(dYLengthSq);
			}
			else
			{
				dScreenLength = Math.Sqrt(dZLengthSq);
			}
			// Scaling by 10 divided by that length makes the longest-looking axis about arrowSize
			// pixels long on screen. If 10 units project to 20 pixels and arrowSize is 50, the
			// arrow is 25 units long; width is scaled the same way.
			float arrowLength = arrowSize * shaftWidthFitted / (float)dScreenLength;
			float arrowWidth = (float)m_view3D.m_orientationArrowsOptions.m_dArrowWidth * shaftWidthFitted / (float)dScreenLength;
			#endregion

			#region Render
			global::ElvaRo.RenderingEngine.DrawData arrowX, arrowY, arrowZ; global::ElvaRo.RenderingEngine.DrawData headX, headY, headZ;
			#region Cones
			Vector3[] dvXCone = new Vector3[2] { tip, tip + new Vector3(arrowLength, 0, 0) };
			Vector3[] dvYCone = new Vector3[2] { tip, tip + new Vector3(0, arrowLength, 0) };
			Vector3[] dvZCone = new Vector3[2] { tip, tip + new Vector3(0, 0, arrowLength) };

			arrowX = this.m_rd.MakeLineDrawData3D(dvXCone, true, arrowWidth, global::ElvaRo.RenderingDefinitions.LineOptimization.Normal, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, m_view3D.m_orientationArrowsOptions.m_colorArrowX, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
			arrowY = this.m_rd.MakeLineDrawData3D(dvYCone, true, arrowWidth, global::ElvaRo.RenderingDefinitions.LineOptimization.Normal, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, m_view3D.m_orientationArrowsOptions.m_colorArrowY, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
			arrowZ = this.m_rd.MakeLineDrawData3D(dvZCone, true, arrowWidth, global::ElvaRo.RenderingDefinitions.LineOptimization.Normal, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, m_view3D.m_orientationArrowsOptions.m_colorArrowZ, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
			#endregion
			#region Arrowheads
			// The rotations turn +Y onto +X and onto +Z, so the cone shape that Y uses unrotated
			// points along each axis. Each head sits at the shaft end, with a radius parameter of
			// three shaft widths and a height of one fifth of the arrow length.
			SharpDX.Matrix XT = SharpDX.Matrix.RotationZ(-(float)Math.PI / 2) * SharpDX.Matrix.Translation(dvXCone[1]);
			headX = this.m_rd.MakeConeDrawData3D(arrowWidth * 3, arrowLength / 5.0F, 20, XT, m_view3D.m_orientationArrowsOptions.m_colorArrowX);
			SharpDX.Matrix YT = SharpDX.Matrix.Translation(dvYCone[1]);
			headY = this.m_rd.MakeConeDrawData3D(arrowWidth * 3, arrowLength / 5.0F, 20, YT, m_view3D.m_orientationArrowsOptions.m_colorArrowY);
			SharpDX.Matrix ZT = SharpDX.Matrix.RotationX((float)Math.PI / 2) * SharpDX.Matrix.Translation(dvZCone[1]);
			headZ = this.m_rd.MakeConeDrawData3D(arrowWidth * 3, arrowLength / 5.0F, 20, ZT, m_view3D.m_orientationArrowsOptions.m_colorArrowZ);
			#endregion

			this.m_rd.DrawWith3DDrawData(arrowX);
			this.m_rd.DrawWith3DDrawData(arrowY);
			this.m_rd.DrawWith3DDrawData(arrowZ);

			this.m_rd.DrawWith3DDrawData(headX);
			this.m_rd.DrawWith3DDrawData(headY);
			this.m_rd.DrawWith3DDrawData(headZ);

			// The shafts and heads are built anew on each call, so they are disposed right after
			// drawing.
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref arrowX);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref arrowY);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref arrowZ);

			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref headX);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref headY);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref headZ);

			// Lights are disabled after the arrows so later drawing starts without them.
			this.m_rd.DisableLights();
			#endregion

			#region Restore Camera matrices
			// The saved projection transform and the saved rbmls go back in place.
			this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, orientBak);
			m_view3D.m_camera.rbmls = projBak;
			#endregion

			this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, false);
		}

		/// <summary>
		/// Renders PLD's associated with Series
		/// </summary>
		private void RenderPointLineDrawModes()
		{
			if (m_view3D == null)
				return;
			// The zoom box is drawn only when a box style is chosen and its draw data exists.
			// Lighting, camera transforms, an identity world transform, specular light and no
			// culling are set just for it.
			if (m_view3D.m_eZoomBoxStyle != global::ElvaRo.RenderingDefinitions.ZoomBoxStyle.None)
			{

				if (m_view3D.m_ddZoomBox != null)
				{
					RDLight3DList lightList = CreateLightList(m_view3D);
					this.m_rd.SetLighting(lightList, m_view3D.m_camera.cameraLocation);

					this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
					this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
					this.m_rd.SetTransform(global::ElvaRo.RenderingDefinitions.TransformState.World, SharpDX.Matrix.Identity);

					this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
					this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
					ElvaRo.RenderingEngine.RenderingEngineBase.Material flhVertexBinaryDefLayer = default(ElvaRo.RenderingEngine.RenderingEngineBase.Material);
					flhVertexBinaryDefLayer.m_diffuseColor = m_view3D.m_zoomPanOptions.m_colorZoomBox;
					this.m_rd.SetMaterial(flhVertexBinaryDefLayer);

					// A fully transparent zoom box colour skips the fill, while the edge is always
					// drawn.
					if (m_view3D.m_zoomPanOptions.m_colorZoomBox.A > 0)
					{
						this.m_rd.DrawWith3DDrawData(m_view3D.m_ddZoomBox);
					}

					this.m_rd.DrawWith3DDrawData(m_view3D.m_ddZoomBoxEdge);

					// Afterwards specular light, ambient colour, default material, lights and
					// counterclockwise culling are reset for later passes.
					this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);

					this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.Ambient, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());

					this.m_rd.SetMaterial(m_view3D.m_materialDefault);
					this.m_rd.DisableLights();
					this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
				}
			}
		}

		private void RenderDirectionLine(ElvaRo.RenderingDefinitions.ColorRD color, Vector3 direction)
		{
			// The line runs from the origin to direction times half the view width. Width 200 with
			// direction (1, 0, 0) ends at (100, 0, 0); the same vertex pair appears three times in
			// the array.
			float fLength = (float)(m_view3D.m_dimensions.m_dWidth / 2.0);


			Vector3[] vertices = new Vector3[6];
			vertices[0] = new Vector3(0F, 0F, 0F);
			vertices[1] = (Vector3)(direction * fLength);
			vertices[2] = new Vector3(0F, 0F, 0F);
			vertices[3] = (Vector3)(direction * fLength);
			vertices[4] = new Vector3(0F, 0F, 0F);
			vertices[5] = (Vector3)(direction * fLength);

			global::ElvaRo.RenderingEngine.DrawData lineRenderable = m_rd.MakeLineDrawData3D(vertices, true, 1.0f, global::ElvaRo.RenderingDefinitions.LineOptimization.Hairline, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, color, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);

			this.m_rd.DrawWithDrawData(lineRenderable);
			// The line draw data is created per call and disposed right after drawing.
			global::ElvaRo.RenderingEngine.DrawData.Dispose(lineRenderable);
		}
		#endregion 3D Render
	}
	#endregion Classes and Interfaces
}

/*
 * Produces the per-frame pieces of the 3D chart drawing: minor tick positions for an axis, a pick
 * ray from a screen point, depth-ordered visible walls, and the draw passes for walls, grids,
 * volume models and 3D series. Drawing goes through m_rd. Transforms, lighting, culling, the
 * current effect and blending are set before each draw and set back afterwards, so the next pass
 * starts from known settings. Several fields are shared across calls: m_oldView and
 * m_oldProjection remember the last camera matrices used for volume models, and lmtcr is only ever
 * OR-ed toward true here. Palette steps reach the shader as effect parameters indexed by step
 * number.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using RDLight3DList = ElvaRo.WPF.BindableCharting.RDLight3DList;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
	{
        /// <summary>
        /// Builds minor tick positions between each pair of neighbouring major values, plus up to
        /// m_iMinorDivCount extra ticks below the first major and above the last one, kept only
        /// within m_dMinimum..m_dMaximum. Null input, fewer than two majors or a division count of
        /// zero all give an empty array.
        /// </summary>
        private double[] CreateMinorTickValues( double[] majorValues, Axis3DBase axis)
		{
			if (majorValues == null)
			{
				return new double[0];
			}
			int count = majorValues.Length;
			if (count < 2)
			{
				return new double[0];
			}

			// The worst case is m_iMinorDivCount slots per major interval plus the same count at
			// each outer end, so the writes below cannot pass the end. Example: 3 majors and 5
			// divisions give 2*5+10 = 20 slots.
			int capacity = (count - 1) * axis.m_iMinorDivCount+2*axis.m_iMinorDivCount;
			double[] values = new double[capacity];
			int index = 0;
			double value;
			double step = 0.0;
			double start;
			int firstDivision = 0;
			// With visible major ticks, division 0 of each interval, which lies on a major value,
			// is skipped so no minor tick lands on a major one.
			if (axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
			{
				firstDivision = 1;
			}
			for (int i = 0; i < count - 1; i++)
			{
				start = majorValues[i];
				// Interval example: majors 0, 10, 20 with 5 divisions give step 2 and, with
				// visible major ticks, minors 2, 4, 6, 8, 12, 14, 16, 18.
				step = (majorValues[i + 1] - start) / axis.m_iMinorDivCount;
				for (int j = firstDivision; j < axis.m_iMinorDivCount; j++)
				{
					value = start + j * step;
					values[index] = value;
					index++;
				}
			}
			// Below the first major, a linear axis reuses the first interval's spacing, while a
			// logarithmic one uses majorValues[0] divided by the division count; e.g. first major
			// 10 with 5 divisions gives step 2.
			if (axis.m_scaleType == ScaleType.Logarithmic)
			{
				step = majorValues[0] / axis.m_iMinorDivCount;
			}
			else
			{
				step = (majorValues[1] - majorValues[0]) / axis.m_iMinorDivCount;
			}
			for (int i=0; i<axis.m_iMinorDivCount; i++ )
			{
				// This loop starts one step below the first major whatever firstDivision is, so
				// the 0..20 example yields -2, -4, -6, -8, -10, and the log example yields 8, 6,
				// 4, 2, 0, each kept only if at least m_dMinimum.
				value = majorValues[0] - step-i*step;
				if (value >= axis.m_dMinimum)
				{
					values[index] = value;
					index++;
				}
			}
			// Above the last major a logarithmic axis uses the last major times m_dLogBase over
			// the division count; e.g. 100 with base 10 and 5 divisions gives step 200, so
			// candidates 300, 500, 700, 900 when firstDivision is 1.
			if (axis.m_scaleType == ScaleType.Logarithmic)
			{
				step = majorValues[count - 1] * axis.m_dLogBase / axis.m_iMinorDivCount;
			}
			else
			{
				step = (majorValues[count - 1] - majorValues[count - 2]) / axis.m_iMinorDivCount;
			}

			// Here i starts at firstDivision, so with hidden major ticks the last major value
			// itself is also emitted; in the linear example the candidates are 22, 24, 26, 28,
			// each kept only if at most m_dMaximum.
			for (int i = firstDivision; i < axis.m_iMinorDivCount; i++)
			{
				value = majorValues[count - 1] + i*step;
				if (value <= axis.m_dMaximum)
				{
					values[index] = value;
					index++;
				}
			}
			// index never exceeds capacity, so this always trims the array to exactly the ticks
			// written.
			if (index < capacity*2)
			{
				Array.Resize(ref values, index);
			}
			return values;
		}

		/// <summary>
		/// Turns a point in the plot area into a world-space ray that starts at the camera and
		/// passes through that point.
		/// </summary>
		internal SharpDX.Ray CreatePickRay( SharpDX.Vector2 screenPoint,  SharpDX.Matrix view,  SharpDX.Matrix projection)
		{
			// The usable size is lmtct and lmtcs reduced by lmtkp, lmtkr and lmtkq, lmtks;
			// screenPoint must be measured in the same area, because it is divided by these sizes.
			float width = lmtct - lmtkp - lmtkr;
			float height = lmtcs - lmtkq - lmtks;
			float scaleX = projection[0, 0];
			float scaleY = projection[1, 1];
			// Maps the point to normalized device coordinates in -1..1, with Y flipped because
			// screen Y grows downward. It then divides by the projection's scale terms to get a
			// view-space direction at depth 1. For example, the centre of the area gives x = y =
			// 0, the view's forward axis.
			float x = (2f * screenPoint.X / width - 1f) / scaleX;
			float y = (-2f * screenPoint.Y / height + 1f) / scaleY;

            SharpDX.Vector3 origin;
            origin = default(SharpDX.Vector3);
            SharpDX.Vector3 direction;
            direction = default(SharpDX.Vector3);

            SharpDX.Vector3 point = new SharpDX.Vector3(0f, 0f, 0f);
			SharpDX.Vector3 point2 = new SharpDX.Vector3(x, y, 1f);
			// The inverted view matrix takes view space to world space, so the view-space origin
			// becomes the camera position. TransformNormal turns the direction without the
			// translation part, and the result is then normalized to unit length.
			SharpDX.Matrix m = SharpDX.Matrix.Invert(view);
			SharpDX.Vector3.TransformCoordinate(ref point, ref m, out origin);
			direction = SharpDX.Vector3.TransformNormal(point2, m);
			direction.Normalize();
			return new SharpDX.Ray(origin, direction);
		}

		/// <summary>
		/// Stores a distance value in m_fDeletionConstant for every wall, hidden ones included. It
		/// then filters the walls with WallHideTest and returns the rest ordered by that value,
		/// largest first.
		/// </summary>
		private List<WallBase> GetVisibleWallsSorted( List<WallBase> walls, float reserved)
		{
			// One camera position feeds both the distance calculation and the hide test, so both
			// reflect the same camera state.
			SharpDX.Vector3 np = m_view3D.m_camera.relativeViewPos;
			foreach (WallBase wallBase in walls)
			{
				m_rd.CalculateWallDistance(wallBase.m_drWallMesh, ref np, ref wallBase.m_fDeletionConstant);
			}
			List<WallBase> list = new List<WallBase>();
			foreach (WallBase wallBase2 in walls)
			{
				// Walls for which WallHideTest returns true for the camera position are left out.
				if (!wallBase2.WallHideTest(np))
				{
					list.Add(wallBase2);
				}
			}
			// List.Sort is not stable, so walls with equal values may come out in any relative
			// order.
			Comparison<WallBase> comparison = CompareWallDistance;
			list.Sort(comparison);
			return list;
		}

		/// <summary>
		/// Gives descending order of m_fDeletionConstant, so values 3, 7, 5 come out as 7, 5, 3.
		/// </summary>
		private static int CompareWallDistance( WallBase first,  WallBase second)
		{
			if (first.m_fDeletionConstant > second.m_fDeletionConstant)
			{
				return -1;
			}
			if (first.m_fDeletionConstant == second.m_fDeletionConstant)
			{
				return 0;
			}
			return 1;
		}


		/// <summary>
		/// Works in two passes. The first prepares each visible model, reparenting it to m_view3D
		/// and rebuilding it when needed, and counts the models that end up with a shader. The
		/// second draws them. With no such model, nothing is set on m_rd.
		/// </summary>
		private void RenderVolumeModels()
		{
			List<VolumeModel> list = m_view3D.GetAllVolumeModels();
			int modelCount = 0;
			bool rebuilt = false;
			foreach (VolumeModel volumeModel in list)
			{
				if (volumeModel.m_bVisible)
				{
					// In ShaderApproximation mode, or once lmtcr is set, the volume is disposed on
					// every call before the rebuild check.
					if (volumeModel.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation || lmtcr)
					{
						volumeModel.DisposeVolume();
					}
					if (volumeModel.m_Parent != m_view3D)
					{
						volumeModel.ChangeParentChartNode(m_view3D);
					}
					// A model is rebuilt when m_modelMatrixOutOfDate is set or m_shader is null, and any rebuild
					// forces viewChanged below.
					if (volumeModel.m_modelMatrixOutOfDate || volumeModel.m_shader == null)
					{
						rebuilt = true;
						volumeModel.HandleImageData();
					}
					if (volumeModel.m_shader != null)
					{
						modelCount++;
					}
				}
			}
			if (modelCount > 0)
			{
				// A rebuilt model, or any change of view or projection since the last drawn frame,
				// tells DrawVolume that the view changed.
				bool viewChanged = rebuilt;
				m_rd.SetLighting(CreateRELightsList(m_view3D), m_view3D.m_camera.relativeViewPos);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
				// m_oldView and m_oldProjection persist between calls, so this detects camera
				// movement across frames; they are updated only when models are drawn.
				if (m_view3D.m_camera.matView != m_oldView || m_view3D.m_camera.matProjection != m_oldProjection)
				{
					m_oldView = m_view3D.m_camera.matView;
					m_oldProjection = m_view3D.m_camera.matProjection;
					viewChanged = true;
				}
				foreach (VolumeModel volumeModel2 in list)
				{
					if (volumeModel2.Visible && volumeModel2.m_shader != null)
					{
						// The OIT flag follows each model's own mode, while lmtcr latches to true
						// once any drawn model uses ShaderApproximation; nothing here sets it back
						// to false.
						bool rfyfg = volumeModel2.m_shader.m_bUseOITRendering = (volumeModel2.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation);
						lmtcr |= rfyfg;
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, volumeModel2.m_modelMatrix);
						m_rd.DrawVolume(volumeModel2.m_shader, viewChanged);
					}
				}
				// Restores the identity world matrix so later draws are not placed with the last
				// model's matrix.
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
			}
		}

		/// <summary>
		/// Draws one wall's mesh with its material. It first attaches the wall to m_view3D if it
		/// has no parent and rebuilds its resources when flagged; invisible walls are skipped
		/// entirely.
		/// </summary>
		private void RenderWall( WallBase wall)
		{
			if (wall.m_bVisible)
			{
				if (wall.m_Parent == null)
				{
					wall.ChangeParentChartNode(m_view3D);
				}
				if (wall.m_bRecalculateRequired)
				{
					wall.Resources_Rebuild();
				}
				m_rd.SetMaterial(wall.m_material.m_3DMaterial);
				m_rd.DrawWith3DDrawData(wall.m_drWallMesh);
			}
		}

		/// <summary>
		/// Applies the same parent and rebuild steps as RenderWall, then draws whichever grid
		/// meshes exist; a null mesh is skipped.
		/// </summary>
		private void RenderWallGrid( WallBase wall)
		{
			if (!wall.m_bVisible)
			{
				return;
			}
			if (wall.m_Parent == null)
			{
				wall.ChangeParentChartNode(m_view3D);
			}
			if (wall.m_bRecalculateRequired)
			{
				wall.Resources_Rebuild();
			}
			if (wall.m_drWallXMinorGrid != null)
			{
				m_rd.DrawWith3DDrawData(wall.m_drWallXMinorGrid);
			}
			if (wall.m_drWallYMinorGrid != null)
			{
				m_rd.DrawWith3DDrawData(wall.m_drWallYMinorGrid);
			}
			// Major grids are drawn after both minor grids.
			if (wall.m_drWallXMajorGrid != null)
			{
				m_rd.DrawWith3DDrawData(wall.m_drWallXMajorGrid);
			}
			if (wall.m_drWallYMajorGrid != null)
			{
				m_rd.DrawWith3DDrawData(wall.m_drWallYMajorGrid);
			}
		}

		/// <summary>
		/// Copies a palette's sorted, scaled steps into effect parameters whose names join a
		/// prefix, the step index and a suffix, then sets the step count and commits. A null
		/// palette leaves the effect untouched.
		/// </summary>
		private void SetPaletteShaderParameters( ValueRangePalette palette)
		{
			if (palette == null)
			{
				return;
			}
			int stepCount = 0;
			// The sorted list is refreshed only when its count differs from m_listSteps, with a
			// null m_listSteps counting as zero; changed values with an equal count do not trigger
			// a refresh here.
			if (palette.m_listSortedScaledPaletteSteps.Count != ((palette.m_listSteps != null) ? palette.m_listSteps.Count : 0))
			{
				palette.UpdateStepsActual();
			}
			int count = palette.m_listSortedScaledPaletteSteps.Count;
            
			for (int i = 0; i < count; i++)
			{
				// Each step passes its upper bound as a float and its colour as RawColor4; e.g.
				// three steps fill indices 0, 1, 2 and the count parameter becomes 3.
				m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83716) + i.ToString() + global::gtbbp.ljpln(83809), (float)palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
				m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(83815) + i.ToString() + global::gtbbp.ljpln(83809), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(palette.m_listSortedScaledPaletteSteps[i].m_colorRD));
				stepCount++;
			}
			m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83805), stepCount);
			m_rd.CurrentEffectCommitChanges();
		}

		/// <summary>
		/// Sets wireframe palette parameters only for waterfall, surface grid and surface mesh
		/// series whose wireframe style is a paletted-by-Y or paletted-by-value kind. Every other
		/// series type or style sets nothing. No commit call is made here.
		/// </summary>
		private void SetWireframePaletteShaderParameters( SurfaceSeries3DBase series)
		{
			int stepCount = 0;
			bool paletted = false;
			if ( series is WaterfallSeries3D)
			{
				WaterfallWireframeType wireframeStyle = ((WaterfallSeries3D)series).m_wireframeStyle;
				if (wireframeStyle == WaterfallWireframeType.WireframePalettedByY || wireframeStyle == WaterfallWireframeType.WireframePalettedByValue)
				{
					paletted = true;
				}
			}
			else if ( series is SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D wireframeType = ((SurfaceGridSeries3D)series).m_wireframeType;
				if (wireframeType == SurfaceWireframeType3D.DotsPalettedByY || wireframeType == SurfaceWireframeType3D.WireframePalettedByY || wireframeType == SurfaceWireframeType3D.DotsPalettedByValue || wireframeType == SurfaceWireframeType3D.WireframePalettedByValue)
				{
					paletted = true;
				}
			}
			else if ( series is SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D wireframeType2 = ((SurfaceMeshSeries3D)series).m_wireframeType;
				if (wireframeType2 == SurfaceWireframeType3D.DotsPalettedByY || wireframeType2 == SurfaceWireframeType3D.WireframePalettedByY || wireframeType2 == SurfaceWireframeType3D.DotsPalettedByValue || wireframeType2 == SurfaceWireframeType3D.WireframePalettedByValue)
				{
					paletted = true;
				}
			}
			if (paletted)
			{
				int count = series.m_palette.m_listSortedScaledPaletteSteps.Count;
				for (int i = 0; i < count; i++)
				{
					m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83642) + i.ToString() + global::gtbbp.ljpln(83607), (float)series.m_palette.m_listSortedScaledPaletteSteps[i].m_dMaxValue);
					m_rd.CurrentEffectSetValue<SharpDX.Mathematics.Interop.RawColor4>(global::gtbbp.ljpln(83605) + i.ToString() + global::gtbbp.ljpln(83607), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_palette.m_listSortedScaledPaletteSteps[i].m_colorRD));
					stepCount++;
				}
				m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83699), stepCount);
			}
		}

		/// <summary>
		/// Draws every 3D series in turn, then all bar series as one group, and collects the text
		/// items that the series renderers return into renderItems. After each series, clip planes,
		/// depth testing and the shader switch are set back, so one series' state does not carry
		/// into the next.
		/// </summary>
		private void RenderSeries3D(out List<BatchTextDrawItem> renderItems,  int effectFlag0,  int effectFlag1,  int effectFlag2)
		{
			List<SeriesBase3D> list = m_view3D.GetAll3DSeries();
			renderItems = new List<BatchTextDrawItem>();
			RDLight3DList lights = CreateRELightsList(m_view3D);
			m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);

            List<BarSeries3D> list2;
            foreach (SeriesBase3D series3DBase in list)
            {
                series3DBase.ChangeParentChartNode(m_view3D);
                m_rd.SetLighting(lights, m_view3D.m_camera.relativeViewPos);
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
                if (series3DBase is PointLineSeries3D)
                {
                    ApplySectionClipPlanes3D(series3DBase);
                    m_rd.CurrentEffectSet(null);
                    // When lmtji is set, culling is off while point-line series draw and is set to
                    // counterclockwise afterwards.
                    if (lmtji)
                    {
                        m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
                    }
                    m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                    SetShaderSwitch(false);
                    List<BatchTextDrawItem> list3 = new List<BatchTextDrawItem>();
                    RenderPointLineSeries3D(series3DBase as PointLineSeries3D, out list3, effectFlag0, effectFlag1, effectFlag2);
                    renderItems.AddRange(list3);
                    if (lmtji)
                    {
                        m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                    }
                }
                else if (series3DBase is SurfaceSeries3DBase)
                {
                    // The effect is loaded and its constants set only when none is loaded, so an
                    // effect that is already loaded keeps the technique and constants it was given
                    // earlier.
                    if (!m_rd.CurrentEffectLoaded())
                    {
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BasicEffect, new int[] { effectFlag0, effectFlag1, effectFlag2, 0 }));
                        if (m_rd.CurrentEffectLoaded())
                        {
                            m_rd.CurrentEffectSetTechnique(global::gtbbp.ljpln(83688));
                            m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83668), m_view3D.m_camera.matViewProjection);
                            m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83656), m_view3D.m_camera.relativeViewPos);
                            m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83508), 0);
                            // These offsets are negative half sizes of the view, e.g. a width of
                            // 100 gives -50; lmtji is passed as 1 or 0.
                            m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83488), (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
                            m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83493), (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
                            m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83502), (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));
                            m_rd.CurrentEffectSetValue(global::gtbbp.ljpln(83475), lmtji ? 1 : 0);
                            m_rd.CurrentEffectCommitChanges();
                            SetShaderLights(m_view3D);
                        }
                    }
                    List<BatchTextDrawItem> list4 = new List<BatchTextDrawItem>();
                    m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
                    // If loading failed, a message is reported and lighting, view and projection
                    // are set on m_rd directly, and the surface is still drawn.
                    if (!m_rd.CurrentEffectLoaded())
                    {
                        ReportChartMessage( MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this, global::gtbbp.ljpln(83486), "", false, null);
                        m_rd.SetLighting(lights, m_view3D.m_camera.relativeViewPos);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                    }
                    SurfaceSeries3DBase surfaceSeries = series3DBase as SurfaceSeries3DBase;
                    if (surfaceSeries.m_bDisableZTest)
                    {
                        m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                    else
                    {
                        m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                    SetShaderSwitch(surfaceSeries.m_bSuppressLighting);
                    RenderSurfaceSeries3D(surfaceSeries, out list4);
                    // Surface series draw with culling off, and culling then returns to
                    // counterclockwise whatever lmtji is.
                    m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                    renderItems.AddRange(list4);
                }
                ApplyDefaultClipPlanes3D();
                m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                SetShaderSwitch(false);
            }
            // Bar series are all laid out before any of them is drawn, with culling off during
            // this pass when lmtji is set.
            list2 = m_view3D.GetAllBarSeries3D();
            if (list2.Count > 0)
            {
                if (lmtji)
                {
                    m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
                }
                LayoutBarSeries3D(list2);
                RenderBarSeries3D(list2);
                if (lmtji)
                {
                    m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                }
            }
        }

		/// <summary>
		/// Prepares the full lmtct by lmtcs area without OIT and sets standard alpha blending:
		/// colour is source times source alpha plus destination times one minus source alpha.
		/// </summary>
		private void ResetRenderStates()
		{

			m_rd.PrepareRenderWithBlendOIT(new ElvaRo.RenderingDefinitions.RectangleRD( 0f,  0f, lmtct, lmtcs ),false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SeparateAlphaBlendEnable, false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperation, ElvaRo.RenderingDefinitions.BlendOperation.Add);
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOperation>(ElvaRo.RenderingDefinitions.RenderState.BlendOperationAlpha, ElvaRo.RenderingDefinitions.BlendOperation.Add);
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlend, ElvaRo.RenderingDefinitions.BlendOption.SourceAlpha);
			// For the alpha channel the factors are One for the source and InverseSourceAlpha for
			// the destination, combined with Add.
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.SourceBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.One);
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlendAlpha, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
			m_rd.SetRenderState<ElvaRo.RenderingDefinitions.BlendOption>(ElvaRo.RenderingDefinitions.RenderState.DestinationBlend, ElvaRo.RenderingDefinitions.BlendOption.InverseSourceAlpha);
		}

		/// <summary>
		/// Prepares the full-area target with OIT on only for ShaderApproximation items; because
		/// lmtcr is OR-ed, it stays true after the first such item.
		/// </summary>
		private void SetTransparencyRenderTarget( TransparencyRenderItem item)
		{
			ElvaRo.RenderingDefinitions.RectangleRD rectangle = new ElvaRo.RenderingDefinitions.RectangleRD(0f, 0f, lmtct, lmtcs);
			bool shaderApproximation = item.m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
            m_rd.PrepareRenderWithBlendOIT(rectangle, shaderApproximation);
			lmtcr |= shaderApproximation;
		}
    }
}

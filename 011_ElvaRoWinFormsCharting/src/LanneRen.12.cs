/*
 * Rendering helpers for the 3D chart control: they compute minor tick positions for a 3D axis,
 * turn a screen point into a world-space ray for picking, order walls back to front, and send
 * volume models, walls, 3D series, bar figures and palette levels to m_rd. Camera matrices come
 * from m_view3D, and m_oldView and m_oldProjection cache the last matrices sent so volume redraws
 * can be skipped. RenderSeries3D switches depth, lighting and MSAA variants for each series and
 * restores the defaults after it, so each series starts from the same state. oapig selects MSAA
 * variants, and SetRenderTargetForNode ORs the transparency-approximation flag into oapcg.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security;
using System.Resources;

using ElvaRo.WinForms.Common;
using ElvaRo.RenderingEngine.ShaderEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Serialization;
using ElvaRo.WinForms.Charting.SignalTool;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Controller;
using ElvaRo.WinForms.Charting.Views.View2D;
using ElvaRo.WinForms.Charting;
using Microsoft.Win32;
using Vector3 = SharpDX.Vector3;
using ElvaRo.RenderingEngine.DirectX;
using SharpDX;
using Matrix = SharpDX.Matrix;

namespace ElvaRo.WinForms.Charting
{
	#region LanneRen class

	/// <summary>
	/// Base class of <see cref="LanneRen"/> user control.
	/// </summary>
	public sealed partial class LanneRen: UserControl, IChartNode, IChartNodeInt
	{
		#region ====  Rendering (private) ====
		private Double[] MinorDivisionTicks(Double[] ticks, Axis3DBase pAxis)
		{
			// Make sure there are two or more ticks
			if (ticks == null)
			{
				// A null array gives an empty result rather than an exception.
				return new Double[0];
			}
			int iMajorTickCount = ticks.Length;
			if (iMajorTickCount < 2)
			{
				// One major tick gives no interval to subdivide, so the result is empty.
				return new Double[0];
			}

            // Minor ticks on both sides and also one additional major div on each
            // side is being calculated, in case if they will be needed later 
			// to do negative "drawing" of labels
			Int32 iMinorTickCount = (iMajorTickCount-1) * pAxis.m_iMinorDivCount + 2 * pAxis.m_iMinorDivCount; 
			// The capacity is an upper bound on what the three loops write. For example, 3 major
			// ticks with 5 divisions give 2*5 + 2*5 = 20 slots.
			Double[] minorTicks = new Double[iMinorTickCount];


			Int32 iMinorTick = 0;
			Double value;
			Double deltaTick = 0;
			Double tickCurrent;

			int iHideFirstMinorTick = 0;
			// When major ticks are drawn, j starts at 1, so the minor tick that would sit on a
			// major tick is skipped. For ticks 0 and 10 with 5 divisions, this gives 2,4,6,8
			// instead of 0,2,4,6,8.
			if( (pAxis.m_majorTickStyle != null) && pAxis.m_majorTickStyle.m_bVisible )
				iHideFirstMinorTick = 1;

			// Inner minor ticks
			for (int i = 0; i < iMajorTickCount - 1; i++)
			{
				tickCurrent = ticks[i];
				deltaTick = (ticks[i+1]-tickCurrent) / pAxis.m_iMinorDivCount;
				for (int j = iHideFirstMinorTick; j < pAxis.m_iMinorDivCount; j++)
				{
					value = tickCurrent + j * deltaTick;
					minorTicks[iMinorTick] = value;
					iMinorTick++;
				}
			}

            // Beginning minor ticks
			// If scale is logarithmic we need a separate calculation to define the
			// delta between minor ticks after the first major tick.
			if (pAxis.m_scaleType == ScaleType.Logarithmic)
			{
				// On a logarithmic axis the step below the first major tick is a fraction of that
				// tick's value, not of the first interval.
				deltaTick = (ticks[0]) / pAxis.m_iMinorDivCount;
			}
			else
			{
				deltaTick = (ticks[1] - ticks[0]) / pAxis.m_iMinorDivCount;
			}

			// Left gap not increased
			for (int j = 0; j < pAxis.m_iMinorDivCount; j++)
			{
				// This walks downward from one step below ticks[0], so these values are appended
				// in descending order after the inner ticks and the result is not sorted. With
				// ticks[0]=0, step 2 and minimum -5, only -2 and -4 are kept.
				value = ticks[0] - deltaTick - j * deltaTick;
				if( value >= pAxis.m_dMinimum ) 
				{
					minorTicks[iMinorTick] = value;
					iMinorTick++;
				}
			}

            // Ending minor ticks
			// If scale is logarithmic we need a separate calculation to define the
			// delta between minor ticks after the first major tick.
			if (pAxis.m_scaleType == ScaleType.Logarithmic)
			{
				// On a logarithmic axis the step is the last major tick times the log base,
				// divided by the division count.
				deltaTick = ( ticks[iMajorTickCount-1] * pAxis.m_dLogBase) / pAxis.m_iMinorDivCount;
			}
			else
			{
				deltaTick = (ticks[iMajorTickCount-1] - ticks[iMajorTickCount-2]) / pAxis.m_iMinorDivCount;
			}

			// Right gap not increased
			for (int j = iHideFirstMinorTick; j < pAxis.m_iMinorDivCount; j++)
			{
				// When major ticks are hidden, j=0 writes the last major tick itself. Values above
				// m_dMaximum are dropped.
				value = ticks[iMajorTickCount-1] + j * deltaTick;
				if (value <= pAxis.m_dMaximum) 
				{
					minorTicks[iMinorTick] = value;
					iMinorTick++;
				}
			}

			// The count written never exceeds the capacity, so the array is trimmed to exactly the
			// ticks that were kept.
			if(iMinorTick < iMinorTickCount*2) // cut unused space
				Array.Resize(ref minorTicks, iMinorTick);

			return minorTicks;
		}

		internal Ray ConvertScreenCoordinatesRayToWorld(SharpDX.Vector2 screenPoint, Matrix cameraTransform, Matrix projectionMatrix)
		{
			// The screen X and Y are measured against these reduced width and height values.
			float relativeTo0_2_windowWidth = (oapci - oapjn - oapjp);
			float relativeTo0_2_windowHeight = (oapch - oapjo - oapjq);

			float tang_x_mult = projectionMatrix[0, 0];
			float tang_y_mult = projectionMatrix[1, 1];

			// X is mapped to -1..1 and Y is flipped so that up is positive. Each is then divided
			// by the projection's scale terms, which gives a view-space direction at depth 1. A
			// point at half the width gives 0, the view centre.
			var normalizedX = ((2 * screenPoint.X / relativeTo0_2_windowWidth) - 1) / tang_x_mult;
			var normalizedY = ((-2 * screenPoint.Y / relativeTo0_2_windowHeight) + 1) / tang_y_mult;

			Vector3 nearPoint;
			Vector3 farPoint;

			nearPoint = new Vector3();
			farPoint = new Vector3();
			Vector3 cameraPoint = new Vector3(0, 0, 0);

			Vector3 screenPoint4 = new Vector3(normalizedX, normalizedY, 1);
			Matrix inverseTransformatrix = Matrix.Invert(cameraTransform);
			// The ray origin is the view-space origin, the camera, moved into world space by the
			// inverted cameraTransform. It is not a point on the near plane.
			Vector3.TransformCoordinate(ref cameraPoint, ref inverseTransformatrix, out nearPoint);
			// TransformNormal ignores translation, so only the direction is rotated into world
			// space before it is normalized.
			farPoint = Vector3.TransformNormal(screenPoint4, inverseTransformatrix);
			farPoint.Normalize();
			return new Ray(nearPoint, farPoint);
		}



		private List<WallBase> SortWalls(List<WallBase> m_listWalls, float nearPlane)
		{
			// A distance is written into every wall's m_fCameraDistance, including walls that are
			// culled below.
			Vector3 cameraPosition = m_view3D.m_camera.m_vecPosition;
			foreach (WallBase w in m_listWalls)
				m_rd.ComputeMeshDistance(w.m_pMesh, ref cameraPosition, ref w.m_fCameraDistance);

			List<WallBase> listWalls = new List<WallBase>();
			foreach (WallBase w in m_listWalls)
			{
				// Only walls whose back is not culled from the camera position are kept for
				// sorting.
				if (w.CullByWorldPosBack(cameraPosition) == false)
					listWalls.Add(w);
			}
			Comparison<WallBase> comparison = new Comparison<WallBase>(SortWallsCompare);
			// The sort puts the farthest wall first, so nearer walls are drawn over farther ones.
			// List.Sort is not stable, so walls at equal distance may swap order.
			listWalls.Sort(comparison);

			return listWalls;
		}
		private static int SortWallsCompare(WallBase a, WallBase b)
		{
			// The comparison is descending: with distances 5 and 3 it returns -1, so the wall at 5
			// comes first.
			if (a.m_fCameraDistance > b.m_fCameraDistance)
				return -1;
			if (a.m_fCameraDistance == b.m_fCameraDistance)
				return 0;

			return 1;
		}

		private void RenderVolumeModels()
		{
			List<VolumeModel> listVolumes = m_view3D.GetVolumeModels();
			int iVisibleVolumes = 0;
			bool recalculated = false;
			foreach (VolumeModel model in listVolumes)
			{
				if (model.m_bVisible)
				{
					// Handling mouse highlight...
					bool highlightMe = m_view3D.m_mouseHighlightState.m_highlightedObject == model && model.m_mouseHighlight != MouseHighlight.None;
					PointRGB originalColor = model.Darkness;
					if (highlightMe)
						model.Darkness = new PointRGB(originalColor.R - 0.1f, originalColor.G - 0.1f, originalColor.B - 0.1f);

					if (model.m_bModified || model.m_pAssemblyMatrix == null)
					{
						recalculated = true;
						if (model != null) model.SetOwnerView(m_view3D);
						model.CreateAssembly();
	
						// Handling mouse highlight...
						if (highlightMe)
						{
							// After the rebuild, the temporary darkened colour is disposed and the
							// original colour is put back.
							if (model.Darkness != null) model.Darkness.Dispose();
							model.Darkness = originalColor;
						}
					}
					// Only visible models that have an assembly count toward deciding whether
					// anything is drawn.
					if (model.m_pAssemblyMatrix != null)
						iVisibleVolumes++;
				}
			}

			if (iVisibleVolumes > 0)
			{
				// Meshes are marked for drawing if any model was rebuilt in the pass above.
				bool draw = recalculated;

				m_rd.SetCameraMatrices(CreateViewMatrices(m_view3D), m_view3D.m_camera.m_vecPosition);
				// View and projection are sent only when they differ from the cached copies. A
				// change in either also forces every mesh to draw.
				if (m_view3D.m_camera.m_matView != m_oldView || m_view3D.m_camera.m_matProjection != m_oldProjection) 
				{

					m_rd.SetMatrix(RenderingMatrices.View, m_view3D.m_camera.m_matView);
					m_rd.SetMatrix(RenderingMatrices.Projection, m_view3D.m_camera.m_matProjection);
					m_oldView = m_view3D.m_camera.m_matView;
					m_oldProjection = m_view3D.m_camera.m_matProjection;
					draw = true;
				}
				
			
				foreach (VolumeModel model in listVolumes)
				{
					if (!model.m_bVisible || model.m_pAssemblyMatrix == null)
						continue;
					m_rd.SetMatrix(RenderingMatrices.Model, model.m_mtxWorld);
					m_rd.RenderMesh(model.m_pAssemblyMatrix, draw);
				
				}
				// The model matrix is reset to identity so that later draws do not inherit the
				// last volume's world transform.
				m_rd.SetMatrix(RenderingMatrices.Model, m_mtxIdentity);
			}
		}

		private void RenderWallBack(WallBase wt)
		{
			if (wt.m_bVisible)
			{
				
				// Draw LightModel
				if (wt.m_pA3Model == null)
					wt.SetOwnerView(m_view3D);
				if (wt.m_bModified == true)
				{
					wt.RebuildModel();
				}
				// The back wall sets its material and then draws its main mesh. RenderWall does
				// not draw that mesh, only the overlay meshes.
				m_rd.SetMaterial(wt.m_material.MaterialImiation);
				
				m_rd.RenderMesh(wt.m_pMesh);
			}
		}

		private void RenderWall(WallBase wt)
		{
			if (wt.m_bVisible)
			{
			
				// Draw LightModel
				if (wt.m_pA3Model == null)
					wt.SetOwnerView(m_view3D);
				if (wt.m_bModified == true)
				{
					wt.RebuildModel();
				}

				// Overlay meshes are drawn in the fixed order B, D, A, C, and null meshes are
				// skipped.
				if (wt.m_pOverlayMeshB != null)
					m_rd.RenderMesh(wt.m_pOverlayMeshB);

				if (wt.m_pOverlayMeshD != null)
					m_rd.RenderMesh(wt.m_pOverlayMeshD);

				if (wt.m_pOverlayMeshA != null)
					m_rd.RenderMesh(wt.m_pOverlayMeshA);

				if (wt.m_pOverlayMeshC != null)
					m_rd.RenderMesh(wt.m_pOverlayMeshC);
				
			}
		}

		private void RenderValueRangePalette(ValueRangePalette vrp)
		{
			// Supply level values and level colors to shaders
			if (vrp == null)
				return;

			int iLevels = 0;

			// Verify 'm_listSteps' are in sync with 'Levels'
			if (vrp.m_listSortedSteps.Count != ((vrp.m_listSteps != null) ? vrp.m_listSteps.Count : 0))
			{
				vrp.UpdateSortedSteps();
			}

			int iCount = vrp.m_listSortedSteps.Count;
			for (int i = 0; i < iCount; i++)
			{
				// Each level i fills its own shader slots. Three steps, for example, fill
				// LevelValue0 to LevelValue2 and LevelColor0 to LevelColor2, and set Levels[0]=3.
				m_rd.ShaderSetVariable("LevelValue" + i.ToString() + "[0]", (float)vrp.m_listSortedSteps[i].m_dMaxValue);
				m_rd.ShaderSetVariable("LevelColor" + i.ToString() + "[0]", ColorUtils.ToRawColor4(vrp.m_listSortedSteps[i].m_color));
				iLevels++;
			}

			m_rd.ShaderSetVariable("Levels[0]", iLevels);
			m_rd.ShaderSetMatrixSingle();
		}

		private void RenderSeriesPaletteIfNeeded(SurfaceSeries3DBase series)
		{
			int iLevels = 0;

			// Check if palette is used
			bool isUsed = false;
			// The palette is pushed only for waterfall series with a paletted wireframe style, or
			// for grid and mesh surfaces with paletted dots or wireframe by Y or by value. Other
			// cases leave the shader level variables untouched.
			if (series is WaterfallSeries3D)
			{
				WaterfallWireframeType waterfallWireframe = ((WaterfallSeries3D)series).m_wireframeStyle;
				if (waterfallWireframe == WaterfallWireframeType.WireframePalettedByY
					|| waterfallWireframe == WaterfallWireframeType.WireframePalettedByValue)
					isUsed = true;
			}

			else if (series is SurfaceGridSeries3D)
			{
				SurfaceWireframeType3D surfaceWireframe =
					((SurfaceGridSeries3D)series).m_wireframeType;
				if (surfaceWireframe == SurfaceWireframeType3D.DotsPalettedByY
					|| surfaceWireframe == SurfaceWireframeType3D.WireframePalettedByY
					|| surfaceWireframe == SurfaceWireframeType3D.DotsPalettedByValue
					|| surfaceWireframe == SurfaceWireframeType3D.WireframePalettedByValue)
					isUsed = true;
			}
			else if (series is SurfaceMeshSeries3D)
			{
				SurfaceWireframeType3D surfaceWireframe =
					((SurfaceMeshSeries3D)series).m_wireframeType;
				if (surfaceWireframe == SurfaceWireframeType3D.DotsPalettedByY
					|| surfaceWireframe == SurfaceWireframeType3D.WireframePalettedByY
					|| surfaceWireframe == SurfaceWireframeType3D.DotsPalettedByValue
					|| surfaceWireframe == SurfaceWireframeType3D.WireframePalettedByValue)
					isUsed = true;
			}

			if (isUsed)
			{
				// Supply level values and level colors to shaders
				int iCount = series.m_palette.m_listSortedSteps.Count;
				for (int i = 0; i < iCount; i++)
				{
					m_rd.ShaderSetVariable("LevelValue" + i.ToString() + "[0]",
						(float)series.m_palette.m_listSortedSteps[i].m_dMaxValue);
					m_rd.ShaderSetVariable("LevelColor" + i.ToString() + "[0]",
						ColorUtils.ToRawColor4(series.m_palette.m_listSortedSteps[i].m_color));
					iLevels++;
				}

				m_rd.ShaderSetVariable("Levels[0]", iLevels);
			}
		}

		private void RenderSeries3D(out List<ChartPointRD> listPtsAll, int iOffsetWidth, int iOffsetHeight, int iExtent)
		{
			List<SeriesBase3D> l = m_view3D.GetAll3DSeries();
			listPtsAll = new List<ChartPointRD>();

			// The view matrices are built once and then passed to m_rd again for every series.
			var viewenperspective = CreateViewMatrices(m_view3D);
			m_rd.SetRenderState(RenderState.DepthStencil, DepthStencilState.DepthEnabled);
			m_rd.SetRenderState(RenderState.WrapModeU, WrapModeType.Clamp);
			List<BarSeries3D> listBarSeries;
			foreach (SeriesBase3D series3D in l)
			{
				// Set Series data to SeriesRenderer

				series3D.SetOwnerView(m_view3D);
				m_rd.SetCameraMatrices(viewenperspective, m_view3D.m_camera.m_vecPosition);
				m_rd.SetRenderState(RenderState.ShadeSmooth, true);
				
				if (series3D is PointLineSeries3D)
				{
					// The MSAA variant is used for point-line series only when oapig is set, and
					// it is returned to Default afterwards.
					if (oapig == true)
						m_rd.SetRenderState(RenderState.ResourceVariant, ShaderResourceVariantFlags.Msaa);


					m_rd.SetRenderState(RenderState.DepthStencil, DepthStencilState.DepthEnabled);
					SetLightingSuppressed(false);
	
					List<ChartPointRD> listPts = new List<ChartPointRD>();

					RenderPointLineSeries(series3D as PointLineSeries3D, out listPts, iOffsetWidth, iOffsetHeight, iExtent);

					// Add all chart points of the current series to the list,
					// so that the series data calculations do not need to be
					// repeated for example in the case of mouse hit-testing
					listPtsAll.AddRange(listPts);

					if (oapig == true)
						m_rd.SetRenderState(RenderState.ResourceVariant, ShaderResourceVariantFlags.Default);
					
				}
				else if (series3D is SurfaceSeries3DBase)
				{
					// If the shader is not working yet, it is initialized with the basic effect,
					// the offsets and the extent.
					if (!m_rd.ShaderIsWorking())
					{
						// Initialize the rendering with the common effect

						m_rd.InitRendering(m_rd.CreateEffect(EffectFlags.BasicEffect, 
							new int[4]{iOffsetWidth, iOffsetHeight, iExtent, 0}));

						// Turn off lighting
						if (m_rd.ShaderIsWorking())
						{
							m_rd.ShaderCallSingle("SetDeLight");
							m_rd.ShaderSetVariable("InvertedCameraDirection", m_view3D.m_camera.m_vecInvertedDirection);
							m_rd.ShaderSetVariable("CameraDirection", m_view3D.m_camera.m_vecPosition);
							m_rd.ShaderSetVariable("ModShadeSmooth", 0);
							// The offsets shift the scene by half of each dimension. For example,
							// a width of 100 gives a left-right offset of -50.
							m_rd.ShaderSetVariable("SceneLeftRightOffset", (float)(-m_view3D.m_dimensions.m_dWidth/2));
							m_rd.ShaderSetVariable("SceneBottomTopOffset", (float)(-m_view3D.m_dimensions.m_dHeight/2));
							m_rd.ShaderSetVariable("SceneFrontBackOffset", (float)(-m_view3D.m_dimensions.m_dDepth/2));
							m_rd.ShaderSetVariable("AntialiasingEnabled", oapig ? 1 : 0);
							m_rd.ShaderSetMatrixSingle();

							SetLightsToShader(m_view3D);
						}
					}

					List<ChartPointRD> listPtsDummy = new List<ChartPointRD>();

					// Surface series always use the MSAA variant, whatever oapig is set to.
					m_rd.SetRenderState(RenderState.ResourceVariant, ShaderResourceVariantFlags.Msaa);
					
					// Without working shaders the event is logged, and the view and projection
					// matrices are set directly so the surface still gets its camera transform.
					if(!m_rd.ShaderIsWorking())
					{
						// no DX11 shaders
						WriteToDevLog(MessageSeverity.Information, MessageType.ShaderModel3NotSupported, this, "qbuai", "", false, null);

						// Make sure we pass in-world transformation and perspective.
						m_rd.SetCameraMatrices(viewenperspective, m_view3D.m_camera.m_vecPosition);

						m_rd.SetMatrix(RenderingMatrices.View,  m_view3D.m_camera.m_matView);
						m_rd.SetMatrix(RenderingMatrices.Projection, m_view3D.m_camera.m_matProjection);
					}

					SurfaceSeries3DBase s = series3D as SurfaceSeries3DBase;
					// Surface series can turn off depth testing. The reset at the end of each
					// series turns it back on.
					if(s.m_bDisableZTest == true)
					{
						m_rd.SetRenderState(RenderState.DepthStencil, DepthStencilState.DepthDisabled);
					}
					else
					{
						m_rd.SetRenderState(RenderState.DepthStencil, DepthStencilState.DepthEnabled);
					}
					// The per-series lighting choice applies only to this surface and is cleared
					// again after the series.
					SetLightingSuppressed(s.m_bSuppressLighting);
					RenderSurfaceSeries3DBase(s, out listPtsDummy);
					m_rd.SetRenderState(RenderState.ResourceVariant, ShaderResourceVariantFlags.Default);
					listPtsAll.AddRange(listPtsDummy);

				}

				// Reset shader flags
				m_rd.SetRenderState(RenderState.DepthStencil, DepthStencilState.DepthEnabled);
				SetLightingSuppressed(false);
			}

			
			// Draw bar series
			listBarSeries = m_view3D.GetBarSeries3D();
			// Bar series are drawn after every other 3D series: first the volume figures, then the
			// cursor volume figures.
			if (listBarSeries.Count > 0)
			{
				if (oapig == true)
					m_rd.SetRenderState(RenderState.ResourceVariant, ShaderResourceVariantFlags.Msaa);
				
				RenderVolumeFigures(listBarSeries);
				RenderCursorVolumeFigures(listBarSeries);

				if (oapig == true)
					m_rd.SetRenderState(RenderState.ResourceVariant, ShaderResourceVariantFlags.Default);
			}
		}

		private void ResetRenderTarget()
		{
			// The full area is restored without transparency approximation, along with clamped
			// wrapping and smooth shading.
			m_rd.SetRenderTarget(new RectangleRD(0f, 0f, oapci, oapch), false);
			m_rd.SetRenderState(RenderState.StencilTest, false);
			m_rd.SetRenderState(RenderState.ShadeSmooth, true);
			m_rd.SetRenderState(RenderState.WrapModeU, WrapModeType.Clamp);
			m_rd.SetRenderState(RenderState.WrapModeV, WrapModeType.Clamp);
			// These settings give standard alpha blending: source times alpha plus destination
			// times one minus alpha.
			m_rd.SetRenderState(RenderState.BlendSource, BlendFactor.SourceAlpha);
			m_rd.SetRenderState(RenderState.BlendSourceAlpha, BlendFactor.SourceAlpha);
			m_rd.SetRenderState(RenderState.BlendDestinationAlpha, BlendFactor.InverseSourceAlpha);
			m_rd.SetRenderState(RenderState.BlendDestination, BlendFactor.InverseSourceAlpha);
		}

		private void SetRenderTargetForNode(ChartNode node)
		{
			RectangleRD area = new RectangleRD(0f, 0f, oapci, oapch);
			bool useTransparencyApproximation = false;
			// Transparency approximation is used only for 3D series whose mode is
			// ShaderApproximation. Other nodes get a plain target.
			if (node is SeriesBase3D)
			{
				useTransparencyApproximation = (node as SeriesBase3D).m_transparencyRenderMode == TransparencyRenderMode.ShaderApproximation;
			}
			m_rd.SetRenderTarget(area, useTransparencyApproximation);
			// oapcg is ORed, so it stays true across calls once any node has used the
			// approximation. This method never clears it.
			oapcg |= useTransparencyApproximation;
		}

	
		#endregion
		
	}

	#endregion
}

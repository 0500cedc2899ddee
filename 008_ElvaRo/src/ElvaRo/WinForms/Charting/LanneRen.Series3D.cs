/*
 * Renders three kinds of 3D chart content for the chart control: point-and-line series, bar
 * series, and mesh models. Each renderer sets transforms, materials, render states and, in shader
 * mode, effect parameters before drawing, then resets state afterwards. Point-line rendering draws
 * points, then lines and per-segment meshes, then queues the title text into the caller's list
 * while drawing the title's background rectangle directly. Bar rendering pools bars from all
 * visible series and sorts them by camera distance before drawing them with their labels. Mesh
 * rendering draws only the models whose rendering order matches the pass. Shader paths are taken
 * only when m_rd reports DirectX 9, and the Blink highlight in all three renderers increments
 * lmtcq and uses lmtby.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
		#region Rendering private methods
		/// <summary>
		/// Draws one series only when m_bVisible is set; effectParam and the two light counts are
		/// passed to LoadEffect if the points need an effect and none is loaded.
		/// </summary>
		private void RenderPointLineSeries3D(ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D series, out List<BatchTextDrawItem> geometries, int effectParam, int directionalLightCount, int pointLightCount) //PointLineSeries3D
		{
			// Assigned before the visibility check so the out list always exists; it stays empty
			// when the series is hidden or its title is not drawn.
			geometries = new List<BatchTextDrawItem>();
			if (series.m_bVisible)
			{
				// When natsc is set, the series is reparented to the 3D view and its graphics are
				// prepared; the cached title rectangle is cleared so it is measured again further
				// down.
				if (series.natsc)
				{
					if (series != null)
						series.ChangeParentChartNode(m_view3D);
					series.PrepareForGraphics();
					series.m_title.m_rectText = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				}

				// Baseline state shared by points and lines: camera view and projection, identity
				// world matrix, default material, z-buffering and counterclockwise culling.
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
				m_rd.SetMaterial(m_view3D.m_materialDefault);
				m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
				m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
				SetShaderSwitch(false);

				ElvaRo.RenderingDefinitions.ColorRD selectionColor;

				//POINTS
				if (series.m_bPointsVisible && series.m_pointStyle != null)
				{
					// Shader mode is chosen only when GetDirectX returns 9; otherwise points are
					// drawn through SetMaterial calls alone.
					bool bShaderMode = m_rd.GetDirectX() == 9;
					if (bShaderMode && !m_rd.CurrentEffectLoaded())
					{
						// The effect is loaded only if none is current; its parameters are
						// effectParam, directional light count, point light count and 0.
						m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { effectParam, directionalLightCount, pointLightCount, 0 }));
						SetShaderSwitch(false);
					}

					// True only for 2D point shapes that have a shape object, which selects the
					// unlit, unculled path below.
					bool bSharedMesh2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D && series.m_pointStyle.m_shape2D != null;
					var pc_material = series.m_material.m_3DMaterial;
					// Saved because the series material's emissive color is overwritten for
					// drawing; it is put back only on the 3D-shape path after the draw.
					ElvaRo.RenderingDefinitions.ColorRD origPointColor = pc_material.m_emissiveColor;
					if (series.IsHighlighted())
					{
						// Blink uses lmtby and increments lmtcq, Simple uses the default highlight
						// gradient color, and any other mode blends the emissive color with
						// itself; natjj is set only for Blink and Simple.
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							series.natjj = true;
							lmtcq++;
							selectionColor = lmtby;
						}
						else if (series.m_mouseHighlight == Highlight.Simple)
						{
							series.natjj = true;
							selectionColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
						}
						else
						{
							series.natjj = false;
							selectionColor = pc_material.m_emissiveColor;
						}
						// Mixes the current emissive color with selectionColor using a factor of
						// 50.0; in fixed-function mode the result is applied at once, while shader
						// mode passes it as an effect value later.
						pc_material.m_emissiveColor = pc_material.m_emissiveColor.CalculateGradient(selectionColor, 50.0);
						if (!bShaderMode)
							m_rd.SetMaterial(pc_material);
					}
					else
					{
						series.natjj = false;
						// Unhighlighted points get a fully transparent black emissive color.
						pc_material.m_emissiveColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(0, 0, 0, 0);
						if (!bShaderMode)
						{
							// With individual point colors, except for CompactPoints, the view's
							// shared diffuse material is used, after copying the series' specular
							// color into it.
							if (series.m_bIndividualPointColors && series.m_pointsType != PointsType3D.CompactPoints)
							{
								m_view3D.m_materialDiffuse.m_specularColor = pc_material.m_specularColor;
								m_rd.SetMaterial(m_view3D.m_materialDiffuse);
							}
							else
							{
								m_rd.SetMaterial(pc_material);
							}
						}
					}

					if (bSharedMesh2D)
					{
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());
						// For unhighlighted 2D shapes the default material replaces whatever
						// material was set above.
						if (!series.IsHighlighted())
							m_rd.SetMaterial(m_view3D.m_materialDefault);
						// Bitmap shapes get linear texture filtering when antialiasing is on, and
						// no filtering otherwise.
						if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
						{
							if (series.m_pointStyle.m_shape2D.m_bAntialiasing)
							{
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							}
							else
							{
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
							}
						}
						// Culling is turned off so the flat shapes are drawn whatever their
						// winding; it is set back to counterclockwise after the draw.
						m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
					}
					else //3D
					{
						// 3D shapes are lit with the view's lights, and alpha blending follows
						// m_bTransparentPoints.
						m_rd.SetLighting(CreateRELightsList(m_view3D), m_view3D.m_camera.relativeViewPos);
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, series.m_bTransparentPoints);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
						m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
					}

					// Specular highlights are enabled only for 3D shapes.
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, !bSharedMesh2D);

					if (bShaderMode)
					{
						// Parameters must be set before the effect and pass 0 begin; EndPass and
						// End after the draw close this pair.
						SetPointLineSeries3DShaderParameters(series, effectParam, directionalLightCount, pointLightCount, pc_material);
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass(0);
					}

					bool prevFillState = false;
					// PrepareTransparency3D and FinishTransparency3D bracket every draw in this
					// file; prevFillState carries state from one to the other.
					PrepareTransparency3D(series, ref prevFillState, new DrawData[] { series.m_pointGraphics }, true);

					ApplySectionClipPlanes3D(series);
					m_rd.DrawWith3DDrawData(series.m_pointGraphics);

					if (bShaderMode)
					{
						m_rd.CurrentEffectEndPass();
						m_rd.CurrentEffectEnd();
						// After the pass ends, one color effect parameter is reset to transparent
						// black.
						m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(84350), new RawColor4(0, 0, 0, 0));
					}

					// Restores counterclockwise culling for 2D shapes; for 3D shapes it restores
					// the saved emissive color and re-enables alpha blending.
					if (bSharedMesh2D)
						m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
					else
					{
						pc_material.m_emissiveColor = origPointColor;
						m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.AlphaBlendEnable, true);
					}

					// Clears the current effect so the line drawing that follows does not run
					// through the point effect.
					m_rd.CurrentEffectSet(null);
					FinishTransparency3D(prevFillState);
				}
				//LINES
				if (series.m_bLineVisible && series.m_lineStyle != null && series.m_lineGraphics != null)
				{
					// A line counts as highlighted when it is the view's current mouse-highlighted
					// item or IsHighlighted is true, but only Blink and Simple set isSelected.
					bool isSelected = false;
					selectionColor = series.m_lineStyle.m_colorRD;
					if ((object)series == m_view3D.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem || series.IsHighlighted())
					{
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							lmtcq++;
							selectionColor = lmtby;
							isSelected = true;
						}
						else if (series.m_mouseHighlight == Highlight.Simple)
						{
							// Simple highlight blends the line color 50.0 toward the default
							// highlight gradient color instead of replacing it.
							selectionColor = selectionColor.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
							isSelected = true;
						}
					}

					// Kept so the vertex colors can be set back after a highlighted draw.
					var normalColor = series.m_lineStyle.m_colorRD;
					if (isSelected)
						m_rd.ChangeVerticeColors3D(series.m_lineGraphics, selectionColor);

					m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

					// Copies the series material with the diffuse color set to selectionColor; it
					// is used only to carry per-segment diffuse colors below, because SetMaterial
					// is given the default material.
					var pc_material = new ElvaRo.RenderingEngine.RenderingEngineBase.Material
					{
						m_ambientColor = series.m_material.m_3DMaterial.m_ambientColor,
						m_diffuseColor = selectionColor,
						m_specularColor = series.m_material.m_3DMaterial.m_specularColor,
						m_emissiveColor = series.m_material.m_3DMaterial.m_emissiveColor,
						m_fSpecularPower = series.m_material.m_3DMaterial.m_fSpecularPower,
					};

					// Lighting is enabled only for the NormalWithShading optimization.
					bool shading = series.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;
					SetLightingEnabled(shading);

					m_rd.SetMaterial(m_view3D.m_materialDefault);

					bool prevFillState = false;
					PrepareTransparency3D(series, ref prevFillState, new DrawData[] { series.m_lineGraphics }, true);

					ApplySectionClipPlanes3D(series);
					m_rd.DrawWith3DDrawData(series.m_lineGraphics);

					// Multi-color lines free their draw data instead of being repainted with the
					// single normalColor, which would overwrite their per-vertex colors.
					if (isSelected)
					{
						if (series.m_bMultiColorLine)
							series.FreeDrawData();
						else
							m_rd.ChangeVerticeColors3D(series.m_lineGraphics, normalColor);
					}

					#region Segmented Lines

					// Segment meshes are drawn only for optimized, solid-pattern lines that have
					// at least one segment transform; each transform places one copy of
					// m_lineSegmentModel.
					if (series.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal && series.m_lineStyle.m_enumPattern == LinePattern.Solid && series.m_lineTransforms != null && series.m_lineTransforms.Length > 0)
					{
						if (series.m_bMultiColorLine)
						{
							// The color of each segment comes from its world position's point
							// index. Selection wins, then the point's own color in Points or
							// CompactPointsColor mode; for example, a segment whose Index is 5 in
							// Points mode uses m_points[5].Color. Other modes keep the previous
							// diffuse color.
							for (int segment = 0; segment < series.m_lineTransforms.Length; segment++)
							{
								m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, series.m_lineTransforms[segment]);
								int pointIndex = series.m_worldPositions[segment].Index;

								if (isSelected)
									pc_material.m_diffuseColor = selectionColor;
								else if (series.m_pointsType == PointsType3D.Points)
									pc_material.m_diffuseColor = ChartExtensions.ColorToRD(series.m_points[pointIndex].Color);
								else if (series.m_pointsType == PointsType3D.CompactPointsColor)
									pc_material.m_diffuseColor = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(series.m_pointsCompactColored[pointIndex].Color);

								m_rd.SetMaterial(m_view3D.m_materialDefault);
								m_rd.ChangeVerticeColors3D(series.m_lineSegmentModel, pc_material.m_diffuseColor);

								m_rd.DrawMesh(series.m_lineSegmentModel);
							}
						}
						else
						{
							// A single-color line is recolored once before the loop and set back
							// to normalColor afterwards, rather than once per segment.
							if (isSelected)
								m_rd.ChangeVerticeColors3D(series.m_lineSegmentModel, selectionColor);

							for (int segment = 0; segment < series.m_lineTransforms.Length; segment++)
							{
								m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, series.m_lineTransforms[segment]);
								m_rd.DrawMesh(series.m_lineSegmentModel);
							}

							if (isSelected)
								m_rd.ChangeVerticeColors3D(series.m_lineSegmentModel, normalColor);
						}
					}
					#endregion

					if (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal)
					{
						m_rd.EnableAntiAlias(true);
					}

					// Closes the transparency bracket opened for the line graphics.
					FinishTransparency3D(prevFillState);
				}

				//RESTORE THE PREVIOUS STATES......
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
				// Resets the state left by points and lines: no specular, black ambient, default
				// material and identity world matrix.
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());

				m_rd.SetMaterial(m_view3D.m_materialDefault);

				// The title is drawn only when it is visible and has text; its world offset is
				// projected to screen space and truncated to whole pixels.
				if (series.m_title.m_bVisible && !String.IsNullOrEmpty(series.m_title.m_strTitleText))
				{
					var tpos = m_view3D.Convert3DWorldCoordToScreenCoordVector(new SharpDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
					var pi = new ElvaRo.RenderingDefinitions.PointInt((int)tpos.X, (int)tpos.Y);

					// The measured size is cached in m_rectText and reused until natsc clears it;
					// it is passed by ref into the text item.
					if (series.m_title.m_rectText.IsEmpty)
					{
						series.m_title.m_rectText = lmtgt(series.m_title.m_strTitleText, series.m_title.m_font);
					}

					var title_geom = new BatchTextDrawItem(series.m_title, series.m_title, series.m_title.m_strTitleText,
						new ElvaRo.RenderingDefinitions.PointFloat(pi.X, pi.Y), series.m_title.m_font, series.m_title.m_color,
						ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, series.m_title.m_dAngle, ref series.m_title.m_rectText);

					// Shadow items are added before the title item, so they come first in the
					// caller's list.
					geometries.AddRange(series.m_title.m_shadow.CreateShadowStackItems(title_geom));
					geometries.Add(title_geom);

					m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);

					// Centers the background rectangle on the projected point; for example, a
					// point at (200,100) with an 80x20 text rectangle gives a rectangle at
					// (160,90) of size 80x20.
					var quad_rect = new ElvaRo.RenderingDefinitions.RectangleRD(
						pi.X - (float)series.m_title.m_rectText.Width / 2.0f,
						pi.Y - (float)series.m_title.m_rectText.Height / 2.0f,
						(float)series.m_title.m_rectText.Width, (float)series.m_title.m_rectText.Height);
					DrawRect(quad_rect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), series.m_title.m_fill,
						false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, series.m_title.m_dAngle,
						series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.m_color1, series.m_title.m_border.m_color2, false, false);
				}
				// Done on every visible series, including those with no title drawn.
				m_rd.DisableAuxDepthStencilSurface();
			} //VISIBLE SERIES
		}

		//PointLineSeries3D
		internal void SetPointLineSeries3DShaderParameters(ElvaRo.WinForms.Charting.Series3D.PointLineSeries3D series, int effectParam, int directionalLightCount, int pointLightCount, ElvaRo.RenderingEngine.RenderingEngineBase.Material pc_mat)
		{
			// Loads the basic effect if none is current; when loading fails, no parameters are set
			// and the method returns without doing anything.
			if (!m_rd.CurrentEffectLoaded())
			{
				m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { effectParam, directionalLightCount, pointLightCount, 0 }));
			}

			if (m_rd.CurrentEffectLoaded())
			{
				var is2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D;

				m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(84328));
				m_rd.CurrentEffectSetValue(gtbbp.ljpln(84308), m_view3D.m_camera.matViewProjection);
				m_rd.CurrentEffectSetValue(gtbbp.ljpln(84296), m_view3D.m_camera.relativeViewPos);

				// 2D bitmap shapes set two integer effect values and bind the shape's texture,
				// other 2D shapes set different integers, and 3D shapes set zeros, white and the
				// material's specular color.
				if (is2D)
				{
					if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
					{
						m_rd.CurrentEffectSetValue(gtbbp.ljpln(84148), 16);
						m_rd.CurrentEffectSetValue(gtbbp.ljpln(84128), 7);
						m_rd.CurrentEffectSetTexture(gtbbp.ljpln(84114), series.m_pointStyle.m_shape2D.m_iTextureResourceImage);
					}
					else
					{
						m_rd.CurrentEffectSetValue(gtbbp.ljpln(84148), 0);
						m_rd.CurrentEffectSetValue(gtbbp.ljpln(84128), 6);
					}
				}
				else
				{
					m_rd.CurrentEffectSetValue(gtbbp.ljpln(84148), 0);
					m_rd.CurrentEffectSetValue(gtbbp.ljpln(84128), 0);
					m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(84127), new RawColor4(1.0f, 1.0f, 1.0f, 1.0f));
					m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(84104), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(pc_mat.m_specularColor));
				}

				// Passes the negated half-extents of the view's dimensions; for example, a width
				// of 100 gives -50.
				m_rd.CurrentEffectSetValue(gtbbp.ljpln(84218), (float)-m_view3D.m_dimensions.m_dWidth / 2.0f);
				m_rd.CurrentEffectSetValue(gtbbp.ljpln(84223), (float)-m_view3D.m_dimensions.m_dHeight / 2.0f);
				m_rd.CurrentEffectSetValue(gtbbp.ljpln(84192), (float)-m_view3D.m_dimensions.m_dDepth / 2.0f);
				// The flag lmtji is passed as the integer 1 or 0.
				m_rd.CurrentEffectSetValue(gtbbp.ljpln(84197), (lmtji ? 1 : 0));
				// Reciprocals of lmtct and lmtcs, the same values that the bar renderer uses as
				// the full viewport size; for example, 800 by 600 gives (0.00125, about 0.001667).
				m_rd.CurrentEffectSetValue<SharpDX.Vector2>(gtbbp.ljpln(84176), new SharpDX.Vector2(1.0f / lmtct, 1.0f / lmtcs));
				//selection color
				if (series.IsHighlighted())
					m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(84181), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(pc_mat.m_emissiveColor));
				else
					m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(84181), new RawColor4(0, 0, 0, 0));

				// Values are committed before the lights are set.
				m_rd.CurrentEffectCommitChanges();

				SetShaderLights(m_view3D);
			}
		}

		/// <summary>
		/// Draws every visible bar from all the given series in one depth-sorted pass, followed by
		/// each bar's value label and title.
		/// </summary>
		private void RenderBarSeries3D(List<ElvaRo.WinForms.Charting.Series3D.BarSeries3D> bars) //BarSeries3D
		{
			// Without a 3D view, this reports a recoverable null-reference message and draws
			// nothing.
			if (m_view3D == null)
			{
				ReportChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, gtbbp.ljpln(84167), null, false, null);
				return;
			}

			List<ElvaRo.WinForms.Charting.Views.View3D.BarItemDrawData> allBars = new List<ElvaRo.WinForms.Charting.Views.View3D.BarItemDrawData>();
			foreach (var item in bars)
			{
				if (item.m_bVisible)
				{
					// When natsc is set, the series is reparented to the view and anbbk is called
					// before its bar items in andcf are collected.
					if (item.natsc)
					{
						if (item != null)
							item.ChangeParentChartNode(m_view3D);
						item.anbbk();
					}
					allBars.AddRange(item.andcf);
				}
			}

			// Distances must be computed before sorting, because CompareBarDepth reads them.
			foreach (var item in allBars)
			{
				item.CalculateDistanceToCamera(m_view3D.m_camera.relativeViewPos);
			}

			System.Comparison<ElvaRo.WinForms.Charting.Views.View3D.BarItemDrawData> mySC;
			mySC = new System.Comparison<ElvaRo.WinForms.Charting.Views.View3D.BarItemDrawData>(CompareBarDepth);
			// After sorting the farthest bars come first, so nearer bars are drawn over them.
			allBars.Sort(mySC);

			var lightList = CreateRELightsList(m_view3D);
			m_rd.SetLighting(lightList, m_view3D.m_camera.relativeViewPos);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);

			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);

			// The margins rectangle is read after the projection scaling is recalculated; it
			// becomes the clip rect and the per-bar viewport.
			m_view3D.CalcCameraProjectionScaling();
			var lastRect = m_view3D.MarginsRect;
			m_rd.SetClipRect(lastRect);
			foreach (var item in allBars)
			{
				var series = item.m_barSeries;

				// The viewport is set again for each bar because drawing a label switches it to
				// the full control size.
				m_rd.SetViewPort(lastRect);

				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, item.m_worldTransformMatrix);

				if (item.m_ddDrawData != null)
				{
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);

					var pmat = series.m_material.m_3DMaterial;

					// Any highlight mode other than Blink uses the default gradient color, and
					// natjj is set in both cases; the blend is written into the series' material.
					if (series.IsHighlighted())
					{
						ElvaRo.RenderingDefinitions.ColorRD highlightColor;
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							series.natjj = true;
							lmtcq++;
							highlightColor = lmtby;
						}
						else
						{
							series.natjj = true;
							highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
						}
						pmat.m_emissiveColor = pmat.m_emissiveColor.CalculateGradient(highlightColor, 50.0);
					}
					else
					{
						series.natjj = false;
					}
					m_rd.SetMaterial(pmat);

					m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);

					bool prevFillState = false;
					PrepareTransparency3D(series, ref prevFillState, new DrawData[] { item.m_ddDrawData }, true);
					if (item.m_ddDrawData != null)
						m_rd.DrawWith3DDrawData(item.m_ddDrawData);
					FinishTransparency3D(prevFillState);

					m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
				}

				//VALUE LABLES
				if (item.m_valueAsString != null)
				{
					// The label is anchored at the projected maximum corner of the bar's bounding
					// box, and the bar's text is written into the series' shared label style
					// before drawing.
					m_view3D.CalcCameraProjectionScaling();
					var coord3d = m_view3D.Convert3DWorldCoordToScreenCoordVector(item.m_boundingBox.Maximum, false);
					series.m_valueLabelStyle.m_strTitleText = item.m_valueAsString;

					// With flat shading, Gouraud shading is used while the label is drawn and flat
					// shading is set back afterwards.
					if (m_view3D.m_bUseFlatShading)
						m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Gouraud));

					// Labels are drawn in a full-size viewport rather than the margins rectangle.
					m_rd.SetViewPort(new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, lmtct, lmtcs));

					m_view3D.CalcCameraProjectionScaling();

					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
					DrawSeriesTitle3D(new PointFloat(coord3d.X, coord3d.Y), series.m_valueLabelStyle);

					if (m_view3D.m_bUseFlatShading)
						m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Flat));

					m_view3D.CalcCameraProjectionScaling();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
				}

				// Titles follow the same steps as value labels, using the bar's own title style.
				if (item.m_title != null && item.m_title.m_bVisible)
				{
					m_view3D.CalcCameraProjectionScaling();
					var coord3d = m_view3D.Convert3DWorldCoordToScreenCoordVector(item.m_boundingBox.Maximum, false);

					if (m_view3D.m_bUseFlatShading)
						m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Gouraud));

					m_rd.SetViewPort(new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, lmtct, lmtcs));

					m_view3D.CalcCameraProjectionScaling();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
					DrawSeriesTitle3D(new PointFloat(coord3d.X, coord3d.Y), item.m_title);

					if (m_view3D.m_bUseFlatShading)
						m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Flat));

					m_view3D.CalcCameraProjectionScaling();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
				}
			}

			if (m_view3D.m_bUseFlatShading)
				m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Gouraud));

			if (m_view3D.m_bUseFlatShading)
				m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Flat));

			// Leaves standard state for later drawing: z-buffering, identity world matrix, no
			// specular, black ambient and the default material.
			m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, false);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.Ambient, ElvaRo.RenderingDefinitions.ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialDefault);
			m_rd.DisableAuxDepthStencilSurface();
		} //BarSeries3D

		//BarSeries3D
		private int CompareBarDepth(ElvaRo.WinForms.Charting.Views.View3D.BarItemDrawData item1, ElvaRo.WinForms.Charting.Views.View3D.BarItemDrawData item2)
		{
			// Sorts in descending distance: a nearer item1 returns 1 and so moves after item2. For
			// example, distances 5 and 9 put the 9 bar first; equal distances return 0.
			if (item1.m_dDistanceToCamera < item2.m_dDistanceToCamera) return 1;
			else if (item2.m_dDistanceToCamera < item1.m_dDistanceToCamera) return -1;
			else return 0;
		}

		//3D Models
		private void RenderMeshModels(MeshModelRenderingOrder rendOrder) //MeshModelRenderingOrder
		{
			// The first pass rebuilds the draw data of matching visible models that are dirty or
			// have no mesh data, and counts them; when none match, no state is changed.
			var models = m_view3D.GetAllMeshModels();
			var renderedCount = 0;
			foreach (var item in models)
			{
				if (item != null && item.m_bVisible && item.m_meshModelRenderingOrder == rendOrder)
				{
					if (item.m_bIsDrawDataDirty || item.m_mesh == null || item.m_mesh.DrawData == null)
					{
						item.ChangeParentChartNode(m_view3D);
						item.RebuildDrawData();
					}
					renderedCount++;
				}
			}

			if (renderedCount > 0)
			{
				var lightList = CreateRELightsList(m_view3D);

				// In shader mode the effect is loaded here every time, not only when missing, and
				// its technique is set together with one integer value.
				var bShaderMode = m_rd.GetDirectX() == 9;
				if (bShaderMode)
				{
					m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, m_iEnabledDirectionalLightCount, m_iEnabledPointLightCount, 0 }));
					if (m_rd.CurrentEffectLoaded())
					{
						m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(83992));
						m_rd.CurrentEffectSetValue(gtbbp.ljpln(83972), 23);
					}
				}
				else
				{
					m_rd.CurrentEffectSet(null);
				}

				m_rd.SetLighting(lightList, m_view3D.m_camera.relativeViewPos);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);

				m_rd.SetRenderState<ZBufferType>(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);

				// Sampler 0 uses border color 0, anisotropic magnification and minification, and
				// no mip filtering for all models in this pass.
				m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
				m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
				m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
				m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);

				foreach (var item in models)
				{
					// The second pass also requires a mesh, because all drawing below goes through
					// m_mesh.
					if (item != null && item.m_bVisible && item.m_meshModelRenderingOrder == rendOrder && item.m_mesh != null)
					{
						ApplySectionClipPlanes3D(item);

						// Empty colors mean "not captured", so the later restores are skipped for
						// them; White is the default sent to the shader when fill is off.
						var fillColorL = ElvaRo.RenderingDefinitions.ColorRD.White;
						var fillColorO = ElvaRo.RenderingDefinitions.ColorRD.White;
						var fillColorM = ElvaRo.RenderingDefinitions.ColorRD.Empty;
						var wireColorM = ElvaRo.RenderingDefinitions.ColorRD.Empty;
						var highlightMaterialColor = ElvaRo.RenderingDefinitions.ColorRD.Empty;
						var highlightColor = ElvaRo.RenderingDefinitions.ColorRD.Empty;

						// The wrap mode and cull setting are per model, so they are set again for
						// each one.
						m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, (TextureAddress)item.m_textureWrapMode);
						m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, (TextureAddress)item.m_textureWrapMode);
						m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, (TextureAddress)item.m_textureWrapMode);
						m_rd.SetRenderState<Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, item.m_cull);

						// The fill colors are captured before the draw; the diffuse color is
						// written back after DrawEngineMesh, so the stored material keeps its
						// captured value.
						if (item.m_bRenderFill && item.m_mesh != null)
						{
							fillColorM = item.m_mesh.Material.material.m_diffuseColor;
							fillColorO = item.m_mesh.Material.material.m_specularColor;
							fillColorL = item.m_mesh.Material.material.m_ambientColor;
						}

						// Wireframe data is created on every pass while wireframe rendering is on,
						// and its diffuse color is captured for the same restore.
						if (item.m_bRenderWireframe)
						{
							item.CreateWireframeData();
							if (item.m_meshWireframe != null)
								wireColorM = item.m_meshWireframe.Material.material.m_diffuseColor;
						}

						// Highlighted models blend their diffuse color 25.0 toward the highlight
						// color; otherwise highlightMaterialColor stays Empty and is passed to the
						// draw as Empty.
						if (item.IsHighlighted())
						{
							if (item.m_mouseHighlight == Highlight.Blink)
							{
								lmtcq++;
								highlightColor = lmtby;
							}
							else
								highlightColor = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);

							if (item.m_mesh != null)
								highlightMaterialColor = item.m_mesh.Material.material.m_diffuseColor.CalculateGradient(highlightColor, 25.0);
						}
						// Models with bitmap data get the textured effect values, including the
						// ambient and specular fill colors; models without it clear the effect and
						// draw without a shader.
						if (bShaderMode)
						{
							if (item.m_bitmapData != null)
							{
								if (!m_rd.CurrentEffectLoaded())
								{
									m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, m_iEnabledDirectionalLightCount, m_iEnabledPointLightCount, 0 }));
								}
								if (m_rd.CurrentEffectLoaded())
								{
									m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(83992));
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(83972), 24);
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84080), 9);
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84066), 1f);
									m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(84068), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(fillColorL));
									m_rd.CurrentEffectSetValue<RawColor4>(gtbbp.ljpln(84049), global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(fillColorO));
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84035), m_view3D.m_camera.matViewProjection);
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84919), m_view3D.m_camera.relativeViewPos);
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84899), (float)-m_view3D.m_dimensions.m_dWidth / 2.0f);
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84900), (float)-m_view3D.m_dimensions.m_dHeight / 2.0f);
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84905), (float)-m_view3D.m_dimensions.m_dDepth / 2.0f);
									m_rd.CurrentEffectSetValue(gtbbp.ljpln(84882), (lmtji ? 1 : 0));

									m_rd.CurrentEffectCommitChanges();

									SetShaderLights(m_view3D);
								}
							}
							else
							{
								m_rd.CurrentEffectSet(null);
							}
						}

						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, item.m_worldTransformMatrice);

						bool prevFillState = false;
						// Transparency is prepared with every DrawData in the fill and wireframe
						// mesh chains.
						PrepareTransparency3D(item, ref prevFillState, GetMeshModelTextures(item), true);

						//render the mesh
						if (item.m_mesh != null)
						{
							m_rd.DrawEngineMesh(item.m_mesh, item.m_meshWireframe, item.m_bRenderFill, item.m_bRenderWireframe, (ElvaRo.RenderingDefinitions.Cull)item.m_cull, ChartExtensions.ToShading(item.m_shadeMode), highlightMaterialColor);
							if (!fillColorM.IsEmpty)
								item.m_mesh.Material.material.m_diffuseColor = fillColorM;
						}
						if (!wireColorM.IsEmpty && item.m_meshWireframe != null)
							item.m_meshWireframe.Material.material.m_diffuseColor = wireColorM;
						FinishTransparency3D(prevFillState);
					}
				}
				// Resets the state for later drawing: default clip planes, identity world matrix,
				// Gouraud shading, no culling, default material and no effect.
				ApplyDefaultClipPlanes3D();
				m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
				m_rd.SetRenderState<ElvaRo.RenderingDefinitions.ShadeMode>(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ChartExtensions.ToShading(ShadeMode.Gouraud));
				m_rd.SetRenderState<ElvaRo.RenderingDefinitions.Cull>(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
				m_rd.SetMaterial(m_view3D.m_materialDefault);
				m_rd.CurrentEffectSet(null);
			}
		}

		/// <summary>
		/// Walks the Next chains of the fill mesh and then the wireframe mesh, skipping meshes
		/// without draw data; a null item gives an empty array. For example, a three-mesh fill
		/// chain with one empty mesh plus a one-mesh wireframe gives three entries.
		/// </summary>
		private static DrawData[] GetMeshModelTextures(ElvaRo.WinForms.Charting.Views.View3D.MeshModel item)
		{
			var texList = new List<DrawData>();

			for (ElvaRo.RenderingEngine.EngineMesh mesh = item != null ? item.m_mesh : null; mesh != null; mesh = mesh.Next)
				if (mesh.DrawData != null)
					texList.Add(mesh.DrawData);
			for (ElvaRo.RenderingEngine.EngineMesh mesh = item != null ? item.m_meshWireframe : null; mesh != null; mesh = mesh.Next)
				if (mesh.DrawData != null)
					texList.Add(mesh.DrawData);
			return texList.ToArray();
		}
		#endregion
	}
}

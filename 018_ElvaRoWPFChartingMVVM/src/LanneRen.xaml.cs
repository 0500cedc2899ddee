/*
 * Draws the 3D content of the chart through the render device m_rd: point-line series, bar series,
 * mesh models and the title boxes next to them. Each draw method follows the same pattern. It
 * rebuilds any draw data marked dirty, sets view, projection and lighting from m_view3D's camera,
 * and mixes a highlight color into the emissive color of highlighted items. It then draws each
 * item between PrepareItemRenderingMode and RestoreOITBlending, and finally resets world
 * transform, specular, ambient, material and lights to defaults. When m_rd reports DirectX 9,
 * material and clipping values go to a BasicEffect shader as named effect parameters; otherwise
 * they go through SetMaterial. Every blinking highlight drawn increments m_iActiveEffectCount.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX.Mathematics.Interop;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.Common.InternalExtensions;
using SharpDX;
using SDX = SharpDX;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;

namespace ElvaRo.WPF.ChartingMVVM
{
    #region LightningChart Class
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
    {
        /// <summary>
        /// Draws the points, then the lines, then places the title; title text is not drawn here
        /// but returned in titleTexts for the caller to batch. titleTexts is assigned before the
        /// visibility test, so an invisible series yields an empty list. The three effect arguments
        /// are passed unchanged to LoadEffect whenever a BasicEffect must be loaded.
        /// </summary>
        private void DrawPointLineSeries3D(ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D series, out List<BatchTextDrawItem> titleTexts, int effectArg1, int effectArg2, int effectArg3)
        {
			titleTexts = new List<BatchTextDrawItem>();

			if (series.m_bVisible == true)
			{
				// Rebuilding the draw data can change the title, so the cached measurement is
				// cleared here; the title block below re-measures whenever the rectangle is Empty.
				if (series.m_bIsDrawDataDirty == true)
				{
					if (series != null) series.SetSubNodeOwners(m_view3D);
					series.PrepareForRender();
					// force re-measure
					series.m_title.m_rectTextMeasured = RectangleRD.Empty;
				}


				bool bHasTransformMatricesForPoints = (series.m_pointWMatrices != null && series.m_pointWMatrices.Length > 0);


				// View and projection come from the camera once; both the point and the line
				// passes rely on them.
				m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
				m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);


				// DRAW POINTS
				m_rd.SetMaterial(m_view3D.m_materialDefault);
				m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
				m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);

				this.amxrs(false);

				if (series.m_bPointsVisible == true && series.m_pointStyle != null)
				{

					// The DirectX version picks how colors reach the GPU: under 9 they are effect
					// parameters set by amxsx and drawn inside an effect pass, otherwise the
					// material is applied with SetMaterial.
					bool bDirectX9Used = m_rd.GetDirectX() == 9;

					// The effect is loaded only when none is current, so one already loaded by an
					// earlier series is reused.
					if (bDirectX9Used == true && m_rd.CurrentEffectLoaded() == false)
					{
						m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BasicEffect, effectArg1, effectArg2, effectArg3, 0));

						this.amxrs(false);
					}

					// Both conditions must hold to take the flat 2D path; a Shape2D style with a
					// null m_shape2D is drawn as a lit 3D shape.
					bool bIsShape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D && series.m_pointStyle.m_shape2D != null;

					ElvaRo.RenderingEngine.RenderingEngineBase.Material materialLocal = series.m_material.m_material;
					// colorBackup keeps the emissive color from before highlighting; the 3D-shape
					// branch after drawing writes it back into materialLocal.
					ColorRD colorBackup = materialLocal.m_emissiveColor;

					// Set emissive color for highlight and restore if needed.
					ColorRD cPointHighlight;
					// Highlight tint: Blink uses the shared m_colorBlinkGradient, Simple uses the
					// default highlight gradient, and any other mode uses the material's own
					// emissive color. The result is blended into the emissive color with weight
					// 50, so in the last case the color is blended with itself. m_bLastTranslation
					// records whether a Blink or Simple tint was applied.
					if (series.IsHighlighted() == true)
					{
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							series.m_bLastTranslation = true;

							// Each blinking item drawn in a frame adds one to the active effect
							// count.
							m_iActiveEffectCount++;
							cPointHighlight = this.m_colorBlinkGradient;
						}
						else if (series.m_mouseHighlight == Highlight.Simple)
						{
							series.m_bLastTranslation = true;
							cPointHighlight = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
						}
						else{
							series.m_bLastTranslation = false;
							cPointHighlight = materialLocal.m_emissiveColor;
						}

						materialLocal.m_emissiveColor = materialLocal.m_emissiveColor.CalculateGradient(cPointHighlight, 50);
						if (bDirectX9Used == false) m_rd.SetMaterial(materialLocal);
					}
					else
					{
						series.m_bLastTranslation = false;
						// Unhighlighted points get a fully transparent black emissive, so they
						// show no glow.
						materialLocal.m_emissiveColor = ColorRD.FromArgb(0, 0, 0, 0);
						if (bDirectX9Used == false)
						{
							// Per-point colors (except CompactPoints) are drawn with the shared
							// diffuse material, carrying this series' specular color, instead of
							// the series material.
							if (series.m_bIndividualPointColors == true && series.m_pointsType != PointsType3D.CompactPoints)
							{
								m_view3D.m_materialDiffuse.m_specularColor = materialLocal.m_specularColor;
								m_rd.SetMaterial(m_view3D.m_materialDiffuse);
							}
							else
							{
								m_rd.SetMaterial(materialLocal);
							}
						}
					}

					// Lit 3D shapes: lights come from amxrn, alpha blending is on only when the
					// series has transparent points, and counterclockwise faces are culled.
					if (bIsShape2D == false)
					{
						m_rd.SetLighting(amxrn(m_view3D), m_view3D.m_camera.relativeViewPos);
						m_rd.SetRenderState(RenderState.AlphaBlendEnable, series.m_bHasTransparentPoints);
						m_rd.SetTransform(TransformState.World, m_mtxIdentity);
						m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
					}
					else
					{
						// Flat 2D shapes: no specular, black ambient, and culling off so the quads
						// are drawn whatever their winding.
						m_rd.SetTransform(TransformState.World, m_mtxIdentity);
						m_rd.SetRenderState(RenderState.SpecularEnable, false);
						m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());

						// Unhighlighted 2D points use the default material; highlighted ones keep
						// the tinted material set above.
						if (series.IsHighlighted() == false) m_rd.SetMaterial(m_view3D.m_materialDefault);

						// Bitmap sprites are filtered linearly when antialiasing is requested and
						// unfiltered otherwise.
						if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
						{
							if (series.m_pointStyle.m_shape2D.m_bAntialiasing == true)
							{
								m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
								m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
							}
							else
							{
								m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
								m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
							}
						}

						m_rd.SetRenderState(RenderState.CullMode, Cull.None);
					}

					// Specular is on for 3D shapes and off for 2D ones, overriding the 2D branch's
					// earlier setting.
					m_rd.SetRenderState(RenderState.SpecularEnable, !bIsShape2D);
					
					// Under DirectX 9 the effect parameters must be committed by amxsx before the
					// pass begins; the draw call sits between BeginPass(0) and EndPass.
					if (bDirectX9Used == true)
					{
						amxsx(series, effectArg1, effectArg2, effectArg3, materialLocal);
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass(0);
					}

					bool blendingEnabled = false;
					// Must run before the draw; the blendingEnabled flag it sets is handed to
					// RestoreOITBlending once the points are drawn.
					PrepareItemRenderingMode(series, ref blendingEnabled, new DrawData[] { series.m_pointDrawData }, true);
					m_rd.DrawWith3DDrawData(series.m_pointDrawData);

					if (bDirectX9Used == true)
					{
						m_rd.CurrentEffectEndPass();
						m_rd.CurrentEffectEnd();

						// Clears the shader's emissive color so the next item drawn with this
						// effect does not inherit the highlight.
						m_rd.CurrentEffectSetValue("EmissiveColor", ColorRD.FromArgb(0, 0, 0, 0).ToRawColor4());
					} 

					// Undo this pass's state changes: 2D points re-enable counterclockwise
					// culling; 3D points restore the emissive color and turn alpha blending back
					// on.
					if (bIsShape2D == true)
					{
						m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
					}
					else
					{
						materialLocal.m_emissiveColor = colorBackup;

						m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
					}

					// The effect is cleared after the points, so later draws do not run through
					// the point shader.
					m_rd.CurrentEffectSet(null);
					
					RestoreOITBlending(blendingEnabled);
				}
				// Points end

				// DRAW LINES
				if (series.m_bLineVisible == true && series.m_lineStyle != null && series.m_lineRenderData != null)
				{
					// Set color for highlight if needed.

					bool blink = false;
					ColorRD colorLineHighlight = series.m_lineStyle.m_color;
					// Lines are tinted when the mouse is over the series or it is highlighted.
					// blink is set for both Blink and Simple and means "vertex colors were
					// recolored and must be restored", not only blinking.
					if (m_view3D.m_mousedObject.Item == series || series.IsHighlighted() == true)
					{
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							m_iActiveEffectCount++;
							colorLineHighlight = this.m_colorBlinkGradient;
							blink = true;
						}
						else if (series.m_mouseHighlight == Highlight.Simple)
						{
							colorLineHighlight = colorLineHighlight.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
							blink = true;
						}
					}

					// Captured before recoloring so single-color lines can get their vertex colors
					// back after drawing.
					ColorRD colorLineBackup = series.m_lineStyle.m_color;
					if (blink == true)
					{
						// The highlight is baked into the line's vertex colors instead of the
						// material.
						m_rd.ChangeVerticeColors3D(series.m_lineRenderData, colorLineHighlight);
					}

					m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
					// Copies the series material but uses the line (possibly tinted) color as
					// diffuse. The multi-color loop below uses its diffuse field as a per-segment
					// color slot.
					ElvaRo.RenderingEngine.RenderingEngineBase.Material material = new ElvaRo.RenderingEngine.RenderingEngineBase.Material();
					material.m_ambientColor = series.m_material.m_material.m_ambientColor;
					material.m_diffuseColor = colorLineHighlight;
					material.m_specularColor = series.m_material.m_material.m_specularColor;
					material.m_emissiveColor = series.m_material.m_material.m_emissiveColor;
					material.m_fSpecularPower = series.m_material.m_material.m_fSpecularPower;

					// Only NormalWithShading turns on shading in the export render states.
					bool enableShading = series.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;

					this.SetExportRenderStates(enableShading);
					
					m_rd.SetMaterial(m_view3D.m_materialDefault);

					bool blendingEnabled = false;
					PrepareItemRenderingMode(series, ref blendingEnabled, new DrawData[] { series.m_lineRenderData }, true);
					this.m_rd.DrawWith3DDrawData(series.m_lineRenderData);

					// After drawing, a multi-colored line cannot be restored from one backup
					// color, so its draw data is freed to be regenerated with the original
					// per-point colors. A single-color line is recolored with the backup.
					if (blink == true)
					{
						if (series.m_bMultiColorLine == true)
						{
							// point color highlights are not supported, regenerate default ones
							series.FreeDrawData();
						}
						else
						{
							m_rd.ChangeVerticeColors3D(series.m_lineRenderData, colorLineBackup);
						}
					}

					// The block below draws m_pointModelData once per line world matrix. It runs
					// only for optimizations other than Normal, a Solid pattern, and a non-empty
					// m_lineWMatrices.
					if(series.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal && series.m_lineStyle.m_enumPattern == LinePattern.Solid &&
						series.m_lineWMatrices != null && series.m_lineWMatrices.Length > 0
					  )
					if(series.m_bMultiColorLine == true)
					{
						// Segment i takes its color from the point at m_pointsInPixels[i].Index.
						// For example, i = 2 with Index 5 uses m_points[5].Color for Points or
						// m_pointsCompactColored[5].Color for CompactPointsColor. For other point
						// types the diffuse value from the previous segment is kept. When
						// highlighted, every segment uses the highlight color.
						for (int i = 0; i < series.m_lineWMatrices.Length; i++)
						{
							m_rd.SetTransform(TransformState.World, series.m_lineWMatrices[i]);

							int iPointIndex = series.m_pointsInPixels[i].Index;

							if (blink == true)
							{
								material.m_diffuseColor = colorLineHighlight;
							}
							else if (series.m_pointsType == PointsType3D.Points)
							{
								material.m_diffuseColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(series.m_points[iPointIndex].Color);
							}
							else if (series.m_pointsType == PointsType3D.CompactPointsColor)
							{
								material.m_diffuseColor = ColorRD.FromArgb(series.m_pointsCompactColored[iPointIndex].Color);
							}
							m_rd.SetMaterial(m_view3D.m_materialDefault);

							m_rd.ChangeVerticeColors3D(series.m_pointModelData, material.m_diffuseColor);
							m_rd.DrawMesh(series.m_pointModelData);
						}
					}
					else
					{
						// With a single color the shared mesh is recolored once before the loop
						// and set back to the line color after it.
						if (blink == true)
						{
							m_rd.ChangeVerticeColors3D(series.m_pointModelData, colorLineHighlight);
						}
						for (int i = 0; i < series.m_lineWMatrices.Length; i++)
						{
							m_rd.SetTransform(TransformState.World, series.m_lineWMatrices[i]);
							m_rd.DrawMesh(series.m_pointModelData);
						}
						if (blink == true)
						{
							m_rd.ChangeVerticeColors3D(series.m_pointModelData, series.m_lineStyle.m_color);
						}
					}

					if (series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal)
					{
						m_rd.EnableAntiAlias(true);
					}

					RestoreOITBlending(blendingEnabled);
				}
				// Line end

				m_rd.SetTransform(TransformState.World, m_mtxIdentity);
				m_rd.SetRenderState(RenderState.SpecularEnable, false);
				m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
				m_rd.SetMaterial(m_view3D.m_materialDefault);

				// Title
				if (series.m_title.m_bVisible == true && string.IsNullOrEmpty(series.m_title.m_strTitleText) == false)
				{
					// The title anchor is its world offset projected to screen pixels and
					// truncated to integers.
					SDX.Vector2 vScreenBase = m_view3D.Convert3DWorldCoordToScreenCoordVector(
						new SDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z));
					PointInt pointBase = new PointInt((int)vScreenBase.X, (int)vScreenBase.Y);

					// The measurement is cached in m_rectTextMeasured and recomputed only when it
					// is Empty, for example after the dirty path cleared it.
					if (series.m_title.m_rectTextMeasured.IsEmpty == true)
					{
						series.m_title.m_rectTextMeasured = this.amxcp(
							series.m_title.m_strTitleText, series.m_title.m_font);
					}

					// Centered both ways at the anchor. Shadow items are added to titleTexts
					// before the title item itself.
					BatchTextDrawItem titleItem = new BatchTextDrawItem(
						series.m_title, series.m_title,
						series.m_title.m_strTitleText,
						new ElvaRo.RenderingDefinitions.PointFloat(pointBase.X, pointBase.Y),
						series.m_title.m_font,
						series.m_title.m_color, Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(),
						series.m_title.m_dAngle,
						ref series.m_title.m_rectTextMeasured);

					titleTexts.AddRange(series.m_title.m_shadow.CreateShadowTexts(titleItem));
					titleTexts.Add(titleItem);

					#region Draw titles background, for anti text border correctness
					this.m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
					// Centers the background on the anchor. For example, an anchor of (200, 100)
					// with an 80×20 measurement gives a rectangle at (160, 90) of size 80×20.
					RectangleRD rectText = new RectangleRD(
						pointBase.X - series.m_title.m_rectTextMeasured.Width / 2,
						pointBase.Y - series.m_title.m_rectTextMeasured.Height / 2,
						series.m_title.m_rectTextMeasured.Width,
						series.m_title.m_rectTextMeasured.Height);

					m_PaintRectangle(rectText, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5F).ToChartType(), series.m_title.m_fill, false, RectangleRD.Empty,
						series.m_title.m_dAngle,
						series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.m_color1, series.m_title.m_border.m_color2,
						false);
					#endregion
				}

				// Lights set for this series are switched off before the next item is drawn.
				m_rd.DisableLights();
			}
		}

        /// <summary>
        /// Feeds the point shader. It loads BasicEffect if none is current and sets technique,
        /// camera matrix, eye position, shader indices, axis box minima, clipping flag, pixel size
        /// and emissive color. It then commits the values and calls amxrr. If loading fails,
        /// nothing is set.
        /// </summary>
        internal void amxsx(ElvaRo.WPF.ChartingMVVM.Series3D.PointLineSeries3D series, int effectArg1, int effectArg2, int effectArg3, ElvaRo.RenderingEngine.RenderingEngineBase.Material material)
        {
			if (m_rd.CurrentEffectLoaded() == false) m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BasicEffect, effectArg1, effectArg2, effectArg3, 0));

			if (m_rd.CurrentEffectLoaded() == true)
			{
				bool shape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D;

				m_rd.CurrentEffectSetTechnique("BasicEffect");
				m_rd.CurrentEffectSetValue("WorldViewProjection", m_view3D.m_camera.matViewProjection);
				m_rd.CurrentEffectSetValue("EyePosition", m_view3D.m_camera.relativeViewPos);

				// Bitmap 2D shapes use shader indices 16/7 plus the bitmap as BasicTexture, other
				// 2D shapes use 0/6, and 3D shapes use 0/0 with white diffuse and the material's
				// specular color.
				if (shape2D == true)
				{
					if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
					{
						m_rd.CurrentEffectSetValue("ShaderIndex", 16);
						m_rd.CurrentEffectSetValue("VSShaderIndex", 7);
						m_rd.CurrentEffectSetTexture("BasicTexture", series.m_pointStyle.m_shape2D.m_iBitmapResourceIndex);
					}
					else
					{
						m_rd.CurrentEffectSetValue("ShaderIndex", 0);
						m_rd.CurrentEffectSetValue("VSShaderIndex", 6);
					}
				}
				else
				{
					m_rd.CurrentEffectSetValue("ShaderIndex", 0);
					m_rd.CurrentEffectSetValue("VSShaderIndex", 0);
					m_rd.CurrentEffectSetValue("DiffuseColor", new SDX.Mathematics.Interop.RawColor4(1f, 1f, 1f, 1f));
					m_rd.CurrentEffectSetValue("SpecularColor", material.m_specularColor.ToRawColor4());
				}

				// The minima are half the view dimensions, negated; a width of 100 gives XMin =
				// -50.
				m_rd.CurrentEffectSetValue("XMin", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
				m_rd.CurrentEffectSetValue("YMin", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
				m_rd.CurrentEffectSetValue("ZMin", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));
				m_rd.CurrentEffectSetValue("ClipEnable", (m_bClipDrawingOnAxesRange == true ? 1 : 0));
				// Size is the reciprocal of the client size; an 800×600 client gives (0.00125,
				// 0.0016667).
				m_rd.CurrentEffectSetValue("Size", new SDX.Vector2(1f / this.m_iClientSizeW, 1f / this.m_iClientSizeH));

				// The caller has already mixed the highlight into material's emissive color;
				// unhighlighted series get zero emissive.
				if (series.IsHighlighted() == true)
				{
					m_rd.CurrentEffectSetValue("EmissiveColor", material.m_emissiveColor.ToRawColor4());

				}
				else
				{
					m_rd.CurrentEffectSetValue("EmissiveColor", new SDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
				}

				m_rd.CurrentEffectCommitChanges();

				this.amxrr(m_view3D);
			}
		}

        /// <summary>
        /// Collects the per-bar draw items of all visible series, rebuilding dirty ones, and sorts
        /// them far to near from the camera. It then draws each bar with its own world transform
        /// and highlight, followed by its value label and title. With no 3D view it reports a
        /// recoverable error and draws nothing.
        /// </summary>
        private void DrawBarSeries3D(List<ElvaRo.WPF.ChartingMVVM.Series3D.BarSeries3D> barSeriesList)
        {
			if (m_view3D == null)
			{
				this.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, "Drawing of BarSeries3D failed due to null reference.", null, false);
				return;
			}
			List<BarDrawItemData3D> listBarItemDrawData = new List<BarDrawItemData3D>();

			foreach (BarSeries3D item in barSeriesList)
			{
				if (item.m_bVisible == true)
				{
					if (item.m_bIsDrawDataDirty == true)
					{
						if (item != null) item.SetSubNodeOwners(m_view3D);
						item.RebuildDrawData();
					}

					// Items from all series go into one list, so the sort interleaves bars of
					// different series by distance.
					listBarItemDrawData.AddRange(item.m_listBarItemDrawData);
				}
			}

			foreach (BarDrawItemData3D b in listBarItemDrawData)
			{
				// Distances must be computed from the current eye position before sorting.
				b.CalculateDistanceToCamera(m_view3D.m_camera.relativeViewPos);
			}

			// most distant bars need to be drawn first
			Comparison<BarDrawItemData3D> comparison = new Comparison<BarDrawItemData3D>(amxsz);
			// amxsz orders by descending distance, so farther bars are drawn first.
			listBarItemDrawData.Sort(comparison);

			ElvaRo.WPF.BindableCharting.RDLight3DList rdLight3dlist = amxrn(m_view3D);
			m_rd.SetLighting(rdLight3dlist, m_view3D.m_camera.relativeViewPos);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
			// Projection scaling is recalculated before the margin area is read; that area becomes
			// the clip rectangle for all bars.
			m_view3D.CalcCameraProjectionScaling();
			RectangleRD rectMarginArea = m_view3D.m_rectfMarginArea;
			m_rd.SetClipRect(rectMarginArea);

			foreach (BarDrawItemData3D item in listBarItemDrawData)
			{
				BarSeries3D bs = item.Series;

				// Reset for every bar, because the label and title code below switches the
				// viewport to the whole client area.
				m_rd.SetViewPort(rectMarginArea);
				// bars
				m_rd.SetTransform(TransformState.World, item.WorldTransform);

				if (item.DrawData != null)
				{
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);


					// Highlight
					ElvaRo.RenderingEngine.RenderingEngineBase.Material currentMaterial = bs.m_material.m_material;
					// Blink uses the blink gradient and counts an active effect; any other mode
					// uses the simple gradient. Either is blended into the emissive color with
					// weight 50.
					if (item.Series.IsHighlighted() == true)
					{
						ColorRD cSeriesHighLight;

						if (item.Series.m_mouseHighlight == Highlight.Blink)
						{
							bs.m_bLastTranslation = true;
							++m_iActiveEffectCount;
							cSeriesHighLight = this.m_colorBlinkGradient;
						}
						else
						{
							bs.m_bLastTranslation = true;
							cSeriesHighLight = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
						}
						currentMaterial.m_emissiveColor = currentMaterial.m_emissiveColor.CalculateGradient(cSeriesHighLight, 50);
					}
					else
					{
						bs.m_bLastTranslation = false;
					}

					m_rd.SetMaterial(currentMaterial);
					m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
					m_rd.SetRenderState(RenderState.SpecularEnable, true);
					bool blendingEnabled = false;
					PrepareItemRenderingMode(bs, ref blendingEnabled, new DrawData[] { item.DrawData }, true);
					if (item.DrawData != null) m_rd.DrawWith3DDrawData(item.DrawData);
					RestoreOITBlending(blendingEnabled);

					m_rd.SetRenderState(RenderState.SpecularEnable, false);
				}

				// Value label: the text goes into the series' shared m_valueLabelStyle and is
				// anchored at the screen projection of the bar's bounding box maximum. It is drawn
				// over the full client viewport; under flat shading, Gouraud is used for the box
				// and Flat is restored afterwards. The projection is recalculated after each
				// viewport change.
				if (item.Text != null)
				{
					// value label
					m_view3D.CalcCameraProjectionScaling();
					SDX.Vector2 vScreenBar = m_view3D.Convert3DWorldCoordToScreenCoordVector(item.Bounds.Maximum);
					bs.m_valueLabelStyle.m_strTitleText = item.Text;
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());
					m_rd.SetViewPort(new RectangleRD(0, 0, this.m_iClientSizeW, this.m_iClientSizeH));
					m_view3D.CalcCameraProjectionScaling();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
					this.DrawTitleBox3D(new PointFloat(vScreenBar.X, vScreenBar.Y), bs.m_valueLabelStyle);
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.ToEngineShadeMode());

					m_view3D.CalcCameraProjectionScaling();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
				}

				// Same sequence as the value label, but using the item's own title object.
				if (item.Title != null && item.Title.m_bVisible == true)
				{
					// title
					m_view3D.CalcCameraProjectionScaling();
					SDX.Vector2 vScreenBar = m_view3D.Convert3DWorldCoordToScreenCoordVector(item.Bounds.Maximum);
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());
					m_rd.SetViewPort(new RectangleRD(0, 0, this.m_iClientSizeW, this.m_iClientSizeH));
					m_view3D.CalcCameraProjectionScaling();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
					DrawTitleBox3D(new PointFloat(vScreenBar.X, vScreenBar.Y), item.Title);
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.ToEngineShadeMode());

					m_view3D.CalcCameraProjectionScaling();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.matViewProjection);
				}
			}

			if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());

			if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.ToEngineShadeMode());
			// Leaves the device in the default 3D state: Z buffer on, identity world, no specular,
			// black ambient, default material and no lights.
			m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
			m_rd.SetTransform(TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(RenderState.SpecularEnable, false);
			m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialDefault);
			m_rd.DisableLights();
		}

        /// <summary>
        /// Comparison for descending distance: returns 1 when first is nearer, -1 when first is
        /// farther and 0 when equal. For example, distances 5 and 9 return 1, so the bar at 9 sorts
        /// ahead.
        /// </summary>
        private int amxsz(BarDrawItemData3D first, BarDrawItemData3D second)
        {
            if (first.DistanceToCamera < second.DistanceToCamera)
                return 1;
            return second.DistanceToCamera >= first.DistanceToCamera ? 0 : -1;
        }

        /// <summary>
        /// Draws the visible mesh models of one rendering order. A first pass rebuilds their draw
        /// data and counts them; with none, the device state is left untouched. Otherwise it sets
        /// the effect, lighting, camera matrices and sampler state once, and draws each model with
        /// its own wrap mode, culling, highlight tint and world transform. It finishes by resetting
        /// world, shading, culling, material and effect.
        /// </summary>
        private void DrawMeshModels(MeshModelRenderingOrder renderingOrder)
        {
            System.Collections.Generic.List<MeshModel> modelList = m_view3D.GetAllMeshModelSeries();
            int countInRenderingOrder = 0;
            foreach (MeshModel model in modelList) {
                if (model != null && model.m_bVisible && model.m_meshModelRenderingOrder == renderingOrder) {
                    // Rebuilds when the data is marked dirty, or when the mesh or its draw data is
                    // missing.
                    if (model.m_bIsDrawDataDirty || model.m_mesh == null || model.m_mesh.DrawData == null) {
                        model.SetSubNodeOwners(m_view3D);
                        model.RebuildDrawData();
                    }
                    countInRenderingOrder++;
                }
            }

            if (countInRenderingOrder > 0) {
                ElvaRo.WPF.BindableCharting.RDLight3DList relightList = amxrn(m_view3D);

                // Under DirectX 9 the effect is loaded with the enabled directional and point
                // light counts and shader index 23; other versions draw without an effect.
                if (m_rd.GetDirectX() == 9) {
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, this.m_iEnabledDirectionalLightCount, this.m_iEnabledPointLightCount, 0 }));
                    if (m_rd.CurrentEffectLoaded()) {
                        m_rd.CurrentEffectSetTechnique("BasicEffect");
                        m_rd.CurrentEffectSetValue("ShaderIndex", 23);
                    }
                }
                else {
                    m_rd.CurrentEffectSet(null);
                }
                m_rd.SetLighting(relightList, m_view3D.m_camera.relativeViewPos);

                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);

                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
                // Shared sampler state for mesh textures: border color 0, anisotropic minify and
                // magnify, and no mip filtering.
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.BorderColor, 0);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Anisotropic);
                m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MipFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);

                foreach (MeshModel model in modelList) {
                    // Like the first pass this skips null entries, and it also skips models whose
                    // mesh is still null after the rebuild.
                    if (model != null && model.m_bVisible && model.m_meshModelRenderingOrder == renderingOrder && model.m_mesh != null) {
                        ElvaRo.RenderingDefinitions.ColorRD new_ambient = ElvaRo.RenderingDefinitions.ColorRD.White;
                        ElvaRo.RenderingDefinitions.ColorRD new_specular = ElvaRo.RenderingDefinitions.ColorRD.White;

                        ElvaRo.RenderingDefinitions.ColorRD old_emissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                        ElvaRo.RenderingDefinitions.ColorRD new_emissive_wireframe = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                        ElvaRo.RenderingDefinitions.ColorRD new_emissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;
                        ElvaRo.RenderingDefinitions.ColorRD new_highlight_emissive = ElvaRo.RenderingDefinitions.ColorRD.Empty;

                        // The model's wrap mode is applied to all three texture axes.
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, (ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, (ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);
                        m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, (ElvaRo.RenderingDefinitions.TextureAddress)model.m_textureWrapMode);

                        m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, model.m_cull);

                        // For filled meshes the effect's DiffuseColor and SpecularColor come from
                        // the mesh material (diffuse is read into new_ambient); otherwise both
                        // stay white. old_emissive records the fill emissive so it can be written
                        // back after drawing.
                        if (model.m_bRenderFill && model.m_mesh != null) {
                            // Save changed colors for restore
                            old_emissive = model.m_mesh.Material.material.m_emissiveColor;

                            new_specular = model.m_mesh.Material.material.m_specularColor;
                            new_ambient = model.m_mesh.Material.material.m_diffuseColor;
                        }

                        // The wireframe is created on demand, and its emissive color is recorded
                        // to be written back after drawing.
                        if (model.m_bRenderWireframe) {
                            // Create wireframe for mesh model drawing if needed
                            model.CreateWireframeData();
                            // Save changed colors for restore
                            if (model.m_meshWireframe != null) {
                                new_emissive_wireframe = model.m_meshWireframe.Material.material.m_emissiveColor;
                            }
                        }
                        // Add highlighting effect to rendering material if needed
                        if (model.IsHighlighted()) {
                            if (model.m_mouseHighlight == Highlight.Blink) {
                                m_iActiveEffectCount++;
                                new_highlight_emissive = this.m_colorBlinkGradient;
                            }
                            else {
                                new_highlight_emissive = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                            }
                            if (model.m_mesh != null) {
                                new_emissive = model.m_mesh.Material.material.m_emissiveColor.CalculateGradient(new_highlight_emissive, 25d);
                            }
                        }

                        // Under DirectX 9 textured models get shader indices 24/9, alpha 1, the
                        // colors above and the axis box clip values. Untextured models clear the
                        // effect; a later textured model then reloads it through the
                        // CurrentEffectLoaded check.
                        if (m_rd.GetDirectX() == 9) {
                            if (model.m_bitmapData != null) {
                                if (!m_rd.CurrentEffectLoaded())
                                    m_rd.CurrentEffectSet(m_rd.LoadEffect(ElvaRo.RenderingDefinitions.EffectFlags.BasicEffect, new int[] { 0, this.m_iEnabledDirectionalLightCount, this.m_iEnabledPointLightCount, 0 }));

                                if (m_rd.CurrentEffectLoaded()) {
                                    m_rd.CurrentEffectSetTechnique("BasicEffect");
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 24);
                                    m_rd.CurrentEffectSetValue("VSShaderIndex", 9);
                                    m_rd.CurrentEffectSetValue("Alpha", 1.0f);

                                    m_rd.CurrentEffectSetValue("DiffuseColor", new_ambient.ToRawColor4());
                                    m_rd.CurrentEffectSetValue("SpecularColor", new_specular.ToRawColor4());
                                    m_rd.CurrentEffectSetValue("WorldViewProjection", m_view3D.m_camera.matViewProjection);
                                    m_rd.CurrentEffectSetValue("EyePosition", m_view3D.m_camera.relativeViewPos);

                                    m_rd.CurrentEffectSetValue("XMin", (float)(-m_view3D.m_dimensions.m_dWidth / 2));
                                    m_rd.CurrentEffectSetValue("YMin", (float)(-m_view3D.m_dimensions.m_dHeight / 2));
                                    m_rd.CurrentEffectSetValue("ZMin", (float)(-m_view3D.m_dimensions.m_dDepth / 2));

                                    m_rd.CurrentEffectSetValue("ClipEnable", (this.m_bClipDrawingOnAxesRange == true ? 1 : 0));
                                    m_rd.CurrentEffectCommitChanges();

                                    amxrr(m_view3D);
                                }
                            }
                            else {
                                m_rd.CurrentEffectSet(null);
                            }
                        }

                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, model.m_worldTransformMatrice);
                        bool dirtyBit_oldBlendingEnabled = false;
                        // Fill and wireframe draw data are passed together; a missing one is
                        // passed as null, and PrepareItemRenderingMode skips nulls.
                        PrepareItemRenderingMode(model, ref dirtyBit_oldBlendingEnabled, new ElvaRo.RenderingEngine.DrawData[] { model.m_mesh != null ? model.m_mesh.DrawData : null, model.m_meshWireframe != null ? model.m_meshWireframe.DrawData : null }, true);

                        if (model.m_mesh != null) {
                            m_rd.DrawEngineMesh(model.m_mesh, model.m_meshWireframe, model.m_bRenderFill, model.m_bRenderWireframe, (ElvaRo.RenderingDefinitions.Cull)model.m_cull, model.m_shadeMode.ToEngineShadeMode(), new_emissive);

                            // Restore things that are changed
                            if (!old_emissive.IsEmpty) {
                                model.m_mesh.Material.material.m_emissiveColor = old_emissive;
                            }
                        }
                        if (!new_emissive_wireframe.IsEmpty
                            && model.m_meshWireframe != null) {
                            model.m_meshWireframe.Material.material.m_emissiveColor = new_emissive_wireframe;
                        }
                        this.RestoreOITBlending(dirtyBit_oldBlendingEnabled);
                    }
                }

                // Resets state for whatever is drawn next: identity world, Gouraud shading, no
                // culling, default material and no effect.
                m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, m_mtxIdentity);
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.None);
                m_rd.SetMaterial(m_view3D.m_materialDefault);

                m_rd.CurrentEffectSet(null);

            }
        }

        /// <summary>
        /// Returns material unchanged unless meshModel is the object under the mouse and its
        /// highlight is not None. In that case it returns a new material with the same colors and
        /// power but an emissive color blended with weight 50 toward the blink or simple gradient.
        /// A mode other than Blink or Simple blends the emissive color with itself.
        /// </summary>
        private ElvaRo.RenderingEngine.RenderingEngineBase.Material GetHighlightedMaterial(ElvaRo.RenderingEngine.RenderingEngineBase.Material material, ElvaRo.WPF.ChartingMVVM.Views.View3D.MeshModel meshModel)
        {
            if (this.m_view3D.m_mousedObject.Item == meshModel && meshModel.m_mouseHighlight != Highlight.None)
            {
                ElvaRo.RenderingEngine.RenderingEngineBase.Material withoutLight = default(ElvaRo.RenderingEngine.RenderingEngineBase.Material);
                withoutLight.m_ambientColor = material.m_ambientColor;
                withoutLight.m_diffuseColor = material.m_diffuseColor;
                ColorRD rhs = material.m_emissiveColor;
                if (meshModel.m_mouseHighlight == Highlight.Blink)
                {
                    this.m_iActiveEffectCount++;
                    rhs = this.m_colorBlinkGradient;
                }
                else if (meshModel.m_mouseHighlight == Highlight.Simple)
                    rhs = InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                withoutLight.m_emissiveColor = material.m_emissiveColor.CalculateGradient(rhs, 50.0);
                withoutLight.m_fSpecularPower = material.m_fSpecularPower;
                withoutLight.m_specularColor = material.m_specularColor;
                return withoutLight;
            }
            return material;
        }

        /// <summary>
        /// Draws one boxed 3D title at a screen position straight away. It measures the text if
        /// needed, uses the highlight color when the title is moused, and places shadow texts ahead
        /// of the title text. The final position comes from GetLabelPosition. The rectangle is
        /// stored in m_rectDraw for UpdateDrawRectWPF, and the box and text are painted with the Z
        /// buffer off, so they appear over 3D geometry.
        /// </summary>
        private void DrawTitleBox3D(PointFloat position, ElvaRo.WPF.ChartingMVVM.Titles.SeriesTitle3DBase title)
        {
            if ((title.m_rectTextMeasured == RectangleRD.Empty))
            {
                title.m_rectTextMeasured = this.amxcp(title.m_strTitleText, title.m_font);
            }
            List<BatchTextDrawItem> textCreationParamsList = new List<BatchTextDrawItem>();
            ElvaRo.RenderingDefinitions.PointFloat pos = new ElvaRo.RenderingDefinitions.PointFloat(position.X, position.Y);
            BatchTextDrawItem creationParams = new BatchTextDrawItem(title, title, title.m_strTitleText, pos, title.m_font, title.m_color, 0.0f, 0.0f, title.m_dAngle, ref title.m_rectTextMeasured);
            if ((title == this.m_activeView3D.m_mousedObject.Item && title.m_mouseHighlight != Highlight.None))
            {
                creationParams.m_color = this.GetHighlightColor(title);
            }
            textCreationParamsList.AddRange(title.m_shadow.CreateShadowTexts(creationParams));
            textCreationParamsList.Add(creationParams);
            ElvaRo.RenderingDefinitions.PointFloat drawnTextPosition = this.GetLabelPosition(creationParams, this.amxcp);
            // The box is centered on the final text position: at (300, 50) with a 60×16
            // measurement it starts at (270, 42).
            RectangleRD rectangleRd = new RectangleRD(drawnTextPosition.X - title.m_rectTextMeasured.Width / 2f, drawnTextPosition.Y - title.m_rectTextMeasured.Height / 2f, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);

            // The casts truncate toward zero when copying into the integer draw rectangle.
            title.m_rectDraw.X = (int)rectangleRd.Location.X;
            title.m_rectDraw.Y = (int)rectangleRd.Location.Y;
            title.m_rectDraw.Width = (int)rectangleRd.Size.Width;
            title.m_rectDraw.Height = (int)rectangleRd.Size.Height;
            title.UpdateDrawRectWPF();

            if (this.m_rd.GetDirectX() == FeatureNumberViewPie3D)
            {
                this.m_rd.InitializeXYDraw();
            }
            this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZEnable, global::ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
            ElvaRo.RenderingDefinitions.PointFloat mixPoint = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
            this.m_PaintRectangle(rectangleRd, mixPoint.ToChartType(), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);
            this.m_rd.DrawRotatedStringBatch(textCreationParamsList, false);
            // Z writes are re-enabled and the device is prepared for 3D again, so the caller can
            // continue drawing bars.
            this.m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);
            this.m_rd.PrepareFor3D(this.m_view3D.m_bUseFlatShading);
        }

        /// <summary>
        /// Sends the fade parameters to the current effect, doing nothing if none is loaded. Alpha
        /// 1 is paired with the front Z of -depth/2 and the fade factor with +depth/2. The factor
        /// is 1 - m_dFadeAway/100, clamped to [0, 1]: 30 gives 0.7 and 150 gives 0. When
        /// m_dFadeAway is 0 or less, both ends get alpha 1. With depth 200 the Z values are -100
        /// and 100.
        /// </summary>
        private void SetFadeAwayEffectParameters(ElvaRo.WPF.ChartingMVVM.Series3D.SurfaceSeries3DBase series)
        {
            bool fadeAway = false;
            float fadeFactor = 0.0f;
            if (series.m_dFadeAway > 0.0)
            {
                fadeAway = true;
                fadeFactor = 1f - (float)series.m_dFadeAway / 100f;
                if (fadeFactor > 1.0)
                    fadeFactor = 1f;
                if (fadeFactor < 0.0)
                    fadeFactor = 0.0f;
            }
            if (!this.m_rd.CurrentEffectLoaded())
                return;
            if (fadeAway)
            {
                this.m_rd.CurrentEffectSetValue("FadeawayZ1", (float)(-this.m_view3D.m_dimensions.m_dDepth / 2.0));
                this.m_rd.CurrentEffectSetValue("FadeawayA1", 1f);
                this.m_rd.CurrentEffectSetValue("FadeawayZ2", (float)(this.m_view3D.m_dimensions.m_dDepth / 2.0));
                this.m_rd.CurrentEffectSetValue("FadeawayA2", fadeFactor);
                this.m_rd.CurrentEffectCommitChanges();
            }
            else
            {
                this.m_rd.CurrentEffectSetValue("FadeawayZ1", (float)(-this.m_view3D.m_dimensions.m_dDepth / 2.0));
                this.m_rd.CurrentEffectSetValue("FadeawayA1", 1f);
                this.m_rd.CurrentEffectSetValue("FadeawayZ2", (float)(this.m_view3D.m_dimensions.m_dDepth / 2.0));
                this.m_rd.CurrentEffectSetValue("FadeawayA2", 1f);
                this.m_rd.CurrentEffectCommitChanges();
            }
        }
        // EnableOITRendering is SetSeriesRenderTarget (LanneRen.WPF.ChartingMVVM.cs, same body); the 3D series passes above call these.
        /// <summary>
        /// Prepares one transparent item for drawing. ShaderApproximation only sets
        /// usedOITBlending, so the caller must later call RestoreOITBlending. OrderingTriangles
        /// sorts each item's triangles back to front from the camera once, then clears the flag, so
        /// moving the camera does not sort again until the flag is set again. Null entries in the
        /// draw data are skipped.
        /// </summary>
        private void PrepareItemRenderingMode(TransparencyRenderItem item, ref bool usedOITBlending, DrawData[] listDrawData, bool enableOIT = true)
        {
            switch (item.m_transparencyRenderMode)
            {
                case TransparencyRenderMode.ShaderApproximation: { usedOITBlending = true; break; }
                case TransparencyRenderMode.Unordered: { break; }
                case TransparencyRenderMode.OrderingTriangles:
                    {
                        if (item.m_bRequireOrderingOfTriangles)
                        {
                            foreach (var dd in listDrawData)
                            {
                                if (dd != null)
                                {
                                    m_rd.Order3DTriangles(dd, this.m_view3D.m_camera.relativeViewPos);
                                }
                            }

                            item.m_bRequireOrderingOfTriangles = false;
                        }
                        break;
                    }
            }

            // enableOIT defaults to true and every call in this file passes true, so
            // SetSeriesRenderTarget runs for each item whatever its transparency mode, including
            // Unordered.
            if (enableOIT)
            {
                this.SetSeriesRenderTarget(item);
            }
        }

        /// <summary>
        /// Must receive the flag set by PrepareItemRenderingMode for the same item; only
        /// ShaderApproximation items set it, so only they trigger RestoreFromBlendOITRendering.
        /// </summary>
        private void RestoreOITBlending(bool usedOITBlending)
        {
            if (usedOITBlending)
            {
                this.m_rd.RestoreFromBlendOITRendering();
            }
        }
    }
    #endregion
}

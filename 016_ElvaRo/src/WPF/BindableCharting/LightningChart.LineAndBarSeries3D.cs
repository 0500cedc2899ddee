/*
 * Draws 3D point-line series and 3D bar series through the chart's rendering device m_rd, and
 * rebuilds a series' draw data first when it is marked dirty. Point-line drawing runs in three
 * stages: points, then the line with its intersection-point meshes, then the title. Each stage
 * sets its own transforms, material, render states and blending, and the method ends by putting
 * back an identity world transform, no specular, black ambient, the empty material and no lights.
 * On DirectX 9 the points are drawn through a BasicEffect whose parameters
 * SetupD9ForPLS3DPointRendering fills between the effect's begin and end calls. Bar drawing
 * gathers the bar items of all visible series, sorts them so the farthest from the camera comes
 * first, then draws each bar followed by its value label and title in screen space.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;
using System.ComponentModel.Design;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using SRD = System.Drawing;
using SWF = System.Windows.Forms;
using SD = System.Diagnostics;
using SRE = System.Runtime.InteropServices;
using SC = System.Collections;
using SDX = SharpDX;
using ElvaRo.Common.InternalExtensions;
using SharpDX;
using T3D = ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Titles;
using D3D9 = SharpDX.Direct3D9;
using DXGI = SharpDX.DXGI;
using D3D = SharpDX.Direct3D;
using PixelFormatSD = System.Drawing.Imaging.PixelFormat;

namespace ElvaRo.WPF.BindableCharting
{
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region private method PointLinesDrawing

		/// <summary>
		/// Drawing of PointLineSeries3D
		/// </summary>
		private void DrawPointLineSeries(PointLineSeries3D series, out List<BatchTextDrawItem> listTitles,
		int maxContourPaletteStepCount, int directionalLightCount, int pointLightCount)
		{
			// The list is assigned before anything else, so a hidden series still hands back an
			// empty list rather than null. Title text items are returned to the caller for batched
			// text drawing; only the title background is drawn here.
			listTitles = new List<BatchTextDrawItem>();

			if (series.m_bVisible == true)
			{
				// Clearing the measured title rectangle after a rebuild makes the title code below
				// measure the text again with the current string and font.
				if (series.m_bIsDrawDataDirty == true)
				{
					if (series != null) series.SetSubNodeOwners(m_view3D);
					series.RebuildDrawData();
					// force re-measure
					series.m_title.m_rectTextMeasured = RectangleRD.Empty;
				}


				bool bHasTransformMatricesForPoints = (series.m_aWorldTransformMatrices != null && series.m_aWorldTransformMatrices.Length > 0);


				// View and projection come from the view's camera and are set once for the points,
				// lines and intersection meshes drawn below.
				m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
				m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);


				// DRAW POINTS
				m_rd.SetMaterial(m_view3D.m_materialNone);
				m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
				m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);

				this.SuppressLightningFromEffect(false);

				if (series.m_bPointsVisible == true && series.m_pointStyle != null)
				{

					// The DirectX version picks the path. On 9 the material reaches the GPU
					// through effect parameters; on other versions it goes through SetMaterial.
					bool bDirectX9Used = m_rd.GetDirectX() == 9;

					// The effect is loaded with the palette step count and the light counts the
					// caller passes, so the shader matches the current light setup.
					if (bDirectX9Used == true && m_rd.CurrentEffectLoaded() == false)
					{
						m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BasicEffect, maxContourPaletteStepCount, directionalLightCount, pointLightCount, 0));

						this.SuppressLightningFromEffect(false);
					}

					// bIsShape2D also requires m_shape2D to be non-null, and that guards the
					// m_shape2D uses in the 2D branch below.
					bool bIsShape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D && series.m_pointStyle.m_shape2D != null;

					ElvaRo.RenderingEngine.RenderingEngineBase.Material materialLocal = series.m_material.m_material;
					// The emissive color is saved before the highlight changes it. It is put back
					// after drawing only on the 3D-shape path.
					ColorRD colorBackup = materialLocal.m_emissiveColor;

					// Set emissive color for highlight and restore if needed.
					ColorRD cPointHighlight;
					// Blink takes the chart's current blink gradient color and counts one active
					// effect. Simple takes the default highlight gradient. Any other mode uses the
					// material's own emissive color as the tint. In every case the emissive
					// becomes CalculateGradient(tint, 50), and m_bIsDrawnHighlighted records
					// whether Blink or Simple was applied.
					if (series.IsHighlighted() == true)
					{
						if (series.m_mouseHighlight == Highlight.Blink)
						{
							series.m_bIsDrawnHighlighted = true;

							m_iActiveEffectCount++;
							cPointHighlight = this.m_colorBlinkGradient;
						}
						else if (series.m_mouseHighlight == Highlight.Simple)
						{
							series.m_bIsDrawnHighlighted = true;
							cPointHighlight = DefaultColors.SimpleHighlightGradient.ToColorRD();
						}
						else{
							series.m_bIsDrawnHighlighted = false;
							cPointHighlight = materialLocal.m_emissiveColor;
						}

						materialLocal.m_emissiveColor = materialLocal.m_emissiveColor.CalculateGradient(cPointHighlight, 50);
						if (bDirectX9Used == false) m_rd.SetMaterial(materialLocal);
					}
					else
					{
						// When the series is not highlighted, the emissive is cleared to
						// transparent black. With individual point colors, other than
						// CompactPoints, the shared white-diffuse material is set in place of the
						// series material, and it is given the series' specular color.
						series.m_bIsDrawnHighlighted = false;
						materialLocal.m_emissiveColor = ColorRD.FromArgb(0, 0, 0, 0);
						if (bDirectX9Used == false)
						{
							if (series.m_bIndividualPointColors == true && series.m_pointsType != PointsType3D.CompactPoints)
							{
								m_view3D.m_materialDiffuseWhite.m_specularColor = materialLocal.m_specularColor;
								m_rd.SetMaterial(m_view3D.m_materialDiffuseWhite);
							}
							else
							{
								m_rd.SetMaterial(materialLocal);
							}
						}
					}

					// 3D shapes get the view's lights and the eye position, and alpha blending is
					// on only when compact colored points carry alpha. 2D shapes are drawn unlit:
					// specular off, black ambient, and the empty material unless highlighted,
					// which keeps the highlight material set above.
					if (bIsShape2D == false)
					{
						m_rd.SetLighting(CreateRELightsList(m_view3D), m_view3D.m_camera.m_vLocation);
						m_rd.SetRenderState(RenderState.AlphaBlendEnable, series.m_bHasAlphaColorWithCompactColoredPoints);
						m_rd.SetTransform(TransformState.World, m_mtxIdentity);
						m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
					}
					else
					{
						m_rd.SetTransform(TransformState.World, m_mtxIdentity);
						m_rd.SetRenderState(RenderState.SpecularEnable, false);
						m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());

						if (series.IsHighlighted() == false) m_rd.SetMaterial(m_view3D.m_materialNone);

						// For bitmap shapes, sampler stage 0 filters linearly when antialiasing is
						// on and uses no filtering otherwise.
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

						// Culling is off for 2D shapes, so their faces are drawn whatever their
						// winding order.
						m_rd.SetRenderState(RenderState.CullMode, Cull.None);
					}

					m_rd.SetRenderState(RenderState.SpecularEnable, !bIsShape2D);
					
					// The effect is begun with pass 0 here and must be ended with EndPass and End
					// after the single draw call below.
					if (bDirectX9Used == true)
					{
						SetupD9ForPLS3DPointRendering(series, maxContourPaletteStepCount, directionalLightCount, pointLightCount, materialLocal);
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass(0);
					}

					bool blendingEnabled = false;
					// PrepareItemRenderingMode may set blendingEnabled. That flag goes back to
					// RestoreOITBlending after the draw, so each prepare is paired with a restore.
					PrepareItemRenderingMode(series, ref blendingEnabled, new DrawData[] { series.m_ddPointsOptimized }, true);
					m_rd.DrawWith3DDrawData(series.m_ddPointsOptimized);

					if (bDirectX9Used == true)
					{
						m_rd.CurrentEffectEndPass();
						m_rd.CurrentEffectEnd();

						// The effect's emissive parameter is reset to transparent black, so a
						// highlight tint does not stay on the effect for its next use.
						m_rd.CurrentEffectSetValue("EmissiveColor", ColorRD.FromArgb(0, 0, 0, 0).ToRawColor4());
					} 

					// The 2D path turns counterclockwise culling back on. The 3D path restores the
					// saved emissive color and leaves alpha blending enabled.
					if (bIsShape2D == true)
					{
						m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
					}
					else
					{
						materialLocal.m_emissiveColor = colorBackup;

						m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
					}

					// The current effect is cleared, so drawing that follows does not run through
					// the point effect.
					m_rd.CurrentEffectSet(null);
					
					RestoreOITBlending(blendingEnabled);
				}
				// Points end

				// DRAW LINES
				if (series.m_bLineVisible == true && series.m_lineStyle != null && series.m_ddLine != null)
				{
					// Set color for highlight if needed.

					bool blink = false;
					// The line is highlighted when the series is the view's moused object or is
					// itself highlighted. Blink and Simple both set blink, which means the vertex
					// colors are replaced for this draw. With any other mode colorLineHighlight
					// stays the line style color.
					ColorRD colorLineHighlight = series.m_lineStyle.m_color;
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
							colorLineHighlight = colorLineHighlight.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
							blink = true;
						}
					}

					// The original line color is kept to undo the vertex recoloring after the line
					// is drawn.
					ColorRD colorLineBackup = series.m_lineStyle.m_color;
					if (blink == true)
					{
						m_rd.ChangeVerticeColors3D(series.m_ddLine, colorLineHighlight);
					}

					m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
					// The material copies the series material but takes the highlight color as
					// diffuse. Only its diffuse color is read below, to recolor the
					// intersection-point meshes.
					ElvaRo.RenderingEngine.RenderingEngineBase.Material material = new ElvaRo.RenderingEngine.RenderingEngineBase.Material();
					material.m_ambientColor = series.m_material.m_material.m_ambientColor;
					material.m_diffuseColor = colorLineHighlight;
					material.m_specularColor = series.m_material.m_material.m_specularColor;
					material.m_emissiveColor = series.m_material.m_material.m_emissiveColor;
					material.m_fSpecularPower = series.m_material.m_material.m_fSpecularPower;

					// Shading is enabled only for LineOptimization.NormalWithShading and disabled
					// for every other optimization.
					bool enableShading = series.m_lineStyle.m_enumLineOptimization == LineOptimization.NormalWithShading;

					this.EnableShading(enableShading);
					
					m_rd.SetMaterial(m_view3D.m_materialNone);

					bool blendingEnabled = false;
					PrepareItemRenderingMode(series, ref blendingEnabled, new DrawData[] { series.m_ddLine }, true);
					this.m_rd.DrawWith3DDrawData(series.m_ddLine);

					// A multi-color line cannot get its per-point colors back by a single recolor.
					// A single-color line has its saved color written back into the vertices.
					if (blink == true)
					{
						if (series.m_bMultiColorLine == true)
						{
							// point color highlights are not supported, regenerate default ones
							series.FreeDrawData();
						}
						else
						{
							m_rd.ChangeVerticeColors3D(series.m_ddLine, colorLineBackup);
						}
					}

					// Intersection-point meshes are drawn only for a non-Normal optimization, a
					// solid pattern and a non-empty matrix array. One mesh is drawn per matrix,
					// with the world transform set to that matrix.
					if(series.m_lineStyle.m_enumLineOptimization != LineOptimization.Normal && series.m_lineStyle.m_enumPattern == LinePattern.Solid &&
						series.m_aWorldTransformMatricesForLineIntersectionPoints != null && series.m_aWorldTransformMatricesForLineIntersectionPoints.Length > 0
					  )
					if(series.m_bMultiColorLine == true)
					{
						// Each intersection i reads m_aCoordsW[i].Index to find its source point,
						// so m_aCoordsW must hold at least as many entries as there are matrices.
						// Blink forces the highlight color. For point types other than Points and
						// CompactPointsColor, the diffuse keeps its earlier value, which is the
						// line color when not highlighted.
						for (int i = 0; i < series.m_aWorldTransformMatricesForLineIntersectionPoints.Length; i++)
						{
							m_rd.SetTransform(TransformState.World, series.m_aWorldTransformMatricesForLineIntersectionPoints[i]);

							int iPointIndex = series.m_aCoordsW[i].Index;

							if (blink == true)
							{
								material.m_diffuseColor = colorLineHighlight;
							}
							else if (series.m_pointsType == PointsType3D.Points)
							{
								material.m_diffuseColor = series.m_points[iPointIndex].Color.ToColorRD();
							}
							else if (series.m_pointsType == PointsType3D.CompactPointsColor)
							{
								material.m_diffuseColor = ColorRD.FromArgb(series.m_pointsCompactColored[iPointIndex].Color);
							}
							m_rd.SetMaterial(m_view3D.m_materialNone);

							m_rd.ChangeVerticeColors3D(series.m_meshLineIntersectionPoint, material.m_diffuseColor);
							m_rd.DrawMesh(series.m_meshLineIntersectionPoint);
						}
					}
					else
					{
						// With a single color the shared mesh is recolored once before the loop
						// and reset to the line style color after it, not once per point.
						if (blink == true)
						{
							m_rd.ChangeVerticeColors3D(series.m_meshLineIntersectionPoint, colorLineHighlight);
						}
						for (int i = 0; i < series.m_aWorldTransformMatricesForLineIntersectionPoints.Length; i++)
						{
							m_rd.SetTransform(TransformState.World, series.m_aWorldTransformMatricesForLineIntersectionPoints[i]);
							m_rd.DrawMesh(series.m_meshLineIntersectionPoint);
						}
						if (blink == true)
						{
							m_rd.ChangeVerticeColors3D(series.m_meshLineIntersectionPoint, series.m_lineStyle.m_color);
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
				// After points and lines, the shared device state is reset to identity world, no
				// specular, black ambient and the empty material before the title is drawn.
				m_rd.SetRenderState(RenderState.SpecularEnable, false);
				m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
				m_rd.SetMaterial(m_view3D.m_materialNone);

				// Title
				if (series.m_title.m_bVisible == true && string.IsNullOrEmpty(series.m_title.m_strTitleText) == false)
				{
					// The title's world offset is projected to screen coordinates and truncated to
					// whole pixels.
					SDX.Vector2 vScreenBase = m_view3D.Convert3DWorldCoordToScreenCoord(
						new SDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z));
					PointInt pointBase = new PointInt((int)vScreenBase.X, (int)vScreenBase.Y);

					// The measurement is cached in m_rectTextMeasured. It is measured again only
					// when empty, which happens after a draw-data rebuild or on first draw.
					if (series.m_title.m_rectTextMeasured.IsEmpty == true)
					{
						series.m_title.m_rectTextMeasured = this.m_measureString(
							series.m_title.m_strTitleText, series.m_title.m_font);
					}

					BatchTextDrawItem titleItem = new BatchTextDrawItem(
						series.m_title, series.m_title,
						series.m_title.m_strTitleText,
						new ElvaRo.RenderingDefinitions.PointFloat(pointBase.X, pointBase.Y),
						series.m_title.m_font,
						series.m_title.m_color, Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(),
						series.m_title.m_dAngle,
						ref series.m_title.m_rectTextMeasured);

					// Shadow items are added before the main item, so the main text lands on top
					// when the list is drawn in order.
					listTitles.AddRange(series.m_title.m_shadow.MakeShadowBatchTextDrawItems(titleItem));
					listTitles.Add(titleItem);

					#region Draw titles background, for anti text border correctness
					// The background is centered on the projected point. For example, base
					// (400,300) and measured text 80×20 give the rectangle (360,290,80,20),
					// rotated by the title angle about its center point (0.5,0.5).
					this.m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
					RectangleRD rectText = new RectangleRD(
						pointBase.X - series.m_title.m_rectTextMeasured.Width / 2,
						pointBase.Y - series.m_title.m_rectTextMeasured.Height / 2,
						series.m_title.m_rectTextMeasured.Width,
						series.m_title.m_rectTextMeasured.Height);

					DrawRectFillRotatedBordered(rectText, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5F), series.m_title.m_fill, false, RectangleRD.Empty,
						series.m_title.m_dAngle,
						series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.m_color1, series.m_title.m_border.m_color2,
						false);
					#endregion
				}

				m_rd.DisableLights();
			}
		}
#pragma warning disable CS0219
		/// <summary>
		/// The effect is loaded only when none is loaded, and its parameters are filled only if
		/// loading succeeded. ShaderIndex and VSShaderIndex select shader variants for bitmap 2D
		/// shapes (which also bind the bitmap texture), other 2D shapes, and 3D shapes (which set a
		/// white diffuse and the material's specular color).
		/// </summary>
		internal void SetupD9ForPLS3DPointRendering(PointLineSeries3D series, int maxContourPaletteStepCount, int directionalLightCount, int pointLightCount, ElvaRo.RenderingEngine.RenderingEngineBase.Material material)
		{
			if (m_rd.CurrentEffectLoaded() == false) m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BasicEffect, maxContourPaletteStepCount, directionalLightCount, pointLightCount, 0));

			if (m_rd.CurrentEffectLoaded() == true)
			{
				bool shape2D = series.m_pointStyle.m_shapeType == ShapeType.Shape2D;

				m_rd.CurrentEffectSetTechnique("BasicEffect");
				m_rd.CurrentEffectSetValue("WorldViewProjection", m_view3D.m_camera.m_viewAndProjMtx);
				m_rd.CurrentEffectSetValue("EyePosition", m_view3D.m_camera.m_vLocation);

				if (shape2D == true)
				{
					if (series.m_pointStyle.m_shape2D.m_enumShape == Shape.Bitmap)
					{
						m_rd.CurrentEffectSetValue("ShaderIndex", 16);
						m_rd.CurrentEffectSetValue("VSShaderIndex", 7);
						m_rd.CurrentEffectSetTexture("BasicTexture", series.m_pointStyle.m_shape2D.m_texture);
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

				// The minima are the negative half-dimensions of the 3D view box. For example, a
				// width of 200 gives an XMin of -100. ClipEnable is 1 when drawing is clipped to
				// the axes range and 0 otherwise.
				m_rd.CurrentEffectSetValue("XMin", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
				m_rd.CurrentEffectSetValue("YMin", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
				m_rd.CurrentEffectSetValue("ZMin", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));
				m_rd.CurrentEffectSetValue("ClipEnable", (m_bClipDrawingOnAxesRange == true ? 1 : 0));
				// Size is one pixel in normalized units. An 800×600 client gives (0.00125, about
				// 0.001667), and a zero client dimension gives float infinity.
				m_rd.CurrentEffectSetValue("Size", new SDX.Vector2(1f / this.m_iClientSizeW, 1f / this.m_iClientSizeH));

				if (series.IsHighlighted() == true)
				{
					// The emissive parameter receives the tint that DrawPointLineSeries already
					// put on the material. Unhighlighted series get transparent black.
					m_rd.CurrentEffectSetValue("EmissiveColor", material.m_emissiveColor.ToRawColor4());

				}
				else
				{
					m_rd.CurrentEffectSetValue("EmissiveColor", new SDX.Mathematics.Interop.RawColor4(0, 0, 0, 0));
				}

				// Changes are committed before the lights are pushed to the effect by
				// SetLightingToBasicEffect.
				m_rd.CurrentEffectCommitChanges();

				this.SetLightingToBasicEffect(m_view3D);
			}
		}
#pragma warning restore CS0219
		#endregion


		#region BarSeries3D Drawing Methods

		private void DrawBarSeries3D(List<BarSeries3D> seriesList)
		{
			// Without a 3D view the failure is reported as a recoverable error and nothing is
			// drawn.
			if (m_view3D == null)
			{
				this.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, "Drawing of BarSeries3D failed due to null reference.", null, false);
				return;
			}
			List<BarItemDrawData> listBarItemDrawData = new List<BarItemDrawData>();

			// Bar items from all visible series are merged into one list, so the depth sort below
			// orders bars across series, not just within each series.
			foreach (BarSeries3D item in seriesList)
			{
				if (item.m_bVisible == true)
				{
					if (item.m_bIsDrawDataDirty == true)
					{
						if (item != null) item.SetSubNodeOwners(m_view3D);
						item.RebuildDrawData();
					}

					listBarItemDrawData.AddRange(item.m_listBarItemDrawData);
				}
			}

			// Every item's camera distance must be computed before sorting, because the comparison
			// reads m_dDistanceToCamera.
			foreach (BarItemDrawData b in listBarItemDrawData)
			{
				b.CalculateDistanceToCamera(m_view3D.m_camera.m_vLocation);
			}

			// most distant bars need to be drawn first
			Comparison<BarItemDrawData> comparison = new Comparison<BarItemDrawData>(CompareBarItemDrawData);
			// List.Sort is not stable, so items at equal distance may come out in any order.
			listBarItemDrawData.Sort(comparison);

			// Lights, view, projection and the clip rectangle are set once for all bars.
			RDLight3DList rdLight3dlist = CreateRELightsList(m_view3D);
			m_rd.SetLighting(rdLight3dlist, m_view3D.m_camera.m_vLocation);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.m_viewMtx);
			m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.m_projectionMtx);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
			m_view3D.UpdateAspectRatio();
			RectangleRD rectMarginArea = m_view3D.m_rectfMarginArea;
			m_rd.SetClipRect(rectMarginArea);

			foreach (BarItemDrawData item in listBarItemDrawData)
			{
				BarSeries3D bs = item.m_barSeries;

				// The viewport is reset to the margin area for each item, because the label and
				// title drawing below switch it to the whole client area.
				m_rd.SetViewPort(rectMarginArea);
				// bars
				m_rd.SetTransform(TransformState.World, item.m_worldTransformMatrix);

				if (item.m_ddDrawData != null)
				{
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);


					// Highlight
					ElvaRo.RenderingEngine.RenderingEngineBase.Material currentMaterial = bs.m_material.m_material;
					// Blink uses the blink gradient and counts one active effect. Every other mode
					// uses the simple highlight gradient. The emissive of the series' material is
					// tinted in place, and this method does not reset it afterwards.
					if (item.m_barSeries.IsHighlighted() == true)
					{
						ColorRD cSeriesHighLight;

						if (item.m_barSeries.m_mouseHighlight == Highlight.Blink)
						{
							bs.m_bIsDrawnHighlighted = true;
							++m_iActiveEffectCount;
							cSeriesHighLight = this.m_colorBlinkGradient;
						}
						else
						{
							bs.m_bIsDrawnHighlighted = true;
							cSeriesHighLight = DefaultColors.SimpleHighlightGradient.ToColorRD();
						}
						currentMaterial.m_emissiveColor = currentMaterial.m_emissiveColor.CalculateGradient(cSeriesHighLight, 50);
					}
					else
					{
						bs.m_bIsDrawnHighlighted = false;
					}

					m_rd.SetMaterial(currentMaterial);
					m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
					m_rd.SetRenderState(RenderState.SpecularEnable, true);
					bool blendingEnabled = false;
					PrepareItemRenderingMode(bs, ref blendingEnabled, new DrawData[] { item.m_ddDrawData }, true);
					if (item.m_ddDrawData != null) m_rd.DrawWith3DDrawData(item.m_ddDrawData);
					RestoreOITBlending(blendingEnabled);

					m_rd.SetRenderState(RenderState.SpecularEnable, false);
				}

				// The value label is anchored at the projected maximum corner of the bar's
				// bounding box. The label text is written into the series' shared label style just
				// before each draw. Flat shading is switched to Gouraud for the text and back
				// afterwards.
				if (item.m_valueAsString != null)
				{
					// value label
					m_view3D.UpdateAspectRatio();
					SDX.Vector2 vScreenBar = m_view3D.Convert3DWorldCoordToScreenCoord(item.m_boundingBox.Maximum);
					bs.m_valueLabelStyle.m_strTitleText = item.m_valueAsString;
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());
					m_rd.SetViewPort(new RectangleRD(0, 0, this.m_iClientSizeW, this.m_iClientSizeH));
					m_view3D.UpdateAspectRatio();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);
					this.DrawSeriesTitle3D(new PointFloat(vScreenBar.X, vScreenBar.Y), bs.m_valueLabelStyle);
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.ToEngineShadeMode());

					m_view3D.UpdateAspectRatio();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);
				}

				// The title follows the same sequence as the value label: projected bounding-box
				// maximum, full-client viewport, and the temporary Gouraud shading.
				if (item.m_title != null && item.m_title.m_bVisible == true)
				{
					// title
					m_view3D.UpdateAspectRatio();
					SDX.Vector2 vScreenBar = m_view3D.Convert3DWorldCoordToScreenCoord(item.m_boundingBox.Maximum);
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());
					m_rd.SetViewPort(new RectangleRD(0, 0, this.m_iClientSizeW, this.m_iClientSizeH));
					m_view3D.UpdateAspectRatio();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);
					DrawSeriesTitle3D(new PointFloat(vScreenBar.X, vScreenBar.Y), item.m_title);
					if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.ToEngineShadeMode());

					m_view3D.UpdateAspectRatio();
					m_rd.SetViewAndProjectionMatrix(m_view3D.m_camera.m_viewAndProjMtx);
				}
			}

			if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Gouraud.ToEngineShadeMode());

			if (m_view3D.m_bUseFlatShading == true) m_rd.SetRenderState(RenderState.ShadeMode, ShadeMode.Flat.ToEngineShadeMode());
			// The final reset leaves the same device state as the end of point-line drawing, so
			// later drawing does not inherit bar lighting or materials.
			m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
			m_rd.SetTransform(TransformState.World, m_mtxIdentity);
			m_rd.SetRenderState(RenderState.SpecularEnable, false);
			m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());
			m_rd.SetMaterial(m_view3D.m_materialNone);
			m_rd.DisableLights();
		}

		/// <summary>
		/// The comparison sorts in descending order of distance. For example, with distances 5 and
		/// 10, the call (5,10) returns 1, so the bar at 10 is placed first.
		/// </summary>
		private int CompareBarItemDrawData(BarItemDrawData b1, BarItemDrawData b2)
		{
			if (b1.m_dDistanceToCamera < b2.m_dDistanceToCamera) return 1;
			if (b2.m_dDistanceToCamera < b1.m_dDistanceToCamera) return -1;
			return 0;
		}
		#endregion
	}
}

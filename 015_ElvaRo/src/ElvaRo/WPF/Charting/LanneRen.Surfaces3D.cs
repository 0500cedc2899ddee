/*
 * Renders one 3D surface series: it rebuilds the series' geometry when flagged or missing, sets
 * material, lighting and shader parameters, then draws the filled surface by fill style, the
 * wireframe by coloring mode, the contour lines, and finally queues the series title as batch text
 * items. All drawing goes through m_rd, and every shader branch keeps the same order: set
 * parameters, commit, begin effect and pass, draw, end pass and effect. When no effect is loaded,
 * most branches fall back to plain draw calls; the bitmap fill and the wide single-color or
 * source-point wireframes are not drawn at all. Z-buffer, specular, texture, world transform and
 * material changes made along the way are put back so the next series starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Resources;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewXY;
using SharpDX;
using Matrix = SharpDX.Matrix;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Draws the series and returns its title text items through titleLabels instead of drawing
		/// them, so the caller can batch all text together; the list is empty when the series or
		/// its title is hidden.
		/// </summary>
		private void DrawSurfaceSeries3D(ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase series, out System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleLabels)
		{
			// Created before the visibility test so the out parameter is assigned on every path,
			// including an invisible series.
			titleLabels = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			// Read once, so every branch below agrees on whether effect parameters may be set,
			// even if the effect state changes while drawing.
			bool shadersEnabled = m_rd.CurrentEffectLoaded();
			if (series.m_bVisible)
			{
				// Any missing axis sets rbmdm, which forces the rebuild step below; the three
				// checks are independent, so one null axis is enough.
				if (series.m_axisX == null)
				{
					series.rbmdm = true;
				}
				if (series.m_axisY == null)
				{
					series.rbmdm = true;
				}
				if (series.m_axisZ == null)
				{
					series.rbmdm = true;
				}
				// Rebuilds when flagged, or when the fill geometry rbofg is missing while a fill
				// is requested; with fill style None a missing rbofg alone does not trigger a
				// rebuild.
				if (series.rbmdm || (series.rbofg == null && series.m_fillStyle != SurfaceFillStyle.None))
				{
					if ((object)series != null)
					{
						series.SetNewParent(m_view3D);
					}
					// Clearing the measured title rectangle after the rebuild makes the title
					// section remeasure the text on this same draw, because it only measures when
					// the rectangle is empty.
					series.rbmkd();
					series.m_title.m_rectTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
				}
				// The light list is built once and reused by the thin source-point wireframe path,
				// which reapplies lighting.
				global::ElvaRo.WPF.BindableCharting.RDLight3DList lights = CreateLightList(m_view3D);
				// Highlighting changes m_emissiveColor on the value taken from series.m_material;
				// whether that touches the stored material depends on Material being a class or a
				// struct.
				ElvaRo.RenderingEngine.RenderingEngineBase.Material material = series.m_material.m_material;
				// Every highlighted case sets m_bIsDrawnHighlighted to true and every other case
				// sets it to false, so it mirrors this draw's highlight state.
				if (series.IsHighlighted())
				{
					ElvaRo.RenderingDefinitions.ColorRD vAppColor;
					if (series.m_mouseHighlight == Highlight.Blink)
					{
						series.m_bIsDrawnHighlighted = true;
						// In Blink mode rbixa is incremented on each highlighted draw and the
						// highlight colour comes from rbiwi.
						rbixa++;
						vAppColor = rbiwi;
					}
					else
					{
						series.m_bIsDrawnHighlighted = true;
						vAppColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
					}
					// The emissive colour is shifted toward the highlight colour through
					// CalculateGradient with 50.0 as its amount; diffuse and specular colours are
					// left unchanged.
					material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(vAppColor, 50.0);
				}
				else
				{
					series.m_bIsDrawnHighlighted = false;
				}
				// The default material is set first; only the bitmap fill applies the series
				// material itself, and it restores the default again afterward.
				m_rd.SetMaterial(m_view3D.m_materialDefault);
				if (shadersEnabled)
				{
					// Material colours go to the effect as RawColor4 values; these are the colours
					// the shader uses, even though the fixed-function material is the default one.
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(52812), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_diffuseColor));
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(52849), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_emissiveColor));
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(52839), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_specularColor));
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(52757), material.m_fSpecularPower);
					// Each axis gets the negated half dimension of the 3D view; a width of 200
					// gives -100.
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(52763), (float)((0.0 - m_view3D.m_dimensions.m_dWidth) / 2.0));
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(52736), (float)((0.0 - m_view3D.m_dimensions.m_dHeight) / 2.0));
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(51671), (float)((0.0 - m_view3D.m_dimensions.m_dDepth) / 2.0));
					// The bool rbjdq is sent as an integer, 1 or 0.
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(51676), rbjdq ? 1 : 0);
					// This parameter is reset to 0 here; of the fill styles only the bitmap and
					// PalettedByValue branches change it again before drawing.
					m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 0);
					m_rd.CurrentEffectCommitChanges();
				}
				bool drawContours = series.isContourLinesOn();
				bool paletteContours = series.isContourLinesOnNonFast();
				bool vApproximate = series.usesPaletteForContourLinesNonFast();
				// Stays 0 when the Y axis is missing, so the half range passed to the effect is
				// also 0.
				double vValueRange = 0;
				if ((object)series.m_axisY != null)
					vValueRange = m_view3D.m_dimensions.m_dHeight * series.m_dFastContourZoneRange / (series.m_axisY.m_dMaximum - series.m_axisY.m_dMinimum);
				SetFadeWalls(series);
				if (!series.m_bSuppressLighting)
				{
					// SetLighting receives null when lighting is suppressed, so the surface is
					// drawn without the view's lights.
					m_rd.SetLighting(lights, m_view3D.m_camera.cameraLocation);
				}
				else
				{
					m_rd.SetLighting(null, m_view3D.m_camera.cameraLocation);
				}
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
				bool vInSeries = false;
				// vInSeries is passed by reference; its value afterward decides whether
				// FinishTransparencyPass and the two RestoreFromBlendOITRendering calls below act
				// on this series.
				CheckTransparencyPass(series, ref vInSeries, new global::ElvaRo.RenderingEngine.DrawData[1] { series.rbofg }, false);
				// Fill styles are tested in turn, and each branch picks the integer value of the
				// effect parameter from rbqwg(51641) based on contours, approximation and palette.
				if (drawContours || series.m_fillStyle != SurfaceFillStyle.None)
				{
					// The bitmap fill draws only when a bitmap with an image exists and shaders
					// are loaded; it has no plain fallback draw.
					if (series.m_fillStyle == SurfaceFillStyle.Bitmap)
					{
						if ((series.m_bitmapFill != null) && (series.m_bitmapFill.m_image != null) && shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							SetPaletteProperties(series.m_palette);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51606), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbogc));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51591), (float)(vValueRange / 2.0));
							// Picks 16 with no contours, 17 with exact contours and 18 with
							// approximated palette contours.
							if (!drawContours)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 16);
							}
							else if (drawContours && !vApproximate)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 17);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 18);
							}
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 1);
							// Saturation is a percentage scaled to 0..1; 80 becomes 0.8.
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							BitmapFill3D bitmapFill = series.m_bitmapFill;
							// The texture index is cached on the BitmapFill3D object; it is
							// created again only when the index is negative or the texture was
							// disposed, so unchanged bitmaps are not uploaded each frame.
							if ((bitmapFill.m_resourceIndex < 0) || m_rd.IsTextureDisposed(bitmapFill.m_resourceIndex))
							{
								bitmapFill.m_resourceIndex = m_rd.CreateTexture(bitmapFill.m_texture, bitmapFill.m_iImageAlpha);
							}
							m_rd.CurrentEffectSetTexture(tawgm.rbqwg(51551), bitmapFill.m_resourceIndex);
							m_rd.CurrentEffectCommitChanges();
							m_rd.SetMaterial(material);
							// Mirror addressing on all three coordinates makes texture coordinates
							// outside 0..1 reflect the image instead of clamping or wrapping it.
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressU, ElvaRo.RenderingDefinitions.TextureAddress.Mirror);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressV, ElvaRo.RenderingDefinitions.TextureAddress.Mirror);
							m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.AddressW, ElvaRo.RenderingDefinitions.TextureAddress.Mirror);
							// Antialias selects linear min and mag filtering; otherwise filtering
							// is set to None.
							if (bitmapFill.m_bAntialias)
							{
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
							}
							else
							{
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
								m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.None);
							}
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							// DrawWithVertexAndIndexBufferData3D returns false when it cannot draw
							// this data, and the same data is then drawn through
							// DrawWith3DDrawData.
							if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
							{
								m_rd.DrawWith3DDrawData(series.rbofg);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
							// Unbinds the texture from the effect and from stage 0 and restores
							// the default material, so later draws in this frame do not pick up
							// the bitmap or the series material.
							m_rd.CurrentEffectSetTexture(tawgm.rbqwg(51551), -1);
							m_rd.SetTexture(0, -1);
							m_rd.SetMaterial(m_view3D.m_materialDefault);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.Toned)
					{
						if (shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(50980), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbnnx));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51606), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbogc));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51591), (float)(vValueRange / 2.0));
							SetPaletteProperties(series.m_palette);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							// Contour values 8 and 9 need a palette with entries in rblhf; an
							// empty one falls back to 7 even with contours on.
							if (drawContours && 0 < series.m_palette.rblhf.Count)
							{
								if (!vApproximate)
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 8);
								}
								else
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 9);
								}
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 7);
							}
							m_rd.CurrentEffectCommitChanges();
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
							{
								m_rd.DrawWith3DDrawData(series.rbofg);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
						}
						else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
						{
							m_rd.DrawWith3DDrawData(series.rbofg);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
					{
						if (shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							SetPaletteProperties(series.m_palette);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51606), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbogc));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51591), (float)(vValueRange / 2.0));
							// Values 4, 5 and 6 follow the same no-contour, exact and approximate
							// pattern as the other fill styles.
							if (drawContours)
							{
								if (!vApproximate)
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 5);
								}
								else
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 6);
								}
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 4);
							}
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							m_rd.CurrentEffectCommitChanges();
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
							{
								m_rd.DrawWith3DDrawData(series.rbofg);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
						}
						else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
						{
							m_rd.DrawWith3DDrawData(series.rbofg);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.PalettedByY)
					{
						if (shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							SetPaletteProperties(series.m_palette);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51606), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbogc));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51591), (float)(vValueRange / 2.0));
							// An empty rblhf list selects 1 whatever the palette type or contour
							// setting.
							if (0 >= series.m_palette.rblhf.Count)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 1);
							}
							else if (series.m_palette.m_type == PaletteType.Uniform)
							{
								if (!drawContours)
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 10);
								}
								else if (drawContours && !vApproximate)
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), FeatureNumberViewPie3D);
								}
								else
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), FeatureNumberViewSmith);
								}
							}
							else if (!drawContours)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 13);
							}
							else if (drawContours && !vApproximate)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 14);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), WM_PAINT);
							}
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							m_rd.CurrentEffectCommitChanges();
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
							{
								m_rd.DrawWith3DDrawData(series.rbofg);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
						}
						else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
						{
							m_rd.DrawWith3DDrawData(series.rbofg);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.PalettedByValue)
					{
						if (shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							SetPaletteProperties(series.m_palette);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51606), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbogc));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51591), (float)(vValueRange / 2.0));
							// Unlike PalettedByY, this style also sets the rbqwg(51655) parameter,
							// here to 3; its palette value selection is otherwise the same.
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 3);
							if (0 >= series.m_palette.rblhf.Count)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 1);
							}
							else if (series.m_palette.m_type == PaletteType.Uniform)
							{
								if (!drawContours)
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 10);
								}
								else if (drawContours && !vApproximate)
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), FeatureNumberViewPie3D);
								}
								else
								{
									m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), FeatureNumberViewSmith);
								}
							}
							else if (!drawContours)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 13);
							}
							else if (drawContours && !vApproximate)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 14);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), WM_PAINT);
							}
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							m_rd.CurrentEffectCommitChanges();
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
							{
								m_rd.DrawWith3DDrawData(series.rbofg);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
						}
						else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
						{
							m_rd.DrawWith3DDrawData(series.rbofg);
						}
					}
					else if (series.m_fillStyle == SurfaceFillStyle.None)
					{
						// Reached only with contours on, because the enclosing test requires
						// contours when the fill style is None; the surface is drawn so the shader
						// can produce contour lines alone.
						if (shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							SetPaletteProperties(series.m_palette);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51606), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbogc));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51591), (float)(vValueRange / 2.0));
							if (!drawContours)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 1);
							}
							else if (drawContours && !vApproximate)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 2);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 3);
							}
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							m_rd.CurrentEffectCommitChanges();
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
							{
								m_rd.DrawWith3DDrawData(series.rbofg);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
						}
						else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg))
						{
							m_rd.DrawWith3DDrawData(series.rbofg);
						}
					}
				}
				// Ends the transparency pass for the fill before the wireframe is drawn.
				FinishTransparencyPass(vInSeries);
				// Specular is enabled again, since the fill branches above may have changed render
				// state.
				m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
				// The four wireframe modes are tested in order and at most one runs. Within each,
				// a width above 1.0 on a surface with a wireframe selects the shader wide-line
				// path; otherwise the thin-line path is used.
				if (IsWireframeSingleColor(series))
				{
					if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.surfaceHasWireframe())
					{
						if (shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							// 19 is the single-colour wide-line value; the line width and colour
							// go to the effect as separate parameters.
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 19);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 2);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(49915), (float)series.m_lineStyleWireframe.m_dWidth);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(49750), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_lineStyleWireframe.m_color));
							// View and projection are set explicitly because the wide-line effect
							// reads them after CurrentEffectCommitChanges.
							m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
							m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
							m_rd.CurrentEffectCommitChanges();
							// Draw-through turns off depth testing so the wireframe stays visible
							// behind the surface; depth testing is turned back on right after the
							// draw.
							if (series.m_bDrawWireframeThrough)
							{
								m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
							}
							// Specular is on only for NormalWithShading lines;
							// SetSpecularEnabled(true) after all wireframe branches restores it.
							SetSpecularEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							// When rbofs is set, the wireframe is drawn from rbofh together with
							// rboft; otherwise rbofh is drawn alone.
							if (series.rbofs != null)
							{
								m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
							}
							else
							{
								m_rd.DrawWith3DDrawData(series.rbofh);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
							if (series.m_bDrawWireframeThrough)
							{
								m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
							}
						}
					}
					else
					{
						// The thin single-colour wireframe is drawn with fixed-function state
						// only, with or without shaders.
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
						}
						SetSpecularEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						BeginTransparencyRenderItem(series);
						if (series.rbofs != null)
						{
							m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
						}
						else
						{
							m_rd.DrawWith3DDrawData(series.rbofh);
						}
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
						}
					}
				}
				else if (IsWireframeSourcePointColored(series))
				{
					if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.surfaceHasWireframe())
					{
						if (shadersEnabled)
						{
							m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
							// Same as the single-colour wide path but with value 20 and no colour
							// parameter, so vertex colours from the source points are used.
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 20);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 2);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(49915), (float)series.m_lineStyleWireframe.m_dWidth);
							m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
							m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
							m_rd.CurrentEffectCommitChanges();
							if (series.m_bDrawWireframeThrough)
							{
								m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
							}
							SetSpecularEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass(0);
							BeginTransparencyRenderItem(series);
							if (series.rbofs != null)
							{
								m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
							}
							else
							{
								m_rd.DrawWith3DDrawData(series.rbofh);
							}
							m_rd.CurrentEffectEndPass();
							m_rd.CurrentEffectEnd();
							if (series.m_bDrawWireframeThrough)
							{
								m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
							}
						}
					}
					else
					{
						// The thin source-point path reapplies the lights before drawing, unless
						// lighting is suppressed.
						if (!series.m_bSuppressLighting)
						{
							m_rd.SetLighting(lights, m_view3D.m_camera.cameraLocation);
						}
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
						}
						SetSpecularEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						BeginTransparencyRenderItem(series);
						if (series.rbofs != null)
						{
							m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
						}
						else
						{
							m_rd.DrawWith3DDrawData(series.rbofh);
						}
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
						}
					}
				}
				else if (IsWireframePalettedByY(series))
				{
					// Without shaders the paletted-by-Y wireframe is drawn with no palette setup
					// and no width test.
					if (shadersEnabled)
					{
						m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
						if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.surfaceHasWireframe())
						{
							// Wide lines use FeatureNumberTraderPro for uniform palettes and 22
							// otherwise; thin lines use 10 or 13 together with saturation.
							if (series.m_palette.m_type == PaletteType.Uniform)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), FeatureNumberTraderPro);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 22);
							}
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 2);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(49915), (float)series.m_lineStyleWireframe.m_dWidth);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(49750), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_lineStyleWireframe.m_color));
						}
						else
						{
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 0);
							if (series.m_palette.m_type == PaletteType.Uniform)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 10);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 13);
							}
						}
						// This overload takes the whole series, unlike the fill branches, which
						// pass series.m_palette.
						SetPaletteProperties(series);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
						}
						SetSpecularEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						m_rd.CurrentEffectCommitChanges();
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass(0);
						BeginTransparencyRenderItem(series);
						if (series.rbofs != null)
						{
							m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
						}
						else
						{
							m_rd.DrawWith3DDrawData(series.rbofh);
						}
						m_rd.CurrentEffectEndPass();
						m_rd.CurrentEffectEnd();
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
						}
					}
					else
					{
						BeginTransparencyRenderItem(series);
						if (series.rbofs != null)
						{
							m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
						}
						else
						{
							m_rd.DrawWith3DDrawData(series.rbofh);
						}
					}
				}
				else if (IsWireframePalettedByValue(series))
				{
					if (shadersEnabled)
					{
						m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(51701));
						if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.surfaceHasWireframe())
						{
							if (series.m_palette.m_type == PaletteType.Uniform)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), FeatureNumberTraderPro);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 22);
							}
							// Differs from the paletted-by-Y wide path only in setting the
							// rbqwg(51655) parameter to 4 instead of 2.
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 4);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(49915), (float)series.m_lineStyleWireframe.m_dWidth);
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(49750), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_lineStyleWireframe.m_color));
						}
						else
						{
							m_rd.CurrentEffectSetValue(tawgm.rbqwg(51629), (float)(series.m_dColorSaturation / 100.0));
							// For thin lines the same parameter is 5 with Normal line optimisation
							// and 3 otherwise.
							if (series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.Normal)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 5);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 3);
							}
							if (series.m_palette.m_type == PaletteType.Uniform)
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 10);
							}
							else
							{
								m_rd.CurrentEffectSetValue(tawgm.rbqwg(51641), 13);
							}
						}
						SetPaletteProperties(series);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.DontUseZBuffer);
						}
						SetSpecularEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						m_rd.CurrentEffectCommitChanges();
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass(0);
						BeginTransparencyRenderItem(series);
						if (series.rbofs != null)
						{
							m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
						}
						else
						{
							m_rd.DrawWith3DDrawData(series.rbofh);
						}
						m_rd.CurrentEffectEndPass();
						m_rd.CurrentEffectEnd();
						if (series.m_bDrawWireframeThrough)
						{
							m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ElvaRo.RenderingDefinitions.ZBufferType.UseZBuffer);
						}
					}
					else
					{
						// Without shaders this mode still applies the specular setting before the
						// plain draw.
						SetSpecularEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						BeginTransparencyRenderItem(series);
						if (series.rbofs != null)
						{
							m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
						}
						else
						{
							m_rd.DrawWith3DDrawData(series.rbofh);
						}
					}
				}
				// Restores the SetSpecularEnabled setting after the wireframe branches changed it.
				SetSpecularEnabled(true);
				// Undoes the blend setup from the transparency pass when CheckTransparencyPass put
				// this series in one.
				if (vInSeries)
				{
					m_rd.RestoreFromBlendOITRendering();
				}
				// The non-short-circuit ORs evaluate all three flags; contours are drawn when
				// contour data rbofi exists and any of them is set.
				if (series.rbofi != null && (drawContours | vApproximate | paletteContours))
				{
					m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.viewMatrix);
					m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.projMatrix);
					// Contour lines are drawn without specular highlights.
					SetSpecularEnabled(false);
					BeginTransparencyRenderItem(series);
					for (int i = 0; i < series.rbofi.Length; i++)
					{
						global::ElvaRo.RenderingEngine.DrawData deviceBundle = series.rbofi[i];
						m_rd.DrawWith3DDrawData(deviceBundle);
					}
					object contourMesh = series.rbofj;
					// One colour, rbogc, is applied to the contour mesh once, except when both
					// approximation and palette contours are on; then each level gets its palette
					// step colour inside the loop.
					if (!(vApproximate && paletteContours))
					{
						m_rd.ChangeVerticeColors3D(contourMesh, series.rbogc);
					}
					// Each level j needs rbofk[j]; a null rbofk or an empty matrix array skips
					// that level. With per-step colouring, m_listSteps needs at least rbofi.Length
					// entries.
					for (int j = 0; j < series.rbofi.Length; j++)
					{
						if (series.rbofk == null)
						{
							continue;
						}
						Matrix[] matrices = series.rbofk[j];
						if (matrices == null || matrices.Length == 0)
						{
							continue;
						}
						if (vApproximate && paletteContours)
						{
							PaletteStep paletteStep = series.m_palette.m_listSteps[j];
							m_rd.ChangeVerticeColors3D(contourMesh, paletteStep.m_color);
						}
						// The same mesh rbofj is drawn once for each matrix, with the matrix as
						// the world transform.
						for (int k = 0; k < matrices.Length; k++)
						{
							m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, matrices[k]);
							m_rd.DrawMesh(contourMesh);
						}
						// Resets the world transform after each level so later draws are not moved
						// by the last contour matrix.
						m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, Matrix.Identity);
					}
				}
				// Called a second time after the contour draws, which also pass through
				// BeginTransparencyRenderItem.
				if (vInSeries)
				{
					m_rd.RestoreFromBlendOITRendering();
				}
				// Only wireframes drawn on the thin-line path of IsWireframeSingleColor or IsWireframeSourcePointColored get rbrbs; wide
				// shader-drawn lines skip it.
				if (IsWireframeSingleColor(series) || IsWireframeSourcePointColored(series))
				{
					// Matches the thin-line test above: widths of 1.0 or less, or a surface
					// without wireframe, disable the lights here.
					if (!(series.m_lineStyleWireframe.m_dWidth > 1.0) || !series.surfaceHasWireframe())
					{
						m_rd.DisableLights();
					}
				}
				if (series.m_title.m_bVisible)
				{
					// The title sits at a world offset converted to screen coordinates; the cast
					// to int truncates, so 120.7 becomes 120.
					Vector2 titleScreenPoint = m_view3D.Convert3DWorldCoordToScreenCoordVector(new Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
					PointInt titlePoint = new PointInt((int)titleScreenPoint.X, (int)titleScreenPoint.Y);
					// Text is measured only when the rectangle is empty, which happens after a
					// rebuild or on the first draw.
					if (series.m_title.m_rectTextMeasured.IsEmpty)
					{
						series.m_title.m_rectTextMeasured = rbjbe(series.m_title.m_strTitleText, series.m_title.m_font);
					}
					// The measured rectangle is passed by reference, so the text item shares it
					// with the title.
					global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series.m_title, series.m_title, series.m_title.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(titlePoint.X, titlePoint.Y), series.m_title.m_font, series.m_title.m_color, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, series.m_title.m_dAngle, ref series.m_title.m_rectTextMeasured);
					// Shadow items are added ahead of the label, so they come before it in
					// titleLabels.
					titleLabels.AddRange(series.m_title.m_shadow.MakeShadowBatchTextDrawItems(titleLabel));
					titleLabels.Add(titleLabel);
					// Centres the background on the title point: a point at (300, 200) with a
					// measured size of 80 by 20 gives a rectangle from (260, 190), 80 wide and 20
					// high.
					ElvaRo.RenderingDefinitions.RectangleRD vRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)titlePoint.X - (float)series.m_title.m_rectTextMeasured.Width / 2f, (float)titlePoint.Y - (float)series.m_title.m_rectTextMeasured.Height / 2f, series.m_title.m_rectTextMeasured.Width, series.m_title.m_rectTextMeasured.Height);
					// The fill and border are drawn now, with rotation about the rectangle centre
					// (0.5, 0.5) at the title angle, while the text itself is drawn later from
					// titleLabels.
					FillShape(vRect, new ElvaRo.WPF.Charting.PointFloat(0.5f, 0.5f), series.m_title.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.m_color1, series.m_title.m_border.m_color2, false);
				}
			}
			// Runs for visible and invisible series alike and resets the rbqwg(51655) parameter to
			// 0 so the next draw starts from that value.
			if ((m_rd != null) && shadersEnabled)
			{
				m_rd.CurrentEffectSetValue(tawgm.rbqwg(51655), 0);
				m_rd.CurrentEffectCommitChanges();
			}
			// Depth testing and depth writes are switched on at the end, whatever the draw-through
			// setting or transparency pass left behind.
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, true);
			m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);
		}
	}
}

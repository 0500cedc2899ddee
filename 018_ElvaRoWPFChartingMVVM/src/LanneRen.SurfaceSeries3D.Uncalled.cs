// Out of the build: first-commit method bodies of LanneRen.SurfaceSeries3D.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// RenderSurfaceSeries (first commit)
		/// <summary>
		/// Renders one surface series and returns its title's text draw parameters. The list is
		/// never null: it stays empty when the series or its title is hidden. The cleanup at the
		/// end runs whether or not the series is visible.
		/// </summary>
		void RenderSurfaceSeries(SurfaceSeries3DBase series, out List<BatchTextDrawItem> listFontParams) {
			listFontParams = new List<BatchTextDrawItem> ();
			bool useShaderParams = m_rd.CurrentEffectLoaded ();
			if (series.m_bVisible) {
				// Any missing reference among anbii, anbij and anbik forces the rebuild below.
				if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null) {
					series.m_bIsDrawDataDirty = true;
				}
				// Rebuild also happens when andgi is null for a style that fills. Clearing the
				// title rectangle makes it get measured again further down.
				if (series.m_bIsDrawDataDirty || (series.rbofg == null && series.m_fillStyle != SurfaceFillStyle.None)) {
					series?.SetSubNodeOwners (m_view3D);
					series.RebuildDrawData ();
					series.m_title.m_rectTextMeasured = RectangleRD.Empty;
				}

				//lights
				List<Light3D> listLights = amxrn (m_view3D);

				//material
				RenderingEngineBase.MaterialParams matParams = series.m_material.m_material;

				bool isHighlight = series.IsHighlighted ();
				if (isHighlight) {
					ColorRD colorToSet;
					if (series.m_mouseHighlight == Highlight.Blink) {
						series.amyys = true;
						// m_iActiveEffectCount only advances in Blink mode, once per render of a highlighted
						// series.
						m_iActiveEffectCount++;
						colorToSet = m_colorBlinkGradient;
					}
					else {
						series.amyys = true;
						colorToSet = DefaultColors.SimpleHighlightGradient.ToColorRD();
					}
					// The highlight colour is mixed into amwvw with a factor of 50.
					matParams.amwvw = matParams.amwvw.CalculateGradient (colorToSet, 50d);
				}
				else {
					series.amyys = false;
				}
				// This is the view's material. The bitmap branch swaps in matParams and restores
				// this one after drawing.
				m_rd.SetMaterial (m_view3D.m_materialDefault);
				if (useShaderParams) {
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85023), matParams.amvok.amvry ());
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85004), matParams.amwvw.amvry ());
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85042), matParams.amvol.amvry ());
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85024), matParams.amwvx);
					// The offsets are minus half of each dimension, for example width 100 gives
					// -50.
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85078), (float)(-m_view3D.m_dimensions.m_dWidth / 2));
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85075), (float)(-m_view3D.m_dimensions.m_dHeight / 2));
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85080), (float)(-m_view3D.m_dimensions.m_dDepth / 2));
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85061), (m_bClipDrawingOnAxesRange ? 1 : 0));
					m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 0);
					m_rd.CurrentEffectCommitChanges ();
				}
				bool hasZPoints = series.angoq ();
				bool hasAreaMap = series.angor ();
				bool isMonochrome = series.angot ();
				// Worked example: height 100, zone range 10, anbij bounds 0 to 50 gives 100 * 10 /
				// 50 = 20. With equal bounds the double division gives infinity, or NaN when the
				// numerator is also zero.
				double heightScaler = m_view3D.m_dimensions.m_dHeight * series.m_dFastContourZoneRange / (series.m_axisY.m_dMaximum - series.m_axisY.m_dMinimum);
				//alpha if used
				amxtd (series);
				// Suppressed lighting passes null instead of the light list.
				if (!series.m_bSuppressLighting) {
					m_rd.SetLighting (listLights, m_view3D.m_camera.m_vLocation);
				}
				else {
					m_rd.SetLighting (null, m_view3D.m_camera.m_vLocation);
				}
				m_rd.SetRenderState (State.GL_MAX_TEXTURE_SIZE, true);
				// Only ShaderApproximation sets this flag. It triggers anggu after the fill, after
				// the wireframe and after the area map.
				bool useAlphaPrecalculated = false;;
				switch (series.m_transparencyRenderMode) {
					case TransparencyRenderMode.ShaderApproximation: {
							useAlphaPrecalculated = true;
							break;
						}
					// anggo runs only while andfj is set, and clearing the flag limits it to one
					// run per setting.
					case TransparencyRenderMode.OrderingTriangles: {
							if (series.andfj) {
								m_rd.Order3DTriangles (series.rbofg, m_view3D.m_camera.m_vLocation);
								series.andfj = false;
							};
							break;
						}
				}
				// The None style still enters this block when the series has Z points.
				if (hasZPoints || series.m_fillStyle != SurfaceFillStyle.None) {
					if (series.m_fillStyle == SurfaceFillStyle.Bitmap) {
						// Bitmap fill draws only on the shader path. Without shader parameters
						// nothing is drawn for this style, whereas the other styles fall back to a
						// plain angdc.
						if (series.m_bitmapFill != null && series.m_bitmapFill.m_image != null && useShaderParams) {
							m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
							SetPaletteParameters (series.m_palette);
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85090), series.m_colorContourLine.amvry());
							// Half the height scaler, for example 20 gives 10.
							double xz = heightScaler / 2d;
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85395), (float)xz);
							// The mode depends on Z points and monochrome: without Z points 16,
							// with colour 17, monochrome 18.
							if (!hasZPoints) {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 16);
							}
							else if (hasZPoints && !isMonochrome) {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 17);
							}
							else {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 18);
							}

							m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 1);
							// Saturation is a percentage scaled to 0..1, for example 75 gives
							// 0.75.
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation / 100d));

							var bm = series.m_bitmapFill;
							// A negative handle, or a true result from amuoj, makes a new texture.
							// The handle is stored back on the bitmap fill so later frames reuse
							// it.
							if (bm.m_texture < 0 || m_rd.IsTextureDisposed (bm.m_texture)) {
								bm.m_texture = m_rd.CreateTexture (bm.m_bitmapData, bm.m_iImageAlpha);
							}
							m_rd.CurrentEffectSetTexture (global::tastd.anfys (85417), bm.m_texture);
							m_rd.CurrentEffectCommitChanges ();
							m_rd.SetMaterial (matParams);
							//sampler setstate
							m_rd.SetSamplerState (0, SamplerState.AddressU, TextureAddressMode.Border);
							m_rd.SetSamplerState (0, SamplerState.AddressV, TextureAddressMode.Border);
							m_rd.SetSamplerState (0, SamplerState.AddressW, TextureAddressMode.Border);
							if (bm.m_bAntialias) {
								m_rd.SetSamplerState (0, SamplerState.MinFilter, TextureFilter.Linear);
								m_rd.SetSamplerState (0, SamplerState.MagFilter, TextureFilter.Linear);
							}
							else {
								m_rd.SetSamplerState (0, SamplerState.MinFilter, TextureFilter.None);
								m_rd.SetSamplerState (0, SamplerState.MagFilter, TextureFilter.None);
							}
							m_rd.CurrentEffectBegin ();
							m_rd.CurrentEffectBeginPass (0);
							amxsu (series);
							// angdc runs only when angdv returns false. The same pattern repeats
							// for every style.
							if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
								m_rd.DrawWith3DDrawData (series.rbofg);
							}
							m_rd.CurrentEffectEndPass ();
							m_rd.CurrentEffectEnd ();
							// After the draw, texture parameter and slot 0 are cleared with -1,
							// then the view material is restored.
							m_rd.CurrentEffectSetTexture (global::tastd.anfys (85417), -1);
							m_rd.SetTexture (0, -1);
							m_rd.SetMaterial (m_view3D.m_materialDefault);
						}
					} else if (series.m_fillStyle == SurfaceFillStyle.Toned) {
							if (useShaderParams) {
								m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85470), series.ancmn.amvry ());
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85090), series.m_colorContourLine.amvry ());

								double xz = heightScaler/2d;
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85395), (float)xz);
								SetPaletteParameters(series.m_palette);
								//set color array material
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation/100d));
								// Modes 8 and 9 need both Z points and a non-empty palette list.
								// Anything else uses 7.
								if (hasZPoints && 0 < series.m_palette.rblhf.Count) {
									if (!isMonochrome) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 8);
									}
									else {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 9);
									}
								}
								else {
									m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 7);
								}
								m_rd.CurrentEffectCommitChanges ();
								m_rd.CurrentEffectBegin ();
								m_rd.CurrentEffectBeginPass (0);
								amxsu (series);
								if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
									m_rd.DrawWith3DDrawData (series.rbofg);
								}
								m_rd.CurrentEffectEndPass ();
								m_rd.CurrentEffectEnd ();
							}
							else if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
								m_rd.DrawWith3DDrawData (series.rbofg);
							}
						} else if (series.m_fillStyle == SurfaceFillStyle.FromSurfacePoints) {
							if (useShaderParams) {
								m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
								SetPaletteParameters(series.m_palette);
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85090), series.m_colorContourLine.amvry ());
								double xz = heightScaler/2d;
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85395), (float)xz);
								//set color array material
								if (hasZPoints) {
									if (!isMonochrome) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 5);
									}
									else {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 6);
									}
								}
								else {
									m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 4);
								}
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation/100d));
								m_rd.CurrentEffectCommitChanges();
								m_rd.CurrentEffectBegin ();
								m_rd.CurrentEffectBeginPass (0);
								amxsu (series);
								if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
									m_rd.DrawWith3DDrawData (series.rbofg);
								}
								m_rd.CurrentEffectEndPass ();
								m_rd.CurrentEffectEnd ();
							}
							else if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
								m_rd.DrawWith3DDrawData (series.rbofg);
							}
						} else if (series.m_fillStyle == SurfaceFillStyle.PalettedByY) {
							if (useShaderParams) {
								m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
								SetPaletteParameters(series.m_palette);
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85090), series.m_colorContourLine.amvry ());

								double xz = heightScaler/2d;
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85395), (float)xz);
								//set specific material
								if (series.m_palette.rblhf.Count <= 0) {
									m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 1); //color array says to not use color (for color array = 0)
								}
								else if(series.m_palette.m_type == PaletteType.Linear) {
									if (!hasZPoints) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 10);
									}
									else if (hasZPoints && !isMonochrome) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 11);
									}
									else {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 12);
									}
								}
								else {
									if (!hasZPoints) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 13);
									}
									else if (hasZPoints && !isMonochrome) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 14);
									}
									else {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 15);
									}
								}
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation/100d));
								m_rd.CurrentEffectCommitChanges();
								m_rd.CurrentEffectBegin ();
								m_rd.CurrentEffectBeginPass (0);
								amxsu (series);
								if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
									m_rd.DrawWith3DDrawData (series.rbofg);
								}
								m_rd.CurrentEffectEndPass ();
								m_rd.CurrentEffectEnd ();
							}
							else if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
								m_rd.DrawWith3DDrawData (series.rbofg);
							}
						} else if (series.m_fillStyle == SurfaceFillStyle.PalettedByValue) {
							if (useShaderParams) {
								m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
								SetPaletteParameters(series.m_palette);
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85090), series.m_colorContourLine.amvry ());
								double xz = heightScaler/2d;
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85395), (float)xz);
								// This value stays in effect until a later branch overwrites it or
								// the cleanup resets it to 0.
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 3);
								//set specific material
								if (series.m_palette.rblhf.Count <= 0) {
									m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 1); //color array says to not use color (for color array = 0)
								}
								else if(series.m_palette.m_type == PaletteType.Linear) {
									if (!hasZPoints) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 10);
									}
									else if (hasZPoints && !isMonochrome) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 11);
									}
									else {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 12);
									}
								}
								else {
									if (!hasZPoints) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 13);
									}
									else if (hasZPoints && !isMonochrome) {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 14);
									}
									else {
										m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 15);
									}
								}
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation/100d));
								m_rd.CurrentEffectCommitChanges();
								m_rd.CurrentEffectBegin ();
								m_rd.CurrentEffectBeginPass (0);
								amxsu (series);
								if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
									m_rd.DrawWith3DDrawData (series.rbofg);
								}
								m_rd.CurrentEffectEndPass ();
								m_rd.CurrentEffectEnd ();
							}
							else if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
								m_rd.DrawWith3DDrawData (series.rbofg);
							}
						} else if (series.m_fillStyle == SurfaceFillStyle.None) {
							if (useShaderParams) {
								m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
								SetPaletteParameters(series.m_palette);
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85090), series.m_colorContourLine.amvry ());
								double xz = heightScaler/2d;
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85395), (float)xz);
								//set specific material
								if (!hasZPoints) {
									m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 1);
								}
								else if (hasZPoints && !isMonochrome) {
									m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 2);
								}
								else {
									m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 3);
								}
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation/100d));
								m_rd.CurrentEffectCommitChanges();
								m_rd.CurrentEffectBegin ();
								m_rd.CurrentEffectBeginPass (0);
								amxsu (series);
								if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
									m_rd.DrawWith3DDrawData (series.rbofg);
								}
								m_rd.CurrentEffectEndPass ();
								m_rd.CurrentEffectEnd ();
							}
							else if (!m_rd.DrawWithVertexAndIndexBufferData3D (series.rbofg)) {
								m_rd.DrawWith3DDrawData (series.rbofg);
							}
						}
				}
				//alpha if used
				if (useAlphaPrecalculated) {
					m_rd.RestoreFromBlendOITRendering();
				}
				m_rd.SetRenderState (State.GL_MAX_TEXTURE_SIZE, true);

				//wireframe draw
				if (IsWireframeSingleColor(series)) {
					// Lines wider than 1 go through the shader path only when angop() also holds.
					// If useShaderParams is false in that case, this branch draws nothing. Width
					// exactly 1 takes the else path.
					if (series.m_lineStyleWireframe.m_dWidth > 1 && series.angop()) {
						if (useShaderParams) {
							m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 19);
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 2);
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85453), (float)series.m_lineStyleWireframe.m_dWidth);
							m_rd.CurrentEffectSetValue<RawColor4> (global::tastd.anfys (85490), series.m_lineStyleWireframe.m_color.amvry ());
							//set perspective values
							m_rd.SetTransform(MatrixType.View, m_view3D.m_camera.m_viewMtx);
							m_rd.SetTransform(MatrixType.Projection, m_view3D.m_camera.m_projectionMtx);
							m_rd.CurrentEffectCommitChanges();
							// Culling is switched off around the draw and set to Back afterwards.
							// It ends as Back regardless of its state before.
							if (series.andgw) {
								m_rd.SetRenderState<CullMode>(State.GL_CULL_FACE, CullMode.None);
							}
							amxtm(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass (0);
							amxsu (series);
							// A non-null andgu selects angdw with andgj and andgv. Otherwise andgj
							// is drawn alone.
							if (series.rbofm != null) {
								m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
							}
							else {
								m_rd.DrawWith3DDrawData (series.rbofh);
							}
							m_rd.CurrentEffectEndPass ();
							m_rd.CurrentEffectEnd ();
							if (series.andgw) {
								m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.Back);
							}
						}
					}
					else {
						//set perspective values
						m_rd.SetTransform(MatrixType.View, m_view3D.m_camera.m_viewMtx);
						m_rd.SetTransform(MatrixType.Projection, m_view3D.m_camera.m_projectionMtx);
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.None);
						}
						amxtm(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						amxsu (series);
						if (series.rbofm != null) {
							m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
						}
						else {
							m_rd.DrawWith3DDrawData (series.rbofh);
						}
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.Back);
						}
					}
				}
				else if (IsWireframeSourcePointColored(series)) {
					if (series.m_lineStyleWireframe.m_dWidth > 1 && series.angop()) {
						if (useShaderParams) {
							m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 20);
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 2);
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85453), (float)series.m_lineStyleWireframe.m_dWidth);
							//set perspective values
							m_rd.SetTransform(MatrixType.View, m_view3D.m_camera.m_viewMtx);
							m_rd.SetTransform(MatrixType.Projection, m_view3D.m_camera.m_projectionMtx);
							m_rd.CurrentEffectCommitChanges();
							if (series.andgw) {
								m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.None);
							}
							amxtm(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
							m_rd.CurrentEffectBegin();
							m_rd.CurrentEffectBeginPass (0);
							amxsu (series);
							if (series.rbofm != null) {
								m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
							}
							else {
								m_rd.DrawWith3DDrawData (series.rbofh);
							}
							m_rd.CurrentEffectEndPass ();
							m_rd.CurrentEffectEnd ();
							if (series.andgw) {
								m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.Back);
							}
						}
					}
					else {
						// Unlike the amxtg thin path, this path reapplies the lights unless
						// lighting is suppressed.
						if (!series.m_bSuppressLighting) {
							m_rd.SetLighting (listLights, m_view3D.m_camera.m_vLocation);
						}
						//set perspective values
						m_rd.SetTransform(MatrixType.View, m_view3D.m_camera.m_viewMtx);
						m_rd.SetTransform(MatrixType.Projection, m_view3D.m_camera.m_projectionMtx);
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.None);
						}
						amxtm(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						amxsu (series);
						if (series.rbofm != null) {
							m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
						}
						else {
							m_rd.DrawWith3DDrawData (series.rbofh);
						}
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.Back);
						}
					}
				}
				else if (IsWireframePalettedByY(series)) { //lines from fill style palette
					if (useShaderParams) {
						m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
						// Thin lines, or a false angop(), use palette modes 10 or 13 with 0. Thick
						// lines use 21 or 22 with 2, plus width and colour.
						if (!(series.m_lineStyleWireframe.m_dWidth > 1) || !series.angop()) {
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation/100d));
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 0);
							if (series.m_palette.m_type == PaletteType.Linear) {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 10);
							}
							else {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 13);
							}
						}
						else {
							if (series.m_palette.m_type == PaletteType.Linear) {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 21);
							}
							else {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 22);
							}
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 2);
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85453), (float)series.m_lineStyleWireframe.m_dWidth);
							m_rd.CurrentEffectSetValue<RawColor4> (global::tastd.anfys (85490), series.m_lineStyleWireframe.m_color.amvry ());
						}
						amxsr(series);
						//set perspective values
						m_rd.SetTransform(MatrixType.View, m_view3D.m_camera.m_viewMtx);
						m_rd.SetTransform(MatrixType.Projection, m_view3D.m_camera.m_projectionMtx);
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.None);
						}
						amxtm(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						m_rd.CurrentEffectCommitChanges();
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass (0);
						amxsu (series);
						if (series.rbofm != null) {
							m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
						}
						else {
							m_rd.DrawWith3DDrawData (series.rbofh);
						}
						m_rd.CurrentEffectEndPass ();
						m_rd.CurrentEffectEnd ();
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.Back);
						}
					}
					else {
						amxsu (series);
						if (series.rbofm != null) {
							m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
						}
						else {
							m_rd.DrawWith3DDrawData (series.rbofh);
						}
					}
				}
				else  if (amxtj(series)) { //lines from fill style palette
					if (useShaderParams) {
						m_rd.CurrentEffectSetTechnique (global::tastd.anfys (85118));
						if (!(series.m_lineStyleWireframe.m_dWidth > 1) || !series.angop()) {
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85433), (float)(series.m_dColorSaturation/100d));
							// Normal optimization selects 5 and any other selects 3. The
							// thick-line path below uses 4.
							if (series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.Normal) {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 5);
							}
							else {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 3);
							}
							if (series.m_palette.m_type == PaletteType.Linear) {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 10);
							}
							else {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 13);
							}
						}
						else {
							if(series.m_palette.m_type == PaletteType.Linear) {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 21);
							}
							else {
								m_rd.CurrentEffectSetValue (global::tastd.anfys (85429), 22);
							}
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 4);
							m_rd.CurrentEffectSetValue (global::tastd.anfys (85453), (float)series.m_lineStyleWireframe.m_dWidth);
							m_rd.CurrentEffectSetValue<RawColor4> (global::tastd.anfys (85490), series.m_lineStyleWireframe.m_color.amvry ());
						}
						amxsr(series);
						//set perspective values
						m_rd.SetTransform(MatrixType.View, m_view3D.m_camera.m_viewMtx);
						m_rd.SetTransform(MatrixType.Projection, m_view3D.m_camera.m_projectionMtx);
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.None);
						}
						amxtm(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						m_rd.CurrentEffectCommitChanges();
						m_rd.CurrentEffectBegin();
						m_rd.CurrentEffectBeginPass (0);
						amxsu (series);
						if (series.rbofm != null) {
							m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
						}
						else {
							m_rd.DrawWith3DDrawData (series.rbofh);
						}
						m_rd.CurrentEffectEndPass ();
						m_rd.CurrentEffectEnd ();
						if (series.andgw) {
							m_rd.SetRenderState<CullMode> (State.GL_CULL_FACE, CullMode.Back);
						}
					}
					else {
						amxtm(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
						amxsu (series);
						if (series.rbofm != null) {
							m_rd.DrawWithVertexBufferData3D (series.rbofh, series.rboft);
						}
						else {
							m_rd.DrawWith3DDrawData (series.rbofh);
						}
					}
				}
				// Called with true after any wireframe path, whichever one ran.
				amxtm(true);
				if (useAlphaPrecalculated) {
					m_rd.RestoreFromBlendOITRendering();
				}

				//area map
				if (series.andgk != null && (hasZPoints || isMonochrome || hasAreaMap)) {
					//set perspective values
					m_rd.SetTransform(MatrixType.View, m_view3D.m_camera.m_viewMtx);
					m_rd.SetTransform(MatrixType.Projection, m_view3D.m_camera.m_projectionMtx);
					amxtm(false);
					//update vbuffers
					amxsu(series);
					var cachedMatrices = series.andgm;
					// Every handle is drawn once with the current World transform before the
					// per-matrix pass.
					for (var i = 0; i < series.andgk.Length; i++) {
						var h = series.andgk[i];
						m_rd.DrawWith3DDrawData(h);
					}
					var paramsToSet = series.rbofj;
					//set material
					if (!(isMonochrome && hasAreaMap)) {
						m_rd.ChangeVerticeColors3D(paramsToSet, series.m_colorContourLine);
					}
					
					for (var i = 0; i < series.andgk.Length; i++) {
						// A null matrix cache skips the per-matrix pass entirely. Null or empty
						// entries skip their index.
						if (cachedMatrices != null) {
							var mtx = cachedMatrices[i];
							if (mtx != null && mtx.Length > 0) {
								if (isMonochrome && hasAreaMap) {
									var step = series.m_palette.m_listSteps[i];
									m_rd.ChangeVerticeColors3D(paramsToSet, step.m_color);
								}
								for (var j = 0; j < mtx.Length; j++) {
									m_rd.SetTransform(MatrixType.World, mtx[j]);
									m_rd.DrawMesh(paramsToSet);
								}
								// World is reset to identity after each batch so later draws are
								// not offset.
								m_rd.SetTransform(MatrixType.World, Matrix.Identity);
							}
						}
					}
				}

				//alpha if used
				if (useAlphaPrecalculated) {
					m_rd.RestoreFromBlendOITRendering();
				}

				//vertices
				if (IsWireframeSingleColor(series) || IsWireframeSourcePointColored(series)) {
					// angef runs only on the thin-line path of amxtg or amxth.
					if (!(series.m_lineStyleWireframe.m_dWidth > 1) || !series.angop()) {
						m_rd.DisableLights();
					}
				}

				//labels
				if (series.m_title.m_bVisible) {
					// The title is anchored at its projected world offset, truncated to whole
					// pixels, for example 120.7 gives 120.
					Vector2 hh = m_view3D.Convert3DWorldCoordToScreenCoord (new Vector3 ((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
					var pInt = new PointInt ((int)hh.X, (int)hh.Y);
					// Measured only when empty, which happens after a rebuild or on first use.
					if (series.m_title.m_rectTextMeasured.IsEmpty) {
						series.m_title.m_rectTextMeasured = amxcp (series.m_title.m_strTitleText, series.m_title.m_font);
					}
					BatchTextDrawItem fontParams = new BatchTextDrawItem (
						series.m_title, series.m_title, series.m_title.m_strTitleText,
						new PointFloat (pInt.X, pInt.Y), series.m_title.m_font,
						series.m_title.m_color,
						Alignment.Center,
						Alignment.Center,
						series.m_title.m_dAngle, ref series.m_title.m_rectTextMeasured);

					// Shadow entries are added to the list ahead of the title's own entry.
					var sharowParams = series.m_title.m_shadow.CreateShadowTexts (fontParams);
					listFontParams.AddRange (sharowParams);
					listFontParams.Add (fontParams);

					//labelBgParams
					var mainRect = new RectangleRD (pInt.X - series.m_title.m_rectTextMeasured.Width / 2f, pInt.Y - series.m_title.m_rectTextMeasured.Height / 2f, series.m_title.m_rectTextMeasured.Width, series.m_title.m_rectTextMeasured.Height);
					m_PaintRectangle (mainRect, new PointFloat (0.5f, 0.5f), series.m_title.m_fill, false, RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.m_color1, series.m_title.m_border.m_color2, false);
				}
			}

			//cleanup
			if (m_rd != null && useShaderParams) {
				m_rd.CurrentEffectSetValue (global::tastd.anfys (85064), 0);
				m_rd.CurrentEffectCommitChanges ();
			}
			m_rd.SetRenderState (State.GL_CULL_FACE, true);
			m_rd.SetRenderState (State.GL_DEPTH_TEST, true);
		}
}
}

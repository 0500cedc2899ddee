/*
 * Draws one 3D surface series in fixed order: surface fill, wireframe, contour-line meshes, then a
 * screen-space title. Stale draw data is rebuilt first, and the series material, scene bounds,
 * clipping and lighting are pushed to the shared rendering device m_rd. Each fill or wireframe
 * style chooses a pixel shader through "ShaderIndex" and a vertex path through "VSShaderIndex" on
 * the "BasicEffect" technique, with plain draw calls when no effect is loaded. Between draws the
 * device keeps its state, so every branch that changes depth testing, textures, the world
 * transform or OIT blending resets it before the next draw. The title's text items go back to the
 * caller through the out list, and its background rectangle is painted directly.
 */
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
using ElvaRo.RenderingDefinitions.InternalExtensions; // ToRawColor4

namespace ElvaRo.WPF.ChartingMVVM {
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable {
		/// <summary>
		/// Renders one surface series and returns its title's text draw parameters. The list is
		/// never null: it stays empty when the series or its title is hidden. The cleanup at the
		/// end runs whether or not the series is visible.
		/// </summary>
		// The enum aliases PaletteType.Step and SurfaceFillStyle.NoFill are written here as their values Uniform and None.
		void RenderSurfaceSeries(SurfaceSeries3DBase series, out List<BatchTextDrawItem> listFontParams) {
            listFontParams = new List<BatchTextDrawItem>();
            // Read once and reused for every shader branch and for the final cleanup, so all steps
            // of this call agree on whether effect parameters can be set.
            bool bEffectLoaded = m_rd.CurrentEffectLoaded();
            if (series.m_bVisible == true)
            {
                // A series missing any of its three axes is marked dirty, so its draw data is
                // rebuilt on every call until all axes are assigned.
                if (((series.m_axisX == null) || (series.m_axisY == null)) || (series.m_axisZ == null))
                    series.m_bIsDrawDataDirty = true;

                // Rebuilds when data changed, or when the fill draw data series.rbofg has not been
                // built yet but a fill style needs it.
                if ((series.m_bIsDrawDataDirty == true) || ((series.rbofg == null) && (series.m_fillStyle != SurfaceFillStyle.None)))
                {
                    if (series != null)
                        series.SetSubNodeOwners(m_view3D);
                    // Rebuilding can change the geometry the title sits beside, so the cached
                    // title measurement is cleared and measured again further down.
                    series.RebuildDrawData();
                    // An empty rectangle is the signal the title section uses to call the text
                    // measurer again.
                    series.m_title.m_rectTextMeasured = RectangleRD.Empty;
                }

                #region Lighting
                // Fetched once and used both for the surface lighting below and again for
                // source-point-colored wireframe lines.
                ElvaRo.WPF.BindableCharting.RDLight3DList sceneLights = amxrn(m_view3D);

                ElvaRo.RenderingEngine.RenderingEngineBase.Material material = series.m_material.m_material;
                // When highlighted, the emissive color sent to the shader becomes
                // CalculateGradient of the current emissive color and a highlight color, with 50
                // as its second argument. m_bLastTranslation is set to true for any highlight and
                // false otherwise.
                if (series.IsHighlighted())
                {
                    ColorRD colorGradient;
                    // Blink highlighting takes the chart's blink gradient color and increments the
                    // active effect counter. Every other highlight mode takes the default simple
                    // highlight gradient.
                    if (series.m_mouseHighlight == Highlight.Blink)
                    {
                        series.m_bLastTranslation = true;
                        m_iActiveEffectCount++;
                        colorGradient = m_colorBlinkGradient;
                    }
                    else
                    {
                        series.m_bLastTranslation = true;
                        colorGradient = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    }
                    material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(colorGradient, 50D);
                }
                else
                    series.m_bLastTranslation = false;

                // The device starts from the view's default material. Only the bitmap fill path
                // switches to the series material and then restores the default.
                m_rd.SetMaterial(m_view3D.m_materialDefault);

                if (bEffectLoaded == true)
                {
                    // These material colors go to the effect as shader constants. Outside the
                    // bitmap path this is how the series material, including any highlight change
                    // above, reaches the shader.
                    m_rd.CurrentEffectSetValue("DiffuseColor", material.m_diffuseColor.ToRawColor4());
                    m_rd.CurrentEffectSetValue("EmissiveColor", material.m_emissiveColor.ToRawColor4());
                    m_rd.CurrentEffectSetValue("SpecularColor", material.m_specularColor.ToRawColor4());
                    m_rd.CurrentEffectSetValue("SpecularPower", material.m_fSpecularPower);

                    // The scene box is centred on the origin, so each minimum is minus half the
                    // dimension. A width of 100 gives XMin -50, and a depth of 80 gives ZMin -40.
                    m_rd.CurrentEffectSetValue("XMin", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0D));
                    m_rd.CurrentEffectSetValue("YMin", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0D));
                    m_rd.CurrentEffectSetValue("ZMin", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0D));

                    // Passed as an int flag: 1 when drawing is clipped to the axis ranges, 0
                    // otherwise.
                    m_rd.CurrentEffectSetValue("ClipEnable", (m_bClipDrawingOnAxesRange == true) ? 1 : 0);

                    // Zero is the baseline vertex path. Branches below switch it to 1, 2, 3, 4 or
                    // 5, and the cleanup at the end sets it back to 0.
                    m_rd.CurrentEffectSetValue("VSShaderIndex", 0); //first texture coord by col, row                
                    m_rd.CurrentEffectCommitChanges();
                }
                #endregion

                // These three contour flags are read once and drive shader choice in the fill
                // section and whether contour meshes are drawn later.
                bool bFastContourZoneLines = series.isContourLinesOn();
                bool bRegularContourLines = series.isContourLinesOnNonFast();
                bool bPalettedContourLines = series.usesPaletteForContourLinesNonFast();

                // The fast contour zone height is the zone range converted from Y-axis units to
                // scene height. With a scene height of 100, a range of 10 and a Y axis from 0 to
                // 50, this gives 100*10/50 = 20, and half of it, 10, is sent as
                // FastContourZoneHeightPer2. A zero-width Y range makes this double division
                // produce infinity or NaN rather than throw.
                double dFastContourZoneHeight = 0;
                if (series.m_axisY != null)
                    dFastContourZoneHeight = (m_view3D.m_dimensions.m_dHeight * series.m_dFastContourZoneRange) / (series.m_axisY.m_dMaximum - series.m_axisY.m_dMinimum);

                // Fade-away parameters are set before lighting and the fill draw, so every draw of
                // this series uses them.
                SetFadeAwayEffectParameters(series);

                // With lighting suppressed the device gets a null light list, but the camera
                // position is still passed.
                if (series.m_bSuppressLighting == false)
                    m_rd.SetLighting(sceneLights, m_view3D.m_camera.relativeViewPos);
                else
                    m_rd.SetLighting(null, m_view3D.m_camera.relativeViewPos);


                m_rd.SetRenderState(RenderState.SpecularEnable, true);


                #region Draw surface
                bool bOITFill = false;
                // Sets bOITFill by reference for the fill draw data. The same flag later decides
                // the OIT restore calls after the fill and around the contour meshes.
                PrepareItemRenderingMode(series, ref bOITFill, new DrawData[] { series.rbofg }, false);
                // The fill section runs for any fill style, and with no fill only when fast
                // contour zone lines are on. The NoFill branch below is therefore reached only
                // with those lines enabled.
                if (bFastContourZoneLines == true || series.m_fillStyle != SurfaceFillStyle.None)
                {
                    #region Bitmap
                    // Bitmap fill draws only when an image is present and the effect is loaded.
                    // Otherwise nothing is filled for this style.
                    if (series.m_fillStyle == SurfaceFillStyle.Bitmap)
                    {
                        if ((series.m_bitmapFill != null && series.m_bitmapFill.m_objImage != null) && bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");


                            SetPaletteParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", series.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));

                            // Shader choice for a bitmap: 16 without fast zone lines, 17 with fast
                            // lines in a single color, 18 with fast lines in palette colors.
                            if (bFastContourZoneLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 16);
                            else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 17);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 18);

                            // The vertex shader uses mirrored texture coordinates, which pairs
                            // with the Mirror sampler addressing set just below.
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 1); //mirror texture coord by col, row
                            // Saturation is given as a percentage and sent as a fraction, so 50
                            // becomes 0.5.
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));


                            // The texture is created on first use, or again after the device
                            // disposed it. The new ID is kept in the bitmap fill so later frames
                            // reuse it.
                            BitmapFill3D bf = series.m_bitmapFill;
                            if (bf.m_nHolderID < 0 || m_rd.IsTextureDisposed(bf.m_nHolderID))
                                bf.m_nHolderID = m_rd.CreateTexture(bf.m_pixels, bf.m_iImageAlpha);

                            m_rd.CurrentEffectSetTexture("BasicTexture", bf.m_nHolderID);

                            m_rd.CurrentEffectCommitChanges();

                            // Only this fill style applies the series material to the device. The
                            // default is restored after the draw.
                            m_rd.SetMaterial(material);

                            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Mirror);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Mirror);
                            m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Mirror);


                            // Antialiasing selects linear min and mag filtering on sampler 0.
                            // Without it filtering is set to None.
                            if (bf.m_bAntialias == true)
                            {
                                m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                                m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                            }
                            else
                            {
                                m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                                m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                            }
                            // Effect begin and pass begin must enclose the draw and be closed in
                            // the same order. Every effect branch in this method follows that
                            // pattern.
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);

                            SetSeriesRenderTarget(series);
                            // The buffer-based draw is tried first. DrawWith3DDrawData is used
                            // only when it returns false, and every fill branch uses this
                            // fallback.
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);

                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();


                            // Unbinding with -1 on both the effect slot and device stage 0 keeps
                            // the bitmap from being sampled by any later draw in this frame.
                            m_rd.CurrentEffectSetTexture("BasicTexture", -1);
                            m_rd.SetTexture(0, -1);

                            m_rd.SetMaterial(m_view3D.m_materialDefault);
                        }
                    }
                    #endregion
                    #region Toned + Contour lines
                    else if (series.m_fillStyle == SurfaceFillStyle.Toned)
                    {
                        // Without a loaded effect the toned fill is drawn with plain device state
                        // and no shader parameters.
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            m_rd.CurrentEffectSetValue("SolidFillColor", series.m_toneColor.ToRawColor4());
                            m_rd.CurrentEffectSetValue("ContourLineColor", series.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));


                            SetPaletteParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));
                            // Fast zone lines count for toned fill only when the palette has
                            // entries in rblhf. Fast lines give 8 for single-color lines or 9 for
                            // paletted lines, and every other case, including an empty palette,
                            // gives 7.
                            if (bFastContourZoneLines == true && 0 < series.m_palette.rblhf.Count)
                                if (bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 8);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 9);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 7);


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetSeriesRenderTarget(series);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                        }
                    }
                    #endregion
                    #region FromSurfacePoints + Contour lines
                    else if (series.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetPaletteParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", series.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));


                            // For colors taken from surface points: 4 without fast zone lines, 5
                            // with single-color fast lines, 6 with paletted fast lines.
                            if (bFastContourZoneLines == true)
                                if (bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 5);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 6);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 4);

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetSeriesRenderTarget(series);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                        }
                    }
                    #endregion
                    #region PalettedByY + Contour lines
                    else if (series.m_fillStyle == SurfaceFillStyle.PalettedByY)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetPaletteParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", series.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));

                            // An empty palette gives 1 whatever the contour settings. A Uniform
                            // palette gives 10, 11 or 12, and any other type gives 13, 14 or 15,
                            // in the order no fast lines, single-color fast lines, paletted fast
                            // lines. For example, a 3-entry non-Uniform palette with single-color
                            // fast lines selects 14.
                            if (series.m_palette.rblhf.Count <= 0)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 1);
                            else if (series.m_palette.m_type == PaletteType.Uniform)
                                if (bFastContourZoneLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 10);
                                else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 11);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 12);
                            else
                                if (bFastContourZoneLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 13);
                                else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 14);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 15);

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetSeriesRenderTarget(series);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                        }
                    }
                    #endregion
                    #region PalettedByValue + Contour lines
                    else if (series.m_fillStyle == SurfaceFillStyle.PalettedByValue)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetPaletteParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", series.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));
                            // Paletted-by-value fill uses vertex path 3. Wireframe branches later
                            // may change it, and the cleanup at the end resets it to 0.
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 3); //no texture coord calc

                            // The same index table as paletted by Y: 1 for an empty palette, 10 to
                            // 12 for Uniform, 13 to 15 for other palette types.
                            if (series.m_palette.rblhf.Count <= 0)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 1);
                            else if (series.m_palette.m_type == PaletteType.Uniform)
                                if (bFastContourZoneLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 10);
                                else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 11);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 12);
                            else
                                if (bFastContourZoneLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 13);
                                else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 14);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 15);

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetSeriesRenderTarget(series);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                        }
                    }
                    #endregion
                    #region NoFill + Contour lines
                    else if (series.m_fillStyle == SurfaceFillStyle.None)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetPaletteParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", series.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));
                            // The code comment covers index 3. Index 2 is used for single-color
                            // fast zone lines, and because of the fill-section guard this branch
                            // always has fast lines on.
                            if (bFastContourZoneLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 1);
                            else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 2);
                            else
                                //paletted lines and fast zone range lines
                                m_rd.CurrentEffectSetValue("ShaderIndex", 3);

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));

                            m_rd.CurrentEffectCommitChanges();

                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetSeriesRenderTarget(series);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(series.rbofg) == false)
                                m_rd.DrawWith3DDrawData(series.rbofg);
                        }
                    }
                    #endregion
                }
                #endregion
                // Blending set up for the fill is restored before the wireframe draws, using the
                // flag from PrepareItemRenderingMode.
                RestoreOITBlending(bOITFill);


                // Specular lighting is switched on again before the wireframe is drawn.
                m_rd.SetRenderState(RenderState.SpecularEnable, true);

                #region Draw wireframe
                // The wireframe modes are tested in order and at most one draws: single color,
                // source-point colored, paletted by Y, paletted by value. If none matches, no
                // wireframe is drawn.
                if (IsWireframeSingleColor(series) == true)
                {
                    // A width above 1, when the series reports wireframe dots, draws the wireframe
                    // as particles of that size. A width of 3 gives ParticleSize 3.0. This dots
                    // mode needs the effect, and nothing is drawn without it.
                    if (series.m_lineStyleWireframe.m_dWidth > 1 && series.surfaceHasWireframeDots())
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            m_rd.CurrentEffectSetValue("ShaderIndex", 19);
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 2);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("ParticleColor", series.m_lineStyleWireframe.m_color.ToRawColor4());
                            // Camera view and projection are set on the device before each
                            // wireframe draw.
                            m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
                            m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);
                            m_rd.CurrentEffectCommitChanges();

                            // Drawing through the surface turns off depth testing for this draw
                            // only. It is turned back on right after, so later draws depth-test
                            // again.
                            if (series.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                            // Export render states get true only when the line optimization is
                            // NormalWithShading.
                            SetExportRenderStates(LineOptimization.NormalWithShading == (series.m_lineStyleWireframe.m_enumLineOptimization));
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetSeriesRenderTarget(series);
                            // The buffer-based call receives rbofh and rboft when rbofm is
                            // non-null. Otherwise rbofh alone goes through DrawWith3DDrawData. All
                            // wireframe branches share this choice.
                            if (series.rbofm != null)
                                m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                            else
                                m_rd.DrawWith3DDrawData(series.rbofh);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();

                            if (series.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                    else
                    {
                        // Single-color wireframe lines need no effect parameters. Only the camera
                        // transforms, depth setting and export states are applied before drawing.
                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);

                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                        SetExportRenderStates(LineOptimization.NormalWithShading == (series.m_lineStyleWireframe.m_enumLineOptimization));
                        SetSeriesRenderTarget(series);
                        if (series.rbofm != null)
                            m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                        else
                            m_rd.DrawWith3DDrawData(series.rbofh);

                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                }
                else if (IsWireframeSourcePointColored(series) == true)
                {
                    if (series.m_lineStyleWireframe.m_dWidth > 1 && series.surfaceHasWireframeDots())
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            // Source-point-colored dots use index 20 and take colors per point, so
                            // no ParticleColor is set here, unlike the single-color dots.
                            m_rd.CurrentEffectSetValue("ShaderIndex", 20);
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 2);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
                            m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);
                            m_rd.CurrentEffectCommitChanges();

                            if (series.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                            SetExportRenderStates(LineOptimization.NormalWithShading == (series.m_lineStyleWireframe.m_enumLineOptimization));
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetSeriesRenderTarget(series);
                            if (series.rbofm != null)
                                m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                            else
                                m_rd.DrawWith3DDrawData(series.rbofh);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();

                            if (series.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                    else
                    {
                        // Scene lights are applied again for these lines unless lighting is
                        // suppressed. They are disabled again after the contour section.
                        if (series.m_bSuppressLighting == false)
                            m_rd.SetLighting(sceneLights, m_view3D.m_camera.relativeViewPos);


                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);

                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                        SetExportRenderStates(LineOptimization.NormalWithShading == (series.m_lineStyleWireframe.m_enumLineOptimization));
                        SetSeriesRenderTarget(series);
                        if (series.rbofm != null)
                            m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                        else
                            m_rd.DrawWith3DDrawData(series.rbofh);

                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                }
                else if (IsWireframePalettedByY(series) == true)
                {
                    // Without a loaded effect, paletted-by-Y wireframe is drawn with plain device
                    // state, skipping transforms, depth-through and export states.
                    if (bEffectLoaded == true)
                    {
                        m_rd.CurrentEffectSetTechnique("BasicEffect");


                        // In dots mode the index is 21 for a Uniform palette and 22 otherwise,
                        // with vertex path 2. In line mode it is 10 or 13 on the same palette
                        // test, with vertex path 0 and color saturation.
                        if (series.m_lineStyleWireframe.m_dWidth > 1 && series.surfaceHasWireframeDots())
                        {
                            if (series.m_palette.m_type == PaletteType.Uniform)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 21);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 22);
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 2);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("ParticleColor", series.m_lineStyleWireframe.m_color.ToRawColor4());
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));

                            m_rd.CurrentEffectSetValue("VSShaderIndex", 0);

                            if (series.m_palette.m_type == PaletteType.Uniform)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 10);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 13);
                        }

                        // Wireframe palette parameters are set after the shader choice and before
                        // the single commit below, so one commit sends all of them.
                        SetWireframePaletteParameters(series);



                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);
                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                        SetExportRenderStates(LineOptimization.NormalWithShading == (series.m_lineStyleWireframe.m_enumLineOptimization));
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        SetSeriesRenderTarget(series);
                        if (series.rbofm != null)
                            m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                        else
                            m_rd.DrawWith3DDrawData(series.rbofh);
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();

                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                    else
                    {
                        SetSeriesRenderTarget(series);
                        if (series.rbofm != null)
                            m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                        else
                            m_rd.DrawWith3DDrawData(series.rbofh);
                    }

                }
                else if (IsWireframePalettedByValue(series) == true)
                {
                    if (bEffectLoaded == true)
                    {
                        m_rd.CurrentEffectSetTechnique("BasicEffect");
                        // The dots shader choice matches paletted by Y (21 or 22), but the vertex
                        // path here is 4.
                        if (series.m_lineStyleWireframe.m_dWidth > 1 && series.surfaceHasWireframeDots())
                        {
                            if (series.m_palette.m_type == PaletteType.Uniform)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 21);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 22);
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 4);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("ParticleColor", series.m_lineStyleWireframe.m_color.ToRawColor4());
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100D));

                            // Line mode uses vertex path 5 when the line optimization is exactly
                            // Normal, and 3 for any other optimization.
                            if (series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.Normal)
                                m_rd.CurrentEffectSetValue("VSShaderIndex", 5);
                            else
                                m_rd.CurrentEffectSetValue("VSShaderIndex", 3);

                            if (series.m_palette.m_type == PaletteType.Uniform)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 10);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 13);
                        }

                        SetWireframePaletteParameters(series);



                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);

                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);


                        SetExportRenderStates(LineOptimization.NormalWithShading == (series.m_lineStyleWireframe.m_enumLineOptimization));
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        SetSeriesRenderTarget(series);
                        if (series.rbofm != null)
                            m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                        else
                            m_rd.DrawWith3DDrawData(series.rbofh);
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();

                        if (series.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                    else
                    {
                        // The plain fallback for paletted-by-value applies export states before
                        // drawing, unlike the paletted-by-Y fallback.
                        SetExportRenderStates(LineOptimization.NormalWithShading == (series.m_lineStyleWireframe.m_enumLineOptimization));
                        SetSeriesRenderTarget(series);
                        if (series.rbofm != null)
                            m_rd.DrawWithVertexBufferData3D(series.rbofh, series.rboft);
                        else
                            m_rd.DrawWith3DDrawData(series.rbofh);
                    }
                }
                #endregion



                #region Draw contours (contour lines)
                // Export states are set to true here and to false just before the contour meshes
                // are drawn.
                SetExportRenderStates(true);
                // OIT blending is restored before the contour lines and again after them, whenever
                // the fill used OIT.
                if (bOITFill == true)
                    m_rd.RestoreFromBlendOITRendering();



                // Contour meshes are drawn only when rbofi exists and at least one of the three
                // contour flags is set.
                if (series.rbofi != null && (bFastContourZoneLines == true || bPalettedContourLines == true || bRegularContourLines == true))
                {
                    m_rd.SetTransform(TransformState.View, m_view3D.m_camera.matView);
                    m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.matProjection);

                    SetExportRenderStates(false);
                    SetSeriesRenderTarget(series);
                    // Each entry of rbofi is drawn with the current transforms before the
                    // per-level mesh instances below.
                    for (int i = 0; i < series.rbofi.Length; i++)
                    {
                        DrawData dd = series.rbofi[i];
                        m_rd.DrawWith3DDrawData(dd);
                    }


                    // rbofj is the mesh identity that gets recolored and drawn at every matrix.
                    // Unless paletted and regular lines are both on, it takes the single contour
                    // line color once here.
                    object identity = series.rbofj;
                    if (bPalettedContourLines == false || bRegularContourLines == false)
                        m_rd.ChangeVerticeColors3D(identity, series.m_colorContourLine);

                    // Levels are indexed by position in rbofi. rbofk[k] holds the world matrices
                    // for level k, and null or empty entries are skipped.
                    for (int k = 0; k < series.rbofi.Length; k++)
                    {
                        if (series.rbofk != null)
                        {
                            SharpDX.Matrix[] wtmatricesAtContour = series.rbofk[k];
                            if (wtmatricesAtContour != null && 0 < wtmatricesAtContour.Length)
                            {
                                // With paletted and regular lines both on, level k takes the color
                                // of palette step k. The palette then needs at least as many steps
                                // as drawn levels: 3 levels read steps 0, 1 and 2.
                                if (bPalettedContourLines == true && bRegularContourLines == true)
                                {
                                    PaletteStep step = series.m_palette.m_listSteps[k];
                                    m_rd.ChangeVerticeColors3D(identity, step.m_color);
                                }


                                // The same mesh is drawn once per world matrix of the level. The
                                // world transform goes back to identity afterwards so later draws
                                // are not moved by the last matrix.
                                for (int i = 0; i < wtmatricesAtContour.Length; i++)
                                {
                                    m_rd.SetTransform(TransformState.World, wtmatricesAtContour[i]);
                                    m_rd.DrawMesh(identity);
                                }
                                m_rd.SetTransform(TransformState.World, SharpDX.Matrix.Identity);
                            }
                        }
                    }
                }
                if (bOITFill == true)
                    m_rd.RestoreFromBlendOITRendering();
                #endregion
                // Lights applied for single-color or source-point wireframe lines are switched off
                // here. In dots mode these two styles skip this.
                if (IsWireframeSingleColor(series) == true || IsWireframeSourcePointColored(series) == true)
                    if ((series.m_lineStyleWireframe.m_dWidth > 1 && series.surfaceHasWireframeDots()) == false)
                        m_rd.DisableLights();

                #region Draw titles

                // A hidden title adds nothing to the list and paints no background.
                if (series.m_title.m_bVisible == true)
                {
                    #region Calculations
                    // The title's world offset is projected to screen coordinates, and the int
                    // casts truncate toward zero, so 120.7 becomes 120.
                    Vector2 vec = m_view3D.Convert3DWorldCoordToScreenCoordVector(new Vector3((float)series.m_title.m_worldOffset.X,
                                                                (float)series.m_title.m_worldOffset.Y,
                                                                (float)series.m_title.m_worldOffset.Z), false);

                    PointInt pos = new PointInt((int)vec.X, (int)vec.Y);
                    #endregion

                    // The title is measured only when the cached rectangle is empty, which happens
                    // after a rebuild. Otherwise the stored size is reused.
                    if (series.m_title.m_rectTextMeasured.IsEmpty) { series.m_title.m_rectTextMeasured = amxcp(series.m_title.m_strTitleText,series.m_title.m_font); }
                    //  BATCH TEXT DRAW
                    #region BATCH TEXT DRAW
                    BatchTextDrawItem btdi = new BatchTextDrawItem(
                    series.m_title, series.m_title,
                    series.m_title.m_strTitleText,
                     (new PointFloat(pos.X, pos.Y)).ToRenderingType(), series.m_title.m_font,
                    series.m_title.m_color,
                    Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), series.m_title.m_dAngle, ref series.m_title.m_rectTextMeasured
                    );
                    // Shadow copies are created from the main item and added first, so they come
                    // before the title text in the returned list.
                    listFontParams.AddRange(series.m_title.m_shadow.CreateShadowTexts(btdi));
                    listFontParams.Add(btdi);


                    //background
                    RectangleRD rect = new RectangleRD((float)(pos.X - (series.m_title.m_rectTextMeasured.Width / 2.0F)),
                                                                 (float)(pos.Y - (series.m_title.m_rectTextMeasured.Height / 2.0F)),
                                                                 (float)series.m_title.m_rectTextMeasured.Width,
                                                                 (float)series.m_title.m_rectTextMeasured.Height);

                    // The background uses the measured size centred on the projected point. At
                    // (200,100) with an 80x20 measurement it covers x 160 to 240 and y 90 to 110.
                    // It is painted with the title's angle, fill and border.
                    m_PaintRectangle(rect,
                        new PointFloat(0.5F, 0.5F),
                        series.m_title.m_fill, false,
                        RectangleRD.Empty,
                        series.m_title.m_dAngle,
                        series.m_title.m_border.m_style,
                        (float)series.m_title.m_border.m_dWidth,
                       series.m_title.m_border.m_color1,
                        series.m_title.m_border.m_color2,
                        false);
                    #endregion
                }

                #endregion
            }

            // Cleanup sets the vertex path back to 0 even for hidden series, so the next series
            // starts from the same baseline.
            if (m_rd != null && bEffectLoaded == true)
            {
                m_rd.CurrentEffectSetValue("VSShaderIndex", 0); //first texture coord by col, row
                m_rd.CurrentEffectCommitChanges();
            }

            // Depth testing and depth writes are re-enabled at the end of every call, whatever the
            // wireframe or fill branches changed.
            m_rd.SetRenderState(RenderState.ZEnable, true);
            m_rd.SetRenderState(RenderState.ZWriteEnable, true);
        }
	}
}

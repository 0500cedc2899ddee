/*
 * Draws one 3D surface series into the chart's 3D view through the rendering device m_rd, and
 * returns the series title as batched text items for the caller to draw later. It first rebuilds
 * the series geometry when that is flagged or missing, then sets material, highlight and lighting
 * state. It then draws the filled surface with a shader option chosen per fill style, and after
 * that the wireframe for the first wireframe mode that applies. Contour lines and their label
 * meshes follow, and the title box comes last. Effect parameters are set only when an effect is
 * loaded; without one, most branches draw the same geometry with plain device calls. Depth test
 * and depth writes, the lighting flag, the world transform and the normals option are reset along
 * the way or at the end.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows.Forms;
using System.Xml.Serialization;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using RDLight3DList = ElvaRo.WPF.BindableCharting.RDLight3DList;

namespace ElvaRo.WinForms.Charting;

public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
{
        /// <summary>
        /// Fills titleTexts with the series title and its shadow items, for the caller to draw
        /// after the 3D pass. The list is created before anything else, so it is empty rather than
        /// null when the series is hidden or its title is not visible. The method draws geometry
        /// held on the series: nauoh for the fill, nauoi with nauou for the wireframe, and nauoj
        /// for contour lines. It leaves the device with depth test and depth writes on.
        /// </summary>
        private void RenderSurfaceSeries3D(SurfaceSeries3DBase series, out List<BatchTextDrawItem> titleTexts)
        {
            titleTexts = new List<BatchTextDrawItem>();
            // Every shader branch below tests this flag. When CurrentEffectLoaded returns false,
            // no effect parameter is set anywhere in the method, and each branch either draws with
            // plain device calls or draws nothing.
            bool directX11 = m_rd.CurrentEffectLoaded();
            if (series.m_bVisible)
            {
                // A missing X, Y or Z axis sets natsc, which forces the geometry rebuild in the
                // next step.
                if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
                {
                    series.natsc = true;
                }
                // Geometry is rebuilt when natsc is set, or when the fill mesh nauoh is null and a
                // fill style other than NoFill is chosen. A NoFill series with a null nauoh and
                // natsc clear skips the rebuild.
                if (series.natsc || (series.nauoh == null && series.m_fillStyle != SurfaceFillStyle.NoFill))
                {
                    // The series is reparented to the 3D view before its Z values are generated.
                    series.ChangeParentChartNode(m_view3D);
                    series._generateOglZValues();
                    // Emptying the title rectangle makes the title block at the end measure the
                    // text again through lmtgt, because it measures only while this rectangle is
                    // empty.
                    series.m_title.m_rectText = RectangleRD.Empty;
                }
                // The light list for the view is applied at the lighting step below unless the
                // series suppresses lighting. The non-shader source-point wireframe path applies
                // it a second time.
                RDLight3DList light3DList = CreateRELightsList(m_view3D);
                RenderingEngineBase.Material material = series.m_material.m_3DMaterial;
                // While the series is highlighted, natjj is set true and the emissive color is
                // blended with weight 50.0 toward a highlight color; otherwise natjj is cleared.
                // Blink mode takes that color from lmtby and increments lmtcq on each call. Every
                // other highlight mode uses the simple highlight gradient color.
                bool highlighted = series.IsHighlighted();
                if (highlighted)
                {
                    ColorRD color;
                    if (series.m_mouseHighlight == Highlight.Blink)
                    {
                        series.natjj = true;
                        lmtcq++;
                        color = lmtby;
                    }
                    else
                    {
                        series.natjj = true;
                        color = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
                    }
                    // When an effect is loaded, this blended emissive color is what the shader
                    // receives as DiffuseColor a few steps below.
                    material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(color, 50.0);
                }
                else
                {
                    series.natjj = false;
                }
                // Binds the view's default material before the effect setup. Only the Bitmap fill
                // binds the series material, and it binds this default again after its draw.
                m_rd.SetMaterial(m_view3D.m_materialDefault);
                if (directX11)
                {
                    // Sets base shader parameters shared by every later effect pass. The
                    // material's diffuse color goes to AmbientColor and its emissive color to
                    // DiffuseColor. lmtji is passed as 1 or 0. The normals option starts at 0, so
                    // each branch sets only the value it needs.
                    m_rd.CurrentEffectSetValue("AmbientColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_diffuseColor));
                    m_rd.CurrentEffectSetValue("DiffuseColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_emissiveColor));
                    m_rd.CurrentEffectSetValue("SpecularColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(material.m_specularColor));
                    m_rd.CurrentEffectSetValue("SpecularExponent", material.m_fSpecularPower);
                    // Each offset is minus half of the matching view dimension. For example, a
                    // view 200 wide and 120 high gives xOffset -100 and yOffset -60.
                    m_rd.CurrentEffectSetValue("xOffset", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0));
                    m_rd.CurrentEffectSetValue("yOffset", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0));
                    m_rd.CurrentEffectSetValue("zOffset", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0));
                    m_rd.CurrentEffectSetValue("fOldLighting", lmtji ? 1 : 0);
                    m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 0);
                    m_rd.CurrentEffectCommitChanges();
                }
                // These three flags choose the OptionsSCeFC value in each fill branch. Together
                // with nauoj they also decide whether the contour pass runs. Per-step contour
                // colors there need both paletteContours and coloredContours.
                bool showContours = series._isPaletteAutoScale();
                bool coloredContours = series._isContourLinesInUse();
                bool paletteContours = series.hasPalettedPropertiesEnabled();
                // This is the height, in view units, of one fast contour zone: view height times
                // m_dFastContourZoneRange, divided by the Y axis span. With height 100, range 5
                // and a Y axis from 0 to 50 it is 100 * 5 / 50 = 10, and each shader branch passes
                // half of it, 5, as SpecularExponent. Without a Y axis it stays 0.
                double fastContourZoneHeight = 0;
                if (series.m_YAxis != null)
                    fastContourZoneHeight = m_view3D.m_dimensions.m_dHeight * series.m_dFastContourZoneRange / (series.m_YAxis.m_dMaximum - series.m_YAxis.m_dMinimum);
                SetSurfaceDepthFade(series);
                // With m_bSuppressLighting the device gets a null light list. The camera's
                // relative view position is passed in both cases.
                if (!series.m_bSuppressLighting)
                {
                    m_rd.SetLighting(light3DList, m_view3D.m_camera.relativeViewPos);
                }
                else
                {
                    m_rd.SetLighting(null, m_view3D.m_camera.relativeViewPos);
                }
                // Specular is enabled before the fill passes, and enabled again right after them.
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
                // PrepareTransparency3D may set switchBlendParamsToDefault through the ref
                // argument, and it receives only the fill mesh nauoh. The flag is then passed to
                // FinishTransparency3D after the fill. It also decides whether
                // RestoreFromBlendOITRendering runs after the wireframe and again after the
                // contours.
                bool switchBlendParamsToDefault = false;
                PrepareTransparency3D(series, ref switchBlendParamsToDefault, new DrawData[1] { series.nauoh }, false);
                // The fill block runs when a fill style is set or when showContours is true. At
                // most one fill-style branch runs. Each shader branch sets the shared technique,
                // the palette parameters, SpecularColor from naupd and its own OptionsSCeFC value,
                // then commits them before a single effect pass.
                if (showContours || series.m_fillStyle != SurfaceFillStyle.NoFill)
                {
                    // The Bitmap fill draws only when an effect is loaded and the fill has an
                    // image; otherwise this style draws no fill at all. OptionsSCeFC is 16 without
                    // contours, 17 with contours but without paletteContours, and 18 with both.
                    if (series.m_fillStyle == SurfaceFillStyle.Bitmap)
                    {
                        if (series.m_bitmapFill != null && series.m_bitmapFill.m_image != null && directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            SetPaletteShaderParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("SpecularColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.naupd));
                            m_rd.CurrentEffectSetValue("SpecularExponent", (float)(fastContourZoneHeight / 2.0));
                            if (!showContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 16);
                            }
                            else if (showContours && !paletteContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 17);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 18);
                            }
                            // Normals option 1 is set only for the Bitmap fill. Saturation is
                            // stored as a percentage and scaled to 0..1, so a value of 75 becomes
                            // 0.75.
                            m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 1);
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            BitmapFill3D bitmapFill = series.m_bitmapFill;
                            // The texture id is cached on the bitmap fill. It is rebuilt from
                            // m_colorTexture and m_iImageAlpha only when the id is negative or the
                            // device reports it disposed, so later calls reuse the same texture
                            // while it stays valid.
                            if (bitmapFill.m_iOverwriteAlphaUpdateID < 0 || m_rd.IsTextureDisposed(bitmapFill.m_iOverwriteAlphaUpdateID))
                            {
                                bitmapFill.m_iOverwriteAlphaUpdateID = m_rd.CreateTexture(bitmapFill.m_colorTexture, bitmapFill.m_iImageAlpha);
                            }
                            m_rd.CurrentEffectSetTexture("SpecularTexture", bitmapFill.m_iOverwriteAlphaUpdateID);
                            m_rd.CurrentEffectCommitChanges();
                            // The series material is bound for this pass only. Wrap addressing
                            // repeats the image for texture coordinates outside 0..1. m_bAntialias
                            // chooses linear filtering or no filtering, for both minification and
                            // magnification.
                            m_rd.SetMaterial(material);
                            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Wrap);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Wrap);
                            m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Wrap);
                            if (bitmapFill.m_bAntialias)
                            {
                                m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.Linear);
                                m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.Linear);
                            }
                            else
                            {
                                m_rd.SetSamplerState(0, SamplerState.MinFilter, TextureFilter.None);
                                m_rd.SetSamplerState(0, SamplerState.MagFilter, TextureFilter.None);
                            }
                            // The draw sits between CurrentEffectBegin/BeginPass and EndPass/End,
                            // and the transparency target is set just before it. Every shader
                            // branch in the method keeps this same order.
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            // The indexed vertex-buffer draw is tried first. When it returns
                            // false, the same nauoh data is drawn through DrawWith3DDrawData.
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                            {
                                m_rd.DrawWith3DDrawData(series.nauoh);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                            // Unbinds the texture from both the effect and sampler 0, then binds
                            // the default material again. Later passes therefore neither sample
                            // this image nor use the series material.
                            m_rd.CurrentEffectSetTexture("SpecularTexture", -1);
                            m_rd.SetTexture(0, -1);
                            m_rd.SetMaterial(m_view3D.m_materialDefault);
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.Toned)
                    {
                        // The Toned fill passes m_toneColor as ReflectedVectorInHG. Contours count
                        // here only when the palette has at least one scaled step. In that case
                        // the option is 8 without paletteContours and 9 with it; in every other
                        // case it is 7.
                        if (directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            m_rd.CurrentEffectSetValue("ReflectedVectorInHG", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_toneColor));
                            m_rd.CurrentEffectSetValue("SpecularColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.naupd));
                            m_rd.CurrentEffectSetValue("SpecularExponent", (float)(fastContourZoneHeight / 2.0));
                            SetPaletteShaderParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            if (showContours && 0 < series.m_palette.m_listSortedScaledPaletteSteps.Count)
                            {
                                if (!paletteContours)
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 8);
                                }
                                else
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 9);
                                }
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 7);
                            }
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                            {
                                m_rd.DrawWith3DDrawData(series.nauoh);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                        {
                            m_rd.DrawWith3DDrawData(series.nauoh);
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
                    {
                        // For a fill taken from surface points, the option is 4 without contours,
                        // 5 with contours but without paletteContours, and 6 with both.
                        if (directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            SetPaletteShaderParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("SpecularColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.naupd));
                            m_rd.CurrentEffectSetValue("SpecularExponent", (float)(fastContourZoneHeight / 2.0));
                            if (showContours)
                            {
                                if (!paletteContours)
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 5);
                                }
                                else
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 6);
                                }
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 4);
                            }
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                            {
                                m_rd.DrawWith3DDrawData(series.nauoh);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                        {
                            m_rd.DrawWith3DDrawData(series.nauoh);
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.PalettedByY)
                    {
                        // For PalettedByY, an empty scaled palette gives option 1 whatever the
                        // contour flags are. Otherwise gradient palettes use 10, 11 or 12 and
                        // every other palette type uses 13, 14 or 15. The choice among three
                        // follows the same contour test as the Bitmap fill.
                        if (directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            SetPaletteShaderParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("SpecularColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.naupd));
                            m_rd.CurrentEffectSetValue("SpecularExponent", (float)(fastContourZoneHeight / 2.0));
                            if (series.m_palette.m_listSortedScaledPaletteSteps.Count <= 0)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 1);
                            }
                            else if (series.m_palette.m_type == PaletteType.Gradient)
                            {
                                if (!showContours)
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 10);
                                }
                                else if (showContours && !paletteContours)
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 11);
                                }
                                else
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 12);
                                }
                            }
                            else if (!showContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 13);
                            }
                            else if (showContours && !paletteContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 14);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 15);
                            }
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                            {
                                m_rd.DrawWith3DDrawData(series.nauoh);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                        {
                            m_rd.DrawWith3DDrawData(series.nauoh);
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.PalettedByValue)
                    {
                        // Option values are chosen exactly as in PalettedByY. The only extra
                        // setting in this branch is normals option 3.
                        if (directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            SetPaletteShaderParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("SpecularColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.naupd));
                            m_rd.CurrentEffectSetValue("SpecularExponent", (float)(fastContourZoneHeight / 2.0));
                            m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 3);
                            if (series.m_palette.m_listSortedScaledPaletteSteps.Count <= 0)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 1);
                            }
                            else if (series.m_palette.m_type == PaletteType.Gradient)
                            {
                                if (!showContours)
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 10);
                                }
                                else if (showContours && !paletteContours)
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 11);
                                }
                                else
                                {
                                    m_rd.CurrentEffectSetValue("OptionsSCeFC", 12);
                                }
                            }
                            else if (!showContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 13);
                            }
                            else if (showContours && !paletteContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 14);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 15);
                            }
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                            {
                                m_rd.DrawWith3DDrawData(series.nauoh);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                        {
                            m_rd.DrawWith3DDrawData(series.nauoh);
                        }
                    }
                    else if (series.m_fillStyle == SurfaceFillStyle.NoFill)
                    {
                        // This branch is entered only with showContours true, because the
                        // enclosing test requires it when there is no fill. Option 2 or 3 then
                        // follows the paletteContours flag.
                        if (directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            SetPaletteShaderParameters(series.m_palette);
                            m_rd.CurrentEffectSetValue("SpecularColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.naupd));
                            m_rd.CurrentEffectSetValue("SpecularExponent", (float)(fastContourZoneHeight / 2.0));
                            if (!showContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 1);
                            }
                            else if (showContours && !paletteContours)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 2);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 3);
                            }
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                            {
                                m_rd.DrawWith3DDrawData(series.nauoh);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else if (!m_rd.DrawWithVertexAndIndexBufferData3D(series.nauoh))
                        {
                            m_rd.DrawWith3DDrawData(series.nauoh);
                        }
                    }
                }
                // Ends the fill's transparency setup before any wireframe is drawn.
                FinishTransparency3D(switchBlendParamsToDefault);
                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.SpecularEnable, true);
                // The four wireframe modes are tested in order, and at most one of them draws. A
                // line width above 1.0 together with dots mode selects the thick shader path. In
                // the plain and source-point modes that path draws only when an effect is loaded.
                if (IsPlainWireframeMode(series))
                {
                    // A thick dotted plain wireframe uses option 19 and normals option 2, with the
                    // line width and color passed as WireThickness and WireColor. Without an
                    // effect this case draws nothing.
                    if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.hasDotsMode())
                    {
                        if (directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            m_rd.CurrentEffectSetValue("OptionsSCeFC", 19);
                            m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 2);
                            m_rd.CurrentEffectSetValue("WireThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("WireColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_lineStyleWireframe.m_colorRD));
                            // View and projection are taken from the current camera and set on the
                            // device before the effect parameters are committed.
                            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                            m_rd.CurrentEffectCommitChanges();
                            // m_bDrawWireframeThrough turns the depth test off for this draw only,
                            // so the lines are not hidden by the filled surface. The depth test is
                            // turned back on right after the pass.
                            if (series.m_bDrawWireframeThrough)
                            {
                                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
                            }
                            // The lines are lit only with NormalWithShading. The call that follows
                            // the wireframe section sets lighting back to true.
                            SetLightingEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            // When nauot is non-null, the wireframe is drawn from nauoi and nauou
                            // through the vertex-buffer call. Otherwise nauoi alone goes through
                            // DrawWith3DDrawData.
                            if (series.nauot != null)
                            {
                                m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                            }
                            else
                            {
                                m_rd.DrawWith3DDrawData(series.nauoi);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                            if (series.m_bDrawWireframeThrough)
                            {
                                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                            }
                        }
                    }
                    else
                    {
                        // Thin or non-dotted plain wireframe is drawn with device calls only,
                        // whether or not an effect is loaded. It keeps the same depth and lighting
                        // handling as the shader path.
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
                        }
                        SetLightingEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        SetTransparencyRenderTarget(series);
                        if (series.nauot != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.nauoi);
                        }
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                }
                else if (IsSourcePointColoredWireframeMode(series))
                {
                    // The source-point colored wireframe uses option 20 and, unlike the plain
                    // mode, sets no WireColor.
                    if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.hasDotsMode())
                    {
                        if (directX11)
                        {
                            m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                            m_rd.CurrentEffectSetValue("OptionsSCeFC", 20);
                            m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 2);
                            m_rd.CurrentEffectSetValue("WireThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                            m_rd.CurrentEffectCommitChanges();
                            if (series.m_bDrawWireframeThrough)
                            {
                                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
                            }
                            SetLightingEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            SetTransparencyRenderTarget(series);
                            if (series.nauot != null)
                            {
                                m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                            }
                            else
                            {
                                m_rd.DrawWith3DDrawData(series.nauoi);
                            }
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                            if (series.m_bDrawWireframeThrough)
                            {
                                m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                            }
                        }
                    }
                    else
                    {
                        // This non-shader path applies the light list again unless lighting is
                        // suppressed, which the plain mode does not do.
                        if (!series.m_bSuppressLighting)
                        {
                            m_rd.SetLighting(light3DList, m_view3D.m_camera.relativeViewPos);
                        }
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
                        }
                        SetLightingEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        SetTransparencyRenderTarget(series);
                        if (series.nauot != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.nauoi);
                        }
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                }
                else if (IsPalettedByYWireframeMode(series))
                {
                    // With an effect, thick dotted lines get option 21 for gradient palettes and
                    // 22 for other palettes, plus normals option 2 and the line width and color.
                    // Other lines get the saturation, normals option 0, and option 10 or 13.
                    // SetWireframePaletteShaderParameters then runs in both cases.
                    if (directX11)
                    {
                        m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                        if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.hasDotsMode())
                        {
                            if (series.m_palette.m_type == PaletteType.Gradient)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 21);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 22);
                            }
                            m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 2);
                            m_rd.CurrentEffectSetValue("WireThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("WireColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_lineStyleWireframe.m_colorRD));
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 0);
                            if (series.m_palette.m_type == PaletteType.Gradient)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 10);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 13);
                            }
                        }
                        SetWireframePaletteShaderParameters(series);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
                        }
                        SetLightingEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        SetTransparencyRenderTarget(series);
                        if (series.nauot != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.nauoi);
                        }
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                    else
                    {
                        // Without an effect, the paletted-by-Y wireframe is drawn directly,
                        // without the depth toggle or any change to the lighting flag.
                        SetTransparencyRenderTarget(series);
                        if (series.nauot != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.nauoi);
                        }
                    }
                }
                else if (IsPalettedByValueWireframeMode(series))
                {
                    if (directX11)
                    {
                        // Option values are chosen as in the paletted-by-Y wireframe. The normals
                        // option is 4 for thick dotted lines; for other lines it is 5 with Simple
                        // line optimization and 3 otherwise.
                        m_rd.CurrentEffectSetTechnique("LightPointSCe_UVInGrid");
                        if (series.m_lineStyleWireframe.m_dWidth > 1.0 && series.hasDotsMode())
                        {
                            if (series.m_palette.m_type == PaletteType.Gradient)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 21);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 22);
                            }
                            m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 4);
                            m_rd.CurrentEffectSetValue("WireThickness", (float)series.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("WireColor", global::ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_lineStyleWireframe.m_colorRD));
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(series.m_dColorSaturation / 100.0));
                            if (series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.Simple)
                            {
                                m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 5);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 3);
                            }
                            if (series.m_palette.m_type == PaletteType.Gradient)
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 10);
                            }
                            else
                            {
                                m_rd.CurrentEffectSetValue("OptionsSCeFC", 13);
                            }
                        }
                        SetWireframePaletteShaderParameters(series);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.DontUseZBuffer);
                        }
                        SetLightingEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        SetTransparencyRenderTarget(series);
                        if (series.nauot != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.nauoi);
                        }
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                        if (series.m_bDrawWireframeThrough)
                        {
                            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                    else
                    {
                        // This fallback sets the lighting flag from the line optimization, which
                        // the paletted-by-Y fallback does not do.
                        SetLightingEnabled(series.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        SetTransparencyRenderTarget(series);
                        if (series.nauot != null)
                        {
                            m_rd.DrawWithVertexBufferData3D(series.nauoi, series.nauou);
                        }
                        else
                        {
                            m_rd.DrawWith3DDrawData(series.nauoi);
                        }
                    }
                }
                // The wireframe paths set SetLightingEnabled from the line optimisation. This puts it back to
                // true for the passes that follow.
                SetLightingEnabled(true);
                // When the transparency setup switched the blend parameters, they are restored
                // here before the contour pass and restored again after it.
                if (switchBlendParamsToDefault)
                {
                    m_rd.RestoreFromBlendOITRendering();
                }
                // The contour pass needs the nauoj array and at least one of the three contour
                // flags. First each nauoj entry is drawn. Then, for each group j, the label mesh
                // is drawn once per world matrix in entry j of
                // m_aWTMatricesForContourLineIntersectionPoints.
                if (series.nauoj != null && (showContours || paletteContours || coloredContours))
                {
                    m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.View, m_view3D.m_camera.matView);
                    m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.Projection, m_view3D.m_camera.matProjection);
                    // Contour lines are drawn with SetLightingEnabled false, and the flag is set again before
                    // the next series.
                    SetLightingEnabled(false);
                    SetTransparencyRenderTarget(series);
                    for (int i = 0; i < series.nauoj.Length; i++)
                    {
                        DrawData gObject = series.nauoj[i];
                        m_rd.DrawWith3DDrawData(gObject);
                    }
                    var contourLabelObject = series.m_meshContourLineIntersectionPoint;
                    // Without stepColors, the label mesh is recolored once with naupd and that
                    // color serves every group. With stepColors, group j takes the color of
                    // palette step j; for example, group 2 uses m_listSteps[2]. m_listSteps
                    // therefore needs at least as many entries as nauoj.
                    bool stepColors = paletteContours && coloredContours;
                    if (!stepColors)
                    {
                        m_rd.ChangeVerticeColors3D(contourLabelObject, series.naupd);
                    }
                    for (int j = 0; j < series.nauoj.Length; j++)
                    {
                        // A null matrix array, or a null or empty group, skips that group. With no
                        // matrices at all, no labels are drawn, although the contour lines above
                        // still are.
                        if (series.m_aWTMatricesForContourLineIntersectionPoints == null)
                        {
                            continue;
                        }
                        SharpDX.Matrix[] transforms = series.m_aWTMatricesForContourLineIntersectionPoints[j];
                        if (transforms == null || transforms.Length == 0)
                        {
                            continue;
                        }
                        if (stepColors)
                        {
                            PaletteStep step = series.m_palette.m_listSteps[j];
                            m_rd.ChangeVerticeColors3D(contourLabelObject, step.m_colorRD);
                        }
                        // Each matrix places one copy of the label mesh. After each group the
                        // world transform goes back to identity, so later draws are not moved.
                        for (int k = 0; k < transforms.Length; k++)
                        {
                            m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, transforms[k]);
                            m_rd.DrawMesh(contourLabelObject);
                        }
                        m_rd.SetTransform(ElvaRo.RenderingDefinitions.TransformState.World, SharpDX.Matrix.Identity);
                    }
                }
                if (switchBlendParamsToDefault)
                {
                    m_rd.RestoreFromBlendOITRendering();
                }
                // The auxiliary depth-stencil surface is disabled under the same test that picks
                // the non-shader plain and source-point wireframe paths. That is, the mode is one
                // of those two and the line is not both thicker than 1.0 and dotted.
                if ((IsPlainWireframeMode(series) || IsSourcePointColoredWireframeMode(series)) && (!(series.m_lineStyleWireframe.m_dWidth > 1.0) || !series.hasDotsMode()))
                {
                    m_rd.DisableAuxDepthStencilSurface();
                }
                // The title's world offset is projected to the screen and truncated to whole
                // pixels. The text is measured only while m_rectText is empty, which the rebuild
                // step arranges whenever geometry is regenerated.
                if (series.m_title.m_bVisible)
                {
                    SharpDX.Vector2 vector = m_view3D.Convert3DWorldCoordToScreenCoordVector(new SharpDX.Vector3((float)series.m_title.m_worldOffset.X, (float)series.m_title.m_worldOffset.Y, (float)series.m_title.m_worldOffset.Z), false);
                    PointInt pointInt = new PointInt((int)vector.X, (int)vector.Y);
                    if (series.m_title.m_rectText.IsEmpty)
                    {
                        series.m_title.m_rectText = lmtgt(series.m_title.m_strTitleText, series.m_title.m_font);
                    }
                    // The item takes m_rectText by reference. The shadow items are added ahead of
                    // the title item, so they come first in titleTexts.
                    BatchTextDrawItem item = new BatchTextDrawItem(series.m_title, series.m_title, series.m_title.m_strTitleText, new ElvaRo.RenderingDefinitions.PointFloat(pointInt.X, pointInt.Y), series.m_title.m_font, series.m_title.m_color, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, series.m_title.m_dAngle, ref series.m_title.m_rectText);
                    titleTexts.AddRange(series.m_title.m_shadow.CreateShadowStackItems(item));
                    titleTexts.Add(item);
                    // The box is centered on the projected point. At (300, 200) with text 80 by
                    // 20, it spans from (260, 190) to (340, 210). It is drawn with the title's
                    // fill, border style, width, colors and angle.
                    RectangleRD rectangleRD = new RectangleRD(pointInt.X - (float)series.m_title.m_rectText.Width / 2f, pointInt.Y - (float)series.m_title.m_rectText.Height / 2f, series.m_title.m_rectText.Width, series.m_title.m_rectText.Height);
                    DrawRect(rectangleRD, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), series.m_title.m_fill, false, RectangleRD.Empty, series.m_title.m_dAngle, series.m_title.m_border.m_style, (float)series.m_title.m_border.m_dWidth, series.m_title.m_border.m_color1, series.m_title.m_border.m_color2, false, false);
                }
            }
            // Runs even for a hidden series. It puts the normals option back to 0 so that later
            // users of the effect start from the baseline value.
            if (m_rd != null && directX11)
            {
                m_rd.CurrentEffectSetValue("CalculateSurfaceNormalsOption", 0);
                m_rd.CurrentEffectCommitChanges();
            }
            // Depth test and depth writes are switched on at every exit, which also undoes any
            // wireframe-through toggle. The next series therefore starts with depth enabled.
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZEnable, true);
            m_rd.SetRenderState(ElvaRo.RenderingDefinitions.RenderState.ZWriteEnable, true);
        }
}

/*
 * Renders one 3D surface series onto the chart's rendering device and hands its title text back to
 * the caller for batched drawing. The method first rebuilds the series' draw data when needed,
 * then passes material, extent and clipping values to the current effect. It draws the filled
 * surface with an effect shader index chosen from the fill style, the palette and the contour
 * settings. Next it draws the wireframe in one of four color modes and the contour lines with a
 * marker mesh at each intersection point. Last, it queues the title and draws its background.
 * Device state shared by these steps (effect values, Z buffer, OIT blending, transforms, shading,
 * lights) is set before each draw and partly reset afterwards, so the method leaves Z testing and
 * writing on and the vertex shader index at 0.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Controls;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions.InternalExtensions; // ToRawColor4
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Series3D;
using SharpDX;

namespace ElvaRo.WPF.BindableCharting
{
    #region class LightningChart

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region DrawSurfaceSeries3D
        /// <summary>
        /// Draws the given surface series and returns its title text items through listTitles
        /// rather than drawing them here, so the caller can batch them with other text. The list is
        /// always created and stays empty when the series or its title is hidden. Whatever the
        /// visibility, the method ends by resetting VSShaderIndex (when an effect is loaded) and
        /// turning Z testing and Z writing back on.
        /// </summary>
        private void DrawSurfaceSeries3D(SurfaceSeries3DBase surfaceSeries, out List<BatchTextDrawItem> listTitles)
        {
            // Created before the visibility check so the out parameter is assigned on every path,
            // hidden series included.
            listTitles = new List<BatchTextDrawItem>();
            // Read once and reused. Every effect-parameter block below runs only when the device
            // reports a loaded effect, and so does the reset at the end. Without an effect, the
            // Toned, FromSurfacePoints, paletted and NoFill fills fall back to plain draw calls
            // with no shader index, palette or contour values set, and the bitmap fill draws
            // nothing.
            bool bEffectLoaded = m_rd.CurrentEffectLoaded();
            if (surfaceSeries.m_bVisible == true)
            {
                // A missing axis marks the draw data dirty, so the rebuild below runs on every
                // frame for as long as any of the three axes is null.
                if (((surfaceSeries.m_xAxis == null) || (surfaceSeries.m_yAxis == null)) || (surfaceSeries.m_zAxis == null))
                    surfaceSeries.m_bIsDrawDataDirty = true;

                // A rebuild runs when the series is flagged dirty, or when a fill is requested but
                // no surface draw data exists yet. A NoFill series with null surface data is not
                // rebuilt for that reason alone.
                if ((surfaceSeries.m_bIsDrawDataDirty == true) || ((surfaceSeries.m_ddSurface == null) && (surfaceSeries.m_fillStyle != SurfaceFillStyle.NoFill)))
                {
                    // The 3D view is made the owner of the series' sub nodes just before the
                    // rebuild that follows.
                    if (surfaceSeries != null)
                        surfaceSeries.SetSubNodeOwners(m_view3D);
                    surfaceSeries.RebuildDrawData();
                    // Clearing the measured title rectangle makes the title section below measure
                    // the text again on this frame, because it measures only when the rectangle is
                    // empty.
                    surfaceSeries.m_title.m_rectTextMeasured = RectangleRD.Empty;
                }

                #region Lighting
                // The light list is built once per call and used twice: for the fill, and again
                // for the non-dotted source-point-colored wireframe.
                RDLight3DList lr_r3l = CreateRELightsList(m_view3D);

                ElvaRo.RenderingEngine.RenderingEngineBase.Material material = surfaceSeries.m_material.m_material;
                // Highlighting changes only the emissive color, and the diffuse and specular
                // colors reach the effect unchanged. m_bIsDrawnHighlighted records whether this
                // frame drew the highlighted look, in both the highlighted and plain cases.
                if (surfaceSeries.IsHighlighted())
                {
                    ColorRD colorGradient;
                    if (surfaceSeries.m_mouseHighlight == Highlight.Blink)
                    {
                        surfaceSeries.m_bIsDrawnHighlighted = true;
                        // Blink highlighting counts as an active effect, so m_iActiveEffectCount
                        // goes up by one on every frame the series is drawn blinking. The plain
                        // highlight does not touch the count.
                        m_iActiveEffectCount++;
                        colorGradient = m_colorBlinkGradient;
                    }
                    else
                    {
                        surfaceSeries.m_bIsDrawnHighlighted = true;
                        colorGradient = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    }
                    // CalculateGradient moves the emissive color toward the chosen highlight color
                    // with a factor of 50. This must run before the emissive color is passed to
                    // the effect below, or the highlight would not reach the shader.
                    material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(colorGradient, 50D);
                }
                else
                    surfaceSeries.m_bIsDrawnHighlighted = false;

                // The empty material is the device material by default. Only the bitmap fill puts
                // the series material on the device, and it puts the empty one back after its
                // pass.
                m_rd.SetMaterial(m_view3D.m_materialNone);

                if (bEffectLoaded == true)
                {
                    // The material colors go to the effect as raw color vectors. Shader-based
                    // fills therefore get the highlighted emissive color even though the device
                    // material is the empty one.
                    m_rd.CurrentEffectSetValue("DiffuseColor", material.m_diffuseColor.ToRawColor4());
                    m_rd.CurrentEffectSetValue("EmissiveColor", material.m_emissiveColor.ToRawColor4());
                    m_rd.CurrentEffectSetValue("SpecularColor", material.m_specularColor.ToRawColor4());
                    m_rd.CurrentEffectSetValue("SpecularPower", material.m_fSpecularPower);

                    // Each minimum is half of the view dimension, negated, so the view box is
                    // centred on the origin. A view width of 200 gives XMin -100, and a depth of
                    // 50 gives ZMin -25.
                    m_rd.CurrentEffectSetValue("XMin", (float)(-m_view3D.m_dimensions.m_dWidth / 2.0D));
                    m_rd.CurrentEffectSetValue("YMin", (float)(-m_view3D.m_dimensions.m_dHeight / 2.0D));
                    m_rd.CurrentEffectSetValue("ZMin", (float)(-m_view3D.m_dimensions.m_dDepth / 2.0D));

                    // Passed as the integer 1 or 0 rather than as a bool.
                    m_rd.CurrentEffectSetValue("ClipEnable", (m_bClipDrawingOnAxesRange == true) ? 1 : 0);

                    // Starts from vertex shader index 0. Later branches override it (1 for bitmap,
                    // 3 for PalettedByValue, 2 to 5 for wireframes), and the end of the method
                    // sets it back to 0.
                    m_rd.CurrentEffectSetValue("VSShaderIndex", 0); //first texture coord by col, row                
                    // Commits the material, extent and clip values before any technique or
                    // per-fill value is set, so they apply to all passes that follow.
                    m_rd.CurrentEffectCommitChanges();
                }
                #endregion

                // The three contour flags are read once. They drive the shader index choice in
                // each fill branch and decide whether the contour lines and their markers are
                // drawn near the end.
                bool bFastContourZoneLines = surfaceSeries.IsFastContourZoneLines();
                bool bRegularContourLines = surfaceSeries.IsRegularContourLines();
                bool bPalettedContourLines = surfaceSeries.IsPalettedContourLines();

                double dFastContourZoneHeight = 0;
                // Gives the height of one fast contour zone in view units: view height times zone
                // range divided by the Y axis span. With a view height of 100, a zone range of 5
                // and a Y axis from 0 to 50, the height is 100 * 5 / 50 = 10, and
                // FastContourZoneHeightPer2 receives 5. With no Y axis the height stays 0.
                if (surfaceSeries.m_yAxis != null)
                    dFastContourZoneHeight = (m_view3D.m_dimensions.m_dHeight * surfaceSeries.m_dFastContourZoneRange) / (surfaceSeries.m_yAxis.m_dMaximum - surfaceSeries.m_yAxis.m_dMinimum);

                SetFadeaway(surfaceSeries);

                // With lighting suppressed, a null light list is passed, but the camera location
                // is still given to the device.
                if (surfaceSeries.m_bSuppressLighting == false)
                    m_rd.SetLighting(lr_r3l, m_view3D.m_camera.m_vLocation);
                else
                    m_rd.SetLighting(null, m_view3D.m_camera.m_vLocation);


                // Specular is enabled for the fill. It is set again after the OIT restore and
                // before the wireframe.
                m_rd.SetRenderState(RenderState.SpecularEnable, true);


                #region Draw surface
                // PrepareItemRenderingMode reports through bOITFill whether order-independent
                // transparency blending is in use for the surface draw data. The flag later
                // decides the blending restores after the fill and around the contour lines.
                bool bOITFill = false;
                PrepareItemRenderingMode(surfaceSeries, ref bOITFill, new DrawData[] { surfaceSeries.m_ddSurface }, false);
                // The fill section runs when any fill style other than NoFill is set, or when fast
                // contour zone lines are on. A NoFill series with zone lines therefore still draws
                // its surface mesh through the effect with a zone-line shader index.
                if (bFastContourZoneLines == true || surfaceSeries.m_fillStyle != SurfaceFillStyle.NoFill)
                {
                    #region Bitmap
                    // The bitmap fill draws only when a bitmap fill with an image exists and an
                    // effect is loaded. Unlike the other styles, it has no plain-draw fallback.
                    if (surfaceSeries.m_fillStyle == SurfaceFillStyle.Bitmap)
                    {
                        if ((surfaceSeries.m_bitmapFill != null && surfaceSeries.m_bitmapFill.m_image != null) && bEffectLoaded == true)
                        {
                            // Each effect branch selects the BasicEffect technique before setting
                            // its values, so the values land on that technique.
                            m_rd.CurrentEffectSetTechnique("BasicEffect");


                            SetSurfacePaletteToShaderByFill(surfaceSeries.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", surfaceSeries.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));

                            // Selects shader index 16 without fast zone lines, 17 with zone lines
                            // that are not paletted, and 18 with paletted zone lines.
                            if (bFastContourZoneLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 16);
                            else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 17);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 18);

                            m_rd.CurrentEffectSetValue("VSShaderIndex", 1); //mirror texture coord by col, row
                            // Saturation is held as a percentage and passed to the shader as a
                            // fraction, so 75 becomes 0.75. Every fill branch and the non-dotted
                            // paletted wireframes use the same conversion.
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));


                            BitmapFill3D bf = surfaceSeries.m_bitmapFill;
                            // The texture is created on demand. A negative handle means no texture
                            // has been made yet, and a handle the device reports as disposed is
                            // created again from the stored bitmap data and image alpha. The new
                            // handle is stored on the fill, so later frames reuse it.
                            if (bf.m_texture < 0 || m_rd.IsTextureDisposed(bf.m_texture))
                                bf.m_texture = m_rd.CreateTexture(bf.m_bitmapData, bf.m_iImageAlpha);

                            // Bound after the handle check, so the handle passed here has just
                            // been confirmed or recreated. The commit that follows hands it to the
                            // shader.
                            m_rd.CurrentEffectSetTexture("BasicTexture", bf.m_texture);

                            m_rd.CurrentEffectCommitChanges();

                            // The series material goes on the device only for the bitmap pass,
                            // after the effect values are committed.
                            m_rd.SetMaterial(material);

                            // Mirror addressing on all three texture axes for sampler 0.
                            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Mirror);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Mirror);
                            m_rd.SetSamplerState(0, SamplerState.AddressW, TextureAddress.Mirror);


                            // Antialiasing selects linear filtering for both minification and
                            // magnification. Otherwise both filters are set to None.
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
                            // The draw is bracketed by Begin and BeginPass on pass 0 and closed
                            // with EndPass and End. Every effect draw below follows the same
                            // bracket, with OIT rendering enabled just before the draw call.
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);

                            EnableOITRendering(surfaceSeries);
                            // Draws from prebuilt vertex and index buffers when possible. When
                            // that call returns false, it draws the draw data directly. Each fill
                            // branch uses the same pattern.
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);

                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();


                            // Unbinds the texture from the effect and from sampler 0 so later
                            // draws do not sample the bitmap, then puts the empty material back.
                            m_rd.CurrentEffectSetTexture("BasicTexture", -1);
                            m_rd.SetTexture(0, -1);

                            m_rd.SetMaterial(m_view3D.m_materialNone);
                        }
                    }
                    #endregion
                    #region Toned + Contour lines
                    else if (surfaceSeries.m_fillStyle == SurfaceFillStyle.Toned)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            // Toned fill passes the tone color as SolidFillColor. It is the only
                            // branch that sets this value.
                            m_rd.CurrentEffectSetValue("SolidFillColor", surfaceSeries.m_toneColor.ToRawColor4());
                            m_rd.CurrentEffectSetValue("ContourLineColor", surfaceSeries.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));


                            SetSurfacePaletteToShaderByFill(surfaceSeries.m_palette);
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));
                            // Fast zone lines change the shader only when the palette has at least
                            // one sorted scaled step: 8 when the zone lines are not paletted, 9
                            // when they are. Without zone lines, or with an empty palette, index 7
                            // is used.
                            if (bFastContourZoneLines == true && 0 < surfaceSeries.m_palette.m_listSortedScaledPaletteSteps.Count)
                                if (bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 8);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 9);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 7);


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            EnableOITRendering(surfaceSeries);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            // Without an effect, the surface is drawn with the current device
                            // state, and none of the tone, palette or contour values are set.
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                        }
                    }
                    #endregion
                    #region FromSurfacePoints + Contour lines
                    else if (surfaceSeries.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetSurfacePaletteToShaderByFill(surfaceSeries.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", surfaceSeries.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));


                            // FromSurfacePoints selects 4 without fast zone lines, 5 with zone
                            // lines that are not paletted, and 6 with paletted zone lines. The
                            // palette is sent, but the index does not depend on its step count.
                            if (bFastContourZoneLines == true)
                                if (bPalettedContourLines == false)
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 5);
                                else
                                    m_rd.CurrentEffectSetValue("ShaderIndex", 6);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 4);

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            EnableOITRendering(surfaceSeries);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                        }
                    }
                    #endregion
                    #region PalettedByY + Contour lines
                    else if (surfaceSeries.m_fillStyle == SurfaceFillStyle.PalettedByY)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetSurfacePaletteToShaderByFill(surfaceSeries.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", surfaceSeries.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));

                            // An empty palette falls back to index 1, the same index NoFill uses
                            // without zone lines. Otherwise step palettes use 10 to 12 and other
                            // palette types use 13 to 15. Each group is ordered as: no zone lines,
                            // zone lines not paletted, paletted zone lines.
                            if (surfaceSeries.m_palette.m_listSortedScaledPaletteSteps.Count <= 0)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 1);
                            else if (surfaceSeries.m_palette.m_type == PaletteType.Step)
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

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            EnableOITRendering(surfaceSeries);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                        }
                    }
                    #endregion
                    #region PalettedByValue + Contour lines
                    else if (surfaceSeries.m_fillStyle == SurfaceFillStyle.PalettedByValue)
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetSurfacePaletteToShaderByFill(surfaceSeries.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", surfaceSeries.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));
                            // PalettedByValue uses the same shader index table as PalettedByY. Its
                            // difference is this vertex shader index 3, which stays set for later
                            // draws in this call unless a wireframe branch sets another.
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 3); //no texture coord calc

                            if (surfaceSeries.m_palette.m_listSortedScaledPaletteSteps.Count <= 0)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 1);
                            else if (surfaceSeries.m_palette.m_type == PaletteType.Step)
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

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));


                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            EnableOITRendering(surfaceSeries);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                        }
                    }
                    #endregion
                    #region NoFill + Contour lines
                    else if (surfaceSeries.m_fillStyle == SurfaceFillStyle.NoFill)
                    {
                        // NoFill enters the fill section only through the fast zone line condition
                        // above, so the surface mesh is still drawn here even though there is no
                        // fill.
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            SetSurfacePaletteToShaderByFill(surfaceSeries.m_palette);
                            m_rd.CurrentEffectSetValue("ContourLineColor", surfaceSeries.m_colorContourLine.ToRawColor4());
                            m_rd.CurrentEffectSetValue("FastContourZoneHeightPer2", (float)(dFastContourZoneHeight / 2.0D));
                            if (bFastContourZoneLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 1);
                            else if (bFastContourZoneLines == true && bPalettedContourLines == false)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 2);
                            else
                                //paletted lines and fast zone range lines
                                m_rd.CurrentEffectSetValue("ShaderIndex", 3);

                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));

                            m_rd.CurrentEffectCommitChanges();

                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            EnableOITRendering(surfaceSeries);
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        else
                        {
                            if (m_rd.DrawWithVertexAndIndexBufferData3D(surfaceSeries.m_ddSurface) == false)
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddSurface);
                        }
                    }
                    #endregion
                }
                #endregion
                // Undoes the fill's OIT blending setup before the wireframe, using the flag from
                // PrepareItemRenderingMode. It runs even when no fill was drawn.
                RestoreOITBlending(bOITFill);


                // Specular is switched on again after the blending restore, before any wireframe
                // draw.
                m_rd.SetRenderState(RenderState.SpecularEnable, true);

                #region Draw wireframe
                // Four wireframe modes are tested in order, and only the first that matches is
                // drawn. Each mode has a dotted variant, used when the line width is above 1 and
                // the style is dotted. The dotted variant draws through the effect with shader
                // index 19 to 22 and passes the width as ParticleSize.
                if (IsSolidColorWireframe(surfaceSeries) == true)
                {
                    // The dotted solid-color wireframe needs a loaded effect; without one, nothing
                    // is drawn for it.
                    if (surfaceSeries.m_lineStyleWireframe.m_dWidth > 1 && surfaceSeries.IsDottedWireframeStyle())
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            m_rd.CurrentEffectSetValue("ShaderIndex", 19);
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 2);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)surfaceSeries.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("ParticleColor", surfaceSeries.m_lineStyleWireframe.m_color.ToRawColor4());
                            // The camera view and projection matrices are set before the wireframe
                            // draw in every wireframe path that changes the device state.
                            m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                            m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);
                            m_rd.CurrentEffectCommitChanges();

                            // Drawing through turns Z testing off only around the wireframe draw
                            // and turns it on again right after. The wireframe then shows through
                            // the surface, while later draws keep depth testing.
                            if (surfaceSeries.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                            // Shading is on only for the NormalWithShading line optimization. The
                            // contour section later forces it on and then off.
                            EnableShading(LineOptimization.NormalWithShading == (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization));
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            EnableOITRendering(surfaceSeries);
                            // When a static wireframe vertex buffer exists, the wireframe is drawn
                            // from it using the stored draw data type. Otherwise the wireframe
                            // draw data is drawn directly. Every wireframe path uses the same
                            // choice.
                            if (surfaceSeries.m_vbStaticWireframe != null)
                                m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                            else
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();

                            if (surfaceSeries.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                    else
                    {
                        // The non-dotted solid wireframe is drawn outside any effect Begin and End
                        // bracket, using the current device state.
                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                        EnableShading(LineOptimization.NormalWithShading == (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization));
                        EnableOITRendering(surfaceSeries);
                        if (surfaceSeries.m_vbStaticWireframe != null)
                            m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                        else
                            m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);

                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                }
                else if (IsSourcePointColoredWireframe(surfaceSeries) == true)
                {
                    if (surfaceSeries.m_lineStyleWireframe.m_dWidth > 1 && surfaceSeries.IsDottedWireframeStyle())
                    {
                        if (bEffectLoaded == true)
                        {
                            m_rd.CurrentEffectSetTechnique("BasicEffect");
                            // The source-point-colored dotted variant uses index 20 and sets no
                            // ParticleColor, unlike index 19, which receives the line color.
                            m_rd.CurrentEffectSetValue("ShaderIndex", 20);
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 2);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)surfaceSeries.m_lineStyleWireframe.m_dWidth);
                            m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                            m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);
                            m_rd.CurrentEffectCommitChanges();

                            if (surfaceSeries.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                            EnableShading(LineOptimization.NormalWithShading == (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization));
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                            EnableOITRendering(surfaceSeries);
                            if (surfaceSeries.m_vbStaticWireframe != null)
                                m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                            else
                                m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();

                            if (surfaceSeries.m_bDrawWireframeThrough == true)
                                m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                        }
                    }
                    else
                    {
                        // The non-dotted source-point-colored wireframe applies the light list
                        // again unless lighting is suppressed. For this mode and the non-dotted
                        // solid mode, lights are disabled after the contour section.
                        if (surfaceSeries.m_bSuppressLighting == false)
                            m_rd.SetLighting(lr_r3l, m_view3D.m_camera.m_vLocation);


                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                        EnableShading(LineOptimization.NormalWithShading == (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization));
                        EnableOITRendering(surfaceSeries);
                        if (surfaceSeries.m_vbStaticWireframe != null)
                            m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                        else
                            m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);

                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                }
                else if (IsPalettedWireframeByY(surfaceSeries) == true)
                {
                    if (bEffectLoaded == true)
                    {
                        m_rd.CurrentEffectSetTechnique("BasicEffect");


                        // The dotted paletted-by-Y wireframe uses 21 for step palettes and 22
                        // otherwise, with vertex shader index 2 and the line color as
                        // ParticleColor.
                        if (surfaceSeries.m_lineStyleWireframe.m_dWidth > 1 && surfaceSeries.IsDottedWireframeStyle())
                        {
                            if (surfaceSeries.m_palette.m_type == PaletteType.Step)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 21);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 22);
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 2);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)surfaceSeries.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("ParticleColor", surfaceSeries.m_lineStyleWireframe.m_color.ToRawColor4());
                        }
                        else
                        {
                            // The non-dotted paletted-by-Y wireframe reuses the fill shader
                            // indices 10 (step palette) and 13 (other types) with vertex shader
                            // index 0.
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));

                            m_rd.CurrentEffectSetValue("VSShaderIndex", 0);

                            if (surfaceSeries.m_palette.m_type == PaletteType.Step)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 10);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 13);
                        }

                        // The wireframe palette values are sent after the shader index is chosen
                        // and are committed together with everything else just before Begin.
                        SetSurfacePaletteToShaderByWireFrame(surfaceSeries);



                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);
                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);

                        EnableShading(LineOptimization.NormalWithShading == (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization));
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        EnableOITRendering(surfaceSeries);
                        if (surfaceSeries.m_vbStaticWireframe != null)
                            m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                        else
                            m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();

                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                    else
                    {
                        // Without an effect, the paletted-by-Y wireframe is drawn with no palette
                        // values. The transforms, the draw-through Z setting and shading are left
                        // as they are.
                        EnableOITRendering(surfaceSeries);
                        if (surfaceSeries.m_vbStaticWireframe != null)
                            m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                        else
                            m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);
                    }

                }
                else if (IsPalettedWireframeByValue(surfaceSeries) == true)
                {
                    if (bEffectLoaded == true)
                    {
                        m_rd.CurrentEffectSetTechnique("BasicEffect");
                        if (surfaceSeries.m_lineStyleWireframe.m_dWidth > 1 && surfaceSeries.IsDottedWireframeStyle())
                        {
                            if (surfaceSeries.m_palette.m_type == PaletteType.Step)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 21);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 22);
                            // The paletted-by-value dotted variant shares shader indices 21 and 22
                            // with the by-Y mode but uses vertex shader index 4 instead of 2.
                            m_rd.CurrentEffectSetValue("VSShaderIndex", 4);


                            m_rd.CurrentEffectSetValue("ParticleSize", (float)surfaceSeries.m_lineStyleWireframe.m_dWidth);
                            m_rd.CurrentEffectSetValue("ParticleColor", surfaceSeries.m_lineStyleWireframe.m_color.ToRawColor4());
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue("ColorSaturation", (float)(surfaceSeries.m_dColorSaturation / 100D));

                            // The non-dotted paletted-by-value wireframe uses vertex shader index
                            // 5 for the Normal line optimization and 3 for any other.
                            if (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.Normal)
                                m_rd.CurrentEffectSetValue("VSShaderIndex", 5);
                            else
                                m_rd.CurrentEffectSetValue("VSShaderIndex", 3);

                            if (surfaceSeries.m_palette.m_type == PaletteType.Step)
                                m_rd.CurrentEffectSetValue("ShaderIndex", 10);
                            else
                                m_rd.CurrentEffectSetValue("ShaderIndex", 13);
                        }

                        SetSurfacePaletteToShaderByWireFrame(surfaceSeries);



                        m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                        m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);


                        EnableShading(LineOptimization.NormalWithShading == (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization));
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                        EnableOITRendering(surfaceSeries);
                        if (surfaceSeries.m_vbStaticWireframe != null)
                            m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                        else
                            m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();

                        if (surfaceSeries.m_bDrawWireframeThrough == true)
                            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);
                    }
                    else
                    {
                        EnableShading(LineOptimization.NormalWithShading == (surfaceSeries.m_lineStyleWireframe.m_enumLineOptimization));
                        EnableOITRendering(surfaceSeries);
                        if (surfaceSeries.m_vbStaticWireframe != null)
                            m_rd.DrawWithVertexBufferData3D(surfaceSeries.m_ddWireframe, surfaceSeries.m_staticWireframeDrawDataType);
                        else
                            m_rd.DrawWith3DDrawData(surfaceSeries.m_ddWireframe);
                    }
                }
                #endregion



                #region Draw contours (contour lines)
                // After the wireframe, shading is forced on, and the fill's OIT blending is
                // restored if it was used, before any contour line is drawn.
                EnableShading(true);
                if (bOITFill == true)
                    m_rd.RestoreFromBlendOITRendering();



                // Contour lines need built contour draw data and at least one contour flag. Each
                // element is drawn directly with shading off and OIT enabled.
                if (surfaceSeries.m_ddContourLines != null && (bFastContourZoneLines == true || bPalettedContourLines == true || bRegularContourLines == true))
                {
                    m_rd.SetTransform(TransformState.View, m_view3D.m_camera.m_viewMtx);
                    m_rd.SetTransform(TransformState.Projection, m_view3D.m_camera.m_projectionMtx);

                    EnableShading(false);
                    EnableOITRendering(surfaceSeries);
                    for (int i = 0; i < surfaceSeries.m_ddContourLines.Length; i++)
                    {
                        DrawData dd = surfaceSeries.m_ddContourLines[i];
                        m_rd.DrawWith3DDrawData(dd);
                    }


                    // One shared mesh serves as the marker at every contour line intersection
                    // point. It is recolored to the contour line color unless both paletted and
                    // regular contour lines are on; in that case each contour's markers take their
                    // palette step color below.
                    object identity = surfaceSeries.m_meshContourLineIntersectionPoint;
                    if (bPalettedContourLines == false || bRegularContourLines == false)
                        m_rd.ChangeVerticeColors3D(identity, surfaceSeries.m_colorContourLine);

                    // For each contour k, the marker mesh is drawn once per world matrix stored
                    // for that contour. A contour with three intersection points draws the mesh
                    // three times. Contours whose matrix array is null or empty are skipped.
                    for (int k = 0; k < surfaceSeries.m_ddContourLines.Length; k++)
                    {
                        if (surfaceSeries.m_aWTMatricesForContourLineIntersectionPoints != null)
                        {
                            SharpDX.Matrix[] wtmatricesAtContour = surfaceSeries.m_aWTMatricesForContourLineIntersectionPoints[k];
                            if (wtmatricesAtContour != null && 0 < wtmatricesAtContour.Length)
                            {
                                if (bPalettedContourLines == true && bRegularContourLines == true)
                                {
                                    // Paletted regular contour lines color the markers of contour
                                    // k with palette step k, pairing contour indexes with step
                                    // indexes.
                                    PaletteStep step = surfaceSeries.m_palette.m_listSteps[k];
                                    m_rd.ChangeVerticeColors3D(identity, step.m_color);
                                }


                                for (int i = 0; i < wtmatricesAtContour.Length; i++)
                                {
                                    m_rd.SetTransform(TransformState.World, wtmatricesAtContour[i]);
                                    m_rd.DrawMesh(identity);
                                }
                                // The world transform is reset to identity after each contour's
                                // markers, so later draws are not placed at the last marker's
                                // position.
                                m_rd.SetTransform(TransformState.World, SharpDX.Matrix.Identity);
                            }
                        }
                    }
                }
                // Restores the fill's OIT blending once more after the contour section when the
                // fill used it.
                if (bOITFill == true)
                    m_rd.RestoreFromBlendOITRendering();
                #endregion
                // For non-dotted solid and source-point-colored wireframes, the lights are
                // disabled once drawing is done. Dotted wide wireframes and the paletted modes
                // leave the lights as they are.
                if (IsSolidColorWireframe(surfaceSeries) == true || IsSourcePointColoredWireframe(surfaceSeries) == true)
                    if ((surfaceSeries.m_lineStyleWireframe.m_dWidth > 1 && surfaceSeries.IsDottedWireframeStyle()) == false)
                        m_rd.DisableLights();

                #region Draw titles

                if (surfaceSeries.m_title.m_bVisible == true)
                {
                    #region Calculations
                    // The title's world offset is projected to screen coordinates. The result is
                    // truncated to whole pixels and used as the centre of both the text and its
                    // background.
                    Vector2 vec = m_view3D.Convert3DWorldCoordToScreenCoord(new Vector3((float)surfaceSeries.m_title.m_worldOffset.X,
                                                                (float)surfaceSeries.m_title.m_worldOffset.Y,
                                                                (float)surfaceSeries.m_title.m_worldOffset.Z), false);

                    PointInt pos = new PointInt((int)vec.X, (int)vec.Y);
                    #endregion

                    // Text is measured only while the rectangle is empty: on first use, or after a
                    // rebuild has cleared it above. The rectangle is then passed by reference into
                    // the batch item.
                    if (surfaceSeries.m_title.m_rectTextMeasured.IsEmpty) { surfaceSeries.m_title.m_rectTextMeasured = m_measureString(surfaceSeries.m_title.m_strTitleText,surfaceSeries.m_title.m_font); }
                    //  BATCH TEXT DRAW
                    #region BATCH TEXT DRAW
                    BatchTextDrawItem btdi = new BatchTextDrawItem(
                    surfaceSeries.m_title, surfaceSeries.m_title,
                    surfaceSeries.m_title.m_strTitleText,
                     (new PointFloat(pos.X, pos.Y)).ToRenderingType(), surfaceSeries.m_title.m_font,
                    surfaceSeries.m_title.m_color,
                    Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), surfaceSeries.m_title.m_dAngle, ref surfaceSeries.m_title.m_rectTextMeasured
                    );
                    // Shadow items are added before the text item, so they come first in the
                    // returned list.
                    listTitles.AddRange(surfaceSeries.m_title.m_shadow.MakeShadowBatchTextDrawItems(btdi));
                    listTitles.Add(btdi);


                    //background
                    RectangleRD rect = new RectangleRD((float)(pos.X - (surfaceSeries.m_title.m_rectTextMeasured.Width / 2.0F)),
                                                                 (float)(pos.Y - (surfaceSeries.m_title.m_rectTextMeasured.Height / 2.0F)),
                                                                 (float)surfaceSeries.m_title.m_rectTextMeasured.Width,
                                                                 (float)surfaceSeries.m_title.m_rectTextMeasured.Height);

                    // The background is centred on the anchor point. With the anchor at (300, 200)
                    // and measured text of 80 by 20, the rectangle is (260, 190, 80, 20). It
                    // rotates about its centre (0.5, 0.5) by the title angle. It is drawn now,
                    // while the text itself is left in listTitles for the caller.
                    DrawRectFillRotatedBordered(rect,
                        (new PointFloat(0.5F, 0.5F)).ToRenderingType(),
                        surfaceSeries.m_title.m_fill, false,
                        RectangleRD.Empty,
                        surfaceSeries.m_title.m_dAngle,
                        surfaceSeries.m_title.m_border.m_style,
                        (float)surfaceSeries.m_title.m_border.m_dWidth,
                       surfaceSeries.m_title.m_border.m_color1,
                        surfaceSeries.m_title.m_border.m_color2,
                        false);
                    #endregion
                }

                #endregion
            }

            // Vertex shader index 0 is restored whenever an effect is loaded, hidden series
            // included. This undoes the bitmap, PalettedByValue and wireframe overrides before the
            // next draw.
            if (m_rd != null && bEffectLoaded == true)
            {
                m_rd.CurrentEffectSetValue("VSShaderIndex", 0); //first texture coord by col, row
                m_rd.CurrentEffectCommitChanges();
            }

            // Z testing and Z writing are turned on unconditionally, so the device leaves this
            // method depth-tested, whatever the draw-through and fill settings were.
            m_rd.SetRenderState(RenderState.ZEnable, true);
            m_rd.SetRenderState(RenderState.ZWriteEnable, true);
        }
        #endregion

    }

    #endregion

}

/*
 * Renders one 3D surface series per call. It recalculates the series mesh when needed, applies
 * highlight and lighting, and fills the mesh with a DrawSurfaceMode chosen from the fill style,
 * palette and contour flags. It then draws at most one line mode (wireframe, edges, palette
 * wireframe or palette edges), draws attached contour meshes, and queues the title text. Most
 * passes follow the same order: stage values with SetPSConstBufferByteSize, commit them with
 * FlushPSConstBufferByteSize, set depth, rasterizer and series transforms, draw, then reset what
 * they changed. The title and its shadows go back to the caller as text items, while the callout
 * box is handed to RenderCalloutVisualText; the series keeps its cached mesh, title size and GPU
 * texture ID between calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine.RenderingEngineBase;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM
{
    #region SHARED INTERFACE
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : System.Windows.Controls.ContentControl, IWeakEventListener
    {
        #region Rest of the render
        /// <summary>
        /// Draws surface3D and returns the texts that belong to it through visualTexts. The caller
        /// draws those texts later. This method only queues them, apart from the callout box it
        /// passes on.
        /// </summary>
        private void RenderSurfaces3D(SurfaceSeries3DBase surface3D, out List<DrawingText3D> visualTexts)
        {
            // visualTexts is assigned before any check, so an invisible series still returns an
            // empty, non-null list.
            visualTexts = new List<DrawingText3D>();
            // The IsD3D11 result is read once and reused by every branch. When it is false, bitmap
            // fills and thick wireframe or edge lines draw nothing. The other cases skip shader
            // setup and draw their mesh directly.
            bool bIsD3D11 = this.m_rd.IsD3D11();
            // An invisible series skips everything down to the closing block, which still resets
            // OuterScaleV and re-enables line and multisample antialiasing.
            if (surface3D.m_bVisible)
            {
                // A series missing any one of its three axes is flagged for recalculation, so the
                // Calculate call below runs for it on this render.
                if (surface3D.m_xAxis == null || surface3D.m_yAxis == null || surface3D.m_zAxis == null)
                {
                    surface3D.m_bNeedsInstantFields = true;
                }
                // Recalculation runs when the series is flagged, or when a fill is wanted but no
                // fill mesh exists yet. A NoFill series without a fill mesh is not recalculated on
                // that account alone.
                if (surface3D.m_bNeedsInstantFields || (surface3D.m_meshVertices == null && surface3D.m_fillStyle != SurfaceFillStyle.NoFill))
                {
                    if (surface3D != null)
                    {
                        // CheckAutoDataBcNoAutoDataInFuture receives the current view before
                        // Calculate runs, so it sees the series state as it was before the
                        // rebuild.
                        surface3D.CheckAutoDataBcNoAutoDataInFuture(this.m_view3D);
                    }
                    // Calculate runs before any later step reads m_meshVertices. The title's
                    // screen size is then cleared to Empty, which makes the title block below
                    // measure it again with mtuvd.
                    surface3D.Calculate();
                    surface3D.m_title.m_rectSizeInScreen = RectangleRD.Empty;
                }
                // Lights are fetched once for the view. Both the initial SetLights call and the
                // thin-edge path below reuse this same list.
                RDLight3DList lightList = this.GetLights(this.m_view3D);
                // The material's instant properties supply the colors and specular power staged
                // below. The highlight logic adjusts their ambient color first.
                MaterialProperties material = surface3D.m_material.m_instantProps;
                // A highlighted series sets m_bDrawWithHighlightColor and blends a highlight color
                // into the ambient color. Blink highlighting takes its color from mtuqh and
                // increments mtuqz on each render. Any other highlight uses white.
                if (surface3D.IsHighlighted())
                {
                    ColorRD colorHighlight;
                    if (surface3D.m_mouseHighlight == Highlight.Blink)
                    {
                        surface3D.m_bDrawWithHighlightColor = true;
                        this.mtuqz++;
                        colorHighlight = this.mtuqh;
                    }
                    else
                    {
                        surface3D.m_bDrawWithHighlightColor = true;
                        colorHighlight = DefaultColors.ClrWhite.ToRDColor();
                    }
                    // The ambient color is blended with the highlight color using 50 as the blend
                    // amount. This happens before the colors are staged, so the highlighted
                    // ambient color is what gets sent.
                    material.ColorAmbient = material.ColorAmbient.Blend(colorHighlight, 50);
                }
                else
                {
                    // When the series is not highlighted, the flag is cleared so that an earlier
                    // highlight does not carry over to this render.
                    surface3D.m_bDrawWithHighlightColor = false;
                }
                // The view's render state is applied before any per-series constants, so every
                // series starts from the same state.
                this.m_rd.SetGpuStates(this.m_view3D.RenderState);
                // Material colors, specular power and the view center are staged and flushed once
                // for all later passes. The center values are the negated half dimensions: a width
                // of 200, height of 100 and depth of 50 give -100, -50 and -25. OpenGLRule is 1
                // when mtuxp is set and 0 otherwise. OuterScaleV starts at 0.
                if (bIsD3D11)
                {
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color1, material.ColorSpecular.ToRawColor4());
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color2, material.ColorAmbient.ToRawColor4());
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color3, material.ColorDiffuse.ToRawColor4());
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.FPower, material.FSpecularPower);
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.CenterX, (float)(-this.m_view3D.m_dimensions.m_dWidth / 2));
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.CenterY, (float)(-this.m_view3D.m_dimensions.m_dHeight / 2));
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.CenterZ, (float)(-this.m_view3D.m_dimensions.m_dDepth / 2));
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OpenGLRule, this.mtuxp ? 1 : 0);
                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 0);
                    this.m_rd.FlushPSConstBufferByteSize();
                }
                // These three flags choose the shader mode in each fill branch. They also decide
                // whether the attached line meshes are drawn after the line modes.
                bool bIsFastModeContour = surface3D.IsFermiContour();
                bool bIsRelativeShell = surface3D.IsFermiRelativeShell();
                bool bIsFermiSurface = surface3D.IsFermiSurface();
                // Calulate fast mode contour thickness in relation with view3d values
                double dContourV3D = 0;
                // Worked example: a view height of 100, a zone range of 2 and a Y axis from 0 to
                // 50 give 100 * 2 / 50 = 4 view units. The fill branches send half of that, 2, as
                // SurfaceThickness. Without a Y axis the value stays 0. A Y range of zero divides
                // a double by zero and yields an infinite or NaN value rather than an exception.
                if (surface3D.m_yAxis != null)
                    dContourV3D = this.m_view3D.m_dimensions.m_dHeight * surface3D.m_dFastContourZoneRange / (surface3D.m_yAxis.m_dMaximum - surface3D.m_yAxis.m_dMinimum);
                // UpdateMultiLights runs before SetLights. When m_bSuppressLighting is set, null
                // is passed in place of the light list.
                this.UpdateMultiLights(surface3D);
                if (surface3D.m_bSuppressLighting == false)
                {
                    this.m_rd.SetLights(lightList, this.m_view3D.m_camera.MatView);
                }
                else
                {
                    this.m_rd.SetLights(null, this.m_view3D.m_camera.MatView);
                }
                // ZEnable is switched on before the fill, and again after
                // RenderSurface3DTextureCoordinatesPost, before the line passes.
                this.m_rd.SetRenderState(RenderStateType.ZEnable, true);
                bool bMeshGenRequired = false;
                // The fill mesh is passed in a one-element array, and the method may set
                // bMeshGenRequired through the ref. That flag later goes to
                // RenderSurface3DTextureCoordinatesPost and gates both TogglePosteffect calls.
                this.RenderSurface3DTextureCoordinates(surface3D, ref bMeshGenRequired, new MeshData[]
                {
                    surface3D.m_meshVertices
                }, false);
                // The fill block runs for every style except NoFill, and also for NoFill when the
                // series is a fast-mode contour; that is the only way the NoFill branch can be
                // reached. Each style sends its own DrawSurfaceMode value. Within a style, the
                // value depends on the contour flags and the palette.
                if (bIsFastModeContour || surface3D.m_fillStyle != SurfaceFillStyle.NoFill)
                {
                    // A bitmap fill draws only when the bitmap fill and its image exist and the
                    // device check passed. Otherwise this style fills nothing.
                    if (surface3D.m_fillStyle == SurfaceFillStyle.Bitmap)
                    {
                        if (surface3D.m_bitmapFill != null && surface3D.m_bitmapFill.m_image != null && bIsD3D11)
                        {
                            // The ColorGridLine shader is made active before its constants are
                            // staged. Every shader branch here, and in the line modes, follows
                            // this order.
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            // SetupPalette runs before the mode is chosen. The bitmap pass
                            // therefore still receives the palette, even though it samples a
                            // texture.
                            this.SetupPalette(surface3D.m_palette);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color4, surface3D.m_lineColor.ToRawColor4());
                            // Half the contour thickness computed above is sent. For example, 4
                            // view units become 2.
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.SurfaceThickness, (float)(dContourV3D / 2.0));
                            // Bitmap modes: 16 without a fast contour, 17 for a fast contour that
                            // is not a Fermi surface, and 18 for a fast contour that is one.
                            if (!bIsFastModeContour)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 16);
                            }
                            else
                            {
                                if (bIsFastModeContour && !bIsFermiSurface)
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 17);
                                }
                                else
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 18);
                                }
                            }
                            // OuterScaleV is set to 1 only for the bitmap pass. The closing block
                            // returns it to 0.
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 1);
                            // Saturation is sent as a fraction, so an m_dColorSaturation of 75
                            // becomes 0.75. Every fill branch converts it the same way.
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            BitmapFill3D bitmapFill = surface3D.m_bitmapFill;
                            // The GPU texture ID is cached on the bitmap fill. AdoptTexture
                            // creates it only when no ID is stored yet (negative) or the stored
                            // one is reported invalid, so later renders reuse the same texture.
                            if (bitmapFill.m_gpuBkgImageID < 0 || this.m_rd.IsTextureInvalid(bitmapFill.m_gpuBkgImageID))
                            {
                                bitmapFill.m_gpuBkgImageID = this.m_rd.AdoptTexture(bitmapFill.m_bitmap, bitmapFill.m_iImageAlpha);
                            }
                            // The texture is bound before the flush and then unbound with -1 after
                            // the draw, so other passes do not sample it.
                            this.m_rd.SetTexture(ShaderParamNamesSurfaceRenderer.SurfaceTexture, bitmapFill.m_gpuBkgImageID);
                            this.m_rd.FlushPSConstBufferByteSize();
                            // Material states are applied after the flush and only for this pass.
                            // The view's render state is applied again once the draw is done.
                            this.m_rd.SetGpuStates(material);
                            // Sampler 0 clamps texture coordinates on all three axes. m_bAntialias
                            // chooses linear filtering over no filtering, for both minification
                            // and magnification.
                            this.m_rd.SetSampler(0, SamplerState.AddressU, TextureAddress.Clamp);
                            this.m_rd.SetSampler(0, SamplerState.AddressV, TextureAddress.Clamp);
                            this.m_rd.SetSampler(0, SamplerState.AddressW, TextureAddress.Clamp);
                            if (bitmapFill.m_bAntialias)
                            {
                                this.m_rd.SetSampler(0, SamplerState.MinFilter, TextureFilter.Linear);
                                this.m_rd.SetSampler(0, SamplerState.MagFilter, TextureFilter.Linear);
                            }
                            else
                            {
                                this.m_rd.SetSampler(0, SamplerState.MinFilter, TextureFilter.None);
                                this.m_rd.SetSampler(0, SamplerState.MagFilter, TextureFilter.None);
                            }
                            // Depth stencil and rasterizer states are set just before the draw and
                            // reset just after it. Every shader draw in this method brackets its
                            // draw call this way.
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            // SetupSeriesTransform runs last before each draw, after all constants
                            // and states, so the series transform is current when the mesh is
                            // drawn.
                            this.SetupSeriesTransform(surface3D);
                            // When D11Surface_RenderToBackBuffer returns false, the mesh is drawn
                            // with D11_DrawMesh instead. Every fill branch uses this same pair.
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                            this.m_rd.SetTexture(ShaderParamNamesSurfaceRenderer.SurfaceTexture, -1);
                            this.m_rd.SetTextureSlot(0, -1);
                            // Re-applying the view's render state undoes the material states set
                            // for this pass.
                            this.m_rd.SetGpuStates(this.m_view3D.RenderState);
                        }
                    }
                    else if (surface3D.m_fillStyle == SurfaceFillStyle.Toned)
                    {
                        // Toned fill also sends the alternate grid line color. Without the device
                        // check, it draws the mesh with no constants or shader setup.
                        if (bIsD3D11)
                        {
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorAlt, surface3D.m_colorGridLineAlt.ToRawColor4());
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color4, surface3D.m_lineColor.ToRawColor4());
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.SurfaceThickness, (float)(dContourV3D / 2.0));
                            this.SetupPalette(surface3D.m_palette);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            // Mode 8 is chosen for a fast contour with at least one internal
                            // palette step, and mode 9 if it is also a Fermi surface. Anything
                            // else gets 7, so an empty palette falls back to 7 even in fast
                            // contour mode.
                            if (bIsFastModeContour && surface3D.m_palette.m_stepsInternal.Count > 0)
                            {
                                if (!bIsFermiSurface)
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 8);
                                }
                                else
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 9);
                                }
                            }
                            else
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 7);
                            }
                            // The flush comes after every constant for this pass is staged, and
                            // before the depth, rasterizer and transform setup and the draw.
                            this.m_rd.FlushPSConstBufferByteSize();
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            this.SetupSeriesTransform(surface3D);
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                        }
                        else
                        {
                            // The non-shader path still tries D11Surface_RenderToBackBuffer first
                            // and falls back to D11_DrawMesh.
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                        }
                    }
                    else if (surface3D.m_fillStyle == SurfaceFillStyle.FromSurfacePoints)
                    {
                        // FromSurfacePoints sends mode 4 without a fast contour, and 5 or 6 with
                        // one, where 6 is the Fermi surface case. Unlike the paletted styles, it
                        // does not check the palette step count.
                        if (bIsD3D11)
                        {
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            this.SetupPalette(surface3D.m_palette);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color4, surface3D.m_lineColor.ToRawColor4());
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.SurfaceThickness, (float)(dContourV3D / 2.0));
                            if (bIsFastModeContour)
                            {
                                if (!bIsFermiSurface)
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 5);
                                }
                                else
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 6);
                                }
                            }
                            else
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 4);
                            }
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            this.m_rd.FlushPSConstBufferByteSize();
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            this.SetupSeriesTransform(surface3D);
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                        }
                        else
                        {
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                        }
                    }
                    else if (surface3D.m_fillStyle == SurfaceFillStyle.PalettedByY)
                    {
                        // PalettedByY stages the palette, line color and contour thickness, then
                        // chooses its mode from the palette below.
                        if (bIsD3D11)
                        {
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            this.SetupPalette(surface3D.m_palette);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color4, surface3D.m_lineColor.ToRawColor4());
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.SurfaceThickness, (float)(dContourV3D / 2.0));
                            // With no internal palette steps, the mode is 1 whatever the contour
                            // flags are.
                            if (surface3D.m_palette.m_stepsInternal.Count <= 0)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 1);
                            }
                            else
                            {
                                // A Line palette picks 10, 11 or 12, and any other palette type
                                // picks 13, 14 or 15. The three values follow the same order: no
                                // fast contour, fast contour, fast contour on a Fermi surface.
                                // Example: a Line palette with steps on a non-Fermi fast contour
                                // sends 11.
                                if (surface3D.m_palette.m_type == PaletteType.Line)
                                {
                                    if (!bIsFastModeContour)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 10);
                                    }
                                    else if (bIsFastModeContour && !bIsFermiSurface)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 11);
                                    }
                                    else
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 12);
                                    }
                                }
                                else
                                {
                                    if (!bIsFastModeContour)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 13);
                                    }
                                    else if (bIsFastModeContour && !bIsFermiSurface)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 14);
                                    }
                                    else
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 15);
                                    }
                                }
                            }
                            // Saturation is staged after the mode here. All of it reaches the
                            // shader in the one flush that follows.
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            this.m_rd.FlushPSConstBufferByteSize();
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            this.SetupSeriesTransform(surface3D);
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                        }
                        else
                        {
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                        }
                    }
                    else if (surface3D.m_fillStyle == SurfaceFillStyle.PalettedByValue)
                    {
                        // PalettedByValue makes exactly the same mode choice as PalettedByY. It
                        // differs only by sending OuterScaleV 3 first.
                        if (bIsD3D11)
                        {
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            this.SetupPalette(surface3D.m_palette);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color4, surface3D.m_lineColor.ToRawColor4());
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.SurfaceThickness, (float)(dContourV3D / 2.0));
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 3);
                            if (surface3D.m_palette.m_stepsInternal.Count <= 0)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 1);
                            }
                            else
                            {
                                if (surface3D.m_palette.m_type == PaletteType.Line)
                                {
                                    if (!bIsFastModeContour)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 10);
                                    }
                                    else if (bIsFastModeContour && !bIsFermiSurface)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 11);
                                    }
                                    else
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 12);
                                    }
                                }
                                else
                                {
                                    if (!bIsFastModeContour)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 13);
                                    }
                                    else if (bIsFastModeContour && !bIsFermiSurface)
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 14);
                                    }
                                    else
                                    {
                                        this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 15);
                                    }
                                }
                            }
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            this.m_rd.FlushPSConstBufferByteSize();
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            this.SetupSeriesTransform(surface3D);
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                        }
                        else
                        {
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                        }
                    }
                    else if (surface3D.m_fillStyle == SurfaceFillStyle.NoFill)
                    {
                        // NoFill sends mode 1 without a fast contour, 2 for a fast contour that is
                        // not a Fermi surface, and 3 for one that is.
                        if (bIsD3D11)
                        {
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            this.SetupPalette(surface3D.m_palette);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.Color4, surface3D.m_lineColor.ToRawColor4());
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.SurfaceThickness, (float)(dContourV3D / 2.0));
                            if (!bIsFastModeContour)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 1);
                            }
                            else
                            {
                                if (bIsFastModeContour && !bIsFermiSurface)
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 2);
                                }
                                else
                                {
                                    this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 3);
                                }
                            }
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            this.m_rd.FlushPSConstBufferByteSize();
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            this.SetupSeriesTransform(surface3D);
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                        }
                        else
                        {
                            if (!this.m_rd.D11Surface_RenderToBackBuffer(surface3D.m_meshVertices))
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVertices);
                            }
                        }
                    }
                }
                // RenderSurface3DTextureCoordinatesPost receives the flag set by the earlier call.
                // It runs whether or not the fill block was entered.
                this.RenderSurface3DTextureCoordinatesPost(bMeshGenRequired);
                this.m_rd.SetRenderState(RenderStateType.ZEnable, true);
                // Only the first matching line mode of the four in this chain is drawn: wireframe,
                // edges, palette wireframe, palette edges. In the first two, a width above 1
                // together with IsLineSet takes the shader path, and draws only when the device
                // check passed. Thinner lines draw the line mesh with only view, projection,
                // antialias, optimization and series transform settings.
                if (this.Should_RenderSurfaceWireFrame(surface3D))
                {
                    if (surface3D.m_lineStyleWireframe.m_dWidth > 1 && surface3D.IsLineSet())
                    {
                        if (bIsD3D11)
                        {
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            // Mode 19 is sent for the thick wireframe, with OuterScaleV 2 and the
                            // wireframe width and color as line constants.
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 19);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 2);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesLineRenderer.LineThickness, (float)surface3D.m_lineStyleWireframe.m_dWidth);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesLineRenderer.LineColor, surface3D.m_lineStyleWireframe.ColorFX.ToRawColor4());
                            // Line passes use MatView4Lines as the view matrix instead of the
                            // camera's surface view. The attached meshes further down use it too.
                            this.m_rd.SetTransform(EnumMatrices.View, this.m_view3D.m_camera.MatView4Lines);
                            this.m_rd.SetTransform(EnumMatrices.Projection, this.m_view3D.m_camera.MatProj);
                            this.m_rd.FlushPSConstBufferByteSize();
                            // When m_bLineAntialias is set, line antialiasing is switched on just
                            // for this draw and off again after it.
                            if (surface3D.m_bLineAntialias)
                            {
                                this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.On);
                            }
                            // The optimization flag is true only for the NormalWithShading line
                            // style. It is set back to true once the line chain ends.
                            this.R_SetLineOptimizationFlags(surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            this.SetupSeriesTransform(surface3D);
                            // A non-null m_lineSearchIndices means only the subset identified by
                            // m_meshLinesSearchID is drawn. Otherwise the whole
                            // m_meshVerticesLines mesh is drawn.
                            if (surface3D.m_lineSearchIndices != null)
                            {
                                this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                            }
                            else
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                            if (surface3D.m_bLineAntialias)
                            {
                                this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.Off);
                            }
                        }
                    }
                    else
                    {
                        // Thin wireframe sets only the line matrices, antialiasing, optimization
                        // flag and series transform. It uses no shader constants and no depth or
                        // rasterizer bracket.
                        this.m_rd.SetTransform(EnumMatrices.View, this.m_view3D.m_camera.MatView4Lines);
                        this.m_rd.SetTransform(EnumMatrices.Projection, this.m_view3D.m_camera.MatProj);
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.On);
                        }
                        this.R_SetLineOptimizationFlags(surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        this.SetupSeriesTransform(surface3D);
                        if (surface3D.m_lineSearchIndices != null)
                        {
                            this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                        }
                        else
                        {
                            this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                        }
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.Off);
                        }
                    }
                }
                else if (this.Should_Renders_SurfaceEdges(surface3D))
                {
                    if (surface3D.m_lineStyleWireframe.m_dWidth > 1 && surface3D.IsLineSet())
                    {
                        if (bIsD3D11)
                        {
                            this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                            // Thick edges use mode 20 with the same OuterScaleV 2 and thickness as
                            // the wireframe, but no LineColor is sent.
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 20);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 2);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesLineRenderer.LineThickness, (float)surface3D.m_lineStyleWireframe.m_dWidth);
                            this.m_rd.SetTransform(EnumMatrices.View, this.m_view3D.m_camera.MatView4Lines);
                            this.m_rd.SetTransform(EnumMatrices.Projection, this.m_view3D.m_camera.MatProj);
                            this.m_rd.FlushPSConstBufferByteSize();
                            if (surface3D.m_bLineAntialias)
                            {
                                this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.On);
                            }
                            this.R_SetLineOptimizationFlags(surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                            this.m_rd.SetDepthStencilState();
                            this.m_rd.SetRasterizerState(0);
                            this.SetupSeriesTransform(surface3D);
                            if (surface3D.m_lineSearchIndices != null)
                            {
                                this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                            }
                            else
                            {
                                this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                            }
                            this.m_rd.ResetDepthStencilState();
                            this.m_rd.ResetRasterizerState();
                            if (surface3D.m_bLineAntialias)
                            {
                                this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.Off);
                            }
                        }
                    }
                    else
                    {
                        // The thin-edge path applies the lights again when lighting is not
                        // suppressed. The thin wireframe path does not.
                        if (!surface3D.m_bSuppressLighting)
                        {
                            this.m_rd.SetLights(lightList, this.m_view3D.m_camera.MatView);
                        }
                        this.m_rd.SetTransform(EnumMatrices.View, this.m_view3D.m_camera.MatView4Lines);
                        this.m_rd.SetTransform(EnumMatrices.Projection, this.m_view3D.m_camera.MatProj);
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.On);
                        }
                        this.R_SetLineOptimizationFlags(surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        this.SetupSeriesTransform(surface3D);
                        if (surface3D.m_lineSearchIndices != null)
                        {
                            this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                        }
                        else
                        {
                            this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                        }
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.Off);
                        }
                    }
                }
                else if (this.Should_RenderSurfacePaletteWireFrame(surface3D))
                {
                    // Palette wireframe picks its constants in the shader path, then runs
                    // SetupWireframePalette, the line settings and the flush before the depth and
                    // rasterizer bracket. Without the device check, only the series transform is
                    // set before the lines are drawn.
                    if (bIsD3D11)
                    {
                        this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                        // Thick palette lines send mode 21 for a Line palette or 22 otherwise,
                        // with OuterScaleV 2, thickness and color. Thin ones send saturation,
                        // OuterScaleV 0, and the fill modes 10 or 13.
                        if (surface3D.m_lineStyleWireframe.m_dWidth > 1 && surface3D.IsLineSet())
                        {
                            if (surface3D.m_palette.m_type == PaletteType.Line)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 21);
                            }
                            else
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 22);
                            }
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 2);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesLineRenderer.LineThickness, (float)surface3D.m_lineStyleWireframe.m_dWidth);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesLineRenderer.LineColor, surface3D.m_lineStyleWireframe.ColorFX.ToRawColor4());
                        }
                        else
                        {
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 0);
                            if (surface3D.m_palette.m_type == PaletteType.Line)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 10);
                            }
                            else
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 13);
                            }
                        }
                        // SetupWireframePalette runs after the mode is staged and before the
                        // flush, so its values go out with the same flush.
                        this.SetupWireframePalette(surface3D);
                        this.m_rd.SetTransform(EnumMatrices.View, this.m_view3D.m_camera.MatView4Lines);
                        this.m_rd.SetTransform(EnumMatrices.Projection, this.m_view3D.m_camera.MatProj);
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.On);
                        }
                        this.R_SetLineOptimizationFlags(surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        this.m_rd.FlushPSConstBufferByteSize();
                        this.m_rd.SetDepthStencilState();
                        this.m_rd.SetRasterizerState(0);
                        this.SetupSeriesTransform(surface3D);
                        if (surface3D.m_lineSearchIndices != null)
                        {
                            this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                        }
                        else
                        {
                            this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                        }
                        this.m_rd.ResetDepthStencilState();
                        this.m_rd.ResetRasterizerState();
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.Off);
                        }
                    }
                    else
                    {
                        this.SetupSeriesTransform(surface3D);
                        if (surface3D.m_lineSearchIndices != null)
                        {
                            this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                        }
                        else
                        {
                            this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                        }
                    }
                }
                else if (this.Should_RenderSurfacePaletteEdges(surface3D))
                {
                    if (bIsD3D11)
                    {
                        this.m_rd.SetActiveShader(ShaderParamNamesSurfaceRenderer.ColorGridLine);
                        // Palette edges repeat the palette wireframe logic with two differences.
                        // Thick lines send OuterScaleV 4. Thin lines send 5 when the line
                        // optimization is Normal, and 3 for any other optimization.
                        if (surface3D.m_lineStyleWireframe.m_dWidth > 1 && surface3D.IsLineSet())
                        {
                            if (surface3D.m_palette.m_type == PaletteType.Line)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 21);
                            }
                            else
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 22);
                            }
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 4);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesLineRenderer.LineThickness, (float)surface3D.m_lineStyleWireframe.m_dWidth);
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesLineRenderer.LineColor, surface3D.m_lineStyleWireframe.ColorFX.ToRawColor4());
                        }
                        else
                        {
                            this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.ColorSaturation, (float)(surface3D.m_dColorSaturation / 100.0));
                            if (surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.Normal)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 5);
                            }
                            else
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 3);
                            }
                            if (surface3D.m_palette.m_type == PaletteType.Line)
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 10);
                            }
                            else
                            {
                                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.DrawSurfaceMode, 13);
                            }
                        }
                        this.SetupWireframePalette(surface3D);
                        this.m_rd.SetTransform(EnumMatrices.View, this.m_view3D.m_camera.MatView4Lines);
                        this.m_rd.SetTransform(EnumMatrices.Projection, this.m_view3D.m_camera.MatProj);
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.On);
                        }
                        this.R_SetLineOptimizationFlags(surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        this.m_rd.FlushPSConstBufferByteSize();
                        this.m_rd.SetDepthStencilState();
                        this.m_rd.SetRasterizerState(0);
                        this.SetupSeriesTransform(surface3D);
                        if (surface3D.m_lineSearchIndices != null)
                        {
                            this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                        }
                        else
                        {
                            this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                        }
                        this.m_rd.ResetDepthStencilState();
                        this.m_rd.ResetRasterizerState();
                        if (surface3D.m_bLineAntialias)
                        {
                            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, AntialiasMode.Off);
                        }
                    }
                    else
                    {
                        // Without the device check, palette edges still set the optimization flag,
                        // which the palette wireframe does not do.
                        this.R_SetLineOptimizationFlags(surface3D.m_lineStyleWireframe.m_enumLineOptimization == LineOptimization.NormalWithShading);
                        this.SetupSeriesTransform(surface3D);
                        if (surface3D.m_lineSearchIndices != null)
                        {
                            this.m_rd.D11_DrawMeshSubset(surface3D.m_meshVerticesLines, surface3D.m_meshLinesSearchID);
                        }
                        else
                        {
                            this.m_rd.D11_DrawMesh(surface3D.m_meshVerticesLines);
                        }
                    }
                }
                // The optimization flag is restored to true after whichever line mode ran, because
                // each mode set it from its own line style.
                this.R_SetLineOptimizationFlags(true);
                // Wireframe end
                if (bMeshGenRequired)
                {
                    // When bMeshGenRequired is set, TogglePosteffect is called here and again
                    // after the attachment block, so the two calls enclose the attached meshes.
                    this.m_rd.TogglePosteffect();
                }
                // Attached meshes are drawn only when attachers exist and the series is a fast
                // contour, a Fermi surface or a relative shell. All line meshes are drawn first
                // under a single series transform, with line optimization off. The fill mesh is
                // then drawn once for each transform listed per attacher.
                if (surface3D.m_lineAttachers3D != null && (bIsFastModeContour || bIsFermiSurface || bIsRelativeShell))
                {
                    this.m_rd.SetTransform(EnumMatrices.View, this.m_view3D.m_camera.MatView4Lines);
                    this.m_rd.SetTransform(EnumMatrices.Projection, this.m_view3D.m_camera.MatProj);
                    // Optimization is turned off for the attached lines. It is left that way until
                    // a later line mode sets it again.
                    this.R_SetLineOptimizationFlags(false);
                    this.SetupSeriesTransform(surface3D);
                    // Attached line meshes
                    for (int i1 = 0; i1 < surface3D.m_lineAttachers3D.Length; i1++)
                    {
                        MeshData lineMesh = surface3D.m_lineAttachers3D[i1];
                        this.m_rd.D11_DrawMesh(lineMesh);
                    }
                    // One shared fill mesh object serves every attachment. Only its color and
                    // transform change between draws.
                    object fillMesh = surface3D.m_fillAttachmentMesh;
                    // The series line color is attached to the fill mesh once here, except when
                    // the series is both a Fermi surface and a relative shell. In that case each
                    // index gets its own palette color below.
                    if (!(bIsFermiSurface && bIsRelativeShell))
                    {
                        this.m_rd.AttachFillColorToFillMesh(fillMesh, surface3D.m_lineColor);
                    }
                    for (int i1 = 0; i1 < surface3D.m_lineAttachers3D.Length; i1++)
                    {
                        // A null transform table, or a null or empty list for an index, skips that
                        // index entirely, including its palette color.
                        if (surface3D.m_attachmentTransforms != null)
                        {
                            Matrix[] attachList = surface3D.m_attachmentTransforms[i1];
                            if (attachList != null && attachList.Length != 0)
                            {
                                if (bIsFermiSurface && bIsRelativeShell)
                                {
                                    // Attachment index i1 takes the color of palette step i1, so
                                    // m_listSteps must have an entry for every index that has
                                    // transforms.
                                    PaletteStep stepRef = surface3D.m_palette.m_listSteps[i1];
                                    this.m_rd.AttachFillColorToFillMesh(fillMesh, stepRef.ColorFX);
                                }
                                // Each matrix is set as TransformMode before
                                // SpecularRenderAndFinalize. An index with three matrices
                                // therefore draws the fill mesh three times, once per placement.
                                for (int i2 = 0; i2 < attachList.Length; i2++)
                                {
                                    this.m_rd.SetTransform(EnumMatrices.TransformMode, attachList[i2]);
                                    this.m_rd.SpecularRenderAndFinalize(fillMesh);
                                }
                                // Identity is restored after each list, so later draws are not
                                // offset by the last attachment transform.
                                this.m_rd.SetTransform(EnumMatrices.TransformMode, Matrix.Identity);
                            }
                        }
                    }
                }
                if (bMeshGenRequired)
                {
                    // This second toggle pairs with the one before the attachment block. Both run
                    // only when bMeshGenRequired is set.
                    this.m_rd.TogglePosteffect();
                }
                if (this.Should_RenderSurfaceWireFrame(surface3D) || this.Should_Renders_SurfaceEdges(surface3D))
                {
                    // DualDepthMesh_ReadClosePass runs only for thin wireframe or edge lines. That
                    // is the same condition that sent those modes down their non-shader paths.
                    if (!(surface3D.m_lineStyleWireframe.m_dWidth > 1) || !surface3D.IsLineSet())
                    {
                        this.m_rd.DualDepthMesh_ReadClosePass();
                    }
                }
                // The title's world offset is projected to the screen and truncated to whole
                // pixels.
                if (surface3D.m_title.m_bVisible)
                {
                    Vector2 imagePoint = this.m_view3D.GetSurfacePointInScreen(new Vector3((float)surface3D.m_title.m_worldOffset.X, (float)surface3D.m_title.m_worldOffset.Y, (float)surface3D.m_title.m_worldOffset.Z), false);
                    PointInt pointInt = new PointInt((int)imagePoint.X, (int)imagePoint.Y);
                    // The screen size is measured only while it is Empty, such as right after
                    // Calculate cleared it. Otherwise the cached size is reused.
                    if (surface3D.m_title.m_rectSizeInScreen.IsEmpty)
                    {
                        surface3D.m_title.m_rectSizeInScreen = this.mtuvd(surface3D.m_title.m_strTitleText, surface3D.m_title.m_font);
                    }
                    // The size rectangle is passed by ref, so DrawingText3D may update the cached
                    // size stored on the title.
                    DrawingText3D drawingText3D = new DrawingText3D(surface3D.m_title, surface3D.m_title, surface3D.m_title.m_strTitleText, new PointFloat(pointInt.X, pointInt.Y), surface3D.m_title.m_font, surface3D.m_title.m_fontColor, InternalColors.TextBackground, InternalColors.TextBackground, surface3D.m_title.m_dAngle, ref surface3D.m_title.m_rectSizeInScreen);
                    // Shadow texts from CaptureShadow are added to the list ahead of the title
                    // text itself.
                    visualTexts.AddRange(surface3D.m_title.m_shadow.CaptureShadow(drawingText3D));
                    visualTexts.Add(drawingText3D);
                    // The callout box is centered on the projected point. At (300, 200) with an 80
                    // by 20 title, it starts at (260, 190) and keeps that size.
                    RectangleRD rectSizeInScreenForCallout = new RectangleRD(pointInt.X - surface3D.m_title.m_rectSizeInScreen.Width / 2f, pointInt.Y - surface3D.m_title.m_rectSizeInScreen.Height / 2f, surface3D.m_title.m_rectSizeInScreen.Width, surface3D.m_title.m_rectSizeInScreen.Height);
                    this.RenderCalloutVisualText(rectSizeInScreenForCallout, new PointFloat(0.5f, 0.5f), surface3D.m_title.m_fill, false, RectangleRD.Empty, surface3D.m_title.m_dAngle, surface3D.m_title.m_border.m_style, (float)surface3D.m_title.m_border.m_dWidth, surface3D.m_title.m_border.colorBorderOrBullet, surface3D.m_title.m_border.colorShade, false);
                }
            }
            // OuterScaleV is returned to 0 and flushed, matching the value staged at the start, so
            // the next series begins from it.
            if (this.m_rd != null && bIsD3D11)
            {
                this.m_rd.SetPSConstBufferByteSize(ShaderParamNamesSurfaceRenderer.OuterScaleV, 0);
                this.m_rd.FlushPSConstBufferByteSize();
            }
            // Line and multisample antialiasing are switched on when the method exits, whatever
            // the series settings or visibility.
            this.m_rd.SetRenderState(RenderStateType.AntialiasedLineEnable, true);
            this.m_rd.SetRenderState(RenderStateType.MultisampleAntialias, true);
        }
        #endregion
    }
    #endregion
}

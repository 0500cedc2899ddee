/*
 * Renders persistent series layers: series are drawn into a texture owned by each layer that keeps
 * earlier frames, and that texture is later drawn onto the chart. An update is a sequence:
 * DoPersistentLayerUpdateBegin or DoPersistentIntensityLayerUpdateBegin saves the current render
 * target and redirects drawing into the layer, PersistentLayerRenderSeries draws the series, and
 * PersistentLayerUpdateEnd switches back to the saved target. For intensity layers,
 * PersistentLayerUpdateEnd also blends the new traces into the accumulated history with an encode
 * shader and swaps two texture handles. DrawPersistentLineSeriesLayers then presents each layer
 * bound to an X axis, optionally decoding intensity through the palette and an edge detect pass.
 * The remaining methods build and draw error bars for each sweep page and round scroll shifts to
 * whole pixels while carrying the remainder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.Common;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.Common.InternalExtensions;
using Microsoft.Win32;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart :
        System.Windows.Controls.ContentControl,
        IWeakEventListener
            , IChartNode              
            , IChartNodeInt            
            , IDisposable
    {
        /// <summary>
        /// Must be followed by PersistentLayerUpdateEnd, which restores m_backBufferSurface as the
        /// render target. At most one of the pending operations is applied per call, in this order:
        /// clear, then alpha fade or clone of the old texture, otherwise only a stencil clear.
        /// </summary>
        internal void DoPersistentLayerUpdateBegin(PersistentSeriesRenderingLayer layer)
        {
            // A negative handle means no texture exists yet; a disposed handle (for example after
            // device loss) is treated the same way and gets a fresh cleared texture.
            if (layer.m_texture < 0 || m_rd.IsTextureDisposed(layer.m_texture))
            {
                layer.CreateClearedTexture();
            }
            if (m_rd.IsValidDevice())
            {
                // The current target is saved only when no valid saved surface exists, so
                // PersistentLayerUpdateEnd can switch back to it.
                if (layer.m_backBufferSurface < 0 || m_rd.IsTextureDisposed(layer.m_backBufferSurface))
                {
                    layer.m_backBufferSurface = m_rd.GetRenderTarget();
                }
                // From here on every draw goes into layer.m_texture until PersistentLayerUpdateEnd
                // restores the saved target.
                m_rd.SetRenderTarget(0, ref layer.m_texture, false);
                // Under Direct3D 11 a drawing frame is opened here; its EndScene is called in
                // PersistentLayerUpdateEnd for non-intensity layers.
                if (IsDirect3D11Rendering)
                {
                    m_rd.StartDrawingFrame(false);
                }

                // Remembers whether the target was already cleared in this call, so the fade and
                // clone branches below do not clear it a second time.
                bool bCurrentRenderTargetCleared = false;
                if (layer.m_bClearPending)
                {
                    m_rd.Clear(layer.m_clearColor, 0.0f, 0);
                    layer.m_bClearPending = false;
                    bCurrentRenderTargetCleared = true;
                }

                // Fade step: the previous content in m_oldTexture is redrawn with its alpha
                // multiplied by m_fAlphaFactor, so older traces get fainter with each requested
                // fade.
                if (layer.m_bAlphaMultiplyPending)
                {
                    if (!bCurrentRenderTargetCleared)
                    {
                        m_rd.Clear(layer.m_clearColor, 0.0f, 0);
                    }

                    int iTextureW = layer.m_iWidth;
                    int iTextureH = layer.m_iHeight;
                    bool bUseShader = layer.m_bAlphaMultiplyPending;
                    if (bUseShader)
                    {
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));
                        if (!m_rd.CurrentEffectLoaded())
                        {
                            // When the blur effect cannot be loaded the method returns before the
                            // pending flag is reset, so the fade is attempted again on the next
                            // update.
                            return;
                        }
                        m_rd.CurrentEffectSetTechnique("MultiplyAlpha");
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectSetValue("AlphaFactor", layer.m_fAlphaFactor);
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                    // Blending is off so the copied texels replace the cleared pixels instead of
                    // mixing with the clear color.
                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, false);
                    if (IsDirect3D11Rendering)
                    {
                        // The Direct3D 11 path passes the last pixel index rather than the size;
                        // for an 800x600 layer this is (799, 599) here and (800, 600) in the other
                        // branch.
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iTextureW - 1, iTextureH - 1);
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iTextureW, iTextureH);
                    }
                    // Blending is switched back on before the series themselves are drawn.
                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);
                    if (bUseShader)
                    {
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }

                    // Reset only after the fade has been drawn, so one request produces exactly
                    // one fade.
                    layer.m_bAlphaMultiplyPending = false;
                }
                else if (layer.m_bTextureRecreatingCloneFromOldTexture)
                {
                    // Clone step after the texture was recreated: the old content is copied
                    // without fading so the history survives the recreation.
                    if (!bCurrentRenderTargetCleared)
                    {
                        m_rd.Clear(layer.m_clearColor, 0.0f, 0);
                    }

                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, false);

                    int iTextureW = layer.m_iWidth;
                    int iTextureH = layer.m_iHeight;
                    if (IsDirect3D11Rendering)
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iTextureW - 1, iTextureH - 1);
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_oldTexture, 0, 0, iTextureW, iTextureH);
                    }
                    m_rd.SetRenderState(RenderState.AlphaBlendEnable, true);

                    layer.m_bTextureRecreatingCloneFromOldTexture = false;
                }
                else
                {
                    // With nothing pending only the stencil is cleared; the color content is kept,
                    // which is what lets traces persist across updates.
                    if (!bCurrentRenderTargetCleared)
                    {
                        m_rd.ClearStencil(ColorRD.Transparent, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Intensity variant: the new series lines go into a separate client-sized target,
        /// m_renderTargetTextureSeriesLines, which is cleared on every update; accumulation into
        /// m_texture happens later in PersistentLayerUpdateEnd.
        /// </summary>
        internal void DoPersistentIntensityLayerUpdateBegin(PersistentSeriesRenderingIntensityLayer layer)
        {
            if (layer.m_texture < 0 || m_rd.IsTextureDisposed(layer.m_texture))
            {
                // Clear runs with m_bAllowViewUpdateOnClear set to false, and the flag is set back
                // to true right after, so callers of Clear elsewhere see it true.
                layer.m_bAllowViewUpdateOnClear = false;
                layer.Clear();
                layer.m_bAllowViewUpdateOnClear = true;
            }

            // When the client size changed (say from 800x600 to 1024x768) the lines target is
            // disposed here and recreated at the new size by the next check.
            if (0 <= layer.m_renderTargetTextureSeriesLines
                && !m_rd.IsTextureDisposed(layer.m_renderTargetTextureSeriesLines)
                && !m_rd.TextureSizeMatch(layer.m_renderTargetTextureSeriesLines, m_iClientSizeW,m_iClientSizeH))
            {
                this.DisposeTexture(ref layer.m_renderTargetTextureSeriesLines);
            }
            if (layer.m_renderTargetTextureSeriesLines == -1 || m_rd.IsTextureDisposed(layer.m_renderTargetTextureSeriesLines))
            {
                layer.m_renderTargetTextureSeriesLines = m_rd.CreateRenderTargetTexture(m_iClientSizeW, m_iClientSizeH);
            }
            if (layer.m_backBufferSurface == -1 || m_rd.IsTextureDisposed(layer.m_backBufferSurface))
            {
                layer.m_backBufferSurface = m_rd.GetRenderTarget();
            }

            m_rd.SetRenderTarget(0, ref layer.m_renderTargetTextureSeriesLines, false);

            // Stored on the layer so PersistentLayerUpdateEnd knows whether it must close the
            // frames it works with.
            layer.m_bUseBeginSceneEndScene = IsDirect3D11Rendering;
            if (layer.m_bUseBeginSceneEndScene)
            {
                m_rd.StartDrawingFrame(false);
            }

            // The lines target holds only this update's new traces, so it starts empty every time.
            m_rd.Clear(layer.m_clearColor, 0.0f, 0);
        }

        /// <summary>
        /// For intensity layers this closes the lines frame, renders the history texture through
        /// the encode effect into m_renderTargetTextureCombined, and swaps the two handles so
        /// m_texture holds the new result. For other layers it only closes the Direct3D 11 frame.
        /// In both cases the saved target and the clip rect are restored, and nothing happens while
        /// the device is unavailable.
        /// </summary>
        internal void PersistentLayerUpdateEnd(PersistentSeriesRenderingLayerBase layer)
        {
            if (m_rd != null && m_rd.IsValidDevice() &&
                m_deviceState == DeviceState.DeviceAvailable)
            {
                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer l = (PersistentSeriesRenderingIntensityLayer)layer;

                    int iTextureW = m_iClientSizeW;
                    int iTextureH = m_iClientSizeH;

                    if (l.m_bUseBeginSceneEndScene)
                    {
                        // Closes the frame opened on the lines target in
                        // DoPersistentIntensityLayerUpdateBegin.
                        m_rd.EndScene(); //line series render target
                    }

                    // Same resize handling as for the lines target: a size mismatch disposes the
                    // combined target so it is recreated at the client size below.
                    if (0 <= l.m_renderTargetTextureCombined 
                        && !m_rd.IsTextureDisposed(l.m_renderTargetTextureCombined)
                        && !m_rd.TextureSizeMatch(l.m_renderTargetTextureCombined, m_iClientSizeW, m_iClientSizeH))
                    {
                        this.DisposeTexture(ref l.m_renderTargetTextureCombined);
                    }

                    if (l.m_renderTargetTextureCombined < 0 || m_rd.IsTextureDisposed(l.m_renderTargetTextureCombined))
                    {
                        l.m_renderTargetTextureCombined = m_rd.CreateRenderTargetTexture(m_iClientSizeW, m_iClientSizeH);
                    }

                    if (l.m_bUseEncodeEffect)
                    {
                        // The effect is loaded with the largest palette step count of all
                        // intensity layers, the same parameter DrawPersistentLineSeriesLayer uses
                        // when it loads the effect for decoding.
                        int iPersistentIntensityPaletteStepMaxCount = GetPersistentIntensityPaletteStepMaxCount();
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[] {iPersistentIntensityPaletteStepMaxCount}));
                        if (!m_rd.CurrentEffectLoaded())
                        {
                            // If the effect fails to load, the saved surface may be disposed, the
                            // clip rect is restored and the method returns before the swap, so the
                            // accumulated history stays as it was.
                            if (!m_rd.UseAuxSurface() && !m_rd.UseSaveSurface()
                                && 0 <= layer.m_backBufferSurface && IsDirect3D11Rendering)
                            {
                                this.DisposeTexture(ref layer.m_backBufferSurface);
                            }
                            m_rd.SetClipRect(m_rectOldClipForPersistence); //restore clip rect
                            return;
                        }

                        m_rd.SetRenderTarget(0, ref l.m_renderTargetTextureCombined, false);
                        if (l.m_bUseBeginSceneEndScene)
                        {
                            m_rd.StartDrawingFrame(false);
                        }
                        m_rd.Clear(layer.m_clearColor, 0.0f, 0);

                        // FirstTexture is the accumulated history and SecondTexture holds only the
                        // lines drawn in this update.
                        m_rd.CurrentEffectSetTexture("FirstTexture", l.m_texture);
                        m_rd.CurrentEffectSetTexture("SecondTexture", l.m_renderTargetTextureSeriesLines);
                        m_rd.CurrentEffectSetTechnique("PersistentIntensityEncode");
                        m_rd.CurrentEffectSetValue("PersistentHistoryMagnitudeFactor", (float)(l.m_dHistoryIntensityFactor));
                        // The top palette step's maximum is the top of the intensity scale; the
                        // sorted scaled step list must not be empty or this index throws.
                        double dMaximumStepValue = l.m_palette.m_listSortedScaledPaletteSteps[l.m_palette.m_listSortedScaledPaletteSteps.Count - 1].m_dMaxValue;
                        double dMaximumMinimumDifference2 = l.m_palette.m_dMinValue;
                        double dScaledTraceIntensity = l.m_dNewTraceIntensity;
                        // With a top value of 200, a new trace intensity of 50 becomes 0.25 and
                        // 300 becomes 1.5, then clamps to 1; if the top value equals the palette
                        // minimum the raw intensity is used and only clamped to 0..1.
                        if ((dMaximumStepValue - dMaximumMinimumDifference2) != 0)
                        {
                            dScaledTraceIntensity = l.m_dNewTraceIntensity / dMaximumStepValue;
                        }
                        if (dScaledTraceIntensity > 1)
                        {
                            dScaledTraceIntensity = 1.0;
                        }
                        if (dScaledTraceIntensity < 0)
                        {
                            dScaledTraceIntensity = 0.0;
                        }
                        m_rd.CurrentEffectSetValue("PersistentNewTraceMagnitudeScaled", (float)(dScaledTraceIntensity));
                        m_rd.CurrentEffectCommitChanges();
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                    else
                    {
                        m_rd.SetRenderTarget(0, ref l.m_renderTargetTextureCombined, false);
                        if (l.m_bUseBeginSceneEndScene)
                        {
                            m_rd.StartDrawingFrame(false);
                        }
                        m_rd.Clear(layer.m_clearColor, 0.0f, 0);
                    }

                    // Intensity targets are client-sized, so the client size is used here rather
                    // than the layer's m_iWidth and m_iHeight.
                    if (IsDirect3D11Rendering)
                    {
                        m_rd.DrawTexture(layer.m_texture, 0, 0, iTextureW - 1, iTextureH - 1);
                    }
                    else
                    {
                        m_rd.DrawTexture(layer.m_texture, 0, 0, iTextureW, iTextureH);
                    }

                    if (l.m_bUseEncodeEffect)
                    {
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }

                    if (l.m_bUseBeginSceneEndScene)
                    {
                        m_rd.EndScene();
                    }

                    // Ping-pong swap: the freshly combined texture becomes the history, and the
                    // old history texture is reused as the combined target on the next update
                    // instead of allocating a new one.
                    int iCurrentTexture = l.m_texture;
                    l.m_texture = l.m_renderTargetTextureCombined;
                    l.m_renderTargetTextureCombined = iCurrentTexture;
                }
                else
                {
                    // Non-intensity layers only need the Direct3D 11 frame opened in
                    // DoPersistentLayerUpdateBegin to be closed.
                    if (IsDirect3D11Rendering)
                    {
                        m_rd.EndScene();
                    }
                }

                // Switches drawing back to the target saved by the Begin method.
                m_rd.SetRenderTarget(0, ref layer.m_backBufferSurface, false);

                if (IsDirect3D11Rendering)
                {
                    // Under Direct3D 11, when neither the aux nor the save surface is in use, the
                    // saved handle is disposed after restoring; the Begin methods see it as
                    // disposed and fetch the current target again next time.
                    if (!m_rd.UseAuxSurface() && !m_rd.UseSaveSurface()
                            && 0 <= layer.m_backBufferSurface)
                    {
                        this.DisposeTexture(ref layer.m_backBufferSurface);
                    }
                }

                // The clip rect kept in m_rectOldClipForPersistence is restored on this path and
                // on the encode failure path above.
                m_rd.SetClipRect(m_rectOldClipForPersistence); //restore clip rect
            }
        }

        /// <summary>
        /// Draws into whatever target is current, which is the layer texture between a Begin call
        /// and PersistentLayerUpdateEnd. Nothing is drawn without a device or an X axis.
        /// </summary>
        internal void PersistentLayerRenderSeries(List<PointLineSeriesBase> seriesList, ElvaRo.WPF.BindableCharting.Axes.AxisX axisX)
        {
            if (m_rd != null && m_deviceState == DeviceState.DeviceAvailable && axisX != null)
            {
                // High-low series and other line series have separate compose and draw routines,
                // so the list is split by type first.
                List<HighLowSeriesBase> listHighLowSeries = new List<HighLowSeriesBase>();
                List<PointLineSeriesBase> listLineSeries = new List<PointLineSeriesBase>();
                foreach (PointLineSeriesBase ls in seriesList)
                {
                    if (ls is HighLowSeriesBase)
                    {
                        listHighLowSeries.Add((HighLowSeriesBase)ls);
                    }
                    else
                    {
                        listLineSeries.Add(ls);
                    }
                }

                if (listHighLowSeries.Count > 0)
                {
                    // Both groups are composed and drawn over the whole X axis range, from
                    // m_dMinimum to m_dMaximum.
                    ComposeHighLowSeriesDrawData(listHighLowSeries, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum);
                    DoDrawHighLowSeries(listHighLowSeries, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1);
                }

                if (listLineSeries.Count > 0)
                {
                    // Whether the X axis has overlapping enabled scale breaks is passed on to line
                    // series composition.
                    bool bOverlappingScaleBreaks = axisX.HasOverlappingEnabledScaleBreaks(0);
                    ComposeLineSeriesDrawData(listLineSeries, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum, bOverlappingScaleBreaks);
                    DoDrawLineSeries(listLineSeries, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1, -1);
                }
            }
        }

        /// <summary>
        /// Returns the largest palette step count among all intensity layers, or 0 when there are
        /// none or none has a palette with steps; layers with 5 and 12 steps give 12.
        /// </summary>
        private int GetPersistentIntensityPaletteStepMaxCount()
        {
            int iResult = 0;

            foreach (var layerBase in m_viewXY.m_listPersistentRenderingLayers)
            {
                if (layerBase is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer layer = (PersistentSeriesRenderingIntensityLayer)layerBase;
                    int iNumScaledSteps = 0;
                    if (layer.m_palette != null && layer.m_palette.m_listSteps != null)
                    {
                        // The count comes from m_listSteps, not from the sorted scaled list that
                        // the encode and decode ranges use.
                        iNumScaledSteps = layer.m_palette.m_listSteps.Count;
                    }
                    if (iNumScaledSteps > iResult)
                    {
                        iResult = iNumScaledSteps;
                    }
                }
            }

            return iResult;
        }

        /// <summary>
        /// Only layers bound to the given X axis are presented; the step count is computed once and
        /// shared by all of them.
        /// </summary>
        private void DrawPersistentLineSeriesLayers(ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis)
        {
            if (m_viewXY.m_listPersistentRenderingLayers != null)
            {
                int iPersistentIntensityPaletteStepMaxCount = GetPersistentIntensityPaletteStepMaxCount();

                foreach (var layerBase in m_viewXY.m_listPersistentRenderingLayers)
                {
                    if (layerBase.m_axisX == xAxis)
                    {
                        DrawPersistentLineSeriesLayer(layerBase, iPersistentIntensityPaletteStepMaxCount);
                    }
                }
            }
        }

        /// <summary>
        /// Presents one layer onto the current target. Without decoding, the texture is drawn
        /// directly, through edge detect if anti-aliasing is on. With decoding and no
        /// anti-aliasing, the decode pass draws straight to the current target. With both, decoding
        /// goes into m_renderTargetTextureCombined, the target is switched back, and the edge
        /// detect pass draws that texture. Exceptions are caught and discarded.
        /// </summary>
        private void DrawPersistentLineSeriesLayer(PersistentSeriesRenderingLayerBase layer, int maxIntensityPaletteSteps)
        {
            try
            {
                bool bAntiAliasing = layer.m_bAntiAliasing;
                bool bUseDecodeEffect = false;

                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer l = (PersistentSeriesRenderingIntensityLayer)layer;
                    // Decoding also requires the lines target to exist, that is,
                    // DoPersistentIntensityLayerUpdateBegin has run at least once.
                    bUseDecodeEffect = l.m_bUseDecodeEffect && (0 <= l.m_renderTargetTextureSeriesLines);
                }

                int iWidth = layer.m_iWidth;
                int iHeight = layer.m_iHeight;
                int iTexture = layer.m_texture;

                // Decode and edge detect are separate shader passes, so doing both needs an
                // intermediate texture.
                bool bDoEdgeDetection = bUseDecodeEffect && bAntiAliasing;

                int iBackBufferSurfaceEdgdetect = -1;

                if (bUseDecodeEffect && 0 <= iTexture)
                {
                    PersistentSeriesRenderingIntensityLayer l = (PersistentSeriesRenderingIntensityLayer)layer;

                    if (bDoEdgeDetection)
                    {
                        // Saves the current target so the edge detect pass can draw onto it after
                        // decoding into the intermediate texture.
                        iBackBufferSurfaceEdgdetect = m_rd.GetRenderTarget();

                        // The intermediate texture is resized to the client size the same way as
                        // in the update path.
                        if (!m_rd.TextureSizeMatch(l.m_renderTargetTextureCombined, m_iClientSizeW, m_iClientSizeH))
                        {
                            this.DisposeTexture(ref l.m_renderTargetTextureCombined);
                        }

                        if (l.m_renderTargetTextureCombined == -1 || m_rd.IsTextureDisposed(l.m_renderTargetTextureCombined))
                        {
                            l.m_renderTargetTextureCombined = m_rd.CreateRenderTargetTexture(m_iClientSizeW, m_iClientSizeH);
                        }
                        m_rd.SetRenderTarget(0, ref l.m_renderTargetTextureCombined, false);
                        m_rd.Clear(l.m_clearColor, 0.0f, 0);
                    }
                    // Loaded with the same step-count parameter as the encode pass.
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[] { maxIntensityPaletteSteps }));
                    m_rd.CurrentEffectSetTechnique("PersistentIntensityDecode");

                    SetIntensityPaletteToShaderByFill(l.m_palette, false);

                    // DecodeShaderIndex is 0 for gradient palettes and 1 for every other palette
                    // type.
                    int iPaletteTypeIndex = 1;
                    if (l.m_palette.m_type == PaletteType.Gradient)
                    {
                        iPaletteTypeIndex = 0;
                    }
                    m_rd.CurrentEffectSetValue("DecodeShaderIndex", iPaletteTypeIndex);
                    // The decode range runs from the palette minimum to the top step's maximum,
                    // the same top value the encode pass normalized against.
                    m_rd.CurrentEffectSetValue("PixelMapMinValue", (float)(l.m_palette.m_dMinValue));
                    m_rd.CurrentEffectSetValue("PixelMapMaxValue", (float)(l.m_palette.m_listSortedScaledPaletteSteps[l.m_palette.m_listSortedScaledPaletteSteps.Count - 1].m_dMaxValue));

                    m_rd.CurrentEffectCommitChanges();
                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);

                    // Same convention as in the update path: under Direct3D 11 the last pixel
                    // index is passed, e.g. 1023 for a 1024-wide client.
                    int iSizeCorrection = IsDirect3D11Rendering ? 1 : 0;
                    iWidth = m_iClientSizeW - iSizeCorrection;
                    iHeight = m_iClientSizeH - iSizeCorrection;

                    m_rd.DrawTexture(iTexture, 0, 0, iWidth, iHeight);

                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();

                    if (bDoEdgeDetection)
                    {
                        // Returns to the target saved before decoding so the edge detect pass
                        // below draws onto it.
                        m_rd.SetRenderTarget(0, ref iBackBufferSurfaceEdgdetect, true);
                    }
                    iBackBufferSurfaceEdgdetect = -1;
                }

                // Edge detection runs whenever anti-aliasing is on; the pixel size is one texel in
                // texture coordinates, e.g. 1/800 = 0.00125 for an 800-pixel-wide client.
                if (bAntiAliasing)
                {
                    //apply edge detection pass
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));
                    m_rd.CurrentEffectSetTechnique("EdgeDetect");
                    m_rd.CurrentEffectSetValue("PixelSizeX", 1.0f / m_iClientSizeW);
                    m_rd.CurrentEffectSetValue("PixelSizeY", 1.0f / m_iClientSizeH);
                    m_rd.CurrentEffectCommitChanges();
                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);
                }

                // The final draw uses the layer texture, or the decoded intermediate texture when
                // edge detection follows decoding.
                int iRenderTargetTexture = iTexture; //decoded intensity texture
                if (bDoEdgeDetection)
                {
                    iRenderTargetTexture = ((PersistentSeriesRenderingIntensityLayer)layer).m_renderTargetTextureCombined; //edgedetect pass input texture
                }

                // Decoding without anti-aliasing already drew its result above, so this second
                // draw is skipped in that case.
                if (bDoEdgeDetection || !bUseDecodeEffect)
                {
                    int iSizeCorrection = IsDirect3D11Rendering ? 1 : 0;
                    iWidth = m_iClientSizeW - iSizeCorrection;
                    iHeight = m_iClientSizeH - iSizeCorrection;
                    m_rd.DrawTexture(iRenderTargetTexture, 0, 0, iWidth, iHeight);
                }

                if (bAntiAliasing)
                {
                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();
                }

                // Reached only when no exception was thrown while presenting.
                layer.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each persistent layer stores its last content as a bitmap; nothing happens when there is
        /// no view or layer list.
        /// </summary>
        internal void SavePersistenceLayerTextures()
        {
            if (m_viewXY != null && m_viewXY.m_listPersistentRenderingLayers != null)
            {
                foreach (var layer in m_viewXY.m_listPersistentRenderingLayers)
                {
                    layer.StoreLastLayerAsBitmap();
                }
            }
        }

        /// <summary>
        /// Rounds the scroll shift to whole pixels, halves away from zero, and keeps the remainder
        /// in the series so rounding error does not build up. With 2.3 each call and no initial
        /// error: 2 (error 0.3), then 2.6 gives 3 (error -0.4), then 1.9 gives 2 (error -0.1).
        /// </summary>
        private float AdjustShiftToIntegerAndStoreShiftError(PointLineSeriesBase ls, float fScrollModeOldShiftX)
        {
            float fScrollModeOldShiftXNative = fScrollModeOldShiftX + ls.m_fScrollModeShiftError;
            if (fScrollModeOldShiftXNative >= 0)
            {
                fScrollModeOldShiftX = (int)(fScrollModeOldShiftXNative + 0.5f);
            }
            else
            {
                // Subtracting 0.5 before the cast rounds negative values away from zero, because
                // the cast truncates toward zero: -2.6 becomes (int)(-3.1) = -3.
                fScrollModeOldShiftX = (int)(fScrollModeOldShiftXNative - 0.5f);
            }
            ls.m_fScrollModeShiftError = fScrollModeOldShiftXNative - fScrollModeOldShiftX;
            return fScrollModeOldShiftX;
        }

        /// <summary>
        /// Same rounding as the PointLineSeriesBase overload, using the stock series' own error
        /// field.
        /// </summary>
        private float AdjustShiftToIntegerAndStoreShiftError(StockSeries series, float fScrollModeOldShiftX)
        {
            float fScrollModeOldShiftXNative = fScrollModeOldShiftX + series.m_fScrollModeShiftError;
            if (fScrollModeOldShiftXNative >= 0)
            {
                fScrollModeOldShiftX = (int)(fScrollModeOldShiftXNative + 0.5f);
            }
            else
            {
                fScrollModeOldShiftX = (int)(fScrollModeOldShiftXNative - 0.5f);
            }
            series.m_fScrollModeShiftError = fScrollModeOldShiftXNative - fScrollModeOldShiftX;
            return fScrollModeOldShiftX;
        }

        /// <summary>
        /// Builds error bar line draw data for PointLineSeries and FreeformPointLineSeries whose
        /// points type is ErrorPoints and appends it to the list for the sweep page: page 0 uses
        /// the X0/Y0 lists and any other page the X1/Y1 lists. Other series types are ignored.
        /// </summary>
        private void AddErrorBarsDrawData(PointLineSeriesBase ls, double xAxisMin, double xAxisMax, int sweepPageIndex, double firstValueToDraw, int iYAxisSegmentIndex, int iSeekStartPointsRewind)
        {
            if (ls is PointLineSeries || ls is FreeformPointLineSeries)
            {
                PointLineSeries lspl = ls as PointLineSeries;
                FreeformPointLineSeries lsfl = ls as FreeformPointLineSeries;
                bool bErrorPoints = false;
                ErrorBarSettings errorBarSetting = null;
                List<DrawData> ddErrorBarsX = null;
                List<DrawData> ddErrorBarsY = null;
                if (lspl != null)
                {
                    bErrorPoints = lspl.m_pointsType == PointsType.ErrorPoints;
                    errorBarSetting = lspl.m_errorBarSettings;
                    ddErrorBarsX = (sweepPageIndex == 0) ? lspl.m_ddErrorBarsX0 : lspl.m_ddErrorBarsX1;
                    ddErrorBarsY = (sweepPageIndex == 0) ? lspl.m_ddErrorBarsY0 : lspl.m_ddErrorBarsY1;
                }
                else if (lsfl != null)
                {
                    bErrorPoints = lsfl.m_pointsType == PointsType.ErrorPoints;
                    errorBarSetting = lsfl.m_errorBarSettings;
                    ddErrorBarsX = (sweepPageIndex == 0) ? lsfl.m_ddErrorBarsX0 : lsfl.m_ddErrorBarsX1;
                    ddErrorBarsY = (sweepPageIndex == 0) ? lsfl.m_ddErrorBarsY0 : lsfl.m_ddErrorBarsY1;
                }

                if (errorBarSetting != null && bErrorPoints)
                {
                    if (errorBarSetting.m_bShowXError || errorBarSetting.m_bShowYError)
                    {
                        int iEndLength = errorBarSetting.m_iEndLength;
                        SeriesErrorPoint[] errorCoords = null;
                        if (lspl != null)
                        {
                            // Error coordinates come back in screen space, mapped with the client
                            // width and the view's left and right margins.
                            errorCoords = lspl.PointsToErrorCoords(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, sweepPageIndex, firstValueToDraw, iSeekStartPointsRewind);
                        }
                        else
                        {
                            errorCoords = lsfl.PointsToErrorCoords(xAxisMin, xAxisMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, sweepPageIndex, firstValueToDraw, iSeekStartPointsRewind);
                        }

                        int iErrorCoordsLength = 0;
                        if (errorCoords != null)
                        {
                            iErrorCoordsLength = errorCoords.Length;
                        }

                        if (errorBarSetting.m_bShowXError && iErrorCoordsLength > 0)
                        {
                            // Six points per error point: indices 0 and 1 span the horizontal bar,
                            // 2 and 3 the vertical end cap at the minus side, 4 and 5 the cap at
                            // the plus side.
                            PointFloat[] xXErrorPoints = new PointFloat[iErrorCoordsLength * 6];
                            float fHalfThickness = errorBarSetting.m_iXThickness / 2.0f;
                            for (int i = 0; i < iErrorCoordsLength; i++)
                            {
                                float fX = (float)errorCoords[i].X;
                                float fY = (float)errorCoords[i].Y;
                                // The bar ends are pulled in by half the thickness so a thick bar
                                // does not poke past the caps; with X = 100, minus 10, plus 20 and
                                // thickness 4 the bar runs from 92 to 118 and the caps sit at 90
                                // and 120.
                                xXErrorPoints[i * 6 + 0].X = (float)(fX - errorCoords[i].ErrorXMinus + fHalfThickness);
                                xXErrorPoints[i * 6 + 0].Y = (float)(fY);
                                xXErrorPoints[i * 6 + 1].X = (float)(fX + errorCoords[i].ErrorXPlus - fHalfThickness);
                                xXErrorPoints[i * 6 + 1].Y = (float)(fY);
                                xXErrorPoints[i * 6 + 2].X = (float)(fX - errorCoords[i].ErrorXMinus);
                                // iEndLength / 2 is integer division, so an end length of 7 gives
                                // a cap from Y - 3 to Y + 4.
                                xXErrorPoints[i * 6 + 2].Y = (float)(fY - iEndLength / 2);
                                xXErrorPoints[i * 6 + 3].X = (float)(fX - errorCoords[i].ErrorXMinus);
                                xXErrorPoints[i * 6 + 3].Y = xXErrorPoints[i * 6 + 2].Y + iEndLength;
                                xXErrorPoints[i * 6 + 4].X = (float)(fX + errorCoords[i].ErrorXPlus);
                                xXErrorPoints[i * 6 + 4].Y = xXErrorPoints[i * 6 + 2].Y;
                                xXErrorPoints[i * 6 + 5].X = (float)(fX + errorCoords[i].ErrorXPlus);
                                xXErrorPoints[i * 6 + 5].Y = xXErrorPoints[i * 6 + 3].Y;
                            }
                            ColorRD colorX = errorBarSetting.m_colorX;
                            // A highlighted series gets a color mixed at 50 toward the blink
                            // gradient, which also raises m_iActiveEffectCount, or toward the
                            // simple highlight gradient otherwise.
                            if (ls.IsHighlighted())
                            {
                                if (ls.m_mouseHighlight == Highlight.Blink)
                                {
                                    ls.m_bIsDrawnHighlighted = true;
                                    ++m_iActiveEffectCount;
                                    colorX = errorBarSetting.m_colorX.CalculateGradient(m_colorBlinkGradient, 50);
                                }
                                else
                                {
                                    ls.m_bIsDrawnHighlighted = true;
                                    colorX = errorBarSetting.m_colorX.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                                }
                            }
                            ddErrorBarsX.Add(m_rd.MakeLineDrawData(xXErrorPoints.ToRenderingType(),
                                                                   true,
                                                                   errorBarSetting.m_iXThickness,
                                                                   LinePattern.Solid.ToRenderingType(),
                                                                   1,
                                                                   LineAntialias.None.ToRenderingType(),
                                                                   colorX.ToArgb(),
                                                                   LineJointMitering.Rounded, false, false));
                        }

                        if (errorBarSetting.m_bShowYError && errorCoords != null && 0 < iErrorCoordsLength)
                        {
                            PointFloat[] xYErrorPoints = new PointFloat[iErrorCoordsLength * 6];
                            float fHalfThickness = errorBarSetting.m_iYThickness / 2.0f;
                            if(ls.m_axisY.m_bReversed)
                            {
                                fHalfThickness = -fHalfThickness;
                            }
                            for (int i = 0; i < iErrorCoordsLength; i++)
                            {
                                float fX = (float)errorCoords[i].X;
                                float fY = (float)errorCoords[i].Y;
                                xYErrorPoints[i * 6 + 0].X = (float)(fX);
                                // The vertical bar runs from Y minus the plus error to Y plus the
                                // minus error; indices 2 and 3 form the cap at the plus end and 4
                                // and 5 the cap at the minus end, each iEndLength wide starting at
                                // X - iEndLength / 2.
                                xYErrorPoints[i * 6 + 0].Y = (float)(fY - errorCoords[i].ErrorYPlus);
                                xYErrorPoints[i * 6 + 1].X = (float)(fX);
                                xYErrorPoints[i * 6 + 1].Y = (float)(fY + errorCoords[i].ErrorYMinus);
                                xYErrorPoints[i * 6 + 2].X = (float)(fX - iEndLength / 2);
                                xYErrorPoints[i * 6 + 2].Y = (float)(fY - errorCoords[i].ErrorYPlus);
                                xYErrorPoints[i * 6 + 3].X = xYErrorPoints[i * 6 + 2].X + iEndLength;
                                xYErrorPoints[i * 6 + 3].Y = (float)(fY - errorCoords[i].ErrorYPlus);
                                xYErrorPoints[i * 6 + 4].X = xYErrorPoints[i * 6 + 2].X;
                                xYErrorPoints[i * 6 + 4].Y = (float)(fY + errorCoords[i].ErrorYMinus);
                                xYErrorPoints[i * 6 + 5].X = xYErrorPoints[i * 6 + 3].X;
                                xYErrorPoints[i * 6 + 5].Y = (float)(fY + errorCoords[i].ErrorYMinus);
                            }
                            ColorRD colorY = errorBarSetting.m_colorY;
                            if (ls.IsHighlighted())
                            {
                                if (ls.m_mouseHighlight == Highlight.Blink)
                                {
                                    ls.m_bIsDrawnHighlighted = true;
                                    ++m_iActiveEffectCount;
                                    colorY = colorY.CalculateGradient(m_colorBlinkGradient, 50);
                                }
                                else
                                {
                                    ls.m_bIsDrawnHighlighted = true;
                                    colorY = colorY.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                                }
                            }
                            else
                            {
                                // This branch also clears the drawn-highlighted flag when the
                                // series is not highlighted.
                                ls.m_bIsDrawnHighlighted = false;
                            }
                            ddErrorBarsY.Add(m_rd.MakeLineDrawData(xYErrorPoints.ToRenderingType(),
                            true,
                            errorBarSetting.m_iYThickness,
                            LinePattern.Solid.ToRenderingType(),
                            1,
                            LineAntialias.None.ToRenderingType(),
                            colorY.ToArgb(),
                            LineJointMitering.Rounded, false, false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws the error bar draw data stored for a sweep page with anti-aliasing turned off,
        /// then restores the previous anti-aliasing state on every return after it was changed.
        /// </summary>
        private void DrawPointLineSeriesErrorBars(PointLineSeriesBase ls, int sweepPageIndex, float dScrollShiftX1, bool shiftData)
        {
            if (ls != null)
            {
                ls.SetSubNodeOwners(this.m_viewXY);
            }
            // Series without both axes are skipped before anti-aliasing is touched.
            if (ls.m_axisX == null || ls.m_axisY == null)
            {
                return;
            }
            bool bAntiAliasSaved = m_rd.AntiAliasActive();
            m_rd.EnableAntiAlias(false);
            DrawData ddError = null;
            List<DrawData> ddErrorBarsX = null;
            List<DrawData> ddErrorBarsY = null;
            ErrorBarSettings errorBarSetting = null;
            if (ls is PointLineSeries)
            {
                PointLineSeries lspl = ls as PointLineSeries;
                ddErrorBarsX = (sweepPageIndex == 0) ? lspl.m_ddErrorBarsX0 : lspl.m_ddErrorBarsX1;
                ddErrorBarsY = (sweepPageIndex == 0) ? lspl.m_ddErrorBarsY0 : lspl.m_ddErrorBarsY1;
                errorBarSetting = lspl.m_errorBarSettings;
            }
            else if (ls is FreeformPointLineSeries)
            {
                FreeformPointLineSeries lsfl = ls as FreeformPointLineSeries;
                ddErrorBarsX = (sweepPageIndex == 0) ? lsfl.m_ddErrorBarsX0 : lsfl.m_ddErrorBarsX1;
                ddErrorBarsY = (sweepPageIndex == 0) ? lsfl.m_ddErrorBarsY0 : lsfl.m_ddErrorBarsY1;
                errorBarSetting = lsfl.m_errorBarSettings;
            }
            // A series type without error bar settings restores anti-aliasing and returns.
            if (errorBarSetting == null)
            {
                if (bAntiAliasSaved)
                    m_rd.EnableAntiAlias(true);
                return;
            }
            if (errorBarSetting.m_bShowXError && ddErrorBarsX != null && 0 < ddErrorBarsX.Count)
            {
                // On a scrolling X axis, page 0 with shiftData shifts the stored data by
                // dScrollShiftX1; otherwise the stored parts are combined with that shift.
                // Non-scrolling axes are combined without a shift.
                if (ls.m_axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (shiftData && sweepPageIndex == 0)
                    {
                        ddError = m_rd.ShiftDataX(ddErrorBarsX, dScrollShiftX1);
                    }
                    else
                    {
                        ddError = m_rd.CombineDrawData(ddErrorBarsX, dScrollShiftX1, true);
                    }
                }
                else
                {
                    ddError = m_rd.CombineDrawData(ddErrorBarsX, false, true);
                }
                if (ddError != null)
                {
                    // The combined or shifted result is appended to the same list and then drawn.
                    ddErrorBarsX.Add(ddError);
                    m_rd.DrawWithDrawData(ddError);
                }
            }
            if (errorBarSetting.m_bShowYError && ddErrorBarsY != null && 0 < ddErrorBarsY.Count)
            {
                if (ls.m_axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (shiftData && sweepPageIndex == 0)
                    {
                        // The Y bars follow the same shift or combine rules as the X bars above.
                        ddError = m_rd.ShiftDataX(ddErrorBarsY, dScrollShiftX1);
                    }
                    else
                    {
                        ddError = m_rd.CombineDrawData(ddErrorBarsY, dScrollShiftX1, true);
                    }
                }
                else
                {
                    ddError = m_rd.CombineDrawData(ddErrorBarsY, false, true);
                }
                if (ddError != null)
                {
                    ddErrorBarsY.Add(ddError);
                    m_rd.DrawWithDrawData(ddError);
                }
            }

            if (bAntiAliasSaved)
            {
                m_rd.EnableAntiAlias(true);
            }
        }
    }
}

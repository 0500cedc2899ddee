/*
 * Renders the GPU-side parts of XY chart output: persistent intensity layers, error bars for
 * point-line series, clipped series and stock series. AddPersistentIntensity draws the previous
 * accumulation of an intensity layer through an effect into a second render target and then swaps
 * the two texture handles. ResetIntensitySizeInGPU later shows that accumulation on the current
 * target, decoding it through the palette and optionally blurring it. Both load the intensity
 * effect with the step count from GetMaxEffectSteps. DrawErrorBars builds line geometry and
 * appends it to per-axis lists, and DrawErrorBarsOneSeries combines those lists into draw calls.
 * DrawStockSeries filters, orders and renders stock series, then draws each one inside its own
 * clip rect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Does nothing unless a device exists, is valid and rbjac reports it available. For an
        /// intensity layer, rblsz is the write target and rbfbk the read source, and the two are
        /// exchanged at the end. For other layers only the render target, any texture disposal and
        /// the clip rect are changed.
        /// </summary>
        internal void AddPersistentIntensity(PersistentSeriesRenderingLayerBase layer)
        {
            if (m_rd != null && m_rd.IsValidDevice() && rbjac == LightningChart.DeviceState.DeviceAvailable)
            {
                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer pLayer = (PersistentSeriesRenderingIntensityLayer)layer;

                    // width and height are captured before any texture work so that the final
                    // DrawTexture uses the same size the target was checked against.
                    int width = rbixd;
                    int height = rbixc;

                    // A scene that is already open is ended first, because the render target is
                    // about to change.
                    if (pLayer.m_bUseBeginSceneEndScene == true)
                        m_rd.EndScene();

                    // An existing, live target whose size no longer matches rbixd by rbixc is
                    // disposed. The check below then creates a fresh target whenever the handle is
                    // negative or reports disposed, which covers this case.
                    if (pLayer.rblsz >= 0)
                        if (!m_rd.IsTextureDisposed(pLayer.rblsz))
                            if (!m_rd.TextureSizeMatch(pLayer.rblsz, rbixd, rbixc))
                                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref pLayer.rblsz); // Size changed? Must create a new one.

                    if (pLayer.rblsz < 0 || m_rd.IsTextureDisposed(pLayer.rblsz))
                        pLayer.rblsz = m_rd.CreateRenderTargetTexture(rbixd, rbixc);

                    // With the encode effect, the previous accumulation is blended with the new
                    // trace on the GPU. Without it, the previous texture is copied as is.
                    if (pLayer.m_bUseEncodeEffect)
                    {
                        // Uses the largest step count over all intensity layers, the same value
                        // ResetIntensitySizeInGPU uses, so both load the effect with the same
                        // parameter.
                        int nMaxEffectSteps = GetMaxEffectSteps();
                        m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[] { nMaxEffectSteps }));

                        // If the effect failed to load, the method restores the clip rect and
                        // returns early. The texture swap is skipped, so rbfbk keeps the old
                        // accumulation.
                        if (!m_rd.CurrentEffectLoaded())
                        {
                            if ((!m_rd.UseAuxSurface()) && (!m_rd.UseSaveSurface()))
                                if ((layer.rbeqa >= 0) && (m_iRenderEngine == 9))
                                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref layer.rbeqa);

                            m_rd.SetClipRect(rbjfv);
                            return;
                        }

                        // Any scene is started only after the target is bound, so the Clear below
                        // and the draw both land in rblsz.
                        m_rd.SetRenderTarget(0, ref pLayer.rblsz, false);

                        if (pLayer.m_bUseBeginSceneEndScene == true)
                            m_rd.StartDrawingFrame(false);

                        m_rd.Clear(layer.rbltf, 0.0f, 0);

                        // rbfbk, the previous accumulation, and rblsy are both bound to the effect
                        // as input textures.
                        m_rd.CurrentEffectSetTexture(StringTable.Get(79999), pLayer.rbfbk);
                        m_rd.CurrentEffectSetTexture(StringTable.Get(79980), pLayer.rblsy);
                        m_rd.CurrentEffectSetTechnique(StringTable.Get(79890));

                        m_rd.CurrentEffectSetValue(StringTable.Get(79924), (float)pLayer.m_dHistoryIntensityFactor);

                        // The palette maximum is the m_dMaxValue of the last entry in rblhf, so
                        // rblhf must not be empty here.
                        double maxValue = pLayer.m_palette.rblhf[pLayer.m_palette.rblhf.Count - 1].m_dMaxValue;
                        double minValue = pLayer.m_palette.m_dMinValue;
                        double valueNew = pLayer.m_dNewTraceIntensity;

                        // The new trace intensity is divided by the palette maximum and clamped to
                        // the range 0 to 1. For example, with a maximum of 200, an intensity of 50
                        // gives 0.25 and 300 gives 1.5, which is clamped to 1. When max equals min
                        // the raw intensity is used and only clamped.
                        if ((maxValue - minValue) != 0)
                            valueNew = pLayer.m_dNewTraceIntensity / maxValue;

                        if (valueNew > 1)
                            valueNew = 1;
                        if (valueNew < 0)
                            valueNew = 0;

                        m_rd.CurrentEffectSetValue(StringTable.Get(79829), (float)valueNew);

                        // Effect values must be committed before Begin and BeginPass, or the pass
                        // would run with stale parameters.
                        m_rd.CurrentEffectCommitChanges();

                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);
                    }
                    else
                    {
                        // Without the effect, the target is still bound and cleared to rbltf so
                        // the copy below starts from a known background.
                        m_rd.SetRenderTarget(0, ref pLayer.rblsz, false);

                        if (pLayer.m_bUseBeginSceneEndScene == true)
                            m_rd.StartDrawingFrame(false);

                        m_rd.Clear(layer.rbltf, 0.0f, 0);
                    }

                    // When m_iRenderEngine is 9 the texture is drawn one pixel smaller in each direction;
                    // ResetIntensitySizeInGPU applies the same one-pixel margin.
                    if (m_iRenderEngine == 9)
                        m_rd.DrawTexture(layer.rbfbk, 0, 0, width - 1, height - 1);
                    else
                        m_rd.DrawTexture(layer.rbfbk, 0, 0, width, height);

                    // Pass and effect are closed in the reverse of the order in which they were
                    // opened.
                    if (pLayer.m_bUseEncodeEffect)
                    {
                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }

                    if (pLayer.m_bUseBeginSceneEndScene == true)
                        m_rd.EndScene();

                    // Now tilt the render targets around in circle
                    int tmp = pLayer.rbfbk;
                    // Swapping makes rbfbk hold the image just drawn, which is the next call's
                    // source. The old source becomes the next write target, so two textures
                    // alternate and no copy is needed.
                    pLayer.rbfbk = pLayer.rblsz;
                    pLayer.rblsz = tmp;
                }
                else if (m_iRenderEngine == 9)
                {
                    // Non-intensity layers still end the open scene when m_iRenderEngine is 9,
                    // before the render target is switched.
                    m_rd.EndScene();
                }

                // The render target is switched to layer.rbeqa whatever the layer type is.
                m_rd.SetRenderTarget(0, ref layer.rbeqa, false);

                // When m_iRenderEngine is 9 and neither an aux nor a save surface is in use, a
                // valid rbeqa is disposed right after it has been set as the target.
                if ((m_iRenderEngine == 9) && !m_rd.UseAuxSurface() && !m_rd.UseSaveSurface())
                    if (0 <= layer.rbeqa)
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref layer.rbeqa);

                // rbjfv is restored on this path and on the early return, so later drawing is
                // clipped as before.
                m_rd.SetClipRect(rbjfv);
            }
        }

        /// <summary>
        /// Requires an available device and a non-null axis. High-low series and all other
        /// point-line series are separated because each group has its own render and draw methods.
        /// Each group gets two calls that pass the axis minimum and maximum.
        /// </summary>
        internal void DrawClippedSeries(List<PointLineSeriesBase> seriesList, AxisX pAxisX)
        {
            if ((m_rd != null) && (rbjac == LightningChart.DeviceState.DeviceAvailable))
            {
                if (pAxisX != null)
                {
                    List<HighLowSeriesBase> highLowList = new List<HighLowSeriesBase>();
                    List<PointLineSeriesBase> nonhighLowList = new List<PointLineSeriesBase>();

                    foreach (PointLineSeriesBase series in seriesList)
                    {
                        if (series is HighLowSeriesBase)
                            highLowList.Add((HighLowSeriesBase)series);
                        else
                            nonhighLowList.Add(series);
                    }

                    if (highLowList.Count > 0)
                    {
                        RenderHighLowSeries(highLowList, 1, pAxisX.m_dMinimum, 0, pAxisX.m_dMinimum, pAxisX.m_dMaximum);
                        RenderHighLowSeries(highLowList, 0, pAxisX, pAxisX.m_dMinimum, pAxisX.m_dMaximum, true, 1);
                    }

                    if (nonhighLowList.Count > 0)
                    {
                        // HasScaleBreaksInRange(0) is passed on as the inverted-axis flag for the
                        // primary range.
                        bool bXAxisInverted = pAxisX.HasScaleBreaksInRange(0);

                        RenderPointLineSeries(nonhighLowList, 1, pAxisX.m_dMinimum, 0, pAxisX.m_dMinimum, pAxisX.m_dMaximum, bXAxisInverted);
                        DrawPointLineSeries(nonhighLowList, 0, pAxisX, pAxisX.m_dMinimum, pAxisX.m_dMaximum, true, 1, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the largest palette step count among the intensity layers of m_viewXY, or 0 if
        /// there are none. A layer whose palette or step list is null counts as 0 steps.
        /// </summary>
        private int GetMaxEffectSteps()
        {
            int nMaxEffectSteps = 0;
            foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listPersistentRenderingLayers)
            {
                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer pLayer = (PersistentSeriesRenderingIntensityLayer)layer;
                    int nSteps = 0;
                    if (pLayer.m_palette != null && pLayer.m_palette.m_listSteps != null)
                        nSteps = pLayer.m_palette.m_listSteps.Count;
                    if (nSteps > nMaxEffectSteps)
                        nMaxEffectSteps = nSteps;
                }
            }
            return nMaxEffectSteps;
        }

        /// <summary>
        /// Iterate all persistent rendering layers of the given AxisX and render them again.
        /// </summary>
        private void ResetIntensitySizeInGPU(AxisX pAxisX)
        {
            // Only layers whose rbkqe is this axis are shown again. All of them share one effect
            // parameter computed once before the loop.
            if (m_viewXY.m_listPersistentRenderingLayers != null)
            {
                int nMaxEffectSteps = GetMaxEffectSteps();

                foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listPersistentRenderingLayers)
                {
                    if (layer.rbkqe == pAxisX)
                        ResetIntensitySizeInGPU(layer, nMaxEffectSteps);
                }
            }
        }

        /// <summary>
        /// There are three outcomes. With decode and no anti-aliasing, the decode pass draws rbfbk
        /// straight into the current target. With decode and anti-aliasing, decode goes into rblsz,
        /// the saved target is restored, and rblsz is drawn through the blur. Without decode, rbfbk
        /// is drawn directly, blurred if anti-aliasing is set.
        /// </summary>
        private void ResetIntensitySizeInGPU(PersistentSeriesRenderingLayerBase layer, int iNumOfPaletteSteps)
        {
            try
            {
                bool bAntiAliasing = layer.m_bAntiAliasing;
                bool bUseDecode = false;
                int tempSourceRenderTargetOut;
                bool bAAAfter;

                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer pLayer = (PersistentSeriesRenderingIntensityLayer)layer;
                    // Decoding also needs a valid rblsy handle. A negative handle turns decoding
                    // off even when m_bUseDecodeEffect is set.
                    bUseDecode = pLayer.m_bUseDecodeEffect && !(pLayer.rblsy < 0);
                }

                int width = layer.m_iWidth;
                int height = layer.m_iHeight;
                int lastSourceTarget = layer.rbfbk;
                bAAAfter = bAntiAliasing && bUseDecode;
                tempSourceRenderTargetOut = -1;

                // A negative rbfbk means nothing has been accumulated yet, so the decode pass is
                // skipped.
                if (bUseDecode && lastSourceTarget >= 0)
                {
                    PersistentSeriesRenderingIntensityLayer pLayer = (PersistentSeriesRenderingIntensityLayer)layer;

                    if (bAAAfter)
                    {
                        // The current target is saved so that it can be rebound after decoding
                        // into rblsz. The blur pass then draws rblsz onto it.
                        tempSourceRenderTargetOut = m_rd.GetRenderTarget();

                        // rblsz is resized the same way as in AddPersistentIntensity: a size
                        // mismatch disposes it, and a -1 or disposed handle creates a new one.
                        if (!m_rd.TextureSizeMatch(pLayer.rblsz, rbixd, rbixc))
                            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref pLayer.rblsz);
                        if (pLayer.rblsz == -1 || m_rd.IsTextureDisposed(pLayer.rblsz))
                            pLayer.rblsz = m_rd.CreateRenderTargetTexture(rbixd, rbixc);

                        m_rd.SetRenderTarget(0, ref pLayer.rblsz, false);
                        m_rd.Clear(pLayer.rbltf, 0.0f, 0);
                    }

                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[] { iNumOfPaletteSteps }));

                    m_rd.CurrentEffectSetTechnique(StringTable.Get(79863));

                    // The palette colors are pushed to the effect before the palette range values
                    // are set.
                    UpdatePaletteColorsInternal(pLayer.m_palette, false);

                    // Continuous = 1 .. Steps = 0
                    int continuous = 1;
                    // PaletteType.Gradient sends 0 to the effect and every other palette type
                    // sends 1.
                    if (pLayer.m_palette.m_type == PaletteType.Gradient)
                        continuous = 0;

                    m_rd.CurrentEffectSetValue(StringTable.Get(79849), continuous);
                    m_rd.CurrentEffectSetValue(StringTable.Get(79771), (float)pLayer.m_palette.m_dMinValue);
                    // The upper palette bound comes from the last rblhf entry, as in
                    // AddPersistentIntensity, so that list must not be empty.
                    m_rd.CurrentEffectSetValue(StringTable.Get(79796), (float)pLayer.m_palette.rblhf[pLayer.m_palette.rblhf.Count - 1].m_dMaxValue);

                    m_rd.CurrentEffectCommitChanges();
                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);

                    // When m_iRenderEngine is 9, the drawn quad is one pixel smaller in each
                    // direction, matching AddPersistentIntensity. For example, 800 by 600 becomes
                    // 799 by 599.
                    int myMargin = (m_iRenderEngine == 9) ? 1 : 0;
                    width = rbixd - myMargin;
                    height = rbixc - myMargin;

                    m_rd.DrawTexture(lastSourceTarget, 0, 0, width, height);

                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();

                    if (bAAAfter)
                    {
                        // Rebinds the target saved before decoding, so the blurred draw below goes
                        // to the original output rather than to rblsz.
                        m_rd.SetRenderTarget(0, ref tempSourceRenderTargetOut, true);
                    }
                    tempSourceRenderTargetOut = -1;
                }

                // Apply blur if set

                if (bAntiAliasing)
                {
                    // The blur step is one texel, given as 1 divided by the target size. For
                    // example, a width of 800 gives 0.00125.
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));
                    m_rd.CurrentEffectSetTechnique(StringTable.Get(79781));
                    m_rd.CurrentEffectSetValue(StringTable.Get(79784), 1.0f / rbixd);
                    m_rd.CurrentEffectSetValue(StringTable.Get(79699), 1.0f / rbixc);

                    m_rd.CurrentEffectCommitChanges();
                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);
                }

                int textureshowtemp = lastSourceTarget;
                if (bAAAfter)
                    textureshowtemp = ((PersistentSeriesRenderingIntensityLayer)layer).rblsz;

                // With decode and no anti-aliasing the image has already been drawn by the decode
                // pass, so drawing again is skipped.
                if (bAAAfter || !bUseDecode)
                {
                    int myMargin = (m_iRenderEngine == 9) ? 1 : 0;
                    width = rbixd - myMargin;
                    height = rbixc - myMargin;

                    m_rd.DrawTexture(textureshowtemp, 0, 0, width, height);
                }

                if (bAntiAliasing)
                {
                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();
                }

                // Set only when every step succeeded. The empty catch ends the method silently on
                // any exception and leaves this flag unchanged.
                layer.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Calls rblth on every persistent rendering layer when a view and its layer list exist.
        /// </summary>
        internal void ResetTextures()
        {
            if ((m_viewXY != null) && (m_viewXY.m_listPersistentRenderingLayers != null))
            {
                foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.m_listPersistentRenderingLayers)
                {
                    layer.rblth();
                }
            }
        }

        /// <summary>
        /// Rounds a marker size to a whole pixel, half away from zero, and carries the rounding
        /// error in the series for the next call. For example, 2.3 with carry 0 gives 2 and a carry
        /// of 0.3. The next 2.3 becomes 2.6, which gives 3 and a carry of -0.4, so the average size
        /// stays near 2.3.
        /// </summary>
        private float CorrectMarkerSizeNoVsync(PointLineSeriesBase series, float f)
        {
            float ff = (float)(f + series.m_fMarkerErrorSummary);
            if (ff >= 0)
                f = (int)(ff + 0.5f);
            else
                f = (int)(ff - 0.5f);
            series.m_fMarkerErrorSummary = ff - (int)f;
            return f;
        }

        /// <summary>
        /// Same rounding with error carry as the PointLineSeriesBase overload, using the carry
        /// stored in the stock series.
        /// </summary>
        private float CorrectMarkerSizeNoVsync(StockSeries series, float f)
        {
            float ff = (float)(f + series.m_fMarkerErrorSummary);
            if (ff >= 0)
                f = (int)(ff + 0.5f);
            else
                f = (int)(ff - 0.5f);
            series.m_fMarkerErrorSummary = ff - (int)f;
            return f;
        }

        /// <summary>
        /// Applies only to PointLineSeries and FreeformPointLineSeries whose points type is
        /// ErrorPoints. It builds one line list per shown direction and appends it to that series'
        /// list for the primary axis (nAxisIndex 0) or the secondary axis. Nothing is drawn here;
        /// DrawErrorBarsOneSeries draws the lists.
        /// </summary>
        private void DrawErrorBars(PointLineSeriesBase series, double from, double till, int nAxisIndex, double pixelsPerValue, int width, int pointStride)
        {
            // Draw error bar
            if (series is PointLineSeries || series is FreeformPointLineSeries)
            {
                PointLineSeries plSeries1 = series as PointLineSeries;
                FreeformPointLineSeries plSeries2 = series as FreeformPointLineSeries;
                bool errorpoints = false;
                ErrorBarSettings errorSettings = null;
                List<global::ElvaRo.RenderingEngine.DrawData> xErrorList = null;
                List<global::ElvaRo.RenderingEngine.DrawData> yErrorList = null;

                if (plSeries1 != null)
                {
                    errorpoints = plSeries1.m_pointsType == PointsType.ErrorPoints;
                    errorSettings = plSeries1.m_errorBarSettings;
                    xErrorList = nAxisIndex == 0 ? plSeries1.rbnib : plSeries1.rbnic;
                    yErrorList = nAxisIndex == 0 ? plSeries1.rbnid : plSeries1.rbnie;
                }
                else if (plSeries2 != null)
                {
                    errorpoints = plSeries2.m_pointsType == PointsType.ErrorPoints;
                    errorSettings = plSeries2.m_errorBarSettings;
                    xErrorList = nAxisIndex == 0 ? plSeries2.rbnib : plSeries2.rbnic;
                    yErrorList = nAxisIndex == 0 ? plSeries2.rbnid : plSeries2.rbnie;
                }

                if (errorSettings != null && errorpoints)
                {
                    // Draw error bars
                    if (errorSettings.m_bShowXError || errorSettings.m_bShowYError)
                    {
                        int endLength = errorSettings.m_iEndLength;

                        SeriesErrorPoint[] errorPoints = null;

                        // The two series types compute screen-space error points with different
                        // methods but the same arguments.
                        if (plSeries1 != null)
                            errorPoints = plSeries1.GetErrorDrawData(from, till, rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, nAxisIndex, pixelsPerValue, pointStride);
                        else
                            errorPoints = plSeries2.CalculateErrorPointCoords(from, till, rbixd, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, nAxisIndex, pixelsPerValue, pointStride);

                        int iErrorLen = 0;

                        if (errorPoints != null)
                            iErrorLen = errorPoints.Length;

                        if (errorSettings.m_bShowXError && iErrorLen > 0)
                        {
                            // Six points, used in pairs, per error point: the horizontal bar, then
                            // the vertical end caps at its left and right ends.
                            PointFloat[] points = new PointFloat[iErrorLen * 6];

                            float fHalfThickness = (float)errorSettings.m_iXThickness / 2;

                            for (int i = 0; i < iErrorLen; i++)
                            {
                                float x = (float)errorPoints[i].X;
                                float y = (float)errorPoints[i].Y;

                                // The bar is shortened by half the line thickness at each end, so
                                // its thick stroke ends at the caps instead of running past them.
                                points[i * 6].X = (float)(x - errorPoints[i].ErrorXMinus + fHalfThickness);
                                points[i * 6].Y = y;

                                points[i * 6 + 1].X = (float)(x + errorPoints[i].ErrorXPlus - fHalfThickness);
                                points[i * 6 + 1].Y = y;


                                points[i * 6 + 2].X = (float)(x - errorPoints[i].ErrorXMinus);
                                // endLength / 2 is integer division. For example, endLength 5
                                // gives an offset of 2, so the cap runs from y-2 to y+3.
                                points[i * 6 + 2].Y = y - (endLength / 2);

                                points[i * 6 + 3].X = (float)(x - errorPoints[i].ErrorXMinus);
                                points[i * 6 + 3].Y = points[i * 6 + 2].Y + endLength;


                                points[i * 6 + 4].X = (float)(x + errorPoints[i].ErrorXPlus);
                                points[i * 6 + 4].Y = points[i * 6 + 2].Y;

                                points[i * 6 + 5].X = (float)(x + errorPoints[i].ErrorXPlus);
                                points[i * 6 + 5].Y = points[i * 6 + 3].Y;

                            }

                            ColorRD colorX = errorSettings.m_colorX;
                            // A highlighted series blends the color 50 toward rbiwi when blinking
                            // and toward the simple highlight gradient otherwise. Blinking also
                            // increments rbixa.
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.m_bIsDrawnHighlighted = true;
                                    rbixa++;
                                    colorX = colorX.CalculateGradient(rbiwi, 50);
                                }
                                else
                                {
                                    series.m_bIsDrawnHighlighted = true;
                                    colorX = colorX.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                                }
                            }

                            xErrorList.Add(m_rd.MakeLineDrawData(points.ToRenderingType(), true, errorSettings.m_iXThickness, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, colorX.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false));
                        }

                        if (errorSettings.m_bShowYError && errorPoints != null && 0 < iErrorLen)
                        {
                            // The Y bar runs from y minus ErrorYPlus to y plus ErrorYMinus, with
                            // horizontal caps endLength wide at both ends.
                            PointFloat[] errorPointFloats = new PointFloat[iErrorLen * 6];

                            float fHalfThickness = (float)errorSettings.m_iYThickness / 2;
                            if (series.m_axisY.m_bReversed)
                                fHalfThickness = -fHalfThickness;

                            for (int i = 0; i < iErrorLen; i++)
                            {
                                float x = (float)errorPoints[i].X;
                                float y = (float)errorPoints[i].Y;

                                errorPointFloats[i * 6].X = x;
                                errorPointFloats[i * 6].Y = (float)(y - errorPoints[i].ErrorYPlus);

                                errorPointFloats[i * 6 + 1].X = x;
                                errorPointFloats[i * 6 + 1].Y = (float)(y + errorPoints[i].ErrorYMinus);


                                errorPointFloats[i * 6 + 2].X = x - (endLength / 2);
                                errorPointFloats[i * 6 + 2].Y = (float)(y - errorPoints[i].ErrorYPlus);

                                errorPointFloats[i * 6 + 3].X = errorPointFloats[i * 6 + 2].X + endLength;
                                errorPointFloats[i * 6 + 3].Y = (float)(y - errorPoints[i].ErrorYPlus);


                                errorPointFloats[i * 6 + 4].X = errorPointFloats[i * 6 + 2].X;
                                errorPointFloats[i * 6 + 4].Y = (float)(y + errorPoints[i].ErrorYMinus);

                                errorPointFloats[i * 6 + 5].X = errorPointFloats[i * 6 + 3].X;
                                errorPointFloats[i * 6 + 5].Y = (float)(y + errorPoints[i].ErrorYMinus);

                            }

                            ColorRD colorY = errorSettings.m_colorY;
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.m_bIsDrawnHighlighted = true;
                                    rbixa++;
                                    colorY = colorY.CalculateGradient(rbiwi, 50);
                                }
                                else
                                {
                                    series.m_bIsDrawnHighlighted = true;
                                    colorY = colorY.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                                }
                            }
                            else
                            {
                                // Only the Y branch clears m_bIsDrawnHighlighted when the series
                                // is not highlighted.
                                series.m_bIsDrawnHighlighted = false;
                            }

                            yErrorList.Add(m_rd.MakeLineDrawData(errorPointFloats.ToRenderingType(), true, errorSettings.m_iYThickness, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, colorY.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method only accepts POINT and LINE series!
        /// </summary>
        private void DrawErrorBarsOneSeries(PointLineSeriesBase series, int nAxisIndex, float f, bool isScrolling)
        {
            // Attaches the series to m_viewXY before its axes are checked. A series without an X
            // or Y axis is skipped.
            if (series != null)
            {
                series.SetNewParent(m_viewXY);
            }

            if (series.m_axisX == null || series.m_axisY == null)
                return;


            // Anti-aliasing is turned off while the error bars are drawn, and the previous state
            // is restored on every exit after this point.
            bool adjusted = m_rd.AntiAliasActive();

            m_rd.EnableAntiAlias(false);

            global::ElvaRo.RenderingEngine.DrawData texture = null;
            List<global::ElvaRo.RenderingEngine.DrawData> xErrorList = null;
            List<global::ElvaRo.RenderingEngine.DrawData> yErrorList = null;
            ErrorBarSettings errorSettings = null;

            // Selects the primary or secondary error lists and the error settings for the two
            // series types that carry error bars.
            if (series is PointLineSeries)
            {
                PointLineSeries plSeries = (PointLineSeries)series;
                xErrorList = nAxisIndex == 0 ? plSeries.rbnib : plSeries.rbnic;
                yErrorList = nAxisIndex == 0 ? plSeries.rbnid : plSeries.rbnie;
                errorSettings = plSeries.m_errorBarSettings;
            }
            else if (series is FreeformPointLineSeries)
            {
                FreeformPointLineSeries plSeries = (FreeformPointLineSeries)series;
                xErrorList = nAxisIndex == 0 ? plSeries.rbnib : plSeries.rbnic;
                yErrorList = nAxisIndex == 0 ? plSeries.rbnid : plSeries.rbnie;
                errorSettings = plSeries.m_errorBarSettings;
            }

            if (errorSettings == null)
            {
                m_rd.EnableAntiAlias(adjusted);
                return;
            }

            // Error texture
            if (errorSettings.m_bShowXError && xErrorList != null && 0 < xErrorList.Count)
            {
                // In scrolling mode, the primary axis shifts the combined data by f while it
                // scrolls. Otherwise the lists are combined with f, or with false when the axis
                // does not scroll.
                if (series.m_axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (isScrolling && nAxisIndex == 0)
                        texture = m_rd.ShiftDataX(xErrorList, f);
                    else
                        texture = m_rd.CombineDrawData(xErrorList, f, true);
                }
                else
                    texture = m_rd.CombineDrawData(xErrorList, false, true);

                if (texture != null)
                {
                    // The combined result is appended to the list it came from and then drawn. The
                    // same variable is reused for the Y bars below.
                    xErrorList.Add(texture);
                    m_rd.DrawWithDrawData(texture);
                }
            }

            if (errorSettings.m_bShowYError && yErrorList != null && 0 < yErrorList.Count)
            {
                if (series.m_axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (isScrolling && nAxisIndex == 0)
                        texture = m_rd.ShiftDataX(yErrorList, f);
                    else
                        texture = m_rd.CombineDrawData(yErrorList, f, true);
                }
                else
                    texture = m_rd.CombineDrawData(yErrorList, false, true);

                if (texture != null)
                {
                    yErrorList.Add(texture);
                    m_rd.DrawWithDrawData(texture);
                }
            }

            m_rd.EnableAntiAlias(adjusted);
        }

        /// <summary>
        /// Stock series whose m_bBehindLineSeries matches the argument are rendered as one group.
        /// The loop then draws only those on this X axis that have a Y axis, and at the end the
        /// clip rect is reset to the graph rect of the chosen range.
        /// </summary>
        private void DrawStockSeries(AxisX pAxisX, double minimum, double maximum, int axisIndex,
                          double pixelsPerValue, int width, bool bBehindLineSeries)
        {
            if (m_rd == null)
                return;

            int nNumSeries = m_viewXY.m_listStockStickSeries.Count;

            if (nNumSeries < 1)
            {
                return;
            }

            IList<StockSeries> renderList = new List<StockSeries>(nNumSeries);

            if (m_viewXY.m_bApplyZIndex)
            {
                // OrderBy is a stable sort, so series with equal m_iZIndex keep their list order.
                foreach (StockSeries seriesKeyValue in m_viewXY.m_listStockStickSeries.OrderBy(x => x.m_iZIndex))
                {
                    if (bBehindLineSeries == seriesKeyValue.m_bBehindLineSeries)
                    {
                        renderList.Add(seriesKeyValue);
                    }
                }
            }
            else
            {
                foreach (StockSeries seriesKeyValue in m_viewXY.m_listStockStickSeries)
                {
                    if (bBehindLineSeries == seriesKeyValue.m_bBehindLineSeries)
                    {
                        renderList.Add(seriesKeyValue);
                    }
                }
            }

            RenderStockSeries(renderList, width, pixelsPerValue, axisIndex, pAxisX, minimum, maximum);

            RectangleRD rectGraph;

            // axisIndex 0 uses the primary range rectangle of the axis, and any other value uses
            // the secondary one.
            if (axisIndex == 0)
                rectGraph = pAxisX.m_rectPrimaryRange;
            else
                rectGraph = pAxisX.m_rectSecondaryRange;

            bool xAxisReversed = pAxisX.HasScaleBreaksInRange(axisIndex);

            YAxesLayout layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;

            foreach (StockSeries series in renderList)
            {
                if (series.m_axisX == pAxisX && series.m_axisY != null)
                {
                    float segmentTop;
                    float segmentHeight;

                    series.m_axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);

                    RectangleRD rectDefault = rectGraph;
                    RectangleRD rect = rectGraph;

                    // With scale breaks on the primary range, the clip is narrowed to the draw
                    // rectangle of the visible range page, but only when m_iVisibleRangeIndex0 is
                    // a valid index.
                    if (axisIndex == 0 && xAxisReversed)
                    {
                        if (0 <= pAxisX.m_iVisibleRangeIndex0 && pAxisX.m_iVisibleRangeIndex0 < pAxisX.m_segments.ListVisibleRangePage0.Count)
                        {
                            RectangleRD rd = pAxisX.m_segments.ListVisibleRangePage0[pAxisX.m_iVisibleRangeIndex0].DrawRectangle;
                            rd.Intersect(rect);
                            rect = rd;
                        }
                    }

                    // With stacked or segmented Y layout and m_bLimitYToStackSegment set, the clip
                    // is further limited to the Y axis segment. That rectangle is also restored
                    // after drawing.
                    if (series.m_bLimitYToStackSegment && (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented))
                    {
                        rectDefault = new RectangleRD(rect.Left, segmentTop, rect.Width, segmentHeight);
                        rectDefault.Intersect(rect);
                        m_rd.SetClipRect(rectDefault);
                    }
                    else
                    {
                        m_rd.SetClipRect(rect);
                    }

                    if (series.m_aClipAreas != null)
                    {
                        // With clip areas set, the stencil is cleared and rebuilt from rbjem, then
                        // the series' clip areas are removed from it. The temporary clip data is
                        // disposed right after use.
                        m_rd.ClearStencil(rbjad, 0);
                        m_rd.DrawDataAsStencil(rbjem);

                        // create a temporary texture from the whole series with clear colored background
                        global::ElvaRo.RenderingEngine.DrawData clipTexture = CreateClipAreaData(series, minimum, maximum, segmentTop, segmentHeight);

                        // Begin rendering using seriesClipping into back buffer
                        m_rd.ClearDataFromStencil(clipTexture);
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clipTexture);
                    }
                    else
                        series.m_aClipAreasInternal = null;

                    DrawStockSeries(axisIndex, series, rect);

                    if (series.m_aClipAreas != null)
                    {
                        // Stencil testing is turned off after each clipped series, so it does not
                        // affect the next series or the event markers.
                        m_rd.DisableStencil();
                    }

                    m_rd.SetClipRect(rectDefault);

                    // Event markers are drawn under the series' restored clip rect, after the
                    // series itself.
                    RenderSeriesEventMarkers(minimum, maximum, series, axisIndex, width);
                }
            }
            m_rd.SetClipRect(rectGraph);
        }
    }
}

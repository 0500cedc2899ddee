/*
 * Renders the persistent intensity layers of the XY view with the rendering calls on m_rd, draws
 * error bars for point-line series, and draws stock stick series with their clipping.
 * ApplyPersistentIntensityLayerEffects blends the newest trace into a history texture and then
 * swaps that texture with the front texture. ApplyPersistentIntensityLayerInvertedYEffect later
 * decodes the front texture through the palette and can blur it. GetMaxPaletteSteps gives both
 * intensity effects the same step count. The error-bar methods first fill per-series shape lists;
 * LeasingPreRenderShapesForPointLineSeries then merges those lists and submits the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Members

        /// <summary>
        /// Folds the current frame of one persistent layer into its accumulated image. The last
        /// step of each path sets the m_textureBack slot through mcroq and restores the scissor to
        /// oapkl. Nothing runs unless m_rd exists, mcrle() returns true and oapet equals
        /// kerws.uesti.
        /// </summary>
        internal void ApplyPersistentIntensityLayerEffects(ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase renderLayer)
        {
            // This guard returns before any render state is touched, so a skipped call needs no
            // cleanup.
            if (m_rd == null || !m_rd.mcrle() || oapet != kerws.uesti)
                return;

            // Only intensity layers accumulate history. Any other layer type goes straight to the
            // common back-texture step at the end.
            if (renderLayer is PersistentSeriesRenderingIntensityLayer)
            {
                PersistentSeriesRenderingIntensityLayer renderLayerIntensity = (PersistentSeriesRenderingIntensityLayer)renderLayer;

                // These copies of oapci and oapch set the size of the full-surface draw below.
                // When oapfq equals 9, one is subtracted from each.
                int iWidth = oapci;
                int iHeight = oapch;

                // mcrjq is called here and again after the draw, but only when the layer's
                // m_bUseBeginSceneEndScene flag is set.
                if (renderLayerIntensity.m_bUseBeginSceneEndScene)
                    m_rd.mcrjq();

                // A non-negative history handle for which both mcrla and mcrpg return false is
                // passed by ref to tcwxo.hqdqd. The next check then decides whether a new texture
                // is needed.
                if (0 <= renderLayerIntensity.m_textureHistory && !m_rd.mcrla(renderLayerIntensity.m_textureHistory) && !m_rd.mcrpg(renderLayerIntensity.m_textureHistory, oapci, oapch))
                    global::tcwxo.hqdqd(this, ref renderLayerIntensity.m_textureHistory);

                // A negative handle, or one that mcrla reports on, is replaced with a new oapci by
                // oapch texture from mcrhb. From here on m_textureHistory is a non-negative value
                // returned by mcrhb or the earlier handle.
                if (renderLayerIntensity.m_textureHistory < 0 || m_rd.mcrla(renderLayerIntensity.m_textureHistory))
                    // Failed to handle history texture, create a new one.
                    renderLayerIntensity.m_textureHistory = m_rd.mcrhb(oapci, oapch);

                int iTemp;

                // The encode path sets shader parameters and wraps the draw in the
                // mcrhl/mcrhj/mcrhk calls. The other path only copies m_textureNew into the
                // target.
                if (renderLayerIntensity.m_bUseEncodeEffect)
                {
                    // This uses the largest step count over all intensity layers, not this layer's
                    // own count, so the effect key matches the one the decode pass builds.
                    int iMaxPaletteSteps = GetMaxPaletteSteps();

                    // Blend new stuff on top of old stuff in "history".
                    m_rd.mcrhq(m_rd.mcrlg(ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect, new int[] { iMaxPaletteSteps }));

                    // If mcrho() returns false, the method leaves early. The back-texture cleanup
                    // and scissor restore still run, but the front/history swap at the end is
                    // skipped.
                    if (!m_rd.mcrho())
                    {
                        if (!m_rd.mcrpy() && !m_rd.mcrpz() && 0 <= renderLayer.m_textureBack && oapfq == 9)
                            global::tcwxo.hqdqd(this, ref renderLayer.m_textureBack);

                        // This restores the scissor before the early return, the same as the
                        // normal exit at the end of the method.
                        m_rd.mcroc(oapkl);

                        return;
                    }

                    // The history texture goes into slot 0 by ref, and m_textureNew is then drawn
                    // into it before the blend parameters are set.
                    m_rd.mcroq(0, ref renderLayerIntensity.m_textureHistory, false);

                    if (renderLayerIntensity.m_bUseBeginSceneEndScene)
                        m_rd.mcrpa(false);

                    m_rd.mcrgi(renderLayer.m_textureNew, 0f, 0);

                    // These three parameters bind the current front texture, the new-palette
                    // buffer and a technique name. The strings come from tcxcn.pwimw lookups and
                    // are used as they stand.
                    m_rd.mcrhr(global::tcxcn.pwimw(20393), renderLayerIntensity.m_textureFront);
                    m_rd.mcrhr(global::tcxcn.pwimw(45095), renderLayerIntensity.m_bufPaletteNew);
                    m_rd.mcrhp(global::tcxcn.pwimw(45073));
                    // The history factor is narrowed from double to float for the effect
                    // parameter.
                    m_rd.mcrhy(global::tcxcn.pwimw(45183), (float)renderLayerIntensity.m_dHistoryIntensityFactor);

                    // Calculate intensity factor as:
                    // newIntensity = original newTraceIntensity / palette maximum
                    double palMax = renderLayerIntensity.m_palette.m_listStepsOrdered[renderLayerIntensity.m_palette.m_listStepsOrdered.Count - 1].m_dMaxValue; // Palette.
                    // palMax is the m_dMaxValue of the last ordered palette step. This needs
                    // m_listStepsOrdered to hold at least one step, or the index is -1.
                    double palMin = renderLayerIntensity.m_palette.m_dMinValue;
                    double dNewTraceIntensity = renderLayerIntensity.m_dNewTraceIntensity;
                    // Only when the palette has a non-zero span is the raw intensity divided by
                    // palMax; otherwise the raw value is kept. Example: intensity 50 with palMax
                    // 100 gives 0.5.
                    if (palMax - palMin != 0.0)
                        dNewTraceIntensity = renderLayerIntensity.m_dNewTraceIntensity / palMax;

                    // The result is clamped into 0..1. Example: intensity 150 with palMax 100
                    // gives 1.5, which becomes 1.0; a negative result becomes 0.0.
                    if (dNewTraceIntensity > 1.0)
                        dNewTraceIntensity = 1.0;
                    if (dNewTraceIntensity < 0.0)
                        dNewTraceIntensity = 0.0;
                    m_rd.mcrhy(global::tcxcn.pwimw(45148), (float)dNewTraceIntensity);

                    m_rd.mcrhl();
                    m_rd.mcrhj();
                    m_rd.mcrhk(0);
                }
                else
                {
                    // Don't encode trace, use as it is
                    m_rd.mcroq(0, ref renderLayerIntensity.m_textureHistory, false);

                    if (renderLayerIntensity.m_bUseBeginSceneEndScene)
                        m_rd.mcrpa(false);

                    m_rd.mcrgi(renderLayer.m_textureNew, 0f, 0);
                }

                // Render whole screen to same size texture (no loss of precision).
                if (oapfq == 9)
                    m_rd.mcrjb(renderLayer.m_textureFront, 0, 0, iWidth - 1, iHeight - 1);
                else
                    m_rd.mcrjb(renderLayer.m_textureFront, 0, 0, iWidth, iHeight);

                // These two calls close the effect opened by mcrhl/mcrhj/mcrhk, so they run only
                // on the encode path.
                if (renderLayerIntensity.m_bUseEncodeEffect)
                {
                    m_rd.mcrhn();
                    m_rd.mcrhm();
                }

                if (renderLayerIntensity.m_bUseBeginSceneEndScene)
                    m_rd.mcrjq();

                // Swaps the two handles, so the texture just written through slot 0 becomes
                // m_textureFront and the old front is reused as history on the next call. The two
                // textures take turns in this way on every call that reaches this point.
                iTemp = renderLayerIntensity.m_textureFront;

                renderLayerIntensity.m_textureFront = renderLayerIntensity.m_textureHistory;
                renderLayerIntensity.m_textureHistory = iTemp;
            }
            else
            {
                // NOP layer.

                if (oapfq == 9)
                    m_rd.mcrjq();
            }

            // Every path that reaches this point sets the layer's back texture in slot 0, whatever
            // the layer type.
            m_rd.mcroq(0, ref renderLayer.m_textureBack, false);

            // When oapfq equals 9 and both mcrpy and mcrpz return false, a non-negative back
            // handle is passed to tcwxo.hqdqd.
            if (oapfq == 9 && !m_rd.mcrpy() && !m_rd.mcrpz() && 0 <= renderLayer.m_textureBack)
                global::tcwxo.hqdqd(this, ref renderLayer.m_textureBack);

            m_rd.mcroc(oapkl);
        }

        /// <summary>
        /// Renders highlighted series over the full range of the given X axis. It splits them into
        /// high-low series and all others, because each group has its own pre-render and render
        /// routines.
        /// </summary>
        internal void ApplyIntensityHighlightLayerEffect(List<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase> listMarkers, ElvaRo.WinForms.Charting.Axes.AxisX xAxis)
        {
            // Returns without work when m_rd is missing, oapet is not kerws.uesti, or no X axis is
            // given.
            if (m_rd == null || oapet != kerws.uesti)
            {
                return;
            }

            if (xAxis == null)
            {
                return;
            }

            List<ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase> groupedHighlights = new List<HighLowSeriesBase>();
            List<ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase> otherHighlights = new List<PointLineSeriesBase>();
            // Each marker goes to exactly one list: HighLowSeriesBase instances go to the first,
            // everything else to the second.
            foreach (PointLineSeriesBase marker in listMarkers)
            {
                if (marker is ElvaRo.WinForms.Charting.SeriesXY.HighLowSeriesBase)
                {
                    groupedHighlights.Add((HighLowSeriesBase)marker);
                }
                else
                {
                    otherHighlights.Add(marker);
                }
            }

            // Both groups use axis index 1 and the axis minimum and maximum as the X range. An
            // empty group is skipped entirely.
            if (groupedHighlights.Count > 0)
            {
                LeasingPreRenderShapesForIntensityLayer(groupedHighlights, 1, xAxis.m_dMinimum, 0, xAxis.m_dMinimum, xAxis.m_dMaximum);
                RenderHighlightIntensityLayers(groupedHighlights, 0, xAxis, xAxis.m_dMinimum, xAxis.m_dMaximum, true, 1);
            }

            if (otherHighlights.Count > 0)
            {
                // Only the point-line group passes an inversion flag, read for axis index 0
                // through ctlmg.
                bool bInvertedAxis = xAxis.ctlmg(0);
                LeasingPreRenderShapesForPointLineSeries(otherHighlights, 1, xAxis.m_dMinimum, 0, xAxis.m_dMinimum, xAxis.m_dMaximum, bInvertedAxis);
                RenderIntensityLayers(otherHighlights, 0, xAxis, xAxis.m_dMinimum, xAxis.m_dMaximum, true, 1, -1);
            }
        }

        /// <summary>
        /// Returns the largest palette step count found on any intensity layer in the view. A
        /// missing palette or step list counts as 0, and the result is 0 if no such layer exists.
        /// Example: layers with 8 and 16 steps give 16.
        /// </summary>
        int GetMaxPaletteSteps()
        {
            int iMaxPaletteSteps = 0;
            foreach (ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase baseLayer in m_viewXY.m_listPersistentRenderingLayers)
            {
                if (baseLayer is PersistentSeriesRenderingIntensityLayer)
                {
                    PersistentSeriesRenderingIntensityLayer intensityLayer = (PersistentSeriesRenderingIntensityLayer)baseLayer;

                    int steps = 0;
                    if (intensityLayer.m_palette != null && intensityLayer.m_palette.m_listSteps != null)
                        steps = intensityLayer.m_palette.m_listSteps.Count;

                    if (steps > iMaxPaletteSteps)
                    {
                        iMaxPaletteSteps = steps;
                    }
                }
            }
            return iMaxPaletteSteps;
        }

        private void InvertTextureYCoordinates(ElvaRo.WinForms.Charting.Axes.AxisX xAxis)
        {
            // The step maximum is computed once, before the loop, so every matching layer gets the
            // same effect key.
            if (m_viewXY.m_listPersistentRenderingLayers != null)
            {
                int iMaxPaletteSteps = GetMaxPaletteSteps();
                foreach (ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase renderLayer in m_viewXY.m_listPersistentRenderingLayers)
                {
                    // The casts to object force a reference comparison, so only layers bound to
                    // this exact axis instance are processed.
                    if ((object)renderLayer.m_xAxis == (object)xAxis)
                    {
                        ApplyPersistentIntensityLayerInvertedYEffect(renderLayer, iMaxPaletteSteps);
                    }
                }
            }
        }

        /// <summary>
        /// Draws one layer's front texture onto the current target. It can first resolve an MSAA
        /// copy, decode the texture through the palette, and blur it. Any exception is swallowed,
        /// and m_bTexturePresentedOnBackbufferAtLeastOnce then stays unchanged.
        /// </summary>
        private void ApplyPersistentIntensityLayerInvertedYEffect(ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase renderLayerBase, int iMaxPaletteSteps)
        {
            try
            {
                int iWidth, iHeight;
                int iTexture;
                bool bUsingMSAA;

                // Blurring is chosen by the layer's own m_bAntiAliasing flag, for intensity and
                // non-intensity layers alike.
                bool bUsingAA = renderLayerBase.m_bAntiAliasing;
                bool bUsingPersistent = false;

                PersistentSeriesRenderingIntensityLayer renderLayer = null;

                if (renderLayerBase is PersistentSeriesRenderingIntensityLayer)
                {
                    renderLayer = (PersistentSeriesRenderingIntensityLayer)renderLayerBase;
                    // Decoding needs an intensity layer with m_bUseDecodeEffect set and a
                    // non-negative m_bufPaletteNew handle. Because of this, later uses of
                    // renderLayer run only when it is non-null.
                    bUsingPersistent = renderLayer.m_bUseDecodeEffect && 0 <= renderLayer.m_bufPaletteNew;
                }

                // These defaults are overwritten by the oapci/oapch sizes before any draw that
                // uses them.
                iWidth = renderLayerBase.m_iWidth;
                iHeight = renderLayerBase.m_iHeight;
                iTexture = renderLayerBase.m_textureFront;
                bUsingMSAA = false;
                // When oapbj is set and an MSAA texture exists, its contents are written to a
                // memory stream. The stream is then loaded into the front texture handle.
                if (oapbj && renderLayerBase.m_textureFrontMSAA != null)
                {
                    // Resolve to front texture if requesting to perform imaging of it.
                    bUsingMSAA = true;

                    using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                    {
                        // The stream is rewound after writing, because mcrqd reads it from the
                        // start.
                        renderLayerBase.m_textureFrontMSAA.ytknm(ms, global::tcwtv.owlta);
                        ms.Position = 0;
                        // Sysmem(MSAA) -> Video(Front)
                        m_rd.mcrqd(iTexture, ms);
                    }
                }

                // The non-short-circuit & gives the same result as && here, since both operands
                // are plain bools.
                bool bImageDecodingAndAA = bUsingPersistent & bUsingAA;

                int iTempDecodeOutputTexture = -1;

                // Decoding also needs a non-negative front handle. If either condition fails, the
                // whole decode block is skipped.
                if (bUsingPersistent && 0 <= iTexture)
                {
                    PersistentSeriesRenderingIntensityLayer renderLayerIntensity = (PersistentSeriesRenderingIntensityLayer)renderLayerBase;

                    // With blur enabled, the decode result must land in an intermediate texture,
                    // so the history texture is readied as the target. The value from mcrke is
                    // saved first so it can be put back.
                    if (bImageDecodingAndAA)
                    {
                        // Store decode result to history texture (AA requires two steps).
                        iTempDecodeOutputTexture = m_rd.mcrke();

                        // This is the same validate-or-recreate sequence used in
                        // ApplyPersistentIntensityLayerEffects. Here, though, the release runs
                        // whenever mcrpg fails, without the sign check.
                        if (!m_rd.mcrpg(renderLayerIntensity.m_textureHistory, oapci, oapch))
                        {
                            global::tcwxo.hqdqd(this, ref renderLayerIntensity.m_textureHistory);
                        }
                        if (renderLayerIntensity.m_textureHistory == -1 || m_rd.mcrla(renderLayerIntensity.m_textureHistory))
                        {
                            // Failed to initialise history texture, create a new one.
                            renderLayerIntensity.m_textureHistory = m_rd.mcrhb(oapci, oapch);
                        }

                        // The history texture is set in slot 0, and m_textureNew is drawn into it
                        // before the decode effect runs.
                        m_rd.mcroq(0, ref renderLayerIntensity.m_textureHistory, false);

                        m_rd.mcrgi(renderLayerIntensity.m_textureNew, 0f, 0);
                    }

                    // The effect is built with the shared maximum step count, so it matches the
                    // one the encode pass uses.
                    m_rd.mcrhq(m_rd.mcrlg(ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect, new int[] { iMaxPaletteSteps }));

                    m_rd.mcrhp(global::tcxcn.pwimw(45234));

                    // SetPalette runs before the parameters are set and the texture is drawn, so
                    // the decode can use this layer's palette.
                    SetPalette(renderLayerIntensity.m_palette, false);

                    // Gradient palettes select method 0 and every other palette type selects
                    // method 1. The choice is passed to the shader as a parameter.
                    int renderingMethod = 1;
                    if (renderLayerIntensity.m_palette.m_type == PaletteType.Gradient)
                        renderingMethod = 0;

                    m_rd.mcrhy(global::tcxcn.pwimw(45208), renderingMethod);
                    m_rd.mcrhy(global::tcxcn.pwimw(45198), (float)(renderLayerIntensity.m_palette.m_dMinValue));
                    // The palette range sent to the shader is m_dMinValue up to the m_dMaxValue of
                    // the last ordered step, the same upper bound the encode pass uses.
                    m_rd.mcrhy(global::tcxcn.pwimw(45311), (float)(renderLayerIntensity.m_palette.m_listStepsOrdered[renderLayerIntensity.m_palette.m_listStepsOrdered.Count - 1].m_dMaxValue));

                    m_rd.mcrhl();
                    m_rd.mcrhj();
                    m_rd.mcrhk(0);

                    // When oapfq equals 9 the draw area is one pixel smaller on each side.
                    // Example: oapci 800 draws to 799.
                    int iShareDivider = (oapfq == 9) ? 1 : 0;
                    iWidth = oapci - iShareDivider;
                    iHeight = oapch - iShareDivider;
                    m_rd.mcrjb(iTexture, 0, 0, iWidth, iHeight);

                    m_rd.mcrhn();
                    m_rd.mcrhm();

                    // After drawing into history, the saved value from mcrke goes back into slot
                    // 0, so the blur pass draws to the earlier destination.
                    if (bImageDecodingAndAA)
                    {
                        m_rd.mcroq(0, ref iTempDecodeOutputTexture, true);
                    }
                }

                // The blur effect is opened here and closed by the mcrhn/mcrhm calls further down.
                // Both steps depend on the same anti-aliasing flag.
                if (bUsingAA)
                {
                    // Anti aliasing.
                    m_rd.mcrhq(m_rd.mcrlg(ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect, null));
                    m_rd.mcrhp(global::tcxcn.pwimw(45292));
                    // The two parameters are the size of one texel. Example: oapci 800 gives
                    // 0.00125.
                    m_rd.mcrhy(global::tcxcn.pwimw(45275), 1f / oapci);
                    m_rd.mcrhy(global::tcxcn.pwimw(45270), 1f / oapch);

                    m_rd.mcrhl();
                    m_rd.mcrhj();
                    m_rd.mcrhk(0);
                }

                // Assume that resolve has been taken care of at this point.
                int iRenderTexture = iTexture;
                // With decode and blur together, the decoded image is in history, so that texture
                // is drawn instead of the front texture.
                if (bImageDecodingAndAA)
                    iRenderTexture = renderLayer.m_textureHistory;

                // Persistent decoding without blur already drew the texture in the decode block,
                // so it is not drawn a second time here.
                if (bImageDecodingAndAA || !bUsingPersistent)
                {
                    int iShareDivider = (oapfq == 9) ? 1 : 0;
                    iWidth = oapci - iShareDivider;
                    iHeight = oapch - iShareDivider;

                    m_rd.mcrjb(iRenderTexture, 0, 0, iWidth, iHeight);
                }

                if (renderLayerBase.m_bAntiAliasing)
                {
                    m_rd.mcrhn();
                    m_rd.mcrhm();
                }

                // This releases through the local copy of the handle, so the layer's
                // m_textureFront field itself is not rewritten by this call.
                if (bUsingMSAA)
                {
                    global::tcwxo.hqdqd(this, ref iTexture);
                }

                // The flag is set only when every step above completed without throwing.
                renderLayerBase.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Calls dpbdg on every persistent rendering layer. It does nothing when the view or its
        /// layer list is null.
        /// </summary>
        internal void DestroyStates()
        {
            if (m_viewXY != null)
            {
                if (m_viewXY.m_listPersistentRenderingLayers != null)
                {
                    foreach (ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase renderLayer in m_viewXY.m_listPersistentRenderingLayers)
                    {
                        renderLayer.dpbdg();
                    }
                }
            }
        }

        /// <summary>
        /// Rounds a Y offset to a whole value and carries the rounding error in the series, so
        /// small offsets are not lost over repeated calls. Example: 2.3 with error 0 gives 2 and
        /// leaves 0.3. The next 2.3 becomes 2.6, gives 3, and leaves -0.4.
        /// </summary>
        private float UpdateFilterOffsetY(ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase series, float floatValue)
        {
            float newValue = floatValue + series.m_offsetYFilterError;
            // Rounding is half away from zero: 0.5 is added for non-negative values and subtracted
            // for negative ones before truncation.
            if (newValue >= 0f)
                floatValue = (int)(newValue + 0.5f);
            else
                floatValue = (int)(newValue - 0.5f);
            series.m_offsetYFilterError = newValue - floatValue;
            return floatValue;
        }

        /// <summary>
        /// Does the same error-carrying rounding as the overload above, but stores the remainder in
        /// the StockSeries field.
        /// </summary>
        private float UpdateFilterOffsetY(StockSeries series, float floatValue)
        {
            float newValue = floatValue + series.m_offsetYFilterError;
            if (newValue >= 0f)
                floatValue = (int)(newValue + 0.5f);
            else
                floatValue = (int)(newValue - 0.5f);
            series.m_offsetYFilterError = newValue - floatValue;
            return floatValue;
        }

        /// <summary>
        /// Builds error-bar line shapes for the visible points of one point-line or freeform
        /// series. The horizontal and vertical shapes go into separate per-axis lists, which
        /// LeasingPreRenderShapesForPointLineSeries later merges and submits.
        /// </summary>
        private void PaintErrorBarsForPointLineSeriesShape(ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase series, double fMinXIndex, double fMaxXIndex, int axisIndex, double yMinimum, int maximumIndex, int minLowIndexStart)
        {
            // Other series types are ignored. Exactly one of the two casts below succeeds.
            if (series is PointLineSeries || series is FreeformPointLineSeries)
            {
                PointLineSeries plPointLineSeries = series as PointLineSeries;
                FreeformPointLineSeries ffPLSeries = series as FreeformPointLineSeries;

                bool isErrorPoints = false;
                Views.ViewXY.ErrorBarSettings errorBarSettings = null;
                List<tcwpc> drawShapesHorizontal = null;
                List<tcwpc> drawShapesVertical = null;

                if (plPointLineSeries != null)
                {
                    isErrorPoints = plPointLineSeries.m_pointsType == PointsType.ErrorPoints;
                    errorBarSettings = plPointLineSeries.m_errorBarSettings;
                    // Axis index 0 picks the nvjxl/nvjxn lists, and any other index picks
                    // nvjxm/nvjxo.
                    drawShapesHorizontal = (axisIndex == 0) ? (plPointLineSeries.nvjxl) : (plPointLineSeries.nvjxm); // base 0 drawShapes / base 1 drawShapes .
                    drawShapesVertical = (axisIndex == 0) ? (plPointLineSeries.nvjxn) : (plPointLineSeries.nvjxo); // base 0 drawShapes2 / base 1 drawShapes2.
                }
                else if (ffPLSeries != null)
                {
                    isErrorPoints = ffPLSeries.m_pointsType == PointsType.ErrorPoints;
                    errorBarSettings = ffPLSeries.m_errorBarSettings;
                    drawShapesHorizontal = (axisIndex == 0) ? (ffPLSeries.nvjxl) : (ffPLSeries.nvjxm); // base 0 drawShapes / base 1 drawShapes .
                    drawShapesVertical = (axisIndex == 0) ? (ffPLSeries.nvjxn) : (ffPLSeries.nvjxo); // base 0 drawShapes2 / base 1 drawShapes2.
                }

                // Bars are built only when settings exist and the points type is ErrorPoints. They
                // also need at least one of the X or Y flags to be set.
                if ((errorBarSettings != null) & isErrorPoints)
                {
                    if (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError)
                    {
                        // Both the X and Y bars use this one m_iEndLength value for their end
                        // caps.
                        int iXErrorEndLengthX = errorBarSettings.m_iEndLength;
                        SeriesErrorPoint[] spsFirstVisiblePoint = null;
                        if (plPointLineSeries != null)
                        {
                            spsFirstVisiblePoint = plPointLineSeries.lvudd(fMinXIndex, fMaxXIndex, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight,
                                axisIndex, yMinimum, minLowIndexStart);
                        }
                        else
                        {
                            spsFirstVisiblePoint = ffPLSeries.lvudd(fMinXIndex, fMaxXIndex, oapci, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight,
                                axisIndex, yMinimum, minLowIndexStart);
                        }

                        // A null result from lvudd gives a count of 0, which skips both bar kinds.
                        int count = 0;
                        if (spsFirstVisiblePoint != null)
                        {
                            count = spsFirstVisiblePoint.Length;
                        }

                        if (errorBarSettings.m_bShowXError && (count > 0))
                        {
                            // Each visible point gets six positions, laid out as three pairs: the
                            // main span and two end caps.
                            PointFloat[] fpPositions = new PointFloat[count * 6]; // For all parts.
                            // The span is pulled inward by half the line thickness at both ends.
                            // Example: X 100, errors 10 and 10, thickness 4 gives a span from 92
                            // to 108, with caps at 90 and 110.
                            float fLineThickness = errorBarSettings.m_iXThickness / 2f;

                            for (int i = 0; i < count; i++)
                            {
                                float fX = (float)spsFirstVisiblePoint[i].X;
                                float fY = (float)spsFirstVisiblePoint[i].Y;

                                fpPositions[i * 6].X = (float)(fX - spsFirstVisiblePoint[i].ErrorXMinus + fLineThickness);
                                fpPositions[i * 6].Y = fY;
                                fpPositions[i * 6 + 1].X = (float)(fX + spsFirstVisiblePoint[i].ErrorXPlus - fLineThickness);
                                fpPositions[i * 6 + 1].Y = fY;

                                fpPositions[i * 6 + 2].X = (float)(fX - spsFirstVisiblePoint[i].ErrorXMinus);
                                // Integer division halves the cap length. Example: length 5 puts
                                // the cap from fY-2 to fY+3.
                                fpPositions[i * 6 + 2].Y = fY - iXErrorEndLengthX / 2;
                                fpPositions[i * 6 + 3].X = (float)(fX - spsFirstVisiblePoint[i].ErrorXMinus);
                                fpPositions[i * 6 + 3].Y = fpPositions[i * 6 + 2].Y + iXErrorEndLengthX;

                                fpPositions[i * 6 + 4].X = (float)(fX + spsFirstVisiblePoint[i].ErrorXPlus);
                                fpPositions[i * 6 + 4].Y = fpPositions[i * 6 + 2].Y;
                                fpPositions[i * 6 + 5].X = (float)(fX + spsFirstVisiblePoint[i].ErrorXPlus);
                                fpPositions[i * 6 + 5].Y = fpPositions[i * 6 + 3].Y;
                            }

                            ColorRD barColor = errorBarSettings.m_colorBar;
                            // While highlighted, the bar colour is passed through vhurk with 50.
                            // Blink mode uses oapbn and increments oapcf; other modes use the
                            // simple highlight gradient colour.
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.nvjfa = true;
                                    oapcf++;
                                    barColor = errorBarSettings.m_colorBar.vhurk(oapbn, 50d);
                                }
                                else
                                {
                                    series.nvjfa = true;
                                    barColor = errorBarSettings.m_colorBar.vhurk(global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50d);
                                }
                            }

                            // All points of the series become a single shape from mcrmc, which is
                            // appended to the horizontal list for this axis index.
                            drawShapesHorizontal.Add(this.m_rd.mcrmc(fpPositions, true, (float)errorBarSettings.m_iXThickness, global::tcwte.lxdup, 1, global::tcwtf.qufjx,
                                barColor.vhurj(), global::tcwti.fjdcd, false, false));
                        }

                        if (errorBarSettings.m_bShowYError && (spsFirstVisiblePoint != null) && (0 < count))
                        {
                            PointFloat[] fpPositions = new PointFloat[count * 6]; // For all parts.
                            // fLineThickness is computed and negated for a reversed Y axis, but
                            // the vertical positions below do not read it.
                            float fLineThickness = errorBarSettings.m_iYThickness / 2f;

                            if (series.m_axisY.m_bReversed)
                                fLineThickness = -fLineThickness;

                            // Each vertical span runs from fY minus ErrorYPlus to fY plus
                            // ErrorYMinus, with horizontal caps at both ends.
                            for (int i = 0; i < count; i++)
                            {
                                float fX = (float)spsFirstVisiblePoint[i].X;
                                float fY = (float)spsFirstVisiblePoint[i].Y;

                                fpPositions[i * 6].X = fX;
                                fpPositions[i * 6].Y = (float)(fY - spsFirstVisiblePoint[i].ErrorYPlus);
                                fpPositions[i * 6 + 1].X = fX;
                                fpPositions[i * 6 + 1].Y = (float)(fY + spsFirstVisiblePoint[i].ErrorYMinus);

                                fpPositions[i * 6 + 2].X = fX - iXErrorEndLengthX / 2;
                                fpPositions[i * 6 + 2].Y = (float)(fY - spsFirstVisiblePoint[i].ErrorYPlus);
                                fpPositions[i * 6 + 3].X = fpPositions[i * 6 + 2].X + iXErrorEndLengthX;
                                fpPositions[i * 6 + 3].Y = (float)(fY - spsFirstVisiblePoint[i].ErrorYPlus);

                                fpPositions[i * 6 + 4].X = fpPositions[i * 6 + 2].X;
                                fpPositions[i * 6 + 4].Y = (float)(fY + spsFirstVisiblePoint[i].ErrorYMinus);
                                fpPositions[i * 6 + 5].X = fpPositions[i * 6 + 3].X;
                                fpPositions[i * 6 + 5].Y = (float)(fY + spsFirstVisiblePoint[i].ErrorYMinus);
                            }

                            // Vertical bars start from m_colorBar2 rather than m_colorBar, with
                            // the same highlight blending.
                            ColorRD barColor = errorBarSettings.m_colorBar2;
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.nvjfa = true;
                                    oapcf++;
                                    barColor = barColor.vhurk(oapbn, 50d);
                                }
                                else
                                {
                                    series.nvjfa = true;
                                    barColor = barColor.vhurk(global::tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient), 50d);
                                }
                            }
                            else
                            {
                                // Only this vertical branch clears nvjfa when the series is not
                                // highlighted.
                                series.nvjfa = false;
                            }

                            drawShapesVertical.Add(this.m_rd.mcrmc(fpPositions, true, (float)errorBarSettings.m_iYThickness, global::tcwte.lxdup, 1, global::tcwtf.qufjx,
                                barColor.vhurj(), global::tcwti.fjdcd, false, false));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the error-bar shapes collected for one series and axis index into one shape, then
        /// appends it to the same list and passes it to mcrje. Depth state is saved and turned off
        /// for the duration, then turned back on if it was on before.
        /// </summary>
        private void LeasingPreRenderShapesForPointLineSeries(ElvaRo.WinForms.Charting.SeriesXY.PointLineSeriesBase series, int axisIndex, float halfThickness, bool inverted)
        {
            // ysrit receives the view before the axis check, so this call runs even for series
            // that are then skipped.
            if (series != null)
                series.ysrit(m_viewXY);

            if (series.m_xAxis == null || series.m_axisY == null)
            {
                return;
            }

            // Every return after this point restores the saved depth setting, but only by turning
            // it back on when it was on.
            bool backupDepthBufferValue = m_rd.mcrfy();
            m_rd.mcrjl(false);

            tcwpc shape = null;
            List<tcwpc> drawShapesHorizontal = null;
            List<tcwpc> drawShapesVertical = null;
            Views.ViewXY.ErrorBarSettings errorBarSettings = null;

            if (series is PointLineSeries)
            {
                PointLineSeries plPointLineSeries = series as PointLineSeries;

                drawShapesHorizontal = (axisIndex == 0) ? (plPointLineSeries.nvjxl) : (plPointLineSeries.nvjxm);
                drawShapesVertical = (axisIndex == 0) ? (plPointLineSeries.nvjxn) : (plPointLineSeries.nvjxo);
                errorBarSettings = plPointLineSeries.m_errorBarSettings;
            }
            else if (series is FreeformPointLineSeries)
            {
                FreeformPointLineSeries ffPLSeries = series as FreeformPointLineSeries;

                drawShapesHorizontal = (axisIndex == 0) ? (ffPLSeries.nvjxl) : (ffPLSeries.nvjxm);
                drawShapesVertical = (axisIndex == 0) ? (ffPLSeries.nvjxn) : (ffPLSeries.nvjxo);
                errorBarSettings = ffPLSeries.m_errorBarSettings;
            }

            // Series without error-bar settings exit here, with the depth setting restored.
            if (errorBarSettings == null)
            {
                if (backupDepthBufferValue)
                    m_rd.mcrjl(true);
                return;
            }

            if (errorBarSettings.m_bShowXError)
            {
                // An empty or missing list produces no shape, so nothing is submitted for that
                // direction.
                if (drawShapesHorizontal != null && 0 < drawShapesHorizontal.Count)
                {
                    // Sync with background of axis.
                    if (series.m_xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        // In scrolling mode, the merge uses halfThickness. Axis index 0 on an
                        // inverted axis uses mcroy, and all other scrolling cases use mcrgn.
                        if (inverted && axisIndex == 0)
                        {
                            shape = m_rd.mcroy(drawShapesHorizontal, halfThickness);
                        }
                        else
                        {
                            shape = m_rd.mcrgn(drawShapesHorizontal, halfThickness, true);
                        }
                    }
                    else
                    {
                        // In non-scrolling mode, mcrgn is called with false instead of the half
                        // thickness.
                        shape = m_rd.mcrgn(drawShapesHorizontal, false, true);
                    }

                    // The merged shape is appended to the list it was built from, so later readers
                    // of that list see it after the source shapes.
                    if (shape != null)
                    {
                        drawShapesHorizontal.Add(shape);
                        m_rd.mcrje(shape);
                    }
                }
            }
            if (errorBarSettings.m_bShowYError)
            {
                if (drawShapesVertical != null && 0 < drawShapesVertical.Count)
                {
                    // Sync with background of axis.
                    if (series.m_xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                    {
                        if (inverted && axisIndex == 0)
                        {
                            shape = m_rd.mcroy(drawShapesVertical, halfThickness);
                        }
                        else
                        {
                            shape = m_rd.mcrgn(drawShapesVertical, halfThickness, true);
                        }
                    }
                    else
                    {
                        shape = m_rd.mcrgn(drawShapesVertical, false, true);
                    }

                    if (shape != null)
                    {
                        drawShapesVertical.Add(shape);
                        m_rd.mcrje(shape);
                    }
                }
            }
            // This is the normal exit, mirroring the early return above.
            if (backupDepthBufferValue)
                m_rd.mcrjl(true);
        }

        /// <summary>
        /// Paints the stock stick series attached to one X axis, one call for one of the two
        /// layering passes. For each series it sets a scissor, draws the series shape and its 2D
        /// effects, and then adds the error markers.
        /// </summary>
        private void PaintErrorMarkersForStockStickSeries(ElvaRo.WinForms.Charting.Axes.AxisX xAxis, double fMinXIndex, double fMaxXIndex, int minimumIndex, double yMinimum, int minLowIndexStart, bool bInFrontOfLinearTypes)
        {
            if (m_rd == null)
                return;

            // Returns early when the view has no stock stick series.
            int frontCount = m_viewXY.m_listStockStickSeries.Count;
            if (frontCount < 1)
                return;

            IList<StockSeries> seriesToPaint = new List<StockSeries>(frontCount);
            foreach (StockSeries series in m_viewXY.m_listStockStickSeries)
            {
                // A series is kept when its m_bBehindLineSeries value equals
                // bInFrontOfLinearTypes, so each series falls into exactly one of the two passes.
                if (bInFrontOfLinearTypes == series.m_bBehindLineSeries)
                {
                    // Paint this series.
                    seriesToPaint.Add(series);
                }
            }

            // Shapes for the selected series are pre-rendered before any scissor is applied.
            PreRenderLinearShapesFromPointLineSeries(seriesToPaint, minLowIndexStart, yMinimum, minimumIndex, xAxis, fMinXIndex, fMaxXIndex);

            RectangleRD rdStackBounds;
            // Index 0 uses the nvktx bounds and any other index uses nvkty. The chosen bounds are
            // restored after the loop.
            if (minimumIndex == 0)
                rdStackBounds = xAxis.nvktx;
            else
                rdStackBounds = xAxis.nvkty;
            bool bAxisInverted = xAxis.ctlmg(minimumIndex);

            // Layered is used when the view has no axis layout object.
            YAxesLayout yLayoutY = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
                yLayoutY = m_viewXY.m_axisLayout.m_YAxesLayout;

            foreach (StockSeries series in seriesToPaint)
            {
                // Series on another X axis, or with no Y axis, are skipped inside the loop.
                if (((object)series.m_xAxis == (object)xAxis) && (series.m_axisY != null))
                {
                    float stackSegmentTop, stackSegmentHeight;
                    // The segment top and height are read for every series, even when the segment
                    // scissor is not used.
                    series.m_axisY.GetGraphSegmentTopAndHeight(out stackSegmentTop, out stackSegmentHeight);

                    RectangleRD rdGraphBounds = rdStackBounds;

                    RectangleRD rdClipRect = rdStackBounds;

                    // On axis index 0 with an inverted axis, the clip is the primary Y axis clip
                    // combined with the stack bounds through jowis. This applies only when the
                    // primary index is within m_listYAxisClips.
                    if (minimumIndex == 0 && bAxisInverted && 0 <= xAxis.m_iPrimaryYAxis && xAxis.m_iPrimaryYAxis < xAxis.m_parent.m_listYAxisClips.Count)
                    {
                        RectangleRD rdClip = xAxis.m_parent.m_listYAxisClips[xAxis.m_iPrimaryYAxis].rdmaxClip;

                        // Apply Y clip.
                        rdClip.jowis(rdClipRect);

                        rdClipRect = rdClip;
                    }

                    // The scissor is limited to the Y axis segment only when the series asks for
                    // it and the layout is Stacked or Segmented. Example: segment top 120 and
                    // height 80 give a rectangle from Y 120 to 200 across the clip width, trimmed
                    // by jowis.
                    if (series.m_bLimitYToStackSegment && ((yLayoutY == YAxesLayout.Stacked) || (yLayoutY == YAxesLayout.Segmented)))
                    {
                        // Y-Scissor on Segmented layout
                        rdGraphBounds = new RectangleRD(rdClipRect.Left, stackSegmentTop, rdClipRect.Width, stackSegmentHeight);

                        rdGraphBounds.jowis(rdClipRect);

                        // Apply Scissor Rectangle (clip).
                        m_rd.mcroc(rdGraphBounds);
                    }
                    else
                    {
                        // Apply Scissor Rectangle (clip).
                        m_rd.mcroc(rdClipRect);
                    }

                    // The shape path runs only when nvkdy is set. Otherwise nvkdz is reset to
                    // null.
                    if (series.nvkdy != null)
                    {
                        m_rd.mcrgk(oapeu, 0);
                        m_rd.mcrim(oapjc);

                        // The shape built for this frame is drawn with mcrgj and then handed to
                        // tcwpc.fdmrp straight away, so it is not kept past this call.
                        tcwpc shape = BuildStockSeriesShape(series, fMinXIndex, fMaxXIndex, stackSegmentTop, stackSegmentHeight);
                        m_rd.mcrgj(shape);
                        tcwpc.fdmrp(shape);
                    }
                    else
                        series.nvkdz = null;

                    // Effects are clipped with rdClipRect, not the segment rectangle.
                    Paint2DShapeFXsForStockStickSeries(minimumIndex, series, rdClipRect);

                    // mcrid pairs with the earlier mcrim, so it runs under the same nvkdy
                    // condition. Afterwards the scissor is set to the graph bounds again and the
                    // error markers are drawn for this series.
                    if (series.nvkdy != null)
                    {
                        m_rd.mcrid();
                    }

                    // Restore scissor.
                    m_rd.mcroc(rdGraphBounds);

                    // Paint error bars for series that have errors in Y and/or X.
                    PaintErrorMarkersForStockStickSeriesShape(fMinXIndex, fMaxXIndex, series, minimumIndex, minLowIndexStart);
                }
            }

            // Restore previous bounds .
            m_rd.mcroc(rdStackBounds);
        }
        #endregion Members

    }
}

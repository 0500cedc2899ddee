/*
 * Issues the rendering calls on m_rd for a chart's persistent series layers, for point-line series
 * split by type, for error bars and for stock series. Every method reads shared chart state: the
 * size mturc by mturb, the mode value mtuuy (9 makes drawn regions one pixel smaller in each
 * dimension), and the layer list m_viewXY.mtxxp. Each effect pass uses the same call order:
 * mudvj(mudvl(...)), mudvq with a name, mudvr parameters, mudvs, mudvm, mudvo(0), the mtqhs draw,
 * then mudvp and mudvn. Intensity layers keep two texture handles, mtqro and mtxvl, which mtvrr
 * swaps after each draw so that one call's output becomes the next call's input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods (Internal)

        /// <summary>
        /// Draws one persistent layer. For an intensity layer it draws mtqro into mtxvl, optionally
        /// through the intensity effect, and then swaps the two handles. Every layer then ends with
        /// mtrqk on mtqgd and a mttdv(mtuzu) call.
        /// </summary>
        internal void mtvrr(PersistentSeriesRenderingLayerBase layer)
        {
            // The method exits without any call on m_rd when m_rd is null, when muduv() returns
            // false, or when mtuub differs from wjugk.mtvzj. In those cases the closing
            // mttdv(mtuzu) is skipped too.
            if (m_rd == null)
            {
                return;
            }

            if (!m_rd.muduv())
            {
                return;
            }

            if (mtuub != wjugk.mtvzj)
            {
                return;
            }

            if (layer is PersistentSeriesRenderingIntensityLayer)
            {
                var intensityLayer = (PersistentSeriesRenderingIntensityLayer)(object)layer;
                // width and height are taken here and used only by the mtqhs draw below. The
                // handle checks read mturc and mturb directly.
                int width = mturc, height = mturb;
                if (intensityLayer.m_bUseBeginSceneEndScene)
                {
                    m_rd.mudyf();
                }
                // A negative mtxvl means the layer has no second handle. An existing handle that
                // fails both mtrqc and muefx at the current size is passed by ref to jjkrh.mttkn.
                if (intensityLayer.mtxvl >= 0)
                {
                    if (!m_rd.mtrqc(intensityLayer.mtxvl))
                    {
                        if (!m_rd.muefx(intensityLayer.mtxvl, mturc, mturb))
                        {
                            jjkrh.mttkn(this, ref intensityLayer.mtxvl);
                        }
                    }
                }
                // A new handle sized mturc by mturb is taken from mudyl when mtxvl is negative or
                // mtrqc reports true for it. After this step mtxvl holds the handle that the pass
                // below uses as its target.
                if (intensityLayer.mtxvl < 0 || m_rd.mtrqc(intensityLayer.mtxvl))
                {
                    intensityLayer.mtxvl = m_rd.mudyl(mturc, mturb);
                }

                if (intensityLayer.m_bUseEncodeEffect)
                {
                    // The effect gets the largest palette step count over all intensity layers,
                    // not just this layer's count. For example, palettes of 4 and 7 steps give 7.
                    int steps = mtvrt();
                    m_rd.mudvj(m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect, new int[] { steps }));

                    // When muebe() is false, the method only runs the mtqgd handling (in mode 9),
                    // calls mttdv(mtuzu) and returns. No draw takes place and the handles are not
                    // swapped.
                    if (!m_rd.muebe())
                    {
                        if (!m_rd.muefr() && !m_rd.muefs())
                        {
                            if (0 <= layer.mtqgd)
                            {
                                if (mtuuy == 9)
                                {
                                    jjkrh.mttkn(this, ref layer.mtqgd);
                                }
                            }
                        }
                        m_rd.mttdv(mtuzu);
                        return;
                    }

                    m_rd.mtrqk(0, ref intensityLayer.mtxvl, false);
                    if (intensityLayer.m_bUseBeginSceneEndScene)
                    {
                        m_rd.mudye(false);
                    }
                    m_rd.mtsre(layer.mtxwa, 0f, 0);

                    // mtqro is the source texture under the name "External shader" and mtxvk is
                    // the auxiliary texture.
                    m_rd.mtqgz("External shader", intensityLayer.mtqro);
                    m_rd.mtqgz("Aux", intensityLayer.mtxvk);

                    m_rd.mudvq("UseHistory");
                    m_rd.mudvr("HistoryIntensity", (float)intensityLayer.m_dHistoryIntensityFactor);

                    // mtxec must hold at least one entry; an empty list fails on the index.
                    double lastIntensity = intensityLayer.m_palette.mtxec[intensityLayer.m_palette.mtxec.Count - 1].m_dMaxValue;
                    double minIntensity = intensityLayer.m_palette.m_dMinValue;
                    double intensityRatio = intensityLayer.m_dNewTraceIntensity;
                    // The ratio is m_dNewTraceIntensity divided by the last step's m_dMaxValue,
                    // for example 30 / 100 = 0.3. When that maximum equals m_dMinValue, the raw
                    // m_dNewTraceIntensity is used instead, so 30 is later clamped to 1.
                    if (lastIntensity - minIntensity != 0)
                    {
                        intensityRatio = intensityLayer.m_dNewTraceIntensity / lastIntensity;
                    }
                    // Clamping keeps IntensityFactor within 0 to 1; for example -0.2 becomes 0 and
                    // 1.5 becomes 1.
                    if (intensityRatio > 1)
                    {
                        intensityRatio = 1;
                    }
                    if (intensityRatio < 0)
                    {
                        intensityRatio = 0;
                    }

                    m_rd.mudvr("IntensityFactor", (float)intensityRatio);

                    // These three calls open the effect pass. The mtqhs draw below runs inside it,
                    // and mudvp/mudvn close it.
                    m_rd.mudvs();
                    m_rd.mudvm();
                    m_rd.mudvo(0);
                }
                else
                {
                    m_rd.mtrqk(0, ref intensityLayer.mtxvl, false);
                    if (intensityLayer.m_bUseBeginSceneEndScene)
                    {
                        m_rd.mudye(false);
                    }
                    m_rd.mtsre(layer.mtxwa, 0f, 0);
                }
                // In mode 9 the last two mtqhs arguments are one less, for example 799 and 599 for
                // an 800 by 600 chart instead of 800 and 600.
                if (mtuuy == 9)
                {
                    m_rd.mtqhs(layer.mtqro, 0, 0, width - 1, height - 1);
                }
                else
                {
                    m_rd.mtqhs(layer.mtqro, 0, 0, width, height);
                }
                // The pass is closed only when it was opened above, so mudvp/mudvn stay paired
                // with mudvs/mudvm/mudvo.
                if (intensityLayer.m_bUseEncodeEffect)
                {
                    m_rd.mudvp();
                    m_rd.mudvn();
                }

                if (intensityLayer.m_bUseBeginSceneEndScene)
                {
                    m_rd.mudyf();
                }
                // After the swap, mtqro holds the texture just drawn and mtxvl holds the previous
                // source, which becomes the next call's target.
                int texture = intensityLayer.mtqro;
                intensityLayer.mtqro = intensityLayer.mtxvl;
                intensityLayer.mtxvl = texture;
            }
            else
            {
                // Non-intensity layers draw nothing here; in mode 9 only mudyf is called before
                // the shared tail.
                if (mtuuy == 9)
                {
                    m_rd.mudyf();
                }
            }

            // This tail runs for every layer type unless the encode path returned early. In mode
            // 9, when both muefr and muefs are false, a non-negative mtqgd is also passed to
            // jjkrh.mttkn.
            m_rd.mtrqk(0, ref layer.mtqgd, false);
            if (mtuuy == 9)
            {
                if (!m_rd.muefr() && !m_rd.muefs())
                {
                    if (0 <= layer.mtqgd)
                    {
                        jjkrh.mttkn(this, ref layer.mtqgd);
                    }
                }
            }
            m_rd.mttdv(mtuzu);
        }
                
        /// <summary>
        /// Splits seriesList by type and sends each non-empty group through a pair of calls over
        /// the full axisX.m_dMinimum to m_dMaximum range. It does nothing when m_rd or axisX is
        /// null or when mtuub differs from wjugk.mtvzj.
        /// </summary>
        internal void mtvrs(List<PointLineSeriesBase> seriesList, ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX)
        {
            if (m_rd == null)
            {
                return;
            }

            if (mtuub != wjugk.mtvzj)
            {
                return;
            }

            if (axisX == null)
            {
                return;
            }

            #region Optimize highlights
            // Each series goes to exactly one list and keeps its original relative order.
            // HighLowSeriesBase instances go to foundHighlights and all others to notHighlights.
            var foundHighlights = new List<HighLowSeriesBase>();
            var notHighlights = new List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase st in seriesList)
            {
                if (st is HighLowSeriesBase)
                {
                    foundHighlights.Add((HighLowSeriesBase)st);
                }
                else
                {
                    notHighlights.Add(st);
                }
            }

            if (foundHighlights.Count > 0)
            {
                mtvrg(foundHighlights, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum);
                mtvrm(foundHighlights, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1);
            }

            // Only this group uses axisX.mudds(0), whose result is passed to mtvrd as its last
            // argument.
            if (notHighlights.Count > 0)
            {
                bool tempLeft = axisX.mudds(0);
                mtvrd(notHighlights, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum, tempLeft);
                mtvri(notHighlights, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1, -1);
            }
            #endregion
        }
        /// <summary>
        /// Returns the largest m_listSteps count over the intensity layers in m_viewXY.mtxxp. It
        /// returns 0 when there are no such layers, and a layer whose palette or step list is null
        /// counts as 0. It expects m_viewXY and mtxxp to be non-null.
        /// </summary>
        private int mtvrt()
        {
            int max = 0;
            foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.mtxxp)
            {
                if (layer is PersistentSeriesRenderingIntensityLayer)
                {
                    var ps = (PersistentSeriesRenderingIntensityLayer)(object)layer;
                    int count = 0;
                    if (ps.m_palette != null && ps.m_palette.m_listSteps != null)
                    {
                        count = ps.m_palette.m_listSteps.Count;
                    }
                    if (count > max)
                    {
                        max = count;
                    }
                }
            }
            return max;
        }
        /// <summary>
        /// Presents every layer in m_viewXY.mtxxp whose mtwmv equals axisX. A null layer list is
        /// skipped.
        /// </summary>
        private void mtvru(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX)
        {
            if (m_viewXY.mtxxp != null)
            {
                // The step count is computed once over all layers, so every layer on this axis is
                // presented with the same value.
                int paletteLimit = mtvrt();
                foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.mtxxp)
                {
                    if (layer.mtwmv == axisX)
                    {
                        mtvrv(layer, paletteLimit);
                    }
                }
            }
        }
        /// <summary>
        /// Presents one layer's texture mtqro. It applies the decode effect, a blur effect, both or
        /// neither, depending on the layer flags, and finally sets
        /// m_bTexturePresentedOnBackbufferAtLeastOnce.
        /// </summary>
        private void mtvrv(PersistentSeriesRenderingLayerBase renderLayer, int paletteStepCount)
        {
            // Any exception is swallowed. A failure before the last line leaves
            // m_bTexturePresentedOnBackbufferAtLeastOnce unchanged.
            try
            {
                bool tempGrayscale = renderLayer.m_bAntiAliasing;

                bool hasDecode = false;
                if (renderLayer is PersistentSeriesRenderingIntensityLayer)
                {
                    var layer = (PersistentSeriesRenderingIntensityLayer)(object)renderLayer;
                    // Decoding applies only to intensity layers with m_bUseDecodeEffect set and a
                    // non-negative mtxvk.
                    hasDecode = layer.m_bUseDecodeEffect && !(layer.mtxvk < 0);
                }

                int w = renderLayer.m_iWidth, h = renderLayer.m_iHeight, textureToRender = renderLayer.mtqro;
                // With both decode and m_bAntiAliasing, the decode pass draws into mtxvl instead
                // of the current target, and the blur pass below then draws mtxvl.
                bool needPostProcess = hasDecode && tempGrayscale;
                int renderTarget = -1;
                if (hasDecode)
                {
                    if (0 <= textureToRender)
                    {
                        var layer = (PersistentSeriesRenderingIntensityLayer)(object)renderLayer;
                        if (needPostProcess)
                        {
                            // The current target from mudzi() is kept in renderTarget and restored
                            // with mtrqk(..., true) after the decode pass.
                            renderTarget = m_rd.mudzi();
                            // This handle check follows the same pattern as in mtvrr: a handle
                            // failing muefx at the chart size goes to mttkn, and a handle that is
                            // -1 or flagged by mtrqc is replaced from mudyl.
                            if (!m_rd.muefx(layer.mtxvl, mturc, mturb)) jjkrh.mttkn(this, ref layer.mtxvl);
                            if (layer.mtxvl == -1 || m_rd.mtrqc(layer.mtxvl)) layer.mtxvl = m_rd.mudyl(mturc, mturb);
                            m_rd.mtrqk(0, ref layer.mtxvl, false);
                            m_rd.mtsre(layer.mtxwa, 0f, 0);
                        }
                        m_rd.mudvj(m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.PersistentIntensityEffect, new int[] { paletteStepCount }));

                        m_rd.mudvq("GenerateColorForIntensity");

                        mtvqw(layer.m_palette, false);

                        // The flag is inverted relative to the type: 0 for PaletteType.Gradient
                        // and 1 for any other type.
                        int paletteGradientFlag = 1;
                        if (layer.m_palette.m_type == PaletteType.Gradient)
                        {
                            paletteGradientFlag = 0;
                        }
                        m_rd.mudvr("PaletteGradientFlag", paletteGradientFlag);
                        m_rd.mudvr("PaletteMin", (float)layer.m_palette.m_dMinValue);
                        // PaletteMax comes from the last mtxec entry, so at least one entry is
                        // required.
                        m_rd.mudvr("PaletteMax", (float)layer.m_palette.mtxec[layer.m_palette.mtxec.Count - 1].m_dMaxValue);

                        m_rd.mudvs();
                        m_rd.mudvm();
                        m_rd.mudvo(0);
                        // In mode 9 the draw region is one pixel smaller in each dimension, for
                        // example 799 by 599 for 800 by 600.
                        int sizeReduction = (mtuuy == 9) ? 1 : 0;
                        w = mturc - sizeReduction;
                        h = mturb - sizeReduction;
                        m_rd.mtqhs(textureToRender, 0, 0, w, h);
                        m_rd.mudvp();
                        m_rd.mudvn();
                        if (needPostProcess)
                        {
                            m_rd.mtrqk(0, ref renderTarget, true);
                        }
                        // renderTarget is reset to -1 after the restore so the handle is not used
                        // again later in this method.
                        renderTarget = -1;
                    }
                }

                // The blur steps are one texel in each direction; for example, mturc = 800 gives
                // BlurVectorX = 0.00125.
                if (tempGrayscale)
                {
                    m_rd.mudvj(m_rd.mudvl(ElvaRo.RenderingDefinitions.EffectFlags.BlurEffect, null));

                    m_rd.mudvq("Blur");

                    m_rd.mudvr("BlurVectorX", 1.0f / mturc);
                    m_rd.mudvr("BlurVectorY", 1.0f / mturb);

                    m_rd.mudvs();
                    m_rd.mudvm();
                    m_rd.mudvo(0);
                }

                // With post-processing, the decoded result in mtxvl is drawn instead of the raw
                // mtqro.
                int textureToRender2 = textureToRender;
                if (needPostProcess)
                {
                    textureToRender2 = ((PersistentSeriesRenderingIntensityLayer)(object)renderLayer).mtxvl;
                }
                // Decode without blur already drew its result in the decode pass, so no second
                // draw is made. Without decode, mtqro is drawn here, through the blur if that pass
                // is open.
                if (needPostProcess || !hasDecode)
                {
                    int sizeReduction = (mtuuy == 9) ? 1 : 0;
                    w = mturc - sizeReduction;
                    h = mturb - sizeReduction;
                    m_rd.mtqhs(textureToRender2, 0, 0, w, h);
                }

                if (tempGrayscale)
                {
                    m_rd.mudvp();
                    m_rd.mudvn();
                }

                // This flag is set even when nothing was drawn, for example when decode is on, no
                // blur is applied and mtqro is negative.
                renderLayer.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
            }
            catch { }
        }
        /// <summary>
        /// Calls mtxwc on every persistent layer. It does nothing when the view or its layer list
        /// is null.
        /// </summary>
        internal void mtvrw()
        {
            if (m_viewXY != null)
            {
                if (m_viewXY.mtxxp != null)
                {
                    foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.mtxxp)
                    {
                        layer.mtxwc();
                    }
                }
            }
        }
        /// <summary>
        /// Rounds value plus the carried remainder muakh half away from zero and stores the new
        /// remainder, so rounding errors do not build up over repeated calls. For example, 2.3 with
        /// carry 0 gives 2 (carry 0.3), and the next 2.3 gives 2.6, so 3 (carry -0.4).
        /// </summary>
        private float mtvrx(PointLineSeriesBase series, float value)
        {
            float errorLimit = value + series.muakh;

            if (errorLimit >= 0f)
            {
                value = (int)(errorLimit + 0.5f);
            }
            else
            {
                // Negative totals round away from zero: -1.6 becomes (int)(-2.1) = -2, leaving a
                // carry of 0.4.
                value = (int)(errorLimit - 0.5f);
            }

            series.muakh = errorLimit - value;

            return value;
        }
        /// <summary>
        /// Same carried rounding as the PointLineSeriesBase overload, using the StockSeries
        /// remainder field.
        /// </summary>
        private float mtvrx(StockSeries series, float value)
        {
            float errorLimit = value + series.muakh;

            if (errorLimit >= 0f)
            {
                value = (int)(errorLimit + 0.5f);
            }
            else
            {
                value = (int)(errorLimit - 0.5f);
            }

            series.muakh = errorLimit - value;

            return value;
        }

        /// <summary>
        /// Builds error-bar geometry for a PointLineSeries or FreeformPointLineSeries whose
        /// m_pointsType is ErrorPoints. X bars are appended to the left segment list and Y bars to
        /// the right segment list. It requires error bar settings with X or Y display enabled.
        /// </summary>
        private void mtvry(PointLineSeriesBase series, double minimum, double maximum, int segment, double position, int pass, int limit)
        {
            bool autoSelect = false;
            List<jjksk> leftSegments = null;
            List<jjksk> rightSegments = null;
            ErrorBarSettings errorBarSettings = null;

            if (series is PointLineSeries || series is FreeformPointLineSeries)
            {
                PointLineSeries p = series as PointLineSeries;
                FreeformPointLineSeries fp = series as FreeformPointLineSeries;

                if (p != null)
                {
                    autoSelect = (p.m_pointsType == PointsType.ErrorPoints);
                    errorBarSettings = p.m_errorBarSettings;
                    // Segment 0 uses the mtzvv/mtzvx lists and any other segment uses mtzvw/mtzvy.
                    leftSegments = (segment == 0) ? p.mtzvv : p.mtzvw;
                    rightSegments = (segment == 0) ? p.mtzvx : p.mtzvy;
                }
                else if (fp != null)
                {
                    autoSelect = (fp.m_pointsType == PointsType.ErrorPoints);
                    errorBarSettings = fp.m_errorBarSettings;
                    leftSegments = (segment == 0) ? fp.mtzvv : fp.mtzvw;
                    rightSegments = (segment == 0) ? fp.mtzvx : fp.mtzvy;
                }
                if (errorBarSettings != null && autoSelect)
                {
                    if (errorBarSettings.m_bShowXError || errorBarSettings.m_bShowYError)
                    {
                        Int32 pointWidth = errorBarSettings.m_iEndLength;

                        SeriesErrorPoint[] errorPoints = null;
                        if (p != null)
                        {
                            // The error points come from the series for the given axis range, the
                            // chart width mturc and the view's left and right margins. A null
                            // result is treated as zero points.
                            errorPoints = p.muejp(minimum, maximum, mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, segment, position, limit);
                        }
                        else
                        {
                            errorPoints = fp.muejp(minimum, maximum, mturc, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, segment, position, limit);
                        }

                        int pointCount = 0;
                        if (errorPoints != null)
                        {
                            pointCount = errorPoints.Length;
                        }

                        if (errorBarSettings.m_bShowXError && pointCount > 0)
                        {
                            // Each point gets six vertices. Vertices 0 and 1 are the horizontal
                            // bar at y, shortened by half the thickness at each end. Vertices 2-3
                            // and 4-5 are vertical end caps pointWidth tall at x - ErrorXMinus and
                            // x + ErrorXPlus.
                            PointFloat[] vertex = new PointFloat[pointCount * 6];
                            float halfThickness = errorBarSettings.m_iXThickness / 2f;

                            for (int i = 0; i < pointCount; i++)
                            {
                                float x = (float)errorPoints[i].X;
                                float y = (float)errorPoints[i].Y;
                                vertex[i * 6].X = (float)(x - errorPoints[i].ErrorXMinus + halfThickness);
                                vertex[i * 6].Y = y;
                                vertex[i * 6 + 1].X = (float)(x + errorPoints[i].ErrorXPlus - halfThickness);
                                vertex[i * 6 + 1].Y = y;
                                vertex[i * 6 + 2].X = (float)(x - errorPoints[i].ErrorXMinus);
                                // pointWidth / 2 is integer division, so an end length of 5
                                // offsets the cap by 2 and the cap then spans y-2 to y+3.
                                vertex[i * 6 + 2].Y = y - pointWidth / 2;
                                vertex[i * 6 + 3].X = (float)(x - errorPoints[i].ErrorXMinus);
                                vertex[i * 6 + 3].Y = vertex[i * 6 + 2].Y + pointWidth;
                                vertex[i * 6 + 4].X = (float)(x + errorPoints[i].ErrorXPlus);
                                vertex[i * 6 + 4].Y = vertex[i * 6 + 2].Y;
                                vertex[i * 6 + 5].X = (float)(x + errorPoints[i].ErrorXPlus);
                                vertex[i * 6 + 5].Y = vertex[i * 6 + 3].Y;
                            }

                            ColorRD tempColour = errorBarSettings.mtxss;
                            // A highlighted series gets its colour passed through mtssg with 50
                            // and has mtups set. Blink mode also increments mtuqz and uses mtuqh
                            // as the mtssg colour.
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.mtups = true;
                                    mtuqz++;
                                    tempColour = errorBarSettings.mtxss.mtssg(mtuqh, 50);
                                }
                                else
                                {
                                    series.mtups = true;
                                    tempColour = errorBarSettings.mtxss.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50);
                                }
                            }
                            // The X-bar colour comes from mtxss, and the line width is
                            // m_iXThickness.
                            leftSegments.Add(m_rd.mudwd(vertex, true, errorBarSettings.m_iXThickness, jjkmw.mtsiy, 1, jjkmx.mtrbe, tempColour.mtssf(), jjkna.mtski, false, false, true));
                        }
                        if (errorBarSettings.m_bShowYError && errorPoints != null && 0 < pointCount)
                        {
                            PointFloat[] vertex = new PointFloat[pointCount * 6];
                            float halfThickness = errorBarSettings.m_iYThickness / 2f;
                            if (series.mtwmw.m_bReversed)
                            {
                                halfThickness = -halfThickness;
                            }
                            for (int i = 0; i < pointCount; i++)
                            {
                                float x = (float)errorPoints[i].X;
                                float y = (float)errorPoints[i].Y;

                                // Vertices 0 and 1 are the vertical bar at x from y - ErrorYPlus
                                // to y + ErrorYMinus. Vertices 2-3 and 4-5 are horizontal caps
                                // pointWidth wide at the top and bottom ends.
                                vertex[i * 6].X = x;
                                vertex[i * 6].Y = (float)(y - errorPoints[i].ErrorYPlus);
                                vertex[i * 6 + 1].X = x;
                                vertex[i * 6 + 1].Y = (float)(y + errorPoints[i].ErrorYMinus);
                                vertex[i * 6 + 2].X = x - pointWidth / 2;
                                vertex[i * 6 + 2].Y = (float)(y - errorPoints[i].ErrorYPlus);
                                vertex[i * 6 + 3].X = vertex[i * 6 + 2].X + pointWidth;
                                vertex[i * 6 + 3].Y = (float)(y - errorPoints[i].ErrorYPlus);
                                vertex[i * 6 + 4].X = vertex[i * 6 + 2].X;
                                vertex[i * 6 + 4].Y = (float)(y + errorPoints[i].ErrorYMinus);
                                vertex[i * 6 + 5].X = vertex[i * 6 + 3].X;
                                vertex[i * 6 + 5].Y = (float)(y + errorPoints[i].ErrorYMinus);
                            }

                            ColorRD tempColour = errorBarSettings.mtxst;
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.mtups = true;
                                    mtuqz++;
                                    tempColour = tempColour.mtssg(mtuqh, 50);
                                }
                                else
                                {
                                    series.mtups = true;
                                    tempColour = tempColour.mtssg(jjkrh.mttis(DefaultColors.mtujj), 50);
                                }
                            }
                            else
                            {
                                // Only the Y-bar branch clears mtups for a series that is not
                                // highlighted.
                                series.mtups = false;
                            }
                            // The Y-bar colour starts from mtxst, and the line width is
                            // m_iYThickness.
                            rightSegments.Add(m_rd.mudwd(vertex, true, errorBarSettings.m_iYThickness, jjkmw.mtsiy, 1, jjkmx.mtrbe, tempColour.mtssf(), jjkna.mtski, false, false, true));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Combines the error-bar segment lists of one series, as built by mtvry, into one more
        /// entry appended to each non-empty list and passed to mttde. The X list is handled only
        /// when X errors are shown and the Y list only when Y errors are shown. The series must
        /// have both axes set.
        /// </summary>
        private void mtvrz(PointLineSeriesBase series, int segment, float offset, bool scrolling)
        {
            if (series != null)
            {
                series.muegn(m_viewXY);
            }
            if (series.mtwmv == null || series.mtwmw == null)
            {
                return;
            }

            // The mttem() state is saved before mtten(false). mtten(true) is called again at the
            // end only when the state was true beforehand.
            bool wasEmbedded = (m_rd.mttem());
            m_rd.mtten(false);

            jjksk lineTexture = null;
            List<jjksk> leftSegments = null;
            List<jjksk> rightSegments = null;
            ErrorBarSettings errorBarSettings = null;
            // Segment 0 selects mtzvv/mtzvx, matching the choice made in mtvry.
            if (series is PointLineSeries)
            {
                PointLineSeries p = series as PointLineSeries;
                leftSegments = (segment == 0) ? p.mtzvv : p.mtzvw;
                rightSegments = (segment == 0) ? p.mtzvx : p.mtzvy;
                errorBarSettings = p.m_errorBarSettings;
            }
            else if (series is FreeformPointLineSeries)
            {
                FreeformPointLineSeries fp = series as FreeformPointLineSeries;
                leftSegments = (segment == 0) ? fp.mtzvv : fp.mtzvw;
                rightSegments = (segment == 0) ? fp.mtzvx : fp.mtzvy;
                errorBarSettings = fp.m_errorBarSettings;
            }

            if (errorBarSettings == null)
            {
                return;
            }

            if (errorBarSettings.m_bShowXError && leftSegments != null && 0 < leftSegments.Count)
            {
                // In a scrolling X axis, segment 0 while scrolling goes through mudyb with the
                // offset. Other segments use mtqhv with the offset, and non-scrolling axes use
                // mtqhv with false.
                if (series.mtwmv.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (scrolling && (segment == 0))
                    {
                        lineTexture = m_rd.mudyb(leftSegments, offset);
                    }
                    else
                    {
                        lineTexture = m_rd.mtqhv(leftSegments, offset, true);
                    }
                }
                else
                {
                    lineTexture = m_rd.mtqhv(leftSegments, false, true);
                }

                // The combined result is added to the same list it was built from.
                if (lineTexture != null)
                {
                    leftSegments.Add(lineTexture);
                    m_rd.mttde(lineTexture);
                }

            }
            // The Y list follows the same scroll-mode rules as the X list above.
            if (errorBarSettings.m_bShowYError && rightSegments != null && 0 < rightSegments.Count)
            {
                if (series.mtwmv.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if (scrolling && (segment == 0))
                    {
                        lineTexture = m_rd.mudyb(rightSegments, offset);
                    }
                    else
                    {
                        lineTexture = m_rd.mtqhv(rightSegments, offset, true);
                    }
                }
                else
                {
                    lineTexture = m_rd.mtqhv(rightSegments, false, true);
                }

                if (lineTexture != null)
                {
                    rightSegments.Add(lineTexture);
                    m_rd.mttde(lineTexture);
                }
            }

            if (wasEmbedded)
            {
                m_rd.mtten(true);
            }
        }
        /// <summary>
        /// Draws the stock series whose m_bBehindLineSeries matches behindLineSeries and whose X
        /// axis is axisX. It first hands the filtered list to mtvrh, then for each series sets a
        /// clip rectangle and optional clip areas before mtvsc and mtvsu. It finishes by setting
        /// the segment rectangle again.
        /// </summary>
        private void mtvsa(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double minimum, double maximum, int segment, double position, int pass, bool behindLineSeries)
        {
            if (m_rd == null)
                return;
            int tempIndex;
            int count = m_viewXY.m_listStockStickSeries.Count;
            if (1 > count)
                return;

            // When m_bApplyZIndex is set, series are taken in ascending m_iZIndex order. LINQ
            // orderby is stable, so series with equal z-index keep their list order.
            IList<StockSeries> myList = new List<StockSeries>(count);
            if (m_viewXY.m_bApplyZIndex)
            {
                var orderData = from s in m_viewXY.m_listStockStickSeries orderby s.m_iZIndex ascending select s;
                foreach (StockSeries s in orderData)
                {
                    if (behindLineSeries == s.m_bBehindLineSeries)
                    {
                        myList.Add(s);
                    }
                }
            }
            else
            {
                foreach (StockSeries s in m_viewXY.m_listStockStickSeries)
                {
                    if (behindLineSeries == s.m_bBehindLineSeries)
                    {
                        myList.Add(s);
                    }
                }
            }
            // mtvrh receives all filtered series, including those on other X axes. The loop below
            // skips those.
            mtvrh(myList, pass, position, segment, axisX, minimum, maximum);

            RectangleRD rect;
            // Segment 0 uses axisX.mudcp and other segments use mudcq. The method calls mttdv with
            // this rectangle again at the end.
            if (segment == 0)
            {
                rect = axisX.mudcp;
            }
            else
            {
                rect = axisX.mudcq;
            }
            bool tempLeft = axisX.mudds(segment);
            YAxesLayout tempYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                tempYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }
            foreach (StockSeries layer in myList)
            {
                if (layer.mtwmv == axisX && layer.mtwmw != null)
                {
                    float temp, temp2;
                    // temp receives the Y axis graph segment top and temp2 its height.
                    layer.mtwmw.GetGraphSegmentTopAndHeight(out temp, out temp2);

                    RectangleRD tempRect, tempRect2;
                    tempRect = rect;
                    tempRect2 = rect;

                    // On segment 0 with mudds true and a valid mudcr index, tempRect2 becomes the
                    // mtwyo rectangle of that mtwxz entry after mtsnm is applied to it with the
                    // segment rectangle.
                    if (segment == 0 && tempLeft && 0 <= axisX.mudcr && axisX.mudcr < axisX.mudcu.mtwxz.Count)
                    {
                        RectangleRD extraRect = axisX.mudcu.mtwxz[axisX.mudcr].mtwyo;
                        extraRect.mtsnm(tempRect2);
                        tempRect2 = extraRect;
                    }

                    if (m_viewXY.m_listYAxes != null)
                    {
                        tempIndex = m_viewXY.m_listYAxes.IndexOf(layer.mtwmw);
                    }
                    // Only Stacked or Segmented layouts with m_bLimitYToStackSegment set build a
                    // rectangle from the Y segment top and height. All other cases call mttdv with
                    // tempRect2.
                    if (layer.m_bLimitYToStackSegment)
                    {
                        if (tempYAxesLayout == YAxesLayout.Stacked
                            || tempYAxesLayout == YAxesLayout.Segmented)
                        {
                            tempRect = new RectangleRD(tempRect2.Left, temp, tempRect2.Width, temp2);
                            tempRect.mtsnm(tempRect2);
                            m_rd.mttdv(tempRect);
                        }
                        else
                        {
                            m_rd.mttdv(tempRect2);
                        }
                    }
                    else
                    {
                        m_rd.mttdv(tempRect2);
                    }

                    // With clip areas, mttdh, mttdg and mtteq are applied around mtvsc and undone
                    // by mttdk afterwards. Without them, muanm is set to null.
                    if (layer.m_aClipAreas != null)
                    {
                        m_rd.mttdh(mtuuc, 0);
                        m_rd.mttdg(mtuyl);
                        jjksk bg = mtvoc(layer, minimum, maximum, temp, temp2);
                        m_rd.mtteq(bg);
                        jjksk.mtsbk(bg);
                    }
                    else
                    {
                        layer.muanm = null;
                    }
                    mtvsc(segment, layer, tempRect2);
                    if (layer.m_aClipAreas != null)
                    {
                        m_rd.mttdk();
                    }
                    // mtvsu runs with tempRect. That is the stack-segment rectangle when one was
                    // built above, otherwise the plain segment rectangle without the mtwyo
                    // adjustment.
                    m_rd.mttdv(tempRect);
                    mtvsu(minimum, maximum, layer, segment, pass);
                }
            }
            m_rd.mttdv(rect);
        }
        #endregion
    }
    
}

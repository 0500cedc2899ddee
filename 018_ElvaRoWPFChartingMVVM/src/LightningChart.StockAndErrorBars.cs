/*
 * Turns XY series into drawable geometry and draws it for one X axis of the chart. High-low and
 * other point-line series are rebuilt through their own list routines. Persistent rendering layers
 * are composited from offscreen textures through intensity and blur effects. Error bars are built
 * as six-vertex line sets per point, and stock series get their cached draw data rebuilt or
 * shifted before being clipped and drawn. Scrolling depends on state each series keeps between
 * calls, mainly the previous round's X maximum and a sub-pixel shift remainder, and several paths
 * return early when m_rd is null.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Splits the series into high-low and other kinds, because each kind has its own rebuild
        /// path. For each kind, index 1 is processed before index 0. Nothing runs unless m_rd
        /// exists and amxbn equals DeviceState.DeviceAvailable.
        /// </summary>
        internal void amxym(List<PointLineSeriesBase> seriesList, AxisX axisX)
        {
            if ((m_rd != null) && (m_deviceState == DeviceState.DeviceAvailable))
            {
                // A null axis also skips all work, since every following call needs its minimum
                // and maximum.
                if (axisX != null)
                {
                    List<HighLowSeriesBase> high_low_series_list = new List<HighLowSeriesBase>();
                    List<PointLineSeriesBase> others_list = new List<PointLineSeriesBase>();
                    // Series are sorted by runtime type, so a subclass of HighLowSeriesBase goes
                    // to the high-low path; each list keeps the order of seriesList.
                    foreach (PointLineSeriesBase psb in seriesList)
                    {
                        if (psb is HighLowSeriesBase)
                            high_low_series_list.Add((HighLowSeriesBase)psb);
                        else
                            others_list.Add(psb);
                    }
                    // Empty groups are skipped, so a list holding only high-low series never
                    // reaches the point-line routines, and the reverse.
                    if (high_low_series_list.Count > 0)
                    {
                        // Both calls get the axis's m_dMinimum and m_dMaximum as they stand at the
                        // time of this call.
                        ProcessHighLowSeriesList(high_low_series_list, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum);
                        DrawHighLowSeriesList(high_low_series_list, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1);
                    }
                    if (others_list.Count > 0)
                    {
                        // mudds(0) is read once and passed to the processing call as isInverted;
                        // the draw call receives the axis itself instead.
                        bool isInverted = axisX.mudds(0);
                        ProcessLineSeriesList(others_list, 1, axisX.m_dMinimum, 0, axisX.m_dMinimum, axisX.m_dMaximum, isInverted);
                        RenderPointLineSeries(others_list, 0, axisX, axisX.m_dMinimum, axisX.m_dMaximum, true, 1, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the largest palette step count among all intensity layers of the view, whatever
        /// X axis each layer belongs to. Other layer kinds, and layers without a palette or step
        /// list, count as 0. Layers with 4 and 7 steps give 7, and a view with no intensity layer
        /// gives 0.
        /// </summary>
        private int GetMaxPaletteStepCount()
        {
            int i = 0;
            foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase psrlb in m_viewXY.m_listPersistentRenderingLayers)
            {
                if (psrlb is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    Views.ViewXY.PersistentSeriesRenderingIntensityLayer psriLayer = (Views.ViewXY.PersistentSeriesRenderingIntensityLayer)psrlb;

                    int paletteSize = 0;

                    if ((psriLayer.m_palette != null) && (psriLayer.m_palette.m_listSteps != null))
                    {
                        paletteSize = psriLayer.m_palette.m_listSteps.Count;
                    }

                    if (paletteSize > i)
                    {
                        i = paletteSize;
                    }
                }
            }

            return i;
        }

        /// <summary>
        /// Draws only the persistent layers bound to axisX, in list order. The palette size is
        /// computed over every layer first, so each drawn layer loads the intensity effect with the
        /// same parameter. Nothing is drawn when the view has no layer list.
        /// </summary>
        private void DrawPersistentLineSeriesLayers(AxisX axisX)
        {
            if (m_viewXY.m_listPersistentRenderingLayers != null)
            {
                int paletteSize = GetMaxPaletteStepCount();

                foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase psrlb in m_viewXY.m_listPersistentRenderingLayers)
                {
                    if (psrlb.m_xAxis == axisX)
                    {
                        DrawPersistentLayer(psrlb, paletteSize);
                    }
                }
            }
        }

        /// <summary>
        /// Composites one layer's offscreen texture onto the current render target. For an
        /// intensity layer with decode enabled, the texture is first drawn through the intensity
        /// effect. If anti-aliasing is also on, that result goes into an extra client-sized
        /// texture, which is then drawn through the blur effect. Without decode, the offscreen
        /// texture is drawn directly and is blurred when anti-aliasing is on. Any exception is
        /// caught and ignored, and in that case the layer is not flagged as presented.
        /// </summary>
        private void DrawPersistentLayer(Views.ViewXY.PersistentSeriesRenderingLayerBase layer, int paletteSize)
        {
            try
            {
                bool doAntiAliasing = layer.m_bAntiAliasing;

                bool useDecode = false;

                if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                {
                    Views.ViewXY.PersistentSeriesRenderingIntensityLayer psril = (Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer;
                    // Decoding also requires the layer's series-line render target to exist,
                    // meaning its id is non-negative.
                    useDecode = psril.m_bUseDecodeEffect && (psril.m_renderTargetTextureSeriesLines >= 0);
                }

                int width = layer.m_iWidth;
                int height = layer.m_iHeight;

                int textureId = layer.m_iOffscreenTexture;

                // True only when both the decode pass and the blur pass run; the decode output
                // must then land in an intermediate texture that the blur pass reads.
                bool intResultNeedsMSAA = useDecode && doAntiAliasing;

                int restoreArtBufferId = -1;
                // With a negative offscreen texture id, the whole decode pass is skipped.
                if (useDecode && textureId >= 0)
                {
                    Views.ViewXY.PersistentSeriesRenderingIntensityLayer psril = (Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer;
                    if (intResultNeedsMSAA)
                    {
                        // The current target is saved so it can be put back once the decode pass
                        // has written into the combined texture.
                        restoreArtBufferId = m_rd.GetRenderTarget();

                        // The combined texture must match the client size; after a resize it is
                        // disposed here and recreated just below.
                        if (m_rd.TextureSizeMatch(psril.m_renderTargetTextureCombined, this.m_iClientSizeW, this.m_iClientSizeH) == false)
                        {
                            ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref psril.m_renderTargetTextureCombined);

                        }
                        // An id of -1 or a disposed texture both lead to creation, so this also
                        // covers the first use.
                        if (psril.m_renderTargetTextureCombined == -1 || m_rd.IsTextureDisposed(psril.m_renderTargetTextureCombined))
                        {
                            psril.m_renderTargetTextureCombined = m_rd.CreateRenderTargetTexture(this.m_iClientSizeW, this.m_iClientSizeH);
                        }

                        //clear intensity result buffer
                        m_rd.SetRenderTarget(0, ref psril.m_renderTargetTextureCombined, false);
                        m_rd.Clear(psril.m_clearColorRD, 0.0f, 0);
                    }

                    // paletteSize is the maximum over all layers (GetMaxPaletteStepCount), not this layer's own
                    // step count.
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.PersistentIntensityEffect, new int[] { paletteSize }));
                    m_rd.CurrentEffectSetTechnique("f1");

                    SetPaletteShaderParameters(psril.m_palette, false);

                    // prg receives 0 for a Gradient palette and 1 for any other palette type.
                    int isGradient = 1;
                    if (psril.m_palette.m_type == PaletteType.Gradient)
                    {
                        isGradient = 0;
                    }

                    m_rd.CurrentEffectSetValue("prg", isGradient);
                    m_rd.CurrentEffectSetValue("minValue", (float)psril.m_palette.m_dMinValue);
                    // The upper bound comes from the last entry of rblhf; if rblhf is empty, this
                    // throws, and the catch below drops the whole layer draw.
                    m_rd.CurrentEffectSetValue("maxValue", (float)psril.m_palette.rblhf[psril.m_palette.rblhf.Count - 1].m_dMaxValue);
                    m_rd.CurrentEffectCommitChanges();

                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);

                    // When m_iRenderEngine is 9, the draw size shrinks by one in each direction:
                    // an 800x600 client is drawn with 799 and 599 instead of 800 and 600.
                    int correctionFactor = (m_iRenderEngine == 9) ? 1 : 0;
                    int x = this.m_iClientSizeW - correctionFactor;
                    int y = this.m_iClientSizeH - correctionFactor;

                    m_rd.DrawTexture(textureId, 0, 0, x, y);

                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();

                    // The saved target is restored so the following blur draw goes to the original
                    // surface rather than the combined texture.
                    if (intResultNeedsMSAA)
                    {
                        m_rd.SetRenderTarget(0, ref restoreArtBufferId, true); //restore art buffer
                    }

                    restoreArtBufferId = -1;
                }

                // The blur effect is begun here and ended right after the single texture draw
                // below, so it applies only to that draw.
                if (doAntiAliasing)
                {
                    m_rd.CurrentEffectSet(m_rd.LoadEffect(EffectFlags.BlurEffect, null));
                    m_rd.CurrentEffectSetTechnique("f2");
                    // Each step is one pixel as a fraction of the client size: an 800-pixel-wide
                    // client gives x_step 1/800 = 0.00125.
                    m_rd.CurrentEffectSetValue("x_step", 1.0f / (float)this.m_iClientSizeW);
                    m_rd.CurrentEffectSetValue("y_step", 1.0f / (float)this.m_iClientSizeH);
                    m_rd.CurrentEffectCommitChanges();

                    m_rd.CurrentEffectBegin();
                    m_rd.CurrentEffectBeginPass(0);
                }

                // With decode plus anti-aliasing, the blur reads the combined decode result;
                // otherwise it reads the layer's offscreen texture.
                int nextTextureId = textureId;
                if (intResultNeedsMSAA)
                {
                    nextTextureId = ((Views.ViewXY.PersistentSeriesRenderingIntensityLayer)layer).m_renderTargetTextureCombined;
                }

                // Skipped for decode without anti-aliasing, because the decode pass above has
                // already drawn the layer to the current target.
                if (intResultNeedsMSAA || useDecode == false)
                {
                    int correctionFactor = (m_iRenderEngine == 9) ? 1 : 0;
                    int x = this.m_iClientSizeW - correctionFactor;
                    int y = this.m_iClientSizeH - correctionFactor;

                    m_rd.DrawTexture(nextTextureId, 0, 0, x, y);
                }


                if (doAntiAliasing)
                {
                    m_rd.CurrentEffectEndPass();
                    m_rd.CurrentEffectEnd();
                }

                // Reached only when no step above threw; an exception leaves this flag as it was.
                layer.m_bTexturePresentedOnBackbufferAtLeastOnce = true;
            }

            catch
            {
            }
        }

        /// <summary>
        /// Calls CreateNonserializableData on every persistent layer of the view, in list order;
        /// does nothing when the view or its layer list is null.
        /// </summary>
        internal void amxyq()
        {
            if ((m_viewXY != null) && (m_viewXY.m_listPersistentRenderingLayers != null))
            {
                foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase psrlb in m_viewXY.m_listPersistentRenderingLayers)
                {
                    psrlb.CreateNonserializableData();
                }
            }
        }

        /// <summary>
        /// Rounds a scroll shift to whole pixels, half away from zero, and carries the remainder in
        /// the series into the next call, so repeated fractional shifts add up without drift. Move
        /// 2.3 with stored error 0.4 gives 2.7, so it returns 3 and stores -0.3. Move -1.2 with
        /// error -0.4 gives -1.6, so it returns -2 and stores 0.4. The stored error stays within
        /// half a pixel.
        /// </summary>
        private float ShiftInWholePixels(ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase series, float move)
        {
            float ret = move + series.m_fScrollModeShiftError;

            if (ret >= 0)
            {
                move = (int)(ret + 0.5f);
            }
            else
            {
                move = (int)(ret - 0.5f);
            }

            series.m_fScrollModeShiftError = ret - move;

            return move;
        }

        /// <summary>
        /// Same whole-pixel rounding as the overload above, with the remainder kept on the stock
        /// series; UpdateStockGeometry uses it when the cache is only shifted.
        /// </summary>
        private float ShiftInWholePixels(ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries series, float move)
        {
            float ret = move + series.m_fScrollModeShiftError;

            if (ret >= 0)
            {
                move = (int)(ret + 0.5f);
            }
            else
            {
                move = (int)(ret - 0.5f);
            }

            series.m_fScrollModeShiftError = ret - move;

            return move;
        }

        /// <summary>
        /// Builds new X and Y error-bar geometry for PointLineSeries and FreeformPointLineSeries.
        /// Any other series kind is left untouched, and nothing is built unless the points type is
        /// ErrorPoints. Index 0 uses the m_ddErrorBarsX0/Y0 lists and any other index uses m_ddErrorBarsX1/Y1.
        /// </summary>
        private void BuildErrorBars(ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase series, double xMin, double xMax, int axisIndex, double origin, int extraIndex, int option)
        {
            // The two series kinds keep their error geometry in differently named lists. For
            // FreeformPointLineSeries, axis 0 uses the Main lists and any other index uses the
            // Other lists, so the code below treats both kinds alike.
            if ((series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries) || (series is SeriesXY.FreeformPointLineSeries))
            {
                SeriesXY.PointLineSeries plSerie = series as SeriesXY.PointLineSeries;
                SeriesXY.FreeformPointLineSeries fplSerie = series as SeriesXY.FreeformPointLineSeries;

                ErrorBarSettings error_bar_settings = null;
                List<DrawData> x_bar_list = null;
                List<DrawData> y_bar_list = null;

                bool bCheckErrorBars = false;
                if (plSerie != null)
                {
                    bCheckErrorBars = plSerie.m_pointsType == PointsType.ErrorPoints;
                    error_bar_settings = plSerie.m_errorBarSettings;
                    x_bar_list = (axisIndex == 0) ? plSerie.m_ddErrorBarsX0 : plSerie.m_ddErrorBarsX1;
                    y_bar_list = (axisIndex == 0) ? plSerie.m_ddErrorBarsY0 : plSerie.m_ddErrorBarsY1;
                }
                else if (fplSerie != null)
                {
                    bCheckErrorBars = fplSerie.m_pointsType == PointsType.ErrorPoints;
                    error_bar_settings = fplSerie.m_errorBarSettings;
                    x_bar_list = (axisIndex == 0) ? fplSerie.m_errorDrawDataMain : fplSerie.m_errorDrawDataOther;
                    y_bar_list = (axisIndex == 0) ? fplSerie.m_errorLineDataMain : fplSerie.m_errorLineDataOther;
                }

                // Nothing is added when the settings are null, the points type is not ErrorPoints,
                // or both bar kinds are hidden. Entries already in the lists are kept either way.
                if ((error_bar_settings != null) && (bCheckErrorBars))
                {
                    if (error_bar_settings.m_bShowXError || error_bar_settings.m_bShowYError)
                    {
                        int nEndLength = error_bar_settings.m_iEndLength;

                        SeriesErrorPoint[] ser_points = null;

                        if (plSerie != null)
                        {
                            // Both providers take the client width and the view's left and right
                            // margins, and return one entry per point: a screen position plus
                            // per-side error lengths in the same units.
                            ser_points = plSerie.GetErrorDrawData(xMin, xMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, axisIndex, origin, option);
                        }
                        else
                        {
                            ser_points = fplSerie.CalculateErrorPointCoords(xMin, xMax, m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, axisIndex, origin, option);
                        }

                        // A null result counts as zero points, and neither bar kind is built.
                        int nPoints = 0;
                        if (ser_points != null)
                            nPoints = ser_points.Length;

                        if (error_bar_settings.m_bShowXError && nPoints > 0)
                        {
                            //--- X BARS

                            ElvaRo.RenderingDefinitions.PointFloat[] vs = new ElvaRo.RenderingDefinitions.PointFloat[nPoints * 6];
                            // Each point contributes six vertices: the horizontal bar n0-n1, inset
                            // by half the line thickness at both ends, and the caps n2-n3 and
                            // n4-n5 at the full error extent. For example, X 100, ErrorXMinus 10,
                            // ErrorXPlus 20, thickness 4 and end length 6 give n0.X 92 and n1.X
                            // 118, with caps at X 90 and 120 running from Y-3 to Y+3.
                            float fHalfThickness = error_bar_settings.m_iXThickness / 2.0f;

                            float posX; float posY;

                            for (int i = 0; i < nPoints; i++)
                            {
                                posX = (float)ser_points[i].X;
                                posY = (float)ser_points[i].Y;

                                vs[i * 6 + 0].X = (float)(posX - ser_points[i].ErrorXMinus + fHalfThickness);
                                vs[i * 6 + 0].Y = posY;//bar middle point n0

                                vs[i * 6 + 1].X = (float)(posX + ser_points[i].ErrorXPlus - fHalfThickness);
                                vs[i * 6 + 1].Y = posY;

                                vs[i * 6 + 2].X = (float)(posX - ser_points[i].ErrorXMinus);
                                // nEndLength / 2 is integer division, so an odd end length of 5
                                // puts the caps from Y-2 to Y+3.
                                vs[i * 6 + 2].Y = posY - nEndLength / 2; //n2

                                vs[i * 6 + 3].X = (float)(posX - ser_points[i].ErrorXMinus);
                                vs[i * 6 + 3].Y = vs[i * 6 + 2].Y + nEndLength; //n3

                                vs[i * 6 + 4].X = (float)(posX + ser_points[i].ErrorXPlus);
                                vs[i * 6 + 4].Y = vs[i * 6 + 2].Y; //n4

                                vs[i * 6 + 5].X = (float)(posX + ser_points[i].ErrorXPlus);
                                vs[i * 6 + 5].Y = vs[i * 6 + 3].Y;
                            }

                            ColorRD error_color = error_bar_settings.m_colorX;

                            // A highlighted series gets its bar colour blended 50 with m_colorBlinkGradient when
                            // blinking, and with DefaultColors.amysl otherwise. Blinking also
                            // counts up m_iActiveEffectCount.
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.m_bLastTranslation = true;
                                    // The counter rises once for each bar kind built in blink
                                    // mode, so a series showing both X and Y bars adds 2 per call.
                                    m_iActiveEffectCount++;

                                    error_color = error_bar_settings.m_colorX.CalculateGradient(m_colorBlinkGradient, 50);
                                }
                                else
                                {
                                    series.m_bLastTranslation = true;

                                    error_color = error_bar_settings.m_colorX.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                }
                            }

                            // The new geometry is appended; earlier entries are not removed here,
                            // and ShiftErrorBars later merges whatever the list holds.
                            x_bar_list.Add(m_rd.MakeLineDrawData(vs, true, error_bar_settings.m_iXThickness, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, error_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false));
                        }

                        // Y bars have no thickness inset: n0 sits at the plus error and n1 at the
                        // minus error. For example, X 50, Y 200, ErrorYPlus 15, ErrorYMinus 5 and
                        // end length 6 give n0 (50,185) and n1 (50,205), with caps from X 47 to 53
                        // at Y 185 and 205.
                        if (error_bar_settings.m_bShowYError && (ser_points != null) && (0 < nPoints))
                        {
                            //--- Y BARS

                            ElvaRo.RenderingDefinitions.PointFloat[] vs = new ElvaRo.RenderingDefinitions.PointFloat[nPoints * 6];
                            float fHalfThickness = error_bar_settings.m_iYThickness / 2.0f;

                            if (series.m_axisY.m_bReversed)
                            {
                                fHalfThickness = -fHalfThickness;
                            }

                            float posX; float posY;

                            for (int i = 0; i < nPoints; i++)
                            {
                                ///   n0
                                ///   |
                                ///   |n2-n3
                                ///   |      
                                ///   |      
                                ///   |n4-n5
                                ///   |     
                                ///   n1     

                                posX = (float)ser_points[i].X;
                                posY = (float)ser_points[i].Y;

                                vs[i * 6 + 0].X = posX;
                                vs[i * 6 + 0].Y = (float)(posY - ser_points[i].ErrorYPlus);


                                vs[i * 6 + 1].X = posX;
                                vs[i * 6 + 1].Y = (float)(posY + ser_points[i].ErrorYMinus);

                                vs[i * 6 + 2].X = posX - nEndLength / 2;
                                vs[i * 6 + 2].Y = (float)(posY - ser_points[i].ErrorYPlus);

                                vs[i * 6 + 3].X = vs[i * 6 + 2].X + nEndLength;
                                vs[i * 6 + 3].Y = (float)(posY - ser_points[i].ErrorYPlus);

                                vs[i * 6 + 4].X = vs[i * 6 + 2].X;
                                vs[i * 6 + 4].Y = (float)(posY + ser_points[i].ErrorYMinus);

                                vs[i * 6 + 5].X = vs[i * 6 + 3].X;
                                vs[i * 6 + 5].Y = (float)(posY + ser_points[i].ErrorYMinus);
                            }

                            ColorRD error_color = error_bar_settings.m_colorY;

                            // A series that is not highlighted has m_bLastTranslation cleared
                            // here. Because this branch runs after the X branch, it decides the
                            // flag when both bar kinds are built.
                            if (series.IsHighlighted())
                            {
                                if (series.m_mouseHighlight == Highlight.Blink)
                                {
                                    series.m_bLastTranslation = true;
                                    m_iActiveEffectCount++;

                                    error_color = error_color.CalculateGradient(m_colorBlinkGradient, 50);
                                }
                                else
                                {
                                    series.m_bLastTranslation = true;

                                    error_color = error_color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                }
                            }
                            else
                                series.m_bLastTranslation = false;


                            y_bar_list.Add(m_rd.MakeLineDrawData(vs, true, error_bar_settings.m_iYThickness, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, error_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, false, false));

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges the accumulated error-bar geometry of one series into a single draw-data entry,
        /// appends it to the same list and draws it, first for X bars and then for Y bars.
        /// Anti-aliasing is switched off for these draws and switched back on at the end only if it
        /// was on at the start. Series other than PointLineSeries and FreeformPointLineSeries leave
        /// the settings null and return early.
        /// </summary>
        private void ShiftErrorBars(PointLineSeriesBase series, int axisIndex, float move, bool zeroMove)
        {
            if (series != null)
            {
                // Owners are assigned first, and only then are the axes checked; if either axis is
                // still null, the method returns before changing anti-aliasing.
                series.SetSubNodeOwners(m_viewXY);
            }

            if ((series.m_axisX == null) || (series.m_axisY == null))
            {
                return;
            }

            // The prior anti-aliasing state is captured before it is switched off, so both exits
            // below can restore it.
            bool isSkipDeferEndAllowed = m_rd.AntiAliasActive();
            m_rd.EnableAntiAlias(false);

            DrawData surface_data = null;

            List<DrawData> x_bar_list = null;
            List<DrawData> y_bar_list = null;
            ErrorBarSettings error_bar_settings = null;

            if (series is ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeries)
            {
                SeriesXY.PointLineSeries plSerie = series as SeriesXY.PointLineSeries;
                
                x_bar_list = (axisIndex == 0) ? plSerie.m_ddErrorBarsX0 : plSerie.m_ddErrorBarsX1;
                y_bar_list = (axisIndex == 0) ? plSerie.m_ddErrorBarsY0 : plSerie.m_ddErrorBarsY1;

                error_bar_settings = plSerie.m_errorBarSettings;
            }
            else if (series is SeriesXY.FreeformPointLineSeries)
            {
                SeriesXY.FreeformPointLineSeries fplSerie = series as SeriesXY.FreeformPointLineSeries;
                
                x_bar_list = (axisIndex == 0) ? fplSerie.m_errorDrawDataMain : fplSerie.m_errorDrawDataOther;
                y_bar_list = (axisIndex == 0) ? fplSerie.m_errorLineDataMain : fplSerie.m_errorLineDataOther;

                error_bar_settings = fplSerie.m_errorBarSettings;
            }

            // This early exit restores anti-aliasing the same way the end of the method does.
            if ((null == error_bar_settings))
            {
                if (isSkipDeferEndAllowed)
                    m_rd.EnableAntiAlias(true);
                return;
            }

            // In scrolling mode, axis 0 with zeroMove shifts the stored geometry by move through
            // ShiftDataX, and any other scrolling case combines the entries with move as an
            // offset. Outside scrolling, the entries are combined without an offset. A non-null
            // result is appended to the list and drawn at once.
            if (error_bar_settings.m_bShowXError && (x_bar_list != null) && (0 < x_bar_list.Count))
            {
                //remember where this surface related to
                if (series.m_axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if ((zeroMove) && (axisIndex == 0))
                    {
                        surface_data = m_rd.ShiftDataX(x_bar_list, move);
                    }
                    else
                    {
                        surface_data = m_rd.CombineDrawData(x_bar_list, move, true);
                    }
                }
                else
                {
                    surface_data = m_rd.CombineDrawData(x_bar_list, false, true);
                }

                if (surface_data != null)
                {
                    x_bar_list.Add(surface_data);
                    m_rd.DrawWithDrawData(surface_data);
                }
            }

            // Y bars follow the same rule; surface_data from the X branch is overwritten here, not
            // reused.
            if (error_bar_settings.m_bShowYError && (y_bar_list != null) && (0 < y_bar_list.Count))
            {
                //remember where this surface related to
                if (series.m_axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    if ((zeroMove) && (axisIndex == 0))
                    {
                        surface_data = m_rd.ShiftDataX(y_bar_list, move);
                    }
                    else
                    {
                        surface_data = m_rd.CombineDrawData(y_bar_list, move, true);
                    }
                }
                else
                {
                    surface_data = m_rd.CombineDrawData(y_bar_list, false, true);
                }

                if (surface_data != null)
                {
                    y_bar_list.Add(surface_data);
                    m_rd.DrawWithDrawData(surface_data);
                }
            }

            if (isSkipDeferEndAllowed)
            {
                m_rd.EnableAntiAlias(true);
            }
        }

        /// <summary>
        /// Draws the view's stock series whose m_bBehindLineSeries equals behindLineSeries, so a
        /// call with true and a call with false together cover every stock series as two layers.
        /// Each series on axisX that has a Y axis gets its own clip rectangle, an optional stencil
        /// for its clip areas, a body pass and its event markers.
        /// </summary>
        private void DrawStockSeries(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, double xMin, double xMax, int axisIndex, double origin, int extraIndex, bool behindLineSeries)
        {
            if (m_rd == null)
            {
                return;
            }

            // With no stock series at all, nothing is processed; a filter that leaves the list
            // empty still reaches ProcessStockSeriesList.
            int nStockStickSeries = m_viewXY.m_listStockStickSeries.Count;

            if (nStockStickSeries < 1)
            {
                return;
            }

            IList<SeriesXY.StockSeries> stockStickSeries = new List<SeriesXY.StockSeries>(nStockStickSeries);

            //make an array with needed stock series
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.StockSeries stockseries in this.m_viewXY.m_listStockStickSeries)
            {
                if (behindLineSeries == stockseries.m_bBehindLineSeries)
                {
                    stockStickSeries.Add(stockseries);
                }
            }

            // Geometry for the selected series is prepared before any clipping or drawing below.
            ProcessStockSeriesList(stockStickSeries, extraIndex, origin, axisIndex, axisX, xMin, xMax);

            RectangleRD axisX_graphics_clientarea;

            // Axis index 0 uses the axis's mudcp rectangle and any other index uses mudcq.
            if (axisIndex == 0)
            {
                axisX_graphics_clientarea = axisX.mudcp;
            }
            else
            {
                axisX_graphics_clientarea = axisX.mudcq;
            }

            // Read once for the whole loop, since it depends only on the axis and the index.
            bool isInverted = axisX.mudds(axisIndex);

            // Layered is used when the view has no axis layout.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            foreach (SeriesXY.StockSeries stockseries in stockStickSeries)
            {
                // Series bound to another X axis, or lacking a Y axis, are skipped entirely, event
                // markers included.
                if ((stockseries.m_axisX == axisX) && (stockseries.m_axisY != null))
                {
                    float graphics_top; float graphics_height;

                    stockseries.m_axisY.GetGraphSegmentTopAndHeight(out graphics_top, out graphics_height);

                    RectangleRD segmentRectangle = axisX_graphics_clientarea;

                    RectangleRD vecVolumeBars = axisX_graphics_clientarea;

                    // For an inverted axis 0, the bar area is narrowed to the visible-range page
                    // at index mudcr, which is first checked against the page list; an
                    // out-of-range index keeps the full client area.
                    if (
                        (axisIndex == 0)
                        && isInverted
                        && (axisX.mudcr >= 0)
                        && (axisX.mudcr < axisX.m_drawingSettings.ListVisibleRangePage0.Count))
                    {
                        RectangleRD tmp = axisX.m_drawingSettings.ListVisibleRangePage0[axisX.mudcr].DrawRectangle;
                        tmp.Intersect(vecVolumeBars);
                        vecVolumeBars = tmp;
                    }

                    // Only stacked or segmented layouts restrict drawing to the Y axis's own
                    // strip, which starts at graphics_top with height graphics_height inside the
                    // narrowed area. Otherwise the narrowed area is the clip.
                    if (stockseries.m_bLimitYToStackSegment)
                    {
                        if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
                        {
                            segmentRectangle = new RectangleRD(vecVolumeBars.Left, graphics_top, vecVolumeBars.Width, graphics_height);
                            segmentRectangle.Intersect(vecVolumeBars);

                            m_rd.SetClipRect(segmentRectangle);
                        }
                        else
                        { 
                            m_rd.SetClipRect(vecVolumeBars);
                        }
                    }
                    else
                    {
                        m_rd.SetClipRect(vecVolumeBars);
                    }

                    // With clip areas, the stencil is cleared, filled with the chart fill shape,
                    // and then has the series' clip areas removed before the body pass; the
                    // temporary draw data is disposed immediately.
                    if (stockseries.m_aClipAreas != null)
                    {
                        m_rd.ClearStencil(this.m_colorStencilClear, 0);
                        m_rd.DrawDataAsStencil(this.m_ddFillChartStencil);
                        DrawData transaction = MakeClipAreasDrawData(stockseries, xMin, xMax, graphics_top, graphics_height);
                        m_rd.ClearDataFromStencil(transaction);
                        DrawData.Dispose(transaction);
                    }
                    else
                    {
                        stockseries.muanm = null;
                    }

                    DrawStockSeriesPass(axisIndex, stockseries, vecVolumeBars);

                    // The stencil is disabled only when it was set up above, so the two checks on
                    // m_aClipAreas stay paired.
                    if (stockseries.m_aClipAreas != null)
                    {
                        m_rd.DisableStencil();
                    }

                    // Event markers use segmentRectangle, which is the un-narrowed client area
                    // unless the stacked or segmented branch replaced it.
                    m_rd.SetClipRect(segmentRectangle);

                    RenderSeriesEventMarkers(xMin, xMax, stockseries, axisIndex, extraIndex);
                }
            }

            //reset, for safety
            m_rd.SetClipRect(axisX_graphics_clientarea);
        }

        /// <summary>
        /// Brings the cached stock draw data of one series up to date for one axis index. It either
        /// rebuilds the data from the points or shifts and merges what is cached, then appends the
        /// merged result to the same caches. Axis 0 caches are kept per page index and other
        /// indices use single lists. xMax is stored at the end for the next call to measure the
        /// scroll.
        /// </summary>
        private void UpdateStockGeometry(SeriesXY.StockSeries series, double xMin, double xMax, int axisIndex, double origin)
        {
            // A missing axis triggers an owner refresh first; the second check returns if the axes
            // are still unresolved.
            if ((series.m_axisX == null) || (series.m_axisY == null))
            {
                series.SetSubNodeOwners(m_viewXY);
            }

            if ((series.m_axisX == null) || (series.m_axisY == null))
            {
                return;
            }

            bool zeroMove = false;
            float fMove = 0;

            AxisX axisX = series.m_axisX;

            // An inverted axis 0 with a non-negative mudcr forces a rebuild by marking the points
            // as changed.
            if ((axisX.mudds(axisIndex)) && (axisIndex == 0) && (axisX.mudcr >= 0))
            {
                series.m_aHasPointsChangedSinceLastDrawdataUpdate[axisIndex] = true;
            }

            bool shouldUpdate = series.m_aHasPointsChangedSinceLastDrawdataUpdate[axisIndex];

            // The page index is fetched before the cache checks below, which use it to index the
            // axis 0 caches.
            int arIndex = series.GetAndAddActivePageIndex();

            // For axis 0, a rebuild is also forced when the up and down line caches are both
            // empty, when either starts with a null entry, or, with fixed draw data, when the
            // optimized fill cache is empty or starts with null. Other indices check only the
            // counts.
            if (axisIndex == 0)
            {
                if (
                    (series.m_ddLineDown0[arIndex].ListDrawData.Count + series.m_ddLineUp0[arIndex].ListDrawData.Count < 1) || (
                    ((0 < series.m_ddLineDown0[arIndex].ListDrawData.Count) && (series.m_ddLineDown0[arIndex].ListDrawData[0] == null))
                    || ((0 < series.m_ddLineUp0[arIndex].ListDrawData.Count) && (series.m_ddLineUp0[arIndex].ListDrawData[0] == null))
                    || ((series.m_bFixedDrawData) && (series.m_style == StockStyle.OptimizedCandleStick) && ((series.m_ddOptimizedFill0[arIndex].ListDrawData.Count < 1) || (series.m_ddOptimizedFill0[arIndex].ListDrawData[0] == null)))
                    || ((series.m_bFixedDrawData) && (series.m_style != StockStyle.OptimizedCandleStick) && ((series.m_ddOptimizedFill0[arIndex].ListDrawData.Count < 1) || (series.m_ddOptimizedFill0[arIndex].ListDrawData[0] == null)))
                    ))
                {
                    shouldUpdate = true;
                }
            }
            else if (
                    (series.m_ddLineDown1.Count + series.m_ddLineUp1.Count < 1)
                    || ((series.m_bFixedDrawData) && (series.m_style == StockStyle.OptimizedCandleStick) && (series.m_ddOptimizedFill1.Count < 1))
                )
            {
                shouldUpdate = true;
            }

            double xposx = -1;
            bool backFillRequired = false;
            // Backfill case: when the last data point lies right of where the previous update
            // ended, origin moves back to that end. A previous end of 95 with the last point at
            // 100 sets origin to 95.
            if ((axisX.mudct) && (series.m_iActualDataCount > 0))
            {
                xposx = axisX.DateTimeToAxisValue(series.m_aDataPoints[series.m_iActualDataCount - 1].Date);

                if (series.m_dLinePreviousUpdateLastPointX0 < xposx)
                {
                    backFillRequired = true;
                    origin = series.m_dLinePreviousUpdateLastPointX0;
                }
            }

            // The flag follows the highlight state on every call, whether or not a rebuild
            // happens.
            series.m_bLastTranslation = series.IsHighlighted();

            if (shouldUpdate || backFillRequired)
            {
                // The points-changed flag is cleared before conversion, so a later call rebuilds
                // again only if something sets it anew.
                series.m_dFirstValueToDraw = origin;

                series.m_aHasPointsChangedSinceLastDrawdataUpdate[axisIndex] = false;

                int axisStatsIndex = 0;
                double origin_position = 0;

                // origin_position is the last X reached by the previous update for this axis
                // index; any index other than 0 or 1 keeps 0.
                if (axisIndex == 0)
                {
                    axisStatsIndex = 0;
                    origin_position = series.m_dLinePreviousUpdateLastPointX0;
                }
                else if (axisIndex == 1)
                {
                    axisStatsIndex = 0;
                    origin_position = series.m_dLinePreviousUpdateLastPointX1;
                }

                double yvalYZeroPos = 0;
                StockSeriesPointCoordinates[] coordinates = series.PointsToCoords(xMin, xMax, this.m_iClientSizeW, m_viewXY.m_iMarginLeft, m_viewXY.m_iMarginRight, axisIndex, origin, axisStatsIndex, yvalYZeroPos);

                double originPositionForFix = 0;
                if (axisIndex == 0)
                {
                    originPositionForFix = series.m_dLinePreviousUpdateLastPointX0;
                }
                else
                {
                    originPositionForFix = series.m_dLinePreviousUpdateLastPointX1;
                }

                // An offset is computed only in scrolling mode with mudct, and only while
                // origin_position is not double.MinValue. With backfill it is mtyav of the
                // previous round's maximum minus mtyav of xMax, so values of 412 and 400 give
                // fMove 12. This value is not rounded to whole pixels.
                if ((axisX.mudct) && (origin_position != double.MinValue) && (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling))
                {
                    if (backFillRequired)
                    {
                        fMove = axisX.mtyav(series.m_dLineXAxisMaxPreviousRound, false, null) - axisX.mtyav(xMax, false, null);
                    }
                    else
                    {
                        fMove = axisX.mtyav(origin_position, false, null) - axisX.mtyav(originPositionForFix, false, null);
                    }
                }

                if (coordinates != null)
                {
                    // The new coordinates go to the series by ref, and only when PointsToCoords
                    // returned an array.
                    series.AddDrawData(axisIndex, ref coordinates);
                }
            }
            else if (axisX.mudct)
            {
                // Without a rebuild, the cached geometry moves by the scroll since the previous
                // round, rounded to whole pixels with the remainder kept on the series.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    fMove = axisX.mtyav(series.m_dLineXAxisMaxPreviousRound, false, null) - axisX.mtyav(xMax, false, null);

                    fMove = ShiftInWholePixels(series, fMove);
                }
                // zeroMove is set whenever the axis has mudct and no rebuild happened, even
                // outside scrolling mode.
                zeroMove = true;
            }

            DrawData toSend = null;
            DrawData toSend2 = null;
            DrawData toSend3 = null;
            StockSeriesPointCoordinates[] positions = null;

            if (axisIndex == 0) //axisnumber == 0
            {
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    // With zeroMove the caches are only shifted. The first stored coordinate array
                    // is taken, the list is emptied, and the shifted array is re-added below, so
                    // the list ends up with one entry.
                    if (zeroMove)
                    {
                        toSend = m_rd.ShiftDataX(series.m_ddLineUp0[arIndex].ListDrawData, fMove);
                        toSend2 = m_rd.ShiftDataX(series.m_ddLineDown0[arIndex].ListDrawData, fMove);
                        toSend3 = m_rd.ShiftDataX(series.m_ddOptimizedFill0[arIndex].ListDrawData, fMove);
                        positions = series.m_aCandleStickCoords0[arIndex][0];
                        series.m_aCandleStickCoords0[arIndex].Clear();
                        series.ShiftXData(ref positions, fMove);
                    }
                    else
                    {
                        // When the axis maximum has moved backwards since the previous round, for
                        // example from 120 to 100, the combined data gets no offset.
                        if (series.m_dLineXAxisMaxPreviousRound > xMax)
                        {
                            fMove = 0;
                        }

                        toSend = m_rd.CombineDrawData(series.m_ddLineUp0[arIndex].ListDrawData, fMove, true);
                        toSend2 = m_rd.CombineDrawData(series.m_ddLineDown0[arIndex].ListDrawData, fMove, true);
                        toSend3 = m_rd.CombineDrawData(series.m_ddOptimizedFill0[arIndex].ListDrawData, fMove, true);
                        positions = series.CombineCoordinates(series.m_aCandleStickCoords0[arIndex], fMove);
                    }

                    // Mouse data is shifted by the same fMove as the geometry.
                    series.ShiftMouseData(fMove);
                }
                else
                {
                    // Outside scrolling, fMove is always 0 on this path, because it is only ever
                    // set in scrolling mode.
                    toSend = m_rd.CombineDrawData(series.m_ddLineUp0[arIndex].ListDrawData, false, true);
                    toSend2 = m_rd.CombineDrawData(series.m_ddLineDown0[arIndex].ListDrawData, false, true);
                    toSend3 = m_rd.CombineDrawData(series.m_ddOptimizedFill0[arIndex].ListDrawData, false, true);
                    positions = series.CombineCoordinates(series.m_aCandleStickCoords0[arIndex], fMove);
                }

                // Each merged result is appended only when non-null, so a merge that yields
                // nothing leaves that cache untouched.
                if (toSend != null)
                {
                    series.m_ddLineUp0[arIndex].AddDrawData(toSend);
                }
                if (toSend2 != null)
                {
                    series.m_ddLineDown0[arIndex].AddDrawData(toSend2);
                }
                if (toSend3 != null)
                {
                    series.m_ddOptimizedFill0[arIndex].AddDrawData(toSend3);
                }
                if (positions != null)
                {
                    series.m_aCandleStickCoords0[arIndex].Add(positions);
                }
            }
            else //axisnumer == 1
            {
                // Axis 1 has no shift-only path; in scrolling mode it always merges with fMove as
                // the offset.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Scrolling)
                {
                    toSend = m_rd.CombineDrawData(series.m_ddLineUp1, fMove, true);
                    toSend2 = m_rd.CombineDrawData(series.m_ddLineDown1, fMove, true);
                    toSend3 = m_rd.CombineDrawData(series.m_ddOptimizedFill1, fMove, true);

                    series.ShiftMouseData(fMove);

                    positions = series.CombineCoordinates(series.m_aCandleStickCoords1, fMove);
                }
                else
                {
                    toSend = m_rd.CombineDrawData(series.m_ddLineUp1, false, true);
                    toSend2 = m_rd.CombineDrawData(series.m_ddLineDown1, false, true);
                    toSend3 = m_rd.CombineDrawData(series.m_ddOptimizedFill1, false, true);
                    positions = series.CombineCoordinates(series.m_aCandleStickCoords1, fMove);
                }

                if (toSend != null)
                {
                    series.m_ddLineUp1.Add(toSend);
                }
                if (toSend2 != null)
                {
                    series.m_ddLineDown1.Add(toSend2);
                }
                if (toSend3 != null)
                {
                    series.m_ddOptimizedFill1.Add(toSend3);
                }
                if (positions != null)
                {
                    series.m_aCandleStickCoords1.Add(positions);
                }
            }

            // Stored on every call, rebuilt or not, and read by the next call's scroll
            // calculations.
            series.m_dLineXAxisMaxPreviousRound = xMax;
        }
    }
}

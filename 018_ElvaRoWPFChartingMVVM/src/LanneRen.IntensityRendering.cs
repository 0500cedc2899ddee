/*
 * Draws the intensity series (grid and mesh) of one X axis, and collects the point-line series of
 * that axis for drawing. RenderIntensity loads one shader effect for all series, sized to the
 * largest palette. For each series it then sets clipping, builds a stencil mask from additive,
 * subtractive and clip-area data, rebuilds draw data if needed, and picks a shader variant. It
 * then draws fill, highlight, wireframe, contour lines with labels and node lines.
 * DrawIntensitySeriesFill and the two stencil helpers are called from RenderIntensity.
 * RenderSeries filters line series and hands them to ProcessLineSeriesList. Both entry points
 * accept only layer 0 or 1, and each layer has its own draw data on the series.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.InternalExtensions;
using ElvaRo.Common.InternalExtensions;
using DrawData = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WPF.ChartingMVVM
{
public partial class LightningChart : IWeakEventListener
{
        // The intensity shader variants that RenderIntensity picks. In the bodies below the enum aliases PaletteType.Step and
        // IntensityFillStyle.Transparent are written as their values Uniform and None.
        /// <summary>
        /// Members take consecutive values from 0 in declaration order. Inserting or moving one
        /// renumbers every later entry.
        /// </summary>
        internal enum IntensityEffectShaderIndex
        {
            /// <summary>
            /// Value 0. Stays the choice when a pixel-rendered series has Toned, None or
            /// FromSurfacePoints fill, and when no fill-style branch in RenderIntensity matches.
            /// </summary>
            Original,
            /// <summary>
            /// Values 1 to 3 are chosen for fill style None. Only value 1 goes with skipping the
            /// fill draw, because it is the one case with no fast contour type.
            /// </summary>
            TransparentFillNoContourLine,
            TransparentFillSolidContourLine,
            TransparentFillPalettedContourLine,
            /// <summary>
            /// Values 4 to 6 are chosen for FromSurfacePoints fill on the first iteration of a
            /// series without pixel rendering.
            /// </summary>
            NoFillNoContourLine,
            NoFillSolidContourLine,
            NoFillPalettedContourLine,
            /// <summary>
            /// Values 7 to 9 are the second-iteration (jx == 1) variants of 4 to 6. They are used
            /// only when cross triangulation gives a FromSurfacePoints series two iterations.
            /// </summary>
            NoFillNoContourLineADiv2,
            NoFillSolidContourLineADiv2,
            NoFillPalettedContourLineADiv2,
            /// <summary>
            /// Values 10 to 12 are chosen for Toned fill without pixel rendering. The fill colour
            /// comes from the SolidFillColor parameter.
            /// </summary>
            SolidFillNoContourLine,
            SolidFillSolidContourLine,
            SolidFillPalettedContourLine,
            /// <summary>
            /// Values 13 to 15 are chosen for Paletted fill when the palette type is not Gradient.
            /// The wireframe code also writes 13 as a literal, so this value must not move.
            /// </summary>
            PalettedFillNoContourLine,
            PalettedFillSolidContourLine,
            PalettedFillPalettedContourLine,
            /// <summary>
            /// Values 16 to 18 are chosen for Paletted fill with a Gradient palette. The wireframe
            /// code writes 16 as a literal.
            /// </summary>
            SmoothPalettedFillNoContourLine,
            SmoothPalettedFillSolidContourLine,
            SmoothPalettedFillPalettedContourLine,
            /// <summary>
            /// Values 19 and 20 are used only with pixel rendering and Paletted fill. 19 goes with
            /// a Uniform palette, 20 with any other palette type.
            /// </summary>
            PixelMapPaletted,
            PixelMapSmoothPaletted
        }

    #region Methods
    /// <summary>
    /// Draws every visible intensity series whose resolved X axis is axisX into layer iLayer. Layer
    /// 0 data on a series is kept in paged lists indexed by GetAndAddActivePageIndex, while layer 1
    /// holds single draw data objects, so most drawing steps branch on iLayer. Each series changes
    /// the clip rectangle and cull mode. After the loop these return to the rectangle read at entry
    /// and to Counterclockwise culling.
    /// </summary>
    private void RenderIntensity(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, 
        double dFirstVisibleX, double dLastVisibleX, int iLayer, 
        double dThreeDShiftX, int iYAxisDataMatrixIndex, bool forceUpdateTransformationList)
    {
            // Nothing is drawn while entry 8 of _featureNumbers is zero.
            if (this._featureNumbers[8] == 0) return;

            // Without a renderer or an XY view there is nothing to draw into.
            if ((m_rd == null) || (m_viewXY == null)) return;
            // Only layers 0 and 1 exist. Every other value returns before any render state is
            // touched.
            if ((iLayer < 0) || (iLayer > 1)) return;

            IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase> listIntensitySeries;
            // The list is read per call from the view, so it reflects the series currently
            // attached to axisX.
            listIntensitySeries = this.m_viewXY.GetIntensitySeriesOfAxisX(axisX);
            if (listIntensitySeries.Count < 1) return;

            // The scan stops at the first visible series. If none is visible, the method returns
            // before an effect is loaded or the stencil rectangle is built.
            bool bThereAreVisibleSeriresToDraw = false;
            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase isb in listIntensitySeries)
            {
                if (isb.m_bVisible != false)
                {
                    bThereAreVisibleSeriresToDraw = true;
                    break;
                }
            }
            if (bThereAreVisibleSeriresToDraw == false) return;

            #region find palette with maximum steps and check whether there is series with non-smooth fill (normal effect or stencilled effect is needed)

            // The first pass looks only at visible series with a palette of at least one step. It
            // records the largest step count and whether any such series needs the effect.
            int iMaxSteps = 0;
            bool bSurfaceNeedsAnEffect = false;

            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase isb in listIntensitySeries)
            {
                if (isb.m_bVisible == true)
                {
                    if (isb.m_palette != null)
                    {
                        if (isb.m_palette.m_listSteps != null)
                        {
                            int iSteps = isb.m_palette.m_listSteps.Count;
                            if (iSteps >= 1)
                            {
                                if (iSteps > iMaxSteps) iMaxSteps = iSteps;

                                if (isb != null)
                                {
                                    // SetSubNodeOwners is called here only for the series this
                                    // pass examines. Series without palette steps do not get it in
                                    // this pass.
                                    isb.SetSubNodeOwners(m_viewXY);
                                }

                                if (isb.NeedsAnEffect() == true) bSurfaceNeedsAnEffect = true;
                            }
                        }
                    }
                }
            }

            System.Object objEffect = null;
            // The effect is loaded once for the whole call with the largest step count found. For
            // example, palettes of 5 and 12 steps load it with 12, so one effect serves every
            // series. It stays null when no examined series needs an effect.
            if (bSurfaceNeedsAnEffect) objEffect = this.m_rd.LoadEffect(EffectFlags.IntensityEffect2D, new int[] { iMaxSteps });

            #endregion

            bool bSkipSeries = false;

            // Each series narrows its own copy of this rectangle. The original is put back after
            // the loop.
            ElvaRo.RenderingDefinitions.RectangleRD rectClip = m_rd.GetClipRect();

            // Layered is assumed when the view has no axis layout object. Under Layered, series
            // are never limited to a Y segment.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null) yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // The full inner graph rectangle is built once and cached as m_ddFillChartStencil. It
            // serves as the base mask whenever clip areas or contour labels must be cut out of an
            // otherwise empty stencil.
            if (m_ddFillChartStencil == null)
            {
                m_rd.MakeRectangle(m_viewXY.m_drawRoundGraphRectInside, 0.0, ColorRD.White, ColorRD.White, ref m_ddFillChartStencil);
            }

            foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase isb in listIntensitySeries)
            {
                // A series flagged with a grid that is too big is skipped entirely: no stencil,
                // fill, wireframe or contour drawing.
                if (isb.m_intensityGridIsTooBig == false)
                {
                    // When the view has no Y axis list, the count is 0.
                    int iYAxisNumbers = (this.m_viewXY.m_listYAxes == null) ? 0 : this.m_viewXY.m_listYAxes.Count;
                    // An out-of-range Y index falls back to 0. For example, 2 Y axes and index 3
                    // becomes 0. With no Y axes, the index also becomes 0, and the axis lookup
                    // below then skips the series because 0 <= 0.
                    if (iYAxisNumbers <= isb.m_iAssignYAxisIndex) isb.m_iAssignYAxisIndex = 0;

                    if (isb.m_iAssignYAxisIndex >= 0 && isb.m_iAssignXAxisIndex >= 0)
                    {
                        // bSkipSeries is declared once outside the loop and passed by ref. The
                        // value muaob leaves in it decides whether this series is drawn.
                        isb.muaob(ref bSkipSeries);

                        if (isb.m_bVisible == true)
                        {
                            if(isb.m_bVisible == true && bSkipSeries == false)
                            { 
                                // From here on, bSurfaceNeedsAnEffect describes only the current
                                // series. All later effect calls for this series depend on it.
                                if (isb.NeedsAnEffect() == true)
                                {
                                    bSurfaceNeedsAnEffect = true;

                                    // The shared effect loaded above becomes current. If it is not
                                    // loaded, the series is skipped rather than drawn without its
                                    // shader.
                                    this.m_rd.CurrentEffectSet(objEffect);
                                    if (!this.m_rd.CurrentEffectLoaded())
                                        continue;
                                }
                                else
                                {
                                    bSurfaceNeedsAnEffect = false;
                                    // With no current effect, every effect parameter and pass call
                                    // below is bypassed, and geometry is drawn with the renderer's
                                    // plain state.
                                    this.m_rd.CurrentEffectSet(null);
                                }

                                // Missing axis references are resolved from the assigned indices
                                // and cached on the series. An index that is still out of range
                                // skips the series.
                                if (isb.m_axisY == null)
                                {
                                    if (isb.m_iAssignYAxisIndex < 0) continue;
                                    if (iYAxisNumbers <= isb.m_iAssignYAxisIndex) continue;
                                    isb.m_axisY = this.m_viewXY.m_listYAxes[isb.m_iAssignYAxisIndex];
                                }

                                if (isb.m_axisX == null)
                                {
                                    if (isb.m_iAssignXAxisIndex < 0) continue;
                                    int iXAxisNumbers = (this.m_viewXY.m_listXAxes == null) ? 0 : this.m_viewXY.m_listXAxes.Count;
                                    if (iXAxisNumbers <= isb.m_iAssignXAxisIndex) continue;
                                    isb.m_axisX = this.m_viewXY.m_listXAxes[isb.m_iAssignXAxisIndex];
                                }

                                // Series whose resolved X axis is another axis are skipped here.
                                // That axis's own call draws them.
                                if (axisX == isb.m_axisX)
                                {
                                    float graphSegmentTop;
                                    float graphSegmentHeight;
                                    isb.m_axisY.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);

                                    RectangleRD rectSeries = rectClip;

                                    // In Stacked or Segmented layouts, the clip is narrowed to the
                                    // Y axis segment. For example, clip top 0 and height 400 with
                                    // segment top 200 and height 150 gives a rectangle from 200 to
                                    // 350, intersected with the clip.
                                    if (isb.m_bLimitYToStackSegment)
                                    {
                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            rectSeries = new RectangleRD(rectClip.Left, graphSegmentTop, rectClip.Width, graphSegmentHeight);
                                            rectSeries.Intersect(rectClip);
                                        }
                                    }

                                    // The series' clip is set before any stencil or draw call, so
                                    // stencil writes are clipped the same way.
                                    this.m_rd.SetClipRect(rectSeries);

                                    // The stencil is cleared for each series, so one series' mask
                                    // never affects the next. Cull mode None lets triangles of
                                    // either winding draw.
                                    this.m_rd.ClearStencil(this.m_colorStencilClear, 0);
                                    this.m_rd.SetRenderState(RenderState.CullMode, Cull.None);

                                    #region rebuild surface drawdata if necessary

                                    // Changed points in this layer, or a forced transformation
                                    // update, make the series invalidate its stencil before it is
                                    // used.
                                    if (isb.m_aHasPointsChangedSinceLastDrawdataUpdate[iLayer] == true ||
                                        forceUpdateTransformationList == true)
                                    {
                                        isb.InvalidateStencil();
                                    }

                                    bool bStencilBufferEnabled = false;

                                    // Additive areas are written first. Their return value tells
                                    // the subtractive step and the clip-area step whether the
                                    // stencil already holds anything.
                                    if (isb.m_intensitySeriesStencil != null && isb.m_intensitySeriesStencil.m_listAdditiveStencilData != null && 0 < isb.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                    {
                                        bStencilBufferEnabled = this.EngageAdditiveStencilData(isb);
                                    }

                                    if (isb.m_intensitySeriesStencil != null && isb.m_intensitySeriesStencil.m_listSubtractiveStencilData != null && 0 < isb.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                    {
                                        this.EngageSubtractiveStencilData(isb, bStencilBufferEnabled);
                                    }

                                    // Clip areas are built for the visible X range and segment,
                                    // then cut out of the stencil. The temporary draw data is
                                    // disposed at once.
                                    if (isb.m_aClipAreas != null && isb.m_aClipAreas.Count > 0)
                                    {
                                        DrawData ddClipAreas = MakeClipAreasDrawData(isb, dFirstVisibleX, dLastVisibleX, graphSegmentTop, graphSegmentHeight);

                                        // Without additive data, the full graph rectangle is
                                        // written first, so the clip areas are cut out of a full
                                        // mask rather than from an empty stencil.
                                        if (bStencilBufferEnabled == false)
                                        {
                                            m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                        }
                                        m_rd.ClearDataFromStencil(ddClipAreas);

                                        DrawData.Dispose(ddClipAreas);
                                    }
                                    else
                                    {
                                        isb.muanm = null;
                                    }

                                    // bFastFill is set later only for a None fill without fast
                                    // contours. When set, the fill draw is skipped while wireframe
                                    // and contour drawing still run.
                                    bool bFastFill = false;

                                    // A forced update sets the changed flag, so the rebuild test
                                    // below always holds in that case.
                                    if (forceUpdateTransformationList) isb.m_aHasPointsChangedSinceLastDrawdataUpdate[iLayer] = true;

                                    // Draw data is rebuilt when points changed, or when the layer
                                    // has neither a static vertex buffer nor draw data, for
                                    // example on the first draw of layer 1.
                                    if (isb.m_aHasPointsChangedSinceLastDrawdataUpdate[iLayer] == true 
                                        || (iLayer == 0 && isb.m_vbStaticSurface0 == null && isb.m_ddIntensity0 == null)
                                        || (iLayer == 1 && isb.m_vbStaticSurface1 == null && isb.m_ddIntensity1 == null)
                                        )
                                    {
                                        float graphSegmentTop1;
                                        float graphSegmentHeight1;
                                        // The segment passed to RebuildDrawData is read from the Y
                                        // axis list at the series' assigned index.
                                        this.m_viewXY.m_listYAxes[isb.m_iAssignYAxisIndex].GetGraphSegmentTopAndHeight(out graphSegmentTop1, out graphSegmentHeight1);

                                        isb.RebuildDrawData(dFirstVisibleX, dLastVisibleX, iLayer, graphSegmentTop1, graphSegmentHeight1);
                                    }

                                    #endregion

                                    bool bPixelRendering = false;
                                    ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries gridSeries = null;
                                    // Pixel rendering is possible only for IntensityGridSeries.
                                    // Every other series keeps bPixelRendering false and
                                    // gridSeries null.
                                    if (isb is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
                                    {
                                        gridSeries = (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)isb;
                                        bPixelRendering = gridSeries.m_bPixelRendering;
                                    }

                                    if (bSurfaceNeedsAnEffect == true)
                                    {
                                        // Parameters shared by all iterations of this series are
                                        // set once here: technique, tone colour, contour line
                                        // colour and half the contour zone range.
                                        this.m_rd.CurrentEffectSetTechnique("IntensityEffect");
                                        this.m_rd.CurrentEffectSetValue("SolidFillColor", isb.m_toneColor.ToRawColor4());
                                        this.m_rd.CurrentEffectSetValue("ContourLineColor", isb.m_contourLineStyle.m_color.ToRawColor4());

                                        // The shader receives half the fast contour zone range,
                                        // for example 10.0 becomes 5.0f.
                                        this.m_rd.CurrentEffectSetValue("ContourZoneHeightPer2", (float)(isb.m_dFastContourZoneRange / 2.0));
                                    }

                                    // Example: cross triangulation gives 2 iterations (jx 0 and
                                    // 1), but pixel rendering forces 1, because the pixel map has
                                    // no cross variant.
                                    int iIterationCount = 1;
                                    if (isb.m_bUseCrossTriangulating == true) iIterationCount++;
                                    if(isb is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
                                    {
                                        bPixelRendering = gridSeries.m_bPixelRendering;
                                        if(bPixelRendering == true) iIterationCount = 1;
                                    }

                                    bool bUsePixelMapColors = false;
                                    // Each iteration draws one triangulation. jx is passed on as
                                    // iResolution, so 0 draws the primary mesh and 1 draws the
                                    // cross mesh.
                                    for (int jx = 0; jx < iIterationCount; jx++)
                                    {
                                        if (bSurfaceNeedsAnEffect == true)
                                        {
                                            // Palette parameters are set for each iteration, with
                                            // the second argument true only on the cross
                                            // iteration.
                                            this.SetPaletteShaderParameters(isb.m_palette, (jx == 1));
                                        }

                                        LightningChart.IntensityEffectShaderIndex sh = LightningChart.IntensityEffectShaderIndex.Original;
                                        if (bPixelRendering == true)
                                        {
                                            // Under pixel rendering, Toned and FromSurfacePoints
                                            // draw with pixel map colours, so no pass is begun,
                                            // and None skips the fill. Only Paletted sets a
                                            // PixelMap shader. Paletted, and any other fill style,
                                            // also sends the min and max values.
                                            bool bSetMinMax = true;
                                            if (isb.m_fillStyle == IntensityFillStyle.Toned)
                                            {
                                                bUsePixelMapColors = true;
                                                bSetMinMax = false;
                                            }
                                            else if (isb.m_fillStyle == IntensityFillStyle.None)
                                            {
                                                bFastFill = true;
                                                bSetMinMax = false;
                                            }
                                            else if (isb.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                                            {
                                                bUsePixelMapColors = true;
                                                bSetMinMax = false;
                                            }
                                            else if (isb.m_fillStyle == IntensityFillStyle.Paletted)
                                            {
                                                // This branch tests for Uniform, while the non-pixel
                                                // Paletted branch tests for Gradient. A palette type
                                                // that is neither therefore maps to a smooth variant
                                                // here but to a stepped variant there.
                                                if (isb.m_palette.m_type == PaletteType.Uniform)
                                                {
                                                    sh = IntensityEffectShaderIndex.PixelMapPaletted;
                                                }
                                                else
                                                {
                                                    sh = IntensityEffectShaderIndex.PixelMapSmoothPaletted;
                                                }
                                            }

                                            if (bSurfaceNeedsAnEffect == true)
                                            {
                                                if (bSetMinMax == true)
                                                {
                                                    // The grid's pixel map value range is passed so the
                                                    // shader can map values onto the palette.
                                                    this.m_rd.CurrentEffectSetValue<float>("PixelMapMinValue", gridSeries.m_fPixelMapMinValue);
                                                    this.m_rd.CurrentEffectSetValue<float>("PixelMapMaxValue", gridSeries.m_fPixelMapMaxValue);
                                                }
                                            }
                                        }
                                        else if (isb.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                                        {
                                            // FromSurfacePoints always uses a NoFill variant. The
                                            // contour type picks None, solid or paletted lines,
                                            // and the cross iteration switches to the ADiv2 forms.
                                            if (jx == 0)
                                            {
                                                sh = IntensityEffectShaderIndex.NoFillNoContourLine;
                                                if (isb.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                                    sh = IntensityEffectShaderIndex.NoFillSolidContourLine;
                                                else if (isb.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                                    sh = IntensityEffectShaderIndex.NoFillPalettedContourLine;
                                            }
                                            else
                                            {
                                                sh = IntensityEffectShaderIndex.NoFillNoContourLineADiv2;
                                                if (isb.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                                    sh = IntensityEffectShaderIndex.NoFillSolidContourLineADiv2;
                                                else if (isb.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                                    sh = IntensityEffectShaderIndex.NoFillPalettedContourLineADiv2;
                                            }
                                        }
                                        else if (isb.m_fillStyle == IntensityFillStyle.Paletted)
                                        {
                                            // Only Gradient palettes get the smooth variants;
                                            // every other palette type gets the stepped variants.
                                            if (isb.m_palette.m_type == PaletteType.Gradient)
                                            {
                                                sh = IntensityEffectShaderIndex.SmoothPalettedFillNoContourLine;
                                                if (isb.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                                    sh = IntensityEffectShaderIndex.SmoothPalettedFillSolidContourLine;
                                                else if (isb.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                                    sh = IntensityEffectShaderIndex.SmoothPalettedFillPalettedContourLine;
                                            }
                                            else
                                            {
                                                sh = IntensityEffectShaderIndex.PalettedFillNoContourLine;
                                                if (isb.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                                    sh = IntensityEffectShaderIndex.PalettedFillSolidContourLine;
                                                else if (isb.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                                    sh = IntensityEffectShaderIndex.PalettedFillPalettedContourLine;
                                            }
                                        }
                                        else if (isb.m_fillStyle == IntensityFillStyle.Toned)
                                        {
                                            // Toned fill selects the SolidFill variants, shaded
                                            // with SolidFillColor. The contour type picks the line
                                            // form.
                                            sh = IntensityEffectShaderIndex.SolidFillNoContourLine;
                                            if (isb.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                                sh = IntensityEffectShaderIndex.SolidFillSolidContourLine;
                                            else if (isb.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                                sh = IntensityEffectShaderIndex.SolidFillPalettedContourLine;
                                        }
                                        else if (isb.m_fillStyle == IntensityFillStyle.None)
                                        {
                                            // With no fill and no fast contour type there is
                                            // nothing for the shader to draw, so the fill is
                                            // skipped entirely.
                                            sh = IntensityEffectShaderIndex.TransparentFillNoContourLine;
                                            bFastFill = true;
                                            if (isb.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                            {
                                                sh = IntensityEffectShaderIndex.TransparentFillSolidContourLine;
                                                bFastFill = false;
                                            }
                                            else if (isb.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                            {
                                                sh = IntensityEffectShaderIndex.TransparentFillPalettedContourLine;
                                                bFastFill = false;
                                            }
                                        }

                                        if (bSurfaceNeedsAnEffect == true)
                                        {
                                            // The enum is sent as its integer value, for example
                                            // SolidFillSolidContourLine as 11. The commit makes
                                            // the pending values take effect before drawing.
                                            this.m_rd.CurrentEffectSetValue("ShaderIndex", (int)sh);
                                            this.m_rd.CurrentEffectCommitChanges();
                                        }

                                        if (bFastFill == false)
                                        {
                                            // draw fill of the intensity graph

                                            bool bIsHighlighted = isb.IsHighlighted();
                                            // The highlight state of this draw is stored on the
                                            // series as m_bLastTranslation.
                                            isb.m_bLastTranslation = bIsHighlighted;

                                            // Only mesh series get an anti-aliased fill.
                                            // Anti-aliasing is switched off again after the fill
                                            // for every series type.
                                            if (isb is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries)
                                            {
                                                m_rd.EnableAntiAlias(true);
                                            }

                                            // A highlighted pixel-rendered series draws its base
                                            // fill with pixel map colours. bUsePixelMapColors is
                                            // declared outside the iteration loop, so once set it
                                            // stays set for this series.
                                            if (bIsHighlighted == true && bPixelRendering == true)
                                            {
                                                bUsePixelMapColors = true;
                                            }

                                            if(bSurfaceNeedsAnEffect == true)
                                            { 
                                                // One Begin/End pair wraps the base fill and any
                                                // highlight overlay. Pass 0 is opened only when
                                                // pixel map colours are not used.
                                                this.m_rd.CurrentEffectBegin();
                                                if (bUsePixelMapColors == false) this.m_rd.CurrentEffectBeginPass(0);
                                            }

                                            this.DrawIntensitySeriesFill(isb, iLayer, jx, bPixelRendering);

                                            if (bSurfaceNeedsAnEffect == true)
                                            {
                                                if (bUsePixelMapColors == false) this.m_rd.CurrentEffectEndPass();
                                            }

                                            // The highlight draws the same geometry a second time
                                            // with a shading pass. It uses pass 1 normally, pass 2
                                            // for pixel rendering with a Gradient palette, and
                                            // pass 3 for other pixel rendering.
                                            if (bIsHighlighted == true)
                                            {
                                                int iPass0 = 1;
                                                if (bPixelRendering == true)
                                                {
                                                    if (isb.m_palette.m_type == PaletteType.Gradient) iPass0 = 2;
                                                    else iPass0 = 3;
                                                }

                                                if (isb.m_mouseHighlight == Highlight.Blink)
                                                {
                                                    // Each blinking highlight counts as one active
                                                    // effect, even when the series draws without a
                                                    // shader.
                                                    m_iActiveEffectCount++;
                                                    
                                                    if (bSurfaceNeedsAnEffect == true)
                                                    {
                                                        // Blink shades halfway (0.5) toward the chart's
                                                        // blink gradient colour.
                                                        this.m_rd.CurrentEffectSetValue("ShadeToColor", this.m_colorBlinkGradient.ToRawColor4());
                                                        this.m_rd.CurrentEffectSetValue("ShadePosition", 0.5f);
                                                        this.m_rd.CurrentEffectCommitChanges();

                                                        this.m_rd.CurrentEffectBeginPass(iPass0);
                                                    }

                                                    this.DrawIntensitySeriesFill(isb, iLayer, jx, bPixelRendering);

                                                    if (bSurfaceNeedsAnEffect == true)
                                                    {
                                                        this.m_rd.CurrentEffectEndPass();
                                                    }
                                                }
                                                else if (isb.m_mouseHighlight == Highlight.Simple)
                                                {
                                                    if (bSurfaceNeedsAnEffect == true)
                                                    {
                                                        // Simple highlight shades halfway toward the default
                                                        // simple-highlight gradient colour.
                                                        this.m_rd.CurrentEffectSetValue("ShadeToColor", ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient).ToRawColor4());
                                                        this.m_rd.CurrentEffectSetValue("ShadePosition", 0.5f);
                                                        this.m_rd.CurrentEffectCommitChanges();

                                                        this.m_rd.CurrentEffectBeginPass(iPass0);
                                                    }

                                                    this.DrawIntensitySeriesFill(isb, iLayer, jx, bPixelRendering);

                                                    if (bSurfaceNeedsAnEffect == true)
                                                    {
                                                        this.m_rd.CurrentEffectEndPass();
                                                    }
                                                }
                                            }

                                            if (bSurfaceNeedsAnEffect == true)
                                            {
                                                this.m_rd.CurrentEffectEnd();
                                            }

                                            // Anti-aliasing is switched off for all series, which
                                            // undoes the mesh setting above.
                                            m_rd.EnableAntiAlias(false);
                                        }
                                    }

                                    #region draw wireframe

                                    // Layer 0 draws from the page at this index. Layer 1 keeps 0
                                    // and uses single draw data objects.
                                    int drawDataIndex = 0;
                                    if (iLayer == 0) drawDataIndex = isb.GetAndAddActivePageIndex();

                                    // Plain and source-point-coloured wireframes are drawn the
                                    // same way: the first draw data of the page for layer 0, or
                                    // the single object for layer 1.
                                    if (isb.m_wireframeType == SurfaceWireframeType.Wireframe || isb.m_wireframeType == SurfaceWireframeType.Dots)
                                    {
                                        if (iLayer == 0)
                                        {
                                            if (isb.m_ddWireframe0 != null)
                                            {
                                                if (0 < isb.m_ddWireframe0.Count)
                                                {
                                                    if (0 < isb.m_ddWireframe0[drawDataIndex].ListDrawData.Count)
                                                    {
                                                        m_rd.DrawWithDrawData(isb.m_ddWireframe0[drawDataIndex].ListDrawData[0]);
                                                    }
                                                }
                                            }
                                        }
                                        if (iLayer == 1)
                                        {
                                            if (isb.m_ddWireframe1 != null)
                                            {
                                                m_rd.DrawWithDrawData(isb.m_ddWireframe1);
                                            }
                                        }
                                    }
                                    else if (isb.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored || isb.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored)
                                    {
                                        if (iLayer == 0)
                                        {
                                            if (isb.m_ddWireframe0 != null)
                                            {
                                                if (isb.m_ddWireframe0 != null)
                                                {
                                                    if (0 < isb.m_ddWireframe0.Count)
                                                    {
                                                        if (0 < isb.m_ddWireframe0[drawDataIndex].ListDrawData.Count)
                                                        {
                                                            m_rd.DrawWithDrawData(isb.m_ddWireframe0[drawDataIndex].ListDrawData[0]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        if (iLayer == 1)
                                        {
                                            if (isb.m_ddWireframe1 != null)
                                            {
                                                m_rd.DrawWithDrawData(isb.m_ddWireframe1);
                                            }
                                        }
                                    }
                                    else if (isb.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue || isb.m_wireframeType == SurfaceWireframeType.DotsPaletted)
                                    {
                                        // Paletted wireframes use the intensity shader when an
                                        // effect is loaded, with the same index as fill: 13
                                        // (PalettedFillNoContourLine) for Uniform palettes and 16
                                        // (SmoothPalettedFillNoContourLine) otherwise. Without an
                                        // effect they are drawn plain.
                                        if (m_rd.CurrentEffectLoaded() == true)
                                        {
                                            this.m_rd.CurrentEffectSetTechnique("IntensityEffect");
                                            if (isb.m_palette.m_type == PaletteType.Uniform)
                                            {
                                                this.m_rd.CurrentEffectSetValue("ShaderIndex", 13);
                                            }
                                            else
                                            {
                                                this.m_rd.CurrentEffectSetValue("ShaderIndex", 16);
                                            }

                                            // SetWireframePaletteShaderParameters supplies the
                                            // wireframe's palette values before the effect begins.
                                            SetWireframePaletteShaderParameters(isb);
                                            this.m_rd.CurrentEffectBegin();

                                            this.m_rd.CurrentEffectBeginPass(0);
                                            if (iLayer == 0)
                                            {
                                                if (isb.m_ddWireframe0.Count > 0)
                                                {
                                                    if (isb.m_ddWireframe0 != null)
                                                    {
                                                        if (0 < isb.m_ddWireframe0.Count)
                                                        {
                                                            if (0 < isb.m_ddWireframe0[drawDataIndex].ListDrawData.Count)
                                                            {
                                                                m_rd.DrawWithDrawData(isb.m_ddWireframe0[drawDataIndex].ListDrawData[0]);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (iLayer == 1)
                                            {
                                                if (isb.m_ddWireframe1 != null)
                                                {
                                                    m_rd.DrawWithDrawData(isb.m_ddWireframe1);
                                                }
                                            }
                                            this.m_rd.CurrentEffectEndPass();
                                            this.m_rd.CurrentEffectEnd();


                                        }
                                        else
                                        {
                                            if (iLayer == 0)
                                            {
                                                if (isb.m_ddWireframe0.Count > 0)
                                                {
                                                    if (isb.m_ddWireframe0 != null)
                                                    {
                                                        if (0 < isb.m_ddWireframe0.Count)
                                                        {
                                                            if (0 < isb.m_ddWireframe0[drawDataIndex].ListDrawData.Count)
                                                            {
                                                                m_rd.DrawWithDrawData(isb.m_ddWireframe0[drawDataIndex].ListDrawData[0]);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            if (iLayer == 1)
                                            {
                                                if (isb.m_ddWireframe1 != null)
                                                {
                                                    m_rd.DrawWithDrawData(isb.m_ddWireframe1);
                                                }
                                            }
                                        }

                                    }

                                    #endregion

                                    #region draw contour lines

                                    if (iLayer == 0)
                                    {
                                        // The contour-line page index is fetched again from
                                        // GetAndAddActivePageIndex instead of reusing the
                                        // wireframe index.
                                        drawDataIndex = isb.GetAndAddActivePageIndex();

                                        if (0 < isb.m_aDDContourLines0.Count)
                                        {
                                            // Contour lines are anti-aliased only when their style
                                            // asks for Normal anti-aliasing.
                                            m_rd.EnableAntiAlias((isb.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal) ? true : false);
                                            DrawData ddImage = null;

                                            #region contour labels clear stencil

                                            int labelCount = 0;
                                            // When labels are shown, each label's rotated
                                            // rectangle is cut out of the stencil before the lines
                                            // are drawn, leaving the text area free of lines.
                                            if (isb.m_contourLabelsOptions.m_bVisible == true && isb.m_aDDContourLabels0 != null)
                                            {
                                                labelCount = isb.m_aDDContourLabels0.Count;

                                                // The full-graph base mask is written only when no
                                                // additive, subtractive or clip-area data filled the
                                                // stencil earlier. Otherwise the cut-outs are taken
                                                // from the existing mask.
                                                if (isb.m_intensitySeriesStencil == null || isb.m_intensitySeriesStencil.m_listAdditiveStencilData == null || 0 >= isb.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                                {
                                                    if ((isb.m_intensitySeriesStencil == null || isb.m_intensitySeriesStencil.m_listSubtractiveStencilData == null || 0 >= isb.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count) && (isb.m_aClipAreas == null || isb.m_aClipAreas.Count == 0))
                                                    {
                                                        m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                                    }
                                                }

                                                for (int ili = 0; ili < labelCount; ili++)
                                                {
                                                    RectangleRD rectR = isb.m_aDDContourLabels0[ili].m_rectFTextMeasured;
                                                    // A white rectangle is built at the label's measured
                                                    // bounds and rotated by the label's angle. It is
                                                    // cleared from the stencil and disposed immediately.
                                                    ddImage = m_rd.MakeRectangleRotatedDrawData(rectR, isb.m_aDDContourLabels0[ili].m_dAngle, ColorRD.White);
                                                    m_rd.ClearDataFromStencil(ddImage);
                                                    DrawData.DisposeAndNull(ref ddImage);
                                                }
                                            }

                                            #endregion

                                            foreach (ElvaRo.RenderingEngine.DrawData ddContourLine in isb.m_aDDContourLines0[drawDataIndex].ListDrawData)
                                                m_rd.DrawWithDrawData(ddContourLine);

                                            // The stencil is disabled before the labels, so the
                                            // label cut-outs do not hide the labels themselves.
                                            m_rd.DisableStencil();

                                            #region contour labels rotated strings

                                            // For the labels, the series' additive and subtractive
                                            // areas are written into the stencil again.
                                            // DrawRotatedContourStringBatch receives true only
                                            // when at least one of them was present.
                                            if (isb.m_contourLabelsOptions.m_bVisible == true && isb.m_aDDContourLabels0 != null)
                                            {
                                                bool bStencil = false;
                                                if (isb.m_intensitySeriesStencil != null && isb.m_intensitySeriesStencil.m_listAdditiveStencilData != null && 0 < isb.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                                {
                                                    // bStencilBufferEnabled is overwritten here, so the
                                                    // subtractive step sees whether the additive areas
                                                    // wrote anything this time.
                                                    bStencilBufferEnabled = this.EngageAdditiveStencilData(isb);
                                                    bStencil = true;
                                                }

                                                if (isb.m_intensitySeriesStencil != null && isb.m_intensitySeriesStencil.m_listSubtractiveStencilData != null && 0 < isb.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                                {
                                                    this.EngageSubtractiveStencilData(isb, bStencilBufferEnabled);
                                                    bStencil = true;
                                                }

                                                if (bStencil)
                                                    m_rd.DrawRotatedContourStringBatch(isb.m_aDDContourLabels0, true);
                                                else
                                                    m_rd.DrawRotatedContourStringBatch(isb.m_aDDContourLabels0, false);

                                            }

                                            #endregion

                                            m_rd.EnableAntiAlias(false);
                                        }
                                    }
                                    else
                                    {
                                        if(isb.m_aDDContourLines1 != null)
                                        { 
                                            // Layer 1 keeps all contour lines in one list rather
                                            // than in pages. The rest follows the layer 0 steps.
                                            m_rd.EnableAntiAlias((isb.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal) ? true : false);
                                            DrawData ddImage = null;

                                            #region contour labels clear stencil

                                            int labelCount = 0;
                                            if (isb.m_contourLabelsOptions.m_bVisible == true && isb.m_aDDContourLabels1 != null)
                                            {
                                                labelCount = isb.m_aDDContourLabels1.Count;

                                                if (isb.m_intensitySeriesStencil == null || isb.m_intensitySeriesStencil.m_listAdditiveStencilData == null || 0 >= isb.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                                {
                                                    if ((isb.m_intensitySeriesStencil == null || isb.m_intensitySeriesStencil.m_listSubtractiveStencilData == null || 0 >= isb.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count) && (isb.m_aClipAreas == null || isb.m_aClipAreas.Count == 0))
                                                    {
                                                        m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                                                    }
                                                }

                                                for (int ili = 0; ili < labelCount; ili++)
                                                {
                                                    RectangleRD rectR = isb.m_aDDContourLabels1[ili].m_rectFTextMeasured;
                                                    // On layer 1 only the middle half of each label's
                                                    // height is cut out. For example, Y 100 and height
                                                    // 20 become Y 105 and height 10.
                                                    rectR.Y += rectR.Height / 4.0F;
                                                    rectR.Height = rectR.Height / 2.0F;
                                                    ddImage = m_rd.MakeRectangleRotatedDrawData(rectR, isb.m_aDDContourLabels1[ili].m_dAngle, ColorRD.White);
                                                    m_rd.ClearDataFromStencil(ddImage);
                                                    DrawData.Dispose(ddImage);
                                                }

                                                DrawData.DisposeAndNull(ref ddImage);
                                            }

                                            #endregion

                                            // Every contour line draw data of layer 1 is drawn
                                            // under the current stencil.
                                            foreach (ElvaRo.RenderingEngine.DrawData ddContourLine in isb.m_aDDContourLines1)
                                                m_rd.DrawWithDrawData(ddContourLine);

                                            m_rd.DisableStencil();

                                            #region contour labels rotated strings

                                            if (isb.m_contourLabelsOptions.m_bVisible == true && isb.m_aDDContourLabels1 != null)
                                            {
                                                bool bStencil = false;
                                                if (isb.m_intensitySeriesStencil != null && isb.m_intensitySeriesStencil.m_listAdditiveStencilData != null && 0 < isb.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                                {
                                                    bStencilBufferEnabled = this.EngageAdditiveStencilData(isb);
                                                    bStencil = true;
                                                }

                                                if (isb.m_intensitySeriesStencil != null && isb.m_intensitySeriesStencil.m_listSubtractiveStencilData != null && 0 < isb.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                                {
                                                    this.EngageSubtractiveStencilData(isb, bStencilBufferEnabled);
                                                    bStencil = true;
                                                }

                                                if (bStencil == true)
                                                    m_rd.DrawRotatedContourStringBatch(isb.m_aDDContourLabels1, true);
                                                else
                                                    m_rd.DrawRotatedContourStringBatch(isb.m_aDDContourLabels1, false);

                                            }

                                            #endregion

                                            m_rd.EnableAntiAlias(false);
                                        }
                                    }

                                    #endregion

                                    #region draw lines connecting XY series nodes

                                    if (iLayer == 0)
                                    {
                                        // Node connecting lines are drawn anti-aliased from the
                                        // same page as the wireframe. Layer 1 uses its single
                                        // object when present.
                                        if (0 < isb.m_ddNodes0[drawDataIndex].ListDrawData.Count)
                                        {
                                            m_rd.EnableAntiAlias(true);
                                            m_rd.DrawWithDrawData(isb.m_ddNodes0[drawDataIndex].ListDrawData[0]);
                                            m_rd.EnableAntiAlias(false);
                                        }
                                    }
                                    else
                                    {
                                        if(isb.m_ddNodes1 != null)
                                        {
                                            m_rd.EnableAntiAlias(true);
                                            m_rd.DrawWithDrawData(isb.m_ddNodes1);
                                            m_rd.EnableAntiAlias(false);
                                        }
                                    }

                                    #endregion

                                    // The stencil is disabled at the end of each series. The next
                                    // series clears it again before use.
                                    m_rd.DisableStencil();
                                }
                            }
                        }
                    }
                }
            }

            // Culling and the clip rectangle return to their values from before the loop, for
            // whatever the chart draws next.
            this.m_rd.SetRenderState(RenderState.CullMode, ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
            this.m_rd.SetClipRect(rectClip);
        }

    /// <summary>
    /// Writes all additive stencil areas of the series into the stencil and returns true if any
    /// area held at least one draw data item. The caller must first check that the additive list is
    /// non-null and non-empty, because the list is used without a null check.
    /// </summary>
    private bool EngageAdditiveStencilData(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries)
    {
            bool bStencilBufferEnabled = false;

            IList<ElvaRo.WPF.ChartingMVVM.Maps.StencilArea> listPAcrossTileData = intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData;

            int count = listPAcrossTileData.Count;
            for (int i = 0; i < count; i++)
            {
                if (listPAcrossTileData[i].m_listStencil != null)
                {
                    int listCount = listPAcrossTileData[i].m_listStencil.Count;
                    // With bIgnoreHoles, every item of an area is written as filled. Otherwise
                    // each item is drawn or cleared according to its flag.
                    bool bIgnoreHoles = listPAcrossTileData[i].m_bIgnoreHoles;
                    for (int j = 0; j < listCount; j++)
                    {
                        DrawData[] ddArea = listPAcrossTileData[i].m_listStencil[j];
                        if (ddArea != null)
                        {
                            if (ddArea.Length > 0)
                            {
                                bStencilBufferEnabled = true;
                                // The flag array m_listbClockwise[j] runs in parallel with the
                                // draw data array m_listStencil[j]. A true entry marks a hole,
                                // which is cleared from the stencil instead of drawn into it.
                                bool[] aIsHole = listPAcrossTileData[i].m_listbClockwise[j];

                                int aLength = ddArea.Length;
                                if (bIgnoreHoles == true)
                                {
                                    for (int k = 0; k < aLength; k++)
                                    {
                                        m_rd.DrawDataAsStencil(ddArea[k]);
                                    }
                                }
                                else
                                {
                                    for (int k = 0; k < aLength; k++)
                                    {
                                        if (aIsHole[k] == true)
                                        {
                                            m_rd.ClearDataFromStencil(ddArea[k]);
                                        }
                                        else
                                        {
                                            m_rd.DrawDataAsStencil(ddArea[k]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return bStencilBufferEnabled;
        }

    /// <summary>
    /// Removes subtractive areas from the stencil. bSomethingHasBeenRenderedBefore tells whether an
    /// additive step wrote anything first. The caller must check that the subtractive list is
    /// non-null and non-empty.
    /// </summary>
    private void EngageSubtractiveStencilData(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries, bool bSomethingHasBeenRenderedBefore)
    {
            IList<ElvaRo.WPF.ChartingMVVM.Maps.StencilArea> listPAcrossTileData = intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData;

            int count = listPAcrossTileData.Count;
            for (int i = 0; i < count; i++)
            {
                if (listPAcrossTileData[i].m_listStencil != null)
                {
                    int listCount = listPAcrossTileData[i].m_listStencil.Count;
                    bool bIgnoreHoles = listPAcrossTileData[i].m_bIgnoreHoles;
                    for (int j = 0; j < listCount; j++)
                    {
                        DrawData[] ddArea = listPAcrossTileData[i].m_listStencil[j];
                        if (ddArea != null)
                        {
                            if (ddArea.Length > 0)
                            {
                                bool[] aIsHole = listPAcrossTileData[i].m_listbClockwise[j];

                                int aLength = ddArea.Length;
                                if (bIgnoreHoles == true)
                                {
                                    // With bIgnoreHoles, only non-hole items are cleared, and only
                                    // if something was rendered before; with an empty stencil this
                                    // branch does nothing.
                                    if (bSomethingHasBeenRenderedBefore == true)
                                    {
                                        for (int k = 0; k < aLength; k++)
                                        {
                                            if (aIsHole[k] == false)
                                            {
                                                m_rd.ClearDataFromStencil(ddArea[k]);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without bIgnoreHoles the flags are reversed from the
                                    // additive step: holes of a subtractive area are drawn back
                                    // into the stencil and outer parts are cleared.
                                    if (bSomethingHasBeenRenderedBefore == true)
                                    {
                                        for (int k = 0; k < aLength; k++)
                                        {
                                            if (aIsHole[k] == true)
                                            {
                                                m_rd.DrawDataAsStencil(ddArea[k]);
                                            }
                                            else
                                            {
                                                m_rd.ClearDataFromStencil(ddArea[k]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // With nothing rendered before, only the holes are
                                        // written, so the stencil ends up holding just those
                                        // holes.
                                        for (int k = 0; k < aLength; k++)
                                        {
                                            if (aIsHole[k] == true)
                                            {
                                                m_rd.DrawDataAsStencil(ddArea[k]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

    /// <summary>
    /// Draws the fill geometry of one series for a layer. An iResolution of 0 draws the primary
    /// triangulation; any other value draws the cross triangulation. The order of preference is
    /// pixel map, then static vertex and index buffers, then paged or single draw data. A non-grid
    /// series with bPixelMeshGenerated true draws nothing.
    /// </summary>
    private void DrawIntensitySeriesFill(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries, int iLayer, int iResolution, bool bPixelMeshGenerated)
    {
            if (iLayer == 0)   //1st
            {
                if (iResolution == 0) //X
                {
                    if (bPixelMeshGenerated)
                    {
                        if (intensitySeries is IntensityGridSeries)
                        {
                            IntensityGridSeries igs = (IntensityGridSeries)intensitySeries;
                            // Sampler addressing for stage 0 is switched to Border with a border
                            // colour of zero for the pixel map draw, then set back afterwards.
                            const TextureAddress defaultTextureAddress = TextureAddress.Wrap;
                            TextureAddress t1 = defaultTextureAddress;
                            TextureAddress t2 = defaultTextureAddress;
                            int iBorderColor = 0;
                            // When the renderer can't report sampler state, the values set back
                            // are Wrap addressing and border colour 0.
                            if (m_rd.SupportGettingSamplerState())
                            {
                                t1 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
                                t2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
                                iBorderColor = m_rd.GetSamplerState(0, SamplerState.BorderColor);
                            }
                            
                            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, 0x00000000);
                            m_rd.DrawWithDrawData(igs.m_ddPixelMap0);

                            m_rd.SetSamplerState(0, SamplerState.AddressU, t1);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, t2);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, iBorderColor);
                        }
                    }
                    else if (intensitySeries.m_vbStaticSurface0 != null)
                    {
                        // The static path needs the vertex buffer, the index buffer, the draw data
                        // type and the stride together. All four come from the series.
                        m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_vbStaticSurface0, intensitySeries.m_ibStaticSurface0, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_iVertexStrideSize);
                    }
                    else
                    {
                        // Layer 0 draws only the first draw data of the active page, and only when
                        // that page has any.
                        int iActivePageIndex = intensitySeries.GetAndAddActivePageIndex();
                        if (0 < intensitySeries.m_ddIntensity0[iActivePageIndex].ListDrawData.Count)
                            m_rd.DrawWithDrawData(intensitySeries.m_ddIntensity0[iActivePageIndex].ListDrawData[0]);
                    }
                }
                else if (intensitySeries.m_ibStaticSurfaceCross0 != null)
                {
                    // The cross triangulation reuses the primary vertex buffer with its own index
                    // buffer, so only the indices differ between the two passes.
                    m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_vbStaticSurface0, intensitySeries.m_ibStaticSurfaceCross0, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_iVertexStrideSize);
                }
                else
                {
                    int iActivePageIndex = intensitySeries.GetAndAddActivePageIndex();
                    if (intensitySeries.m_ddIntensityCross0[iActivePageIndex].ListDrawData.Count > 0)
                        m_rd.DrawWithDrawData(intensitySeries.m_ddIntensityCross0[iActivePageIndex].ListDrawData[0]);
                }
            }
            else if (iLayer == 1)
            {
                if (iResolution == 0)
                {
                    if (bPixelMeshGenerated)
                    {
                        if (intensitySeries is IntensityGridSeries)
                        {
                            IntensityGridSeries igs = (IntensityGridSeries)intensitySeries;
                            const TextureAddress defaultTextureAddress = TextureAddress.Wrap;
                            TextureAddress t1 = defaultTextureAddress;
                            TextureAddress t2 = defaultTextureAddress;
                            int iBorderColor = 0;
                            if (m_rd.SupportGettingSamplerState())
                            {
                                t1 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
                                t2 = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
                                iBorderColor = m_rd.GetSamplerState(0, SamplerState.BorderColor);
                            }

                            m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, 0x00000000);
                            m_rd.DrawWithDrawData(igs.m_ddPixelMap1);

                            m_rd.SetSamplerState(0, SamplerState.AddressU, t1);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, t2);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, iBorderColor);
                        }
                    }
                    else if (intensitySeries.m_vbStaticSurface1 != null)
                    {
                        m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_vbStaticSurface1, intensitySeries.m_ibStaticSurface1, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_iVertexStrideSize);
                    }
                    else
                    {
                        // Layer 1 has no pages: the single fill object is drawn as it stands.
                        m_rd.DrawWithDrawData(intensitySeries.m_ddIntensity1);
                    }
                }
                else if (intensitySeries.m_ibStaticSurfaceCross1 != null)
                {
                    m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_vbStaticSurface1, intensitySeries.m_ibStaticSurfaceCross1, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_iVertexStrideSize);
                }
                else
                {
                    m_rd.DrawWithDrawData(intensitySeries.m_ddIntensityCross1);
                }
            }
        }    

    /// <summary>
    /// Returns true as soon as one event marker of the series is visible. A null marker list counts
    /// as empty, so the method returns false.
    /// </summary>
    private bool HasVisibleSeriesEventMarker(ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase seriesBase)
    {
        int iChartOverlays = (null != seriesBase.m_listSeriesEventMarkers) ? seriesBase.m_listSeriesEventMarkers.Count : 0;
        for (int i = 0; i < iChartOverlays; i++)
        {
            if (seriesBase.m_listSeriesEventMarkers[i].m_bVisible)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects the point-line series of axisX that must be processed and passes them to
    /// ProcessLineSeriesList in one call. The same layer guard as RenderIntensity applies.
    /// </summary>
    private void RenderSeries(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX,
        double dFirstVisibleX, double dLastVisibleX, int iLayer, 
        double dThreeDShiftX, int iYAxisDataMatrixIndex, bool forceUpdateTransformationList)
    {
        if (m_rd == null)
        {
            return;
        }
        if (iLayer < 0 || iLayer > 1)
        {
            return;
        }

        IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase> listLineSeries =
            this.m_viewXY.GetLineSeriesOfAxisX(axisX);

        List<ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase> lineSeries = new List<ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase>();

        foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.PointLineSeriesBase plsb in listLineSeries)
        {
            // A series is collected when it is visible and needs neighbour cleaning, or when any
            // of its event markers is visible. Markers are checked even on hidden series, so they
            // can still be processed.
            if (true == plsb.m_bVisible && plsb.IsNeighbourCleaningNeeded())
            {
                lineSeries.Add(plsb);
            }
            else if (true == HasVisibleSeriesEventMarker(plsb))
            {
                lineSeries.Add(plsb);
            }

            // Sub-node owners are set for every series of the axis, including those not
            // collected for drawing.
            if (null != plsb)
            {
                plsb.SetSubNodeOwners(this.m_viewXY);
            }
        }

        // ProcessLineSeriesList is not called when no series qualified.
        if (0 < lineSeries.Count)
        {
            ProcessLineSeriesList(lineSeries, iYAxisDataMatrixIndex, dThreeDShiftX, iLayer, dFirstVisibleX, dLastVisibleX, forceUpdateTransformationList);
        }
    }
        #endregion
}
}

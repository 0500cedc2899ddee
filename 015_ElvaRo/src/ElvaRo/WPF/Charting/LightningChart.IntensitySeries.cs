/*
 * Draws every intensity series bound to one X axis through the rendering device m_rd. For each
 * series it sets a clip rectangle, builds a stencil from additive and subtractive stencil areas
 * and clip areas, and rebuilds geometry when the series is flagged or has none. It then picks a
 * shader mode from the fill style, contour line type, palette type and pixel rendering, and draws
 * the fill in one or two passes with optional highlight passes. Wireframe, contour lines with
 * label cutouts, and the rbnog or rbnoh draw data follow. targetIndex 0 or 1 chooses between two
 * parallel sets of draw data on each series, and the enum's order fixes the integer mode sent to
 * the shader.
 */
namespace ElvaRo.WPF.Charting
{
    using System;
    using System.Collections.Generic;

    using ElvaRo.WPF.Charting.Maps;
    using ElvaRo.WPF.Charting.SeriesXY;

    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.WPF.Charting.Axes;
    using ElvaRo.WPF.Charting.Views.ViewXY;

    using T105 = global::ElvaRo.RenderingDefinitions.RenderState;
    using T703 = global::ElvaRo.RenderingDefinitions.Cull;
    using T705 = global::ElvaRo.RenderingDefinitions.TextureAddress;

    partial class LightningChart
    {
        /// <summary>
        /// rangeMin and rangeMax are handed to the geometry rebuild (rbmkd) and to
        /// CreateClipAreaData. forceUpdate invalidates each series' stencil and forces a rebuild
        /// for targetIndex. freeDrawData frees the draw data of the first visible series found
        /// before anything is drawn.
        /// </summary>
        private void DrawIntensitySeriesOfAxisX(Axes.AxisX axisX, double rangeMin, double rangeMax, int targetIndex, double unusedValue, int unusedIndex, bool forceUpdate, bool freeDrawData = false)
        {
            // These guards all return before any render state, clip rectangle or stencil is
            // changed, so an early exit leaves nothing to restore.
            if (_featureNumbers[8] == 0)
            {
                return;
            }

            if ((m_rd == null) || (m_viewXY == null))
            {
                return;
            }

            // targetIndex indexes per-series arrays such as rbnem and selects between two field
            // sets. 0 uses the rbnoi, rbnny, rbnoc, rbnoe and rbnog collections indexed by
            // rbnps(). 1 uses the single rbnoj, rbnnz, rbnod, rbnof and rbnoh items.
            if ((targetIndex < 0) || (targetIndex > 1))
            {
                return;
            }

            IList<IntensitySeriesBase> seriesList = m_viewXY.GetIntensitySeriesOfAxisX(axisX);

            if (seriesList.Count < 1)
            {
                return;
            }

            // The scan stops at the first visible series, so it only proves that one exists. When
            // freeDrawData is set, only that series has FreeDrawData(false) and FreeDrawData()
            // called.
            bool anyVisible = false;

            foreach (IntensitySeriesBase visibleSeries in seriesList)
            {
                if (visibleSeries.m_bVisible)
                {
                    if (freeDrawData)
                    {
                        visibleSeries.FreeDrawData(false);
                        visibleSeries.FreeDrawData();
                    }

                    anyVisible = true;
                    break;
                }
            }

            if (!anyVisible)
            {
                return;
            }

            // maxPaletteSteps becomes the largest step count among visible series with a non-empty
            // palette, so one loaded effect fits all of them. For example, palettes of 3 and 7
            // steps give 7, while a series whose palette has 0 steps is neither counted nor given
            // the view as parent.
            int maxPaletteSteps = 0;
            bool useEffect = false;

            foreach (IntensitySeriesBase paletteSeries in seriesList)
            {
                if (paletteSeries.m_bVisible && (paletteSeries.m_palette != null) && (paletteSeries.m_palette.m_listSteps != null))
                {
                    int stepCount = paletteSeries.m_palette.m_listSteps.Count;

                    if (stepCount >= 1)
                    {
                        if (stepCount > maxPaletteSteps)
                        {
                            maxPaletteSteps = stepCount;
                        }

                        // rbrjb runs for every visible paletted series before the effect is
                        // created, and NeedsAnEffect decides whether any of them needs the effect at all.
                        paletteSeries.SetNewParent(m_viewXY);

                        if (paletteSeries.NeedsAnEffect())
                        {
                            useEffect = true;
                        }
                    }
                }
            }

            // The effect is null when no visible paletted series asked for it. Per-series code
            // below only binds it when that series' NeedsAnEffect returns true.
            object effect = useEffect ? m_rd.LoadEffect(EffectFlags.IntensityEffect2D, new int[] { maxPaletteSteps }) : null;
            // skipSeries is passed by reference to each series' before-rendering event, which can
            // set it to skip drawing.
            bool skipSeries = false;
            // The clip rectangle current on entry is the base clip for every series and is put
            // back after the loop.
            RectangleRD graphArea = m_rd.GetClipRect();

            // Without an axis layout object the layout counts as Layered, so no series is limited
            // to its Y segment.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;

            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // rbjem is a white rectangle made once from m_viewXY.rblup and kept in a field. It is
            // drawn into the stencil as a full-area base whenever clip areas or label cutouts must
            // be cleared and no additive stencil has been drawn.
            if (rbjem == null)
            {
                m_rd.MakeRectangle(m_viewXY.rblup, 0, ColorRD.White, ColorRD.White, ref rbjem);
            }

            foreach (IntensitySeriesBase series in seriesList)
            {
                if (series.m_intensityGridIsTooBig)
                {
                    continue;
                }

                // An assigned Y index past the end of the Y axis list is reset to 0 on the series
                // itself, and the reset persists. For example, with 2 Y axes an index of 5 becomes
                // 0.
                int yAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

                if (yAxisCount <= series.m_iAssignYAxisIndex)
                {
                    series.m_iAssignYAxisIndex = 0;
                }

                if ((series.m_iAssignYAxisIndex < 0) || (series.m_iAssignXAxisIndex < 0))
                {
                    continue;
                }

                // The event is raised before the visibility test, so it also fires for hidden
                // series that pass the index checks.
                series.RaiseBeforeSeriesRenderingEvent(ref skipSeries);
                if (!series.m_bVisible || skipSeries)
                {
                    continue;
                }

                // useEffect is reassigned per series, so all later effect calls follow this
                // series' own need. A series that needs the effect is skipped entirely when no
                // effect is loaded, for example because none was created above.
                if (series.NeedsAnEffect())
                {
                    useEffect = true;
                    m_rd.CurrentEffectSet(effect);

                    if (!m_rd.CurrentEffectLoaded())
                    {
                        continue;
                    }
                }
                else
                {
                    useEffect = false;
                    m_rd.CurrentEffectSet(null);
                }

                // Axes missing on the series are resolved from the assigned indices and stored on
                // the series. Later frames then reuse them without a list lookup.
                if (series.m_axisY == null)
                {
                    if ((series.m_iAssignYAxisIndex < 0) || (yAxisCount <= series.m_iAssignYAxisIndex))
                    {
                        continue;
                    }

                    series.m_axisY = m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex];
                }
                if (series.m_axisX == null)
                {
                    if (series.m_iAssignXAxisIndex < 0)
                    {
                        continue;
                    }

                    if ((m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0) <= series.m_iAssignXAxisIndex)
                    {
                        continue;
                    }

                    series.m_axisX = m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
                }
                // This filter runs after axis resolution, so series on other X axes still get
                // their axes resolved.
                if (axisX != series.m_axisX)
                {
                    continue;
                }

                // The Y axis segment top and height limit the clip in stacked layouts and are
                // passed to CreateClipAreaData.
                series.m_axisY.GetGraphSegmentTopAndHeight(out float segmentTop, out float segmentHeight);

                RectangleRD clipRect = graphArea;

                // With Stacked or Segmented layouts, the clip is narrowed vertically to the axis
                // segment and intersected with the graph area. For example, a segment at top 100
                // with height 200 inside a graph area from 50 to 450 clips to 100..300.
                if (series.m_bLimitYToStackSegment)
                {
                    if ((yAxesLayout == YAxesLayout.Stacked) || (yAxesLayout == YAxesLayout.Segmented))
                    {
                        clipRect = new RectangleRD(graphArea.Left, segmentTop, graphArea.Width, segmentHeight);
                        clipRect.Intersect(graphArea);
                    }
                }

                // The stencil is cleared to 0 for each series, so stencil shapes from the previous
                // series do not mask this one.
                m_rd.SetClipRect(clipRect);
                m_rd.ClearStencil(rbjad, 0);

                // Culling is switched off so that triangles of either winding are drawn. It is set
                // back to Counterclockwise only after all series.
                m_rd.SetRenderState(T105.CullMode, T703.None);

                // A pending rebuild flag for this target, or forceUpdate, invalidates the stencil
                // before the stencil areas are drawn into it.
                if (series.rbnem[targetIndex] | forceUpdate)
                {
                    series.InvalidateStencil();
                }

                // stencilUsed is true only when DrawAdditiveStencils found a non-empty polygon.
                // DrawSubtractiveStencils behaves differently depending on it.
                bool stencilUsed = false;

                if ((series.m_intensitySeriesStencil != null) && (series.m_intensitySeriesStencil.m_listAdditiveStencilData != null) && (0 < series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count))
                {
                    stencilUsed = DrawAdditiveStencils(series);
                }

                if ((series.m_intensitySeriesStencil != null) && (series.m_intensitySeriesStencil.m_listSubtractiveStencilData != null) && (0 < series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count))
                {
                    DrawSubtractiveStencils(series, stencilUsed);
                }

                // With clip areas, the stencil needs content to clear from. If no additive stencil
                // was drawn, the full rectangle rbjem is written first. The clip area shapes are
                // then cleared out of it, and their temporary draw data is disposed at once.
                if ((series.m_aClipAreas != null) && (series.m_aClipAreas.Count > 0))
                {
                    global::ElvaRo.RenderingEngine.DrawData clipTarget = this.CreateClipAreaData(series, rangeMin, rangeMax, segmentTop, segmentHeight);

                    if (!stencilUsed)
                    {
                        m_rd.DrawDataAsStencil(rbjem);
                    }

                    m_rd.ClearDataFromStencil(clipTarget);
                    global::ElvaRo.RenderingEngine.DrawData.Dispose(clipTarget);
                }
                else
                {
                    series.m_aClipAreasInternal = null;
                }

                bool skipDraw = false;
                // forceUpdate sets the flag for this target, which guarantees the rebuild just
                // below.
                if (forceUpdate)
                {
                    series.rbnem[targetIndex] = true;
                }

                // && binds tighter than ||, so geometry is rebuilt when the flag is set or when
                // the target has no geometry in either form. For example, with targetIndex 1 and
                // both rbnoj and rbnnz null, rbmkd runs even when rbnem[1] is false.
                if (series.rbnem[targetIndex] || ((targetIndex == 0) && (series.rbnoi == null) && (series.rbnny == null) || (targetIndex == 1) && (series.rbnoj == null) && (series.rbnnz == null)))
                {
                    float top = 0f;
                    float height = 0f;

                    // The segment is read again from the Y axis at the assigned index, not from
                    // series.m_axisY.
                    m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex].GetGraphSegmentTopAndHeight(out top, out height);
                    series.rbmkd(rangeMin, rangeMax, targetIndex, top, height);
                }

                bool pixelRendering = false;

                IntensityGridSeries gridSeries = null;

                // Only grid series can render as a pixel map. For every other series
                // pixelRendering stays false and gridSeries stays null.
                if (series is IntensityGridSeries)
                {
                    gridSeries = (IntensityGridSeries)series;
                    pixelRendering = gridSeries.m_bPixelRendering;
                }

                // The technique and the values shared by all passes are set once per series: the
                // rbnnx color, the contour line color, and half of m_dFastContourZoneRange. For
                // example, a range of 10 is sent as 5f.
                if (useEffect)
                {
                    m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(80992));
                    m_rd.CurrentEffectSetValue(tawgm.rbqwg(80912), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.rbnnx));
                    m_rd.CurrentEffectSetValue(tawgm.rbqwg(80903), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(series.m_contourLineStyle.m_color));
                    m_rd.CurrentEffectSetValue(tawgm.rbqwg(80944), (float)(series.m_dFastContourZoneRange / 2));
                }

                // One pass normally and two with cross triangulating, so pass index 1 only occurs
                // then. Pixel rendering forces a single pass.
                int passCount = 1;

                if (series.m_bUseCrossTriangulating)
                {
                    ++passCount;
                }

                if (series is IntensityGridSeries)
                {
                    pixelRendering = gridSeries.m_bPixelRendering;

                    if (pixelRendering)
                    {
                        passCount = 1;
                    }
                }

                bool skipDefaultPass = false;

                // Each pass chooses its own shader mode. Pass 1 chooses the ADiv2 variants when
                // the fill comes from surface points.
                for (int pass = 0; pass < passCount; pass++)
                {
                    if (useEffect)
                    {
                        // The palette is uploaded per pass, and the flag tells UpdatePaletteColorsInternal whether this
                        // is the second, cross-triangulated pass.
                        UpdatePaletteColorsInternal(series.m_palette, pass == 1);
                    }

                    // Original (0) remains when no branch below changes it. This is the case in
                    // pixel rendering with Toned, None or FromSurfacePoints fills.
                    IntensityEffectShaderIndex renderMode = IntensityEffectShaderIndex.Original;

                    if (pixelRendering)
                    {
                        bool setTextures = true;

                        // In pixel rendering, Toned and FromSurfacePoints still draw but skip the
                        // default shader pass. None does not draw the fill at all.
                        if (series.m_fillStyle == IntensityFillStyle.Toned)
                        {
                            skipDefaultPass = true;
                            setTextures = false;
                        }
                        else if (series.m_fillStyle == IntensityFillStyle.None)
                        {
                            skipDraw = true;
                            setTextures = false;
                        }
                        else if (series.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                        {
                            skipDefaultPass = true;
                            setTextures = false;
                        }
                        else if (series.m_fillStyle == IntensityFillStyle.Paletted)
                        {
                            // In pixel rendering only Uniform palettes use the stepped pixel map
                            // mode, and every other palette type uses the smooth one.
                            if (series.m_palette.m_type == PaletteType.Uniform)
                            {
                                renderMode = IntensityEffectShaderIndex.PixelMapPaletted;
                            }
                            else
                            {
                                renderMode = IntensityEffectShaderIndex.PixelMapSmoothPaletted;
                            }
                        }

                        // The pixel map minimum and maximum go to the shader only when setTextures
                        // stayed true, which is the case for Paletted and for fill styles not
                        // tested above.
                        if (useEffect)
                        {
                            if (setTextures)
                            {
                                m_rd.CurrentEffectSetValue(tawgm.rbqwg(80942), gridSeries.m_fPixelMapMinValue);
                                m_rd.CurrentEffectSetValue(tawgm.rbqwg(80863), gridSeries.m_fPixelMapMaxValue);
                            }
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                    {
                        // Pass 0 uses the plain no-fill modes, and the second, cross-triangulated
                        // pass uses the ADiv2 variants. The contour line type picks none, solid or
                        // paletted lines in both.
                        if (pass == 0)
                        {
                            renderMode = IntensityEffectShaderIndex.NoFillNoContourLine;

                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                renderMode = IntensityEffectShaderIndex.NoFillSolidContourLine;
                            }
                            else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                            {
                                renderMode = IntensityEffectShaderIndex.NoFillPalettedContourLine;
                            }
                        }
                        else
                        {
                            renderMode = IntensityEffectShaderIndex.NoFillNoContourLineADiv2;

                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                renderMode = IntensityEffectShaderIndex.NoFillSolidContourLineADiv2;
                            }
                            else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                            {
                                renderMode = IntensityEffectShaderIndex.NoFillPalettedContourLineADiv2;
                            }
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.Paletted)
                    {
                        // Outside pixel rendering the test is reversed: only Gradient palettes use
                        // the smooth modes, and every other palette type uses the stepped
                        // PalettedFill modes.
                        if (series.m_palette.m_type == PaletteType.Gradient)
                        {
                            renderMode = IntensityEffectShaderIndex.SmoothPalettedFillNoContourLine;

                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                renderMode = IntensityEffectShaderIndex.SmoothPalettedFillSolidContourLine;
                            }
                            else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                            {
                                renderMode = IntensityEffectShaderIndex.SmoothPalettedFillPalettedContourLine;
                            }
                        }
                        else
                        {
                            renderMode = IntensityEffectShaderIndex.PalettedFillNoContourLine;

                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                renderMode = IntensityEffectShaderIndex.PalettedFillSolidContourLine;
                            }
                            else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                            {
                                renderMode = IntensityEffectShaderIndex.PalettedFillPalettedContourLine;
                            }
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.Toned)
                    {
                        renderMode = IntensityEffectShaderIndex.SolidFillNoContourLine;

                        if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                        {
                            renderMode = IntensityEffectShaderIndex.SolidFillSolidContourLine;
                        }
                        else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                        {
                            renderMode = IntensityEffectShaderIndex.SolidFillPalettedContourLine;
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.None)
                    {
                        // A None fill is drawn only when one of the fast zone contour types
                        // needs it; otherwise skipDraw stays true. skipDraw is never reset inside
                        // the loop, so it then also holds for later passes.
                        renderMode = IntensityEffectShaderIndex.TransparentFillNoContourLine;
                        skipDraw = true;

                        if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                        {
                            renderMode = IntensityEffectShaderIndex.TransparentFillSolidContourLine;
                            skipDraw = false;
                        }
                        else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                        {
                            renderMode = IntensityEffectShaderIndex.TransparentFillPalettedContourLine;
                            skipDraw = false;
                        }
                    }

                    // The mode is sent as its integer value, so it depends on the enum order, and
                    // the commit makes all values set so far take effect before drawing.
                    if (useEffect)
                    {
                        m_rd.CurrentEffectSetValue(tawgm.rbqwg(80840), (int)renderMode);
                        m_rd.CurrentEffectCommitChanges();
                    }

                    if (!skipDraw)
                    {
                        // The highlight state is stored on the series, so later code can tell how
                        // it was last drawn.
                        bool highlighted = series.IsHighlighted();
                        series.m_bIsDrawnHighlighted = highlighted;

                        // Mesh series are drawn with anti-aliasing, which is turned off again
                        // after the highlight passes.
                        if (series is IntensityMeshSeries)
                        {
                            m_rd.EnableAntiAlias(true);
                        }

                        // A highlighted pixel-map series skips the default effect pass, so its
                        // base fill is drawn without pass 0 begun. This flag also stays set for
                        // later passes.
                        if (highlighted & pixelRendering)
                        {
                            skipDefaultPass = true;
                        }

                        // Every pass begun is ended through the same skipDefaultPass test at the
                        // EndPass below. CurrentEffectEnd closes the Begin after the highlight
                        // passes.
                        if (useEffect)
                        {
                            m_rd.CurrentEffectBegin();

                            if (!skipDefaultPass)
                            {
                                m_rd.CurrentEffectBeginPass(0);
                            }
                        }

                        DrawIntensitySeriesFill(series, targetIndex, pass, pixelRendering);

                        if (useEffect && !skipDefaultPass)
                        {
                            m_rd.CurrentEffectEndPass();
                        }

                        // The highlight pass index is 1 for geometry. Pixel maps use 2 for
                        // Gradient palettes and 3 for any other palette type, and gridSeries is
                        // non-null there because pixelRendering is only set for grid series.
                        if (highlighted)
                        {
                            int highlightPass = 1;

                            if (pixelRendering)
                            {
                                if (gridSeries.m_palette.m_type == PaletteType.Gradient)
                                {
                                    highlightPass = 2;
                                }
                                else
                                {
                                    highlightPass = 3;
                                }
                            }

                            // Blink highlighting redraws the fill with the rbiwi color at 0.5
                            // through the highlight pass, and increments rbixa on every such draw.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                rbixa++;

                                if (useEffect)
                                {
                                    m_rd.CurrentEffectSetValue(tawgm.rbqwg(80892), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(rbiwi));
                                    m_rd.CurrentEffectSetValue(tawgm.rbqwg(80865), 0.5f);
                                    m_rd.CurrentEffectCommitChanges();
                                    m_rd.CurrentEffectBeginPass(highlightPass);
                                }

                                DrawIntensitySeriesFill(series, targetIndex, pass, pixelRendering);

                                if (useEffect)
                                {
                                    m_rd.CurrentEffectEndPass();
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                // Simple highlighting redraws the fill the same way, but with the
                                // default simple highlight gradient color.
                                if (useEffect)
                                {
                                    m_rd.CurrentEffectSetValue(tawgm.rbqwg(80892), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(DefaultColors.SimpleHighlightGradient.ToColorRD()));
                                    m_rd.CurrentEffectSetValue(tawgm.rbqwg(80865), 0.5f);
                                    m_rd.CurrentEffectCommitChanges();
                                    m_rd.CurrentEffectBeginPass(highlightPass);
                                }

                                DrawIntensitySeriesFill(series, targetIndex, pass, pixelRendering);

                                if (useEffect)
                                {
                                    m_rd.CurrentEffectEndPass();
                                }
                            }
                        }

                        if (useEffect)
                        {
                            m_rd.CurrentEffectEnd();
                        }

                        m_rd.EnableAntiAlias(false);
                    }
                }

                // Only target 0 picks an entry of the draw data collections through rbnps().
                // Target 1 uses single draw data items.
                int drawDataIndex = 0;

                if (targetIndex == 0)
                {
                    drawDataIndex = series.rbnps();
                }

                // Plain and source-point-colored wireframes or dots draw the same fields here
                // without setting a shader mode. The first draw data of the selected entry is used
                // for target 0.
                if ((series.m_wireframeType == SurfaceWireframeType.Wireframe) || (series.m_wireframeType == SurfaceWireframeType.Dots))
                {
                    if ((targetIndex == 0) && (series.rbnoc != null) && (0 < series.rbnoc.Count) && (0 < series.rbnoc[drawDataIndex].ListDrawData.Count))
                    {
                        m_rd.DrawWithDrawData(series.rbnoc[drawDataIndex].ListDrawData[0]);
                    }

                    if ((targetIndex == 1) && (series.rbnod != null))
                    {
                        m_rd.DrawWithDrawData(series.rbnod);
                    }
                }
                else if ((series.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored) || (series.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored))
                {
                    if ((targetIndex == 0) && (series.rbnoc != null) && (series.rbnoc != null) && (0 < series.rbnoc.Count) && (0 < series.rbnoc[drawDataIndex].ListDrawData.Count))
                    {
                        m_rd.DrawWithDrawData(series.rbnoc[drawDataIndex].ListDrawData[0]);
                    }

                    if ((targetIndex == 1) && (series.rbnod != null))
                    {
                        m_rd.DrawWithDrawData(series.rbnod);
                    }
                }
                else if ((series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue) || (series.m_wireframeType == SurfaceWireframeType.DotsPaletted))
                {
                    // Paletted wireframes use shader mode 13 for Uniform (stepped) palettes and 16
                    // otherwise. Without rbrdr they are drawn with no shader set.
                    if (m_rd.CurrentEffectLoaded())
                    {
                        // Modes 13 and 16 are PalettedFillNoContourLine and
                        // SmoothPalettedFillNoContourLine in the enum order below.
                        m_rd.CurrentEffectSetTechnique(tawgm.rbqwg(80992));

                        if (series.m_palette.m_type == PaletteType.Uniform)
                        {
                            m_rd.CurrentEffectSetValue(tawgm.rbqwg(80840), 13);
                        }
                        else
                        {
                            m_rd.CurrentEffectSetValue(tawgm.rbqwg(80840), 16);
                        }

                        // Palette colors are uploaded before Begin, so the paletted pass reads the
                        // current palette.
                        UpdateSurfacePaletteColors(series);
                        m_rd.CurrentEffectBegin();
                        m_rd.CurrentEffectBeginPass(0);

                        if ((targetIndex == 0) && (series.rbnoc.Count > 0) && (series.rbnoc != null) && (0 < series.rbnoc.Count) && (0 < series.rbnoc[drawDataIndex].ListDrawData.Count))
                        {
                            m_rd.DrawWithDrawData(series.rbnoc[drawDataIndex].ListDrawData[0]);
                        }

                        if ((targetIndex == 1) && (series.rbnod != null))
                        {
                            m_rd.DrawWithDrawData(series.rbnod);
                        }

                        m_rd.CurrentEffectEndPass();
                        m_rd.CurrentEffectEnd();
                    }
                    else
                    {
                        if ((targetIndex == 0) && (series.rbnoc.Count > 0) && (series.rbnoc != null) && (0 < series.rbnoc.Count) && (0 < series.rbnoc[drawDataIndex].ListDrawData.Count))
                        {
                            m_rd.DrawWithDrawData(series.rbnoc[drawDataIndex].ListDrawData[0]);
                        }

                        if ((targetIndex == 1) && (series.rbnod != null))
                        {
                            m_rd.DrawWithDrawData(series.rbnod);
                        }
                    }
                }

                if (targetIndex == 0)
                {
                    // drawDataIndex is read again, and rbnoe is indexed by it to get the contour
                    // line draw data of that entry.
                    drawDataIndex = series.rbnps();

                    if (0 < series.rbnoe.Count)
                    {
                        // Draw countour lines.
                        m_rd.EnableAntiAlias(series.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                        global::ElvaRo.RenderingEngine.DrawData labelMask = null;

                        int labelCount = 0;

                        // Label cutouts need stencil content to clear. When no additive or
                        // subtractive stencil and no clip area filled it, the full rectangle rbjem
                        // is written first.
                        if (series.m_contourLabelsOptions.m_bVisible && (series.rbnox != null))
                        {
                            labelCount = series.rbnox.Count;

                            if ((series.m_intensitySeriesStencil == null) || (series.m_intensitySeriesStencil.m_listAdditiveStencilData == null) || (0 >= series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count))
                            {
                                if ((series.m_intensitySeriesStencil == null) || (series.m_intensitySeriesStencil.m_listSubtractiveStencilData == null) || (0 >= series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count))
                                {
                                    if ((series.m_aClipAreas == null) || (series.m_aClipAreas.Count == 0))
                                        m_rd.DrawDataAsStencil(rbjem);
                                }
                            }
                        }

                        // Each label's measured rectangle, rotated by the label's angle, is
                        // cleared from the stencil so that contour lines are not drawn under the
                        // text. Each mask is disposed in the same iteration.
                        for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                        {
                            RectangleRD labelRect = series.rbnox[labelIndex].m_rectFTextMeasured;
                            labelMask = m_rd.MakeRectangleRotatedDrawData(labelRect, series.rbnox[labelIndex].m_dAngle, ColorRD.White);
                            m_rd.ClearDataFromStencil(labelMask);

                            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref labelMask);
                        }

                        foreach (global::ElvaRo.RenderingEngine.DrawData renderTarget in series.rbnoe[drawDataIndex].ListDrawData)
                        {
                            m_rd.DrawWithDrawData(renderTarget);
                        }

                        // The stencil is turned off after the lines. Any series stencil is then
                        // redrawn for the labels, and the batch call is told whether one was
                        // applied.
                        m_rd.DisableStencil();

                        if (series.m_contourLabelsOptions.m_bVisible && (series.rbnox != null))
                        {
                            bool stencilApplied = false;

                            if ((series.m_intensitySeriesStencil != null) && (series.m_intensitySeriesStencil.m_listAdditiveStencilData != null) && (0 < series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count))
                            {
                                // stencilUsed is updated here so that the subtractive pass below
                                // treats the additive areas as drawn.
                                stencilUsed = DrawAdditiveStencils(series);
                                stencilApplied = true;
                            }

                            if ((series.m_intensitySeriesStencil != null) && (series.m_intensitySeriesStencil.m_listSubtractiveStencilData != null) && (0 < series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count))
                            {
                                DrawSubtractiveStencils(series, stencilUsed);
                                stencilApplied = true;
                            }

                            if (stencilApplied)
                            {
                                m_rd.DrawRotatedContourStringBatch(series.rbnox, true);
                            }
                            else
                            {
                                m_rd.DrawRotatedContourStringBatch(series.rbnox, false);
                            }
                        }

                        m_rd.EnableAntiAlias(false);
                    }
                }
                else
                {
                    if (series.rbnof != null)
                    {
                        // Draw countour lines.
                        m_rd.EnableAntiAlias(series.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                        global::ElvaRo.RenderingEngine.DrawData labelMask = null;

                        int labelCount = 0;

                        if (series.m_contourLabelsOptions.m_bVisible && (series.rbnoy != null))
                        {
                            labelCount = series.rbnoy.Count;

                            if ((series.m_intensitySeriesStencil == null) || (series.m_intensitySeriesStencil.m_listAdditiveStencilData == null) || (0 >= series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count))
                            {
                                if ((series.m_intensitySeriesStencil == null) || (series.m_intensitySeriesStencil.m_listSubtractiveStencilData == null) || (0 >= series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count))
                                {
                                    if ((series.m_aClipAreas == null) || (series.m_aClipAreas.Count == 0))
                                        m_rd.DrawDataAsStencil(rbjem);
                                }
                            }
                        }

                        // For target 1 the cutout covers only the middle half of the label height.
                        // For example, Y 100 and height 20 become Y 105 and height 10, so the
                        // cutout spans 105..115.
                        for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
                        {
                            RectangleRD labelRect = series.rbnoy[labelIndex].m_rectFTextMeasured;
                            labelRect.Y += labelRect.Height / 4;
                            labelRect.Height = labelRect.Height / 2;

                            labelMask = m_rd.MakeRectangleRotatedDrawData(labelRect, series.rbnoy[labelIndex].m_dAngle, ColorRD.White);
                            m_rd.ClearDataFromStencil(labelMask);

                            global::ElvaRo.RenderingEngine.DrawData.Dispose(labelMask);
                        }

                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref labelMask);

                        foreach (global::ElvaRo.RenderingEngine.DrawData renderTarget in series.rbnof)
                        {
                            m_rd.DrawWithDrawData(renderTarget);
                        }

                        m_rd.DisableStencil();

                        if (series.m_contourLabelsOptions.m_bVisible && (series.rbnoy != null))
                        {
                            bool stencilApplied = false;

                            if ((series.m_intensitySeriesStencil != null) && (series.m_intensitySeriesStencil.m_listAdditiveStencilData != null) && (0 < series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count))
                            {
                                stencilUsed = DrawAdditiveStencils(series);
                                stencilApplied = true;
                            }

                            if ((series.m_intensitySeriesStencil != null) && (series.m_intensitySeriesStencil.m_listSubtractiveStencilData != null) && (0 < series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count))
                            {
                                DrawSubtractiveStencils(series, stencilUsed);
                                stencilApplied = true;
                            }

                            if (stencilApplied)
                            {
                                m_rd.DrawRotatedContourStringBatch(series.rbnoy, true);
                            }
                            else
                            {
                                m_rd.DrawRotatedContourStringBatch(series.rbnoy, false);
                            }
                        }

                        m_rd.EnableAntiAlias(false);
                    }
                }

                // The rbnog or rbnoh draw data is drawn last, with anti-aliasing, above fill,
                // wireframe and contours. Target 0 uses the first draw data of the selected entry.
                if (targetIndex == 0)
                {
                    if (0 < series.rbnog[drawDataIndex].ListDrawData.Count)
                    {
                        m_rd.EnableAntiAlias(true);
                        m_rd.DrawWithDrawData(series.rbnog[drawDataIndex].ListDrawData[0]);
                        m_rd.EnableAntiAlias(false);
                    }
                }
                else
                {
                    if (series.rbnoh != null)
                    {
                        m_rd.EnableAntiAlias(true);
                        m_rd.DrawWithDrawData(series.rbnoh);
                        m_rd.EnableAntiAlias(false);
                    }
                }

                // The stencil is turned off for each series, so the next series starts unmasked
                // before its own stencil is cleared.
                m_rd.DisableStencil();
            }

            // After all series, the cull mode that was switched to None at the start of
            // each series is set to Counterclockwise.
            m_rd.SetRenderState(T105.CullMode, T703.Counterclockwise);
            // The clip rectangle read on entry is restored, undoing the per-series clips.
            m_rd.SetClipRect(graphArea);
        }

        /// <summary>
        /// Writes each series' additive stencil areas into the stencil. Each area holds polygons as
        /// arrays of draw data, and m_listaIsAreaHole holds a matching hole flag per entry. Entries
        /// are handled in array order, so a hole listed after its outer ring clears the part the
        /// ring set. The result is true when at least one non-empty polygon was found.
        /// </summary>
        private bool DrawAdditiveStencils(IntensitySeriesBase series)
        {
            bool anyDrawn = false;

            IList<StencilArea> stencilAreas = series.m_intensitySeriesStencil.m_listAdditiveStencilData;
            int areaCount = stencilAreas.Count;

            for (int areaIndex = 0; areaIndex < areaCount; areaIndex++)
            {
                if (stencilAreas[areaIndex].m_listaDDArea != null)
                {
                    int polygonCount = stencilAreas[areaIndex].m_listaDDArea.Count;
                    bool ignoreHoles = stencilAreas[areaIndex].m_bIgnoreHoles;

                    for (int polygonIndex = 0; polygonIndex < polygonCount; polygonIndex++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData[] targets = stencilAreas[areaIndex].m_listaDDArea[polygonIndex];

                        // Null or empty polygons are skipped and do not count toward the result.
                        if ((targets == null) || (targets.Length == 0))
                        {
                            continue;
                        }

                        anyDrawn = true;
                        bool[] isHole = stencilAreas[areaIndex].m_listaIsAreaHole[polygonIndex];
                        int targetCount = targets.Length;

                        // With ignoreHoles every entry, hole or not, is written, so the whole
                        // outline is filled.
                        if (ignoreHoles)
                        {
                            for (int i = 0; i < targetCount; i++)
                            {
                                m_rd.DrawDataAsStencil(targets[i]);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < targetCount; i++)
                            {
                                if (isHole[i])
                                {
                                    m_rd.ClearDataFromStencil(targets[i]);
                                }
                                else
                                {
                                    m_rd.DrawDataAsStencil(targets[i]);
                                }
                            }
                        }
                    }
                }
            }

            return anyDrawn;
        }

        /// <summary>
        /// Applies the subtractive stencil areas, the inverse of DrawAdditiveStencils: outer rings are subtracted
        /// with rbhnq and holes are added back with rbhmg.
        /// </summary>
        private void DrawSubtractiveStencils(IntensitySeriesBase series, bool additiveStencilUsed)
        {
            IList<StencilArea> stencilAreas = series.m_intensitySeriesStencil.m_listSubtractiveStencilData;
            int areaCount = stencilAreas.Count;

            for (int areaIndex = 0; areaIndex < areaCount; areaIndex++)
            {
                if (stencilAreas[areaIndex].m_listaDDArea != null)
                {
                    int polygonCount = stencilAreas[areaIndex].m_listaDDArea.Count;
                    bool ignoreHoles = stencilAreas[areaIndex].m_bIgnoreHoles;

                    for (int polygonIndex = 0; polygonIndex < polygonCount; polygonIndex++)
                    {
                        global::ElvaRo.RenderingEngine.DrawData[] targets = stencilAreas[areaIndex].m_listaDDArea[polygonIndex];

                        if ((targets == null) || (targets.Length == 0))
                        {
                            continue;
                        }

                        bool[] isHole = stencilAreas[areaIndex].m_listaIsAreaHole[polygonIndex];
                        int targetCount = targets.Length;

                        // With ignoreHoles and an additive stencil drawn, only outer rings are
                        // cleared. With ignoreHoles and no additive stencil, this polygon changes
                        // nothing.
                        if (ignoreHoles)
                        {
                            if (additiveStencilUsed)
                            {
                                for (int i = 0; i < targetCount; i++)
                                {
                                    if (!isHole[i])
                                    {
                                        m_rd.ClearDataFromStencil(targets[i]);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (additiveStencilUsed)
                            {
                                for (int i = 0; i < targetCount; i++)
                                {
                                    if (isHole[i])
                                    {
                                        m_rd.DrawDataAsStencil(targets[i]);
                                    }
                                    else
                                    {
                                        m_rd.ClearDataFromStencil(targets[i]);
                                    }
                                }
                            }
                            else
                            {
                                // Without an additive stencil there is nothing to subtract from,
                                // so only the holes are written into the stencil.
                                for (int i = 0; i < targetCount; i++)
                                {
                                    if (isHole[i])
                                    {
                                        m_rd.DrawDataAsStencil(targets[i]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws one fill pass for one target. For pixel-rendered grid series pass 0 draws texture
        /// draw data (rbnlu or rbnlv) with Border addressing. Otherwise it draws vertex and index
        /// buffers when present, or draw data when not. Pass 1 is reached only when cross
        /// triangulating, and reuses the same vertex buffer with a second index set.
        /// </summary>
        private void DrawIntensitySeriesFill(IntensitySeriesBase series, int targetIndex, int pass, bool pixelRendering)
        {
            if (targetIndex == 0)
            {
                if (pass == 0)
                {
                    if (pixelRendering)
                    {
                        if (series is IntensityGridSeries)
                        {
                            IntensityGridSeries gridSeries = (IntensityGridSeries)series;

                            T705 addressU = T705.Wrap;
                            T705 addressV = T705.Wrap;
                            int borderColor = 0;

                            // The sampler state of slot 0 is saved when SupportGettingSamplerState reports true;
                            // otherwise it falls back to Wrap and a zero border color. Either way
                            // it is restored after the texture draw, so later draws keep their
                            // addressing.
                            if (m_rd.SupportGettingSamplerState())
                            {
                                addressU = (T705)m_rd.GetSamplerState(0, SamplerState.AddressU);
                                addressV = (T705)m_rd.GetSamplerState(0, SamplerState.AddressV);
                                borderColor = m_rd.GetSamplerState(0, SamplerState.BorderColor);
                            }

                            // The grid texture is drawn with Border addressing and a zero border
                            // color, then the saved state is put back.
                            m_rd.SetSamplerState(0, SamplerState.AddressU, T705.Border);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, T705.Border);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, 0);

                            m_rd.DrawWithDrawData(gridSeries.rbnlu);

                            m_rd.SetSamplerState(0, SamplerState.AddressU, addressU);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, addressV);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, borderColor);
                        }
                    }
                    else
                    {
                        // When rbnoi is null the fill comes from the rbnny entry chosen by
                        // rbnps(). Only its first draw data is drawn, and an empty entry draws
                        // nothing.
                        if (series.rbnoi != null)
                        {
                            m_rd.DrawWithVertexAndIndexBufferData(series.rbnoi, series.rbnok, series.m_staticSurfaceDrawDataType, series.rbnop);
                        }
                        else
                        {
                            int drawDataIndex = series.rbnps();

                            if (0 < series.rbnny[drawDataIndex].ListDrawData.Count)
                            {
                                m_rd.DrawWithDrawData(series.rbnny[drawDataIndex].ListDrawData[0]);
                            }
                        }
                    }
                }
                else
                {
                    // The second pass reuses the rbnoi vertices with the rbnom indices, or falls
                    // back to the first draw data of the selected rbnoa entry.
                    if (series.rbnom != null)
                    {
                        m_rd.DrawWithVertexAndIndexBufferData(series.rbnoi, series.rbnom, series.m_staticSurfaceDrawDataType, series.rbnop);
                    }
                    else
                    {
                        int drawDataIndex = series.rbnps();

                        if (series.rbnoa[drawDataIndex].ListDrawData.Count > 0)
                        {
                            m_rd.DrawWithDrawData(series.rbnoa[drawDataIndex].ListDrawData[0]);
                        }
                    }
                }
            }
            else if (targetIndex == 1)
            {
                if (pass == 0)
                {
                    if (pixelRendering)
                    {
                        if (series is IntensityGridSeries)
                        {
                            IntensityGridSeries gridSeries = (IntensityGridSeries)series;

                            T705 addressU = T705.Wrap;
                            T705 addressV = T705.Wrap;
                            int borderColor = 0;

                            // Target 1 follows the same save, Border draw and restore sequence as
                            // target 0, using rbnlv.
                            if (m_rd.SupportGettingSamplerState())
                            {
                                addressU = (T705)m_rd.GetSamplerState(0, SamplerState.AddressU);
                                addressV = (T705)m_rd.GetSamplerState(0, SamplerState.AddressV);
                                borderColor = m_rd.GetSamplerState(0, SamplerState.BorderColor);
                            }

                            m_rd.SetSamplerState(0, SamplerState.AddressU, T705.Border);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, T705.Border);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, 0);

                            m_rd.DrawWithDrawData(gridSeries.rbnlv);

                            m_rd.SetSamplerState(0, SamplerState.AddressU, addressU);
                            m_rd.SetSamplerState(0, SamplerState.AddressV, addressV);
                            m_rd.SetSamplerState(0, SamplerState.BorderColor, borderColor);
                        }
                    }
                    else
                    {
                        // Target 1 keeps single items: vertices rbnoj with indices rbnol or rbnon,
                        // or the rbnnz and rbnob draw data.
                        if (series.rbnoj != null)
                        {
                            m_rd.DrawWithVertexAndIndexBufferData(series.rbnoj, series.rbnol, series.m_staticSurfaceDrawDataType, series.rbnop);
                        }
                        else
                        {
                            m_rd.DrawWithDrawData(series.rbnnz);
                        }
                    }
                }
                else
                {
                    if (series.rbnon != null)
                    {
                        m_rd.DrawWithVertexAndIndexBufferData(series.rbnoj, series.rbnon, series.m_staticSurfaceDrawDataType, series.rbnop);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(series.rbnob);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true at the first visible event marker. A null or empty marker list gives false.
        /// </summary>
        private bool HasVisibleEventMarkers(PointLineSeriesBase series)
        {
            int markerCount = series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0;

            for (int i = 0; i < markerCount; i++)
            {
                if (series.m_listSeriesEventMarkers[i].m_bVisible)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Shader index of the intensity effect, handed to the shader as an int: the values are
        /// consecutive from 0 in declaration order, so the order must not change.
        /// </summary>
        internal enum IntensityEffectShaderIndex
        {
            /// <summary>
            /// Original is 0, and each member below is one more than the last, ending at
            /// PixelMapSmoothPaletted as 20.
            /// </summary>
            Original,
            TransparentFillNoContourLine,
            TransparentFillSolidContourLine,
            TransparentFillPalettedContourLine,
            NoFillNoContourLine,
            NoFillSolidContourLine,
            NoFillPalettedContourLine,
            NoFillNoContourLineADiv2,
            NoFillSolidContourLineADiv2,
            NoFillPalettedContourLineADiv2,
            SolidFillNoContourLine,
            SolidFillSolidContourLine,
            SolidFillPalettedContourLine,
            /// <summary>
            /// PalettedFillNoContourLine is 13 and SmoothPalettedFillNoContourLine is 16, the same
            /// numbers the paletted wireframe branch sends as literals.
            /// </summary>
            PalettedFillNoContourLine,
            PalettedFillSolidContourLine,
            PalettedFillPalettedContourLine,
            SmoothPalettedFillNoContourLine,
            SmoothPalettedFillSolidContourLine,
            SmoothPalettedFillPalettedContourLine,
            /// <summary>
            /// The two pixel map modes, 19 and 20, are chosen only when a grid series renders as a
            /// pixel map with a Paletted fill.
            /// </summary>
            PixelMapPaletted,
            PixelMapSmoothPaletted
        }
    }
}

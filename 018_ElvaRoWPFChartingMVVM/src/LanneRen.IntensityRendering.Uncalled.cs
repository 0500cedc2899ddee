// Out of the build: first-commit method bodies of LanneRen.IntensityRendering.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// RenderIntensity (first commit)
    private void RenderIntensity(ElvaRo.WPF.ChartingMVVM.Axes.AxisX axisX, 
        double dFirstVisibleX, double dLastVisibleX, int iLayer, 
        double dThreeDShiftX, int iYAxisDataMatrixIndex, bool forceUpdateTransformationList)
    {
        if (_featureNumbers[8] == 0) return;
        
        if (m_rd == null || m_viewXY == null)
        {
            return;
        }
        if (iLayer < 0 || iLayer > 1)
        {
            return;
        }

        IList<ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase> listIntensitySeries =
            this.m_viewXY.GetIntensitySeriesOfAxisX(axisX);
        if (listIntensitySeries.Count < 1)
        {
            return;
        }

        bool bExistsVisibleSeries = false;
        foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeriesBase in listIntensitySeries)
        {
            if (intensitySeriesBase.m_bVisible)
            {
                bExistsVisibleSeries = true;
                break;
            }
        }
        if (!bExistsVisibleSeries)
        {
            return;
        }

        // This finds the largest palette step count among visible series with at least one step.
        // One 2D effect is created for that size and shared by every contour series. For example,
        // palettes of 5 and 12 steps give an effect sized for 12.
        int iMaxStepCount = 0;
        bool bAnyIs2DRenderingWithContours = false;
        foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeriesBase in listIntensitySeries)
        {
            if (intensitySeriesBase.m_bVisible)
            {
                if (intensitySeriesBase.m_palette != null)
                {
                    if (intensitySeriesBase.m_palette.m_listSteps != null)
                    {
                        int iPaletteStepCount = intensitySeriesBase.m_palette.m_listSteps.Count;
                        if (iPaletteStepCount >= 1)
                        {
                            if (iMaxStepCount < iPaletteStepCount)
                            {
                                iMaxStepCount = iPaletteStepCount;
                            }
                            // The contour renderer is validated only for visible series with a
                            // non-empty palette. ContourLinesRequired is read after that
                            // validation.
                            intensitySeriesBase.ValidateContourRenderer(this.m_viewXY);
                            if (intensitySeriesBase.ContourLinesRequired())
                            {
                                bAnyIs2DRenderingWithContours = true;
                            }
                        }
                    }
                }
            }
        }

        object cbIntensity = null;
        if (true == bAnyIs2DRenderingWithContours)
        {
            // The effect is created only when at least one series needs contour lines. Otherwise
            // it stays null.
            cbIntensity = this.m_rd.CreatePSEffect(ElvaRo.RenderingDefinitions.EffectFlags.IntensityEffect2D, new int[] { iMaxStepCount });
        }
        else
        {
            cbIntensity = null;
        }

        bool bAutomask = false;
        bool beyond3DLimits = false;
        ElvaRo.RenderingDefinitions.RectangleRD rectArea = this.m_rd.GetWinScissorRect();

        YAxesLayout axesLayout = YAxesLayout.Layered;
        if (this.m_viewXY.m_axisLayout != null)
        {
            axesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
        }

        // The full graph-area stencil is created once, from the graph area at that moment, and is
        // reused on later calls.
        if (m_ddFillChartStencil == null)
        {
            this.m_rd.CreateStencilState(this.m_viewXY.m_drawRoundGraphRectInside, 0.0, RenderingDefinitions.ColorRD.White, RenderingDefinitions.ColorRD.White, ref m_ddFillChartStencil);
        }

        foreach (ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries in listIntensitySeries)
        {
            // Series flagged with m_intensityGridIsTooBig are skipped entirely.
            if (intensitySeries.m_intensityGridIsTooBig == false)
            {
                int yAxisCount = 0;
                if (this.m_viewXY.m_listYAxes != null)
                {
                    yAxisCount = this.m_viewXY.m_listYAxes.Count;
                }
                // An out-of-range Y axis index is reset to 0 and stored back on the series. With
                // no Y axes the index becomes 0, and the series is then skipped when its axis is
                // resolved.
                if (yAxisCount <= intensitySeries.m_iAssignYAxisIndex)
                {
                    intensitySeries.m_iAssignYAxisIndex = 0;
                }
                
                if (intensitySeries.m_iAssignYAxisIndex >= 0 && intensitySeries.m_iAssignXAxisIndex >= 0)
                {
                    intensitySeries.Check3DLimits(ref beyond3DLimits);

                    if (intensitySeries.m_bVisible && beyond3DLimits == false)
                    {
                        // A series with contour lines uses the shared effect and the universal
                        // program uniforms, and that is what bAutomask records. If the program is
                        // not bound after setting the effect, the series is not drawn at all. A
                        // series without contours clears the effect, and every universal-program
                        // call below is skipped for it.
                        if (intensitySeries.ContourLinesRequired())
                        {
                            bAutomask = true;
                            this.m_rd.CurrentEffectSet(cbIntensity);
                            if (this.m_rd.UniversalProgramBound())
                            {
                            }
                            else
                            {
                                continue;
                            }
                        }
                        else
                        {
                            bAutomask = false;
                            this.m_rd.CurrentEffectSet(null);
                        }

                        // Axis references are resolved from the indices only when not yet set.
                        // Once cached, the stored axis is used as is.
                        if (intensitySeries.m_yAxisAssigned == null)
                        {
                            if (intensitySeries.m_iAssignYAxisIndex < 0 || yAxisCount <= intensitySeries.m_iAssignYAxisIndex)
                            {
                                continue;
                            }
                            intensitySeries.m_yAxisAssigned = this.m_viewXY.m_listYAxes[intensitySeries.m_iAssignYAxisIndex];
                        }

                        if (intensitySeries.m_xAxisAssigned == null)
                        {
                            if (intensitySeries.m_iAssignXAxisIndex < 0)
                            {
                                continue;
                            }
                            int xAxisCount = (this.m_viewXY.m_listXAxes != null) ? this.m_viewXY.m_listXAxes.Count : 0;
                            if (xAxisCount <= intensitySeries.m_iAssignXAxisIndex)
                            {
                                continue;
                            }
                            intensitySeries.m_xAxisAssigned = this.m_viewXY.m_listXAxes[intensitySeries.m_iAssignXAxisIndex];
                        }

                        // Only series whose X axis is the one being rendered are drawn. Others
                        // still had their axes resolved and their effect state set above.
                        if (object.ReferenceEquals(axisX, intensitySeries.m_xAxisAssigned))
                        {
                            float fAxisYSegmentTop = 0.0f;
                            float fAxisYSegHeight = 0.0f;
                            intensitySeries.m_yAxisAssigned.GetGraphSegmentTopAndHeight(out fAxisYSegmentTop, out fAxisYSegHeight);

                            ElvaRo.RenderingDefinitions.RectangleRD rectLimitingArea = rectArea;
                            // The vertical limit to the Y axis segment applies only in Stacked and
                            // Segmented layouts. In Layered layout the whole scissor rectangle is
                            // used. The intersection keeps the segment inside the window scissor.
                            // For example, an area spanning 0 to 400 and a segment spanning 300 to
                            // 500 give 300 to 400.
                            if (true == intensitySeries.m_bLimitYToStackSegment)
                            {
                                if (axesLayout == YAxesLayout.Stacked)
                                {
                                    rectLimitingArea = new ElvaRo.RenderingDefinitions.RectangleRD(rectArea.Left, fAxisYSegmentTop, rectArea.Width, fAxisYSegHeight);
                                    rectLimitingArea.Intersect(rectArea);
                                }
                                else if (axesLayout == YAxesLayout.Segmented)
                                {
                                    rectLimitingArea = new ElvaRo.RenderingDefinitions.RectangleRD(rectArea.Left, fAxisYSegmentTop, rectArea.Width, fAxisYSegHeight);
                                    rectLimitingArea.Intersect(rectArea);
                                }
                            }

                            // The scissor rectangle and the Equal stencil test apply to every draw
                            // that follows for this series: surface, wireframe, contours and axis.
                            // The stencil function stays Equal until the loop ends and is set back
                            // to Always.
                            this.m_rd.SetWinScissorRect(rectLimitingArea);
                            this.m_rd.SetStencilState(m_colorStencilClear, 0);
                            this.m_rd.UpdateStateConstants(RenderStateType.StencilFunction, StencilFunction.Equal);

                            // The stencil is invalidated before the dirty flag can be forced
                            // below. Both conditions cover the forced case.
                            if (intensitySeries.m_bYTransformationDirty[iLayer] || forceUpdateTransformationList)
                            {
                                intensitySeries.InvalidateStencil();
                            }

                            // HOLES
                            bool bSurfaceRendered = false;
                            if (null != intensitySeries.m_intensitySeriesStencil)
                            {
                                if (null != intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData)
                                {
                                    if (0 < intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                    {
                                        bSurfaceRendered = RenderIntensity_Holes_Render(intensitySeries);
                                    }
                                }
                            }
                            if (null != intensitySeries.m_intensitySeriesStencil)
                            {
                                if (null != intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData)
                                {
                                    if (0 < intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                    {
                                        RenderIntensity_HolesSub_Render(intensitySeries, bSurfaceRendered);
                                    }
                                }
                            }

                            // 3D vertex buffer
                            if (intensitySeries.m_wireframeMode3DVertices != null)
                            {
                                // The wireframe vertex buffer is rebuilt on each call for the
                                // current visible X range and segment. It is destroyed straight
                                // after its stencil draw.
                                RenderHandle hWireframeMode3DVertices = RenderIntensity_Create3DWireframeModeVertexBuffer(
                                    intensitySeries,
                                    dFirstVisibleX,
                                    dLastVisibleX,
                                    fAxisYSegmentTop,
                                    fAxisYSegHeight);

                                // When no hole stencil was drawn, the full graph-area stencil goes
                                // down first so the wireframe stencil has something to work
                                // against.
                                if (false == bSurfaceRendered)
                                {
                                    m_rd.DrawBufferStencil(m_ddFillChartStencil);
                                }

                                m_rd.DrawBufferStencilForStencil(hWireframeMode3DVertices);
                                RenderHandle.Destroy(hWireframeMode3DVertices);
                            }
                            else
                            {
                                // Without wireframe-mode vertices, any earlier wireframe vertex
                                // buffer reference is dropped.
                                intensitySeries.m_wireframeMode3DVertexBuffer = null;
                            }
                            // bSkipFill is set once per series and is not cleared between passes.
                            // A value set in pass 0 still applies in pass 1 unless a branch resets
                            // it.
                            bool bSkipFill = false;

                            // Force data generation for multiple instance updates
                            if (true == forceUpdateTransformationList)
                            {
                                intensitySeries.m_bYTransformationDirty[iLayer] = true;
                            }

                            // Geometry is regenerated when the layer is dirty, or when the layer
                            // has neither an indexed description nor a plain triangle buffer.
                            // Layer 0 checks the 3D data and layer 1 the 2D data.
                            if (intensitySeries.m_bYTransformationDirty[iLayer] ||
                                (iLayer == 0 && intensitySeries.m_renderingDescriptionForVerticesAndIndices3D == null && intensitySeries.m_trianglesForIntensityVertices == null) ||
                                (iLayer == 1 && intensitySeries.m_renderingDescriptionForVerticesAndIndices2D == null && intensitySeries.m_trianglesForIntensityVertices2D == null))
                            {
                                float fYTop = 0.0f;
                                float fYHeight = 0.0f;
                                // The Y axis index has been kept in range above, so this lookup
                                // stays inside m_listYAxes.
                                this.m_viewXY.m_listYAxes[intensitySeries.m_iAssignYAxisIndex].GetGraphSegmentTopAndHeight(out fYTop, out fYHeight);

                                intensitySeries.GenerateTransformationList(dFirstVisibleX, dLastVisibleX, iLayer, fYTop, fYHeight);
                            }

                            // Generate 2D mesh when needed
                            bool bPixelMeshGenerated = false;
                            // Pixel rendering exists only for grid series. For any other series
                            // bPixelMeshGenerated stays false.
                            ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries gridSeries = null;
                            if (intensitySeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
                            {
                                gridSeries = ((ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)intensitySeries);
                                bPixelMeshGenerated = gridSeries.m_bPixelRendering;
                            }

                            if (bAutomask)
                            {
                                m_rd.SetUniversalFlags(ProtectedStrings.Get(78202));
                                m_rd.SetUniversalRawColor4(ProtectedStrings.Get(78186), RawColorConverter.ColorToRawColor(intensitySeries.m_contourLineColor));
                                m_rd.SetUniversalRawColor4(ProtectedStrings.Get(77465), RawColorConverter.ColorToRawColor(intensitySeries.m_contourLineStyle.m_colour));
                                // Half the fast contour zone range is passed. For example, a range
                                // of 10 is sent as 5.
                                m_rd.SetUniversalFloat(ProtectedStrings.Get(77450), (float)(intensitySeries.m_dFastContourZoneRange / 2.0));
                            }

                            // Cross triangulation adds a second, oversampled pass, so pass 0 is
                            // the base mesh and pass 1 the oversampled one. Pixel rendering always
                            // uses a single pass.
                            int iResolution = 1;
                            if (intensitySeries.m_bUseCrossTriangulating)
                            {
                                iResolution++;
                            }

                            if (intensitySeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
                            {
                                bPixelMeshGenerated = gridSeries.m_bPixelRendering;
                                if (bPixelMeshGenerated)
                                {
                                    iResolution = 1;
                                }
                            }

                            bool bFilled2DSurface = false;
                            for (int i = 0; i < iResolution; i++)
                            {
                                if (bAutomask)
                                {
                                    // The second argument is true only on the oversampled pass.
                                    Intensity2DSetEffect(intensitySeries.m_palette, 1 == i);
                                }

                                EffectTypesPS effectType = EffectTypesPS.PSIntensityEffect3DFull;
                                // In pixel mode, Toned and FromSurfacePoints mark the surface as
                                // filled, so no pixel-shader effect is set or removed around the
                                // fill. Unicolor skips the fill. Paletted picks the gradient or
                                // discrete effect from the palette type.
                                if (bPixelMeshGenerated)
                                {
                                    bool fillEffects = true;
                                    if (intensitySeries.m_fillStyle == IntensityFillStyle.Toned)
                                    {
                                        bFilled2DSurface = true;
                                        fillEffects = false;
                                    }
                                    else if (intensitySeries.m_fillStyle == IntensityFillStyle.Unicolor)
                                    {
                                        bSkipFill = true;
                                        fillEffects = false;
                                    }
                                    else if (intensitySeries.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                                    {
                                        bFilled2DSurface = true;
                                        fillEffects = false;
                                    }
                                    else if (intensitySeries.m_fillStyle == IntensityFillStyle.Paletted)
                                    {
                                        if (intensitySeries.m_palette.m_type == PaletteType.Gradient)
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DGradient;
                                        }
                                        else
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DDiscrete;
                                        }
                                    }

                                    // Screen translation uniforms are sent only when the pixel
                                    // fill effect is in use.
                                    if (bAutomask)
                                    {
                                        if (fillEffects)
                                        {                                            
                                            m_rd.SetUniversalFloat(ProtectedStrings.Get(77472), gridSeries.m_screenTranslationX);
                                            m_rd.SetUniversalFloat(ProtectedStrings.Get(77521), gridSeries.m_screenTranslationZ);
                                        }
                                    }
                                }
                                else
                                {
                                    // FromSurfacePoints uses the uniform effect on the base pass
                                    // and the non-uniform effect on the oversampled pass. The
                                    // FastColorZones and FastPalettedZones contour types switch
                                    // each to its discrete variant.
                                    if (intensitySeries.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                                    {
                                        if (0 == i)
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawUniformGradient;
                                            if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawUniformDiscreteColors;
                                            }
                                            else if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawUniformDiscretePaletted;
                                            }
                                        }
                                        else
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawNonUniformGradient;
                                            if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawNonUniformDiscreteColors;
                                            }
                                            else if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawNonUniformDiscretePaletted;
                                            }
                                        }
                                    }
                                    else if (intensitySeries.m_fillStyle == IntensityFillStyle.Paletted)
                                    {
                                        if (intensitySeries.m_palette.m_type == PaletteType.Gradient)
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawPalettedGradient;
                                            if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawPalettedGradientDiscreteColors;
                                            }
                                            else if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawPalettedDiscretePaletted;
                                            }
                                        }
                                        else
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawPalettedDiscrete;
                                            if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawPalettedDiscreteColors;
                                            }
                                            else if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                            {
                                                effectType = EffectTypesPS.PSIntensityEffect2DRawPalettedDiscreteIntervalsPalette;
                                            }
                                        }
                                    }
                                    else if (intensitySeries.m_fillStyle == IntensityFillStyle.Toned)
                                    {
                                        effectType = EffectTypesPS.PSIntensityEffect2DRawTonedGradient;
                                        if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawTonedDiscreteColors;
                                        }
                                        else if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawTonedDiscretePaletted;
                                        }
                                    }
                                    else if (intensitySeries.m_fillStyle == IntensityFillStyle.Unicolor)
                                    {
                                        effectType = EffectTypesPS.PSIntensityEffect2DRawSingleColorGradient;
                                        bSkipFill = true;
                                        if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastColorZones)
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawSingleColorDiscreteColors;
                                            bSkipFill = false;
                                        }
                                        else if (intensitySeries.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                                        {
                                            effectType = EffectTypesPS.PSIntensityEffect2DRawSingleColorDiscretePaletted;
                                            bSkipFill = false;
                                        }
                                    }
                                }

                                // The effect type must reach the program before it is bound for
                                // the fill.
                                if (bAutomask)
                                {
                                    m_rd.SetUniversalEnum32(ProtectedStrings.Get(77506), (int)effectType);
                                    m_rd.SetUniversalBufferChanges();
                                }

                                if (false == bSkipFill)
                                {
                                    bool isHighlighted = intensitySeries.IsHighlighted();
                                    intensitySeries.m_bHighlighted = isHighlighted;
                                    // Mesh series fill with the colour mask set to true. It is set
                                    // back to false after the fill and highlight draws, for every
                                    // series type.
                                    if (intensitySeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityMeshSeries)
                                    {
                                        m_rd.SetColorMask(true);
                                    }

                                    // A highlighted pixel mesh is treated as a filled surface, so
                                    // the base fill draws without setting effect 0. The highlight
                                    // pass then sets its own effect case.
                                    if (isHighlighted && bPixelMeshGenerated)
                                    {
                                        bFilled2DSurface = true;
                                    }

                                    if (bAutomask)
                                    {
                                        m_rd.UniversalProgramBind();
                                        if (false == bFilled2DSurface)
                                        {
                                            m_rd.WLSetPSEffect(0);
                                        }
                                    }
                                    
                                    Intensity_Render(intensitySeries, iLayer, i, bPixelMeshGenerated);
                                    
                                    if (bAutomask && false == bFilled2DSurface)
                                    {
                                        m_rd.RemovePSEffect();
                                    }

                                    // The highlight is a second draw of the same geometry with a
                                    // tint colour and a 0.5 factor. Case 1 is for triangle meshes,
                                    // case 2 for gradient pixel meshes and case 3 for discrete
                                    // pixel meshes. Without bAutomask the geometry is simply drawn
                                    // again with the current state.
                                    if (isHighlighted)
                                    {
                                        int iHighlightEffCase = 1;
                                        if (bPixelMeshGenerated)
                                        {
                                            if (intensitySeries.m_palette.m_type == PaletteType.Gradient)
                                            {
                                                iHighlightEffCase = 2;
                                            }
                                            else
                                            {
                                                iHighlightEffCase = 3;
                                            }
                                        }

                                        if (intensitySeries.m_mouseHighlight == Highlight.Blink)
                                        {
                                            // Blink increments m_iActiveEffectCount on every highlighted draw,
                                            // including each pass, and tints with m_colorBlinkGradient.
                                            this.m_iActiveEffectCount++;
                                            if (bAutomask)
                                            {
                                                m_rd.SetUniversalRawColor4(ProtectedStrings.Get(77558), RawColorConverter.ColorToRawColor(m_colorBlinkGradient));
                                                m_rd.SetUniversalFloat(ProtectedStrings.Get(77563), 0.5f);
                                                m_rd.SetUniversalBufferChanges();
                                                m_rd.WLSetPSEffect(iHighlightEffCase);
                                            }
                                            Intensity_Render(intensitySeries, iLayer, i, bPixelMeshGenerated);
                                            if (bAutomask)
                                            {
                                                m_rd.RemovePSEffect();
                                            }
                                        }
                                        else if (intensitySeries.m_mouseHighlight == Highlight.Simple)
                                        {
                                            if (bAutomask)
                                            {
                                                m_rd.SetUniversalRawColor4(ProtectedStrings.Get(77558), RawColorConverter.ColorToRawColor(ColorRDConverter.FromColor(DefaultColors.WhiteAlpha)));
                                                m_rd.SetUniversalFloat(ProtectedStrings.Get(77563), 0.5f);
                                                m_rd.SetUniversalBufferChanges();
                                                m_rd.WLSetPSEffect(iHighlightEffCase);
                                            }
                                            Intensity_Render(intensitySeries, iLayer, i, bPixelMeshGenerated);
                                            if (bAutomask)
                                            {
                                                m_rd.RemovePSEffect();
                                            }
                                        }
                                    }
                                    if (bAutomask)
                                    {
                                        m_rd.UniversalProgramUnbind();
                                    }

                                    m_rd.SetColorMask(false);
                                }
                            }

                            // The selected triangle modification index is used only by layer 0.
                            // Layer 1 draws single 2D buffers.
                            int iSelectedTriangleModifIndex = 0;
                            if (iLayer == 0)
                            {
                                iSelectedTriangleModifIndex = intensitySeries.GetSelectedTriangleModifIndex();
                            }

                            // Layer 0 draws the first buffer of the selected modification, and
                            // only when that modification has one. Layer 1 draws the single 2D
                            // wireframe buffer when present.
                            if (intensitySeries.m_wireframeType == SurfaceWireframeType.Wireframe ||
                                intensitySeries.m_wireframeType == SurfaceWireframeType.Dots)
                            {
                                if (iLayer == 0 && intensitySeries.m_trianglesForWireframeVertices != null)
                                {
                                    if (0 < intensitySeries.m_trianglesForWireframeVertices.Count)
                                    {
                                        if (0 < intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents.Count)
                                        {
                                            m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents[0]);
                                        }
                                    }
                                }
                                if (iLayer == 1 && intensitySeries.m_trianglesForWireframeVertices2D != null)
                                {
                                    m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices2D);
                                }
                            }
                            else if (intensitySeries.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored ||
                                intensitySeries.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored)
                            {
                                // Draw
                                if (iLayer == 0 && intensitySeries.m_trianglesForWireframeVertices != null)
                                {
                                    if (0 < intensitySeries.m_trianglesForWireframeVertices.Count)
                                    {
                                        if (0 < intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents.Count)
                                        {
                                            m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents[0]);
                                        }
                                    }
                                }
                                if (iLayer == 1 && intensitySeries.m_trianglesForWireframeVertices2D != null)
                                {
                                    m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices2D);
                                }
                            }
                            else if (
                                intensitySeries.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue ||
                                intensitySeries.m_wireframeType == SurfaceWireframeType.DotsPaletted)
                            {
                                // Paletted wireframes use palette colouring only while the
                                // universal program is bound. Gradient and non-gradient palettes
                                // send different effect values. When the program is not bound, the
                                // wireframe is drawn the same way as a plain one.
                                if (this.m_rd.UniversalProgramBound())
                                {
                                    m_rd.SetUniversalFlags(ProtectedStrings.Get(78202));
                                    if (intensitySeries.m_palette.m_type == PaletteType.Gradient)
                                    {
                                        m_rd.SetUniversalEnum32(ProtectedStrings.Get(77506), 13);
                                    }
                                    else
                                    {
                                        m_rd.SetUniversalEnum32(ProtectedStrings.Get(77506), 16);
                                    }

                                    UpdateBufferUniversalOverlayPalette(intensitySeries);
                                    m_rd.UniversalProgramBind();

                                    m_rd.WLSetPSEffect(0);
                                    if (iLayer == 0 && intensitySeries.m_trianglesForWireframeVertices != null)
                                    {
                                        if (0 < intensitySeries.m_trianglesForWireframeVertices.Count)
                                        {
                                            if (0 < intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents.Count)
                                            {
                                                m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents[0]);
                                            }
                                        }
                                    }
                                    if (iLayer == 1 && intensitySeries.m_trianglesForWireframeVertices2D != null)
                                    {
                                        m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices2D);
                                    }
                                    // The effect and the program binding are released so the
                                    // contour draws below start without them.
                                    m_rd.RemovePSEffect();
                                    m_rd.UniversalProgramUnbind();
                                }
                                else
                                {
                                    if (iLayer == 0 && intensitySeries.m_trianglesForWireframeVertices != null)
                                    {
                                        if (0 < intensitySeries.m_trianglesForWireframeVertices.Count)
                                        {
                                            if (0 < intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents.Count)
                                            {
                                                m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices[iSelectedTriangleModifIndex].m_verticeComponents[0]);
                                            }
                                        }
                                    }
                                    if (iLayer == 1 && intensitySeries.m_trianglesForWireframeVertices2D != null)
                                    {
                                        m_rd.DrawWithDrawData(intensitySeries.m_trianglesForWireframeVertices2D);
                                    }
                                }
                            }

                            // Contour
                            if (iLayer == 0)
                            {
                                // Draw
                                iSelectedTriangleModifIndex = intensitySeries.GetSelectedTriangleModifIndex();
                                if (0 < intensitySeries.m_trianglesForContours.Count)
                                {
                                    // The colour mask is on only for normal line antialiasing and
                                    // is turned off after the contours and labels.
                                    this.m_rd.SetColorMask(intensitySeries.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                                    RenderHandle hLabelStencil = null;

                                    int iContourRectCount = 0;
                                    if (intensitySeries.m_contourLabelsOptions.m_bVisible && intensitySeries.m_contourLabelsClipRects != null)
                                    {
                                        iContourRectCount = intensitySeries.m_contourLabelsClipRects.Count;
                                        // When labels are shown but the series has no additive or
                                        // subtractive hole stencil, the full graph-area stencil is
                                        // drawn first. This gives the label cut-outs a base to be
                                        // cut from. When holes exist, their stencil from earlier
                                        // in this series already provides it.
                                        if (null == intensitySeries.m_intensitySeriesStencil ||
                                            null == intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData ||
                                            0 >= intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                        {
                                            if (null == intensitySeries.m_intensitySeriesStencil ||
                                                null == intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData ||
                                                0 >= intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                            {
                                                m_rd.DrawBufferStencil(m_ddFillChartStencil);
                                            }
                                        }
                                    }

                                    // Each contour label rectangle gets its own short-lived
                                    // stencil handle, drawn with DrawBufferStencilForStencil and
                                    // destroyed at once, so the contour lines drawn next leave a
                                    // gap under the label text.
                                    for (int stencilArea = 0; stencilArea < iContourRectCount; stencilArea++)
                                    {
                                        ElvaRo.RenderingDefinitions.RectangleRD rectStencilRect = intensitySeries.m_contourLabelsClipRects[stencilArea].m_rect;
                                        hLabelStencil = this.m_rd.CreateStencilState(rectStencilRect, intensitySeries.m_contourLabelsClipRects[stencilArea].m_fDepth, RenderingDefinitions.ColorRD.White);
                                        m_rd.DrawBufferStencilForStencil(hLabelStencil);
                                        RenderHandle.DestroyHandle(ref hLabelStencil);
                                    }

                                    foreach (RenderHandle tricont in intensitySeries.m_trianglesForContours[iSelectedTriangleModifIndex].m_verticeComponents)
                                    {
                                        m_rd.DrawWithDrawData(tricont);
                                    }

                                    m_rd.UpdateStateConstants();

                                    // The label cut-outs changed the stencil, so the hole stencils
                                    // are drawn again before the text. DrawText is told whether
                                    // any hole stencil was redrawn.
                                    if (intensitySeries.m_contourLabelsOptions.m_bVisible && intensitySeries.m_contourLabelsClipRects != null)
                                    {
                                        bool bRenderedSomething = false;

                                        if (null != intensitySeries.m_intensitySeriesStencil)
                                        {
                                            if (null != intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData)
                                            {
                                                if (0 < intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                                {
                                                    bSurfaceRendered = RenderIntensity_Holes_Render(intensitySeries);
                                                    bRenderedSomething = true;
                                                }
                                            }
                                        }
                                        if (null != intensitySeries.m_intensitySeriesStencil)
                                        {
                                            if (null != intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData)
                                            {
                                                if (0 < intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                                {
                                                    RenderIntensity_HolesSub_Render(intensitySeries, bSurfaceRendered);
                                                    bRenderedSomething = true;
                                                }
                                            }
                                        }

                                        if (bRenderedSomething)
                                        {
                                            this.m_rd.DrawText(intensitySeries.m_contourLabelsClipRects, true);
                                        }
                                        else
                                        {
                                            this.m_rd.DrawText(intensitySeries.m_contourLabelsClipRects, false);
                                        }
                                    }

                                    this.m_rd.SetColorMask(false);
                                }
                            }
                            else if (intensitySeries.m_trianglesForContours2D != null)
                            {
                                this.m_rd.SetColorMask(intensitySeries.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                                RenderHandle hLabelStencil = null;
                                int iContourRectCount = 0;
                                if (intensitySeries.m_contourLabelsOptions.m_bVisible && intensitySeries.m_contourLabelsClipRects2D != null)
                                {
                                    iContourRectCount = intensitySeries.m_contourLabelsClipRects2D.Count;
                                    if (null == intensitySeries.m_intensitySeriesStencil ||
                                        null == intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData ||
                                        0 >= intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                    {
                                        if (null == intensitySeries.m_intensitySeriesStencil ||
                                            null == intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData ||
                                            0 >= intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                        {
                                            m_rd.DrawBufferStencil(m_ddFillChartStencil);
                                        }
                                    }
                                }

                                for (int stencilArea = 0; stencilArea < iContourRectCount; stencilArea++)
                                {
                                    ElvaRo.RenderingDefinitions.RectangleRD rectStencilRect = intensitySeries.m_contourLabelsClipRects2D[stencilArea].m_rect;
                                    // In the 2D layer only the middle half of each label rectangle
                                    // is cut out of the contour lines. For example, Y = 100 and
                                    // Height = 20 become Y = 105 and Height = 10.
                                    rectStencilRect.Y += rectStencilRect.Height / 4.0f;
                                    rectStencilRect.Height = rectStencilRect.Height / 2.0f;
                                    hLabelStencil = this.m_rd.CreateStencilState(rectStencilRect, intensitySeries.m_contourLabelsClipRects2D[stencilArea].m_fDepth, RenderingDefinitions.ColorRD.White);
                                    m_rd.DrawBufferStencilForStencil(hLabelStencil);
                                    RenderHandle.Destroy(hLabelStencil);
                                }
                                RenderHandle.DestroyHandle(ref hLabelStencil);
                                foreach (RenderHandle tricont in intensitySeries.m_trianglesForContours2D)
                                {
                                    m_rd.DrawWithDrawData(tricont);
                                }

                                m_rd.UpdateStateConstants();

                                if (intensitySeries.m_contourLabelsOptions.m_bVisible && intensitySeries.m_contourLabelsClipRects2D != null)
                                {
                                    bool bRenderedSomething = false;
                                    if (null != intensitySeries.m_intensitySeriesStencil)
                                    {
                                        if (null != intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData)
                                        {
                                            if (0 < intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                                            {
                                                bSurfaceRendered = RenderIntensity_Holes_Render(intensitySeries);
                                                bRenderedSomething = true;
                                            }
                                        }
                                    }
                                    if (null != intensitySeries.m_intensitySeriesStencil)
                                    {
                                        if (null != intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData)
                                        {
                                            if (0 < intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                            {
                                                RenderIntensity_HolesSub_Render(intensitySeries, bSurfaceRendered);
                                                bRenderedSomething = true;
                                            }
                                        }
                                    }

                                    if (bRenderedSomething)
                                    {
                                        this.m_rd.DrawText(intensitySeries.m_contourLabelsClipRects2D, true);
                                    }
                                    else
                                    {
                                        this.m_rd.DrawText(intensitySeries.m_contourLabelsClipRects2D, false);
                                    }
                                }

                                this.m_rd.SetColorMask(false);
                            }

                            // Axis
                            // Draw
                            if (iLayer == 0)
                            {
                                // Layer 0 draws axis vertices for the selected modification when
                                // it has at least one buffer. Layer 1 draws the single 2D axis
                                // buffer when present.
                                if (0 < intensitySeries.m_trianglesForAxisVertices[iSelectedTriangleModifIndex].m_verticeComponents.Count)
                                {
                                    this.m_rd.SetColorMask(true);
                                    m_rd.DrawWithDrawData(intensitySeries.m_trianglesForAxisVertices[iSelectedTriangleModifIndex].m_verticeComponents[0]);
                                    this.m_rd.SetColorMask(false);
                                }
                            }
                            else if (intensitySeries.m_trianglesForAxisVertices2D != null)
                            {
                                this.m_rd.SetColorMask(true);
                                m_rd.DrawWithDrawData(intensitySeries.m_trianglesForAxisVertices2D);
                                this.m_rd.SetColorMask(false);
                            }
                            m_rd.UpdateStateConstants();
                        }
                    }
                }
            }
        }

        // The stencil test goes back to Always so that later chart rendering is not masked by hole
        // or label stencils. This runs after the loop whatever the series did, including when
        // every series was skipped.
        m_rd.UpdateStateConstants(RenderStateType.StencilFunction, StencilFunction.Always);
    }
		// Intensity_Render (first commit)
    /// <summary>
    /// Draws the fill geometry of one pass. iResolution here is the pass index: 0 is the base mesh
    /// and 1 the oversampled mesh. Layer 0 uses the 3D data and layer 1 the 2D data. In pixel mode
    /// a series that is not a grid series draws nothing.
    /// </summary>
    private void Intensity_Render(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries, int iLayer, int iResolution, bool bPixelMeshGenerated)
    {
        if (iLayer == 0)
        {
            if (iResolution == 0)
            {
                if (bPixelMeshGenerated)
                {
                    if (intensitySeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries gridSeries = ((ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)intensitySeries);
                        
                        // The sampler on slot 0 is switched to Border addressing with border
                        // colour 0 for the pixel mesh. Texture coordinates outside the texture
                        // then read the border colour instead of repeating edge texels. The
                        // previous values are restored afterwards. Without a rendering context
                        // they fall back to Wrap and 0.
                        SamplerAddressMode previousAddressUMode = SamplerAddressMode.Wrap;
                        SamplerAddressMode previousAdressVMode = SamplerAddressMode.Wrap;
                        int previousBorderColor = 0;

                        if (this.m_rd.SupportGettingSamplerState())
                        {
                            previousAddressUMode = (SamplerAddressMode)m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.AddressU);
                            previousAdressVMode = (SamplerAddressMode)m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.AddressV);
                            previousBorderColor = m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.BorderColor);
                        }                        
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, SamplerAddressMode.Border);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, SamplerAddressMode.Border);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.BorderColor, 0);
                        
                        m_rd.DrawWithDrawData(gridSeries.m_discreteTriangles);
                                
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, previousAddressUMode);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, previousAdressVMode);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.BorderColor, previousBorderColor);
                        
                        return;
                    }
                }
                else
                {
                    // The indexed description is preferred. The plain triangle buffer of the
                    // selected modification is used only when no description exists and that
                    // modification has a buffer.
                    if (intensitySeries.m_renderingDescriptionForVerticesAndIndices3D != null)
                    {
                        m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_renderingDescriptionForVerticesAndIndices3D, intensitySeries.m_trianglesForIntensityVerticesIndices, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_renderingCollection);
                    }
                    else
                    {
                        int selectedTriangleModifIndex = intensitySeries.GetSelectedTriangleModifIndex();
                        if (intensitySeries.m_trianglesForIntensityVertices[selectedTriangleModifIndex].m_verticeComponents.Count > 0)
                        {
                            m_rd.DrawWithDrawData(intensitySeries.m_trianglesForIntensityVertices[selectedTriangleModifIndex].m_verticeComponents[0]);
                        }
                    }
                }
            }
            else
            {
                // The oversampled indexed draw reuses the 3D description with the oversampled
                // index set.
                if (intensitySeries.m_trianglesForIntensityVerticesOversampledIndices != null)
                {
                    m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_renderingDescriptionForVerticesAndIndices3D, intensitySeries.m_trianglesForIntensityVerticesOversampledIndices, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_renderingCollection);
                }
                else
                {
                    int selectedTriangleModifIndex = intensitySeries.GetSelectedTriangleModifIndex();
                    if (intensitySeries.m_trianglesForIntensityVerticesOversampled[selectedTriangleModifIndex].m_verticeComponents.Count > 0)
                    {
                        m_rd.DrawWithDrawData(intensitySeries.m_trianglesForIntensityVerticesOversampled[selectedTriangleModifIndex].m_verticeComponents[0]);
                    }
                }
            }
        }
        else if (iLayer == 1)
        {
            if (iResolution == 0)
            {
                if (bPixelMeshGenerated)
                {
                    if (intensitySeries is ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)
                    {
                        ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries gridSeries = ((ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensityGridSeries)intensitySeries);

                        SamplerAddressMode previousAddressUMode = SamplerAddressMode.Wrap;
                        SamplerAddressMode previousAdressVMode = SamplerAddressMode.Wrap;
                        int previousBorderColor = 0;

                        if (this.m_rd.SupportGettingSamplerState())
                        {
                            previousAddressUMode = (SamplerAddressMode)m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.AddressU);
                            previousAdressVMode = (SamplerAddressMode)m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.AddressV);
                            previousBorderColor = m_rd.GetSamplerState(0, RenderingDefinitions.SamplerState.BorderColor);
                        }
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, SamplerAddressMode.Border);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, SamplerAddressMode.Border);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.BorderColor, 0);

                        m_rd.DrawWithDrawData(gridSeries.m_discreteTriangles2D);

                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressU, previousAddressUMode);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.AddressV, previousAdressVMode);
                        m_rd.SetSamplerState(0, RenderingDefinitions.SamplerState.BorderColor, previousBorderColor);

                        return;
                    }

                }
                else
                {
                    if (intensitySeries.m_renderingDescriptionForVerticesAndIndices2D != null)
                    {
                        m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_renderingDescriptionForVerticesAndIndices2D, intensitySeries.m_trianglesForIntensityVertices2DIndices, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_renderingCollection);
                    }
                    else
                    {
                        m_rd.DrawWithDrawData(intensitySeries.m_trianglesForIntensityVertices2D);
                    }
                }
            }
            else
            {
                if (intensitySeries.m_trianglesForIntensityVertices2DOversampledIndices != null)
                {                    
                    m_rd.DrawWithVertexAndIndexBufferData(intensitySeries.m_renderingDescriptionForVerticesAndIndices2D, intensitySeries.m_trianglesForIntensityVertices2DOversampledIndices, intensitySeries.m_staticSurfaceDrawDataType, intensitySeries.m_renderingCollection);
                }
                else
                {
                    m_rd.DrawWithDrawData(intensitySeries.m_trianglesForIntensityVertices2DOversampled);
                }
            }
        }
    }
		// RenderIntensity_Holes_Render (first commit)
    /// <summary>
    /// Draws the additive hole stencils of a series. It returns true when at least one non-empty
    /// triangle set was found, and the caller passes that on to the subtractive pass. Each
    /// subtractive-state array is read with the same index as its triangle array, so it must be at
    /// least as long.
    /// </summary>
    private bool RenderIntensity_Holes_Render(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries)
    {
        bool bHolesRendered = false;
        IList<StencilArea> listStencilData = intensitySeries.m_intensitySeriesStencil.m_listAdditiveStencilData;
        int iStencilDataCount = listStencilData.Count;
        for (int iArea = 0; iArea < iStencilDataCount; iArea++)
        {
            if (listStencilData[iArea].m_stencilAreaTriangles != null)
            {
                int iStencilHoleCount = listStencilData[iArea].m_stencilAreaTriangles.Count;
                bool bIgnoreHoles = listStencilData[iArea].m_bIgnoreHoles;

                for (int iHole = 0; iHole < iStencilHoleCount; iHole++)
                {
                    RenderHandle[] stencilTriangles = listStencilData[iArea].m_stencilAreaTriangles[iHole];
                    if (stencilTriangles != null)
                    {
                        if (0 < stencilTriangles.Length)
                        {
                            bHolesRendered = true;
                            bool[] subtractiveState = listStencilData[iArea].m_stencilAreaTrianglesSubtractiveState[iHole];
                            int iDataCount = stencilTriangles.Length;
                            // When holes are ignored, every triangle set is drawn as stencil
                            // regardless of its subtractive state. Otherwise subtractive items use
                            // DrawBufferStencilForStencil and the rest use DrawBufferStencil.
                            if (bIgnoreHoles)
                            {
                                // Ignore sub and draw all
                                for (int iItem = 0; iItem < iDataCount; iItem++)
                                {
                                    m_rd.DrawBufferStencil(stencilTriangles[iItem]);
                                }
                            }
                            else
                            {
                                for (int iItem = 0; iItem < iDataCount; iItem++)
                                {
                                    if (subtractiveState[iItem])
                                    {
                                        m_rd.DrawBufferStencilForStencil(stencilTriangles[iItem]);
                                    }
                                    else
                                    {
                                        m_rd.DrawBufferStencil(stencilTriangles[iItem]);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return bHolesRendered;
    }
		// RenderIntensity_HolesSub_Render (first commit)
    /// <summary>
    /// Draws the subtractive hole stencils, swapping the roles used in the additive pass. What is
    /// drawn depends on whether the additive pass already put something into the stencil.
    /// </summary>
    private void RenderIntensity_HolesSub_Render(ElvaRo.WPF.ChartingMVVM.SeriesXY.IntensitySeriesBase intensitySeries, bool bSomethingHasBeenRenderedBefore)
    {
        IList<StencilArea> listStencilData = intensitySeries.m_intensitySeriesStencil.m_listSubtractiveStencilData;
        int iStencilDataCount = listStencilData.Count;
        for (int iArea = 0; iArea < iStencilDataCount; iArea++)
        {
            if (listStencilData[iArea].m_stencilAreaTriangles != null)
            {
                int iStencilHoleCount = listStencilData[iArea].m_stencilAreaTriangles.Count;
                bool bIgnoreHoles = listStencilData[iArea].m_bIgnoreHoles;
                for (int iHole = 0; iHole < iStencilHoleCount; iHole++)
                {
                    RenderHandle[] stencilTriangles = listStencilData[iArea].m_stencilAreaTriangles[iHole];
                    if (stencilTriangles != null)
                    {
                        if (0 < stencilTriangles.Length)
                        {
                            bool[] subtractiveState = listStencilData[iArea].m_stencilAreaTrianglesSubtractiveState[iHole];
                            int iDataCount = stencilTriangles.Length;
                            // With holes ignored and nothing drawn before, nothing is drawn. With
                            // holes ignored and something drawn before, only the non-subtractive
                            // items are drawn, with DrawBufferStencilForStencil.
                            if (bIgnoreHoles)
                            {
                                if (true == bSomethingHasBeenRenderedBefore)
                                {
                                    for (int iItem = 0; iItem < iDataCount; iItem++)
                                    {
                                        if (false == subtractiveState[iItem])
                                        {
                                            m_rd.DrawBufferStencilForStencil(stencilTriangles[iItem]);
                                        }
                                    }
                                }
                            }
                            else if (true == bSomethingHasBeenRenderedBefore)
                            {
                                for (int iItem = 0; iItem < iDataCount; iItem++)
                                {
                                    if (subtractiveState[iItem])
                                    {
                                        m_rd.DrawBufferStencil(stencilTriangles[iItem]);
                                    }
                                    else
                                    {
                                        m_rd.DrawBufferStencilForStencil(stencilTriangles[iItem]);
                                    }
                                }
                            }
                            else
                            {
                                // With nothing drawn before, only the subtractive items are drawn,
                                // as stencil.
                                for (int iItem = 0; iItem < iDataCount; iItem++)
                                {
                                    if (subtractiveState[iItem])
                                    {
                                        m_rd.DrawBufferStencil(stencilTriangles[iItem]);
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
}

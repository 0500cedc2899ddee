/*
 * Draws the intensity series bound to one X axis onto layer 0 or 1 through the m_rd renderer, and
 * passes the qualifying line series of an axis on to qbuft. RenderIntensitySeriesOfAxisX first
 * collects palette step counts and the effect flag over all series. It then sets clipping,
 * stencils, crossline paths and shader constants for each series before calling DrawSurface once
 * per slot, followed by wireframe, contour, label and marker drawing. ApplyAdditiveStencils
 * returns whether anything was drawn, and ApplySubtractiveStencils uses that result. The field
 * oapjc is created lazily and shared across series, and the blend mode is set to SimpleAlpha per
 * series and to LightAdd after the loop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.ChartLayers;
using ElvaRo.WinForms.Charting.Commands;
using ElvaRo.WinForms.Charting.Commands.RenderTargetCommands;
using ElvaRo.WinForms.Charting.Commands.RenderTargetCommands.GridLines;
using ElvaRo.WinForms.Charting.Frames;
using ElvaRo.WinForms.Charting.HitTesting;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesXY.ShapeAnnotation;
using ElvaRo.WinForms.Charting.Strips;
using ElvaRo.WinForms.Charting.Themes;
using ElvaRo.WinForms.Charting.ToolTips;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using SharpDX;
using SharpDX.Mathematics.Interop;
using SharpDX.Direct3D;
using ElvaRo.RenderingDefinitions.EffectProps;
using ElvaRo.WinForms.Charting.PanelsStackers;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen
    {
        #region Methods

        /// <summary>
        /// Renders every intensity series whose resolved X axis is axisX, on the given layer.
        /// minimum and maximum are passed on to qbuda and ylsdz. invalidate forces the per-layer
        /// nvjwu flag on. That flag makes the stencil invalidate and makes ylsdz run for this
        /// layer. Nothing reaches the renderer before the palette loop, so every early return below
        /// leaves renderer state untouched.
        /// </summary>
        private void RenderIntensitySeriesOfAxisX(
            AxisX axisX,
            double minimum,
            double maximum,
            int layer,
            double auxValue,
            int auxIndex,
            bool invalidate)
        {
            // Returns without drawing anything when _featureNumbers[1] is zero.
            if (this._featureNumbers[1] == 0)
            {
                return;
            }

            // The renderer and the XY view are both dereferenced below, so if either is null the
            // call ends.
            if (this.m_rd == null || this.m_viewXY == null)
            {
                return;
            }

            // Only layers 0 and 1 are handled. The layer value indexes nvjwu and chooses between
            // paired per-layer members such as nvkaf/nvkag and nvjzv/nvjzw, so any other value
            // returns early.
            if (layer < 0 || layer > 1)
            {
                return;
            }

            // Get intensity surfaces of this axisX
            IList<IntensitySeriesBase> list = this.m_viewXY.GetIntensitySeriesOfAxisX(axisX);
            // An axis without intensity series returns before any palette work, effect instance or
            // blend mode change.
            if (list.Count < 1)
            {
                return;
            }

            // One visible series is enough to go on. Hidden series are filtered again later,
            // together with the fofqd check, inside the render loop.
            bool anyVisible = false;
            foreach (IntensitySeriesBase visibleCandidate in list)
            {
                if (visibleCandidate.m_bVisible)
                {
                    anyVisible = true;
                    break;
                }
            }

            if (!anyVisible)
            {
                return;
            }

            // 1. Update palette
            int maxStepCount = 0;
            // maxStepCount ends up as the largest step count among visible palettes. For example,
            // palettes with 4 and 9 steps give 9, and that value is what mcrlg receives. useEffect
            // becomes true if any such series reports true from lvklf, and it decides whether the
            // shared effect instance is created at all.
            bool useEffect = false;
            foreach (IntensitySeriesBase intensitySeriesBase in list)
            {
                // A series that is hidden, has no palette, or has no steps list adds nothing to
                // maxStepCount or useEffect and is not passed to ysrit.
                if (!intensitySeriesBase.m_bVisible || intensitySeriesBase.m_palette == null ||
                    intensitySeriesBase.m_palette.m_listSteps == null)
                {
                    continue;
                }

                // An empty steps list is treated the same as a missing one, so a count of zero
                // never lowers or sets maxStepCount.
                int count = intensitySeriesBase.m_palette.m_listSteps.Count;
                if (count < 1)
                {
                    continue;
                }

                if (count > maxStepCount)
                {
                    maxStepCount = count;
                }

                if (intensitySeriesBase != null)
                {
                    // ysrit is given the view for each counted series before any series is drawn,
                    // so its effects are in place for the render loop below.
                    intensitySeriesBase.ysrit(this.m_viewXY);
                }

                if (intensitySeriesBase.lvklf())
                {
                    useEffect = true;
                }
            }

            // Instance to be used by all surfaces of this axisX
            var instance = useEffect
                ? this.m_rd.mcrlg(EffectFlags.IntensityEffect2D, maxStepCount)
                : null;

            // 2. Render series
            var hidden = false;
            // graphRect is the default clip for every series. Only series limited to their stack
            // segment get a narrower clip further down.
            RectangleRD graphRect = this.m_rd.mcrjw();
            // Layered is the fallback when the view has no axis layout object. With Layered, the
            // segment clip below is never applied.
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            if (this.m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // oapjc is built through mcrmu from nvjlz only on the first call and is then reused.
            // It is passed to mcrim around crosslines and contour labels when no stencil has
            // already done so.
            if (this.oapjc == null)
            {
                this.m_rd.mcrmu(
                    this.m_viewXY.nvjlz,
                    0,
                    ColorRD.White,
                    ColorRD.White,
                    ref this.oapjc);
            }

            // Each series goes through the following steps in order: axis resolution, clip and
            // blend setup, stencils, crossline, data rebuild, shader selection, surface passes,
            // wireframe, contours and labels, and markers.
            foreach (IntensitySeriesBase series in list)
            {
                // Grids flagged as too big are skipped entirely. This skip comes before any axis
                // caching or renderer call.
                if (series.m_intensityGridIsTooBig)
                {
                    continue;
                }

                // An out-of-range Y axis index is reset to 0 and the new value is stored on the
                // series. For example, with 2 Y axes and index 5 the series moves to axis 0. With
                // no Y axes the index also becomes 0, and the nvjga lookup below then skips the
                // series unless nvjga is already set.
                var yAxisCount = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes.Count : 0;
                if (yAxisCount <= series.m_iAssignYAxisIndex)
                {
                    series.m_iAssignYAxisIndex = 0;
                }

                // Negative indexes are skipped. A negative Y index is not caught by the reset
                // above, because it is never greater than or equal to the count.
                if (series.m_iAssignYAxisIndex < 0 || series.m_iAssignXAxisIndex < 0)
                {
                    continue;
                }

                // The same hidden variable is passed by ref to fofqd for every series. A series is
                // drawn only if it is visible and hidden is false after the call.
                series.fofqd(ref hidden);
                if (!series.m_bVisible || hidden)
                {
                    continue;
                }

                // useEffect is recomputed for each series from lvklf. A series reporting true is
                // given the shared instance through mcrhq and is skipped when mcrho then returns
                // false. Any other series clears the instance with mcrhq(null), so the surface
                // passes below run without effect constants.
                if (series.lvklf())
                {
                    useEffect = true;
                    this.m_rd.mcrhq(instance);
                    if (!this.m_rd.mcrho())
                    {
                        continue;
                    }
                }
                else
                {
                    useEffect = false;
                    this.m_rd.mcrhq(null);
                }

                // nvjga caches the Y axis object. Once it is set it is kept, and later changes to
                // m_iAssignYAxisIndex do not reassign it here.
                if (series.nvjga == null)
                {
                    if (series.m_iAssignYAxisIndex < 0 || yAxisCount <= series.m_iAssignYAxisIndex)
                    {
                        continue;
                    }

                    series.nvjga = this.m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex];
                }

                // nvjfz caches the X axis object the same way, resolved from m_iAssignXAxisIndex
                // only when it is still null.
                if (series.nvjfz == null)
                {
                    if (series.m_iAssignXAxisIndex < 0)
                    {
                        continue;
                    }

                    var xAxisCount = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes.Count : 0;
                    if (xAxisCount <= series.m_iAssignXAxisIndex)
                    {
                        continue;
                    }

                    series.nvjfz = this.m_viewXY.m_listXAxes[series.m_iAssignXAxisIndex];
                }

                // The X axis match is tested after both axis caches are filled. Every series that
                // gets this far therefore has nvjga and nvjfz set, even if it belongs to another X
                // axis and is skipped here.
                if (
                    axisX !=
                    series
                        .nvjfz) // Check if this grid belongs to axisX currently rendered. If so, do the rendering.
                {
                    continue;
                }

                float segmentTop;
                float segmentHeight;
                // The segment top and height feed both the optional segment clip and the crossline
                // path built by qbuda.
                series.nvjga.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                var clipRect = graphRect;
                // The clip narrows to the Y axis segment band only when the series asks for it and
                // the Y axes are stacked or segmented. For example, a graph rect spanning 10 to
                // 310 and a segment at top 160, height 150 give a band from 160 to 310 across the
                // full width, which jowis then adjusts against graphRect.
                if (series.m_bLimitYToStackSegment)
                {
                    if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                    {
                        clipRect = new RectangleRD(graphRect.Left, segmentTop, graphRect.Width, segmentHeight);
                        clipRect.jowis(graphRect);
                    }
                }

                // Clip, mcrgk with oapeu, and SimpleAlpha blending are set again for each series
                // before any stencil or surface call. The blend mode is only set to LightAdd after
                // the whole loop.
                this.m_rd.mcroc(clipRect);
                this.m_rd.mcrgk(this.oapeu, 0);
                this.m_rd.mcrom(RenderTargetModifierID.BlendMode, BlendModes.SimpleAlpha);
                // The bitwise OR evaluates both operands. The stencil is invalidated when the
                // layer is flagged dirty or when the caller forces invalidate.
                if (series.nvjwu[layer] | invalidate)
                {
                    series.InvalidateStencil();
                }

                // additiveApplied is true only if some additive stencil set contained at least one
                // path. It decides how subtractive paths are drawn and whether oapjc is passed to
                // mcrim for the crossline.
                var additiveApplied = false;
                if (series.m_intensitySeriesStencil != null &&
                    series.m_intensitySeriesStencil.m_listAdditiveStencilData != null && 0 <
                    series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                {
                    additiveApplied = this.ApplyAdditiveStencils(series);
                }

                if (series.m_intensitySeriesStencil != null &&
                    series.m_intensitySeriesStencil.m_listSubtractiveStencilData != null && 0 <
                    series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                {
                    this.ApplySubtractiveStencils(series, additiveApplied);
                }

                bool skipSurface;
                // When crossline data exists, qbuda builds a path from the value range and the
                // segment bounds. The path goes through mcrgj and then GraphicsPath.fdmrp. When no
                // additive stencil was applied, oapjc is passed to mcrim first. Without crossline
                // data, nvkdz is cleared instead.
                if (series.nvkdy != null)
                {
                    // Update crossline transformation
                    var crosslinePath =
                        this.qbuda(series, minimum, maximum, segmentTop, segmentHeight);
                    if (!additiveApplied)
                    {
                        this.m_rd.mcrim(this.oapjc);
                    }

                    this.m_rd.mcrgj(crosslinePath);
                    GraphicsPath.fdmrp(crosslinePath);
                }
                else
                {
                    // Reset any transformations of crossgrid data in grid series.
                    series.nvkdz = null;
                }

                // Update grid transformation
                skipSurface = false;
                // Setting nvjwu[layer] here makes the next condition true, so ylsdz rebuilds this
                // layer whenever the caller forces invalidate.
                if (invalidate)
                {
                    series.nvjwu[layer] = true;
                }

                // ylsdz runs when the layer is flagged, or when neither of its paired data members
                // exists yet: nvkaf and nvjzv for layer 0, nvkag and nvjzw for layer 1. These are
                // the same pairs DrawSurface reads for slot 0. Because && binds tighter than ||,
                // each layer test is grouped on its own.
                if (series.nvjwu[layer]
                    || layer == 0 && series.nvkaf == null && series.nvjzv == null
                    || layer == 1 && series.nvkag == null && series.nvjzw == null)
                {
                    float top = 0f;
                    float height = 0f;
                    // The top and height passed to ylsdz come from the Y axis at
                    // m_iAssignYAxisIndex in the current list.
                    this.m_viewXY.m_listYAxes[series.m_iAssignYAxisIndex]
                        .GetGraphSegmentTopAndHeight(out top, out height);
                    series.ylsdz(minimum, maximum, layer, top, height);
                }

                var usePixelRendering = false;
                IntensityGridSeries intensityGridSeries = null;
                // Pixel rendering applies only to IntensityGridSeries. For other series types
                // usePixelRendering stays false and intensityGridSeries stays null, which the
                // setPixelExtent branch relies on.
                if (series is IntensityGridSeries)
                {
                    intensityGridSeries = (IntensityGridSeries)series;
                    usePixelRendering = intensityGridSeries.m_bPixelRendering;
                }

                // Feature: enable highlighting effect
                if (useEffect)
                {
                    // With the effect active, mcrhp is called, then two RawColor4 values (from
                    // nvjzu and from the contour line style's nvjes) and half of
                    // m_dFastContourZoneRange are passed through mcrhy before any slot is drawn.
                    // For example, a range of 10 is passed as 5f.
                    this.m_rd.mcrhp(tcxcn.pwimw(17445));
                    this.m_rd.mcrhy<RawColor4>(tcxcn.pwimw(17429), tcwux.vvypu(series.nvjzu));
                    this.m_rd.mcrhy<RawColor4>(tcxcn.pwimw(17412), tcwux.vvypu(series.m_contourLineStyle.nvjes));
                    this.m_rd.mcrhy(tcxcn.pwimw(17525), (float)(series.m_dFastContourZoneRange / 2d));
                }

                // A series normally has one slot, and two when cross-triangulating. A
                // pixel-rendered grid always has one, so a cross-triangulating mesh draws slots 0
                // and 1 while a pixel-rendered grid with the same flag draws only slot 0.
                var slotCount = 1;
                if (series.m_bUseCrossTriangulating)
                {
                    slotCount++;
                }

                if (series is IntensityGridSeries && usePixelRendering)
                {
                    slotCount = 1;
                }

                // usePixelShading is declared outside the slot loop. Once a slot or the highlight
                // sets it, it stays true for the remaining slots of this series.
                bool usePixelShading = false;
                for (var slot = 0; slot < slotCount; slot++)
                {
                    if (useEffect)
                    {
                        // qbufj gets the series palette and a flag that is true only for slot 1,
                        // the cross-triangulation slot.
                        this.qbufj(series.m_palette, slot == 1);
                    }

                    // Choose which shader to activate
                    ShaderType shaderType = ShaderType.Basic;
                    // For pixel-rendered grids, Toned and FromSurfacePoints switch to pixel
                    // shading, Heat skips the surface, and Paletted picks a pixel palette shader
                    // by palette type. Only Paletted, or any other fill style, leaves
                    // setPixelExtent true.
                    if (usePixelRendering)
                    {
                        bool setPixelExtent = true;
                        if (series.m_fillStyle == IntensityFillStyle.Toned)
                        {
                            usePixelShading = true;
                            setPixelExtent = false;
                        }
                        else if (series.m_fillStyle == IntensityFillStyle.Heat)
                        {
                            // skipSurface is reset only before the slot loop, so a pixel-rendered
                            // Heat grid draws no surface in this call. Wireframe, contours and
                            // markers still follow.
                            skipSurface = true;
                            setPixelExtent = false;
                        }
                        else if (series.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                        {
                            usePixelShading = true;
                            setPixelExtent = false;
                        }
                        else if (series.m_fillStyle == IntensityFillStyle.Paletted)
                        {
                            // A Gradient palette picks the interpolated pixel shader. Every other
                            // palette type uses the stepped one.
                            if (series.m_palette.m_type == PaletteType.Gradient)
                            {
                                shaderType = ShaderType.FeatureInterpolatedPixelPalette1d;
                            }
                            else
                            {
                                shaderType = ShaderType.FeaturePixelPalette1d;
                            }
                        }

                        // Update shader constants for these shader programs
                        if (useEffect)
                        {
                            // nvjzd and nvjze of the grid series are passed only when the effect
                            // is active and no pixel-shading or Heat style cleared setPixelExtent.
                            if (setPixelExtent)
                            {
                                this.m_rd.mcrhy(tcxcn.pwimw(17503), intensityGridSeries.nvjzd);
                                this.m_rd.mcrhy(tcxcn.pwimw(17484), intensityGridSeries.nvjze);
                            }
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.FromSurfacePoints)
                    {
                        // For non-pixel FromSurfacePoints, slot 0 takes a two-slot shader and slot
                        // 1 its Half variant. In each slot the contour line type picks the
                        // proportional, color-zones or paletted-zones form.
                        if (slot == 0)
                        {
                            shaderType = ShaderType.BasicTwoSlotProportional;
                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                shaderType = ShaderType.BasicTwoSlotColorZones;
                            }
                            else if (series.m_contourLineType ==
                                     ContourLineTypeXY.FastPalettedZones)
                            {
                                shaderType =
                                    ShaderType.BasicTwoSlotPalettedZones;
                            }
                        }
                        else
                        {
                            shaderType = ShaderType.BasicTwoSlotProportionalHalf;
                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                shaderType = ShaderType.BasicTwoSlotColorZonesHalf;
                            }
                            else if (series.m_contourLineType ==
                                     ContourLineTypeXY.FastPalettedZones)
                            {
                                shaderType =
                                    ShaderType.BasicTwoSlotPalettedZonesHalf;
                            }
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.Paletted)
                    {
                        // Paletted fill chooses between the interpolated shader (Gradient palette)
                        // and the stepped shader, then between its color-zones and paletted-zones
                        // variants according to the fast contour line type.
                        if (series.m_palette.m_type == PaletteType.Gradient)
                        {
                            shaderType = ShaderType.FeatureInterpolatedPalette1d;
                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                shaderType = ShaderType.FeatureInterpolatedPalette1dColorZones;
                            }
                            else if (series.m_contourLineType ==
                                     ContourLineTypeXY.FastPalettedZones)
                            {
                                shaderType =
                                    ShaderType.FeatureInterpolatedPalette1dPalettedZones;
                            }
                        }
                        else
                        {
                            shaderType = ShaderType.FeaturePalette1d;
                            if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                            {
                                shaderType = ShaderType.FeaturePalette1dColorZones;
                            }
                            else if (series.m_contourLineType ==
                                     ContourLineTypeXY.FastPalettedZones)
                            {
                                shaderType = ShaderType.FeaturePalette1dPalettedZones;
                            }
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.Toned)
                    {
                        // Toned fill uses the basic toned shader, or its color-zones or
                        // paletted-zones variant when the matching fast contour type is set.
                        shaderType = ShaderType.BasicToned;
                        if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                        {
                            shaderType = ShaderType.BasicTonedColorZones;
                        }
                        else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                        {
                            shaderType = ShaderType.BasicTonedPalettedZones;
                        }
                    }
                    else if (series.m_fillStyle == IntensityFillStyle.Heat)
                    {
                        // Heat fill sets skipSurface, and only the two fast zone contour types
                        // clear it again. Plain Heat with any other contour type therefore draws
                        // no surface pass.
                        shaderType = ShaderType.BasicHeat;
                        skipSurface = true;
                        if (series.m_contourLineType == ContourLineTypeXY.FastColorZones)
                        {
                            shaderType = ShaderType.BasicHeatColorZones;
                            skipSurface = false;
                        }
                        else if (series.m_contourLineType == ContourLineTypeXY.FastPalettedZones)
                        {
                            shaderType = ShaderType.BasicHeatPalettedZones;
                            skipSurface = false;
                        }
                    }

                    // The selected shader type is passed as an int through mcrhy, and mcrhl is
                    // called afterwards. This happens once per slot, before that slot is drawn.
                    if (useEffect)
                    {
                        this.m_rd.mcrhy(tcxcn.pwimw(17597), (int)shaderType);
                        this.m_rd.mcrhl();
                    }

                    if (!skipSurface)
                    {
                        // The highlight state is queried for each drawn slot and stored in nvjfa.
                        var highlighted = series.IsHighlighted();
                        series.nvjfa = highlighted;
                        // mcrjl(true) is called only for mesh series. mcrjl(false) is called after
                        // the passes for every series that draws a surface.
                        if (series is IntensityMeshSeries)
                        {
                            this.m_rd.mcrjl(true);
                        }

                        // A highlighted pixel-rendered series switches to pixel shading, which
                        // also drops the mcrhk(0)/mcrhn pair around the base draw.
                        if (highlighted && usePixelRendering)
                        {
                            usePixelShading = true;
                        }

                        if (useEffect)
                        {
                            // With the effect, mcrhj opens the sequence and mcrhm closes it after
                            // all passes. mcrhk(0) and mcrhn bracket the base draw only when pixel
                            // shading is off.
                            this.m_rd.mcrhj();
                            if (!usePixelShading)
                            {
                                this.m_rd.mcrhk(0);
                            }
                        }

                        // The base surface draw. The highlight passes below draw the same geometry
                        // again.
                        this.DrawSurface(series, layer, slot, usePixelRendering);

                        if (useEffect && !usePixelShading)
                        {
                            this.m_rd.mcrhn();
                        }

                        if (highlighted)
                        {
                            // highlightPass is the index given to mcrhk for the overlay draw: 1
                            // for vertex surfaces, 2 for pixel-rendered Gradient palettes, 3 for
                            // other pixel-rendered palettes.
                            var highlightPass = 1;
                            if (usePixelRendering)
                            {
                                if (series.m_palette.m_type == PaletteType.Gradient)
                                {
                                    highlightPass = 2;
                                }
                                else
                                {
                                    highlightPass = 3;
                                }
                            }

                            // Blink increments oapcf and overlays the color oapbn. Simple overlays
                            // the default highlight gradient color. Both pass 0.5f and then draw
                            // the surface again. Any other highlight mode gets no second draw.
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                this.oapcf++;
                                if (useEffect)
                                {
                                    this.m_rd.mcrhy<RawColor4>(tcxcn.pwimw(17577), tcwux.vvypu(this.oapbn));
                                    this.m_rd.mcrhy(tcxcn.pwimw(17562), 0.5f);
                                    this.m_rd.mcrhl();
                                    this.m_rd.mcrhk(highlightPass);
                                }

                                this.DrawSurface(series, layer, slot, usePixelRendering);
                                if (useEffect)
                                {
                                    this.m_rd.mcrhn();
                                }
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                if (useEffect)
                                {
                                    this.m_rd.mcrhy<RawColor4>(tcxcn.pwimw(17577),
                                        tcwux.vvypu(tcwxo.hqdsx(DefaultColors.SimpleHighlightGradient)));
                                    this.m_rd.mcrhy(tcxcn.pwimw(17562), 0.5f);
                                    this.m_rd.mcrhl();
                                    this.m_rd.mcrhk(highlightPass);
                                }

                                this.DrawSurface(series, layer, slot, usePixelRendering);
                                if (useEffect)
                                {
                                    this.m_rd.mcrhn();
                                }
                            }
                        }

                        if (useEffect)
                        {
                            this.m_rd.mcrhm();
                        }

                        this.m_rd.mcrjl(false);
                    }
                }

                // Render wireframe, if any
                var dataIndex = 0;
                // Layer 0 data is stored per data set, indexed through lvkkx. Layer 1 uses single
                // members (nvkaa, nvkac, nvkae), so dataIndex stays 0 there.
                if (layer == 0)
                {
                    dataIndex = series.lvkkx();
                }

                // Plain and source-point-colored wireframes and dots draw the same members: the
                // first path of the nvjzz entry for layer 0, or nvkaa for layer 1. Only the
                // paletted types add shader setup.
                if (series.m_wireframeType == SurfaceWireframeType.Wireframe ||
                    series.m_wireframeType == SurfaceWireframeType.Dots)
                {
                    // Only the first path in the layer-0 wireframe entry is drawn. An empty list
                    // or an empty entry draws nothing.
                    if (layer == 0 && series.nvjzz != null && 0 < series.nvjzz.Count &&
                        0 < series.nvjzz[dataIndex].mvwjx.Count)
                    {
                        this.m_rd.mcrje(series.nvjzz[dataIndex].mvwjx[0]);
                    }

                    if (layer == 1 && series.nvkaa != null)
                    {
                        this.m_rd.mcrje(series.nvkaa);
                    }
                }
                else if (series.m_wireframeType == SurfaceWireframeType.WireframeSourcePointColored ||
                         series.m_wireframeType == SurfaceWireframeType.DotsSourcePointColored)
                {
                    if (layer == 0 && series.nvjzz != null && series.nvjzz != null
                                   && 0 < series.nvjzz.Count && 0 < series.nvjzz[dataIndex].mvwjx.Count)
                    {
                        this.m_rd.mcrje(series.nvjzz[dataIndex].mvwjx[0]);
                    }

                    if (layer == 1 && series.nvkaa != null)
                    {
                        this.m_rd.mcrje(series.nvkaa);
                    }
                }
                else if (series.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue ||
                         series.m_wireframeType == SurfaceWireframeType.DotsPaletted)
                {
                    // When mcrho returns true, the paletted wireframe gets its own shader
                    // sequence. The type depends on the palette kind, qbufk is called with the
                    // series, and mcrhj, mcrhk(0), mcrhn and mcrhm wrap the line draw. When mcrho
                    // returns false, the same lines are drawn without it.
                    if (this.m_rd.mcrho())
                    {
                        // Use palette to paint the lines. Check which slot to use.
                        this.m_rd.mcrhp(tcxcn.pwimw(17445));
                        if (series.m_palette.m_type == PaletteType.Gradient)
                        {
                            this.m_rd.mcrhy(tcxcn.pwimw(17597),
                                (int)ShaderType.FeatureInterpolatedPalette1d);
                        }
                        else
                        {
                            this.m_rd.mcrhy(tcxcn.pwimw(17597), (int)ShaderType.FeaturePalette1d);
                        }

                        this.qbufk(series);
                        this.m_rd.mcrhj();
                        this.m_rd.mcrhk(0);
                        if (layer == 0 && series.nvjzz != null && series.nvjzz != null
                                       && 0 < series.nvjzz.Count && 0 < series.nvjzz[dataIndex].mvwjx.Count)
                        {
                            this.m_rd.mcrje(series.nvjzz[dataIndex].mvwjx[0]);
                        }

                        if (layer == 1 && series.nvkaa != null)
                        {
                            this.m_rd.mcrje(series.nvkaa);
                        }

                        this.m_rd.mcrhn();
                        this.m_rd.mcrhm();
                    }
                    else
                    {
                        if (layer == 0 && series.nvjzz != null && series.nvjzz != null
                                       && 0 < series.nvjzz.Count && 0 < series.nvjzz[dataIndex].mvwjx.Count)
                        {
                            this.m_rd.mcrje(series.nvjzz[dataIndex].mvwjx[0]);
                        }

                        if (layer == 1 && series.nvkaa != null)
                        {
                            this.m_rd.mcrje(series.nvkaa);
                        }
                    }
                }

                if (layer == 0)
                {
                    // dataIndex is read again from lvkkx before the contour lists are indexed.
                    dataIndex = series.lvkkx();
                    if (0 < series.nvkab.Count)
                    {
                        // Contour lines are drawn with mcrjl set from the contour line
                        // antialiasing option, and mcrjl is set to false after the labels.
                        this.m_rd.mcrjl(series.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                        GraphicsPath labelPath = null;
                        var labelCount = 0;
                        if (series.m_contourLabelsOptions.m_bVisible && series.nvkau != null)
                        {
                            labelCount = series.nvkau.Count;
                            // oapjc goes to mcrim before the label paths only when the series has
                            // no additive stencil, no subtractive stencil and no clip areas.
                            if (series.m_intensitySeriesStencil is null
                                || series.m_intensitySeriesStencil.m_listAdditiveStencilData is null
                                || 0 >= series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                            {
                                if (series.m_intensitySeriesStencil is null
                                    || series.m_intensitySeriesStencil.m_listSubtractiveStencilData is null
                                    || 0 >= series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                {
                                    if (series.m_aClipAreas is null || series.m_aClipAreas.Count == 0)
                                        this.m_rd.mcrim(this.oapjc);
                                }
                            }
                        }

                        // Each label rectangle and its value are turned into a path by mcrmw with
                        // white, passed to mcrgj, and then handed by ref to GraphicsPath.fdmrr.
                        // This happens before any contour line is drawn.
                        for (var labelIndex = 0; labelIndex < labelCount; labelIndex++)
                        {
                            var rect = series.nvkau[labelIndex].fppvw;
                            labelPath = this.m_rd.mcrmw(rect, series.nvkau[labelIndex].fppvv, ColorRD.White);
                            this.m_rd.mcrgj(labelPath);
                            GraphicsPath.fdmrr(ref labelPath);
                        }

                        // Layer 0 draws every contour path of the current data entry, unlike the
                        // wireframe and markers, which draw only the first path.
                        foreach (var contourPath in series.nvkab[dataIndex].mvwjx)
                        {
                            this.m_rd.mcrje(contourPath);
                        }

                        // mcrid follows the contour lines. The stencils are then applied again for
                        // the labels.
                        this.m_rd.mcrid();

                        // Draw contour labels
                        if (series.m_contourLabelsOptions.m_bVisible && series.nvkau != null)
                        {
                            // The label stencils are applied a second time after mcrid.
                            // additiveApplied is overwritten with the new result, and mcriw
                            // receives true whenever either stencil kind had data.
                            var stenciled = false;
                            if (series.m_intensitySeriesStencil != null &&
                                series.m_intensitySeriesStencil.m_listAdditiveStencilData != null && 0 <
                                series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                            {
                                additiveApplied = this.ApplyAdditiveStencils(series);
                                stenciled = true;
                            }

                            if (series.m_intensitySeriesStencil != null &&
                                series.m_intensitySeriesStencil.m_listSubtractiveStencilData != null && 0 <
                                series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                            {
                                this.ApplySubtractiveStencils(series, additiveApplied);
                                stenciled = true;
                            }

                            if (stenciled)
                            {
                                this.m_rd.mcriw(series.nvkau, true);
                            }
                            else
                            {
                                this.m_rd.mcriw(series.nvkau, false);
                            }
                        }

                        this.m_rd.mcrjl(false);
                    }
                }
                else
                {
                    // Layer 1 contours follow the same steps as layer 0 but use nvkac and nvkav,
                    // which are not indexed by data set.
                    if (series.nvkac != null)
                    {
                        this.m_rd.mcrjl(series.m_contourLineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                        GraphicsPath labelPath2 = null;
                        var labelCount2 = 0;
                        if (series.m_contourLabelsOptions.m_bVisible && series.nvkav != null)
                        {
                            labelCount2 = series.nvkav.Count;
                            if (series.m_intensitySeriesStencil is null
                                || series.m_intensitySeriesStencil.m_listAdditiveStencilData is null
                                || 0 >= series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                            {
                                if (series.m_intensitySeriesStencil is null ||
                                    series.m_intensitySeriesStencil.m_listSubtractiveStencilData is null
                                    || 0 >= series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                                {
                                    if (series.m_aClipAreas is null || series.m_aClipAreas.Count == 0)
                                        this.m_rd.mcrim(this.oapjc);
                                }
                            }
                        }

                        for (var labelIndex2 = 0; labelIndex2 < labelCount2; labelIndex2++)
                        {
                            var rect2 = series.nvkav[labelIndex2].fppvw;
                            // Layer 1 label rectangles are reduced to their middle half in height
                            // before the path is built. For example, Y 100 and Height 40 become Y
                            // 110 and Height 20.
                            rect2.Y += rect2.Height / 4f;
                            rect2.Height /= 2f;
                            labelPath2 = this.m_rd.mcrmw(rect2, series.nvkav[labelIndex2].fppvv, ColorRD.White);
                            this.m_rd.mcrgj(labelPath2);
                            GraphicsPath.fdmrp(labelPath2);
                        }

                        GraphicsPath.fdmrr(ref labelPath2);
                        foreach (var contourPath2 in series.nvkac)
                        {
                            this.m_rd.mcrje(contourPath2);
                        }

                        this.m_rd.mcrid();
                        // As for layer 0, stencils are reapplied before mcriw draws the labels,
                        // and the flag passed to mcriw records whether any were applied.
                        if (series.m_contourLabelsOptions.m_bVisible && series.nvkav != null)
                        {
                            var stenciled2 = false;
                            if (series.m_intensitySeriesStencil != null &&
                                series.m_intensitySeriesStencil.m_listAdditiveStencilData != null && 0 <
                                series.m_intensitySeriesStencil.m_listAdditiveStencilData.Count)
                            {
                                additiveApplied = this.ApplyAdditiveStencils(series);
                                stenciled2 = true;
                            }

                            if (series.m_intensitySeriesStencil != null &&
                                series.m_intensitySeriesStencil.m_listSubtractiveStencilData != null && 0 <
                                series.m_intensitySeriesStencil.m_listSubtractiveStencilData.Count)
                            {
                                this.ApplySubtractiveStencils(series, additiveApplied);
                                stenciled2 = true;
                            }

                            if (stenciled2)
                            {
                                this.m_rd.mcriw(series.nvkav, true);
                            }
                            else
                            {
                                this.m_rd.mcriw(series.nvkav, false);
                            }
                        }

                        this.m_rd.mcrjl(false);
                    }
                }

                // Render sample markers
                if (layer == 0)
                {
                    // Sample markers: layer 0 draws the first path of the nvkad entry and layer 1
                    // draws nvkae. Each draw is bracketed by mcrjl(true) and mcrjl(false).
                    if (0 < series.nvkad[dataIndex].mvwjx.Count)
                    {
                        this.m_rd.mcrjl(true);
                        this.m_rd.mcrje(series.nvkad[dataIndex].mvwjx[0]);
                        this.m_rd.mcrjl(false);
                    }
                }
                else
                {
                    if (series.nvkae != null)
                    {
                        this.m_rd.mcrjl(true);
                        this.m_rd.mcrje(series.nvkae);
                        this.m_rd.mcrjl(false);
                    }
                }

                // mcrid is called once per drawn series, after its markers.
                this.m_rd.mcrid();
            }

            // After the loop the blend mode is set to LightAdd. This runs even when every series
            // was skipped, but not after the early returns at the top.
            this.m_rd.mcrom(
                RenderTargetModifierID.BlendMode,
                BlendModes.LightAdd);
        }

        /// <summary>
        /// Walks every additive stencil area and each of its path sets, and returns true if any set
        /// held at least one path. With m_bIgnoreHoles every path goes to mcrim. Otherwise paths
        /// flagged as holes in nvkkv go to mcrgj and the rest go to mcrim. For example, paths
        /// [outer, hole] with flags [false, true] send outer to mcrim and hole to mcrgj.
        /// </summary>
        private bool ApplyAdditiveStencils(IntensitySeriesBase series)
        {
            var result = false;
            IList<StencilArea> listAdditiveStencilData = series.m_intensitySeriesStencil.m_listAdditiveStencilData;
            var count = listAdditiveStencilData.Count;
            for (var i = 0; i < count; i++)
            {
                if (listAdditiveStencilData[i].nvkku != null)
                {
                    var pathSetCount = listAdditiveStencilData[i].nvkku.Count;
                    var m_bIgnoreHoles = listAdditiveStencilData[i].m_bIgnoreHoles;
                    for (var j = 0; j < pathSetCount; j++)
                    {
                        GraphicsPath[] paths = listAdditiveStencilData[i].nvkku[j];
                        if (paths != null && paths.Length != 0)
                        {
                            // result is set before the paths of the set are drawn. Areas with a
                            // null nvkku, or with only null or empty sets, leave it false.
                            result = true;
                            // nvkkv[j] is read as one flag per path of nvkku[j], so it must be at
                            // least as long as that path array whenever holes are honored.
                            var holeFlags = listAdditiveStencilData[i].nvkkv[j];
                            var pathCount = paths.Length;
                            if (m_bIgnoreHoles)
                            {
                                for (var k = 0; k < pathCount; k++)
                                {
                                    this.m_rd.mcrim(paths[k]);
                                }
                            }
                            else
                            {
                                for (var k = 0; k < pathCount; k++)
                                {
                                    if (holeFlags[k])
                                    {
                                        this.m_rd.mcrgj(paths[k]);
                                    }
                                    else
                                    {
                                        this.m_rd.mcrim(paths[k]);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Subtractive paths use the opposite calls to the additive ones: non-hole paths go to
        /// mcrgj and hole paths go to mcrim. With m_bIgnoreHoles, only non-hole paths are drawn,
        /// and only after an additive stencil. For example, with flags [false, true], holes honored
        /// and additiveApplied false, only the hole path is drawn, through mcrim.
        /// </summary>
        private void ApplySubtractiveStencils(IntensitySeriesBase series, bool additiveApplied)
        {
            IList<StencilArea> listSubtractiveStencilData =
                series.m_intensitySeriesStencil.m_listSubtractiveStencilData;
            var count = listSubtractiveStencilData.Count;
            for (var i = 0; i < count; i++)
            {
                if (listSubtractiveStencilData[i].nvkku != null)
                {
                    var pathSetCount = listSubtractiveStencilData[i].nvkku.Count;
                    var m_bIgnoreHoles = listSubtractiveStencilData[i].m_bIgnoreHoles;
                    for (var j = 0; j < pathSetCount; j++)
                    {
                        GraphicsPath[] paths = listSubtractiveStencilData[i].nvkku[j];
                        if (paths != null && paths.Length != 0)
                        {
                            var holeFlags = listSubtractiveStencilData[i].nvkkv[j];
                            var pathCount = paths.Length;
                            if (m_bIgnoreHoles)
                            {
                                // When holes are ignored and nothing additive was drawn, this set
                                // draws no paths at all.
                                if (additiveApplied)
                                {
                                    for (var k = 0; k < pathCount; k++)
                                    {
                                        if (!holeFlags[k])
                                        {
                                            this.m_rd.mcrgj(paths[k]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With holes honored and an additive stencil applied, every path
                                // is drawn: holes through mcrim and outlines through mcrgj.
                                if (additiveApplied)
                                {
                                    for (var k = 0; k < pathCount; k++)
                                    {
                                        if (holeFlags[k])
                                        {
                                            this.m_rd.mcrim(paths[k]);
                                        }
                                        else
                                        {
                                            this.m_rd.mcrgj(paths[k]);
                                        }
                                    }
                                }
                                else
                                {
                                    for (var k = 0; k < pathCount; k++)
                                    {
                                        if (holeFlags[k])
                                        {
                                            this.m_rd.mcrim(paths[k]);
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
        /// Picks the geometry for one layer and slot and draws it, returning after the first match.
        /// Slot 0 uses nvkaf or nvkag with nvkah or nvkai through mcrjh when present, and otherwise
        /// falls back to the nvjzv entry or nvjzw. Slot 1 pairs the same nvkaf or nvkag with nvkaj
        /// or nvkak, falling back to the nvjzx entry or nvjzy. With pixelRendering, slot 0 draws
        /// only grid series.
        /// </summary>
        private void DrawSurface(
            IntensitySeriesBase series,
            int layer,
            int slot,
            bool pixelRendering)
        {
            if (layer == 0)
            {
                if (slot == 0)
                {
                    if (pixelRendering)
                    {
                        if (series is IntensityGridSeries)
                        {
                            var intensityGridSeries = (IntensityGridSeries)series;
                            var addressU = TextureAddressMode.Wrap;
                            var addressV = TextureAddressMode.Wrap;
                            var borderColor = 0;
                            // The sampler 0 address modes and border color are saved when mcrpf
                            // returns true. They are switched to Border with border color 0 for
                            // the texture draw and then written back. When mcrpf is false, Wrap
                            // and 0 are written back instead.
                            if (this.m_rd.mcrpf())
                            {
                                addressU = (TextureAddressMode)this.m_rd.mcrkf(0,
                                    SamplerState.AddressU);
                                addressV = (TextureAddressMode)this.m_rd.mcrkf(0,
                                    SamplerState.AddressV);
                                borderColor = this.m_rd.mcrkf(0, SamplerState.BorderColor);
                            }

                            this.m_rd.mcrop(0, SamplerState.AddressU, TextureAddressMode.Border);
                            this.m_rd.mcrop(0, SamplerState.AddressV, TextureAddressMode.Border);
                            this.m_rd.mcrop(0, SamplerState.BorderColor, 0);
                            this.m_rd.mcrje(intensityGridSeries.nvjyz);
                            this.m_rd.mcrop(0, SamplerState.AddressU, addressU);
                            this.m_rd.mcrop(0, SamplerState.AddressV, addressV);
                            this.m_rd.mcrop(0, SamplerState.BorderColor, borderColor);
                            return;
                        }
                    }
                    else
                    {
                        // A prepared nvkaf set is drawn through mcrjh with nvkah, the static draw
                        // data type and nvkam, and takes precedence over the path data in nvjzv.
                        if (series.nvkaf != null)
                        {
                            this.m_rd.mcrjh(
                                series.nvkaf,
                                series.nvkah,
                                series.m_staticSurfaceDrawDataType,
                                series.nvkam);
                            return;
                        }

                        // The per-data-set nvjzv entry is the fallback. Only its first path is
                        // drawn, and an empty entry draws nothing.
                        var dataIndex = series.lvkkx();
                        if (0 < series.nvjzv[dataIndex].mvwjx.Count)
                        {
                            this.m_rd.mcrje(series.nvjzv[dataIndex].mvwjx[0]);
                            return;
                        }
                    }
                }
                else
                {
                    // Slot 1 reuses nvkaf as the first argument of mcrjh but pairs it with nvkaj
                    // instead of nvkah.
                    if (series.nvkaj != null)
                    {
                        this.m_rd.mcrjh(
                            series.nvkaf,
                            series.nvkaj,
                            series.m_staticSurfaceDrawDataType,
                            series.nvkam);
                        return;
                    }

                    var dataIndex = series.lvkkx();
                    if (series.nvjzx[dataIndex].mvwjx.Count > 0)
                    {
                        this.m_rd.mcrje(series.nvjzx[dataIndex].mvwjx[0]);
                        return;
                    }
                }
            }
            else if (layer == 1)
            {
                if (slot == 0)
                {
                    if (pixelRendering)
                    {
                        if (series is IntensityGridSeries)
                        {
                            var intensityGridSeries2 = (IntensityGridSeries)series;
                            var addressU2 = TextureAddressMode.Wrap;
                            var addressV2 = TextureAddressMode.Wrap;
                            var borderColor2 = 0;
                            // The layer 1 pixel path repeats the layer 0 sampler save and restore
                            // steps, but draws nvjza instead of nvjyz.
                            if (this.m_rd.mcrpf())
                            {
                                addressU2 = (TextureAddressMode)this.m_rd.mcrkf(0,
                                    SamplerState.AddressU);
                                addressV2 = (TextureAddressMode)this.m_rd.mcrkf(0,
                                    SamplerState.AddressV);
                                borderColor2 = this.m_rd.mcrkf(0, SamplerState.BorderColor);
                            }

                            this.m_rd.mcrop(0, SamplerState.AddressU, TextureAddressMode.Border);
                            this.m_rd.mcrop(0, SamplerState.AddressV, TextureAddressMode.Border);
                            this.m_rd.mcrop(0, SamplerState.BorderColor, 0);
                            this.m_rd.mcrje(intensityGridSeries2.nvjza);
                            this.m_rd.mcrop(0, SamplerState.AddressU, addressU2);
                            this.m_rd.mcrop(0, SamplerState.AddressV, addressV2);
                            this.m_rd.mcrop(0, SamplerState.BorderColor, borderColor2);
                            return;
                        }
                    }
                    else
                    {
                        // For layer 1, a prepared nvkag set takes precedence. Otherwise nvjzw is
                        // drawn directly, without a data-set index.
                        if (series.nvkag != null)
                        {
                            this.m_rd.mcrjh(
                                series.nvkag,
                                series.nvkai,
                                series.m_staticSurfaceDrawDataType,
                                series.nvkam);
                            return;
                        }

                        this.m_rd.mcrje(series.nvjzw);
                        return;
                    }
                }
                else
                {
                    // Layer 1 slot 1 pairs nvkag with nvkak, and otherwise falls back to nvjzy.
                    if (series.nvkak != null)
                    {
                        this.m_rd.mcrjh(
                            series.nvkag,
                            series.nvkak,
                            series.m_staticSurfaceDrawDataType,
                            series.nvkam);
                        return;
                    }

                    this.m_rd.mcrje(series.nvjzy);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one event marker is visible. A null marker list counts as no
        /// markers.
        /// </summary>
        private bool HasVisibleEventMarkers(PointLineSeriesBase series)
        {
            var markerCount = series.m_listSeriesEventMarkers != null ? series.m_listSeriesEventMarkers.Count : 0;
            for (var i = 0; i < markerCount; i++)
            {
                if (series.m_listSeriesEventMarkers[i].m_bVisible)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the line series of axisX that are visible with ycjjf returning true, or that
        /// have a visible event marker. ysrit is called on every series of the axis, including
        /// excluded ones. The collected list then goes to qbuft with auxIndex, auxValue, the layer,
        /// the range and invalidate.
        /// </summary>
        private void RenderLineSeriesOfAxisX(
            AxisX axisX,
            double minimum,
            double maximum,
            int layer,
            double auxValue,
            int auxIndex,
            bool invalidate)
        {
            if (this.m_rd == null)
            {
                return;
            }

            // As with intensity series, only layers 0 and 1 are passed on.
            if (layer < 0 || layer > 1)
            {
                return;
            }

            IList<PointLineSeriesBase> lineSeriesOfAxisX = this.m_viewXY.GetLineSeriesOfAxisX(axisX);
            var list = new List<PointLineSeriesBase>();
            foreach (PointLineSeriesBase pointLineSeriesBase in lineSeriesOfAxisX)
            {
                // Because && binds tighter than ||, a hidden series still qualifies when it has a
                // visible event marker.
                if (pointLineSeriesBase.m_bVisible && pointLineSeriesBase.ycjjf() || this.HasVisibleEventMarkers(pointLineSeriesBase))
                {
                    list.Add(pointLineSeriesBase);
                }

                if (pointLineSeriesBase != null)
                {
                    // ysrit runs whether or not the series was added to the list.
                    pointLineSeriesBase.ysrit(this.m_viewXY);
                }
            }

            // qbuft is not called when no series qualifies, so an axis with only hidden series and
            // no visible markers draws nothing here.
            if (0 < list.Count)
            {
                this.qbuft(list, auxIndex, auxValue, layer, minimum, maximum, invalidate);
            }
        }

        #endregion
    }
}

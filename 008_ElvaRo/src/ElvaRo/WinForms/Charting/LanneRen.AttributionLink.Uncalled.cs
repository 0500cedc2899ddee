// First-commit members of LanneRen.AttributionLink.cs, moved here verbatim (kept out of the build): a rewrite of the aspect-ratio zoom
// (zoomViewAspectRatio), the map tile pass (RenderMapTiles), the map attribution pass (RenderMap with CheckMapLayers) and the
// polygon series pass (RenderPolygonSeries, RenderPolygonShapeEffect) on names no part declares (RenderLoop, AlignmentRD,
// PrimitiveRD, lmtko, m_rd.SetStencil/SetTarget, gtawf.dx/gdi, PolygonSeries m_lsCAreas/m_lsWireframes/m_listPolygonEdges,
// PolygonSeriesTitle m_rdTitleClientArea, TileLayer.LazyLoad, Map.m_bInitialZoomNeeded, MapToolProvider, ...); nothing calls them.
// The chart runs the joined UpdateAspectRatioAxisRanges, DrawMapTileLayers, DrawMapPoweredByText, DrawPolygonSeries and
// DrawPolygonSeriesTitle (LightningChart.XYAndMapRendering.cs, from 016) in their place. LanneRen.LegendBoxXYItems.cs keeps ClickOnAttributionText and
// OpenLink, the map credit's click handler.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;
using System.Linq;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using PolygonSeriesTextDetails = ElvaRo.RenderingDefinitions.BatchTextDrawItem;




namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Advanced WinForms chart control with modern data visualization techniques.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
	{
        /// <summary>
        /// Sets zoom of the chart based on the specified <see cref="ZoomPanOptions.m_aspectRatio">settings</see>.
        /// </summary>
        /// <returns>True if any zoom changes were made, otherwise false.</returns>
        private Boolean zoomViewAspectRatio()
        {
            // Any missing link in the view, zoom options or aspect settings means nothing to
            // enforce, so no zoom change is reported.
            if (m_viewXY == null || m_viewXY.m_zoomPanOptions == null ||
                m_viewXY.m_zoomPanOptions.m_aspectRatio == null) return false;

            AspectRatioOptions opts = m_viewXY.m_zoomPanOptions.m_aspectRatio;

            //Check for disabled and limits
            if (opts.m_aspectRatio == ViewAspectRatio.Ignore) return false;
            // The axis index must address an existing axis; an empty or null axis list counts as
            // zero axes and always fails this check.
            if (opts.m_iXAxisIndex < 0 || opts.m_iXAxisIndex >= (m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0)) return false;
            if (opts.m_iYAxisIndex < 0 || opts.m_iYAxisIndex >= (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0)) return false;


            AxisX axX = m_viewXY.m_listXAxes[opts.m_iXAxisIndex];
            AxisY axY = m_viewXY.m_listYAxes[opts.m_iYAxisIndex];
            // The Y midpoint is kept fixed; only the span around it is rescaled.
            double dY = ((axY.m_dMaximum + axY.m_dMinimum) / 2.0); //Middle of Y axis

            //Calc width-to-height ratio of the graph
            double dChartAspectRatio = (double)(lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2) / (double)(lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2);

            switch (opts.m_aspectRatio)
            {
                case ViewAspectRatio.Manual:
                    // Manual ratio scales the pixel ratio: with a 1.80 graph and a manual factor
                    // of 2.0 the X span becomes 3.6 times the Y span.
                    dChartAspectRatio = opts.m_dManualAspectRatioWH * dChartAspectRatio; break;

                // AutoLatitude lets the map correct the ratio for the Y middle value, so the same
                // pixels cover different spans depending on where the view is centred.
                case ViewAspectRatio.AutoLatitude:
                    dChartAspectRatio = Map.CalcMapAspectRatioW2H(dChartAspectRatio, dY); break;
            }

            //Prepare new Axes span values
            Double dAxisXDelta = axX.m_dMaximum - axX.m_dMinimum; //How much in graph-units is between maximum and minimum of X axis
            // A zero Y span combined with ratio at least 1 leaves X collapsed to zero as well;
            // nothing here guards that.
            Double dAxisYDelta = axY.m_dMaximum - axY.m_dMinimum; //How much in graph-units is between maximum and minimum of Y axis
            Double dXMid = (axX.m_dMaximum + axX.m_dMinimum) / 2.0; //Middle of X axis
            Map map = m_viewXY.m_map;
            // A pending initial zoom on a non-abstract map takes priority: its axis limits are
            // kept as set and the ratio is not applied this time.
            Boolean mapZoomFound = (map != null && map.m_mapType != MapType.Abstract && map.m_bInitialZoomNeeded);
            Double dNewXSpan = dAxisXDelta;
            Double dNewYSpan = dAxisYDelta;

            //Calculate new Axes span values
            if (m_viewXY.m_bDrawGraphType == View2D.DrawGraphType.Map || axY.m_enumDragScaleArea == AxisXYBase.DragScaleArea.MapControl || mapZoomFound)
            {
                //Graph type is map -> change can only be made to single axis at Y
                if (map != null)
                {
                    // The flag is cleared here so the next call enforces the ratio normally
                    // instead of keeping these limits forever.
                    if (mapZoomFound)
                    {
                        //Map zoom acquired than X and Y axis limits are manually set.
                        dNewXSpan = dAxisXDelta;
                        dNewYSpan = dAxisYDelta;
                        map.m_bInitialZoomNeeded = false;
                    }
                    else
                    {
                        // Narrow graphs widen Y, wide graphs widen X, so the span only ever grows
                        // and the visible range is never cut; e.g. X span 10 at ratio 0.5 gives Y
                        // span 20.
                        if (dChartAspectRatio < 1.0)
                            dNewYSpan = dAxisXDelta / dChartAspectRatio;
                        else
                            dNewXSpan = dAxisYDelta * dChartAspectRatio;
                    }
                }
            }
            else
            {
                //Else DrawGraphType not Map -> determine one-to-one ratio
                if (Math.Abs(m_iLastWidthOnAspectRatio - lmtct) < Math.Abs(m_iLastHeightOnAspectRatio - lmtcs))
                    dNewYSpan = dAxisXDelta / dChartAspectRatio; //Change Y
                else
                    dNewXSpan = dAxisYDelta * dChartAspectRatio; //Change X
            }

            //Remember for next state
            m_iLastWidthOnAspectRatio = lmtct;
            // The last width and height are stored so the next call can tell which dimension the
            // user resized; the branch above changes the axis of the dimension that moved less.
            m_iLastHeightOnAspectRatio = lmtcs;


            //Set new Axes span values
            Boolean bXAxisNew = !(axX.m_dMaximum == dXMid + dNewXSpan/2.0)  |  !(axX.m_dMinimum == dXMid - dNewXSpan/2.0);
            Boolean bYAxisNew = !(axY.m_dMaximum == dY + dNewYSpan/2.0)     |  !(axY.m_dMinimum == dY - dNewYSpan/2.0);

            if (bXAxisNew)
            {
                // Cached draw data must be freed before the limits change so the axis is rebuilt
                // with the new range.
                axX.FreeDrawData();
                axX.m_dMaximum = dXMid + dNewXSpan / 2.0;
                axX.m_dMinimum = dXMid - dNewXSpan / 2.0;
            }

            if (bYAxisNew)
            {
                axY.FreeDrawData();
                axY.m_dMaximum = dY + dNewYSpan / 2.0;
                axY.m_dMinimum = dY - dNewYSpan / 2.0;
            }

            //Allow new zoom acceptance
            Boolean bResult = false; 
            // Map limiting runs only after both axes got their new values, so clamping on one axis
            // sees the final span of the other.
            if (bXAxisNew)
                axX.LimitMinMaxIfMapAndSetZoomType(ref bResult);

            Boolean bResult2 = false; 
            if (bYAxisNew)
                axY.LimitMinMaxIfMapAndSetZoomType(ref bResult2);

            // Only the map limiting step decides the return value; a changed span that needs no
            // limiting still returns false.
            return (bResult || bResult2);
        }


        /// <summary>
        /// Renders tile layers of <see cref="ViewXY.m_map">m_map</see>.
        /// </summary>
        /// <param name="bAboveVectorMap">True to render layer tiles that are above vectors, false to render layer tiles below vectors.</param>
        private void RenderMapTiles(Boolean bAboveVectorMap)
        {
            if (m_viewXY != null && m_viewXY.m_map != null && m_viewXY.m_map.m_listTileLayers != null && m_viewXY.m_map.m_listTileLayers.Count > 0)
            {
                // Defaults are only placeholders; they are written back only when the state store
                // succeeded.
                TextureAddress uStored = TextureAddress.Clamp;
                TextureAddress vStored = TextureAddress.Clamp;
                Boolean bReState = false;
                if (m_rd.StateStore())
                { // Store last states of U and V to restore them later after drawing is ready
                    uStored = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressU);
                    vStored = (TextureAddress)m_rd.GetSamplerState(0, SamplerState.AddressV);
                    bReState = true;
                }
                //Force Clamping and restore old states later
                m_rd.SetSamplerState(0, SamplerState.AddressU, TextureAddress.Border);
                m_rd.SetSamplerState(0, SamplerState.AddressV, TextureAddress.Border);

                m_rd.SetViewPort(m_viewXY.m_rectangleGraph);
                m_rd.SetPS(m_rd.GetRDObject(EffectFlags.BlurEffect, null));
                m_rd.SetTechnique((UInt32)System.ConsoleColor.Cyan);
                // Render each layer
                foreach (TileLayer layer in m_viewXY.m_map.m_listTileLayers)
                {
                    // Only layers on the requested side of the vector map are drawn, so this
                    // method is called once for each side; LazyLoad failing skips the layer.
                    if (layer.m_bVisible && layer.m_bAboveVectorMap == bAboveVectorMap && layer.LazyLoad())
                    {
                        // 255 is fully opaque; anything lower needs its own scene and state block
                        // for blending.
                        Boolean bStateBlend = layer.m_iAlphaLevel < 255;
                        if (bStateBlend)
                        {
                            m_rd.EndBeginScene();
                            // Alpha is normalised to 0..1, e.g. 128 gives about 0.50.
                            m_rd.SetShaderVariable((uint)ConstantSlotVS.AlphaBlendValue, (float)((float)layer.m_iAlphaLevel / 255f));
                            m_rd.CreateStateBlock();
                            m_rd.StartCollectingShaderCommands(0);
                        }
                        // Normal rendering for each layer
                        layer.RenderImages(true);
                        // The blend state block is closed around exactly one layer so its alpha
                        // does not leak into the next layer.
                        if (bStateBlend)
                        {
                            m_rd.StopCollectingShaderCommands();
                            m_rd.DeleteStateBlock();
                        }
                    }
                }
                // Sampler addressing is restored only if it was captured, leaving later draws
                // unaffected by the forced Border mode.
                if (bReState)
                { // Retain earlier saved samplerstates
                    m_rd.SetSamplerState(0, SamplerState.AddressU, uStored);
                    m_rd.SetSamplerState(0, SamplerState.AddressV, vStored);
                }
            }
        }



        private void RenderMap(Boolean bRenderBelowVectorMap = true)
        {
            Boolean bSatActive = false, bAbstractActive = false, bStreetNightActive = false, bTerrainDayActive = false, bTerrainNightActive = false;
            CheckMapLayers(ref bSatActive, ref bAbstractActive, ref bStreetNightActive, ref bTerrainDayActive, ref bTerrainNightActive);

            Matrix mxReset = null;
            // Rendering above the vector map may alter the transform, so it is captured here and
            // restored at the end.
            if (!bRenderBelowVectorMap)
            {
                if (m_dcGDI.m_enumRenderingEngine == RenderingEngine.RenderingEngine.DirectX)
                    mxReset = lmtlq.dx.Transform;
                else
                    mxReset = lmtlq.gdi.Transform;
            }
            // Attribution is drawn only when at least one visible, loaded tile layer exists.
            if (bSatActive || bAbstractActive || bStreetNightActive || bTerrainDayActive || bTerrainNightActive)
            {
                String strAttributionText = "";
                Tuple<String, String, String> taChopped = m_viewXY.m_map.BranchChopAttributionString();
                // Without an attribution from the map the chart name is shown instead.
                if (taChopped == null)
                    strAttributionText = Properties.Resources.ChartNameString;
                else
                    strAttributionText = taChopped.Item1;
                lmtln.Clear();
                // Item3 holds newline-separated links; the list is cleared first so links from an
                // earlier frame are never opened.
                if (taChopped != null && !String.IsNullOrEmpty(taChopped.Item3))
                    lmtln.AddRange(taChopped.Item3.Split('\n'));

                #region Attribution Text

                if (lmtko != null)
                {
                    // Initialize basic parameters
                    lmtko.InitRD(m_viewXY);
                    lmtko.m_strText = strAttributionText;

                    // Text Style
                    if (lmtko.m_textStyle.m_textRenderer != null)
                        lmtko.m_textStyle.m_textRenderer.Dispose();

                    lmtko.m_textStyle.m_test = FontFactory.FromLogFont(MapToolProvider.CHARTTITLE_FONT);
                    lmtko.m_textStyle.m_textRenderer = TextRenderer.CreateTextRendererStatic(lmtko.m_textStyle.m_test, null);
                    lmtko.m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;

                    // Other styles
                    lmtko.m_sizing = AnnotationXYSizing.ScreenCoordinates;
                    lmtko.m_shadow.m_bVisible = false;
                    lmtko.m_textStyle.m_color = ColorRD.Black;
                    lmtko.m_textStyle.m_shadow.m_style = TextShadowStyle.HighContrast;
                    lmtko.m_textStyle.m_shadow.m_colorEffect = ColorRD.FromArgb(100, 255, 255, 255);
                    lmtko.m_bAllowDragging = false;
                    lmtko.m_bUserInteraction = false;
                    lmtko.m_fill.m_enumStyle = RectFillStyle.None;
                    lmtko.m_bBorderVisible = false;
                    lmtko.m_lineStyleArrow.m_color = ColorRD.Transparent;

                    // String measurement 
                    RectangleRD rdStringSize = lmtgt(lmtko.m_strText, lmtko.m_textStyle.m_test);

                    // Compute measures and placement on screen
                    lmtko.m_sizeScreenCoords = new SizeDoubleXY(lmtko, rdStringSize.Width + 5, rdStringSize.Height + 5);
                    // The text centre is placed half its width plus 5 px left of the right margin,
                    // putting its right edge 5 px inside the graph.
                    float fTextRightMargin = (float)(lmtct - m_viewXY.m_iMarginRight - lmtko.m_sizeScreenCoords.m_dWidth / 2.0 - 5.0); // 5.0 pixels is the padding between right edge and the title
                    float fTextTopMargin = (float)((lmtcs - m_viewXY.m_iMarginBottom) - rdStringSize.Height / 2.0 - 5.0);  // Slight Boundary padding added with 5.0 pixels
                    lmtko.m_pnLocationScreenCoords = new PointDoubleXY(lmtko, fTextRightMargin, fTextTopMargin);
                    lmtko.m_bRedrawBorder[0] = true;

                    // Render the attribution text either below or above vector graphics
                    if (bRenderBelowVectorMap)
                        RenderAnnotationBelowMap(lmtko.m_axisX.m_dMinimum, lmtko.m_axisX.m_dMaximum, 0, 1, RectangleRD.Empty, lmtko, null);
                    else
                    {
                        RenderAnnotationAboveMap(lmtko.m_axisX.m_dMinimum, lmtko.m_axisX.m_dMaximum, 0, 1, RectangleRD.Empty, lmtko, null);
                        // The border flag is set again after drawing above the map because the
                        // render call can reset it.
                        lmtko.m_bRedrawBorder[0] = true;
                    }
                }
                #endregion
            }
            if (!bRenderBelowVectorMap)
            {
                if (m_dcGDI.m_enumRenderingEngine == RenderingEngine.RenderingEngine.DirectX)
                    lmtlq.dx.Transform = mxReset;
                else
                    lmtlq.gdi.Transform = mxReset;
            }
        }


        /// <summary>
        /// Check if any of the enums of the map layers are activated and that layers are not hidden.
        /// </summary>
        /// <param name="bSatActive">True if any LayerType.Satellite layer is active (and visible property is true).</param>
        /// <param name="bAbstractActive">True if any LayerType.Abstract layer is active (and visible property is true).</param>
        /// <param name="bStreetNightActive">True if any LayerType.StreetNight layer is active (and visible property is true).</param>
        /// <param name="bTerrainDayActive">True if any LayerType.TerrainDay layer is active (and visible property is true).</param>
        /// <param name="bTerrainNightActive">True if any LayerType.TerrainNight layer is active (and visible property is true).</param>
        private void CheckMapLayers(ref Boolean bSatActive, ref Boolean bAbstractActive, ref Boolean bStreetNightActive, ref Boolean bTerrainDayActive, ref Boolean bTerrainNightActive)
        {
            // Here m_listTileLayers is not null-checked, unlike in RenderMapTiles.
            if (m_viewXY != null && m_viewXY.m_map != null && m_viewXY.m_map.m_listTileLayers.Count > 0)
            {
                foreach (TileLayer layer in m_viewXY.m_map.m_listTileLayers)
                {
                    // Results are only ever set to true, so callers must start with all flags
                    // false.
                    if (layer.m_bVisible && layer.LazyLoad())
                    {
                        // Can check multiple different layers
                        if (layer.m_layerType == TileLayer.LayerType.Satellite)
                            bSatActive = true;
                        else if (layer.m_layerType == TileLayer.LayerType.Abstract)
                            bAbstractActive = true;
                        else if (layer.m_layerType == TileLayer.LayerType.StreetNight)
                            bStreetNightActive = true;
                        else if (layer.m_layerType == TileLayer.LayerType.TerrainDay)
                            bTerrainDayActive = true;
                        else if (layer.m_layerType == TileLayer.LayerType.TerrainNight)
                            bTerrainNightActive = true;
                    }
                }
            }
        }



        /// <summary>
        /// Renders PolygonSeries.
        /// </summary>
        /// <param name="ax">Render object X coordinate.</param>
        /// <param name="enumRenderLoop">Current draw stage.</param>
        /// <param name="dPosHorizMax">Right edge of the applied view.</param>
        /// <param name="dPosHorizMin">Left edge of the applied view.</param>
        /// <param name="iAreaIndex">Index of the area that is being rendered: 0 for the normal area, 1 for the sweep area.</param>
        /// <param name="rdGraphClient">Graph client.</param>
        /// <param name="bDrawAnimationByX">Render Animation by X axis (True) or by points (False).</param>
        private void RenderPolygonSeries(AxisX ax, RenderLoop enumRenderLoop, Double dPosHorizMax, Double dPosHorizMin, Int32 iAreaIndex, RectangleRD rdGraphClient, Boolean bDrawAnimationByX)
        {
            // Titles are collected anew in the Normal pass only; other passes append to the same
            // list.
            if (enumRenderLoop == RenderLoop.Normal)
                m_viewXY.listTextDetails.Clear(); // Refresh title list

            if ((m_viewXY.m_listPolygonSeries != null ? m_viewXY.m_listPolygonSeries.Count : 0) < 1) return;
            m_rd.SetViewPort(rdGraphClient);

            Boolean bBVC = m_rd.DepthTestIsOn();
            RectangleRD rdTempClient = new RectangleRD(rdGraphClient.X, rdGraphClient.Y, rdGraphClient.Width, rdGraphClient.Height);
            YAxesLayout enumLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null) enumLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            // The stencil function is set to Always so earlier stencil tests do not hide polygons.
            m_rd.SetRenderState(RenderState.StencilFuncCCW, StencilFunc.Always);

            // Z-Index
            List<PolygonSeries> polygonSeries = m_viewXY.m_bApplyZIndex ? m_viewXY.m_listPolygonSeries.OrderBy(x => x.m_iZIndex).ToList() // Keeps m_viewXY.m_listPolygonSeries unchanged
                                                                        : m_viewXY.m_listPolygonSeries; // No reorder required
            
            // Loop for each polygon series
            foreach (PolygonSeries psCur in polygonSeries)
            {
                if (psCur.m_iDrawWriteType != 0)    // Draw only if draw write type is set
                {
                    if (psCur.m_iAssignXAxisIndex >= 0 && psCur.m_iAssignYAxisIndex >= 0)
                    {
                        if (!psCur.IsInitRd(m_viewXY))
                            psCur.InitRD(m_viewXY);

                        if (!m_viewXY.AxisXIndexExist(psCur))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "AssignXAxisIndex", false);

                        if (!m_viewXY.AxisYIndexExist(psCur))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "AssignYAxisIndex", false);

                        // If psCur has valid axis mapping
                        if (psCur.m_axisX != null && psCur.m_axisY != null)
                        {
                            // Skip if no need for rendering
                            if (enumRenderLoop == RenderLoop.Normal)
                            {
                                // Normal pass draws only series marked behind; the other pass
                                // draws the rest, so each series is drawn once.
                                if (!psCur.m_bBehind)
                                    continue;
                            }
                            else
                            {
                                if (psCur.m_bBehind)
                                    continue;
                            }

                            if (!psCur.m_bVisible)
                            {
                                // Hidden series drop their title from auto placement so an old
                                // label position is not kept.
                                m_viewXY.m_autoLabelLocator.SetSeriesTitleNull(psCur.m_title);
                                continue;
                            }

                            // Draw only if this psCur
                            Boolean bIgnore = false;
                            psCur.CheckDepthWrites(ref bIgnore);
                            // Only series assigned to the X axis being rendered are drawn in this
                            // call.
                            if (psCur.m_axisX != ax || bIgnore)
                                continue;

                            // Get segment points for hard layout
                            float fTop, fHeight;
                            AxisY segmentY = psCur.m_axisY;
                            segmentY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);
                            rdTempClient = rdGraphClient;
                            // Limiting to a stack segment only has effect for Stacked or Segmented
                            // layouts; otherwise the full graph area is used.
                            if (psCur.m_bLimitYToStackSegment)
                            {
                                if (enumLayout == YAxesLayout.Stacked || enumLayout == YAxesLayout.Segmented)
                                {
                                    rdTempClient = new RectangleRD(rdGraphClient.Left, fTop, rdGraphClient.Width, fHeight);
                                    // The segment rectangle is clipped to the graph so a segment
                                    // reaching past it is not drawn outside.
                                    rdTempClient.ClipAreaWithinFirst(rdGraphClient);
                                }
                            }
                            
                            m_rd.SetViewPort(rdTempClient);
                            m_rd.EnableAntiAlias(psCur.m_bAntialias);

                            // Highlight
                            Boolean bIsHighlighted = false;
                            // Without a highlight fill object no highlight is applied even if the
                            // series is highlighted.
                            if (psCur.IsHighlighted() && lmtco != null)
                            {
                                if (psCur.m_mouseHighlight == Highlight.Blink)
                                {
                                    psCur.m_highlightPoint = true;
                                    lmtco.m_color = lmtcd;
                                    // The counter advances once per blinking series per render,
                                    // driving the blink phase.
                                    ++lmtcq;
                                    bIsHighlighted = true;
                                }
                                else
                                {
                                    psCur.m_highlightPoint = true;
                                    lmtco.m_color = psCur.m_colorHighlight;
                                }
                            }
                            else
                            {
                                psCur.m_highlightPoint = false;
                            }

                            // Process data only if needed
                            Boolean bScaleData = true;
                            // Rescaling is skipped for already scaled, non-scrolling,
                            // unhighlighted series unless it is the sweep area without a box
                            // primitive.
                            if (!bIsHighlighted && !psCur.m_bScrollLimitReady && (psCur.m_axisX.m_enumScrollMode == ScrollModeX.Disabled))
                            {
                                if (iAreaIndex != 0 || psCur.m_lsCAreas.Count >= 1)
                                    bScaleData = (iAreaIndex == 1) && psCur.m_pBoxPrimitive == null;
                            }
                            // X-axis animation with a dirty X axis always forces rescaling of the
                            // normal area.
                            if (!bScaleData && bDrawAnimationByX && iAreaIndex == 0 && ax.m_iDirtyX >= 0)
                                bScaleData = true;
                            if (bScaleData)
                            {
                                psCur.ScaleDataToScreen(fTop, fHeight, dPosHorizMax, dPosHorizMin, iAreaIndex, rdTempClient);
                            }

                            // Draw
                            if (psCur.m_bPreparedRender)
                            {
                                Int32 iIndex = psCur.GetShapeDataIndex();
                                m_rd.SetColorConstant(lmtfs, 0);
                                Boolean bHighlighted = psCur.IsHighlighted();

                                // Clipping
                                PrimitiveRD rTarget = null;
                                if (psCur.m_aClipAreas != null)
                                    rTarget = WriteClipAreas(psCur, dPosHorizMax, dPosHorizMin, fTop, fHeight);
                                else
                                    psCur.m_prClipAreas = null;

                                // Shape and text
                                if (iAreaIndex == 0)
                                {
                                    // A negative shape index means no shape data, so nothing is
                                    // drawn for the normal area.
                                    if (iIndex >= 0)
                                    {
                                        // Mask
                                        if (psCur.m_lsCAreas != null && psCur.m_lsCAreas.Count > 0 && psCur.m_lsCAreas[iIndex].m_listPrimitives.Count > 0)
                                            m_rd.SetStencil(psCur.m_lsCAreas[iIndex].m_listPrimitives[0]);
                                        // Wireframe
                                        if (psCur.m_lsWireframes != null && psCur.m_lsWireframes.Count > 0 && psCur.m_lsWireframes[iIndex].m_listPrimitives.Count > 0)
                                            m_rd.SetStencil(psCur.m_lsWireframes[iIndex].m_listPrimitives[0]);
                                        // Set clipping
                                        if (rTarget != null)
                                            m_rd.SetTarget(rTarget);
                                        // Shape
                                        DrawPolygonShape(psCur.m_rdShape[iIndex], psCur.m_fill, false, rdTempClient, false, false);
                                        if (bHighlighted)
                                        {
                                            // Highlight shape
                                            DrawPolygonShape(psCur.m_rdShape[iIndex], lmtco, false, rdTempClient, false, false);
                                        }
                                    }
                                }
                                else
                                {
                                    if (psCur.m_pBoxPrimitive != null)
                                    {
                                        // Wireframe
                                        m_rd.SetStencil(psCur.m_pBoxPrimitive);
                                        m_rd.SetStencil(psCur.m_WireframeBoxPrimitive);
                                        // Set clipping
                                        if (rTarget != null)
                                            m_rd.SetTarget(rTarget);
                                        // Shape
                                        DrawPolygonShape(psCur.m_rdSweepShape, psCur.m_fill, false, rdTempClient, false, false);
                                        if (bHighlighted)
                                        {
                                            // Highlight shape
                                            DrawPolygonShape(psCur.m_rdSweepShape, lmtco, false, rdTempClient, false, false);
                                        }
                                    }
                                }
                                // The clip render target is destroyed every series, whichever
                                // branch created it.
                                PrimitiveRD.DestroyRenderTarget(ref rTarget);
                                psCur.m_highlightPoint = bHighlighted;

                                // Edges
                                PrimitiveRD prEdges = null;
                                // iIndex is used unchecked here; a negative index with non-empty
                                // edges would throw.
                                if (iAreaIndex == 0 && psCur.m_listPolygonEdges != null && psCur.m_listPolygonEdges.Count > 0 && psCur.m_listPolygonEdges[iIndex].m_listPrimitives.Count > 0)
                                {
                                    prEdges = psCur.m_listPolygonEdges[iIndex].m_listPrimitives[0];
                                }
                                else if (iAreaIndex == 1)
                                {
                                    prEdges = psCur.m_prEdges;
                                }
                                if (prEdges != null)
                                {
                                    m_rd.EnableAntiAlias((Int32)psCur.m_lineStyle.m_enumAntiAliasing != 0);
                                        m_rd.DrawPrimitiveRD(prEdges);
                                }

                                // The transform is reset before title work so titles use screen
                                // coordinates.
                                m_rd.ResetTransform();

                                // Series title
                                if (psCur.m_bPreparedRender && psCur.m_title.m_bVisible)
                                {
                                    Boolean bAutoPlacement = psCur.m_title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
                                    PolygonSeriesTitle sTitle = psCur.m_title;
                                    Alignment enumHoriz = Alignment.Center, enumVert = Alignment.Center;
                                    PointFloat rv = new PointFloat(0, 0);
                                    Boolean b1 = sTitle.m_border.m_style == BorderType.Outer;
                                    Single f1 = (float)sTitle.m_border.m_dWidth;
                                    Font fo = sTitle.m_test;
                                    if (sTitle.m_rdTitleClientArea == RectangleRD.Empty)
                                        sTitle.m_rdTitleClientArea = lmtgt(sTitle.m_strTitleText, fo);

                                    Single fTextLeft = 0, fTextTop = 0;
                                    RectangleRD rdArea = psCur.m_rdShape[iIndex];
                                    if (iAreaIndex == 1)
                                        rdArea = psCur.m_rdSweepShape;

                                    if (psCur.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                    {
                                        fTextLeft = rdArea.Left;
                                        if (b1)
                                            fTextLeft += f1;
                                    }
                                    else if (psCur.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                    {
                                        fTextLeft = rdArea.Left + rdArea.Width;
                                        if (b1)
                                            fTextLeft -= f1;
                                    }
                                    else if (psCur.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                    {
                                        fTextLeft = rdArea.Left + rdArea.Width / 2;
                                        enumHoriz = Alignment.Center;
                                    }
                                    else if(psCur.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                    {
                                        fTextLeft = psCur.Center.X;
                                        enumHoriz=Alignment.Center;
                                    }

                                    if (psCur.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                    {
                                        fTextTop = rdArea.Top;
                                        if (b1)
                                            fTextTop += f1;
                                        // With segment limiting, a top title above the segment is
                                        // pushed down by half its height so it stays inside.
                                        if (psCur.m_bLimitYToStackSegment && fTextTop < fTop)
                                            fTextTop = fTop + sTitle.m_rdTitleClientArea.Height / 2;

                                        enumVert = Alignment.Far;
                                    }
                                    else if (psCur.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                    {
                                        fTextTop = rdArea.Top + rdArea.Height;
                                        if (b1)
                                            fTextTop -= f1;
                                        // Likewise a bottom title past the segment end is pulled
                                        // up by half its height.
                                        if (psCur.m_bLimitYToStackSegment && fTop + fHeight < fTextTop)
                                            fTextTop = fTop + fHeight - (sTitle.m_rdTitleClientArea.Height / 2);

                                        enumVert = Alignment.Near;
                                    }
                                    else if (psCur.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                    {
                                        fTextTop = rdArea.Top + rdArea.Height / 2;
                                        if (psCur.m_bLimitYToStackSegment)
                                        {
                                            float fHalfOfRectangle = sTitle.m_rdTitleClientArea.Height / 2;
                                            // A centred title is clamped so its whole height stays
                                            // within the segment, e.g. top 100, height 20 keeps
                                            // the centre at 110 or lower.
                                            if (fTextTop < fTop + fHalfOfRectangle)
                                                fTextTop = fTop + fHalfOfRectangle;
                                            else if(fTop + fHeight - fHalfOfRectangle < fTextTop)
                                                fTextTop = fTop + fHeight - fHalfOfRectangle;
                                        }
                                    }
                                    else if(psCur.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                                    {
                                        fTextTop = psCur.Center.Y;
                                        enumVert = Alignment.Center;
                                    }

                                    // Set offsets
                                    fTextLeft += sTitle.m_offset.m_iX;
                                    fTextTop += sTitle.m_offset.m_iY;
                                    rv = new PointFloat(fTextLeft, fTextTop);
                            
                                    // While dragged the title follows the drag point instead of
                                    // its computed alignment.
                                    if(sTitle.m_isActiveDrag)
                                        rv = GetActualPointForActiveDrag(sTitle, ref enumVert, ref enumHoriz);

                                    // Arrange both
                                    PolygonSeriesTextDetails psTD = new PolygonSeriesTextDetails(psCur, sTitle, sTitle.m_strTitleText, new PointFloat(rv.X, rv.Y), fo, sTitle.m_color, (AlignmentRD)enumHoriz,
                                        (AlignmentRD)enumVert,sTitle.m_dAngle, ref sTitle.m_rdTitleClientArea, false);
                                
                                    PointFloat ptTemp = MeasureRenderTextShapeScreenCoords(psTD, lmtgt);
                                    RectangleRD titleDrawArea = new RectangleRD(ptTemp.X - sTitle.m_rdTitleClientArea.Width / 2, ptTemp.Y - sTitle.m_rdTitleClientArea.Height / 2, sTitle.m_rdTitleClientArea.Width, sTitle.m_rdTitleClientArea.Height);
                                    // Truncating to int keeps hit tests on whole pixels.
                                    sTitle.m_rdCurrentTitle = new RectangleRD((int)titleDrawArea.Left, (int)titleDrawArea.Top, (int)titleDrawArea.Width, (int)titleDrawArea.Height);
                                    sTitle.m_rdCurrentDragTitle = sTitle.m_rdCurrentTitle;
                                
                                    // Auto placement is skipped during a drag so the locator does
                                    // not move the title under the cursor.
                                    if (bAutoPlacement && !sTitle.m_isActiveDrag)
                                        m_viewXY.m_autoLabelLocator.TestLabel(new AutoLabelLocator.AutoLabel(psTD));
                                    else
                                        m_viewXY.listTextDetails.Add(psTD);
                                }
                                else
                                    m_viewXY.m_autoLabelLocator.SetSeriesTitleNull(psCur.m_title);
                            }
                            else
                                m_viewXY.m_autoLabelLocator.SetSeriesTitleNull(psCur.m_title);
                        }
                    }
                }
            }
            // The saved depth-test state is passed to SetAntialiasing, so the restored
            // antialiasing depends on the depth test.
            m_rd.EnableAntiAlias(bBVC);
        }


        /// <summary>
        /// Render PolygonSeries shape and shadow.
        /// </summary>
        /// <param name="rdTempClient">GraphClient object.</param>
        /// <param name="tdtmp">Current PolygonSeries polygon title data object.</param>
        private void RenderPolygonShapeEffect(RectangleRD rdTempClient, PolygonSeriesTextDetails tdtmp)
        {
            // Capacity 9 fits up to eight high-contrast shadow copies plus the title itself.
            List<PolygonSeriesTextDetails> objs = new List<PolygonSeriesTextDetails>(9);
            PolygonSeries ps = tdtmp.series as PolygonSeries;
            PointFloat pn = tdtmp.psTitleSurfacePoint;
            PolygonSeriesTitle ts = ps.m_title;
            AlignmentRD enumHoriz = tdtmp.eOrientation;
            AlignmentRD enumVert = tdtmp.eAlignment;

            RectangleRD rdArea = ts.m_rdCurrentTitle;
            float fXText = pn.X, fYText = pn.Y;

            RectangleRD oldLoc = m_rd.GetViewport();
            // A segment-limited title is clipped to its Y segment; the viewport is restored after
            // the text is drawn.
            if (ps.m_bLimitYToStackSegment)
            {
                RectangleRD rdLim = new RectangleRD();
                float fTop = m_viewXY.m_iMarginTop;
                float fHeight = lmtcs - fTop - m_viewXY.m_iMarginBottom;
                if (ps.m_axisY != null)
                    ps.m_axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);

                rdLim.X = rdTempClient.Left;
                rdLim.Y = fTop;
                rdLim.Width = rdTempClient.Width;
                rdLim.Height = fHeight;
                m_rd.SetViewPort(rdLim);
            }
            else
                m_rd.SetViewPort(rdTempClient);
            // Main shape
            DrawShape(rdArea, new PointFloat(0.5f, 0.5f), ts.m_fill, false, rdTempClient, ts.m_dAngle, ts.m_border.m_style, (float)ts.m_border.m_dWidth, ts.m_border.m_styleColor, ts.m_border.m_shadowColor, false, false);

            // Text shadow shape 
            Font fontTS = ts.m_test;
            if (ts.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                // Shadow graphic object
                pn = new PointFloat(fXText + ts.m_shadow.m_offset.m_iX, fYText + ts.m_shadow.m_offset.m_iY);
                RectangleRD rv = new RectangleRD();
                // Alignment arguments are passed vertical first here, the reverse of the order
                // used when the title details were built.
                objs.Add(new PolygonSeriesTextDetails(ps, ts, ts.m_strTitleText, pn, fontTS, ts.m_shadow.m_color, enumVert, enumHoriz, ts.m_dAngle, ref rv, false));
            }
            else if (ts.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                // High contrast shadow
                RectangleRD rv = new RectangleRD();
                // The eight offsets ring the text by one pixel in every direction, giving an
                // outline.
                Int32[] xValues = new Int32[8] { 1, 1, 1, 0, -1, -1, -1, 0 };
                Int32[] yValues = new Int32[8] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int i = 0; i < 8; ++i)
                {
                    // Shadow graphic object
                    pn = new PointFloat(fXText + xValues[i], fYText + yValues[i]);
                    objs.Add(new PolygonSeriesTextDetails(ps, ts, ts.m_strTitleText, pn, fontTS, ts.m_shadow.m_colorEffect, enumVert, enumHoriz, ts.m_dAngle, ref rv, false));
                }
            }

            // Title highlight
            if (m_viewXY.m_mouseTracking.m_shapeMouseOn == (object)ts && ts.m_mouseHighlight != Highlight.Disabled)
            {
                tdtmp.textColor = GetHighlightColorForTitle(ts);
            }
            // The title is added last so it draws over its shadows.
            objs.Add(tdtmp);
            m_rd.DrawText(objs, false);
            if (ps.m_bLimitYToStackSegment)
                m_rd.SetViewPort(oldLoc);
            // All drawn texts, shadows included, are handed to the locator for overlap testing.
            m_viewXY.m_autoLabelLocator.Test_2DText(objs);
        }
	}
}

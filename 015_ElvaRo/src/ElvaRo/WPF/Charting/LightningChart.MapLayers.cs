/*
 * Builds and draws the map layers of the XY view. RefreshRegionDrawData turns one region's title,
 * border lines and fill polygons into screen-space draw data cached on the region. It rebuilds
 * that data when zooming, resizing or other conditions call for it, and otherwise shifts the
 * cached data by the map's panning amounts through PanMapDrawData. GetLayerLineStyle supplies the
 * line style and IsMapPathInsideRange the visibility test. DrawMapGeometry and
 * DrawMapGeometryWithIntensitySeries check their prerequisites, set the cull mode from the axis
 * reversal, and hand off to DrawMapAsCached, which renders a range of layers into an offscreen
 * texture and reuses it, or to DrawMapAsNonOptimized. DrawHighlightedMapItem is called after the
 * layers are drawn.
 */
namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Prepares the title, border lines and fill of a map region for drawing.
        /// </summary>
        /// <param name="iLayerIndex">Index of the layer the region belongs to.</param>
        /// <param name="map">Used map.</param>
        /// <param name="axisY">Y axis of the map.</param>
        /// <param name="renderDimensionX">Horizontal rendering dimension used in coordinate conversion.</param>
        /// <param name="renderDimensionY">Vertical rendering dimension used in coordinate conversion.</param>
        /// <param name="dX1">Visible X minimum value.</param>
        /// <param name="dX2">Visible X maximum value.</param>
        /// <param name="dY1">Visible Y minimum value.</param>
        /// <param name="dY2">Visible Y maximum value.</param>
        /// <param name="drawnRegions">List of drawn regions. The region is added when it is drawn.</param>
        /// <param name="bTitlesChanged">Have the titles changed? When true, the title area is measured again.</param>
        /// <param name="region">Region to be handled.</param>
        private void RefreshRegionDrawData(int iLayerIndex, global::ElvaRo.WPF.Charting.Maps.Map map, global::ElvaRo.WPF.Charting.Axes.AxisY axisY, global::System.Single renderDimensionX, global::System.Single renderDimensionY, global::System.Double dX1, global::System.Double dX2, global::System.Double dY1, global::System.Double dY2, global::System.Collections.Generic.List<global::ElvaRo.WPF.Charting.Maps.Region> drawnRegions, ref global::System.Boolean bTitlesChanged, global::ElvaRo.WPF.Charting.Maps.Region region)
        {
            // Collects the line draw data built for this region; on the rebuild path it replaces
            // region.rboxo after the line step.
            global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> lineRenderables = new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(200);
            // Screen-space extremes, reset again before the loops that use them; starting from
            // Single.MaxValue and Single.MinValue lets the first compared point set each bound.
            global::System.Single minX = global::System.Single.MaxValue;
            global::System.Single minY = global::System.Single.MaxValue;
            global::System.Single maxX = global::System.Single.MinValue;
            global::System.Single maxY = global::System.Single.MinValue;
            // The layer the region belongs to; its type selects the title and line styles below.
            global::ElvaRo.WPF.Charting.Maps.MapLayer layer = map.m_aLayers[iLayerIndex];
            global::ElvaRo.WPF.Charting.Axes.AxisX axisX = map.m_axisX;
            // Stays Off unless the owner view has zoom-pan options; AutoLatitude forces a rebuild
            // in the next step.
            global::ElvaRo.WPF.Charting.ViewAspectRatio aspectRatio = global::ElvaRo.WPF.Charting.ViewAspectRatio.Off;
            if ((map.m_Parent != null) && (map.m_ownerView.m_zoomPanOptions != null))
            {
                aspectRatio = map.m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            }
            // Decides whether the cached screen geometry must be rebuilt. A rebuild happens during
            // rectangle zooming, panning or resizing, for GDI rendering, when m_bTriggerGDIRender
            // is set, when region.rjvcn is set (it is assigned from the partly-hidden result of
            // the last fill rebuild), when no line cache exists yet, with AutoLatitude aspect, or
            // when map.rbose is set. Otherwise the caches are only shifted by the panning amounts.
            var bUpdateRegion = ((m_viewXY.ZoomPanStateInternal == global::ElvaRo.WPF.Charting.Views.View2D.ZoomPanState.RectangleZooming) || (m_viewXY.ZoomPanStateInternal == global::ElvaRo.WPF.Charting.Views.View2D.ZoomPanState.Panning) || (m_viewXY.m_bResizing) || (m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering) || (m_bTriggerGDIRender) || (region.rjvcn) || (region.rboxo == null) || (aspectRatio == global::ElvaRo.WPF.Charting.ViewAspectRatio.AutoLatitude) || (map.rbose));
            // Set when this call produced something to draw; on the rebuild path it decides
            // whether the region is added to drawnRegions.
            global::System.Boolean bChanges = false;
            if (bUpdateRegion)
            {
                // The old draw data is disposed before the references are dropped, and clearing
                // rboxo makes the line step convert points afresh.
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.rboxp);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.rboxr);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.rboxo);
                region.rboxp = null;
                region.rboxr = null;
                region.rboxo = null;
                // rboxt holds rectangles rather than draw data, so it is only cleared; leaving
                // rboxp, rboxr or rboxt null also forces the fill rebuild further down.
                region.rboxt = null;
            }
            // Title settings are filled from the options for the layer's type; layer types without
            // title options hide the title.
            global::ElvaRo.RenderingDefinitions.SharedFont titleFont = null;
            global::ElvaRo.RenderingDefinitions.ColorRD titleColor = global::ElvaRo.RenderingDefinitions.ColorRD.Black;
            global::System.Double titleAngle = 0.0f;
            global::ElvaRo.WPF.Charting.Maps.MapItemTitle titleStyle = null;
            global::System.Boolean bShowTitle = true;
            // Lake and Land layers, and RegionLayer instances of Other, each read the item-name
            // text style from their own options; titleStyle is left null only in the branches that
            // also set bShowTitle to false.
            if (layer.m_layerType == global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Lake)
            {
                titleStyle = map.m_lakeOptions.m_itemNameTextStyle;
                bShowTitle = titleStyle.m_bVisible;
                titleFont = titleStyle.m_font;
                titleColor = titleStyle.m_color;
                titleAngle = titleStyle.m_dAngle;
            }
            else if (layer.m_layerType == global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Land)
            {
                titleStyle = map.m_landOptions.m_itemNameTextStyle;
                bShowTitle = titleStyle.m_bVisible;
                titleFont = titleStyle.m_font;
                titleColor = titleStyle.m_color;
                titleAngle = titleStyle.m_dAngle;
            }
            else if (layer.m_layerType == global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Other)
            {
                if (layer is global::ElvaRo.WPF.Charting.Maps.RegionLayer)
                {
                    titleStyle = map.m_otherOptions.m_itemNameTextStyle;
                    bShowTitle = titleStyle.m_bVisible;
                    titleFont = titleStyle.m_font;
                    titleColor = titleStyle.m_color;
                    titleAngle = titleStyle.m_dAngle;
                }
                else
                {
                    // Other layers that are not RegionLayer get no title.
                    bShowTitle = false;
                }
            }
            else
            {
                // River, Road and any remaining layer type draw no title.
                bShowTitle = false;
            }
            if (bShowTitle)
            {
                // The title is centred on region.rbobi, converted from data values to screen
                // coordinates with the same axes and render dimensions as the geometry.
                global::ElvaRo.RenderingDefinitions.PointFloat[] centerPoints = new global::ElvaRo.RenderingDefinitions.PointFloat[1] { global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointFloatRD(region.rbobi) };
                global::ElvaRo.RenderingDefinitions.PointFloat titlePosition = m_viewXY.ValuesToCoordsNonDPI(centerPoints.ToChartType(), renderDimensionX, renderDimensionY, dX1, dX2, map.m_axisX, axisY)[0];
                // region.rbkue is passed by reference and holds the measured text rectangle that
                // is reused between refreshes.
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(region, null, region.m_strName, titlePosition, titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, titleAngle, ref region.rbkue);
                // bTitlesChanged is a ref parameter, so once one region sets it the caller's flag
                // stays true, and every region refreshed after it in the same pass is remeasured
                // too.
                bTitlesChanged |= region.rboll;
                if (bTitlesChanged)
                {
                    // The region's own flag is consumed here, so it triggers only one remeasure.
                    region.rboll = false;
                    // The rectangle returned by rbjbe is stored both on the region and on the draw
                    // item, so later refreshes without changes reuse its size.
                    region.rbkue = rbjbe(titleItem.m_strText, titleItem.m_font);
                    titleItem.m_rectFTextMeasured = region.rbkue;
                }
                // Moving the rectangle to the origin first makes the translation absolute. The
                // rectangle ends up centred on titlePosition: width 40 and height 12 at (100, 50)
                // give a top-left corner of (80, 44).
                region.rbkue.Location = new global::ElvaRo.RenderingDefinitions.PointFloat(0, 0);
                region.rbkue.Translate(titlePosition.X - (region.rbkue.Width / 2f), titlePosition.Y - (region.rbkue.Height / 2f));
                // These five lists are parallel, with one entry at the same index in each
                // describing the same title, so they must be appended together.
                rbjee.Add(titleItem);
                rbjef.Add(region.rbkue);
                rbjeg.Add(titleAngle);
                rbjeh.Add(titleStyle.m_shadow);
                rbjei.Add(iLayerIndex);
                // A visible title counts as a change even when no geometry is rebuilt.
                bChanges |= true;
            }
            var bShowLine = false;
            LineStyle lineStyle = null;
            // Both values come back unchanged (false, null) for layer types GetLayerLineStyle does
            // not handle, and a null style skips the border lines entirely.
            GetLayerLineStyle(map, region, layer, ref bShowLine, ref lineStyle);
            // This is null for line layers, which disables the fill step.
            global::ElvaRo.WPF.Charting.Maps.RegionLayer regionLayer = layer as global::ElvaRo.WPF.Charting.Maps.RegionLayer;
            // rboxs collects the screen-space point arrays of what is drawn in this refresh; a
            // fill rebuild clears it again and fills it with polygon borders instead.
            region.rboxs.Clear();
            if (bUpdateRegion)
            {
                if (bShowLine)
                {
                    if (lineStyle != null)
                    {
                        // region.rboxn holds the region's lines in data values, one point array
                        // per line.
                        var lineCount = region.rboxn.Length;
                        global::ElvaRo.RenderingDefinitions.PointFloat[] linePoints = null;
                        // The extremes are reset once here, not per line, so the rectangle tested
                        // below covers every line converted so far.
                        minX = global::System.Single.MaxValue;
                        minY = global::System.Single.MaxValue;
                        maxX = global::System.Single.MinValue;
                        maxY = global::System.Single.MinValue;
                        for (var lineIndex = 0; lineIndex < lineCount; lineIndex++)
                        {
                            linePoints = region.rboxn[lineIndex].ToRenderingType();
                            // A line needs at least two points; null or shorter entries are
                            // skipped.
                            if ((linePoints == null) || (linePoints.Length < 2))
                            {
                                continue;
                            }
                            // The visible data range as floats, with dY2 the upper Y bound and dY1
                            // the lower.
                            var xMin = (global::System.Single)dX1;
                            var yMax = (global::System.Single)dY2;
                            var xMax = (global::System.Single)dX2;
                            var yMin = (global::System.Single)dY1;
                            global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = linePoints[0];
                            // && binds tighter than ||, so the line is kept when its first point
                            // lies inside the range, or when IsMapPathInsideRange finds a later
                            // point inside or a crossing of the range edges.
                            if (xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax || IsMapPathInsideRange(linePoints, firstPoint, xMin, yMax, xMax, yMin))
                            {
                                global::ElvaRo.RenderingDefinitions.PointFloat[] screenPoints = null;
                                // A missing rboxo always leads to a rebuild, and a rebuild clears
                                // rboxo above, so the screen points and their extremes are
                                // computed here for every kept line.
                                if (region.rboxo == null)
                                {
                                    screenPoints = m_viewXY.ValuesToCoordsNonDPI(linePoints.ToChartType(), renderDimensionX, renderDimensionY, dX1, dX2, map.m_axisX, axisY);
                                    // Repeated consecutive screen points are removed before the
                                    // extremes are taken and the line is built.
                                    screenPoints = m_rd.RemoveSubsequentDuplicatePoints(screenPoints);
                                    var pointCount = screenPoints.Length;
                                    for (var pointIndex = 0; pointIndex < pointCount; pointIndex++)
                                    {
                                        if (screenPoints[pointIndex].X < minX)
                                        {
                                            minX = screenPoints[pointIndex].X;
                                        }
                                        if (screenPoints[pointIndex].X > maxX)
                                        {
                                            maxX = screenPoints[pointIndex].X;
                                        }
                                        if (screenPoints[pointIndex].Y < minY)
                                        {
                                            minY = screenPoints[pointIndex].Y;
                                        }
                                        if (screenPoints[pointIndex].Y > maxY)
                                        {
                                            maxY = screenPoints[pointIndex].Y;
                                        }
                                    }
                                }
                                // This rectangle overlap test against m_viewXY.rblup rejects the
                                // line only when its bounds lie wholly left of, right of, above or
                                // below the rectangle. For example, bounds with maxX 10 against a
                                // Left of 20 are rejected.
                                if (!(maxX < m_viewXY.rblup.Left || m_viewXY.rblup.Right < minX || maxY < m_viewXY.rblup.Top || m_viewXY.rblup.Bottom < minY))
                                {
                                    if (screenPoints != null)
                                    {
                                        // The line draw data takes its width, pattern, pattern
                                        // scale, antialiasing, ARGB color and dash style from the
                                        // resolved line style.
                                        lineRenderables.Add(m_rd.MakeLineDrawData(screenPoints, false, (global::System.Single)lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineStyle.m_enumPattern), lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing, lineStyle.m_color.ToArgb(), lineStyle.m_dashStyle, true, false));
                                        // The same screen points are kept in rboxs alongside the
                                        // draw data.
                                        region.rboxs.Add(screenPoints.ToChartType());
                                    }
                                    bChanges |= true;
                                }
                            }
                        }
                    }
                }
            }
            // A missing rboxo already forces a rebuild, so this branch runs exactly on the rebuild
            // path. lineRenderables is never null, so a rebuild that drew no lines stores an empty
            // array, which keeps rboxo non-null for the next refresh.
            if ((region.rboxo == null && lineRenderables != null) || (bUpdateRegion && lineRenderables != null))
            {
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.rboxo);
                region.rboxo = lineRenderables.ToArray();
            }
            else
            {
                // Without a rebuild, the cached line draw data is shifted by the map's pending pan
                // amounts instead of being rebuilt.
                global::System.Single shiftX = map.m_iPanningAmountX;
                global::System.Single shiftY = map.m_iPanningAmountY;
                var lineRenderableCount = region.rboxo.Length;
                for (var index = 0; index < lineRenderableCount; index++)
                {
                    PanMapDrawData(region.rboxo[index], shiftX, shiftY);
                }
            }
            // A missing fill, combined-fill or bounds cache forces the fill to be rebuilt even
            // when the line step did not rebuild.
            bUpdateRegion |= (((region.rboxp == null) || (region.rboxr == null)) || (region.rboxt == null));
            // The fill is rebuilt only for region layers whose region draw style is not Off;
            // otherwise the else branch shifts whatever fill cache exists.
            var bShowFill = (regionLayer != null && (regionLayer.m_drawStyleRegion != global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Off) && (bUpdateRegion));
            if (bShowFill)
            {
                // region.rboxm holds the fill polygons in data values. Their indexes line up with
                // the borders in region.rboxn and with the entries of region.m_aHoleIndexes.
                var polygonCount = region.rboxm.Length;
                global::ElvaRo.RenderingDefinitions.PointFloat[][] polygons = region.rboxm.ToRenderingType();
                region.rboxs.Clear();
                // Int extremes let the first visible polygon set each draw bound; if no polygon is
                // visible, these values remain.
                region.DrawMinX = int.MaxValue;
                region.DrawMinY = int.MaxValue;
                region.DrawMaxX = int.MinValue;
                region.DrawMaxY = int.MinValue;
                // fillRenderables, holeFlags and bounds stay parallel, with one entry per visible
                // polygon, and become rboxp, rboxq and rboxt.
                global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillRenderables = new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(polygonCount);
                global::System.Collections.Generic.List<global::System.Boolean> holeFlags = new global::System.Collections.Generic.List<global::System.Boolean>(polygonCount);
                global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD> bounds = new global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD>(polygonCount);
                // Set when any polygon is skipped as outside the range or off screen. It is stored
                // in rjvcn, which forces a rebuild on the next refresh so that skipped polygons
                // are tested again.
                global::System.Boolean bPartlyHidden = false;
                for (var polygonIndex = 0; polygonIndex < polygonCount; polygonIndex++)
                {
                    global::ElvaRo.RenderingDefinitions.PointFloat[] polygon = polygons[polygonIndex];
                    // Polygons with fewer than three points are skipped without marking the region
                    // as partly hidden.
                    if (polygon.Length >= 3)
                    {
                        var xMin = (global::System.Single)dX1;
                        var yMax = (global::System.Single)dY2;
                        var xMax = (global::System.Single)dX2;
                        var yMin = (global::System.Single)dY1;
                        global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = polygon[0];
                        // This is the same visibility test as for lines: a polygon whose first
                        // point is outside the data range is kept only if IsMapPathInsideRange
                        // finds it reaching into the range.
                        if (!(xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax))
                        {
                            if (!IsMapPathInsideRange(polygon, firstPoint, xMin, yMax, xMax, yMin))
                            {
                                bPartlyHidden = true;
                                continue;
                            }
                        }
                        minX = global::System.Single.MaxValue;
                        minY = global::System.Single.MaxValue;
                        maxX = global::System.Single.MinValue;
                        maxY = global::System.Single.MinValue;
                        // The polygon is converted with map.m_axisX, the same X axis used in the
                        // line step.
                        global::ElvaRo.RenderingDefinitions.PointFloat[] screenPolygon = m_viewXY.ValuesToCoordsNonDPI(polygon.ToChartType(), renderDimensionX, renderDimensionY, dX1, dX2, axisX, axisY);
                        var screenPolygonLength = screenPolygon.Length;
                        for (var pointIndex = 0; pointIndex < screenPolygonLength; pointIndex++)
                        {
                            var pointX = screenPolygon[pointIndex].X;
                            var pointY = screenPolygon[pointIndex].Y;
                            if (pointX < minX)
                            {
                                minX = pointX;
                            }
                            if (pointX > maxX)
                            {
                                maxX = pointX;
                            }
                            if (pointY < minY)
                            {
                                minY = pointY;
                            }
                            if (pointY > maxY)
                            {
                                maxY = pointY;
                            }
                        }
                        // This is the same screen overlap test as for lines; a polygon that passes
                        // the data-range test can still fall outside rblup.
                        if (maxX < m_viewXY.rblup.Left || m_viewXY.rblup.Right < minX || maxY < m_viewXY.rblup.Top || m_viewXY.rblup.Bottom < minY)
                        {
                            bPartlyHidden = true;
                        }
                        else
                        {
                            // A polygon is a hole when its index appears in m_aHoleIndexes; a null
                            // array means no polygon is a hole.
                            var bIsHole = false;
                            if (region.m_aHoleIndexes != null)
                            {
                                for (var holeIndex = 0; holeIndex < region.m_aHoleIndexes.Length; holeIndex++)
                                {
                                    if (region.m_aHoleIndexes[holeIndex] == polygonIndex)
                                    {
                                        bIsHole = true;
                                    }
                                }
                            }
                            // Bounds are stored as position and size: extremes (10, 20) and (50,
                            // 35) give a 40 by 15 rectangle at (10, 20).
                            bounds.Add(new global::ElvaRo.RenderingDefinitions.RectangleRD(minX, minY, maxX - minX, maxY - minY));
                            // The draw bounds are truncated to int and widened to take in every
                            // visible polygon.
                            if (region.DrawMaxX < maxX)
                            {
                                region.DrawMaxX = (int)maxX;
                            }
                            if (region.DrawMaxY < maxY)
                            {
                                region.DrawMaxY = (int)maxY;
                            }
                            if (minX < region.DrawMinX)
                            {
                                region.DrawMinX = (int)minX;
                            }
                            if (minY < region.DrawMinY)
                            {
                                region.DrawMinY = (int)minY;
                            }
                            global::ElvaRo.RenderingEngine.DrawData fillRenderable = null;
                            // The triangle draw data is built in Beige. The last argument is true
                            // exactly when one of the two axes is reversed, the same condition
                            // under which the draw methods switch culling off.
                            m_rd.MakeTriangleDrawData(ref fillRenderable, screenPolygon, global::ElvaRo.RenderingDefinitions.ColorRD.Beige, axisX.m_bReversed ^ axisY.m_bReversed);
                            fillRenderables.Add(fillRenderable);
                            holeFlags.Add(bIsHole);
                            // The border with the same index as the polygon is converted for
                            // rboxs, so rboxn needs at least as many entries as rboxm or the index
                            // access throws.
                            global::ElvaRo.RenderingDefinitions.PointFloat[] screenBorder = m_viewXY.ValuesToCoordsNonDPI(region.rboxn[polygonIndex], renderDimensionX, renderDimensionY, dX1, dX2, axisX, axisY);
                            region.rboxs.Add(screenBorder.ToChartType());
                        }
                    }
                }
                // The flag is stored even when nothing was visible, so a fully hidden region is
                // rebuilt again on the next refresh.
                region.rjvcn = bPartlyHidden;
                // The fill caches are replaced only when at least one polygon was visible;
                // otherwise their current contents stay.
                if (0 < fillRenderables.Count)
                {
                    bChanges |= true;
                    region.rboxp = fillRenderables.ToArray();
                    region.rboxq = holeFlags.ToArray();
                    // Any previous combined draw data is disposed before CombineDrawData merges
                    // the new parts.
                    if (region.rboxr != null)
                    {
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.rboxr);
                    }
                    region.rboxr = m_rd.CombineDrawData(fillRenderables, false, false);
                    region.rboxt = bounds.ToArray();
                }
                // On the rebuild path a region is listed as drawn only if it has a title, a
                // visible line or a visible fill polygon.
                if (bChanges)
                {
                    drawnRegions.Add(region);
                }
            }
            else
            {
                // Without a rebuild, the per-polygon fill draw data is shifted by the pan amounts;
                // for line layers rboxp is null and this does nothing.
                PanMapDrawData(region.rboxp, map.m_iPanningAmountX, map.m_iPanningAmountY);
                if (region.rboxp != null)
                {
                    // The combined draw data is not shifted itself; the old one is disposed and a
                    // new one is merged from the shifted parts.
                    global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillList = new global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(region.rboxp);
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.rboxr);
                    region.rboxr = m_rd.CombineDrawData(fillList, false, false);
                    fillList.Clear();
                }
                // The cached bounds are shifted by the same amounts, so they keep matching the
                // shifted draw data.
                if (region.rboxt != null)
                {
                    var boundsLength = region.rboxt.Length;
                    for (var index = 0; index < boundsLength; index++)
                    {
                        region.rboxt[index].Translate(map.m_iPanningAmountX, map.m_iPanningAmountY);
                    }
                }
                // The int draw bounds move with the pan as well.
                region.DrawMaxX = region.DrawMaxX + map.m_iPanningAmountX;
                region.DrawMaxY = region.DrawMaxY + map.m_iPanningAmountY;
                region.DrawMinX = region.DrawMinX + map.m_iPanningAmountX;
                region.DrawMinY = region.DrawMinY + map.m_iPanningAmountY;
                // On this path the region is always listed as drawn, even when it has no cached
                // fill.
                drawnRegions.Add(region);
            }
        }

        /// <summary>
        /// Moves the rendering's starting location horizontally/vertically by the given dX/dY amounts.
        /// </summary>
        /// <param name="renderables">The rendering entities to edit.</param>
        /// <param name="dX">Amount of horizontal movement.</param>
        /// <param name="dY">Amount of vertical movement.</param>
        private void PanMapDrawData(global::ElvaRo.RenderingEngine.DrawData[] renderables, global::System.Single dX, global::System.Single dY)
        {
            // A null array, as for regions without a fill cache, is ignored; each element goes
            // through the single overload, which skips null entries and does nothing while m_rd is
            // null.
            if (renderables == null)
            {
                return;
            }
            var renderablesLength = renderables.Length;
            for (var index = 0; index < renderablesLength; index++)
            {
                PanMapDrawData(renderables[index], dX, dY);
            }
        }

        /// <summary>
        /// Moves the rendering's starting location horizontally/vertically by the given dX/dY amounts.
        /// </summary>
        /// <param name="renderable">The rendering entity to edit.</param>
        /// <param name="dX">Amount of horizontal movement.</param>
        /// <param name="dY">Amount of vertical movement.</param>
        private void PanMapDrawData(global::ElvaRo.RenderingEngine.DrawData renderable, global::System.Single dX, global::System.Single dY)
        {
            if (renderable == null || m_rd == null)
            {
                return;
            }
            m_rd.PanDrawData(renderable, dX, dY);
        }

        /// <summary>
        /// Checks if layer type is Region, Land, Lake etc.. Checks also what are the drawing settings of those.
        /// </summary>
        /// <param name="map">Map that holds the layer options.</param>
        /// <param name="region">Region whose own border line is used with individual drawing.</param>
        /// <param name="layer">Layer of the region.</param>
        /// <param name="bShowLine">Should we be drawing region border lines?</param>
        /// <param name="lineStyle">Region border line settings.</param>
        private static void GetLayerLineStyle(global::ElvaRo.WPF.Charting.Maps.Map map, global::ElvaRo.WPF.Charting.Maps.Region region, global::ElvaRo.WPF.Charting.Maps.MapLayer layer, ref global::System.Boolean bShowLine, ref LineStyle lineStyle)
        {
            // A null layer skips the type switch, and both casts below give null, so bShowLine and
            // lineStyle keep the caller's values.
            if (layer != null)
            {
                switch (layer.m_layerType)
                {
                    // Lake and Land read bShowLine from their options but take the options' line
                    // style only with DrawStyle.Options. These cases cast the layer to
                    // RegionLayer, which throws InvalidCastException for any other layer class.
                    case global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Lake:
                        bShowLine = map.m_lakeOptions.m_bShowLine;
                        {
                            if (((global::ElvaRo.WPF.Charting.Maps.RegionLayer)(layer)).m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_lakeOptions.m_lineStyle;
                            }
                        }
                        break;
                    case global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Land:
                        bShowLine = map.m_landOptions.m_bShowLine;
                        {
                            if (((global::ElvaRo.WPF.Charting.Maps.RegionLayer)(layer)).m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_landOptions.m_lineStyle;
                            }
                        }
                        break;
                    // River and Road show lines whenever their layer's draw style is not Off, and
                    // they cast to LineLayer in the same way.
                    case global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.River:
                        bShowLine = ((global::ElvaRo.WPF.Charting.Maps.LineLayer)(layer)).m_lineDrawStyle != global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Off;
                        {
                            if (((global::ElvaRo.WPF.Charting.Maps.LineLayer)(layer)).m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_riverOptions.m_lineStyle;
                            }
                        }
                        break;
                    case global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Road:
                        bShowLine = ((global::ElvaRo.WPF.Charting.Maps.LineLayer)(layer)).m_lineDrawStyle != global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Off;
                        {
                            if (((global::ElvaRo.WPF.Charting.Maps.LineLayer)(layer)).m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Options)
                            {
                                lineStyle = map.m_roadOptions.m_lineStyle;
                            }
                        }
                        break;
                    // Other layers may be of either class, so the class is tested before the draw
                    // style is read.
                    case global::ElvaRo.WPF.Charting.Maps.MapLayer.LayerType.Other:
                        bShowLine = map.m_otherOptions.m_bShowLine;
                        if (layer is global::ElvaRo.WPF.Charting.Maps.LineLayer && ((global::ElvaRo.WPF.Charting.Maps.LineLayer)(layer)).m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Options)
                        {
                            lineStyle = map.m_otherOptions.m_lineStyle;
                        }
                        else if (layer is global::ElvaRo.WPF.Charting.Maps.RegionLayer && ((global::ElvaRo.WPF.Charting.Maps.RegionLayer)(layer)).m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Options)
                        {
                            lineStyle = map.m_otherOptions.m_lineStyle;
                        }
                        break;
                    default:
                        break;
                }
            }
            // The Individual draw style replaces whatever the switch chose with the region's own
            // border style, for line and region layers alike.
            var lineLayer = layer as global::ElvaRo.WPF.Charting.Maps.LineLayer;
            var regionLayer = layer as global::ElvaRo.WPF.Charting.Maps.RegionLayer;
            if (lineLayer != null && lineLayer.m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Individual)
            {
                lineStyle = region.m_lineStyleBorder;
            }
            else if (regionLayer != null && regionLayer.m_lineDrawStyle == global::ElvaRo.WPF.Charting.Maps.Map.DrawStyle.Individual)
            {
                lineStyle = region.m_lineStyleBorder;
            }
        }

        /// <summary>
        /// Checks whether the region's path is within the graph's renderable area.
        /// </summary>
        /// <param name="points2D">Region's points.</param>
        /// <param name="prevPoint">Start point.</param>
        /// <param name="xMin">Visible X axis minimum.</param>
        /// <param name="yMax">Visible Y axis maximum.</param>
        /// <param name="xMax">Visible X axis maximum.</param>
        /// <param name="yMin">Visible Y axis minimum.</param>
        /// <returns>Whether the region is seen or not.</returns>
        private static global::System.Boolean IsMapPathInsideRange(global::ElvaRo.RenderingDefinitions.PointFloat[] points2D, global::ElvaRo.RenderingDefinitions.PointFloat prevPoint, global::System.Single xMin, global::System.Single yMax, global::System.Single xMax, global::System.Single yMin)
        {
            // intersect stays false until one of the four edge tests succeeds, and the loop stops
            // on the first success.
            var intersect = false;
            // These are the corners of the visible range: p1-p2 is the top edge at yMax, p2-p4 the
            // right edge, p3-p4 the bottom edge and p1-p3 the left edge.
            var p1 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMin, yMax);
            var p2 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMax, yMax);
            var p3 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMin, yMin);
            var p4 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMax, yMin);
            global::ElvaRo.WPF.Charting.PointFloat cross;
            // The loop starts at index 1 because prevPoint already holds the first point, which
            // the callers test themselves; a path with one point returns false.
            for (var i = 1; i < points2D.Length && !intersect; i++)
            {
                global::ElvaRo.RenderingDefinitions.PointFloat point = points2D[i];
                // Any later point inside the range makes the path count as visible at once.
                if (xMin <= point.X && point.X <= xMax && yMin <= point.Y && point.Y <= yMax)
                {
                    return true;
                }
                // A segment whose ends both lie on or beyond the same side is passed over without
                // edge tests. For example, with xMin 0, a segment from (-5, 2) to (-1, 8) is
                // skipped because both X values are at most 0.
                if (prevPoint.X <= xMin && point.X <= xMin || xMax <= prevPoint.X && xMax <= point.X || prevPoint.Y <= yMin && point.Y <= yMin || yMax <= prevPoint.Y && yMax <= point.Y)
                {
                    prevPoint = point;
                    continue;
                }
                // Otherwise the segment is tested against each edge in turn, as reported by
                // MathRoutines.CalcTwoLinesIntersection; the crossing point itself is not used.
                intersect = global::ElvaRo.WPF.Charting.MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p1.ToChartType(), p2.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                intersect = global::ElvaRo.WPF.Charting.MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p2.ToChartType(), p4.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                intersect = global::ElvaRo.WPF.Charting.MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p3.ToChartType(), p4.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                intersect = global::ElvaRo.WPF.Charting.MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p1.ToChartType(), p3.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                // Advancing prevPoint keeps each test on consecutive points of the path.
                prevPoint = point;
            }
            // False means no point after the first is inside and no tested segment was reported to
            // cross an edge.
            return intersect;
        }

        /// <summary>
        /// Copies a line style without an owner.
        /// </summary>
        /// <param name="lineStyle">Line style to be copied.</param>
        /// <returns>The copied line style.</returns>
        private LineStyle CopyLineStyle(LineStyle lineStyle)
        {
            // The copy gets a null owner and takes the color, antialiasing, dash style, pattern,
            // width and pattern scale; fields not listed keep the values the LineStyle constructor
            // gives them.
            return new LineStyle(null)
            {
                m_color = lineStyle.m_color,
                m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
                m_dashStyle = lineStyle.m_dashStyle,
                m_enumPattern = lineStyle.m_enumPattern,
                m_dWidth = lineStyle.m_dWidth,
                m_iPatternScale = lineStyle.m_iPatternScale
            };
        }

        /// <summary>
        /// Start the actual drawing process for the map. What layer goes first, second etc..
        /// </summary>
        private void DrawMapGeometry()
        {
            // Each missing prerequisite sets rbjed and stops; a map whose type is Off returns
            // without setting it.
            if (m_viewXY == null)
            {
                rbjed = true;
                return;
            }
            if (m_rd == null || !m_rd.IsValidDevice())
            {
                rbjed = true;
                return;
            }
            if (m_viewXY.m_listXAxes == null)
            {
                rbjed = true;
                return;
            }
            if (m_viewXY.m_listYAxes == null)
            {
                rbjed = true;
                return;
            }
            var map = m_viewXY.m_map;
            if (map is null)
            {
                rbjed = true;
                return;
            }
            if (map.m_mapType == global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off)
            {
                return;
            }
            // Missing layers trigger RefreshMap, and the check is repeated afterwards because the
            // layers may still be missing.
            if (map.m_aLayers == null)
            {
                rbjed = true;
                RefreshMap();
            }
            if (map.m_aLayers == null)
            {
                rbjed = true;
                return;
            }
            if (map.m_axisX == null)
            {
                rbjed = true;
                return;
            }
            if (map.m_axisY == null)
            {
                rbjed = true;
                return;
            }
            // Culling is switched off when exactly one axis is reversed, as in DrawMapGeometryWithIntensitySeries.
            if (map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed)
            {
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
            }
            else
            {
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
            }
            // CombinedLayers draws every layer through the cached texture, clipped to rbluo; any
            // other optimization clips to rblup and draws the layers directly on each call.
            if (map.m_drawOptimization == global::ElvaRo.WPF.Charting.Maps.Map.RenderingOptimization.CombinedLayers)
            {
                m_rd.SetClipRect(m_viewXY.rbluo);
                DrawMapAsCached(map, 0, map.m_aLayers.Length - 1);
            }
            else
            {
                m_rd.SetClipRect(m_viewXY.rblup);
                DrawMapAsNonOptimized(map);
            }
            // Counterclockwise culling is restored after the map, whatever mode it used.
            m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
        }

        /// <summary>
        /// Draws the map layers before and after the content of the X axes.
        /// </summary>
        /// <param name="bRender">Passed on to the drawing of the X axes' content.</param>
        private void DrawMapGeometryWithIntensitySeries(global::System.Boolean bRender)
        {
            if (m_viewXY == null)
            {
                rbjed = true;
                return;
            }
            if (m_rd == null || !m_rd.IsValidDevice())
            {
                rbjed = true;
                return;
            }
            if (m_viewXY.m_listXAxes == null)
            {
                rbjed = true;
                return;
            }
            if (m_viewXY.m_listYAxes == null)
            {
                rbjed = true;
                return;
            }
            var map = m_viewXY.m_map;
            if (map == null)
            {
                rbjed = true;
                return;
            }
            if (map.m_mapType == global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off)
            {
                return;
            }
            if (map.m_aLayers == null)
            {
                rbjed = true;
                RefreshMap();
            }
            if (map.m_aLayers == null)
            {
                rbjed = true;
                return;
            }
            if (map.m_axisX == null)
            {
                rbjed = true;
                return;
            }
            if (map.m_axisY == null)
            {
                rbjed = true;
                return;
            }
            // Layers before this index are drawn under the intensity series and the rest above it.
            // For example, with five layers and index 2, layers 0 and 1 come from the cached
            // texture, then the intensity series is drawn, then layers 2 to 4.
            var splitLayerIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;
            // The earlier returns already ensure both conditions, so flag is true whenever this
            // line is reached.
            var flag = map.m_mapType != global::ElvaRo.WPF.Charting.Maps.Map.MapType.Off && map.m_aLayers != null;
            if (flag)
            {
                m_rd.SetClipRect(m_viewXY.rblup);
                if (map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed)
                {
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                }
                // The lower layers go through DrawMapAsCached, so they are rendered into a texture
                // once and the texture is reused on later calls.
                DrawMapAsCached(map, 0, splitLayerIndex - 1);
                m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
            }
            // Each X axis draws its intensity series clipped to its own range, and the clip is
            // reset to Empty after every draw.
            if (m_viewXY.m_listXAxes != null)
            {
                var listXAxesItems = m_viewXY.m_listXAxes;
                foreach (var axisX in listXAxesItems)
                {
                    // Non-sweeping axes draw once over the whole graph area as pass 1.
                    if (axisX.m_enumScrollMode != XAxisScrollMode.Sweeping)
                    {
                        axisX.m_rectPrimaryRange = m_viewXY.rblup;
                        m_rd.SetClipRect(axisX.m_rectPrimaryRange);
                        DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, 1, bRender, false);
                        m_rd.SetClipRect(global::ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                        continue;
                    }
                    var sweepPass = 1;
                    var range = axisX.m_dMaximum - axisX.m_dMinimum;
                    // gap is the sweeping gap in axis units: a 0 to 100 axis with 10 percent gives
                    // 10, and a scroll position above 90 then takes the two-part path.
                    var gap = axisX.m_dSweepingGapPercents * range / 100.0;
                    if (axisX.m_dScrollPos > axisX.m_dMaximum - gap)
                    {
                        sweepPass = 2;
                    }
                    if (sweepPass == 1)
                    {
                        axisX.m_rectPrimaryRange = m_viewXY.rblup;
                        m_rd.SetClipRect(axisX.m_rectPrimaryRange);
                        DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, axisX.m_dMinimum, sweepPass, bRender, false);
                        m_rd.SetClipRect(global::ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                        continue;
                    }
                    // With scroll position 95 on that axis, 95 - 100 + 10 gives a sweep start of
                    // 5. The first clip runs from that value's pixel position to the right margin.
                    var sweepStart = axisX.m_dScrollPos - range + gap;
                    axisX.m_rectPrimaryRange.X = global::ElvaRo.WPF.Charting.MathRoutines.RoundToInt(axisX.ValueToCoordPx(sweepStart, false, null));
                    axisX.m_rectPrimaryRange.Y = m_viewXY.rblup.Y;
                    axisX.m_rectPrimaryRange.Height = m_viewXY.rblup.Height;
                    axisX.m_rectPrimaryRange.Width = rbixd - m_viewXY.m_iMarginRight - axisX.m_rectPrimaryRange.X;
                    // This part is skipped when the sweep start lies at or past the right margin.
                    // After drawing, the rectangle is widened to the full height and out to the
                    // right edge.
                    if (axisX.m_rectPrimaryRange.Width > 0.0f)
                    {
                        m_rd.SetClipRect(axisX.m_rectPrimaryRange);
                        DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum, axisX.m_dMaximum, 0, sweepStart, sweepPass, bRender, false);
                        axisX.m_rectPrimaryRange.Y = 0.0f;
                        axisX.m_rectPrimaryRange.Height = rbixc;
                        axisX.m_rectPrimaryRange.Width = rbixd - axisX.m_rectPrimaryRange.X;
                        m_rd.SetClipRect(global::ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    }
                    // The second part starts at the graph's left edge and reaches the pixel
                    // position of the value one range before the scroll position.
                    var graphArea = m_viewXY.rblup;
                    axisX.m_rectSecondaryRange.X = (float)graphArea.Left;
                    axisX.m_rectSecondaryRange.Y = (float)graphArea.Top;
                    axisX.m_rectSecondaryRange.Height = (float)graphArea.Height;
                    var scrollX = global::ElvaRo.WPF.Charting.MathRoutines.RoundToInt(axisX.ValueToCoordPx(axisX.m_dScrollPos - range, false, null));
                    var gapWidth = global::ElvaRo.WPF.Charting.MathRoutines.RoundToInt((rbixd - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);
                    // If the gap would run past the right margin, the left edge moves right by the
                    // overflow.
                    if (scrollX + gapWidth > rbixd - m_viewXY.m_iMarginRight)
                    {
                        axisX.m_rectSecondaryRange.X = axisX.m_rectSecondaryRange.X + (scrollX + gapWidth - (rbixd - m_viewXY.m_iMarginRight));
                    }
                    axisX.m_rectSecondaryRange.Width = scrollX - axisX.m_rectSecondaryRange.X;
                    if (axisX.m_rectSecondaryRange.Width > 0f)
                    {
                        m_rd.SetClipRect(axisX.m_rectSecondaryRange);
                        // The second part is drawn with the minimum and maximum shifted up by one
                        // range, and with 1 instead of 0 as the fourth argument.
                        DrawIntensitySeriesOfAxisX(axisX, axisX.m_dMinimum + range, axisX.m_dMaximum + range, 1, axisX.m_dMinimum + range, sweepPass, bRender, false);
                        axisX.m_rectSecondaryRange.Height = rbixc;
                        m_rd.SetClipRect(global::ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    }
                }
            }
            // The layers from the split index upward, and then the highlight, are drawn directly
            // after the series; a negative split index is raised to 0, so DrawMap then covers
            // every layer.
            if (flag)
            {
                m_rd.SetClipRect(m_viewXY.rblup);
                if (map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed)
                {
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.None);
                }
                else
                {
                    m_rd.SetRenderState(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, global::ElvaRo.RenderingDefinitions.Cull.Counterclockwise);
                }
                DrawMap(map, global::System.Math.Max(0, splitLayerIndex), map.m_aLayers.Length - 1);
                DrawHighlightedMapItem(map);
            }
        }

        /// <summary>
        /// Draws all layers of the map and the highlighted item.
        /// </summary>
        /// <param name="map">Map that shall be drawn.</param>
        private void DrawMapAsNonOptimized(global::ElvaRo.WPF.Charting.Maps.Map map)
        {
            if (m_viewXY == null)
            {
                return;
            }
            if (m_rd == null || !m_rd.IsValidDevice())
            {
                return;
            }
            if (map == null)
            {
                return;
            }
            // Background layers come first, then every layer, then the highlighted item.
            DrawMapBackgroundLayers(map);
            DrawMap(map, 0, map.m_aLayers.Length - 1);
            DrawHighlightedMapItem(map);
        }

        /// <summary>
        /// Draws the layers from overrideStartLayerIndex to overrideEndLayerIndex into a cached bitmap and draws the bitmap.
        /// </summary>
        /// <param name="map">Which map is wanted to be drawn.</param>
        /// <param name="overrideStartLayerIndex">Index of the first drawn layer.</param>
        /// <param name="overrideEndLayerIndex">Index of the last drawn layer.</param>
        private void DrawMapAsCached(global::ElvaRo.WPF.Charting.Maps.Map map, global::System.Int32 overrideStartLayerIndex, global::System.Int32 overrideEndLayerIndex)
        {
            if (map == null)
            {
                return;
            }
            // With a zero rbixd or rbixc nothing is drawn.
            if (rbixd == 0)
            {
                return;
            }
            if (rbixc == 0)
            {
                return;
            }
            // graphArea is a copy of rblup, passed by reference to DrawMapTexture.
            var graphArea = new global::ElvaRo.RenderingDefinitions.RectangleRD(
                    m_viewXY.rblup.Location,
                    m_viewXY.rblup.Size);
            // A non-negative index means the texture already exists, and it is drawn as it is.
            // overrideStartLayerIndex and overrideEndLayerIndex therefore only matter on the call
            // that builds the texture.
            if (0 <= map.m_iWindowProcIndex)
            {
                if (m_rd.DrawMapTexture(map.m_iWindowProcIndex, 0, 0, rbixd, rbixc, ref graphArea))
                {
                    DrawHighlightedMapItem(map);
                    return;
                }
                // If drawing the stored texture fails, it is disposed and nothing is drawn on this
                // call.
                global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref map.m_iWindowProcIndex);
                return;
            }
            // Otherwise a render target of rbixd by rbixc is created, the current target is
            // remembered, and everything below is drawn into the new target after it is cleared to
            // transparent.
            map.m_iWindowProcIndex = m_rd.CreateNewRenderTarget(rbixd, rbixc);
            var previousTarget = m_rd.GetRenderTarget();
            m_rd.SetRenderTarget(0, ref map.m_iWindowProcIndex, false);
            m_rd.Clear(global::ElvaRo.RenderingDefinitions.ColorRD.Transparent, 0.0f, 0);
            // rbluo is shifted up and left by one unit only while the graph background is drawn
            // into the texture, and is then restored from savedArea.
            var savedArea = new global::ElvaRo.RenderingDefinitions.RectangleRD(
                    m_viewXY.rbluo.Location,
                    m_viewXY.rbluo.Size);
            m_viewXY.rbluo = new global::ElvaRo.RenderingDefinitions.RectangleRD(
                    m_viewXY.rbluo.X - 1.0f,
                    m_viewXY.rbluo.Y - 1.0f,
                    m_viewXY.rbluo.Width,
                    m_viewXY.rbluo.Height);
            DrawGraphBackground();
            m_viewXY.rbluo = savedArea;
            DrawMapBackgroundLayers(map);
            m_rd.SetClipRect(m_viewXY.rbluo);
            DrawMap(map, overrideStartLayerIndex, overrideEndLayerIndex);
            // Overlaps are drawn into the texture only for CombinedLayers when
            // m_iRenderIntensitySeriesBeforeLayerIndex is -1, so a map split around an intensity
            // series leaves them out.
            if (map.m_drawOptimization == global::ElvaRo.WPF.Charting.Maps.Map.RenderingOptimization.CombinedLayers && map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
            {
                DrawMapOverlaps(map);
            }
            // Antialiasing is turned off and the previous target restored before the texture is
            // drawn onto it.
            m_rd.EnableAntiAlias(false);
            m_rd.SetRenderTarget(0, ref previousTarget, true);
            if (m_rd.DrawMapTexture(map.m_iWindowProcIndex, 0, 0, rbixd, rbixc, ref graphArea))
            {
                DrawHighlightedMapItem(map);
                return;
            }
            // A failed draw disposes the newly built texture as well.
            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref map.m_iWindowProcIndex);
        }

        /// <summary>
        /// Draws the region or line under the mouse with the highlight color.
        /// </summary>
        /// <param name="map">Map whose highlighted item is drawn.</param>
        private void DrawHighlightedMapItem(global::ElvaRo.WPF.Charting.Maps.Map map)
        {
            // Nothing is drawn when no item is under the mouse; otherwise the clip is set to rblup
            // first.
            if (map.m_mouseOverItem != null)
            {
                m_rd.SetClipRect(m_viewXY.rblup);
                if (map.m_mouseOverItem is global::ElvaRo.WPF.Charting.Maps.Region)
                {
                    // Blink takes the color from rbiwk and advances the counter rbixa on every
                    // call, and Simple uses the map's simple highlight color; any other mode keeps
                    // rbiww's current color.
                    if (map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        rbiww.m_color = rbiwk;
                        rbixa++;
                    }
                    else if (map.m_mouseOverHighLight == Highlight.Simple)
                    {
                        rbiww.m_color = map.m_colorSimpleHighlight;
                    }
                    // Regions are drawn through DrawMapRegion on the mouse-over layer with the
                    // map's line set, and the method returns, so a region never reaches the line
                    // branch.
                    DrawMapRegion(map, map.m_mouseOverLayer, false, map.m_lineSet, true, (global::ElvaRo.WPF.Charting.Maps.Region)map.m_mouseOverItem);
                    return;
                }
                // Lines reuse their cached draw data in rbmjj with rbiww's current color; unlike
                // regions, the color is not changed here for Blink or Simple.
                if (map.m_mouseOverItem is global::ElvaRo.WPF.Charting.Maps.Line)
                {
                    if (map.m_mouseOverHighLight == Highlight.Blink)
                    {
                        rbixa++;
                    }
                    var line2D = (global::ElvaRo.WPF.Charting.Maps.Line)map.m_mouseOverItem;
                    var highlightColor = rbiww.m_color.ToArgb();
                    var renderableCount = line2D.rbmjj.Length;
                    for (var i = 0; i < renderableCount; i++)
                    {
                        // Each piece is recolored, drawn and then given its previous colors back.
                        // The restore must follow the draw so that the cached draw data keeps its
                        // normal color for ordinary drawing.
                        var previousColor = m_rd.ChangeVerticeColors2D(line2D.rbmjj[i], highlightColor);
                        m_rd.DrawWithDrawData(line2D.rbmjj[i]);
                        m_rd.ChangeVerticeColors2D(line2D.rbmjj[i], previousColor);
                    }
                }
            }
        }
    }
}

// RefreshRegionDrawData (LanneRen.LineCollectionsAndMap: the per-region pass of the map draw-data rebuild) and its path-in-range test.
// It uses the region's draw data and border lists (m_ddDrawDataBorders/m_ddDrawDataArea/m_ddDrawDataAreaCombined/
// m_listADrawBorderCoords, as Map.ClearMapItem frees them), the chart's five map-name lists (m_listMapItemNames ...
// m_listMapItemNameRectangleLayers, read by LanneRen.LineCollectionsAndMap), GetLayerLineStyle, the engine's PanDrawData for the
// cached-data shift, and m_drawRoundGraphRectInside for the graph area.
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Maps;
using Region = ElvaRo.WPF.BindableCharting.Maps.Region;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Shifts each of the given draw data by dX/dY (null entries are skipped).
        /// </summary>
        private void PanMapDrawData(ElvaRo.RenderingEngine.DrawData[] renderables, float dX, float dY)
        {
            if (renderables == null || m_rd == null)
            {
                return;
            }
            for (var index = 0; index < renderables.Length; index++)
            {
                if (renderables[index] != null)
                    m_rd.PanDrawData(renderables[index], dX, dY);
            }
        }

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
        private void RefreshRegionDrawData(int iLayerIndex, Maps.Map map, Axes.AxisY axisY, global::System.Single renderDimensionX, global::System.Single renderDimensionY, global::System.Double dX1, global::System.Double dX2, global::System.Double dY1, global::System.Double dY2, System.Collections.Generic.List<Maps.Region> drawnRegions, ref global::System.Boolean bTitlesChanged, Maps.Region region)
        {
            System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> lineRenderables = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(200);
            global::System.Single minX = global::System.Single.MaxValue;
            global::System.Single minY = global::System.Single.MaxValue;
            global::System.Single maxX = global::System.Single.MinValue;
            global::System.Single maxY = global::System.Single.MinValue;
            Maps.MapLayer layer = map.m_aLayers[iLayerIndex];
            Axes.AxisX axisX = map.m_xAxis;
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            if ((map.m_owner != null) && (map.m_ownerView.m_zoomPanOptions != null))
            {
                aspectRatio = map.m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            }
            // The cached line and fill renderables are rebuilt when the view state asks for it,
            // while resizing, with GDI rendering, when the region was partly hidden last time or
            // has no cached lines, with AutoLatitude aspect, or when the map sets its flag.
            // Otherwise the cached renderables are only shifted by the map's offset.
            var bUpdateRegion = ((m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Zooming) || (m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Panning) || (m_viewXY.m_bResizing) || (m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering) || (m_bTriggerGDIRender) || (region.m_bBecameVisible) || (region.m_ddDrawDataBorders == null) || (aspectRatio == ViewAspectRatio.AutoLatitude) || (map.m_bRefreshDrawData));
            global::System.Boolean bChanges = false;
            if (bUpdateRegion)
            {
                // Cached renderables are disposed before the references are cleared so their
                // resources are released. The cached bounds are dropped too, which forces the fill
                // to be rebuilt later.
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataArea);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataAreaCombined);
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataBorders);
                region.m_ddDrawDataArea = null;
                region.m_ddDrawDataAreaCombined = null;
                region.m_ddDrawDataBorders = null;
                region.m_rectVisualBoundingBox = null;
            }
            global::ElvaRo.RenderingDefinitions.SharedFont titleFont = null;
            global::ElvaRo.RenderingDefinitions.ColorRD titleColor = global::ElvaRo.RenderingDefinitions.ColorRD.Black;
            global::System.Double titleAngle = 0.0f;
            Maps.MapItemTitle titleStyle = null;
            global::System.Boolean bShowTitle = true;
            if (layer.m_layerType == Maps.MapLayer.LayerType.Lake)
            {
                titleStyle = map.m_lakeOptions.m_itemNameTextStyle;
                bShowTitle = titleStyle.m_bVisible;
                titleFont = titleStyle.m_font;
                titleColor = titleStyle.m_color;
                titleAngle = titleStyle.m_dAngle;
            }
            else if (layer.m_layerType == Maps.MapLayer.LayerType.Land)
            {
                titleStyle = map.m_landOptions.m_itemNameTextStyle;
                bShowTitle = titleStyle.m_bVisible;
                titleFont = titleStyle.m_font;
                titleColor = titleStyle.m_color;
                titleAngle = titleStyle.m_dAngle;
            }
            else if (layer.m_layerType == Maps.MapLayer.LayerType.Other)
            {
                if (layer is Maps.RegionLayer)
                {
                    titleStyle = map.m_otherOptions.m_itemNameTextStyle;
                    bShowTitle = titleStyle.m_bVisible;
                    titleFont = titleStyle.m_font;
                    titleColor = titleStyle.m_color;
                    titleAngle = titleStyle.m_dAngle;
                }
                else
                {
                    bShowTitle = false;
                }
            }
            else
            {
                bShowTitle = false;
            }
            if (bShowTitle)
            {
                global::ElvaRo.RenderingDefinitions.PointFloat[] centerPoints = new global::ElvaRo.RenderingDefinitions.PointFloat[1] { global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointFloatRD(region.m_center) };
                global::ElvaRo.RenderingDefinitions.PointFloat titlePosition = m_viewXY.ValuesToCoordsNonDPI(centerPoints.ToChartType(), renderDimensionX, renderDimensionY, dX1, dX2, map.m_xAxis, axisY)[0];
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(region, null, region.m_strName, titlePosition, titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, titleAngle, ref region.m_rectText);
                // A title flagged by its region forces a new measurement even when the caller
                // passed false. The flag is passed back through the ref parameter, so later
                // regions are measured again as well.
                bTitlesChanged |= region.m_bInvalidateNameTextRectangle;
                if (bTitlesChanged)
                {
                    region.m_bInvalidateNameTextRectangle = false;
                    region.m_rectText = m_measureString(titleItem.m_strText, titleItem.m_font);
                    titleItem.m_rectFTextMeasured = region.m_rectText;
                }
                // The location is reset first so that the shift below is measured from the origin.
                // The title rectangle ends up centered on the title position: with a 40 by 10 size
                // at (100, 50), the corner lands at (80, 45).
                region.m_rectText.Location = new global::ElvaRo.RenderingDefinitions.PointFloat(0, 0);
                region.m_rectText.Translate(titlePosition.X - (region.m_rectText.Width / 2f), titlePosition.Y - (region.m_rectText.Height / 2f));
                // These five lists are filled in step, one entry per drawn title. They must stay
                // the same length.
                m_listMapItemNames.Add(titleItem);
                m_listMapItemNameRectangles.Add(region.m_rectText);
                m_listMapItemNameRectangleAngles.Add(titleAngle);
                m_listMapItemNameShadows.Add(titleStyle.m_shadow);
                m_listMapItemNameRectangleLayers.Add(iLayerIndex);
                bChanges |= true;
            }
            var bShowLine = false;
            LineStyle lineStyle = null;
            // lineStyle stays null when the layer's draw style is neither Options nor Individual.
            // In that case no border lines are built even if bShowLine is true.
            GetLayerLineStyle(map, region, layer, ref bShowLine, ref lineStyle);
            Maps.RegionLayer regionLayer = layer as Maps.RegionLayer;
            // The list of screen paths is rebuilt on every call. It is cleared again below when
            // the fill is rebuilt.
            region.m_listADrawBorderCoords.Clear();
            if (bUpdateRegion)
            {
                if (bShowLine)
                {
                    if (lineStyle != null)
                    {
                        var lineCount = region.m_borderPoints.Length;
                        global::ElvaRo.RenderingDefinitions.PointFloat[] linePoints = null;
                        minX = global::System.Single.MaxValue;
                        minY = global::System.Single.MaxValue;
                        maxX = global::System.Single.MinValue;
                        maxY = global::System.Single.MinValue;
                        for (var lineIndex = 0; lineIndex < lineCount; lineIndex++)
                        {
                            linePoints = region.m_borderPoints[lineIndex].ToRenderingType();
                            // A path needs two points to form a segment. Empty or single-point
                            // paths are skipped.
                            if ((linePoints == null) || (linePoints.Length < 2))
                            {
                                continue;
                            }
                            var xMin = (global::System.Single)dX1;
                            var yMax = (global::System.Single)dY2;
                            var xMax = (global::System.Single)dX2;
                            var yMin = (global::System.Single)dY1;
                            global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = linePoints[0];
                            // A path is kept when its first point is inside the visible range or
                            // any of its segments reaches the range.
                            if (xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax || IsMapPathInsideRange(linePoints, firstPoint, xMin, yMax, xMax, yMin))
                            {
                                global::ElvaRo.RenderingDefinitions.PointFloat[] screenPoints = null;
                                // Screen points are computed only when no cached lines exist.
                                // Otherwise screenPoints stays null, and the path only sets
                                // bChanges without adding a renderable.
                                if (region.m_ddDrawDataBorders == null)
                                {
                                    screenPoints = m_viewXY.ValuesToCoordsNonDPI(linePoints.ToChartType(), renderDimensionX, renderDimensionY, dX1, dX2, map.m_xAxis, axisY);
                                    // The bounds are taken after the renderer adjusts the points,
                                    // so they match what is drawn.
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
                                // The min and max values gather over all paths of the region, not
                                // just the current one. This test therefore checks the union of
                                // the paths so far against the graph area.
                                if (!(maxX < m_viewXY.m_drawRoundGraphRectInside.Left || m_viewXY.m_drawRoundGraphRectInside.Right < minX || maxY < m_viewXY.m_drawRoundGraphRectInside.Top || m_viewXY.m_drawRoundGraphRectInside.Bottom < minY))
                                {
                                    if (screenPoints != null)
                                    {
                                        lineRenderables.Add(m_rd.MakeLineDrawData(screenPoints, false, (global::System.Single)lineStyle.m_dWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(lineStyle.m_enumPattern), lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)lineStyle.m_enumAntiAliasing, lineStyle.m_color.ToArgb(), lineStyle.m_enumJointMitering, true, false));
                                        region.m_listADrawBorderCoords.Add(screenPoints.ToChartType());
                                    }
                                    bChanges |= true;
                                }
                            }
                        }
                    }
                }
            }
            // The condition reduces to "no cache, or rebuild requested", because lineRenderables
            // is never null. The array may be empty, and an empty array still counts as cached.
            if ((region.m_ddDrawDataBorders == null && lineRenderables != null) || (bUpdateRegion && lineRenderables != null))
            {
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataBorders);
                region.m_ddDrawDataBorders = lineRenderables.ToArray();
            }
            else
            {
                // When the cache is reused, the cached lines are moved by the map's pixel shift
                // instead of being converted again.
                global::System.Single shiftX = map.m_iPanningAmountX;
                global::System.Single shiftY = map.m_iPanningAmountY;
                var lineRenderableCount = region.m_ddDrawDataBorders.Length;
                for (var index = 0; index < lineRenderableCount; index++)
                {
                    if (region.m_ddDrawDataBorders[index] != null) m_rd.PanDrawData(region.m_ddDrawDataBorders[index], shiftX, shiftY);
                }
            }
            // A missing fill, combined fill or bounds array forces the fill to be rebuilt, even
            // when nothing else changed.
            bUpdateRegion |= (((region.m_ddDrawDataArea == null) || (region.m_ddDrawDataAreaCombined == null)) || (region.m_rectVisualBoundingBox == null));
            var bShowFill = (regionLayer != null && (regionLayer.m_drawStyleRegion != Maps.Map.DrawStyle.Off) && (bUpdateRegion));
            if (bShowFill)
            {
                var polygonCount = region.m_aTrianglePoints.Length;
                global::ElvaRo.RenderingDefinitions.PointFloat[][] polygons = Array.ConvertAll(region.m_aTrianglePoints, p => p.ToRenderingType());
                region.m_listADrawBorderCoords.Clear();
                // int.MaxValue and int.MinValue act as sentinels. If no polygon is visible, they
                // are left in place.
                region.DrawMinX = int.MaxValue;
                region.DrawMinY = int.MaxValue;
                region.DrawMaxX = int.MinValue;
                region.DrawMaxY = int.MinValue;
                System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillRenderables = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(polygonCount);
                System.Collections.Generic.List<global::System.Boolean> holeFlags = new System.Collections.Generic.List<global::System.Boolean>(polygonCount);
                System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD> bounds = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD>(polygonCount);
                global::System.Boolean bPartlyHidden = false;
                for (var polygonIndex = 0; polygonIndex < polygonCount; polygonIndex++)
                {
                    global::ElvaRo.RenderingDefinitions.PointFloat[] polygon = polygons[polygonIndex];
                    // Polygons with fewer than three points cannot be filled and are skipped
                    // without marking the region partly hidden.
                    if (polygon.Length >= 3)
                    {
                        var xMin = (global::System.Single)dX1;
                        var yMax = (global::System.Single)dY2;
                        var xMax = (global::System.Single)dX2;
                        var yMin = (global::System.Single)dY1;
                        global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = polygon[0];
                        if (!(xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax))
                        {
                            if (!IsMapPathInsideRange(polygon, firstPoint, xMin, yMax, xMax, yMin))
                            {
                                // The polygon is outside the visible range. The region is marked
                                // so the next call rebuilds it, because the polygon may come into
                                // view.
                                bPartlyHidden = true;
                                continue;
                            }
                        }
                        minX = global::System.Single.MaxValue;
                        minY = global::System.Single.MaxValue;
                        maxX = global::System.Single.MinValue;
                        maxY = global::System.Single.MinValue;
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
                        if (maxX < m_viewXY.m_drawRoundGraphRectInside.Left || m_viewXY.m_drawRoundGraphRectInside.Right < minX || maxY < m_viewXY.m_drawRoundGraphRectInside.Top || m_viewXY.m_drawRoundGraphRectInside.Bottom < minY)
                        {
                            // The polygon lies off the graph area in screen pixels. It is treated
                            // like a polygon outside the visible range.
                            bPartlyHidden = true;
                        }
                        else
                        {
                            var bIsHole = false;
                            if (region.m_aHoleIndexes != null)
                            {
                                // The scan does not stop at the first match. Duplicate entries in
                                // the hole list give the same result.
                                for (var holeIndex = 0; holeIndex < region.m_aHoleIndexes.Length; holeIndex++)
                                {
                                    if (region.m_aHoleIndexes[holeIndex] == polygonIndex)
                                    {
                                        bIsHole = true;
                                    }
                                }
                            }
                            // The bounds, fills and hole flags grow in step, one entry per visible
                            // polygon, so equal indexes refer to the same polygon.
                            bounds.Add(new global::ElvaRo.RenderingDefinitions.RectangleRD(minX, minY, maxX - minX, maxY - minY));
                            if (region.DrawMaxX < maxX)
                            {
                                // The float bounds are truncated toward zero when stored as int.
                                // For example, 12.7 becomes 12.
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
                            // When exactly one of the two axes is reversed, the winding order is
                            // flipped. With two reversed axes the flips cancel out.
                            m_rd.MakeTriangleDrawData(ref fillRenderable, screenPolygon, global::ElvaRo.RenderingDefinitions.ColorRD.Beige, axisX.m_bReversed ^ axisY.m_bReversed);
                            fillRenderables.Add(fillRenderable);
                            holeFlags.Add(bIsHole);
                            // The border path is taken from the line array with the same index as
                            // the polygon. The two arrays are expected to be parallel.
                            global::ElvaRo.RenderingDefinitions.PointFloat[] screenBorder = m_viewXY.ValuesToCoordsNonDPI(region.m_borderPoints[polygonIndex], renderDimensionX, renderDimensionY, dX1, dX2, axisX, axisY);
                            region.m_listADrawBorderCoords.Add(screenBorder.ToChartType());
                        }
                    }
                }
                region.m_bBecameVisible = bPartlyHidden;
                // When no polygon is visible, the previous fill arrays are left unchanged. They
                // were nulled above only if bUpdateRegion was set at the start.
                if (0 < fillRenderables.Count)
                {
                    bChanges |= true;
                    region.m_ddDrawDataArea = fillRenderables.ToArray();
                    region.m_drawDataAreaIsHole = holeFlags.ToArray();
                    if (region.m_ddDrawDataAreaCombined != null)
                    {
                        // The old combined fill is released before it is replaced.
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.m_ddDrawDataAreaCombined);
                    }
                    region.m_ddDrawDataAreaCombined = m_rd.CombineDrawData(fillRenderables, false, false);
                    region.m_rectVisualBoundingBox = bounds.ToArray();
                }
                if (bChanges)
                {
                    drawnRegions.Add(region);
                }
            }
            else
            {
                // In the shift path, the fills, their bounds and the draw extents are all moved by
                // the same offset. The combined fill is rebuilt from the moved fills, and the
                // region is always reported as drawn.
                PanMapDrawData(region.m_ddDrawDataArea, map.m_iPanningAmountX, map.m_iPanningAmountY);
                if (region.m_ddDrawDataArea != null)
                {
                    System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillList = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(region.m_ddDrawDataArea);
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.m_ddDrawDataAreaCombined);
                    region.m_ddDrawDataAreaCombined = m_rd.CombineDrawData(fillList, false, false);
                    fillList.Clear();
                }
                if (region.m_rectVisualBoundingBox != null)
                {
                    var boundsLength = region.m_rectVisualBoundingBox.Length;
                    for (var index = 0; index < boundsLength; index++)
                    {
                        region.m_rectVisualBoundingBox[index].Translate(map.m_iPanningAmountX, map.m_iPanningAmountY);
                    }
                }
                region.DrawMaxX = region.DrawMaxX + map.m_iPanningAmountX;
                region.DrawMaxY = region.DrawMaxY + map.m_iPanningAmountY;
                region.DrawMinX = region.DrawMinX + map.m_iPanningAmountX;
                region.DrawMinY = region.DrawMinY + map.m_iPanningAmountY;
                drawnRegions.Add(region);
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
            var intersect = false;
            var p1 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMin, yMax);
            var p2 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMax, yMax);
            var p3 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMin, yMin);
            var p4 = new global::ElvaRo.RenderingDefinitions.PointFloat(xMax, yMin);
            // A segment whose two ends lie beyond the same edge of the visible rectangle cannot
            // cross it, so the four edge intersection tests are skipped for it.
            PointFloat cross;
            // The start point is tested by the caller, so the scan begins at the second point.
            // Each segment runs from prevPoint to the current point.
            for (var i = 1; i < points2D.Length && !intersect; i++)
            {
                global::ElvaRo.RenderingDefinitions.PointFloat point = points2D[i];
                if (xMin <= point.X && point.X <= xMax && yMin <= point.Y && point.Y <= yMax)
                {
                    // One vertex inside the visible rectangle is enough for the path to be seen;
                    // no edge test is needed.
                    return true;
                }
                if (prevPoint.X <= xMin && point.X <= xMin || xMax <= prevPoint.X && xMax <= point.X || prevPoint.Y <= yMin && point.Y <= yMin || yMax <= prevPoint.Y && yMax <= point.Y)
                {
                    prevPoint = point;
                    continue;
                }
                // The four edges are tested in turn: top (p1 to p2), right (p2 to p4), bottom (p3
                // to p4) and left (p1 to p3). The first hit ends the scan.
                intersect = MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p1.ToChartType(), p2.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                intersect = MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p2.ToChartType(), p4.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                intersect = MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p3.ToChartType(), p4.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                intersect = MathRoutines.CalcTwoLinesIntersection(prevPoint.ToChartType(), point.ToChartType(), p1.ToChartType(), p3.ToChartType(), out cross);
                if (intersect)
                {
                    break;
                }
                prevPoint = point;
            }
            // False when the path has fewer than two points, because the loop body never runs.
            return intersect;
        }
    }
}

/*
 * Builds and draws the map of the chart's XY view. CreateRegionShapes turns one region's border
 * and triangle coordinates into line and fill draw data. It either rebuilds that data in screen
 * space or, when the cached screen data can still be used, shifts it by the map's panning amounts;
 * it also queues the region's name title. RenderMap and RenderMapWithSeries check the view, render
 * device, axes and map, setting m_bMapDataDirty when anything is missing. They choose the cull
 * mode from the axis reversal flags and send the layers either through a cached back-buffer
 * texture or straight to the device. RenderMapWithSeries draws intensity series between two layer
 * ranges, and RenderHighlightedArea draws the hovered item on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
	{
		#region private

		/// <summary>
		/// Prepares draw data for one region of layer layerIndex. The minX..maxY range is tested
		/// against unprojected region coordinates, while the fMin/fMax box is tested in screen
		/// space against m_drawRoundGraphRectInside. reevaluateTooltips is ORed with the region's
		/// own invalidation flag and stays set for the caller. The region is appended to
		/// visibleRegions when a rebuilt fill produced changes, and on every pass through the
		/// cached-data branch.
		/// </summary>
		private void CreateRegionShapes(int layerIndex, Map map, AxisY axisY, float projectionX, float projectionY, double minX, double maxX, double minY, double maxY, List<Region> visibleRegions, ref bool reevaluateTooltips, Region region)
		{
            // This list is never null, so the border step further down replaces
            // m_ddDrawDataBorders whenever that field is null or bUpdateRegion is set, and
            // otherwise pans the cached border data.
            System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> lineRenderables = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(200);
            // Screen-space bounding box accumulators, seeded with extreme values so the first
            // point examined overwrites all four.
            global::System.Single fMinX = global::System.Single.MaxValue;
            global::System.Single fMinY = global::System.Single.MaxValue;
            global::System.Single fMaxX = global::System.Single.MinValue;
            global::System.Single fMaxY = global::System.Single.MinValue;
            Maps.MapLayer layer = map.m_aLayers[layerIndex];
            Axes.AxisX axisX = map.m_axisX;
            ViewAspectRatio aspectRatio = ViewAspectRatio.Off;
            // Stays Off when the map has no owner or no zoom/pan options; AutoLatitude forces a
            // full rebuild below.
            if ((map.m_owner != null) && (map.m_ownerView.m_zoomPanOptions != null))
            {
                aspectRatio = map.m_ownerView.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
            }
            // Cached screen coordinates are discarded while zooming, panning or resizing, under
            // GDI rendering (set in the options or triggered), when the region was partly outside
            // last time (hidden parts may now show), when no border data exists yet, under
            // AutoLatitude, or on a map refresh request. Otherwise the cached data is only shifted
            // by the panning amount.
            var bUpdateRegion = ((m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Zooming) || (m_viewXY.ZoomPanState == Views.View2D.ZoomPanState2D.Panning) || (m_viewXY.m_bResizing) || (m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering) || (m_bTriggerGDIRender) || (region.m_bPartlyOutside) || (region.m_ddDrawDataBorders == null) || (aspectRatio == ViewAspectRatio.AutoLatitude) || (map.m_bRefreshDrawData));
            global::System.Boolean bChanges = false;
            if (bUpdateRegion)
            {
                // Disposing and nulling all four members makes the later null checks rebuild them;
                // a null m_rectVisualBoundingBox alone also forces the fill rebuild.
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
            // Lake, Land and Other region layers take the item-name style from their options;
            // Other line layers and every remaining layer type show no title. titleStyle stays
            // null only when bShowTitle is false, and it is read only inside the title block.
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
                // The region centre is sent through m_viewXY.anapd with the same projection and
                // axis arguments as the border points, and element 0 of the result is the title
                // anchor.
                global::ElvaRo.RenderingDefinitions.PointFloat[] centerPoints = new global::ElvaRo.RenderingDefinitions.PointFloat[1] { global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointFloatRD(region.m_center) };
                global::ElvaRo.RenderingDefinitions.PointFloat titlePosition = m_viewXY.anapd(centerPoints.ToChartType(), projectionX, projectionY, minX, maxX, map.m_axisX, axisY)[0].ToRenderingType();
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleItem = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(region, null, region.m_strName, titlePosition, titleFont, titleColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, titleAngle, ref region.m_rectText);
                // The text rectangle is re-measured with amxcp only when tooltips need
                // reevaluation or the region flagged its name rectangle. Otherwise the size stored
                // on the region is reused, and the flag is cleared once measured.
                reevaluateTooltips |= region.m_bInvalidateNameTextRectangle;
                if (reevaluateTooltips)
                {
                    region.m_bInvalidateNameTextRectangle = false;
                    region.m_rectText = amxcp(titleItem.m_strText, titleItem.m_font);
                    titleItem.m_rectFTextMeasured = region.m_rectText;
                }
                // Moving the rectangle to the origin and then translating it centres it on the
                // title anchor. Example: width 40 and height 10 at anchor (100, 50) give a
                // top-left corner of (80, 45).
                region.m_rectText.Location = new global::ElvaRo.RenderingDefinitions.PointFloat(0, 0);
                region.m_rectText.Translate(titlePosition.X - (region.m_rectText.Width / 2f), titlePosition.Y - (region.m_rectText.Height / 2f));
                // These five lists get exactly one entry per shown title, so index i in each
                // describes the same title; they must be appended together.
                m_listMapItemNames.Add(titleItem);
                m_listMapItemNameRectangles.Add(region.m_rectText);
                m_listMapItemNameRectangleAngles.Add(titleAngle);
                m_listMapItemNameShadows.Add(titleStyle.m_shadow);
                m_listMapItemNameRectangleLayers.Add(layerIndex);
                bChanges |= true;
            }
            var bShowLine = false;
            LineStyle lineStyle = null;
            // Sets bShowLine and lineStyle from the layer type. lineStyle stays null when no style
            // applies, and then no border lines are built.
            GetLineDrawingSettings(map, region, layer, ref bShowLine, ref lineStyle);
            Maps.RegionLayer regionLayer = layer as Maps.RegionLayer;
            // Cleared on every call, so the list holds only coordinates from this pass.
            region.m_listADrawBorderCoords.Clear();
            if (bUpdateRegion)
            {
                if (bShowLine)
                {
                    if (lineStyle != null)
                    {
                        // Each entry of m_borderPoints is one polyline; entries that are null or
                        // have fewer than two points are skipped.
                        var lineCount = region.m_borderPoints.Length;
                        global::ElvaRo.RenderingDefinitions.PointFloat[] linePoints = null;
                        // The box is reset once before the loop, so it grows across all polylines
                        // of the region instead of being per polyline.
                        fMinX = global::System.Single.MaxValue;
                        fMinY = global::System.Single.MaxValue;
                        fMaxX = global::System.Single.MinValue;
                        fMaxY = global::System.Single.MinValue;
                        for (var lineIndex = 0; lineIndex < lineCount; lineIndex++)
                        {
                            linePoints = region.m_borderPoints[lineIndex].ToRenderingType();
                            if ((linePoints == null) || (linePoints.Length < 2))
                            {
                                continue;
                            }
                            // Data-space visibility test: the polyline is kept when its first
                            // point lies in the axis range or any of its segments crosses that
                            // range's rectangle.
                            var xMin = (global::System.Single)minX;
                            var yMax = (global::System.Single)maxY;
                            var xMax = (global::System.Single)maxX;
                            var yMin = (global::System.Single)minY;
                            global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = linePoints[0];
                            if (xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax || PolylineIntersectsRect(linePoints.ToChartType(), firstPoint.ToChartType(), xMin, yMax, xMax, yMin))
                            {
                                global::ElvaRo.RenderingDefinitions.PointFloat[] screenPoints = null;
                                // Inside this branch the border data was nulled at the start, so
                                // the projection always runs here.
                                if (region.m_ddDrawDataBorders == null)
                                {
                                    screenPoints = m_viewXY.anapd(linePoints.ToChartType(), projectionX, projectionY, minX, maxX, map.m_axisX, axisY).ToRenderingType();
                                    // Consecutive duplicates are removed after projection, where
                                    // separate data points can coincide in screen coordinates.
                                    screenPoints = m_rd.RemoveSubsequentDuplicatePoints(screenPoints);
                                    var pointCount = screenPoints.Length;
                                    for (var pointIndex = 0; pointIndex < pointCount; pointIndex++)
                                    {
                                        if (screenPoints[pointIndex].X < fMinX)
                                        {
                                            fMinX = screenPoints[pointIndex].X;
                                        }
                                        if (screenPoints[pointIndex].X > fMaxX)
                                        {
                                            fMaxX = screenPoints[pointIndex].X;
                                        }
                                        if (screenPoints[pointIndex].Y < fMinY)
                                        {
                                            fMinY = screenPoints[pointIndex].Y;
                                        }
                                        if (screenPoints[pointIndex].Y > fMaxY)
                                        {
                                            fMaxY = screenPoints[pointIndex].Y;
                                        }
                                    }
                                }
                                // Rejects the polyline when the accumulated screen box lies wholly
                                // outside the inner graph rectangle. Because the box spans every
                                // projected polyline so far, once one polyline has overlapped the
                                // rectangle, later ones pass this test too.
                                if (!(fMaxX < m_viewXY.m_drawRoundGraphRectInside.Left || m_viewXY.m_drawRoundGraphRectInside.Right < fMinX || fMaxY < m_viewXY.m_drawRoundGraphRectInside.Top || m_viewXY.m_drawRoundGraphRectInside.Bottom < fMinY))
                                {
                                    if (screenPoints != null)
                                    {
                                        // Line draw data takes the width, pattern, pattern scale,
                                        // antialiasing, ARGB colour and joint mitering of
                                        // lineStyle, and the matching screen coordinates are
                                        // recorded on the region.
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
            if ((region.m_ddDrawDataBorders == null && lineRenderables != null) || (bUpdateRegion && lineRenderables != null))
            {
                global::ElvaRo.RenderingEngine.DrawData.Dispose(region.m_ddDrawDataBorders);
                region.m_ddDrawDataBorders = lineRenderables.ToArray();
            }
            else
            {
                // Cached path: m_ddDrawDataBorders is not null here, and each non-null entry is
                // shifted by the map's panning amounts instead of being projected again.
                global::System.Single shiftX = map.m_iPanningAmountX;
                global::System.Single shiftY = map.m_iPanningAmountY;
                var lineRenderableCount = region.m_ddDrawDataBorders.Length;
                for (var index = 0; index < lineRenderableCount; index++)
                {
                    if (region.m_ddDrawDataBorders[index] != null) m_rd.PanDrawData(region.m_ddDrawDataBorders[index], shiftX, shiftY);
                }
            }
            // The fill is also rebuilt when the area data, the combined area or the bounding boxes
            // are missing, even if the borders were not rebuilt.
            bUpdateRegion |= (((region.m_ddDrawDataArea == null) || (region.m_ddDrawDataAreaCombined == null)) || (region.m_rectVisualBoundingBox == null));
            // Only region layers whose m_drawStyleRegion is not Off rebuild the fill; other
            // layers, and regions not needing a rebuild, take the cached-data branch.
            var bShowFill = (regionLayer != null && (regionLayer.m_drawStyleRegion != Maps.Map.DrawStyle.Off) && (bUpdateRegion));
            if (bShowFill)
            {
                // Each triangle polygon shares its index with m_borderPoints and with the values
                // in m_aHoleIndexes.
                var polygonCount = region.m_aTrianglePoints.Length;
                global::ElvaRo.RenderingDefinitions.PointFloat[][] polygons = Array.ConvertAll(region.m_aTrianglePoints, p => p.ToRenderingType());
                // Cleared again so the fill path replaces any line coordinates with the borders of
                // visible polygons only.
                region.m_listADrawBorderCoords.Clear();
                // Integer draw extents are reset to extremes and tightened per visible polygon;
                // the (int) casts truncate the float bounds.
                region.DrawMinX = int.MaxValue;
                region.DrawMinY = int.MaxValue;
                region.DrawMaxX = int.MinValue;
                region.DrawMaxY = int.MinValue;
                System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillRenderables = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(polygonCount);
                System.Collections.Generic.List<global::System.Boolean> holeFlags = new System.Collections.Generic.List<global::System.Boolean>(polygonCount);
                System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD> bounds = new System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.RectangleRD>(polygonCount);
                // Set when any polygon is skipped as outside the data range or off screen; it is
                // stored in m_bPartlyOutside so the next call rebuilds the region.
                global::System.Boolean bPartlyHidden = false;
                for (var polygonIndex = 0; polygonIndex < polygonCount; polygonIndex++)
                {
                    global::ElvaRo.RenderingDefinitions.PointFloat[] polygon = polygons[polygonIndex];
                    // Polygons with fewer than three points are ignored without marking the region
                    // as partly hidden.
                    if (polygon.Length >= 3)
                    {
                        var xMin = (global::System.Single)minX;
                        var yMax = (global::System.Single)maxY;
                        var xMax = (global::System.Single)maxX;
                        var yMin = (global::System.Single)minY;
                        global::ElvaRo.RenderingDefinitions.PointFloat firstPoint = polygon[0];
                        // yMax is passed as top and yMin as bottom, matching the upward y order
                        // that PolylineIntersectsRect expects.
                        if (!(xMin <= firstPoint.X && firstPoint.X <= xMax && yMin <= firstPoint.Y && firstPoint.Y <= yMax))
                        {
                            if (!PolylineIntersectsRect(polygon.ToChartType(), firstPoint.ToChartType(), xMin, yMax, xMax, yMin))
                            {
                                bPartlyHidden = true;
                                continue;
                            }
                        }
                        // Unlike the border loop, the box is reset for each polygon here.
                        fMinX = global::System.Single.MaxValue;
                        fMinY = global::System.Single.MaxValue;
                        fMaxX = global::System.Single.MinValue;
                        fMaxY = global::System.Single.MinValue;
                        global::ElvaRo.RenderingDefinitions.PointFloat[] screenPolygon = m_viewXY.anapd(polygon.ToChartType(), projectionX, projectionY, minX, maxX, axisX, axisY).ToRenderingType();
                        var screenPolygonLength = screenPolygon.Length;
                        for (var pointIndex = 0; pointIndex < screenPolygonLength; pointIndex++)
                        {
                            var pointX = screenPolygon[pointIndex].X;
                            var pointY = screenPolygon[pointIndex].Y;
                            if (pointX < fMinX)
                            {
                                fMinX = pointX;
                            }
                            if (pointX > fMaxX)
                            {
                                fMaxX = pointX;
                            }
                            if (pointY < fMinY)
                            {
                                fMinY = pointY;
                            }
                            if (pointY > fMaxY)
                            {
                                fMaxY = pointY;
                            }
                        }
                        // A polygon entirely outside the inner graph rectangle in screen space is
                        // skipped and marks the region as partly hidden.
                        if (fMaxX < m_viewXY.m_drawRoundGraphRectInside.Left || m_viewXY.m_drawRoundGraphRectInside.Right < fMinX || fMaxY < m_viewXY.m_drawRoundGraphRectInside.Top || m_viewXY.m_drawRoundGraphRectInside.Bottom < fMinY)
                        {
                            bPartlyHidden = true;
                        }
                        else
                        {
                            var bIsHole = false;
                            // A polygon counts as a hole when its index appears in m_aHoleIndexes;
                            // the flag is stored in step with its fill data.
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
                            // bounds, fillRenderables and holeFlags each receive one entry per
                            // visible polygon, in the same order.
                            bounds.Add(new global::ElvaRo.RenderingDefinitions.RectangleRD(fMinX, fMinY, fMaxX - fMinX, fMaxY - fMinY));
                            if (region.DrawMaxX < fMaxX)
                            {
                                region.DrawMaxX = (int)fMaxX;
                            }
                            if (region.DrawMaxY < fMaxY)
                            {
                                region.DrawMaxY = (int)fMaxY;
                            }
                            if (fMinX < region.DrawMinX)
                            {
                                region.DrawMinX = (int)fMinX;
                            }
                            if (fMinY < region.DrawMinY)
                            {
                                region.DrawMinY = (int)fMinY;
                            }
                            global::ElvaRo.RenderingEngine.DrawData fillRenderable = null;
                            // The last argument is the XOR of the two axes' m_bReversed flags, the
                            // same test RenderMap uses to pick the cull mode.
                            m_rd.MakeTriangleDrawData(ref fillRenderable, screenPolygon, global::ElvaRo.RenderingDefinitions.ColorRD.Beige, axisX.m_bReversed ^ axisY.m_bReversed);
                            fillRenderables.Add(fillRenderable);
                            holeFlags.Add(bIsHole);
                            // Needs m_borderPoints to have at least as many entries as
                            // m_aTrianglePoints, since the border at the same index is projected
                            // here.
                            global::ElvaRo.RenderingDefinitions.PointFloat[] screenBorder = m_viewXY.anapd(region.m_borderPoints[polygonIndex], projectionX, projectionY, minX, maxX, axisX, axisY).ToRenderingType();
                            region.m_listADrawBorderCoords.Add(screenBorder.ToChartType());
                        }
                    }
                }
                region.m_bPartlyOutside = bPartlyHidden;
                // With no visible polygon the area fields keep their previous values, which are
                // null if the region was cleared at the start.
                if (0 < fillRenderables.Count)
                {
                    bChanges |= true;
                    region.m_ddDrawDataArea = fillRenderables.ToArray();
                    region.m_drawDataAreaIsHole = holeFlags.ToArray();
                    if (region.m_ddDrawDataAreaCombined != null)
                    {
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.m_ddDrawDataAreaCombined);
                    }
                    // The old combined data is disposed before all fill pieces are merged into one
                    // new draw data.
                    region.m_ddDrawDataAreaCombined = m_rd.CombineDrawData(fillRenderables, false, false);
                    region.m_rectVisualBoundingBox = bounds.ToArray();
                }
                // The region is listed only when a title, a border line or a fill was produced.
                if (bChanges)
                {
                    visibleRegions.Add(region);
                }
            }
            else
            {
                // Cached path: deleteMapRec receives the area data and the panning amounts, then
                // the combined draw data is rebuilt from the area pieces.
                deleteMapRec(region.m_ddDrawDataArea, map.m_iPanningAmountX, map.m_iPanningAmountY);
                if (region.m_ddDrawDataArea != null)
                {
                    System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> fillList = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>(region.m_ddDrawDataArea);
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(region.m_ddDrawDataAreaCombined);
                    region.m_ddDrawDataAreaCombined = m_rd.CombineDrawData(fillList, false, false);
                    fillList.Clear();
                }
                // Bounding boxes and integer extents are shifted by the same panning amounts so
                // they follow the drawn data; this branch always lists the region.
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
                visibleRegions.Add(region);
            }
        }

		/// <summary>
		/// Lake, Land and Other take the enable flag from their options' m_bShowLine, while River
		/// and Road are enabled when the layer's m_lineDrawStyle is not Off. An options style is
		/// used only for draw style Options, and Individual then overrides it with the region's own
		/// border style. Lake and Land layers must be RegionLayer and River and Road layers
		/// LineLayer, because the casts are dereferenced directly. With a null layer, both flags
		/// keep the caller's values.
		/// </summary>
		private static void GetLineDrawingSettings(Map map, Region region, MapLayer mapLayer, ref bool lineDrawingEnabled, ref LineStyle lineStyle)
		{
			if (mapLayer != null)
			{
				switch (mapLayer.m_layerType)
				{
					case MapLayer.LayerType.Lake:
						lineDrawingEnabled = map.m_lakeOptions.m_bShowLine;
						if ((mapLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_lakeOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Land:
						lineDrawingEnabled = map.m_landOptions.m_bShowLine;
						if ((mapLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_landOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.River:
						lineDrawingEnabled = (mapLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
						if ((mapLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_riverOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Road:
						lineDrawingEnabled = (mapLayer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
						if ((mapLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							lineStyle = map.m_roadOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Other:
						lineDrawingEnabled = map.m_otherOptions.m_bShowLine;
						if (mapLayer is LineLayer && (mapLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options) {
							lineStyle = map.m_otherOptions.m_lineStyle;
						}
						else if (mapLayer is RegionLayer && (mapLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options) {
							lineStyle = map.m_otherOptions.m_lineStyle;
						}
						break;
				}
			}
			// Checked after the switch, so Individual wins over any options style whatever the
			// layer type.
			LineLayer lineLayer = mapLayer as LineLayer;
			RegionLayer regionLayer = mapLayer as RegionLayer;
			if ((lineLayer != null) && (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual))
			{
				lineStyle = region.m_lineStyleBorder;
				return;
			}
			if ((regionLayer != null) && (regionLayer.m_lineDrawStyle == Map.DrawStyle.Individual))
			{
				lineStyle = region.m_lineStyleBorder;
			}
		}

		/// <summary>
		/// Tests the segments from previousPoint through points[1..]; callers pass points[0] as
		/// previousPoint and check that point themselves. Returns true at the first vertex inside
		/// the rectangle (bottom &lt;= y &lt;= top) or the first segment meeting an edge, as judged
		/// by CalcTwoLinesIntersection. No segment joining the last point back to the first is
		/// tested. Example: with left 0, right 10, bottom 0, top 10, the segment (-5,5) to (15,5)
		/// has no endpoint inside and is not wholly to one side, so it reaches the edge tests.
		/// </summary>
		private static bool PolylineIntersectsRect(PointFloat[] points, PointFloat previousPoint, float left, float top,
			float right, float bottom)
		{
			bool intersects = false;
			PointFloat topLeft = new PointFloat(left, top);
			PointFloat topRight = new PointFloat(right, top);
			PointFloat bottomLeft = new PointFloat(left, bottom);
			PointFloat bottomRight = new PointFloat(right, bottom);
			PointFloat intersection;
			for (int i = 1; ((i < points.Length) && (intersects == false)); i++)
			{
				PointFloat point = points[i];
				if ((left <= point.X) && (point.X <= right) &&
					(bottom <= point.Y) && (point.Y <= top))
				{
					return true;
				}
				// Quick rejection when both endpoints lie on or beyond the same side; the <=
				// comparisons treat a point on an edge as outside.
				if ((previousPoint.X <= left) && (point.X <= left) ||
					((right <= previousPoint.X) && (right <= point.X) ||
					((previousPoint.Y <= bottom) && (point.Y <= bottom) ||
					((top <= previousPoint.Y) && (top <= point.Y)))))
				{
					previousPoint = point;
					continue;
				}
				intersects = MathRoutines.CalcTwoLinesIntersection(previousPoint, point, topLeft, topRight, out intersection);
				if (intersects == true)
				{
					return true;
				}
				intersects = MathRoutines.CalcTwoLinesIntersection(previousPoint, point, topRight, bottomRight, out intersection);
				if (intersects == true)
				{
					return true;
				}
				intersects = MathRoutines.CalcTwoLinesIntersection(previousPoint, point, bottomLeft, bottomRight, out intersection);
				if (intersects == true)
				{
					return true;
				}
				intersects = MathRoutines.CalcTwoLinesIntersection(previousPoint, point, topLeft, bottomLeft, out intersection);
				if (intersects == true)
				{
					return true;
				}
				previousPoint = point;
			}
			// Reached only when no vertex or edge hit occurred, so the result is false.
			return intersects;
		}

		/// <summary>
		/// Only colour, antialiasing, joint mitering, pattern, width and pattern scale are copied
		/// into a LineStyle built with a null argument; no other members are copied.
		/// </summary>
		private LineStyle CloneLineStyle(LineStyle lineStyle)
		{
			return new LineStyle(null) {
				Color = lineStyle.Color,
				m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
				m_enumJointMitering = lineStyle.m_enumJointMitering,
				m_enumPattern = lineStyle.m_enumPattern,
				m_dWidth = lineStyle.m_dWidth,
				m_iPatternScale = lineStyle.m_iPatternScale
			};
		}


		/// <summary>
		/// Each early return sets m_bMapDataDirty except for map type Off, which returns without
		/// marking. Missing layers trigger one UpdateMapRenderingData call before the recheck.
		/// CombinedLayers clips to m_drawRoundGraphRect and draws every layer through the back
		/// buffer; other optimisations clip to the inner rectangle and draw layers directly.
		/// </summary>
		private void RenderMap()
		{
			if (m_viewXY == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			else if ((m_rd == null) || (!m_rd.IsValidDevice()))
			{
				m_bMapDataDirty = true;
				return;
			}
			else if (m_viewXY.m_listXAxes == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			else if (m_viewXY.m_listYAxes == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			Map map = m_viewXY.m_map;
			if (map == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_mapType == Map.MapType.Off)
			{
				return;
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				UpdateMapRenderingData();
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_axisX == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_axisY == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			// Culling is switched off when exactly one axis is reversed, as in the intensity path.
			// The state is reset at the end so later drawing is unaffected.
			if (map.m_axisY.m_bReversed ^ map.m_axisX.m_bReversed)
			{
				m_rd.SetRenderState(RenderState.CullMode, Cull.None);
			}
			else
			{
				m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
			}
			// Layer indexes 0 to Length - 1 cover every layer in the combined texture.
			if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers)
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
				RenderMapToBackBuffer(map, 0, (map.m_aLayers.Length - 1));
			}
			else
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				RenderMapLayersDirect(map);
			}
			m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
		}

		/// <summary>
		/// Uses the same guards as RenderMap, then draws the lower layers through the back buffer,
		/// the intensity series per X axis, and the remaining layers directly with the highlight on
		/// top.
		/// </summary>
		private void RenderMapWithSeries(bool redraw)
		{
			if (m_viewXY == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			else if ((m_rd == null) || (!m_rd.IsValidDevice()))
			{
				m_bMapDataDirty = true;
				return;
			}
			else if (m_viewXY.m_listXAxes == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			else if (m_viewXY.m_listYAxes == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			Map map = m_viewXY.m_map;
			if (map == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_mapType == Map.MapType.Off)
			{
				return;
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				UpdateMapRenderingData();
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_axisX == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_axisY == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			// Layer split index. Example: 3 with six layers draws layers 0 to 2 before the series
			// and 3 to 5 after them. With -1 the back-buffer range is 0 to -2, and every layer is
			// drawn after the series.
			int seriesLayerIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;
			// The earlier guards already return when the type is Off or the layers are null, so
			// this is always true at this point.
			bool renderLayers = (map.m_mapType != Map.MapType.Off) && (map.m_aLayers != null);
			if (renderLayers)
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				if (map.m_axisY.m_bReversed ^ (map.m_axisX.m_bReversed))
				{
					m_rd.SetRenderState(RenderState.CullMode, Cull.None);
				}
				else
				{
					m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
				}
				RenderMapToBackBuffer(map, 0, seriesLayerIndex - 1);
				m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
			}
			if (m_viewXY.m_listXAxes != null)
			{
				var axes = m_viewXY.m_listXAxes;
				foreach (AxisX axis in axes ?? Enumerable.Empty<AxisX>())
				{
					// The gap is a percentage of the axis range. Example: minimum 0, maximum 100
					// and gap 10% give gap 10, so a scroll position of 95 (> 90) selects part 2.
					if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						int sweepPart = 1;
						double range = axis.m_dMaximum - axis.m_dMinimum;
						double gap = axis.m_dSweepingGapPercents * range / 100.0;
						if (axis.m_dScrollPos > (axis.m_dMaximum - gap))
						{
							sweepPart = 2;
						}
						if (sweepPart == 1)
						{
							// Part 1 renders the series once, clipped to the whole inner graph
							// rectangle and starting at the axis minimum.
							axis.mudcp = m_viewXY.m_drawRoundGraphRectInside;
							m_rd.SetClipRect(axis.mudcp);
							RenderIntensity(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, sweepPart, redraw);
							m_rd.SetClipRect(RectangleRD.Empty);
						}
						else
						{
							// Example with the values above: 95 - 100 + 10 = 5, so the first clip
							// starts at the screen x that mtyav gives for 5 and runs to the right
							// margin. After drawing, mudcp is widened to the full client height
							// and to the right edge of the client area.
							double scrollingPos = axis.m_dScrollPos - range + gap;
							axis.mudcp.X = MathRoutines.RoundToInt(axis.mtyav(scrollingPos, false, null));
							axis.mudcp.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
							axis.mudcp.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
							axis.mudcp.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axis.mudcp.X;
							if (axis.mudcp.Width > 0f)
							{
								m_rd.SetClipRect(axis.mudcp);
								RenderIntensity(axis, axis.m_dMinimum, axis.m_dMaximum, 0, scrollingPos, sweepPart, redraw);
								axis.mudcp.Y = 0;
								axis.mudcp.Height = m_iClientSizeH;
								axis.mudcp.Width = m_iClientSizeW - axis.mudcp.X;
								m_rd.SetClipRect(RectangleRD.Empty);
							}
							// The second clip area mudcq starts at the inner rectangle's left edge
							// and ends at the screen x of scrollPos - range; there the series is
							// drawn with the range shifted up by one full range and index 1.
							var quantityRectangle = m_viewXY.m_drawRoundGraphRectInside;
							axis.mudcq.X = quantityRectangle.X;
							axis.mudcq.Y = quantityRectangle.Y;
							axis.mudcq.Height = quantityRectangle.Height;
							int newDataEnd = MathRoutines.RoundToInt(axis.mtyav(axis.m_dScrollPos - range, false, null));
							int gapWidth = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
							// When the new data end plus the gap would pass the right margin edge,
							// the left edge of mudcq moves right by that overflow.
							if ((newDataEnd + gapWidth) > (m_iClientSizeW - m_viewXY.m_iMarginRight))
							{
								axis.mudcq.X += newDataEnd + gapWidth - (m_iClientSizeW - m_viewXY.m_iMarginRight);
							}
							axis.mudcq.Width = newDataEnd - axis.mudcq.X;
							if (axis.mudcq.Width > 0f)
							{
								m_rd.SetClipRect(axis.mudcq);
								RenderIntensity(axis, axis.m_dMinimum + range, axis.m_dMaximum + range, 1, axis.m_dMinimum + range, sweepPart, redraw);
								axis.mudcq.Height = m_iClientSizeH;
								m_rd.SetClipRect(RectangleRD.Empty);
							}
						}
					}
					else
					{
						// Non-sweeping axes render once, clipped to the inner graph rectangle.
						axis.mudcp = m_viewXY.m_drawRoundGraphRectInside;
						m_rd.SetClipRect(axis.mudcp);
						RenderIntensity(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, 1, redraw);
						m_rd.SetClipRect(RectangleRD.Empty);
					}
				}
			}
			if (renderLayers)
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				if (map.m_axisY.m_bReversed ^ (map.m_axisX.m_bReversed))
				{
					m_rd.SetRenderState(RenderState.CullMode, Cull.None);
				}
				else
				{
					m_rd.SetRenderState(RenderState.CullMode, Cull.Counterclockwise);
				}
				// Math.Max keeps the start index at least 0 when the split index is -1.
				DrawMapLayers(map, Math.Max(0, seriesLayerIndex), (map.m_aLayers.Length - 1));
				RenderHighlightedArea(map);
			}
		}

		/// <summary>
		/// Draws background images, every layer and the highlight straight to the device; it
		/// returns silently when the device is not valid.
		/// </summary>
		private void RenderMapLayersDirect(Map map)
		{
			if (m_viewXY == null || m_rd == null || !m_rd.IsValidDevice() || map == null)
			{
				return;
			}
			DrawMapBackgroundImages(map);
			DrawMapLayers(map, 0, (map.m_aLayers.Length - 1));
			RenderHighlightedArea(map);
		}

		/// <summary>
		/// A non-negative m_surfaceGeometry is a cached texture that is drawn into the inner graph
		/// rectangle and reused on every call. If drawing it fails, the texture is disposed and
		/// nothing is drawn on that call. Otherwise a client-sized render target is created,
		/// cleared to transparent, filled with the graph background, background images, the chosen
		/// layers and, for CombinedLayers without a series split, map objects and labels; the
		/// previous target is then restored and the texture drawn.
		/// </summary>
		private void RenderMapToBackBuffer(Map map, int firstLayerIndex, int lastLayerIndex)
		{
			if (map == null)
			{
				return;
			}
			// A zero client dimension returns before a zero-sized render target could be created.
			if ((m_iClientSizeW == 0) || (m_iClientSizeH == 0))
			{
				return;
			}
			RectangleRD targetRectangle = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location, m_viewXY.m_drawRoundGraphRectInside.Size);
			if ((0 <= map.m_surfaceGeometry))
			{
				if (this.m_rd.DrawMapTexture(map.m_surfaceGeometry, 0, 0, m_iClientSizeW, m_iClientSizeH, ref targetRectangle))
				{
					this.RenderHighlightedArea(map);
					return;
				}
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref map.m_surfaceGeometry);
				return;
			}
			map.m_surfaceGeometry = this.m_rd.CreateNewRenderTarget(m_iClientSizeW, m_iClientSizeH);
			// The previous render target is saved and restored after drawing, so later drawing
			// goes to the same target as before this call.
			int previousRenderTarget = this.m_rd.GetRenderTarget();
			this.m_rd.SetRenderTarget(0, ref map.m_surfaceGeometry, false);
			this.m_rd.Clear(ColorRD.Transparent, 0f, 0);
			RectangleRD quantityArea = new RectangleRD(m_viewXY.m_drawRoundGraphRect.Location, m_viewXY.m_drawRoundGraphRect.Size);
			// The graph rectangle is shifted one pixel up and left only while the background is
			// drawn, then restored so the clip rectangle set afterwards is unshifted.
			m_viewXY.m_drawRoundGraphRect = new RectangleRD(m_viewXY.m_drawRoundGraphRect.X - 1f, m_viewXY.m_drawRoundGraphRect.Y - 1f, m_viewXY.m_drawRoundGraphRect.Width, m_viewXY.m_drawRoundGraphRect.Height);
			DrawGraphBackground();
			m_viewXY.m_drawRoundGraphRect = quantityArea;
			DrawMapBackgroundImages(map);
			m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
			DrawMapLayers(map, firstLayerIndex, lastLayerIndex);
			if ((map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers && map.m_iRenderIntensitySeriesBeforeLayerIndex == -1))
			{
				DrawMapObjectsAndLabels(map);
			}
			// Antialiasing is disabled before switching back to the previous render target.
			m_rd.EnableAntiAlias(false);
			m_rd.SetRenderTarget(0, ref previousRenderTarget, true);
			if (m_rd.DrawMapTexture(map.m_surfaceGeometry, 0, 0, m_iClientSizeW, m_iClientSizeH, ref targetRectangle))
			{
				RenderHighlightedArea(map);
				return;
			}
			ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(this, ref map.m_surfaceGeometry);
		}

		/// <summary>
		/// Draws the item under the mouse, if any, clipped to the inner graph rectangle. Regions
		/// are drawn again through DrawMapRegion on the hovered layer. Line pieces are drawn with
		/// their vertex colours temporarily replaced. Highlight modes other than Blink and Simple
		/// leave m_fillBlinkOnMap.Color unchanged.
		/// </summary>
		private void RenderHighlightedArea(Map map)
		{
			if (map.m_mouseOverItem != null)
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				if (map.m_mouseOverItem is Region)
				{
					if (map.m_mouseOverHighLight == Highlight.Blink)
					{
						// Blink uses amwyh and advances m_iActiveEffectCount on every call. Simple uses the map's
						// simple highlight colour.
						m_fillBlinkOnMap.Color = m_colorFillBlinkOnMap;
						m_iActiveEffectCount++;
					}
					else if (map.m_mouseOverHighLight == Highlight.Simple)
					{
						m_fillBlinkOnMap.Color = map.m_colorSimpleHighlight;
					}
					this.DrawMapRegion(map, map.m_mouseOverLayer, false, map.m_bLayerLineVisible, true, map.m_mouseOverItem as Region);
					return;
				}
				if (map.m_mouseOverItem is Line)
				{
					if (map.m_mouseOverHighLight == Highlight.Blink)
					{
						m_iActiveEffectCount++;
					}
					Line line = map.m_mouseOverItem as Line;
					// This branch does not set the fill colour, so lines use whatever colour
					// m_fillBlinkOnMap currently holds.
					int highlightColor = m_fillBlinkOnMap.Color.ToArgb();
					int shapeCount = line.m_drawData.Length;
					for (int i = 0; i < shapeCount; i++)
					{
						// The colour returned by the first call is written back after drawing, so
						// the line's cached draw data keeps its own colours for normal rendering.
						int originalColor = m_rd.ChangeVerticeColors2D(line.m_drawData[i], highlightColor);
						m_rd.DrawWithDrawData(line.m_drawData[i]);
						m_rd.ChangeVerticeColors2D(line.m_drawData[i], originalColor);
					}
				}
			}
		}

		#endregion
	}
}

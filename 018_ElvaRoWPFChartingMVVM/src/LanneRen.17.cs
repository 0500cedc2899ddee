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
		/// Builds screen shapes for one region of a layer: title tooltip, border polylines and
		/// filled polygons. When no rebuild is required it shifts the cached shapes instead.
		/// Visible regions are appended to visibleRegions.
		/// </summary>
		private void CreateRegionShapes(int layerIndex, Map map, AxisY axisY, float projectionX, float projectionY, double minX, double maxX, double minY, double maxY, List<Region> visibleRegions, ref bool reevaluateTooltips, Region region)
		{
			List<ShapeRD> borderShapes = new List<ShapeRD>(200);
			float screenMinX = float.MaxValue;
			float screenMinY = float.MaxValue;
			float screenMaxX = float.MinValue;
			float screenMaxY = float.MinValue;
			MapLayer mapLayer = map.m_aLayers[layerIndex];
			AxisX axisX = map.m_xAxis;
			ViewAspectRatio viewAspectRatio = ViewAspectRatio.Off;
			if (map.MapView != null && map.View.m_zoomPanOptions != null)
			{
				viewAspectRatio = map.View.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
			}
			// Cached border and fill shapes are in screen coordinates. Any of these conditions
			// means they no longer line up with the view, so the region is reprojected instead of
			// shifted.
			bool needsToCalculatePointsFromScratch = m_viewXY.State == View2D.InteractionState.Scrolling || m_viewXY.State == View2D.InteractionState.AnimatingWithSnap || m_viewXY.m_bResizing || this.m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender || region.DrawingRegionShapesPolygonHasToBeRecalculated || region.m_mapItemPolygons_Borders == null || viewAspectRatio == ViewAspectRatio.AutoLatitude || map.m_bIsPartialMap;
			bool shapesCreated = false;
			if (needsToCalculatePointsFromScratch)
			{
				// Native shapes are disposed before the references are dropped. Nulling the
				// out-of-view array also forces the polygon rebuild further down.
				ShapeRD.DisposeExternal(region.drawingRegionShapesPolygons);
				ShapeRD.DisposeExternal(region.drawingRegionShapesBrush);
				ShapeRD.DisposeExternal(region.m_mapItemPolygons_Borders);
				region.drawingRegionShapesPolygons = null;
				region.drawingRegionShapesBrush = null;
				region.m_mapItemPolygons_Borders = null;
				region.drawingRegionShapesPolygonsOutOfView = null;
			}
			FontRD titleFont = null;
			ColorRD titleColor = ColorRD.Black;
			double titleAngle = 0;
			MapItemTitle titleOptions = null;
			bool titleVisible = true;
			if (mapLayer.m_layerType == MapLayer.LayerType.Lake)
			{
				titleOptions = map.m_lakeOptions.m_itemNameTextStyle;
				titleVisible = titleOptions.m_bVisible;
				titleFont = titleOptions.Font;
				titleColor = titleOptions.Color;
				titleAngle = titleOptions.m_dAngle;
			}
			else if (mapLayer.m_layerType == MapLayer.LayerType.Land)
			{
				titleOptions = map.m_landOptions.m_itemNameTextStyle;
				titleVisible = titleOptions.m_bVisible;
				titleFont = titleOptions.Font;
				titleColor = titleOptions.Color;
				titleAngle = titleOptions.m_dAngle;
			}
			else if (mapLayer.m_layerType == MapLayer.LayerType.Other && mapLayer is RegionLayer)
			{
				titleOptions = map.m_otherOptions.m_itemNameTextStyle;
				titleVisible = titleOptions.m_bVisible;
				titleFont = titleOptions.Font;
				titleColor = titleOptions.Color;
				titleAngle = titleOptions.m_dAngle;
			}
			else
			{
				titleVisible = false;
			}
			if (titleVisible)
			{
				PointFloat[] centrePoints = new PointFloat[]
				{
					RenderRoutines.GetRectangleCentre(region.rectFBoundingBox)
				};
				PointFloat titlePoint = m_viewXY.ProjChartCoordinatesToScreenCoordinates(centrePoints, projectionX, projectionY, minX, maxX, map.m_xAxis, axisY)[0];

				MapItemTooltip tooltip = new MapItemTooltip(region, null, region.m_strName, titlePoint, titleFont, titleColor, EngineColor.Empty, EngineColor.Empty, titleAngle, ref region.toolTipMapDimensions);
				// reevaluateTooltips is shared by reference. Once one region sets it, it stays set
				// for the remaining regions of the caller.
				reevaluateTooltips |= region.m_bNeedsReEvaluationAfterPrintViewChanged;
				if (reevaluateTooltips)
				{
					region.m_bNeedsReEvaluationAfterPrintViewChanged = false;
					// Text is measured only when re-evaluation is needed. Otherwise the cached
					// size in toolTipMapDimensions is reused.
					region.toolTipMapDimensions = amxcp.Invoke(tooltip.Text, tooltip.Font);
					tooltip.Bounds = region.toolTipMapDimensions;
				}
				// The box is reset to the origin and then centred on titlePoint. For example, a 40
				// by 10 box at (100, 50) gets its top-left corner at (80, 45).
				region.toolTipMapDimensions.Location = new PointFloat(0f, 0f);
				region.toolTipMapDimensions.Offset(titlePoint.X - (region.toolTipMapDimensions.Width / 2f), titlePoint.Y - (region.toolTipMapDimensions.Height / 2f));

				// These five lists are appended together and must stay index-aligned.
				m_listMapItemNames.Add(tooltip);
				m_listMapItemNameRectangles.Add(region.toolTipMapDimensions);
				m_listMapItemNameRectangleAngles.Add(titleAngle);
				m_listMapItemNameShadows.Add(titleOptions.m_shadow);
				amxfr.Add(layerIndex);
				shapesCreated = true;
			}
			bool lineDrawingEnabled = false;
			LineStyle lineStyle = null;
			GetLineDrawingSettings(map, region, mapLayer, ref lineDrawingEnabled, ref lineStyle);
			RegionLayer regionLayer = mapLayer as RegionLayer;
			region.m_pointsFloatScreenCoords.Clear();
			if (needsToCalculatePointsFromScratch)
			{
				if (lineDrawingEnabled && lineStyle != null)
				{
					int lineCount = region.m_adRegionPoints.Length;
					PointFloat[] linePoints = null;
					// Bounds are reset once per region, not per line, so they accumulate over all
					// lines of the region.
					screenMinX = float.MaxValue;
					screenMinY = float.MaxValue;
					screenMaxX = float.MinValue;
					screenMaxY = float.MinValue;
					for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
					{
						linePoints = region.m_adRegionPoints[lineIndex];
						if (linePoints != null && linePoints.Length >= 2)
						{
							// These are chart-space bounds with Y increasing upward, so top is
							// maxY and bottom is minY.
							float left = (float)minX;
							float top = (float)maxY;
							float right = (float)maxX;
							float bottom = (float)minY;
							PointFloat firstPoint = linePoints[0];
							// If the first point lies inside, the line is accepted at once.
							// Otherwise the segments are tested against the rectangle edges.
							if ((left <= firstPoint.X && firstPoint.X <= right && bottom <= firstPoint.Y && firstPoint.Y <= top) || PolylineIntersectsRect(linePoints, firstPoint, left, top, right, bottom))
							{
								PointFloat[] screenPoints = null;
								if (region.m_mapItemPolygons_Borders == null)
								{
									screenPoints = this.m_viewXY.ProjChartCoordinatesToScreenCoordinates(linePoints, projectionX, projectionY, minX, maxX, map.m_xAxis, axisY);
									screenPoints = this.m_rd.FillOutliersEntirelyOutOfTheScreen(screenPoints);
									int pointCount = screenPoints.Length;
									for (int pointIndex = 0; pointIndex < pointCount; pointIndex++)
									{
										if (screenPoints[pointIndex].X < screenMinX)
										{
											screenMinX = screenPoints[pointIndex].X;
										}
										if (screenPoints[pointIndex].X > screenMaxX)
										{
											screenMaxX = screenPoints[pointIndex].X;
										}
										if (screenPoints[pointIndex].Y < screenMinY)
										{
											screenMinY = screenPoints[pointIndex].Y;
										}
										if (screenPoints[pointIndex].Y > screenMaxY)
										{
											screenMaxY = screenPoints[pointIndex].Y;
										}
									}
								}
								if ((screenMaxX >= this.m_viewXY.m_drawRoundGraphRectInside.Left) && (screenMinX <= this.m_viewXY.m_drawRoundGraphRectInside.Right) && (screenMaxY >= this.m_viewXY.m_drawRoundGraphRectInside.Top) && (screenMinY <= this.m_viewXY.m_drawRoundGraphRectInside.Bottom))
								{
									if (screenPoints != null)
									{
										borderShapes.Add(this.m_rd.CreateShapeRDPolyline(screenPoints, false, (float)lineStyle.m_dWidth, (LinePatternRD)lineStyle.m_enumPattern,
											lineStyle.m_iPatternScale,
											(AntiAliasingRD)lineStyle.m_enumAntiAliasing, lineStyle.Color.ToArgb(), lineStyle.m_enumJointMitering, true, false));
										region.m_pointsFloatScreenCoords.Add(screenPoints);
									}
									shapesCreated = true;
								}
							}
						}
					}
				}
			}
			// borderShapes is never null, so rebuilt borders replace the cache whenever none
			// existed or a rebuild was forced. An empty array is cached too. In the other case the
			// cached screen shapes are moved by the map source offset instead of being
			// reprojected.
			if ((region.m_mapItemPolygons_Borders == null && borderShapes != null) || (needsToCalculatePointsFromScratch && borderShapes != null))
			{
				ShapeRD.DisposeExternal(region.m_mapItemPolygons_Borders);
				region.m_mapItemPolygons_Borders = borderShapes.ToArray();
			}
			else
			{
				// The shift is relative and is applied on every reuse call.
				float offsetX = map.nRegionMapSourceLeft;
				float offsetY = map.nRegionMapSourceTop;
				int borderCount = region.m_mapItemPolygons_Borders.Length;
				for (int borderIndex = 0; borderIndex < borderCount; borderIndex++)
				{
					OffsetShape(region.m_mapItemPolygons_Borders[borderIndex], offsetX, offsetY);
				}
			}
			// The borders may have been reused, but a missing fill cache still forces the polygon
			// rebuild.
			needsToCalculatePointsFromScratch |= (region.drawingRegionShapesPolygons == null) || (region.drawingRegionShapesBrush == null) || (region.drawingRegionShapesPolygonsOutOfView == null);
			// Line layers and Border-only draw style skip the fill polygons.
			if (((regionLayer != null && regionLayer.m_drawStyleRegion != RegionDrawStyle.Border)) && needsToCalculatePointsFromScratch)
			{
				int polygonCount = region.m_aadRegionPoints.Length;
				PointFloat[][] regionPoints = region.m_aadRegionPoints;
				// The border coordinates collected above are discarded. From here the list holds
				// outlines matching the fill polygons.
				region.m_pointsFloatScreenCoords.Clear();

				// Extreme start values let the first visible polygon set the bounds. If none is
				// visible they keep these values.
				region.DrawMinX = int.MaxValue;
				region.DrawMinY = int.MaxValue;
				region.DrawMaxX = int.MinValue;
				region.DrawMaxY = int.MinValue;
				List<ShapeRD> listShapePolygon = new List<ShapeRD>(polygonCount);
				List<bool> listBool = new List<bool>(polygonCount);
				List<RectangleRD> listDimensions = new List<RectangleRD>(polygonCount);
				bool isFullyOutOfView = false;
				for (int i = 0; i < polygonCount; i++)
				{
					PointFloat[] array = regionPoints[i];
					// Fewer than three points cannot form a fill polygon.
					if (array.Length < 3)
						continue;
					float left = (float)minX;
					float top = (float)maxY;
					float right = (float)maxX;
					float bottom = (float)minY;
					PointFloat firstPoint = array[0];
					if (!((left <= firstPoint.X) && (firstPoint.X <= right) &&
						(bottom <= firstPoint.Y) && (firstPoint.Y <= top)))
					{
						if (!PolylineIntersectsRect(array, firstPoint, left, top, right, bottom))
						{
							isFullyOutOfView = true;
							continue;
						}
					}

					screenMinX = float.MaxValue;
					screenMinY = float.MaxValue;
					screenMaxX = float.MinValue;
					screenMaxY = float.MinValue;
					PointFloat[] drawingRegionScreenPoints = m_viewXY.ProjChartCoordinatesToScreenCoordinates(array, projectionX, projectionY, minX, maxX, axisX, axisY);
					int drawingRegionScreenPoints_Length = drawingRegionScreenPoints.Length;
					for (int k = 0; k < drawingRegionScreenPoints_Length; k++)
					{
						float x = drawingRegionScreenPoints[k].X;
						float y = drawingRegionScreenPoints[k].Y;
						if (x < screenMinX)
						{
							screenMinX = x;
						}
						if (x > screenMaxX)
						{
							screenMaxX = x;
						}
						if (y < screenMinY)
						{
							screenMinY = y;
						}
						if (y > screenMaxY)
						{
							screenMaxY = y;
						}
					}

					if (screenMaxX < m_viewXY.m_drawRoundGraphRectInside.Left || m_viewXY.m_drawRoundGraphRectInside.Right < screenMinX ||
						screenMaxY < m_viewXY.m_drawRoundGraphRectInside.Top || m_viewXY.m_drawRoundGraphRectInside.Bottom < screenMinY)
					{
						isFullyOutOfView = true;

						continue;
					}
					// Hole membership uses the source index i. listBool stays aligned with
					// listShapePolygon, not with i.
					bool isHole = region.m_aHoleIndexes != null && region.m_aHoleIndexes.Contains(i);
					listDimensions.Add(new RectangleRD(screenMinX, screenMinY, screenMaxX - screenMinX, screenMaxY - screenMinY));
					if (region.DrawMaxX < screenMaxX)
					{
						// The casts truncate toward zero.
						region.DrawMaxX = (int)screenMaxX;
					}
					if (region.DrawMaxY < screenMaxY)
					{
						region.DrawMaxY = (int)screenMaxY;
					}
					if (screenMinX < region.DrawMinX)
					{
						region.DrawMinX = (int)screenMinX;
					}
					if (screenMinY < region.DrawMinY)
					{
						region.DrawMinY = (int)screenMinY;
					}
					ShapeRD drawingRegionShape = null;
					// Mirroring one axis flips polygon winding and mirroring both restores it,
					// hence the XOR.
					m_rd.CreatePolygonShape(ref drawingRegionShape, drawingRegionScreenPoints, ColorRD.Beige, axisX.m_bReversed ^ axisY.m_bReversed);
					listShapePolygon.Add(drawingRegionShape);
					listBool.Add(isHole);
					// Border outlines are read with the same index as the fill polygons.
					// m_adRegionPoints must therefore have an entry for every index of
					// m_aadRegionPoints.
					PointFloat[] outlineScreenPoints = m_viewXY.ProjChartCoordinatesToScreenCoordinates(region.m_adRegionPoints[i], projectionX, projectionY, minX, maxX, axisX, axisY);
					region.m_pointsFloatScreenCoords.Add(outlineScreenPoints);
				}
				// Any culled polygon is missing from the cached shapes. The flag makes the next
				// call rebuild from scratch so culled parts can appear once they scroll into view.
				region.DrawingRegionShapesPolygonHasToBeRecalculated = isFullyOutOfView;
				if (0 < listShapePolygon.Count)
				{
					shapesCreated = true;
					region.drawingRegionShapesPolygons = listShapePolygon.ToArray();
					region.drawingRegionShapesPolygonsIsPolygonAHole = listBool.ToArray();
					if (region.drawingRegionShapesBrush != null)
						RenderRoutines.DisposeBrush(region.drawingRegionShapesBrush);
					region.drawingRegionShapesBrush = this.m_rd.CreateRegionBrush(listShapePolygon, false, false);
					region.drawingRegionShapesPolygonsOutOfView = listDimensions.ToArray();
				}
				// The region counts as visible if a title was queued, a border line survived or a
				// polygon was built.
				if (shapesCreated)
				{
					visibleRegions.Add(region);
				}
			}
			else
			{
				// Reuse path: cached polygons are shifted by the map source offset and the brush
				// is rebuilt from the shifted shapes. The outline rectangles and draw bounds are
				// shifted by the same offset to stay aligned.
				this.OffsetShapes(region.drawingRegionShapesPolygons, (float)map.nRegionMapSourceLeft, (float)map.nRegionMapSourceTop);
				List<ShapeRD> shapes = new List<ShapeRD>(region.drawingRegionShapesPolygons);
				region.drawingRegionShapesBrush = this.m_rd.CreateRegionBrush(shapes, false, false);
				shapes.Clear();
				if (region.drawingRegionShapesPolygonsOutOfView != null)
				{
					int rectangleCount = region.drawingRegionShapesPolygonsOutOfView.Length;
					for (int i = 0; i < rectangleCount; i++)
						region.drawingRegionShapesPolygonsOutOfView[i].Offset(map.nRegionMapSourceLeft, map.nRegionMapSourceTop);
				}
				region.DrawMaxX += map.nRegionMapSourceLeft;
				region.DrawMaxY += map.nRegionMapSourceTop;
				region.DrawMinX += map.nRegionMapSourceLeft;
				region.DrawMinY += map.nRegionMapSourceTop;
				visibleRegions.Add(region);
			}
		}

		/// <summary>
		/// A null array is ignored. Null entries, or a missing m_rd, are skipped by OffsetShape.
		/// </summary>
		private void OffsetShapes(ShapeRD[] shapes, float left, float top)
		{
			if (shapes == null)
				return;
			int count = shapes.Length;
			for (int i = 0; i < count; i++)
				OffsetShape(shapes[i], left, top);
		}

		private void OffsetShape(ShapeRD shape, float left, float top)
		{
			if (shape == null || m_rd == null)
				return;
			m_rd.OffsetShape(shape, left, top);
		}

		/// <summary>
		/// Lake and Land layers must be RegionLayer, and River and Road must be LineLayer.
		/// Otherwise the casts yield null and dereferencing it throws. lineStyle is set only for
		/// the Options style, so other styles leave it null and the caller draws no lines.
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
			LineLayer lineLayer = mapLayer as LineLayer;
			RegionLayer regionLayer = mapLayer as RegionLayer;
			// Individual style applies after the switch and takes the region's own border style.
			// lineDrawingEnabled keeps the value set by the switch.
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
		/// Works in chart coordinates, where top is greater than bottom. previousPoint is the
		/// caller's first point, so the loop starts at index 1. Arrays with fewer than two points
		/// return false.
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
				// Both endpoints lie beyond the same edge. For example, with left = 0, the segment
				// from (-5, 0) to (-1, 10) cannot cross the rectangle.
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
			return intersects;
		}

		/// <summary>
		/// Copies only colour, anti-aliasing, gradient, pattern, width and pattern scale into a
		/// style with no parent node.
		/// </summary>
		private LineStyle CloneLineStyle(LineStyle lineStyle)
		{
			return new LineStyle((IChartNode)null) {
				Color = lineStyle.Color,
				m_enumAntiAliasing = lineStyle.m_enumAntiAliasing,
				m_enumJointMitering = lineStyle.m_enumJointMitering,
				m_enumPattern = lineStyle.m_enumPattern,
				m_dWidth = lineStyle.m_dWidth,
				m_iPatternScale = lineStyle.m_iPatternScale
			};
		}


		/// <summary>
		/// Each missing prerequisite sets amxfm and returns. MapType.None returns without setting
		/// it.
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
			if (map.m_mapType == MapType.None)
			{
				return;
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				// Layers are created lazily and checked again, since creation may still leave them
				// null.
				CreateMapLayers();
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_xAxis == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_yAxis == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			// A reversed Y axis renders in inverted screen coordinates. The state is reset to
			// Screen at the end so later drawing is unaffected.
			if (map.m_yAxis.m_bReversed == true)
			{
				m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.None);
			}
			else
			{
				m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.Counterclockwise);
			}
			// CombinedLayers draws all layers through the cached back buffer. Otherwise every
			// layer is drawn directly each time.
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
			m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.Counterclockwise);
		}

		/// <summary>
		/// Layers before seriesLayerIndex go to the back buffer. Series are then drawn per X axis,
		/// and the remaining layers and the highlight are drawn on top.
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
			if (map.m_mapType == MapType.None)
			{
				return;
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				CreateMapLayers();
			}
			if (map.m_aLayers == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_xAxis == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			if (map.m_yAxis == null)
			{
				m_bMapDataDirty = true;
				return;
			}
			int seriesLayerIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;
			bool renderLayers = (map.m_mapType != MapType.None) && (map.m_aLayers != null);
			if (renderLayers)
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				if (map.m_yAxis.m_bReversed ^ (map.m_xAxis.m_bReversed))
				{
					m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.None);
				}
				else
				{
					m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.Counterclockwise);
				}
				RenderMapToBackBuffer(map, 0, seriesLayerIndex - 1);
				m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.Counterclockwise);
			}
			if (m_viewXY.m_listXAxes != null)
			{
				var axes = m_viewXY.m_listXAxes;
				foreach (AxisX axis in axes ?? Enumerable.Empty<AxisX>())
				{
					if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						int sweepPart = 1;
						double range = axis.m_dMaximum - axis.m_dMinimum;
						double gap = axis.m_dSweepingGapPercents * range / 100.0;
						// The second sweep part starts once the scroll position passes maximum
						// minus the gap. For example, with range 0 to 100 and a 10% gap, any
						// position above 90 switches to part 2.
						if (axis.m_dScrollPos > (axis.m_dMaximum - gap))
						{
							sweepPart = 2;
						}
						if (sweepPart == 1)
						{
							axis.rectFQuantityOld = m_viewXY.m_drawRoundGraphRectInside;
							m_rd.SetClipRect(axis.rectFQuantityOld);
							RenderIntensity(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, sweepPart, redraw);
							m_rd.SetClipRect(RectangleRD.Empty);
						}
						else
						{
							// Start of the old sweep. For example, with minimum 0, maximum 100,
							// gap 10% and scroll position 105, old data is drawn from value 15 to
							// the right edge. New data ends at 5, which leaves a 10-unit gap.
							double scrollingPos = axis.m_dScrollPos - range + gap;
							axis.rectFQuantityOld.X = MathRoutines.RoundToInt(axis.mtyav(scrollingPos, false, null));
							axis.rectFQuantityOld.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
							axis.rectFQuantityOld.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
							axis.rectFQuantityOld.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - axis.rectFQuantityOld.X;
							if (axis.rectFQuantityOld.Width > 0f)
							{
								m_rd.SetClipRect(axis.rectFQuantityOld);
								RenderIntensity(axis, axis.m_dMinimum, axis.m_dMaximum, 0, scrollingPos, sweepPart, redraw);
								axis.rectFQuantityOld.Y = 0;
								axis.rectFQuantityOld.Height = m_iClientSizeH;
								axis.rectFQuantityOld.Width = m_iClientSizeW - axis.rectFQuantityOld.X;
								m_rd.SetClipRect(RectangleRD.Empty);
							}
							var quantityRectangle = m_viewXY.m_drawRoundGraphRectInside;
							axis.rectFQuantityNew.X = quantityRectangle.X;
							axis.rectFQuantityNew.Y = quantityRectangle.Y;
							axis.rectFQuantityNew.Height = quantityRectangle.Height;
							// Pixel where the new data ends, found by wrapping the scroll position
							// back by one range.
							int newDataEnd = MathRoutines.RoundToInt(axis.mtyav(axis.m_dScrollPos - range, false, null));
							int gapWidth = MathRoutines.RoundToInt((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
							// If the new data plus the pixel gap would run past the right plot
							// edge, the new clip rectangle's start moves right by the overflow so
							// the gap stays visible.
							if ((newDataEnd + gapWidth) > (m_iClientSizeW - m_viewXY.m_iMarginRight))
							{
								axis.rectFQuantityNew.X += newDataEnd + gapWidth - (m_iClientSizeW - m_viewXY.m_iMarginRight);
							}
							// A non-positive width skips drawing the new part.
							axis.rectFQuantityNew.Width = newDataEnd - axis.rectFQuantityNew.X;
							if (axis.rectFQuantityNew.Width > 0f)
							{
								m_rd.SetClipRect(axis.rectFQuantityNew);
								RenderIntensity(axis, axis.m_dMinimum + range, axis.m_dMaximum + range, 1, axis.m_dMinimum + range, sweepPart, redraw);
								axis.rectFQuantityNew.Height = m_iClientSizeH;
								m_rd.SetClipRect(RectangleRD.Empty);
							}
						}
					}
					else
					{
						// Non-sweeping axes render once over the whole quantity rectangle.
						axis.rectFQuantityOld = m_viewXY.m_drawRoundGraphRectInside;
						m_rd.SetClipRect(axis.rectFQuantityOld);
						RenderIntensity(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, 1, redraw);
						m_rd.SetClipRect(RectangleRD.Empty);
					}
				}
			}
			if (renderLayers)
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				if (map.m_yAxis.m_bReversed ^ (map.m_xAxis.m_bReversed))
				{
					m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.None);
				}
				else
				{
					m_rd.SetState<CoordinateSystem>(RenderState.CullMode, CoordinateSystem.Counterclockwise);
				}
				RenderMapLayers(map, seriesLayerIndex, (map.m_aLayers.Length - 1));
				RenderHighlightedArea(map);
			}
		}

		private void RenderMapLayersDirect(Map map)
		{
			if (m_viewXY == null || m_rd == null || !m_rd.IsValidDevice() || map == null)
			{
				return;
			}
			PrepareMapShapes(map);
			RenderMapLayers(map, 0, (map.m_aLayers.Length - 1));
			RenderHighlightedArea(map);
		}

		private void RenderMapToBackBuffer(Map map, int firstLayerIndex, int lastLayerIndex)
		{
			if (map == null)
			{
				return;
			}
			if ((m_iClientSizeW == 0) || (m_iClientSizeH == 0))
			{
				return;
			}
			RectangleRD targetRectangle = new RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Location, m_viewXY.m_drawRoundGraphRectInside.Size);
			// An existing buffer is only redrawn. If drawing it fails, the buffer is disposed and
			// nothing is drawn on this call.
			if ((0 <= map.m_surfaceGeometry))
			{
				if (this.m_rd.DrawMapTexture(map.m_surfaceGeometry, 0, 0, m_iClientSizeW, m_iClientSizeH, ref targetRectangle))
				{
					this.RenderHighlightedArea(map);
					return;
				}
				RenderRoutines.DisposeBackBuffer(this, ref map.m_surfaceGeometry);
				return;
			}
			map.m_surfaceGeometry = this.m_rd.CreateNewRenderTarget(m_iClientSizeW, m_iClientSizeH);
			// The current render target is saved so it can be restored after the layers are drawn
			// into the buffer.
			int previousRenderTarget = this.m_rd.GetRenderTarget();
			this.m_rd.SetRenderTarget(0, ref map.m_surfaceGeometry, false);
			// A transparent clear lets uncovered areas show what lies beneath the buffer.
			this.m_rd.Clear(ColorRD.Transparent, 0f, 0);
			RectangleRD quantityArea = new RectangleRD(m_viewXY.m_drawRoundGraphRect.Location, m_viewXY.m_drawRoundGraphRect.Size);
			// The quantity area is moved by one pixel up and left only while RenderQuantityArea
			// draws. It is restored before it is used as the clip.
			m_viewXY.m_drawRoundGraphRect = new RectangleRD(m_viewXY.m_drawRoundGraphRect.X - 1f, m_viewXY.m_drawRoundGraphRect.Y - 1f, m_viewXY.m_drawRoundGraphRect.Width, m_viewXY.m_drawRoundGraphRect.Height);
			DrawGraphBackground();
			m_viewXY.m_drawRoundGraphRect = quantityArea;
			PrepareMapShapes(map);
			m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRect);
			RenderMapLayers(map, firstLayerIndex, lastLayerIndex);
			// Intensity series are drawn into the buffer only in CombinedLayers mode with index
			// -1.
			if ((map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers && map.m_iRenderIntensitySeriesBeforeLayerIndex == -1))
			{
				RenderIntensitySeries(map);
			}
			// Queued drawing is flushed before switching targets so it lands in the buffer.
			m_rd.EnableAntiAlias(false);
			m_rd.SetRenderTarget(0, ref previousRenderTarget, true);
			if (m_rd.DrawMapTexture(map.m_surfaceGeometry, 0, 0, m_iClientSizeW, m_iClientSizeH, ref targetRectangle))
			{
				RenderHighlightedArea(map);
				return;
			}
			RenderRoutines.DisposeBackBuffer(this, ref map.m_surfaceGeometry);
		}

		private void RenderHighlightedArea(Map map)
		{
			if (map.m_mouseOverMapItem != null)
			{
				m_rd.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				if (map.m_mouseOverMapItem is Region)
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
					this.RenderRegion(map, map.m_mouseOverLayer, false, map.m_bLayerLineVisible, true, map.m_mouseOverMapItem as Region);
					return;
				}
				if (map.m_mouseOverMapItem is Line)
				{
					if (map.m_mouseOverHighLight == Highlight.Blink)
					{
						m_iActiveEffectCount++;
					}
					Line line = map.m_mouseOverMapItem as Line;
					// Line shapes take amwyt's current colour.
					int highlightColor = m_fillBlinkOnMap.Color.ToArgb();
					int shapeCount = line.m_ddDrawData.Length;
					for (int i = 0; i < shapeCount; i++)
					{
						// Each shape is recoloured only for this draw. Its original colour is
						// restored so the cached shape keeps its normal look.
						int originalColor = m_rd.ChangeVerticeColors2D(line.m_ddDrawData[i], highlightColor);
						m_rd.DrawWithDrawData(line.m_ddDrawData[i]);
						m_rd.ChangeVerticeColors2D(line.m_ddDrawData[i], originalColor);
					}
				}
			}
		}

		#endregion
	}
}

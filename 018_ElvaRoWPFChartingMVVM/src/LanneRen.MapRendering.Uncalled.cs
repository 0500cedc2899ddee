// Out of the build: first-commit method bodies of LanneRen.MapRendering.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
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
	public sealed partial class LightningChart
	{
			// CreateRegionShapes (first commit)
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
		// OffsetShapes / OffsetShape (first commit; called only by the first-commit CreateRegionShapes above; ShapeRD and IRenderingEngine.OffsetShape are declared nowhere)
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

}
}

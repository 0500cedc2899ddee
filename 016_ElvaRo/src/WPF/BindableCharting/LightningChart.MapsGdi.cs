/*
 * Renders a map chart through the GDI rendering engine: land, lake, river, road and other layers,
 * city markers and name labels, intensity series placed between map layers, the chart title and
 * auto-placed series titles. DrawMapGeometryWithIntensitySeriesGDI drives the map pass. It checks
 * that the view, renderer, axes and map exist and refreshes the map. It then draws the layers
 * before the intensity-series layer index, the intensity series for each X axis, and the remaining
 * layers. DrawMapToCurrentSurfaceGDI orders layers by priority, hands region items to
 * DrawRegionGDI (which fills polygons through a stencil) and draws line items itself. State shared
 * across these methods includes the m_rdGDI renderer, its clip rectangle, and m_bMapDataDirty,
 * which is set before each map refresh and on early exits.
 */
using ViewBase = ElvaRo.WPF.BindableCharting.Views.ViewBase;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using System.ComponentModel.Design;
using ElvaRo.WPF.BindableCharting.Maps;
using System.Security;
using System.Security.Permissions;
using System.Security.Cryptography;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using Region = ElvaRo.WPF.BindableCharting.Maps.Region;

namespace ElvaRo.WPF.BindableCharting
	{
	#region LightningChart---------------------------------------------------------------------------
	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
		{

		#region Titles-----------------------------------------------------------------

		#region Properties

		/// <summary>
		/// Draws the layers whose positions in the priority order lie between startLayer and
		/// endLayer inclusive; both bounds are sort positions, not indexes into map.m_aLayers. An
		/// empty range such as 0..-1 or 0..-2 draws nothing, which is how callers skip the part
		/// below the intensity series when its layer index is 0 or -1.
		/// </summary>
		private void DrawMapToCurrentSurfaceGDI(Map map, int startLayer, int endLayer)
			{
			if (endLayer < startLayer)
				return;
			if (m_viewXY == null)
				return;
			if (m_viewXY.m_aaDrawMapAreas == null)
				return;

			#region Clip

			// Clips to the inner graph rectangle so map features beyond the axis ranges are cut at
			// the graph border.
			m_rdGDI.SetClipRect(this.m_viewXY.m_drawRoundGraphRectInside);

			#endregion Clip

			#region Order

			int iLayerCount = map.m_aLayers.Length;

			// Sort layers by priority
			List<int> listPriorities = new List<int>(iLayerCount);
			for (int i = 0; i < iLayerCount; i++)
				if (map.m_aLayers[i] != null)
					listPriorities.Add(map.m_aLayers[i].m_iPriority);
			// Next free slot, counting down from the end; after sorting it sits just below the
			// first filled slot, and is -1 when no layer is null.
			int iArrayIndex = iLayerCount - 1;
			int[] aLayersSortedByPriority = new int[iLayerCount];

			// Each pass finds the smallest pending priority and writes the indexes of all layers
			// that have it into slots filled from the end, so the lowest priority lands in the
			// last slot and is drawn last. Example: priorities 5, 2, 5 give slot 2 = layer 1, then
			// slot 1 = layer 0 and slot 0 = layer 2, so drawing slots 0..2 paints layer 2, layer
			// 0, layer 1.
			while (listPriorities.Count > 0)
				{
				int iMinPrio = Int32.MaxValue;
				for (int a = 0; a < listPriorities.Count; a++)
					if (listPriorities[a] < iMinPrio)
						iMinPrio = listPriorities[a];

				// ReSharper disable once UnusedVariable
				List<int> listReducePriorities = new List<int>(listPriorities.Count - 1);
				// Only priorities above the current minimum are collected again below, so each
				// pass shrinks the pending set and the loop ends once every layer has a slot.
				listPriorities.Clear();

				for (int i = 0; i < map.m_aLayers.Length; i++)
					if (map.m_aLayers[i] != null)
						{
						int iLayerPriority = map.m_aLayers[i].m_iPriority;
						if (iLayerPriority == iMinPrio)
							aLayersSortedByPriority[iArrayIndex--] = i;
						else if (iMinPrio < iLayerPriority)
							listPriorities.Add(iLayerPriority);
						}
				}

			#endregion Order
			#region Draw

			for (int iIteratedLayer = startLayer; iIteratedLayer <= endLayer; iIteratedLayer++)
				{
				int iLayer = aLayersSortedByPriority[iIteratedLayer];

				// Slots up to iArrayIndex belong to no layer (a null layer takes no slot).
				if (iArrayIndex < iIteratedLayer && map.m_aLayers[iLayer] != null && map.m_aLayers[iLayer].m_bVisible)
					{
					MapLayer layer = map.m_aLayers[iLayer];

					bool bLayerFillVisible = false;
					bool bLayerLineVisible = false;
					LineStyle layerLineStyle = null;

					// Fill and border visibility and the shared line style come from the map's
					// per-type options; river and road layers get no fill and show lines unless
					// their own draw style is Off.
					switch (layer.m_layerType)
						{
						case MapLayer.LayerType.Lake:
							bLayerFillVisible = map.m_lakeOptions.m_bFillVisible;
							bLayerLineVisible = map.m_lakeOptions.m_bShowLine;
							layerLineStyle = map.m_lakeOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Land:
							bLayerFillVisible = map.m_landOptions.m_bFillVisible;
							bLayerLineVisible = map.m_landOptions.m_bShowLine;
							layerLineStyle = map.m_landOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.River:
							bLayerLineVisible = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
							layerLineStyle = map.m_riverOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Road:
							bLayerLineVisible = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Off;
							layerLineStyle = map.m_roadOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Other:
							bLayerFillVisible = map.m_otherOptions.m_bFillVisible;
							bLayerLineVisible = map.m_otherOptions.m_bShowLine;
							layerLineStyle = map.m_otherOptions.m_lineStyle;
							break;
						}

					// The Individual draw style overrides the options: lines are always shown, and
					// the layer style is left null so each item supplies its own.
					if (layer is RegionLayer)
						if ((layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
							{
							layerLineStyle = null;
							bLayerLineVisible = true;
							}

					if (layer is LineLayer)
						if ((layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
							{
							layerLineStyle = null;
							bLayerLineVisible = true;
							}

					// The type of the layer's first projected item decides whether the whole layer
					// is drawn as regions or as lines.
					MapItem[] aMapItems = m_viewXY.m_aaDrawMapAreas[iLayer];

					if (aMapItems != null && aMapItems.Length > 0 && aMapItems[0] is Region)
						for (int i = aMapItems.Length, j = 0; j < i; j++)
							DrawRegionGDI(map, layer, bLayerFillVisible, bLayerLineVisible, false, aMapItems[j] as Region);
					else // Draw lines
						if (bLayerLineVisible && m_viewXY.m_aaLines != null && m_viewXY.m_aaLines[iLayer] != null)
							{
							Line[] lines = m_viewXY.m_aaLines[iLayer];

							LineLayer lineLayer = layer as LineLayer;

							if (lines != null)
								for (int k = lines.Length, l = 0; l < k; l++)
									{
									Line line = lines[l];

									// Individual lines
									if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
										layerLineStyle = line.m_lineStyle;

									// Without auto adjustment, the layer's width coefficient is
									// the factor applied to every line width.
									float fAdjustedWidth = (float)lineLayer.m_dLineWidthCoeff;

									// Auto adjust line width
									if (lineLayer.m_bAutoAdjustLineWidth)
										{
										// Auto width takes the larger of the X axis span and the Y
										// axis span (maximum minus minimum) and maps it to 18
										// divided by that span, clamped to 0.5..10. Example: spans
										// 360 and 180 give 18/360 = 0.05, raised to 0.5; a span of
										// 4 gives 4.5.
										double dXRange = map.m_yAxis.m_dMaximum;
										double dYRange = map.m_yAxis.m_dMinimum;

										double dRangeMax = map.m_xAxis.m_dMaximum
															 - map.m_xAxis.m_dMinimum;

										if (dRangeMax < dXRange - dYRange)
											dRangeMax = dXRange - dYRange;

										fAdjustedWidth = 18f / (float)dRangeMax;

										if (fAdjustedWidth < 0.5f)
											fAdjustedWidth = 0.5f;
										else if (fAdjustedWidth > 10.0f)
											fAdjustedWidth = 10.0f;


										}

									// The style's width is overwritten for this line and restored
									// afterwards, because the options style is shared by every
									// line of the layer. The width is the line's own width times
									// the factor, or the factor alone when the line's width is 0,
									// capped at 10; width 2 with factor 4.5 gives 9.
									float fTempWidthBackup = (float)layerLineStyle.m_dWidth;
									float fLineWidth = (float)(line.m_lineStyle.m_dWidth * fAdjustedWidth);
									if (fLineWidth == 0)
										fLineWidth = fAdjustedWidth;
									if (fLineWidth > 10f)
										fLineWidth = 10f;
									layerLineStyle.m_dWidth = fLineWidth;

									float top = 0;
									float h = 0;
									// The Y axis segment top and height place the line in the
									// graph segment when values are converted to screen
									// coordinates.
									map.m_yAxis.GetGraphSegmentTopAndHeight(out top, out h);

									// Each point array of a line is converted and drawn as a
									// separate polyline with the same style.
									for (int i = line.m_aaLinePoints.Length, j = 0; j < i; j++)
										{
										PointFloat[] acp = m_viewXY.ValuesToCoordsNonDPI(line.m_aaLinePoints[j], top, h, map.m_xAxis.m_dMinimum, map.m_xAxis.m_dMaximum, map.m_xAxis, map.m_yAxis).ToChartType();

										m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData(acp.ToRenderingType(), false, layerLineStyle, true), true);

										}
									layerLineStyle.m_dWidth = fTempWidthBackup;
									}
							}
					}
				}

			#endregion Draw
			}

		/// <summary>
		/// Fills one region and draws its border. Outer polygons are added to the renderer's
		/// stencil, while holes and the bands around the graph are excluded from it. The region's
		/// bounding rectangle is then filled through the stencil, so only the interior minus the
		/// holes is painted. Regions without projected border coordinates are skipped.
		/// </summary>
		private void DrawRegionGDI(Map map, MapLayer layer, bool bLayerFillVisible, bool bLayerLineVisible, bool enableHighLight, Region region)
			{
			if (region.m_listADrawBorderCoords == null || region.m_listADrawBorderCoords.Count == 0)
				return;

			m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);

			float top = 0;
			float h = 0;
			map.m_yAxis.GetGraphSegmentTopAndHeight(out top, out h);

			if (bLayerFillVisible)
				{
				// A layer-wide fill from the options applies only when the region layer's draw
				// style is Options; otherwise, or for other layer types, the region's own fill is
				// used.
				Fill layerFill = null;

				switch (layer.m_layerType)
					{
					case MapLayer.LayerType.Lake:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
							layerFill = map.m_lakeOptions.m_fill;
						break;
					case MapLayer.LayerType.Land:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
							layerFill = map.m_landOptions.m_fill;
						break;
					case MapLayer.LayerType.Other:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
							layerFill = map.m_otherOptions.m_fill;
						break;
					}

				if (layerFill == null)
					layerFill = region.m_fillArea;

				// Starts from an empty stencil so polygons of a previously drawn region cannot
				// widen this region's fill area.
				m_rdGDI.ClearStencil();

				// Erase the surroundings of the graph

				float left = -m_rectForVectorPrint.Left;
				float top2 = -m_rectForVectorPrint.Top;

				// For printing
				float right = m_iClientSizeW;
				float bottom = m_iClientSizeH;
				
				// With vector-print page settings, the bands reach the paper size, with width and
				// height swapped for landscape; otherwise they start at the graph margins.
				if (m_pageSettingsForVectorPrint != null)
					{
					right = m_pageSettingsForVectorPrint.PaperSize.Width;
					bottom = m_pageSettingsForVectorPrint.PaperSize.Height;

					if (m_pageSettingsForVectorPrint.Landscape)
						{
						// Swap
						float fTemp = right;
						right = bottom;
						bottom = fTemp;
						}
					}
				else
					{
					left = m_viewXY.m_iMarginLeft;
					top2 = m_viewXY.m_iMarginTop;
					}

				// These four rectangles cover the bands between the outer edges and the graph
				// margins; they join the exclusion list so no fill spreads outside the graph area.
				RectangleRD rectTopBackground = new RectangleRD(left, top2, right, -top2 + m_viewXY.m_iMarginTop + 1);
				RectangleRD rectBottomBackground = new RectangleRD(left, m_iClientSizeH - m_viewXY.m_iMarginBottom - 1, right, bottom + top2 - m_viewXY.m_iMarginBottom + 1);
				RectangleRD rectLeftBackground = new RectangleRD(left, top2, -left + m_viewXY.m_iMarginLeft + 1, bottom);
				RectangleRD rectRightBackground = new RectangleRD(m_iClientSizeW - m_viewXY.m_iMarginRight - 1, top2, right + left - m_viewXY.m_iMarginRight + 1, bottom);

				List<DrawDataGdi> ddgListToStencil = new List<DrawDataGdi>();

				ddgListToStencil.Add(m_rdGDI.MakeRectangle(rectTopBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(m_rdGDI.MakeRectangle(rectBottomBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(m_rdGDI.MakeRectangle(rectLeftBackground, 0, ColorRD.White, ColorRD.White, 0));
				ddgListToStencil.Add(m_rdGDI.MakeRectangle(rectRightBackground, 0, ColorRD.White, ColorRD.White, 0));

				// The white fill only serves to build polygon draw data for the stencil and is
				// disposed after the fill.
				Fill fillWhite = new Fill(null);
				fillWhite.m_color = ColorRD.White;
				fillWhite.m_enumStyle = RectFillStyle.ColorOnly;

				int iDrawDataCount = region.m_listADrawBorderCoords.Count;
				DrawDataGdi wireFrameDrawData = null;
				List<DrawDataGdi> forVectorDestinationUse = new List<DrawDataGdi>(iDrawDataCount);

				// m_drawDataAreaIsHole runs parallel to m_listADrawBorderCoords: polygons that are
				// not holes go into the stencil, and holes go into the exclusion list.
				for (int i = 0; i < iDrawDataCount; i++)
					{

					wireFrameDrawData = MakePolygonAreaGDI(region.m_listADrawBorderCoords[i].ToRenderingType(), fillWhite);
					// For SVG output every polygon's draw data is also kept, so the polygons can
					// be drawn directly after the stencil is applied.
					if (m_dcGDI.m_destination == Destination.FileSVG) 
						{
						forVectorDestinationUse.Add(wireFrameDrawData); // Store for later
						}
					if (!region.m_drawDataAreaIsHole[i])
						m_rdGDI.AddDrawDataToStencil(wireFrameDrawData);
					else
						{
						ddgListToStencil.Add(wireFrameDrawData); // Exlucde holes
						}
					}

				// For vector destinations exclude holes from drawing area
				if (m_dcGDI.m_destination == Destination.FileSVG)
					{
					// Apply polygon area to filter
					m_rdGDI.ApplyStencil();
					// Draw polygon area
					System.Drawing.Brush stencilPattern = wireFrameDrawData.m_brush = new SolidBrush(region.m_fillArea.m_color.ToWinFormsColor());
					// In the SVG branch the stored polygons are drawn one by one with a single
					// solid brush in the region's own fill colour, rather than by filling the
					// bounding rectangle.
					foreach (DrawDataGdi ddgExt in forVectorDestinationUse)
						{
						ddgExt.m_brush = stencilPattern;
						m_rdGDI.DrawWithDrawData(ddgExt, true);
						} 
					}
				else
					{	
						
					// Exclude holes
					int iExclude = ddgListToStencil.Count;
					// Removes the margin bands and all hole polygons from the stencil before it is
					// applied.
					for (int i = 0; i < iExclude; i++)
					
					{
						m_rdGDI.ExcludeDrawDataFromStencil(ddgListToStencil[i]);
					}
				

				// Filled area
				m_rdGDI.ApplyStencil();
				// The filter should be applied to this area
				RectangleRD rd = new RectangleRD(region.DrawMinX,
												(float)region.DrawMinY,
												(float)(region.DrawMaxX - region.DrawMinX),
												(float)(region.DrawMaxY - region.DrawMinY));
				// The fill, and the stencil clear after it, happen only when the region's drawn
				// bounds have positive width and height.
				if (rd.Width > 0 && rd.Height > 0)
					{
					DrawRectFillGDI(rd, layerFill, false);

					// Clear
					m_rdGDI.ClearStencil();
					}
				}

				// Restores the graph clip for the border drawing that follows.
				fillWhite.Dispose();
				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				}
			bool bIndividualLineStyle = false;
			LineStyle lineStyle = null;

			GetLayerLineStyle(map, region, layer, ref bIndividualLineStyle, ref lineStyle);

			// Border lines are drawn here only when the layer shows them (GetLayerLineStyle), and only
			// for region layers.
			if (bIndividualLineStyle)
				{
				if (!(layer is RegionLayer))
					return;
				// Each border coordinate array is drawn as its own polyline with the resolved
				// style.
				for (int i = region.m_listADrawBorderCoords.Count, j = 0; j < i; j++)
					m_rdGDI.DrawWithDrawData(
						m_rdGDI.MakeLineDrawData(region.m_listADrawBorderCoords[j].ToRenderingType(), false, lineStyle, true), true);
				}
			}

		/// <summary>
		/// Draws city markers and labels only when the given axis is the map's X axis. When the map
		/// is off or uses a rendering optimization other than None, drawing goes on only if an
		/// intensity-series layer index is set, that is, not -1.
		/// </summary>
		private void DrawMapPointsGDI(AxisX axisX)
			{
			Map map = m_viewXY.m_map;
			if (map.m_mapType == Map.MapType.Off || map.m_drawOptimization != Map.RenderingOptimization.None)
				{
				if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
					return;
				}

			if (map.m_xAxis == axisX)
				DrawMapPointsToCurrentSurfaceGDI(map);
			}

		private void DrawMapPointsToCurrentSurfaceGDI(Map map)
			{
			#region Clip

			m_rdGDI.SetClipRect(this.m_viewXY.m_drawRoundGraphRectInside);

			#endregion Clip
			#region Cities

			// One marker list per population category, indexed in step with
			// m_listCityShapeLocations; when there are no locations, no markers are drawn.
			int iFlags = m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;
			if (m_viewXY.m_map.m_listCityShapeLocations == null)
				iFlags = 0;

			for (int i = 0; i < iFlags; i++)
				{
				DrawDataGdi ddg = m_rdGDI.MakeShapeListDrawData(m_viewXY.m_map.m_listCityShapeLocations[i].ToRenderingType(),
					m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[i].m_pointStyle.ToMarkerSymbolData(),
					PointColoringTarget.Off, null);
				m_rdGDI.DrawWithDrawData(ddg, true);
				}

			#endregion Cities
			#region Overlap

			// m_listMapItemNames, m_listMapItemNameRectangles, m_listMapItemNameRectangleAngles,
			// m_listMapItemNameRectangleLayers and m_listMapItemNameShadows are parallel lists
			// with one entry per label.
			int iLabelCount = m_listMapItemNames.Count;

			// With overlapping off, labels are thinned greedily in list order: a label is kept
			// only if its rotated rectangle meets none already kept, so earlier labels win.
			// Example: if labels 0 and 1 overlap and label 2 meets neither, labels 0 and 2 are
			// drawn. The kept lists are cached on the map and rebuilt only while m_bMapDataDirty
			// is set.
			if (!map.m_bOverlapLabels)
				{
				// Init
				if (m_bMapDataDirty)
					{
					map.m_listNonOverlapping = new List<BatchTextDrawItem>(iLabelCount);
					map.m_listNonOverlappingShadow = new List<BatchTextDrawItem>(iLabelCount * 8);

					List<RectangleRD> listRectsToBeDrawn = new List<RectangleRD>(iLabelCount);
					List<double> listAnglesToBeDrawn = new List<double>(iLabelCount);
					int iCount = 0;

					for (int i = 0; i < iLabelCount; i++)
						{
						BatchTextDrawItem textToDraw = m_listMapItemNames[i];
						RectangleRD rectMeasured = m_listMapItemNameRectangles[i];
						double dAngle = m_listMapItemNameRectangleAngles[i];
						int iLayer = m_listMapItemNameRectangleLayers[i];

						MapLayer layer = map.m_aLayers[iLayer];

						bool bIntersect = false;
						for (int j = 0; j < iCount; j++)
							{
							RectangleRD rt2 = listRectsToBeDrawn[j];
							double dA2 = listAnglesToBeDrawn[j];
							if (MathRoutines.RectangleIntersect(rt2, dA2, rectMeasured, dAngle))
								{
								bIntersect = true;
								break;
								}
							}

						if (!bIntersect)
							{
							map.m_listNonOverlapping.Add(textToDraw);
							listRectsToBeDrawn.Add(rectMeasured);
							listAnglesToBeDrawn.Add(dAngle);
							map.m_listNonOverlappingShadow.AddRange(
								m_listMapItemNameShadows[i].MakeShadowBatchTextDrawItems(textToDraw));
							iCount++;
							}
						}
					}

				// Draw
				if (map.m_listNonOverlappingShadow != null && map.m_listNonOverlappingShadow.Count > 0)
					m_rdGDI.DrawRotatedStringBatch(map.m_listNonOverlappingShadow);
				// The kept label texts are drawn after their shadow batch so they appear over it.
				if (map.m_listNonOverlapping != null)
					m_rdGDI.DrawRotatedStringBatch(map.m_listNonOverlapping);
				}
			else
				{
				// All labels to be drawn - shadows together
				List<BatchTextDrawItem> listAll = new List<BatchTextDrawItem>(iLabelCount * 8);
				// With overlapping allowed, every label's shadows are collected into one batch
				// drawn first, and then all label texts are drawn in one batch.
				for (int i = 0; i < iLabelCount; i++)
					{
					BatchTextDrawItem textToDraw = m_listMapItemNames[i];
					var rectMeasured = m_listMapItemNameRectangles[i];
					int iLayer = m_listMapItemNameRectangleLayers[i];
					var layer = map.m_aLayers[iLayer];

					listAll.AddRange(
						m_listMapItemNameShadows[i].MakeShadowBatchTextDrawItems(textToDraw));
					}

				if (0 < listAll.Count)
					m_rdGDI.DrawRotatedStringBatch(listAll);
				m_rdGDI.DrawRotatedStringBatch(m_listMapItemNames);
				}

			#endregion Overlap
			}

		/// <summary>
		/// Draws the whole map with intensity series placed at
		/// m_iRenderIntensitySeriesBeforeLayerIndex. Each missing prerequisite sets m_bMapDataDirty
		/// and returns, so map data is rebuilt on a later pass; a map of type Off returns without
		/// setting it.
		/// </summary>
		private void DrawMapGeometryWithIntensitySeriesGDI(bool hasOverlappingExcludeRange)
			{
			if (m_viewXY == null)
				{
				m_bMapDataDirty = true;
				return;
				}
			if (m_rdGDI == null || m_rdGDI.m_graphics == null)
				{
				m_bMapDataDirty = true;
				return;
				}
			if (m_viewXY.m_listXAxes == null)
				{
				m_bMapDataDirty = true;
				return;
				}
			if (m_viewXY.m_listYAxes == null)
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
				return;

			bool bJustRefreshed = false;

			// When layers are missing, the map is refreshed once and bJustRefreshed records it, so
			// the refresh below is not repeated.
			if (map.m_aLayers == null)
				{
				m_bMapDataDirty = true;
				bJustRefreshed = true;
				RefreshMap();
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
			// Otherwise the map is refreshed here, so every pass that gets this far starts from
			// freshly rebuilt map data.
			if (!bJustRefreshed)
				{
				m_bMapDataDirty = true;
				RefreshMap();
				}

			// Layer where the intensity grids get rendered

			int iGridRenderLayer = map.m_iRenderIntensitySeriesBeforeLayerIndex;

			bool bRenderMap = map.m_mapType != Map.MapType.Off && map.m_aLayers != null;

			if (bRenderMap)
				{
				// First layers
				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				// Layers in sort positions 0 to index minus 1 are drawn beneath the intensity
				// series.
				DrawMapToCurrentSurfaceGDI(map, 0, iGridRenderLayer - 1);

				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				// The client size and resize fields are saved before RefreshMap runs again against
				// a fresh margins rectangle and graph segment info, and are put back afterwards,
				// so any size change made during the refresh is undone.
				int iClientSizeW = m_iClientSizeW;
				int iClientSizeH = m_iClientSizeH;
				m_iResizeWidth = m_iClientSizeW;
				m_iResizeHeight = m_iClientSizeH;
				m_viewXY.m_drawRoundGraphRect = m_viewXY.GetMarginsRectNonDPI();
				m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
				m_bMapDataDirty = true;
				RefreshMap();

				// Restore the client size after the map refresh
				m_iClientSizeW = iClientSizeW;
				m_iClientSizeH = iClientSizeH;
				m_iResizeWidth = m_iClientSizeW;
				m_iResizeHeight = m_iClientSizeH;
				m_viewXY.m_drawRoundGraphRect = m_viewXY.GetMarginsRectNonDPI();
				m_viewXY.m_drawRoundGsdi = m_viewXY.GetGraphSegmentInfo();
				}

			// Render intensity series

			if (m_viewXY.m_listXAxes != null)
				foreach (AxisX iteAxis in m_viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
					{
					// A sweeping axis draws one or two pages. Step 2 starts once the scroll
					// position passes the maximum minus the gap, where the gap is a percentage of
					// the page width. Example: range 0..100 with a 10 percent gap gives dGap 10,
					// and scroll position 95 exceeds 90, so step 2 applies.
					if (iteAxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
						{
						double dPageWidth = iteAxis.m_dMaximum - iteAxis.m_dMinimum;
						int iStep = 1;
						double dGap = iteAxis.m_dSweepingGapPercents * dPageWidth / 100.0;
						if (iteAxis.m_dScrollPos > iteAxis.m_dMaximum - dGap)
							iStep = 2;

						if (iStep == 1)
							{
							// In step 1 a single page covers the whole inner graph area.
							iteAxis.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;

							m_rdGDI.SetClipRect(iteAxis.m_rectClipSweepPage0);
							DrawIntensitySeriesGDI(iteAxis,
								iteAxis.m_dMinimum, iteAxis.m_dMaximum,
								0, iteAxis.m_dMinimum, iStep, hasOverlappingExcludeRange);
							m_rdGDI.SetClipRect(GDIRectFEmpty);
							}
						else
							{
							// Page 0 shows current values starting at dLowerVal, which is 95 - 100
							// + 10 = 5 in the example, and reaches to the right margin. It is
							// drawn only when its clip has positive width, and after drawing its Y
							// and height are widened to the full client height.
							double dLowerVal = iteAxis.m_dScrollPos - dPageWidth + dGap;
							iteAxis.m_rectClipSweepPage0.X = iteAxis.ValueToCoord(dLowerVal, true).RoundToInt();
							iteAxis.m_rectClipSweepPage0.Y = m_viewXY.m_drawRoundGraphRectInside.Y;
							iteAxis.m_rectClipSweepPage0.Height = m_viewXY.m_drawRoundGraphRectInside.Height;
							iteAxis.m_rectClipSweepPage0.Width = m_iClientSizeW - m_viewXY.m_iMarginRight - iteAxis.m_rectClipSweepPage0.X - 1;

							if (iteAxis.m_rectClipSweepPage0.Width > 0)
								{
								m_rdGDI.SetClipRect(iteAxis.m_rectClipSweepPage0);
								DrawIntensitySeriesGDI(iteAxis,
										iteAxis.m_dMinimum, iteAxis.m_dMaximum,
										0, dLowerVal, iStep, hasOverlappingExcludeRange);

								iteAxis.m_rectClipSweepPage0.Y = 0;
								iteAxis.m_rectClipSweepPage0.Height = m_iClientSizeH;
								iteAxis.m_rectClipSweepPage0.Width = m_iClientSizeW - iteAxis.m_rectClipSweepPage0.X;

								m_rdGDI.SetClipRect(GDIRectFEmpty);
								}

							// Second anim frame						

							RectangleRD rectArea = m_viewXY.m_drawRoundGraphRectInside;

							// Page 1 draws the next sweep, with values shifted by one page width.
							// It runs from the graph's left edge to the coordinate of the scroll
							// position minus the page width. When that edge plus the gap band
							// passes the right margin, the left edge is moved right by the
							// overshoot.
							iteAxis.m_rectClipSweepPage1.X = rectArea.X;
							iteAxis.m_rectClipSweepPage1.Y = rectArea.Y;
							iteAxis.m_rectClipSweepPage1.Height = rectArea.Height;

							int x2 = iteAxis.ValueToCoord(iteAxis.m_dScrollPos - dPageWidth, true).RoundToInt();
							int iBandWidth = ((m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight)
									* iteAxis.m_dSweepingGapPercents / 100.0).RoundToInt();

							if (x2 + iBandWidth > m_iClientSizeW - m_viewXY.m_iMarginRight)
								{
								iteAxis.m_rectClipSweepPage1.X += x2 + iBandWidth - (m_iClientSizeW - m_viewXY.m_iMarginRight);
								}

							iteAxis.m_rectClipSweepPage1.Width = x2 - iteAxis.m_rectClipSweepPage1.X;

							if (iteAxis.m_rectClipSweepPage1.Width > 0)
								{
								m_rdGDI.SetClipRect(iteAxis.m_rectClipSweepPage1);
								DrawIntensitySeriesGDI(iteAxis,
									iteAxis.m_dMinimum + dPageWidth,
									iteAxis.m_dMaximum + dPageWidth,
									1, iteAxis.m_dMinimum + dPageWidth, iStep, hasOverlappingExcludeRange);
								iteAxis.m_rectClipSweepPage1.Height = m_iClientSizeH;
								m_rdGDI.SetClipRect(GDIRectFEmpty);
								}
							}
						}
					else
						{

						// A non-sweeping axis draws its series once, clipped to the inner graph
						// area, with step 1.
						iteAxis.m_rectClipSweepPage0 = m_viewXY.m_drawRoundGraphRectInside;

						m_rdGDI.SetClipRect(iteAxis.m_rectClipSweepPage0);

						DrawIntensitySeriesGDI(iteAxis,
							iteAxis.m_dMinimum, iteAxis.m_dMaximum,
							0, iteAxis.m_dMinimum, 1, hasOverlappingExcludeRange);

						m_rdGDI.SetClipRect(GDIRectFEmpty);
						}
					}

			// Remaining layers
			if (bRenderMap)
				{
				// The map is refreshed again before the remaining layers are drawn, from sort
				// position max(0, index) to the last; with index -1 this covers every layer.
				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				m_bMapDataDirty = true;
				RefreshMap();
				DrawMapToCurrentSurfaceGDI(map, Math.Max(0, iGridRenderLayer), map.m_aLayers.Length - 1);
				}
			}

		/// <summary>
		/// Places series titles automatically and draws them clipped to the graph area, putting the
		/// previous clip back afterwards. An exception from CalculateLocations is swallowed, and
		/// the labels are still drawn.
		/// </summary>
		private void DrawAutoLocatedSeriesTitlesGDI()
			{
			if (m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement
			&& m_viewXY.m_autoLabelLocator.m_listItems.Count > 0)
				{
				try
					{
					m_viewXY.m_autoLabelLocator.CalculateLocations();
					}
				catch (Exception)
					{
					}
				RectangleRD rd = m_rdGDI.GetClipRect();
				m_rdGDI.SetClipRect(m_viewXY.m_drawRoundGraphRectInside);
				m_viewXY.m_autoLabelLocator.DrawLabelsGDI();
				m_rdGDI.SetClipRect(rd);
				}
			}

		/// <summary>
		/// Draws the visible chart title. Its position is computed once by
		/// CalculateTitlePositionGDI and cached in m_titlePosition; a copy is taken and written
		/// back at the end. For this draw the title's measured rectangle is replaced with a
		/// measurement in a font 0.9 times the title font size, and the old rectangle is restored
		/// afterwards.
		/// </summary>
		private void DrawTitleGDI(ViewBase view)
			{
			// Title
			if (m_title != null && m_title.m_bVisible)
				{
				m_rdGDI.SetClipRect(GDIRectFEmpty);

				ChartTitlePosition titlePosition = new ChartTitlePosition();
				if (m_titlePosition == null)
					m_titlePosition = CalculateTitlePositionGDI(view);
				titlePosition.Location = new PointFloat(m_titlePosition.Location.X, m_titlePosition.Location.Y);
				titlePosition.TextHorizAlign = m_titlePosition.TextHorizAlign;
				titlePosition.TextVertAlign = m_titlePosition.TextVertAlign;

				List<BatchTextDrawItem> listShadows = new List<BatchTextDrawItem>();
				SharedFont sfont = new SharedFont(m_title.m_font, m_title.m_font.Size * 0.9f);

				RectangleRD rdMeasured = m_title.m_rectTextMeasured;
				m_title.m_rectTextMeasured = m_measureString(m_title.m_strTitleText, sfont);

				BatchTextDrawItem drawItem = new BatchTextDrawItem(m_title,
					m_title,
					m_title.m_strTitleText,
					m_titlePosition.Location.ToRenderingType(),
					sfont,
					m_title.m_color,
					m_titlePosition.TextHorizAlign.ToRenderingType(),
					m_titlePosition.TextVertAlign.ToRenderingType(),
					m_title.m_dAngle,
					ref m_title.m_rectTextMeasured);
				drawItem.m_rectFTextMeasured = m_measureString(m_title.m_strTitleText, sfont);

				// Border and background

				PointFloat pfItemCenter = CalcCenterPointOfBatchTextDrawItem(drawItem, m_measureString).ToChartType();
				// The background and border rectangle is centred on the text's centre point and
				// rotated about its middle (0.5, 0.5) by the title angle.
				RectangleRD rectMarginArea = new RectangleRD(
					pfItemCenter.X - m_title.m_rectTextMeasured.Width / 2,
					pfItemCenter.Y - m_title.m_rectTextMeasured.Height / 2,
					m_title.m_rectTextMeasured.Width,
					m_title.m_rectTextMeasured.Height);

				DrawRectFillRotatedBorderedGDI(rectMarginArea, (new PointFloat(0.5f, 0.5f)).ToRenderingType(),
					m_title.m_fill, false, RectangleRD.Empty, m_title.m_dAngle,
					m_title.m_border.m_style, (float)m_title.m_border.m_dWidth,
					m_title.m_border.m_color1, m_title.m_border.m_color2);

				// Shadows for texts
				listShadows.AddRange(
					m_title.m_shadow.MakeShadowBatchTextDrawItems(drawItem));

				// The text item is appended after its shadows so the batch draws it over them.
				listShadows.Add(drawItem);

				m_rdGDI.DrawRotatedStringBatch(listShadows);

				m_title.m_rectTextMeasured = rdMeasured;

				m_titlePosition = titlePosition;
				}
			}

		#endregion Properties

		#endregion Titles--------------------------------------------------------------
		}

	#endregion LightningChart
	}

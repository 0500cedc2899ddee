/*
 * Draws the XY view's map and the items layered around it through the GDI renderer.
 * DrawMapGeometryWithIntensitySeriesGDI drives the layer pass: it checks its inputs, calls
 * RefreshMap, draws the map layers that belong below the intensity series, then the series on each
 * X axis, then the remaining layers. DrawMapToCurrentSurfaceGDI sorts layers into priority slots;
 * region items go to DrawRegionGDI, which fills them through a stencil and outlines them, and line
 * items are drawn in place. City markers and labels, auto-placed series titles and the chart title
 * are drawn by their own methods. The renderer's clip rectangle is shared state that these methods
 * reset repeatedly, and rbjed is set to true before RefreshMap and read again when labels are
 * placed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Maps;

namespace ElvaRo.WPF.Charting
{

	public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{

		/// <summary>
		/// Renders the map layers whose position in the drawing order is within the given range.
		/// </summary>
		private void DrawMapToCurrentSurfaceGDI(Map map, int firstLayer, int lastLayer)
		{
			// An empty slot range returns before any work. This happens when
			// DrawMapGeometryWithIntensitySeriesGDI asks for layers 0..-1 because the intensity
			// series goes before the first layer.
			if (lastLayer < firstLayer || m_viewXY == null)
			{
				return;
			}
			if (m_viewXY.m_aaDrawMapAreas == null)
			{
				return;
			}

			//
			// render map regions / lines
			//

			this.m_rdGDI.SetClipRect(this.m_viewXY.rblup);

			int len = map.m_aLayers.Length;

			// Collects the priority of each non-null layer. The list is the set of candidates for
			// the next smallest priority in the selection loop below.
			List<int> priorities = new List<int>(len);
			for (int i = 0; i < len; ++i)
			{
				// assert that this layer is not null..
				if (map.m_aLayers[i] != null)
				{
					priorities.Add(map.m_aLayers[i].m_iPriority);
				}
			}
			//
			int j = len - 1;
			// Null layers get no slot; the entries up to j at the front stay unwritten and are
			// skipped below.
			int[] indexes = new int[len];
			// Each pass finds the smallest remaining priority and puts every layer with that
			// priority into a slot, filling slots from the end of indexes backward. Larger
			// priorities are kept for the next pass. For example, priorities [5, 2, 5] give layer
			// 1 in slot 2 first, then layer 0 in slot 1 and layer 2 in slot 0, so indexes = [2, 0,
			// 1].
			while (0 < priorities.Count)
			{
				int min = int.MaxValue;
				for (int i = 0; i < priorities.Count; ++i)
				{
					if (priorities[i] < min)
					{
						min = priorities[i];
					}
				}
				priorities.Clear();
				for (int i = 0; i < map.m_aLayers.Length; ++i)
				{
					// assert that this layer is not null..
					if (map.m_aLayers[i] != null)
					{
						int current = map.m_aLayers[i].m_iPriority;
						if (current == min)
						{
							indexes[j--] = i;
						}
						else if (min < current)
						{
							priorities.Add(current);
						}
					}
				}
			}

			// Slots are drawn in ascending order, so the layer with the lowest priority lands in
			// the last slot and is painted on top. Among equal priorities, the layer with the
			// higher array index is drawn first.
			for (int i = firstLayer; i <= lastLayer; ++i)
			{
				int fillLayer = indexes[i];

				// assert that this layer is not null..
				if (j < i && map.m_aLayers[fillLayer] != null && map.m_aLayers[fillLayer].m_bVisible)
				{

					MapLayer mapLayer = map.m_aLayers[fillLayer];
					bool fillVisible = false, lineVisible = false;
					LineStyle lineStyle = null;

					// Fill and outline visibility come from the per-type option objects. River and
					// road layers have no fill and show a line whenever their line draw style is
					// non-zero.
					switch (mapLayer.m_layerType)
					{
						case MapLayer.LayerType.Lake:
							fillVisible = map.m_lakeOptions.m_bFillVisible;
							lineVisible = map.m_lakeOptions.m_bShowLine;
							lineStyle = map.m_lakeOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Land:
							fillVisible = map.m_landOptions.m_bFillVisible;
							lineVisible = map.m_landOptions.m_bShowLine;
							lineStyle = map.m_landOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.River:
							lineVisible = (((mapLayer as LineLayer).m_lineDrawStyle) != 0);
							lineStyle = map.m_riverOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Road:
							lineVisible = (((mapLayer as LineLayer).m_lineDrawStyle) != 0);
							lineStyle = map.m_roadOptions.m_lineStyle;
							break;
						case MapLayer.LayerType.Other:
							fillVisible = map.m_otherOptions.m_bFillVisible;
							lineVisible = map.m_otherOptions.m_bShowLine;
							lineStyle = map.m_otherOptions.m_lineStyle;
							break;
					}
					// An Individual line draw style drops the shared option style and forces lines
					// on. Each line then supplies its own style further down.
					if (mapLayer is RegionLayer)
					{
						if ((mapLayer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
						{
							lineStyle = null;
							lineVisible = true;
						}
					}
					else if (mapLayer is LineLayer)
					{
						if ((mapLayer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
						{
							lineStyle = null;
							lineVisible = true;
						}
					}

					MapItem[] layerItems = m_viewXY.m_aaDrawMapAreas[fillLayer];
					// The type of the first item decides how the whole layer is drawn: a Region
					// means polygon fills and outlines, anything else goes to the line-geometry
					// branch.
					if (layerItems != null && 0 < layerItems.Length && layerItems[0] is Region)
					{
						int count = layerItems.Length;
						for (int j2 = 0; j2 < count; ++j2)
						{
							// The lineStyle chosen above is not passed on; DrawRegionGDI looks up
							// its own outline style through GetLayerLineStyle.
							this.DrawRegionGDI(map, mapLayer, fillVisible, lineVisible, false, layerItems[j2] as Region);
						}
					}
					else if (lineVisible && m_viewXY.m_aaLines != null && m_viewXY.m_aaLines[fillLayer] != null)
					{
						//
						// draw line geometry..
						Line[] lines = m_viewXY.m_aaLines[fillLayer];
						LineLayer lineLayer = mapLayer as LineLayer;
						if (lines != null)
						{
							int j3 = lines.Length;
							for (int j4 = 0; j4 < j3; ++j4)
							{
								Line line = lines[j4];
								//
								if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
								{
									lineStyle = line.m_lineStyle;
								}

								// The width multiplier starts from the layer's coefficient. Auto
								// adjustment replaces it with a value based on the zoom level.
								float lineMult = (float)lineLayer.m_dLineWidthCoeff;
								if (lineLayer.m_bAutoAdjustLineWidth)
								{
									// The larger of the two axis spans gives the multiplier 18 /
									// span, clamped to 0.5..10. A 360-wide span gives 0.05, which
									// is clamped to 0.5; a 9-wide span gives 2.
									double xdiff = map.m_axisY.m_dMaximum - map.m_axisY.m_dMinimum;
									double ydiff = map.m_axisX.m_dMaximum - map.m_axisX.m_dMinimum;
									double dist = ydiff;
									if (dist < xdiff)
									{
										dist = xdiff;
									}
									//
									lineMult = 18f / (float)dist;
									if (lineMult < 0.5f)
									{
										lineMult = 0.5f;
									}
									else if (10f < lineMult)
									{
										lineMult = 10f;
									}
								}

								// The style's width is overwritten only while this line is drawn
								// and is restored after the loop over its parts. Shared option
								// styles therefore keep their value. The width is the line's own
								// width times the multiplier, capped at 10: width 2 at 0.5 gives
								// 1, and width 0 falls back to the multiplier itself.
								float orgw = (float)lineStyle.m_dWidth;
								float mw = (float)(line.m_lineStyle.m_dWidth * (double)lineMult);
								mw = (mw == 0f ? lineMult : mw);
								if (10f < mw)
									mw = 10f;
								lineStyle.m_dWidth = mw;
								float top = 0, height = 0;
								map.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
								int j5 = line.rboro.Length;
								for (int k = 0; k < j5; ++k)
								{
									// Each point run of the line is converted from axis values to
									// pixels using the Y axis segment's top and height and the X
									// axis range, then drawn as an open polyline.
									PointFloat[] pointFloats = this.m_viewXY.ValuesToCoordsNonDPI(line.rboro[k].ToChartType(), top,
										height, map.m_axisX.m_dMinimum, map.m_axisX.m_dMaximum, map.m_axisX, map.m_axisY).ToChartType();
									m_rdGDI.DrawWithDrawData(m_rdGDI.MakeLineDrawData(pointFloats.ToRenderingType(), false, lineStyle, true), true);
								}
								lineStyle.m_dWidth = orgw;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Renders a map region's fill and outline.
		/// </summary>
		private void DrawRegionGDI(Map map, MapLayer layer, bool fillVisible, bool lineVisible, bool unused, Region region)
		{
			// A region with no polygons draws neither fill nor outline.
			if (region.rboxs == null || region.rboxs.Count == 0) {
				return;
			}
			this.m_rdGDI.SetClipRect(this.m_viewXY.rblup);
			
			float top = 0, height = 0;
			map.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
			
			//
			// Area painting 
			//
			if (fillVisible)
			{
				ElvaRo.WPF.Charting.Fill fill = null;

				// Lake, land and other layers use the option fill only when the region layer's
				// draw style is Options. Every other case falls back to the region's own fill.
				switch (layer.m_layerType)
				{
					case MapLayer.LayerType.Lake:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
						{
							fill = map.m_lakeOptions.m_fill;
						}
						break;
					case MapLayer.LayerType.Land:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
						{
							fill = map.m_landOptions.m_fill;
						}
						break;
					case MapLayer.LayerType.Other:
						if ((layer as RegionLayer).m_drawStyleRegion == Map.DrawStyle.Options)
						{
							fill = map.m_otherOptions.m_fill;
						}
						break;
				}
				if (fill == null)
				{
					fill = region.m_fillArea;
				}

				// The fill is painted through a stencil built from the region's polygons, so any
				// earlier stencil content is cleared first.
				m_rdGDI.ClearStencil();

				// For vector print output, the offsets and sizes come from the print rectangle and
				// the paper, swapped for landscape. On screen they are the view's left and top
				// margins and the chart size.
				float left = -m_rectForVectorPrint.Left;
				float left2 = -m_rectForVectorPrint.Top;
				float paperWidth = rbixd;
				float paperHeight = rbixc;

				if (this.rbiwt != null)
				{
					paperWidth = this.rbiwt.PaperSize.Width;
					paperHeight = this.rbiwt.PaperSize.Height;
					if (this.rbiwt.Landscape)
					{
						float rw = paperWidth;
						paperWidth = paperHeight;
						paperHeight = rw;
					}
				}
				else
				{
					left = this.m_viewXY.m_iMarginLeft;
					left2 = this.m_viewXY.m_iMarginTop;
				}

				// These four rectangles are the strips above, below, left and right of the graph
				// margins. Excluding them from the stencil stops the fill from reaching outside
				// the plot area.
				RectangleRD top2 = new RectangleRD(left, left2, paperWidth,
					-left2 + this.m_viewXY.m_iMarginTop + 1f);
				RectangleRD top3 = new RectangleRD(left,
					rbixc - this.m_viewXY.m_iMarginBottom - 1, paperWidth, paperHeight + left2 -
					m_viewXY.m_iMarginBottom + 1f);
				RectangleRD top4 = new RectangleRD(left, left2,
					-left + this.m_viewXY.m_iMarginLeft + 1f, paperHeight);
				RectangleRD top5 = new RectangleRD
					(rbixd - this.m_viewXY.m_iMarginRight - 1,
						left2, paperWidth + left -
						this.m_viewXY.m_iMarginRight + 1f, paperHeight);
				List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> list = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>();
				list.Add(this.m_rdGDI.MakeRectangle(top2, 0.0,
					ColorRD.White, ColorRD.White, 0.0));
				list.Add(this.m_rdGDI.MakeRectangle(top3, 0.0,
					ColorRD.White, ColorRD.White, 0.0));
				list.Add(this.m_rdGDI.MakeRectangle(top4, 0.0,
					ColorRD.White, ColorRD.White, 0.0));
				list.Add(this.m_rdGDI.MakeRectangle(top5, 0.0,
					ColorRD.White, ColorRD.White, 0.0));


				// A plain white fill is used only to build polygon shapes for stencil work; the
				// visible fill is applied later.
				Fill fill2 = new Fill(null);
				fill2.m_color = ColorRD.White;
				fill2.m_enumStyle = RectFillStyle.ColorOnly;
				int count = region.rboxs.Count;
				global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi element = null;
				
				List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi> fillSurface = new List<global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi>(count);
				for (int iFill = 0; iFill < count; ++iFill)
				{
					element = this.MakePolygonAreaGDI(region.rboxs[iFill].ToRenderingType(), fill2);
					if (rbjfw.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG)
					{
						fillSurface.Add(element);
					}
					// Polygons whose rboxq flag is false are added to the stencil. Flagged ones
					// join the exclusion list with the margin strips, so they are cut out of the
					// fill.
					if (!region.rboxq[iFill])
					{
						this.m_rdGDI.AddDrawDataToStencil(element);
					}
					else
					{
						list.Add(element);
					}
				}
				// For SVG output, every polygon is drawn directly with a solid brush in the
				// region's own fill color after the stencil is applied. The margin strips and
				// flagged polygons are not excluded on this path.
				if (rbjfw.m_destination == ElvaRo.Common.InternalEnums.Destination.FileSVG)
				{
					this.m_rdGDI.ApplyStencil();
					System.Drawing.Brush gdiBrush = new System.Drawing.SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(region.m_fillArea.m_color));
					foreach (var surface in fillSurface)
					{
						surface.m_brush = gdiBrush;
						m_rdGDI.DrawWithDrawData(surface, true);
					}
				}

				else
				{
					// Otherwise the exclusions are cut from the stencil and the chosen fill is
					// rendered over the region's bounding box. Only the pixels the stencil lets
					// through are painted.
					int j2 = list.Count;
					for (int j3 = 0; j3 < j2; ++j3)
					{
						this.m_rdGDI.ExcludeDrawDataFromStencil(list[j3]);
					}
					this.m_rdGDI.ApplyStencil();
					RectangleRD j4 = new RectangleRD(region.DrawMinX, region.DrawMinY,
						(float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));
					// A zero-width or zero-height bounding box skips the fill, and the stencil is
					// then left uncleared.
					if (0f < j4.Width && 0f < j4.Height)
					{
						this.RenderFill(j4, fill, false);
						m_rdGDI.ClearStencil();
					}
				}
				fill2.Dispose();

				// The clip is set back to the plot rectangle before outlines are drawn.
				m_rdGDI.SetClipRect(m_viewXY.rblup);
			}

			//
			// Line painting 
			//
			bool flag = false;
			LineStyle lineStyle2 = null;
			// GetLayerLineStyle decides whether an outline is drawn and with which style. A false
			// flag ends the method after the fill.
			GetLayerLineStyle(map, region, layer, ref flag, ref lineStyle2);
			if (!flag)
			{
				return;
			}

			// Outlines are drawn only for region layers; line features are drawn in DrawMapToCurrentSurfaceGDI.
			if (!(layer is RegionLayer))
			{
				return;
			}
			int col = region.rboxs.Count;
			// Each polygon is outlined as a separate open polyline with the resolved style.
			for (int i = 0; i < col; ++i)
			{
				PointFloat[] boxes = region.rboxs[i];
				var outline = m_rdGDI.MakeLineDrawData(boxes.ToRenderingType(), false, lineStyle2, true);
					m_rdGDI.DrawWithDrawData(outline, true);
			}
		}


		/// <summary>
		/// Called per X axis. Map points are drawn only when the given axis is the one the map is
		/// bound to, so they are drawn once per frame.
		/// </summary>
		private void DrawMapPointsGDI(AxisX axis)
		{
			Map map = this.m_viewXY.m_map;
			// When the map is off or draw optimization is on, cities are drawn here only if an
			// intensity series layer index is set.
			if (map.m_mapType == Map.MapType.Off || map.m_drawOptimization != Map.RenderingOptimization.None)
			{
				if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
				{
					return;
				}
			}
			if (map.m_axisX == axis)
			{
				this.DrawMapPointsToCurrentSurfaceGDI(map);
			}
		}


		private void DrawMapPointsToCurrentSurfaceGDI(Map map)
		{
			m_rdGDI.SetClipRect(this.m_viewXY.rblup);
			int categoryCount = this.m_viewXY.m_map.m_cityOptions.m_listPopulationCategories.Count;
			// Without the per-category point lists, no city markers are drawn; labels are still
			// handled below.
			if (null == this.m_viewXY.m_map.rbosg)
			{
				categoryCount = 0;
			}
			// Each population category's city points are drawn as one marker batch, using that
			// category's point style.
			for (int category = 0; category < categoryCount; category = category + 1)
			{
				global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi points = m_rdGDI.MakeShapeListDrawData(this.m_viewXY.m_map.rbosg[category].ToArray().ToRenderingType(),
					ElvaRo.Common.InternalExtensions.InternalExtensions.ToMarkerSymbolData(this.m_viewXY.m_map.m_cityOptions.m_listPopulationCategories[category].m_pointStyle),
					PointColoringTarget.Off, null);
				m_rdGDI.DrawWithDrawData(points, true);
			}

			int labelCount = rbjee.Count;

			// With overlapping labels off, the kept labels and their shadows are cached on the map
			// in rbosq and rbosr. They are rebuilt only when rbjed is set and reused unchanged on
			// other calls.
			if (!map.m_bOverlapLabels)
			{
				if (this.rbjed)
				{
					map.rbosq = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(labelCount);
					map.rbosr = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(labelCount * 8);
					List<RectangleRD> list = new List<RectangleRD>(labelCount);
					List<double> list2 = new List<double>(labelCount);
					int index = 0;
					for (int j = 0; j < labelCount; j++)
					{
						global::ElvaRo.RenderingDefinitions.BatchTextDrawItem item = this.rbjee[j];
						RectangleRD item2 = this.rbjef[j];
						double item3 = this.rbjeg[j];
						bool flag = false;

						// Placement is greedy in list order: a label is dropped if it intersects
						// any label already kept. For labels A, B and C where B overlaps A and C
						// overlaps only B, A is kept, B is dropped, and C is kept because it is
						// tested only against A.
						for (int k = 0; k < index; k++)
						{
							RectangleRD placedRect = list[k];
							double placedValue = list2[k];
							if (MathRoutines.RectangleIntersect(placedRect, placedValue, item2, item3))
							{
								flag = true;
								break;
							}
						}

						if (flag)
						{
							continue;
						}

						map.rbosq.Add(item);
						list.Add(item2);
						list2.Add(item3);
						// Shadow items are collected separately so all shadows can be drawn before
						// any label text.
						map.rbosr.AddRange(this.rbjeh[j].MakeShadowBatchTextDrawItems(item));
						index++;
					}
				}

				// Shadows are drawn first so the label text ends up on top of them.
				if (map.rbosr != null)
				{
					if (map.rbosr.Count > 0)
					{
						m_rdGDI.DrawRotatedStringBatch(map.rbosr);
					}
					m_rdGDI.DrawRotatedStringBatch(map.rbosq);
				}
			}
			else
			{
				// With overlapping allowed, every label is drawn, and its shadows are rebuilt on
				// each call with no caching.
				List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shadowLabels =
					new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(labelCount * 8);
				for (int i = 0; i < labelCount; i = i + 1)
				{
					global::ElvaRo.RenderingDefinitions.BatchTextDrawItem label =
						this.rbjee[i];
					shadowLabels.AddRange(this.rbjeh[i].MakeShadowBatchTextDrawItems(label));
				}

				if (0 < shadowLabels.Count)
				{
					m_rdGDI.DrawRotatedStringBatch(shadowLabels);
				}
				m_rdGDI.DrawRotatedStringBatch(this.rbjee);
			}
		}


		/// <summary>
		/// Runs the layer pass: map layers below the intensity series, the series on each X axis,
		/// then the remaining layers. Each early exit caused by missing view, renderer, axes or map
		/// sets rbjed, so cached label placement is rebuilt next time.
		/// </summary>
		private void DrawMapGeometryWithIntensitySeriesGDI(bool renderOption)
		{
			if (this.m_viewXY == null)
			{
				this.rbjed = true;
				return;
			}
			if (this.m_rdGDI == null || this.m_rdGDI.m_graphics == null)
			{
				this.rbjed = true;
				return;
			}
			if (this.m_viewXY.m_listXAxes == null)
			{
				this.rbjed = true;
				return;
			}
			if (this.m_viewXY.m_listYAxes == null)
			{
				this.rbjed = true;
				return;
			}
			Map map = this.m_viewXY.m_map;
			if (map == null)
			{
				this.rbjed = true;
				return;
			}
			// With the map off, the layer pass is skipped entirely.
			if (map.m_mapType == Map.MapType.Off)
			{
				return;
			}
			bool flag = false;
			// If layers are missing, one rebuild through RefreshMap is tried before giving up; flag
			// keeps the rebuild from running a second time further down.
			if (map.m_aLayers == null)
			{
				this.rbjed = true;
				flag = true;
				this.RefreshMap();
			}
			if (map.m_aLayers == null)
			{
				this.rbjed = true;
				return;
			}
			if (map.m_axisX == null)
			{
				this.rbjed = true;
				return;
			}
			if (map.m_axisY == null)
			{
				this.rbjed = true;
				return;
			}
			// When RefreshMap has not already run for missing layers, it runs here, so layout and
			// draw data are rebuilt once before drawing.
			if (!flag)
			{
				this.rbjed = true;
				this.RefreshMap();
			}

			// The index is a slot position in the priority order built by
			// DrawMapToCurrentSurfaceGDI. With index 3, slots 0-2 are drawn before the series and
			// slots 3 onward after it. With -1, nothing is drawn first and every layer is drawn
			// over the series.
			int layerIndex = map.m_iRenderIntensitySeriesBeforeLayerIndex;
			bool mapHasLayers = map.m_mapType != Map.MapType.Off && map.m_aLayers != null;
			if (mapHasLayers)
			{
				m_rdGDI.SetClipRect(this.m_viewXY.rblup);
				this.DrawMapToCurrentSurfaceGDI(map, 0, layerIndex - 1);
				this.m_rdGDI.SetClipRect(this.m_viewXY.rblup);
				int width = rbixd;
				int height = rbixc;
				// RefreshMap may change the size fields, so they are saved, the layout is rebuilt, and
				// then the sizes and graph segment info are recomputed from the saved values.
				this.rbixe = rbixd;
				this.rbixf = rbixc;

				this.m_viewXY.rbluo = m_viewXY.GetMarginsRectangle();
				this.m_viewXY.rblum = m_viewXY.GetGraphSegmentInfo();
				rbjed = true;
				RefreshMap();

				rbixd = width;
				rbixc = height;
				this.rbixe = rbixd;
				this.rbixf = rbixc;

				this.m_viewXY.rbluo = m_viewXY.GetMarginsRectangle();
				this.m_viewXY.rblum = m_viewXY.GetGraphSegmentInfo();
			}

			//
			// Render axis..
			if (this.m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX current in this.m_viewXY.m_listXAxes)
				{
					// A sweeping axis is split into two clipped passes when the scroll position
					// has entered the sweep gap near the maximum.
					if (current.m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						int pass = 1;
						double range = current.m_dMaximum - current.m_dMinimum;
						double gap = current.m_dSweepingGapPercents * range / 100.0;
						// The gap is a percentage of the axis range. With range 0..100 and 10
						// percent, the gap is 10, so a scroll position of 95 is above 90 and
						// selects pass 2.
						if (current.m_dScrollPos > current.m_dMaximum - gap)
						{
							pass = 2;
						}
						if (pass == 1)
						{
							current.m_rectPrimaryRange = this.m_viewXY.rblup;
							m_rdGDI.SetClipRect(current.m_rectPrimaryRange);
							this.DrawIntensitySeriesGDI(current, current.m_dMinimum, current.m_dMaximum, 0, current.m_dMinimum, pass, renderOption);
							this.m_rdGDI.SetClipRect(this.rbjgb);
						}
						else
						{
							// The primary part covers values from scroll - range + gap to the
							// right edge: 95 - 100 + 10 = 5 in the example above.
							double sweepStart = current.m_dScrollPos - range + gap;
							current.m_rectPrimaryRange.X = MathRoutines.RoundToInt(current.ValueToCoord(sweepStart,
								true));
							current.m_rectPrimaryRange.Y = this.m_viewXY.rblup.Y;
							current.m_rectPrimaryRange.Height = this.m_viewXY.rblup.Height;
							current.m_rectPrimaryRange.Width = this.rbixd - this.m_viewXY.m_iMarginRight - current.m_rectPrimaryRange.X - 1f;
							if (current.m_rectPrimaryRange.Width > 0f)
							{
								this.m_rdGDI.SetClipRect(current.m_rectPrimaryRange);
								this.DrawIntensitySeriesGDI(current, current.m_dMinimum, current.m_dMaximum, 0, sweepStart, pass, renderOption);
								// After drawing, the primary rectangle is widened to the full
								// chart height and to the chart's right edge. This wider rectangle
								// is what stays stored on the axis.
								current.m_rectPrimaryRange.Y = 0f;
								current.m_rectPrimaryRange.Height = (float)this.rbixc;
								current.m_rectPrimaryRange.Width = (float)this.rbixd - current.m_rectPrimaryRange.X;
								this.m_rdGDI.SetClipRect(this.rbjgb);
							}

							RectangleRD graphRect = this.m_viewXY.rblup;
							current.m_rectSecondaryRange.X = graphRect.X;
							current.m_rectSecondaryRange.Y = graphRect.Y;
							current.m_rectSecondaryRange.Height = graphRect.Height;
							// The secondary part runs from the graph's left edge to the pixel of
							// scroll - range, and its data is shifted by one full range. If that
							// edge plus the gap width would pass the right margin, the start moves
							// right by the overflow.
							int scrollCoord = MathRoutines.RoundToInt(current.ValueToCoord(current.m_dScrollPos -
								range, true));
							int gapWidth = MathRoutines.RoundToInt((float)(this.rbixd - this.m_viewXY.m_iMarginLeft -
								this.m_viewXY.m_iMarginRight) * current.m_dSweepingGapPercents / 100.0);
							if (scrollCoord + gapWidth > this.rbixd - this.m_viewXY.m_iMarginRight)
							{
								current.m_rectSecondaryRange.X = current.m_rectSecondaryRange.X + ((float)(scrollCoord + gapWidth) - (this.rbixd -
									this.m_viewXY.m_iMarginRight));
							}
							current.m_rectSecondaryRange.Width = scrollCoord - current.m_rectSecondaryRange.X;
							if (current.m_rectSecondaryRange.Width > 0f)
							{
								this.m_rdGDI.SetClipRect(current.m_rectSecondaryRange);
								this.DrawIntensitySeriesGDI(current, current.m_dMinimum + range, current.m_dMaximum + range, 1,
									current.m_dMinimum + range, pass, renderOption);
								current.m_rectSecondaryRange.Height = this.rbixc;
								this.m_rdGDI.SetClipRect(this.rbjgb);
							}
						}
					}
					else
					{
						// Non-sweeping axes draw the series once, over the whole plot rectangle,
						// as pass 1.
						current.m_rectPrimaryRange = this.m_viewXY.rblup;
						m_rdGDI.SetClipRect(current.m_rectPrimaryRange);
						this.DrawIntensitySeriesGDI(current, current.m_dMinimum, current.m_dMaximum, 0, current.m_dMinimum, 1, renderOption);
						this.m_rdGDI.SetClipRect(this.rbjgb);
					}
				}
			}

			if (!mapHasLayers)
			{
				return;
			}
			m_rdGDI.SetClipRect(this.m_viewXY.rblup);
			// RefreshMap runs again before the remaining layers are drawn, from the series index,
			// or from slot 0, through the last slot.
			rbjed = true;
			this.RefreshMap();
			this.DrawMapToCurrentSurfaceGDI(map, Math.Max(0, layerIndex), map.m_aLayers.Length - 1);
		}


		/// <summary>
		/// Auto-placed series titles are drawn only when placement is enabled and there are items
		/// to place.
		/// </summary>
		private void DrawAutoLocatedSeriesTitlesGDI()
		{
			if (this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement && 0 < m_viewXY.m_autoLabelLocator.m_listItems.Count)
			{
				// An exception from the location calculation is swallowed, and the labels are
				// still drawn with whatever locations they hold.
				try
				{
					this.m_viewXY.m_autoLabelLocator.CalculateLocations();
				}
				catch (Exception)
				{
				}
				// The caller's clip is saved and restored, so the labels are clipped to the plot
				// area without changing later drawing.
				RectangleRD currentClip = m_rdGDI.GetClipRect();
				m_rdGDI.SetClipRect(this.m_viewXY.rblup);
				this.m_viewXY.m_autoLabelLocator.DrawLabelsGDI();
				m_rdGDI.SetClipRect(currentClip);
			}
		}


		/// <summary>
		/// Draws the chart title with its background fill, border and shadows. The title's measured
		/// rectangle and rbiyg are restored or cleared afterwards.
		/// </summary>
		private void DrawTitleGDI(Views.ViewBase view)
		{
			if (this.m_title == null || !this.m_title.m_bVisible)
			{
				return;
			}
			m_rdGDI.SetClipRect(this.rbjgb);
			this.rbiyg = this.CalculateTitlePositionGDI(view);
			List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> list = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
			// The stored measurement is kept aside, replaced by a fresh measurement for this draw,
			// and put back at the end.
			RectangleRD top = this.m_title.m_rectTextMeasured;
			this.m_title.m_rectTextMeasured = this.rbjbe(this.m_title.m_strTitleText, this.m_title.m_font);
			global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleText = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem
				(this.m_title, this.m_title, this.m_title.m_strTitleText, this.rbiyg.Location.ToRenderingType(), this.m_title.m_font, this.m_title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)this.rbiyg.TextHorizAlign, (global::ElvaRo.RenderingDefinitions.Alignment)this.rbiyg.TextVertAlign, this.m_title.m_dAngle, ref this.m_title.m_rectTextMeasured);
			titleText.m_rectFTextMeasured = this.m_title.m_rectTextMeasured;
			PointFloat top2 = this.rbjol(titleText, this.rbjbe).ToChartType();
			// The background rectangle has the measured size and is centered on the point rbjol
			// derives from the text item. It is rotated about its center by the title angle.
			RectangleRD top3 = new RectangleRD(top2.X - this.m_title.m_rectTextMeasured.Width / 2f, top2.Y - this.m_title.m_rectTextMeasured.Height / 2f, this.m_title.m_rectTextMeasured.Width, this.m_title.m_rectTextMeasured.Height);
			this.RenderBorderedFill(top3, new PointFloat(0.5f, 0.5f), this.m_title.m_fill, false, RectangleRD.Empty, this.m_title.m_dAngle, this.m_title.m_border.m_style, (float)this.m_title.m_border.m_dWidth, this.m_title.m_border.m_color1, this.m_title.m_border.m_color2);
			// Shadow items go into the batch before the text, so the title is drawn on top of its
			// shadows.
			list.AddRange(this.m_title.m_shadow.MakeShadowBatchTextDrawItems(titleText));
			list.Add(titleText);
			m_rdGDI.DrawRotatedStringBatch(list);
			this.m_title.m_rectTextMeasured = top;
			this.rbiyg = null;
		}
	}
}

/*
 * Builds and draws the map layer of the XY view. PrepareMapRegion turns one map region into
 * screen-space title bitmaps, border line paths and fill paths. It caches them on the Region and,
 * when nothing forces a rebuild, reuses them shifted by the map's data offset, appending each
 * region to be drawn to newItemList. RenderMap and RenderMapWithAxisTicks check the view, axes and
 * map, set the mode chosen from the axis reversals, and render layers either through a cached
 * static bitmap or one by one, the latter split around X-axis tick drawing. Each path ends with
 * RenderMapMouseOver.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Maps;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control. 
	/// <para>
	/// Chart in Windows Forms contains
	/// plotting area (view containing axes and series) or area for 3D volume presentation
	/// and various UI features. LanneRen class contains various methods and
	/// properties to manage graphs and other features in the chart.
	/// </para>
	/// </summary>
	public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		#region Map drawing
		/// <summary>
		/// Prepares one region of layer id for drawing. Cached render data on mapItem is discarded
		/// and rebuilt when any of these holds: the view is being dragged or resized, GDI rendering
		/// is on or triggered, part of the region lay outside the view last time, no border path is
		/// cached, the aspect ratio is AutoLatitude, or the fill bitmap was resized. Otherwise
		/// cached paths are shifted by the map's data offset. hiddentStateChanged is read and
		/// written: once true it forces the title bitmap to be recreated, and the caller sees it
		/// set.
		/// </summary>
		private void PrepareMapRegion(int id, Map map, AxisY axisY, float vertAxisFrom, float vertAxisTo, double viewMinX, double viewMaxX, double viewMinY, double viewMaxY, List<Region> newItemList, ref bool hiddentStateChanged, Region mapItem)
		{
			// Initialize item path
			{
				// Collects the border line paths built in this call; it replaces m_hItemBorderPath
				// below.
				List<global::tcwpc> tmpItemPathList = new List<global::tcwpc>(200);
				// Screen-space bounding box of the sub-path being processed, recomputed for every
				// border and fill ring before its view-area test.
				float pathMinX = float.MaxValue;			// resetted per region
				float pathMinY = float.MaxValue;			// resetted per region
				float pathMaxX = float.MinValue;			// resetted per region
				float pathMaxY = float.MinValue;			// resetted per region

				MapLayer layer = map.m_mapLayers[id];
				var axisX = map.m_axisX;
				ViewAspectRatio ratio = ViewAspectRatio.Off;
				// The aspect-ratio setting is read only when the map has a parent and zoom-pan
				// options; otherwise Off is used, so AutoLatitude cannot force a rebuild.
				if (map.m_parent != null && map.m_background.m_zoomPanOptions != null) ratio = map.m_background.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
				bool rebuildRenderData = m_viewXY.m_dragState == Views.View2D.DragState.View_position || m_viewXY.m_dragState == Views.View2D.DragState.View_positionAndHeight || m_viewXY.m_bResizing || m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender || mapItem.m_bAnyItemWithExtendsOutOfBounds || mapItem.m_hItemBorderPath == null || ratio == ViewAspectRatio.AutoLatitude || map.m_bFillBitmapResized;
                bool addedToNewList = false;
				
				// Clear old path
				if (rebuildRenderData)
				{
                    // Old handles are passed to tcwpc.fdmrp before the fields are cleared, and the
                    // title rectangles are dropped too, so the fill pass below finds null fields
                    // and rebuilds them.
                    global::tcwpc.fdmrp(mapItem.m_hItemFillPath);
                    global::tcwpc.fdmrp(mapItem.m_hItemFillPathRect);
                    global::tcwpc.fdmrp(mapItem.m_hItemBorderPath);
					mapItem.m_hItemFillPath = null;
					mapItem.m_hItemFillPathRect = null;
					mapItem.m_hItemBorderPath = null;
					mapItem.m_hItemTitleRectangles = null;
				}

				// Check Text srawing stuff
				global::tcwut text = null;
				var color = ColorRD.Black;
				double textAngle = 0;
				MapItemTitle mapTextStyle = null;
				bool bTextIsVisible = true;

                // Lake, Land and region layers of type Other take title text, color, angle and
                // visibility from their own option group; every other layer, including line layers
                // of type Other, draws no title.
                if (layer.m_layerType == MapLayer.LayerType.Lake)
				{
					mapTextStyle = map.m_lakeOptions.m_itemNameTextStyle;
					bTextIsVisible = mapTextStyle.m_bVisible;
					text = mapTextStyle.m_title;
					color = mapTextStyle.m_titleColor;
					textAngle = mapTextStyle.m_dAngle;
				}
				else if (layer.m_layerType == MapLayer.LayerType.Land)
				{
					mapTextStyle = map.m_landOptions.m_itemNameTextStyle;
					bTextIsVisible = mapTextStyle.m_bVisible;
					text = mapTextStyle.m_title;
					color = mapTextStyle.m_titleColor;
					textAngle = mapTextStyle.m_dAngle;
				}
				else if (layer.m_layerType == MapLayer.LayerType.Other && layer is RegionLayer)
				{
					mapTextStyle = map.m_otherOptions.m_itemNameTextStyle;
					bTextIsVisible = mapTextStyle.m_bVisible;
					text = mapTextStyle.m_title;
					color = mapTextStyle.m_titleColor;
					textAngle = mapTextStyle.m_dAngle;
				}
				else
				{
					bTextIsVisible = false;
				}

				// Item title text
                if (bTextIsVisible)
                {
                    // The title is centered on the point tcwxo.hqdnf returns for the region's
                    // data, converted to screen coordinates with the same axes and ranges as the
                    // paths.
                    PointFloat[] textPositionArray = new PointFloat[] { global::tcwxo.hqdnf(mapItem.m_data) };
                    PointFloat textCenterPos = m_viewXY.TransformPointsToScreen(textPositionArray, vertAxisFrom, vertAxisTo, viewMinX, viewMaxX, map.m_axisX, axisY)[0];

                    global::tcwui ti = new global::tcwui(mapItem, null, mapItem.m_strName, textCenterPos, text, color, global::tcwsy.ucyji, global::tcwsy.ucyji, textAngle, ref mapItem.m_hItemFillTextDynamicBitmap);
                    // m_bReUseBitmap on the item forces one rebuild even when the caller reported
                    // no change; it is cleared once the new bitmap from oapfv is stored on both
                    // the item and the title object.
                    hiddentStateChanged = hiddentStateChanged || mapItem.m_bReUseBitmap;
                    if (hiddentStateChanged)
                    {
                        mapItem.m_bReUseBitmap = false;
                        mapItem.m_hItemFillTextDynamicBitmap = oapfv(ti.fppvp, ti.fppvr);
                        ti.fppvw = mapItem.m_hItemFillTextDynamicBitmap;
                    }
                    mapItem.m_hItemFillTextDynamicBitmap.Location = new PointFloat(0f, 0f);
                    // The corner passed to jowir centers the bitmap on textCenterPos: a center of
                    // (200, 100) and a 40 by 20 bitmap give (180, 90).
                    mapItem.m_hItemFillTextDynamicBitmap.jowir(textCenterPos.X - mapItem.m_hItemFillTextDynamicBitmap.Width / 2f, textCenterPos.Y - mapItem.m_hItemFillTextDynamicBitmap.Height / 2f);

                    // Add region texture for drawing next...
                    oapiu.Add(ti);
                    // oapiv, oapiw, oapix and oapiy are appended in step with oapiu just above,
                    // one entry per title, so the same index in each list refers to the same
                    // title; adding to one without the others breaks that pairing.
                    oapiv.Add(mapItem.m_hItemFillTextDynamicBitmap);
                    oapiw.Add(textAngle);
                    oapix.Add(mapTextStyle.m_shadow);
                    oapiy.Add(id);

                    // something to render, do this at the end.
                    addedToNewList = true;
                }

				// Border details
				bool renderBorder = false;
                LineStyle borderStyle = null;
                // GetBorderStyle may leave borderStyle null; without a style no border path is
                // built even when renderBorder is true.
                GetBorderStyle(map, mapItem, layer, ref renderBorder, ref borderStyle);
                RegionLayer regionLayer = layer as RegionLayer;

				// Prepare to update ArrayPaths
                mapItem.m_hItemSubPathLines.Clear();
				// m_hItemSubPathLines was just emptied and is refilled here only on a rebuild, so
				// on a cached frame it stays empty unless the fill pass below refills it.
				if (rebuildRenderData)
				{
                    if (renderBorder && borderStyle != null)
					{
						// Border paths
						int count = mapItem.m_dataRaw.Length;
						PointFloat[] arr = null;
						pathMinX = float.MaxValue; pathMinY = float.MaxValue;
						pathMaxX = float.MinValue; pathMaxY = float.MinValue;

						for (int i = 0; i < count; i++)
						{
							arr = mapItem.m_dataRaw[i];
							// Border sub-paths need at least two points; shorter or null entries
							// are skipped.
							if (arr != null && arr.Length >= 2)
							{
								// Visibility check and removal of paths...
								float left = (float)viewMinX, top = (float)viewMaxY, right = (float)viewMaxX, bottom = (float)viewMinY;
								// Visibility is judged in data coordinates, where top is the
								// larger Y, so a point is inside when bottom <= Y <= top; only the
								// first point is tested here and IsPolylineCrossingRectangle
								// checks the rest.
								PointFloat point = arr[0];
								bool bPointWithinroi = (left <= point.X && point.X <= right && bottom <= point.Y && point.Y <= top) ||
														IsPolylineCrossingRectangle(arr, point, left, top, right, bottom);
								if (bPointWithinroi)
								{
									PointFloat[] dataArr2 = null;
									// Create and transform dataset to plotting area
									if (mapItem.m_hItemBorderPath == null)
									{
										dataArr2 = m_viewXY.TransformPointsToScreen(arr, vertAxisFrom, vertAxisTo, viewMinX, viewMaxX, map.m_axisX, axisY);
										dataArr2 = m_rd.mcrnw(dataArr2);

										for (int ii = dataArr2.Length, j = 0; j < ii; j++) // Check min/max for filling region in graphics card
										{
											if (dataArr2[j].X < pathMinX) pathMinX = dataArr2[j].X;
											if (dataArr2[j].X > pathMaxX) pathMaxX = dataArr2[j].X;
											if (dataArr2[j].Y < pathMinY) pathMinY = dataArr2[j].Y;
											if (dataArr2[j].Y > pathMaxY) pathMaxY = dataArr2[j].Y;
										}
									}
									// This second test works in screen coordinates against
									// m_viewArea, where Top is the smaller Y; a sub-path whose box
									// lies wholly beyond any edge is dropped. Example: a box
									// spanning X 900 to 950 against a view area with Right 800 is
									// dropped.
									if (pathMaxX < m_viewXY.m_viewArea.Left || m_viewXY.m_viewArea.Right < pathMinX || pathMaxY < m_viewXY.m_viewArea.Top || m_viewXY.m_viewArea.Bottom < pathMinY)
									{
										// not within bounds
									}
									else
									{
										if (dataArr2 != null)
										{
											// Border style fields are converted to tcwte, tcwtf
											// and the integer from vhurj for mcrmc; the screen
											// points are also kept in m_hItemSubPathLines in the
											// same order as the paths.
											tmpItemPathList.Add(m_rd.mcrmc(dataArr2, false, (float)borderStyle.m_dWidth, (global::tcwte)borderStyle.m_enumPattern, borderStyle.m_iPatternScale, (global::tcwtf)borderStyle.m_enumAntiAliasing, borderStyle.m_colorQuickColor.vhurj(), borderStyle.m_dVerticalOffset, true, false));
											mapItem.m_hItemSubPathLines.Add(dataArr2);
										}
										addedToNewList = true;
									}
								} // if within bounds
							}
						}
					} // render border
				} // rebuildRenderData
				// The previous border array is passed to tcwpc.fdmrp before being replaced by the
				// paths collected in this call, which hold only visible sub-paths and may be
				// empty.
				if (mapItem.m_hItemBorderPath == null && tmpItemPathList != null || (rebuildRenderData && tmpItemPathList != null))
				{
					global::tcwpc.fdmrp(mapItem.m_hItemBorderPath);
					mapItem.m_hItemBorderPath = tmpItemPathList.ToArray();
				}
				else
				{
					// Cached border paths are shifted by the map's data offset instead of being
					// rebuilt; the fill data is shifted by the same amounts further down.
					float xOffset = map.m_iCDataOffsetX;
					float yOffset = map.m_iCDataOffsetY;
					for (int j = mapItem.m_hItemBorderPath.Length, i = 0; i < j; i++)
						OffsetPath(mapItem.m_hItemBorderPath[i], xOffset, yOffset);
				}

				// The fill pass also rebuilds when any cached fill field is missing, even if the
				// border pass did not.
				rebuildRenderData |= mapItem.m_hItemFillPath == null || mapItem.m_hItemFillPathRect == null || mapItem.m_hItemTitleRectangles == null;
				// Only region layers whose style is not Line get fill paths; other layers take the
				// offset branch below.
				if (regionLayer != null && regionLayer.m_drawStyleRegion != RegionLayer.DrawingStyle.Line && rebuildRenderData)
				{
					// Fill paths
					int count2 = mapItem.m_data2.Length;
					PointFloat[][] arrArr2 = mapItem.m_data2;
					// The list is emptied again so that, for region layers, it ends up holding one
					// screen-space outline per visible fill ring instead of the border sub-paths.
					mapItem.m_hItemSubPathLines.Clear();
					// Draw bounds start at the int extremes and grow with every visible ring; if
					// no ring is visible they keep these values.
					mapItem.DrawMinX = int.MaxValue;
					mapItem.DrawMinY = int.MaxValue;
					mapItem.DrawMaxX = int.MinValue;
					mapItem.DrawMaxY = int.MinValue;
					var cpathlist = new List<global::tcwpc>(count2);
					var subholeFlags = new List<bool>(count2);
					var titleBoundaryList = new List<RectangleRD>(count2);
					bool anyObjectsNotWithInLimits = false;

					// Clip paths
					for (int i = 0; i < count2; i++)
					{
						PointFloat[] arr = arrArr2[i];
						// Fill rings need at least three points to enclose an area.
						if (arr.Length >= 3)
						{
							// Bounds check
							float left = (float)viewMinX, top = (float)viewMaxY, right = (float)viewMaxX, bottom = (float)viewMinY;
							PointFloat point = arr[0];
							bool bPointWithinroi = (left <= point.X && point.X <= right && bottom <= point.Y && point.Y <= top) ||
													IsPolylineCrossingRectangle(arr, point, left, top, right, bottom);
							if (!bPointWithinroi)
							{
                                // A ring left out because it lies outside the view sets this flag,
                                // which is stored on the item and forces a rebuild on the next
                                // call.
                                anyObjectsNotWithInLimits = true;
							}
							else
							{
								pathMinX = float.MaxValue;
								pathMinY = float.MaxValue;
								pathMaxX = float.MinValue;
								pathMaxY = float.MinValue;

								// Compute renderArray
								PointFloat[] dataArr2 = m_viewXY.TransformPointsToScreen(arr, vertAxisFrom, vertAxisTo, viewMinX, viewMaxX, axisX, axisY);
								int count = dataArr2.Length;

								for (int j = 0; j < count; j++) // Check min/max for filling region in graphics card
								{
									float x = dataArr2[j].X;
									float y = dataArr2[j].Y;
									if (x < pathMinX) pathMinX = x;
									if (x > pathMaxX) pathMaxX = x;
									if (y < pathMinY) pathMinY = y;
									if (y > pathMaxY) pathMaxY = y;
								}

								if (pathMaxX < m_viewXY.m_viewArea.Left || m_viewXY.m_viewArea.Right < pathMinX || pathMaxY < m_viewXY.m_viewArea.Top || m_viewXY.m_viewArea.Bottom < pathMinY)
								{
                                    anyObjectsNotWithInLimits = true;
								}
								else
								{
									// Subhole index
									bool isModSub = false;
									// The ring is flagged when its index i appears in
									// m_aHoleIndexes; the flag is stored at the same position as
									// its path in cpathlist.
									if (mapItem.m_aHoleIndexes != null)
									{
										for (int k = 0; k < mapItem.m_aHoleIndexes.Length; k++)
										{
											if (mapItem.m_aHoleIndexes[k] == i)
											{
												isModSub = true;
											}
										}
									}

									// The title rectangle is the ring's screen bounding box: min
									// (10, 20) and max (60, 45) give a 50 by 25 rectangle at (10,
									// 20).
									titleBoundaryList.Add(new RectangleRD(pathMinX, pathMinY, pathMaxX - pathMinX, pathMaxY - pathMinY));

									// Float bounds are truncated to int when they widen the item's
									// draw bounds.
									if (mapItem.DrawMaxX < pathMaxX) mapItem.DrawMaxX = (int)pathMaxX;
									if (mapItem.DrawMaxY < pathMaxY) mapItem.DrawMaxY = (int)pathMaxY;
									if (pathMinX < mapItem.DrawMinX) mapItem.DrawMinX = (int)pathMinX;
									if (pathMinY < mapItem.DrawMinY) mapItem.DrawMinY = (int)pathMinY;

									global::tcwpc path1 = null;
									// The last argument is true when exactly one axis is reversed,
									// because one reversal mirrors the ring on screen and reverses
									// its point order while two reversals cancel.
									m_rd.mcrni(ref path1, dataArr2, ColorRD.Beige, axisX.m_bReversed ^ axisY.m_bReversed);
									cpathlist.Add(path1);
									subholeFlags.Add(isModSub);
									// The outline reads m_dataRaw at the same index i as m_data2,
									// so the two arrays must list rings in the same order and
									// m_dataRaw must be at least as long.
									PointFloat[] pfa = m_viewXY.TransformPointsToScreen(mapItem.m_dataRaw[i], vertAxisFrom, vertAxisTo, viewMinX, viewMaxX, axisX, axisY);
									mapItem.m_hItemSubPathLines.Add(pfa);
								}
							} // if within bounds
						} // if array len count
					}

					// Saving this flag makes the next call rebuild again while any ring lies
					// outside the view.
					mapItem.m_bAnyItemWithExtendsOutOfBounds = anyObjectsNotWithInLimits;
                    if (0 < cpathlist.Count)
                    {
                        addedToNewList = true;
                        mapItem.m_hItemFillPath = cpathlist.ToArray();
                        mapItem.m_hItemHoleModify = subholeFlags.ToArray();
                        // The old combined handle is passed to tcwxo.hqdpt before mcrgn builds a
                        // new one from all fill paths.
                        if (mapItem.m_hItemFillPathRect != null) global::tcwxo.hqdpt(mapItem.m_hItemFillPathRect);
                        mapItem.m_hItemFillPathRect = m_rd.mcrgn(cpathlist, false, false);    // Set region and draw
                        mapItem.m_hItemTitleRectangles = titleBoundaryList.ToArray();
                    }

					// With no title, border or fill visible the item is not added, so it is left
					// out of newItemList for this frame.
					if (addedToNewList)
					{
                        newItemList.Add(mapItem);
						return;
					}
				}
				else
				{
					// Cached fill paths, title rectangles and draw bounds are all shifted by the
					// same data offset so they stay aligned with the shifted border paths, and the
					// combined handle is rebuilt from the shifted paths; a DrawMinX of 100 with an
					// offset of -5 becomes 95. The item is added whether or not anything in it is
					// visible.
					OffsetPaths(mapItem.m_hItemFillPath, map.m_iCDataOffsetX, map.m_iCDataOffsetY);
					if (mapItem.m_hItemFillPath != null)
					{
						List<global::tcwpc> tmp = new List<global::tcwpc>(mapItem.m_hItemFillPath);
						if (mapItem.m_hItemFillPathRect != null) global::tcwxo.hqdpt(mapItem.m_hItemFillPathRect);
						mapItem.m_hItemFillPathRect = m_rd.mcrgn(tmp, false, false);    // Set region and draw
						tmp.Clear();
					}

					if (mapItem.m_hItemTitleRectangles != null)
					{
						for (int i = mapItem.m_hItemTitleRectangles.Length, j = 0; j < i; j++)
						{
							mapItem.m_hItemTitleRectangles[j].jowir(map.m_iCDataOffsetX, map.m_iCDataOffsetY);
						}
					}

					mapItem.DrawMaxX += map.m_iCDataOffsetX;
					mapItem.DrawMaxY += map.m_iCDataOffsetY;
					mapItem.DrawMinX += map.m_iCDataOffsetX;
					mapItem.DrawMinY += map.m_iCDataOffsetY;
					newItemList.Add(mapItem); // No change in path, add again.
				}
			}
		}

        private void OffsetPaths(global::tcwpc[] cpaths, float xoffset, float yoffset)
        {
            // A null array is ignored; OffsetPath skips null entries and does nothing when m_rd is
            // null.
            if (cpaths == null) { return; }
            for (int i = cpaths.Length, j = 0; j < i; j++)
                OffsetPath(cpaths[j], xoffset, yoffset);
        }

        private void OffsetPath(global::tcwpc cpath, float xoffset, float yoffset)
        {
            if (cpath == null || m_rd == null) { return; }
            m_rd.mcrnr(cpath, xoffset, yoffset);
        }

        /// <summary>
        /// Sets renderBorder from the layer type and takes borderStyle from the map's option group
        /// when the layer's line style is Options, then lets Individual replace it with the
        /// region's own m_lineStyleBorder. When neither applies, borderStyle keeps the value passed
        /// in, which PrepareMapRegion passes as null. Lake and Land layers are read as RegionLayer,
        /// River and Road as LineLayer.
        /// </summary>
        private static void GetBorderStyle(Map map, Region region, MapLayer layer, ref bool renderBorder, ref LineStyle borderStyle)
        {
			if (layer != null)
			{
				switch (layer.m_layerType)
				{
					case MapLayer.LayerType.Lake:
						renderBorder = map.m_lakeOptions.m_bShowLine;
						if ((layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							borderStyle = map.m_lakeOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Land:
						renderBorder = map.m_landOptions.m_bShowLine;
						if ((layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							borderStyle = map.m_landOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.River:
						// For rivers and roads the border is shown unless the style is
						// Line_from_borderData; no ShowLine option is read.
						renderBorder = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Line_from_borderData;
						if ((layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							borderStyle = map.m_riverOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Road:
						renderBorder = (layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.Line_from_borderData;
						if ((layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							borderStyle = map.m_roadOptions.m_lineStyle;
						}
						break;
					case MapLayer.LayerType.Other:
						renderBorder = map.m_otherOptions.m_bShowLine;
						if ((layer is LineLayer) && (layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							borderStyle = map.m_otherOptions.m_lineStyle;
						}
						else if ((layer is RegionLayer) && (layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Options)
						{
							borderStyle = map.m_otherOptions.m_lineStyle;
						}
						break;
				} // end switch
			}


			var lineLayer = layer as LineLayer;
			var regionLayer = layer as RegionLayer;
			// Individual is checked after the switch, so it wins over any option style; the return
			// after the line case skips the region check.
			if (lineLayer != null && lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
			{
				borderStyle = region.m_lineStyleBorder;
                return;
			}
			if (regionLayer != null && regionLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
			{
				borderStyle = region.m_lineStyleBorder;
			}
        }

        /// <summary>
        /// Returns true when any point after the first lies inside the rectangle or any segment
        /// crosses one of its four edges; prev starts as the point the caller already tested.
        /// Example with left 0, right 10, bottom 0, top 10: the segment (-5, 5) to (15, 5) has no
        /// point inside, is not wholly to one side, and crosses the left edge, so the result is
        /// true.
        /// </summary>
        private static bool IsPolylineCrossingRectangle(PointFloat[] arr, PointFloat prev, float left, float top, float right, float bottom)
        {
            bool rv = false;
            PointFloat topleft = new PointFloat(left, top);
            PointFloat topright = new PointFloat(right, top);
            PointFloat bottomright = new PointFloat(right, bottom);
            PointFloat bottomleft = new PointFloat(left, bottom);
            PointFloat dest = default(PointFloat);
            for (int i = 1; i < arr.Length && !rv; i++)
            {
                PointFloat current = arr[i];
                // within square
                if (left <= current.X && current.X <= right && bottom <= current.Y && current.Y <= top)
                {
                    return true;
                }

                // remove logically zero line: point outside of square ( left&right ) and (top&bottom)
                if (prev.X <= left && current.X <= left) { prev = current; continue; }
                // This and the neighbouring checks skip a segment whose ends both lie on the outer
                // side of the same edge, with no intersection tests; (-5, -5) to (-1, 20) is
                // skipped because both X values are at or left of 0.
                if (right <= prev.X && right <= current.X) { prev = current; continue; }
                if (prev.Y <= bottom && current.Y <= bottom) { prev = current; continue; }
                if (top <= prev.Y && top <= current.Y) { prev = current; continue; }

                // check for segment crossings
                // LEFT
                rv = MathRoutines.CalcTwoLinesIntersection(prev, current, topleft, bottomleft, out dest); if (rv) break;
                // BOTTOM
                rv = MathRoutines.CalcTwoLinesIntersection(prev, current, bottomleft, bottomright, out dest); if (rv) break;
                // RIGHT
                rv = MathRoutines.CalcTwoLinesIntersection(prev, current, topright, bottomright, out dest); if (rv) break;
                // TOP
                rv = MathRoutines.CalcTwoLinesIntersection(prev, current, topleft, topright, out dest); if (rv) break;

                // prev must advance on every path through the loop so each test uses the segment
                // ending at the current point.
                prev = current; // not inside or hitting any line...
            }
            return rv;
        }

        /// <summary>
        /// Returns a parentless LineStyle carrying the six appearance fields of original; any other
        /// field keeps the constructor's default.
        /// </summary>
        private LineStyle CopyLineStyle(LineStyle original)
        {
            return new LineStyle((IChartNode)null) { m_colorQuickColor = original.m_colorQuickColor, m_enumAntiAliasing = original.m_enumAntiAliasing, m_dVerticalOffset = original.m_dVerticalOffset, m_enumPattern = original.m_enumPattern, m_dWidth = original.m_dWidth, m_iPatternScale = original.m_iPatternScale };
        }
		
        /// <summary>
        /// Each failed precondition sets oapit and returns without drawing, except an Off map type,
        /// which returns without setting it. Missing layers get one qbudo call before the check is
        /// repeated.
        /// </summary>
        private void RenderMap()
        {
			if (m_viewXY == null)
			{
                oapit = true;
				return;
			}
			if (m_rd == null || !m_rd.mcrle())
            {
                oapit = true;
				return;
			}

			if (m_viewXY.m_listXAxes == null)
			{
                oapit = true;
				return;				
			}

			if (m_viewXY.m_listYAxes == null)
			{
                oapit = true;
				return;				
			}
			
			Map renderer = m_viewXY.m_map;
			if (renderer == null)
			{
                oapit = true;
				return;				
			}
            if (renderer.m_mapType == Map.MapType.Off)
            {
                return;
            }

            if (renderer.m_mapLayers == null)
			{
                oapit = true;
				qbudo();
			}
			if (renderer.m_mapLayers == null)
			{
                oapit = true;
				return;
			}
			if (renderer.m_axisX == null)
			{
                oapit = true;
				return;
			}
			if (renderer.m_axisY == null)
			{
                oapit = true;
				return;
			}

			// The mode chosen from the X and Y reversal is reset to dpajl at the end, so later drawing
			// starts from the default.
			if (renderer.m_axisY.m_bReversed ^ renderer.m_axisX.m_bReversed)
			{
				m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajj);
			}
			else
			{
                m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajl);
			}

			// CombinedLayers clips to m_recLimits and draws every layer through the cached static
			// bitmap; any other option clips to the view area and draws the layers one by one.
			if (renderer.m_drawOptimization == Map.RenderingOptimization.CombinedLayers)
			{
				m_rd.mcroc(m_viewXY.m_recLimits);
				RenderMapToStaticBitmap(renderer, 0, renderer.m_mapLayers.Length - 1);
			}
			else
			{
				m_rd.mcroc(m_viewXY.m_viewArea);
				RenderMapLayers(renderer);
			}

            m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajl);
		}

		
		/// <summary>
		/// Checks the same preconditions as RenderMap. It then draws the layers below
		/// m_iRenderIntensitySeriesBeforeLayerIndex into the static bitmap, draws the X-axis ticks,
		/// and finally draws the remaining layers and the mouse-over highlight, so the ticks lie
		/// between the two layer groups.
		/// </summary>
		private void RenderMapWithAxisTicks(bool currentVisibilityStatus)
		{
			if (m_viewXY == null)
			{
                oapit = true;
				return;
			}
			
			if (m_rd == null || !m_rd.mcrle())
            {
                oapit = true;
				return;
			}

			if (m_viewXY.m_listXAxes == null)
			{
                oapit = true;
				return;				
			}

			if (m_viewXY.m_listYAxes == null)
			{
                oapit = true;
				return;				
			}
			
			Map renderer = m_viewXY.m_map;
			if (renderer == null)
			{
                oapit = true;
				return;				
			}
            if (renderer.m_mapType == Map.MapType.Off)
            {
                return;
            }

            if (renderer.m_mapLayers == null)
			{
                oapit = true;
				qbudo();
			}
			if (renderer.m_mapLayers == null)
			{
                oapit = true;
				return;
			}
			if (renderer.m_axisX == null)
			{
                oapit = true;
				return;
			}
			if (renderer.m_axisY == null)
			{
                oapit = true;
				return;
			}

            int indxRenderIntensitySeriesBeforeLayer = renderer.m_iRenderIntensitySeriesBeforeLayerIndex;
            bool bRenderSeriesAfterBackground = renderer.m_mapType != Map.MapType.Off &&
                    renderer.m_mapLayers != null;
            if (bRenderSeriesAfterBackground)
            {
                m_rd.mcroc(m_viewXY.m_viewArea);

                if (renderer.m_axisY.m_bReversed ^ renderer.m_axisX.m_bReversed)
                {
                    m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajj);
                }
                else
                {
                    m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajl);
                }

                RenderMapToStaticBitmap(renderer, 0, indxRenderIntensitySeriesBeforeLayer - 1);
                m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajl);
            }

			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX axis in m_viewXY.m_listXAxes)
				{
					// A sweeping axis may need two tick sets: one over the axis range and a second
					// drawn with the range shifted up by one span.
					if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
                        // Configure
                        int numberOfTicks = 1;
                        double spanOfRange = axis.m_dMaximum - axis.m_dMinimum;
                        // The gap is a percentage of the axis span: minimum 0, maximum 100 and 10
                        // percent give a gap of 10, so a scroll position above 90 needs two tick
                        // sets.
                        double gapOfRange = axis.m_dSweepingGapPercents * spanOfRange / 100.0;

                        // Visibility
						if (axis.m_dScrollPos > axis.m_dMaximum - gapOfRange)
						{
							numberOfTicks = 2;
						}

                        // main ticks
						if (numberOfTicks == 1)
						{
							axis.m_recTickScrollArea = m_viewXY.m_viewArea;
							m_rd.mcroc(axis.m_recTickScrollArea);
                            qbufl(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, numberOfTicks, currentVisibilityStatus);
                            m_rd.mcroc(RectangleRD.Empty);
						}
						else
						{							
							// With the example above and a scroll position of 95, scrollPos is 95
							// - 100 + 10 = 5.
							double scrollPos = axis.m_dScrollPos - spanOfRange + gapOfRange;

							axis.m_recTickScrollArea.X = MathRoutines.RoundToInt(axis.ValueToCoordinate(scrollPos, false, null));
							axis.m_recTickScrollArea.Y = m_viewXY.m_viewArea.Y;
							axis.m_recTickScrollArea.Height = m_viewXY.m_viewArea.Height;
							// The first tick area runs from the X coordinate of scrollPos to oapci
							// less the right margin; a width of zero or less skips it.
							axis.m_recTickScrollArea.Width = oapci - m_viewXY.m_iMarginRight - axis.m_recTickScrollArea.X;

							if (axis.m_recTickScrollArea.Width > 0)
							{
								m_rd.mcroc(axis.m_recTickScrollArea);
                                qbufl(axis, axis.m_dMinimum, axis.m_dMaximum, 0, scrollPos, numberOfTicks, currentVisibilityStatus);

								// After drawing, the stored rectangle is widened to start at Y 0
								// with height oapch and to reach oapci, so m_recTickScrollArea no
								// longer equals the clip used for the ticks.
								axis.m_recTickScrollArea.Y = 0;
								axis.m_recTickScrollArea.Height = oapch;
								axis.m_recTickScrollArea.Width = oapci - axis.m_recTickScrollArea.X;
								m_rd.mcroc(RectangleRD.Empty);
							}
							
							// Sweeping functionality
							RectangleRD area = m_viewXY.m_viewArea;
							axis.m_recTickScrollArea2.X = area.X;
							axis.m_recTickScrollArea2.Y = area.Y;
							axis.m_recTickScrollArea2.Height = area.Height;
							int x2 = MathRoutines.RoundToInt(axis.ValueToCoordinate(axis.m_dScrollPos - spanOfRange, false, null));
							// endOfArrea is the gap in pixels: oapci less both margins times the
							// gap percentage, so 800 and 10 percent give 80.
							int endOfArrea = MathRoutines.RoundToInt((oapci - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100);
							// If the gap starting at x2 would pass the right limit, the start of
							// the second area moves right by the overflow: x2 750, gap 80 and a
							// limit of 800 shift it by 30.
							if (x2 + endOfArrea > oapci - m_viewXY.m_iMarginRight)
							{
								axis.m_recTickScrollArea2.X += x2 + endOfArrea - (oapci - m_viewXY.m_iMarginRight);
							}																		
                            axis.m_recTickScrollArea2.Width = x2 - axis.m_recTickScrollArea2.X;

							if (axis.m_recTickScrollArea2.Width > 0)
							{
								m_rd.mcroc(axis.m_recTickScrollArea2);
                                // The second tick set uses the axis range shifted up by one span,
                                // with 1 as the third argument instead of 0.
                                qbufl(axis, axis.m_dMinimum + spanOfRange, axis.m_dMaximum + spanOfRange, 1, axis.m_dMinimum + spanOfRange, numberOfTicks, currentVisibilityStatus);

								// Only the height of the stored second rectangle is widened to
								// oapch afterwards; its X, Y and width stay as used for clipping.
								axis.m_recTickScrollArea2.Height = oapch;
								m_rd.mcroc(RectangleRD.Empty);
							}
						}
					}
					else
					{
						// Other scroll modes draw one tick set over the axis range, clipped to the
						// full view area.
						axis.m_recTickScrollArea = m_viewXY.m_viewArea;
						m_rd.mcroc(axis.m_recTickScrollArea);
                        qbufl(axis, axis.m_dMinimum, axis.m_dMaximum, 0, axis.m_dMinimum, 1, currentVisibilityStatus);
						m_rd.mcroc(RectangleRD.Empty);
					}
				}
			} // listX not null


            if (bRenderSeriesAfterBackground)
            {
                m_rd.mcroc(m_viewXY.m_viewArea);

                if (renderer.m_axisY.m_bReversed ^ renderer.m_axisX.m_bReversed)
                {
                    m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajj);
                }
                else
                {
                    m_rd.mcrom<global::tcwsg>(global::tcwse.ejare, global::tcwsg.dpajl);
                }
                qbueb(renderer, indxRenderIntensitySeriesBeforeLayer, renderer.m_mapLayers.Length - 1);
                RenderMapMouseOver(renderer);
            }
		}

		
		/// <summary>
		/// Draws every layer directly: qbuec runs first, then qbueb over the full layer range, then
		/// the mouse-over highlight.
		/// </summary>
		private void RenderMapLayers(Map map)
		{
			if (m_viewXY == null || m_rd == null || !m_rd.mcrle() || map == null) return;
            qbuec(map);
			qbueb(map, 0, map.m_mapLayers.Length - 1);
            RenderMapMouseOver(map);
		}

        /// <summary>
        /// Renders the given map layers into a cached static bitmap and draws it.
        /// </summary>
        /// <param name="map">Map to render.</param>
        /// <param name="firstIdx">Index of the first layer.</param>
        /// <param name="lastIdx">Index of the last layer.</param>
        private void RenderMapToStaticBitmap(Map map, int firstIdx, int lastIdx)
        {
            if (map == null)
            {
                return;
            }
            // Nothing is drawn when either oapci or oapch is zero.
            if (oapci == 0 || oapch == 0) return;
            RectangleRD bitmapRD = new RectangleRD(m_viewXY.m_viewArea.Location, m_viewXY.m_viewArea.Size);
            // A non-negative m_rdStaticBitmap is a bitmap made earlier and is drawn as it is,
            // without rendering the layers again; if mcrjc reports failure the handle is passed to
            // tcwxo.hqdqd and nothing more is drawn this call.
            if (0 <= map.m_rdStaticBitmap)
            {
                if (m_rd.mcrjc(map.m_rdStaticBitmap, 0, 0, oapci, oapch, ref bitmapRD))
                {
                    // All done
                    RenderMapMouseOver(map);
                    return;
                }
                global::tcwxo.hqdqd(this, ref map.m_rdStaticBitmap);
                return;
            }

            // Without a cached bitmap, one of oapci by oapch is created and made the target, with
            // the previous target saved from mcrke, and cleared to transparent before anything is
            // drawn into it.
            map.m_rdStaticBitmap = m_rd.mcrha(oapci, oapch);
            int originalRD = m_rd.mcrke();
            m_rd.mcroq(0, ref map.m_rdStaticBitmap, false);
            m_rd.mcrgi(ColorRD.Transparent, 0f, 0);

            RectangleRD bkup = new RectangleRD(m_viewXY.m_recLimits.Location, m_viewXY.m_recLimits.Size);
            // Shift the limits by one pixel while rendering
            m_viewXY.m_recLimits = new RectangleRD(m_viewXY.m_recLimits.X - 1, m_viewXY.m_recLimits.Y - 1, m_viewXY.m_recLimits.Width, m_viewXY.m_recLimits.Height);
            qbueg();
            // Restoring bkup right after qbueg keeps the one-pixel shift out of the layer clip set
            // below.
            m_viewXY.m_recLimits = bkup;

            qbuec(map);
            m_rd.mcroc(m_viewXY.m_recLimits);
            qbueb(map, firstIdx, lastIdx);

            // With CombinedLayers and an index of -1, qbuef is also drawn into the bitmap, after
            // the layers.
            if (map.m_drawOptimization == Map.RenderingOptimization.CombinedLayers)
            {
                if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
                {
                    // add intensity series
                    qbuef(map);
                }
            }

            m_rd.mcrjl(false);
            // The saved target is restored before mcrjc draws the bitmap, so the final draw goes
            // to the previous target.
            m_rd.mcroq(0, ref originalRD, true);

            // All done now
            if (m_rd.mcrjc(map.m_rdStaticBitmap, 0, 0, oapci, oapch, ref bitmapRD))
            {
                RenderMapMouseOver(map);
                return;
            }
            global::tcwxo.hqdqd(this, ref map.m_rdStaticBitmap);
        }
		
		#region Mouse over
        /// <summary>
        /// Does nothing when no object is under the mouse. A hovered Region is redrawn through
        /// qbued with the layer paths stored for the hover; with Blink it uses color oapbp and
        /// increments oapcf on each call, with Simple the map's m_colorSimpleHighlight.
        /// </summary>
        private void RenderMapMouseOver(Map map)
		{
			if (map.m_obj_mouseOver != null)
			{
                m_rd.mcroc(m_viewXY.m_viewArea);
				if (map.m_obj_mouseOver is Region)
				{
					// Simple or blink
					if (map.m_mouseOverHighLight == Highlight.Blink)
					{
						oapcb.m_colorQuickColor = oapbp;
						oapcf++;
					}					
					else if (map.m_mouseOverHighLight == Highlight.Simple)
					{
						oapcb.m_colorQuickColor = map.m_colorSimpleHighlight;
					}
                    qbued(map, map.m_obj_mouseOverLayer, false, map.m_obj_mouseOverLayerPaths, true, map.m_obj_mouseOver as Region);
                    return;
				}
				if (map.m_obj_mouseOver is Line)
				{
					// Simple or blink
					if (map.m_mouseOverHighLight == Highlight.Blink)
					{
						oapcf++;
					}
					Line line = map.m_obj_mouseOver as Line;
					// mcrgg is given oapcb's current color for each line item and its result is
					// passed back to it after mcrje, so every item ends with the value it had
					// before the highlight.
					int backupColor = oapcb.m_colorQuickColor.vhurj();
					for (int i = line.m_LinesArrayRD.Length, j = 0; j < i; j++)
					{
						int original = m_rd.mcrgg(line.m_LinesArrayRD[j], backupColor);
						m_rd.mcrje(line.m_LinesArrayRD[j]);
						m_rd.mcrgg(line.m_LinesArrayRD[j], original);
					}
				}
			}
		}
		#endregion
		#endregion 
	}
}

/*
 * Prepares and draws the map layers of the chart's XY view. PrepareMapRegion projects one region's
 * border polylines and fill polygons from axis values to screen coordinates and drops those
 * outside the axis range or the graph rectangle. It caches what it builds on the region and queues
 * the region's name title. When nothing forces a rebuild, it instead shifts the cached objects by
 * the map offsets mublz and mubma. RenderMap and RenderMapWithIntensitySeries check the view,
 * renderer, axes and map, then draw layers either through an offscreen target
 * (RenderCombinedLayers) or directly, and draw the highlighted item last.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using static ElvaRo.WPF.ChartingMVVM.Maps.Map;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Adds the region to regions when its title, border or fill contributes anything, except
		/// that the reuse branch at the end always adds it. updateTitles is passed by reference, so
		/// once set true it is written back to the caller as true. Results live on the region:
		/// mubrt holds the border objects, mubru the fill objects, mubrv the hole flags, mubrw the
		/// combined fill, mubry the fill rectangles, mubrx the screen outlines, and Draw* the fill
		/// bounds.
		/// </summary>
		private void PrepareMapRegion(int layerIndex, ElvaRo.WPF.ChartingMVVM.Maps.Map map, AxisY axisY, float scaleX, float scaleY, double minX, double maxX, double minY, double maxY, List<ElvaRo.WPF.ChartingMVVM.Maps.Region> regions, ref bool updateTitles, ElvaRo.WPF.ChartingMVVM.Maps.Region region)
		{
			// Collects the border line objects built in this call; these become region.mubrt.
			List<global::jjksk> list = new List<global::jjksk>(200);
			float crossXMin = float.MaxValue;
			float crossYMin = float.MaxValue;
			float crossXMax = float.MinValue;
			float crossYMax = float.MinValue;
			ElvaRo.WPF.ChartingMVVM.Maps.MapLayer mapLayer = map.mubla[layerIndex];
			AxisX firstViewXAxis = map.mtywy;
			// The aspect ratio stays Off unless zoom and pan options are present; AutoLatitude is
			// one of the rebuild triggers below.
			ViewAspectRatio viewAspectRatio = ViewAspectRatio.Off;
			if (map.mtucu != null && map.mtxvy.m_zoomPanOptions != null)
			{
				viewAspectRatio = map.mtxvy.m_zoomPanOptions.m_aspectRatio.m_aspectRatio;
			}
			// Rebuild is needed when any of these hold: an mtxmr state of mtxmt or mtxmu,
			// resizing, GDI rendering, a pending GDI trigger, region.mubql (set when a polygon was
			// culled last time), no cached border objects, AutoLatitude, or map.mublj. When none
			// holds, the cached objects are shifted instead of rebuilt.
			bool flag = m_viewXY.mtxmr == ElvaRo.WPF.ChartingMVVM.Views.View2D.ngahh.mtxmt || m_viewXY.mtxmr == ElvaRo.WPF.ChartingMVVM.Views.View2D.ngahh.mtxmu || m_viewXY.m_bResizing || m_renderOptions.m_renderOptionsViewXY.m_bGDIRendering || m_bTriggerGDIRender || region.mubql || region.mubrt == null || viewAspectRatio == ViewAspectRatio.AutoLatitude || map.mublj;
			bool result = false;
			if (flag)
			{
				// Cached objects are handed to jjksk.mtsbk before their references are dropped.
				// The nulls also make the checks at 163 and 178 take their rebuild paths.
				global::jjksk.mtsbk(region.mubru);
				global::jjksk.mtsbk(region.mubrw);
				global::jjksk.mtsbk(region.mubrt);
				region.mubru = null;
				region.mubrw = null;
				region.mubrt = null;
				region.mubry = null;
			}
			global::jjkol fonstStashData = null;
			ColorRD colorRD = ColorRD.Black;
			double angleRotation = 0d;
			MapItemTitle mapItemTitle = null;
			// Only Lake layers, Land layers and Other layers that are RegionLayer get a title,
			// each from its own options' text style. Every other layer type gets none.
			bool flag2 = true;
			if (mapLayer.m_layerType == ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake)
			{
				mapItemTitle = map.m_lakeOptions.m_itemNameTextStyle;
				flag2 = mapItemTitle.m_bVisible;
				fonstStashData = mapItemTitle.mtsaa;
				colorRD = mapItemTitle.mtsnw;
				angleRotation = mapItemTitle.m_dAngle;
			}
			else if (mapLayer.m_layerType == ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land)
			{
				mapItemTitle = map.m_landOptions.m_itemNameTextStyle;
				flag2 = mapItemTitle.m_bVisible;
				fonstStashData = mapItemTitle.mtsaa;
				colorRD = mapItemTitle.mtsnw;
				angleRotation = mapItemTitle.m_dAngle;
			}
			else if (mapLayer.m_layerType == ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other && mapLayer is ElvaRo.WPF.ChartingMVVM.Maps.RegionLayer)
			{
				mapItemTitle = map.m_otherOptions.m_itemNameTextStyle;
				flag2 = mapItemTitle.m_bVisible;
				fonstStashData = mapItemTitle.mtsaa;
				colorRD = mapItemTitle.mtsnw;
				angleRotation = mapItemTitle.m_dAngle;
			}
			else
			{
				flag2 = false;
			}
			if (flag2)
			{
				// The title anchor is region.muasj converted by jjkrh.mtrcw, then projected to
				// screen through the same mtyaw call that the outlines use.
				PointFloat[] points = new PointFloat[1]
				{
				global::jjkrh.mtrcw(region.muasj)
				};
				ElvaRo.RenderingDefinitions.PointFloat pointFloat = m_viewXY.mtyaw(points, scaleX, scaleY, minX, maxX, map.mtywy, axisY)[0];
				global::jjkoa item = new global::jjkoa(region, null, region.m_strName, pointFloat, fonstStashData, colorRD, global::jjkmq.mtsix, global::jjkmq.mtsix, angleRotation, ref region.mtwsz);
				updateTitles = (updateTitles || region.mubel);
				if (updateTitles)
				{
					region.mubel = false;
					// The title box size is recomputed from the text and font only when requested.
					// Otherwise the size previously stored in region.mtwsz is reused.
					region.mtwsz = mtuvd(item.mtsnq, item.mtsaa);
					item.mtsoa = region.mtwsz;
				}
				// Location is zeroed first, so mtsnn is given the anchor minus half the box from
				// the origin, centring the box on the anchor. For example, anchor (100,50) with a
				// 40x10 box gives (80,45).
				region.mtwsz.Location = new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f);
				region.mtwsz.mtsnn(pointFloat.X - region.mtwsz.Width / 2f, pointFloat.Y - region.mtwsz.Height / 2f);
				// These five lists are parallel, so one entry is added to each per title and the
				// same index refers to the same title in all of them.
				mtuyd.Add(item);
				mtuye.Add(region.mtwsz);
				mtuyf.Add(angleRotation);
				mtuyg.Add(mapItemTitle.m_shadow);
				mtuyh.Add(layerIndex);
				result = true;
			}
			bool draw = false;
			LineStyle c = null;
			// draw and c are set only for known layer types and draw styles. If c stays null, no
			// border is built.
			GetRegionLineStyle(map, region, mapLayer, ref draw, ref c);
			RegionLayer regionLayer = mapLayer as RegionLayer;
			// mubrx is refilled with the screen polylines of the borders that are actually drawn.
			region.mubrx.Clear();
			if (flag && draw && c != null)
			{
				int num = region.mubrs.Length;
				PointFloat[] array = null;
				crossXMin = float.MaxValue;
				crossYMin = float.MaxValue;
				crossXMax = float.MinValue;
				crossYMax = float.MinValue;
				for (int j = 0; j < num; j++)
				{
					array = region.mubrs[j];
					// A polyline needs at least two points to form a segment.
					if (array == null || array.Length < 2)
					{
						continue;
					}
					// This is the visible axis range in data units, with maxY as the top edge as
					// PolygonIntersectsRect expects.
					float num3 = (float)minX;
					float num4 = (float)maxY;
					float num5 = (float)maxX;
					float num6 = (float)minY;
					PointFloat pointFloat2 = array[0];
					// The cheap test comes first: if the first point lies inside the range, the
					// edge-by-edge intersection walk is skipped.
					if ((num3 <= pointFloat2.X && pointFloat2.X <= num5 && num6 <= pointFloat2.Y && pointFloat2.Y <= num4) || PolygonIntersectsRect(array, pointFloat2, num3, num4, num5, num6))
					{
						ElvaRo.RenderingDefinitions.PointFloat[] array2 = null;
						if (region.mubrt == null)
						{
							array2 = m_viewXY.mtyaw(array, scaleX, scaleY, minX, maxX, map.mtywy, axisY);
							// The min/max scan below runs on the points returned by m_rd.muebg,
							// not on the raw projection.
							array2 = m_rd.muebg(array2);
							int num7 = array2.Length;
							for (int k = 0; k < num7; k++)
							{
								if (array2[k].X < crossXMin)
								{
									crossXMin = array2[k].X;
								}
								if (array2[k].X > crossXMax)
								{
									crossXMax = array2[k].X;
								}
								if (array2[k].Y < crossYMin)
								{
									crossYMin = array2[k].Y;
								}
								if (array2[k].Y > crossYMax)
								{
									crossYMax = array2[k].Y;
								}
							}
						}
						// The polyline is kept only when its screen bounds overlap the graph
						// rectangle mtxxn on both axes.
						if (!(crossXMax < m_viewXY.mtxxn.Left) && !(m_viewXY.mtxxn.Right < crossXMin) && !(crossYMax < m_viewXY.mtxxn.Top) && !(m_viewXY.mtxxn.Bottom < crossYMin))
						{
							if (array2 != null)
							{
								// The line object takes its width, pattern, pattern scale,
								// anti-aliasing and colour from the resolved line style c.
								list.Add(m_rd.mudwd(array2, false, (float)c.m_dWidth, global::jjkrh.mttmf(c.m_enumPattern), c.m_iPatternScale, (global::jjkmx)c.m_enumAntiAliasing, c.mtsnw.mtssf(), c.mtwja, true, false, false));
								region.mubrx.Add(array2);
							}
							result = true;
						}
					}
				}
			}
			// list is never null here, so the border cache is replaced whenever rebuilding or when
			// none exists. When reusing, each cached border object is instead shifted by the map
			// offsets; for example, offsets (5,-3) move every border 5 right and 3 up in screen
			// units.
			if ((region.mubrt == null && list != null) || (flag && list != null))
			{
				// The previous border array is handed to jjksk.mtsbk before it is overwritten.
				global::jjksk.mtsbk(region.mubrt);
				region.mubrt = list.ToArray();
			}
			else
			{
				float num8 = (float)map.mublz;
				float num9 = (float)map.mubma;
				int num10 = region.mubrt.Length;
				for (int l = 0; l < num10; l++)
				{
					OffsetPolygons(region.mubrt[l], num8, num9);
				}
			}
			// Fill objects are also rebuilt when any of the three fill caches is missing, even if
			// the border path reused its cache.
			flag = (flag || region.mubru == null || region.mubrw == null || region.mubry == null);
			// Fill is built only for region layers with a nonzero fill draw style. Otherwise the
			// cached fill is shifted and re-combined in the else branch.
			if (regionLayer != null && regionLayer.m_drawStyleRegion != 0 && flag)
			{
				// region.mubrs is indexed by the same m as mubrr at 272, so it must have an entry
				// for every fill polygon index.
				int num11 = region.mubrr.Length;
				PointFloat[][] array3 = region.mubrr;
				region.mubrx.Clear();
				// The bounds start at the int extremes so they end as the union of the drawn
				// polygons' screen bounds. If nothing is drawn, they stay at these extremes.
				region.DrawMinX = int.MaxValue;
				region.DrawMinY = int.MaxValue;
				region.DrawMaxX = int.MinValue;
				region.DrawMaxY = int.MinValue;
				List<global::jjksk> list2 = new List<global::jjksk>(num11);
				List<bool> list3 = new List<bool>(num11);
				List<RectangleRD> list4 = new List<RectangleRD>(num11);
				// Records whether any polygon was culled. It is stored in region.mubql, which
				// forces a rebuild next time because a view change could bring the polygon back
				// in.
				bool flag3 = false;
				for (int m = 0; m < num11; m++)
				{
					PointFloat[] array4 = array3[m];
					// A fill polygon needs at least three vertices.
					if (array4.Length < 3)
					{
						continue;
					}
					float num12 = (float)minX;
					float num13 = (float)maxY;
					float num14 = (float)maxX;
					float num15 = (float)minY;
					PointFloat pointFloat3 = array4[0];
					if (!((num12 <= pointFloat3.X) && pointFloat3.X <= num14 && num15 <= pointFloat3.Y && pointFloat3.Y <= num13) && !PolygonIntersectsRect(array4, pointFloat3, num12, num13, num14, num15))
					{
						flag3 = true;
						continue;
					}
					crossXMin = float.MaxValue;
					crossYMin = float.MaxValue;
					crossXMax = float.MinValue;
					crossYMax = float.MinValue;
					ElvaRo.RenderingDefinitions.PointFloat[] array5 = m_viewXY.mtyaw(array4, scaleX, scaleY, minX, maxX, firstViewXAxis, axisY);
					for (int n = 0, num16 = array5.Length; n < num16; n++)
					{
						float x = array5[n].X;
						float y = array5[n].Y;
						if (x < crossXMin)
						{
							crossXMin = x;
						}
						if (x > crossXMax)
						{
							crossXMax = x;
						}
						if (y < crossYMin)
						{
							crossYMin = y;
						}
						if (y > crossYMax)
						{
							crossYMax = y;
						}
					}
					// The polygon is culled when its projected bounds lie fully left, right, above
					// or below the graph rectangle.
					if (crossXMax < m_viewXY.mtxxn.Left || m_viewXY.mtxxn.Right < crossXMin || crossYMax < m_viewXY.mtxxn.Top || m_viewXY.mtxxn.Bottom < crossYMin)
					{
						flag3 = true;
						continue;
					}
					// The polygon is marked as a hole when its index appears in m_aHoleIndexes.
					// This flag is stored parallel to the fill objects in mubrv.
					bool flag4 = false;
					if (region.m_aHoleIndexes != null)
					{
						for (int num17 = 0; num17 < region.m_aHoleIndexes.Length; num17++)
						{
							if (region.m_aHoleIndexes[num17] == m)
							{
								flag4 = true;
							}
						}
					}
					list4.Add(new RectangleRD(crossXMin, crossYMin, crossXMax - crossXMin, crossYMax - crossYMin));
					if (region.DrawMaxX < crossXMax)
					{
						// The casts to int truncate, so a bound of 12.7 is stored as 12.
						region.DrawMaxX = (int)crossXMax;
					}
					if (region.DrawMaxY < crossYMax)
					{
						region.DrawMaxY = (int)crossYMax;
					}
					if (crossXMin < region.DrawMinX)
					{
						region.DrawMinX = (int)crossXMin;
					}
					if (crossYMin < region.DrawMinY)
					{
						region.DrawMinY = (int)crossYMin;
					}
					global::jjksk item2 = null;
					// The last argument is true when exactly one of the two axes is reversed; when
					// both are reversed, the flips cancel.
					m_rd.mtteb(ref item2, array5, ColorRD.Beige, firstViewXAxis.m_bReversed ^ axisY.m_bReversed);
					list2.Add(item2);
					list3.Add(flag4);
					ElvaRo.RenderingDefinitions.PointFloat[] item3 = m_viewXY.mtyaw(region.mubrs[m], scaleX, scaleY, minX, maxX, firstViewXAxis, axisY);
					region.mubrx.Add(item3);
				}
				region.mubql = flag3;
				// When no polygon survives, the fill caches keep their earlier contents, and the
				// region is added only if the title or border step set result.
				if (0 < list2.Count)
				{
					result = true;
					region.mubru = list2.ToArray();
					region.mubrv = list3.ToArray();
					if (region.mubrw != null)
					{
						// The old combined fill is released through jjkrh.mttkg before mtqhv
						// builds a new one from list2.
						global::jjkrh.mttkg(region.mubrw);
					}
					region.mubrw = m_rd.mtqhv(list2, false, false);
					region.mubry = list4.ToArray();
				}
				if (result)
				{
					regions.Add(region);
				}
			}
			else
			{
				// Reuse path: the cached fill objects, rectangles and Draw bounds are all shifted
				// by the same map offsets, and the combined fill is rebuilt from the shifted
				// objects. For example, DrawMinX 120 with mublz 8 becomes 128.
				OffsetPolygons(region.mubru, map.mublz, map.mubma);
				List<global::jjksk> item4 = new List<global::jjksk>(region.mubru);
				if (region.mubrw != null)
				{
					global::jjkrh.mttkg(region.mubrw);
				}
				region.mubrw = m_rd.mtqhv(item4, false, false);
				item4.Clear();
				if (region.mubry != null)
				{
					for (int num18 = region.mubry.Length, num19 = 0; num19 < num18; num19++)
					{
						region.mubry[num19].mtsnn(map.mublz, map.mubma);
					}
				}
				region.DrawMaxX += map.mublz;
				region.DrawMaxY += map.mubma;
				region.DrawMinX += map.mublz;
				region.DrawMinY += map.mubma;
				regions.Add(region);
			}
		}
		
		/// <summary>
		/// A null array is ignored; each element is shifted through the single-object overload.
		/// </summary>
		private void OffsetPolygons(global::jjksk[] polygons, float offsetX, float offsetY)
		{
			if (polygons == null)
			{
				return;
			}
			int num = polygons.Length;
			for (int i = 0; i < num; i++)
			{
				OffsetPolygons(polygons[i], offsetX, offsetY);
			}
		}

		/// <summary>
		/// Does nothing when the object or the renderer is null; otherwise m_rd.mtvpe applies the
		/// shift.
		/// </summary>
		private void OffsetPolygons(global::jjksk polygon, float offsetX, float offsetY)
		{
			if (polygon == null || m_rd == null)
			{
				return;
			}
			m_rd.mtvpe(polygon, offsetX, offsetY);
		}
		
		/// <summary>
		/// drawLine comes from the options' m_bShowLine for Lake, Land and Other layers, and from a
		/// nonzero line draw style for River and Road layers. The style comes from the layer type's
		/// options under DrawStyle.Options. Any line or region layer using DrawStyle.Individual
		/// then takes the region's own m_lineStyleBorder instead. An unmatched layer leaves both
		/// ref values unchanged.
		/// </summary>
		private static void GetRegionLineStyle(ElvaRo.WPF.ChartingMVVM.Maps.Map map, ElvaRo.WPF.ChartingMVVM.Maps.Region region, ElvaRo.WPF.ChartingMVVM.Maps.MapLayer layer, ref bool drawLine, ref LineStyle lineStyle)
		{
			if (layer != null)
			{
				switch (layer.m_layerType)
				{
				case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Lake:
					drawLine = map.m_lakeOptions.m_bShowLine;
					if ((layer as RegionLayer).m_lineDrawStyle == DrawStyle.Options)
					{
						lineStyle = map.m_lakeOptions.m_lineStyle;
					}
					break;
				case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Land:
					drawLine = map.m_landOptions.m_bShowLine;
					if ((layer as RegionLayer).m_lineDrawStyle == DrawStyle.Options)
					{
						lineStyle = map.m_landOptions.m_lineStyle;
					}
					break;
				case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.River:
					drawLine = ((layer as LineLayer).m_lineDrawStyle != 0);
					if ((layer as LineLayer).m_lineDrawStyle == DrawStyle.Options)
					{
						lineStyle = map.m_riverOptions.m_lineStyle;
					}
					break;
				case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Road:
					drawLine = ((layer as LineLayer).m_lineDrawStyle != 0);
					if ((layer as LineLayer).m_lineDrawStyle == DrawStyle.Options)
					{
						lineStyle = map.m_roadOptions.m_lineStyle;
					}
					break;
				case ElvaRo.WPF.ChartingMVVM.Maps.MapLayer.LayerType.Other:
					drawLine = map.m_otherOptions.m_bShowLine;
					if (layer is LineLayer && (layer as LineLayer).m_lineDrawStyle == DrawStyle.Options)
					{
						lineStyle = map.m_otherOptions.m_lineStyle;
					}
					else if (layer is RegionLayer && (layer as RegionLayer).m_lineDrawStyle == DrawStyle.Options)
					{
						lineStyle = map.m_otherOptions.m_lineStyle;
					}
					break;
				}
			}
			LineLayer lineLayer = layer as LineLayer;
			RegionLayer regionLayer = layer as RegionLayer;
			if (lineLayer != null && lineLayer.m_lineDrawStyle == DrawStyle.Individual)
			{
				lineStyle = region.m_lineStyleBorder;
			}
			else if (regionLayer != null && regionLayer.m_lineDrawStyle == DrawStyle.Individual)
			{
				lineStyle = region.m_lineStyleBorder;
			}
		}
		
		/// <summary>
		/// Walks the segments from previousPoint through each following point. It returns true as
		/// soon as a vertex lies in the rectangle or a segment crosses one of its four sides (top,
		/// right, bottom, left in that order). Only consecutive points form segments; the last
		/// point is not joined back to the first.
		/// </summary>
		private static bool PolygonIntersectsRect(PointFloat[] points, PointFloat previousPoint, float minX, float maxY, float maxX, float minY)
		{
			bool result = false;
			PointFloat pointFloat = new PointFloat(minX, maxY);
			PointFloat pointFloat2 = new PointFloat(maxX, maxY);
			PointFloat pointFloat3 = new PointFloat(minX, minY);
			PointFloat pointFloat4 = new PointFloat(maxX, minY);
			PointFloat point = default(PointFloat);
			for (int i = 1; i < points.Length && !result; i++)
			{
				PointFloat pointFloat5 = points[i];
				if (minX <= pointFloat5.X && pointFloat5.X <= maxX && minY <= pointFloat5.Y && pointFloat5.Y <= maxY)
				{
					return true;
				}
				// Trivial reject: both ends lie on the far side of the same rectangle edge, for
				// example both X values at or left of minX, so the segment cannot cross it.
				if (previousPoint.X <= minX && pointFloat5.X <= minX || (maxX <= previousPoint.X && maxX <= pointFloat5.X) || (previousPoint.Y <= minY && pointFloat5.Y <= minY) || (maxY <= previousPoint.Y && maxY <= pointFloat5.Y))
				{
					previousPoint = pointFloat5;
					continue;
				}
				result = MathRoutines.CalcTwoLinesIntersection(previousPoint, pointFloat5, pointFloat, pointFloat2, out point);
				if (result)
				{
					break;
				}
				result = MathRoutines.CalcTwoLinesIntersection(previousPoint, pointFloat5, pointFloat2, pointFloat4, out point);
				if (result)
				{
					break;
				}
				result = MathRoutines.CalcTwoLinesIntersection(previousPoint, pointFloat5, pointFloat3, pointFloat4, out point);
				if (result)
				{
					break;
				}
				result = MathRoutines.CalcTwoLinesIntersection(previousPoint, pointFloat5, pointFloat, pointFloat3, out point);
				if (result)
				{
					break;
				}
				previousPoint = pointFloat5;
			}
			return result;
		}
		
		/// <summary>
		/// Copies colour, anti-aliasing, mtwja, pattern, width and pattern scale into a new
		/// LineStyle with a null parent.
		/// </summary>
		private LineStyle CloneLineStyle(LineStyle source)
		{
			return new LineStyle((IChartNode)null)
			{
				mtsnw = source.mtsnw,
				m_enumAntiAliasing = source.m_enumAntiAliasing,
				mtwja = source.mtwja,
				m_enumPattern = source.m_enumPattern,
				m_dWidth = source.m_dWidth,
				m_iPatternScale = source.m_iPatternScale
			};
		}
		
		/// <summary>
		/// Each missing prerequisite sets mtuyc and returns without drawing. A map of Type.None
		/// returns without setting it.
		/// </summary>
		private void RenderMap()
		{
			if (m_viewXY == null)
			{
				mtuyc = true;
				return;
			}
			if (m_rd == null || !m_rd.muduv())
			{
				mtuyc = true;
				return;
			}
			if (m_viewXY.m_listXAxes == null)
			{
				mtuyc = true;
				return;
			}
			if (m_viewXY.m_listYAxes == null)
			{
				mtuyc = true;
				return;
			}
			ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
			if (map == null)
			{
				mtuyc = true;
				return;
			}
			if (map.m_mapType == ElvaRo.WPF.ChartingMVVM.Maps.Map.Type.None)
			{
				return;
			}
			// A missing layer array gets one build attempt through mtvpb before being checked
			// again.
			if (map.mubla == null)
			{
				mtuyc = true;
				mtvpb();
			}
			if (map.mubla == null)
			{
				mtuyc = true;
				return;
			}
			if (map.mtywy == null)
			{
				mtuyc = true;
				return;
			}
			if (map.mtywz == null)
			{
				mtuyc = true;
				return;
			}
			// The mtsca state depends on whether the map's mtywz axis is reversed. It is put back
			// to mtsft at the end so later drawing is unaffected.
			if (map.mtywz.m_bReversed)
			{
				m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtrbe);
			}
			else
			{
				m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
			}
			// CombinedLayers clips to mtxxm and draws all layers through the offscreen target;
			// otherwise layers are drawn directly, clipped to mtxxn.
			if (map.m_drawOptimization == RenderingOptimization.CombinedLayers)
			{
				m_rd.mttdv(m_viewXY.mtxxm);
				RenderCombinedLayers(map, 0, map.mubla.Length - 1);
			}
			else
			{
				m_rd.mttdv(m_viewXY.mtxxn);
				RenderMapLayers(map);
			}
			m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
		}

		/// <summary>
		/// Layers before m_iRenderIntensitySeriesBeforeLayerIndex are drawn first, then each X
		/// axis's mtvqy passes, then the remaining layers and the highlight. Unlike RenderMap, the
		/// mtsca state here uses the XOR of both axes' reversal.
		/// </summary>
		private void RenderMapWithIntensitySeries(bool renderOption)
		{
			if (m_viewXY == null)
			{
				mtuyc = true;
				return;
			}
			if (m_rd == null || !m_rd.muduv())
			{
				mtuyc = true;
				return;
			}
			if (m_viewXY.m_listXAxes == null)
			{
				mtuyc = true;
				return;
			}
			if (m_viewXY.m_listYAxes == null)
			{
				mtuyc = true;
				return;
			}
			ElvaRo.WPF.ChartingMVVM.Maps.Map map = m_viewXY.m_map;
			if (map == null)
			{
				mtuyc = true;
				return;
			}
			if (map.m_mapType == ElvaRo.WPF.ChartingMVVM.Maps.Map.Type.None)
			{
				return;
			}
			if (map.mubla == null)
			{
				mtuyc = true;
				mtvpb();
			}
			if (map.mubla == null)
			{
				mtuyc = true;
				return;
			}
			if (map.mtywy == null)
			{
				mtuyc = true;
				return;
			}
			if (map.mtywz == null)
			{
				mtuyc = true;
				return;
			}
			int num = map.m_iRenderIntensitySeriesBeforeLayerIndex;
			bool flag = map.m_mapType != ElvaRo.WPF.ChartingMVVM.Maps.Map.Type.None && map.mubla != null;
			if (flag)
			{
				m_rd.mttdv(m_viewXY.mtxxn);
				if (map.mtywz.m_bReversed ^ map.mtywy.m_bReversed)
				{
					m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtrbe);
				}
				else
				{
					m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
				}
				RenderCombinedLayers(map, 0, num - 1);
				m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
			}
			if (m_viewXY.m_listXAxes != null)
			{
				foreach (AxisX listXAxis in m_viewXY.m_listXAxes)
				{
					if (listXAxis.m_enumScrollMode == XAxisScrollMode.Sweeping)
					{
						// Sweeping uses two passes once the scroll position passes the gap. For
						// example, with range 0..100 and a 10 percent gap, num4 is 10, so scroll
						// position 95 exceeds 90 and gives pass count 2.
						int num2 = 1;
						double num3 = listXAxis.m_dMaximum - listXAxis.m_dMinimum;
						double num4 = listXAxis.m_dSweepingGapPercents * num3 / 100.0;
						if (listXAxis.m_dScrollPos > listXAxis.m_dMaximum - num4)
						{
							num2 = 2;
						}
						if (num2 == 1)
						{
							listXAxis.mudcp = m_viewXY.mtxxn;
							m_rd.mttdv(listXAxis.mudcp);
							mtvqy(listXAxis, listXAxis.m_dMinimum, listXAxis.m_dMaximum, 0, listXAxis.m_dMinimum, num2, renderOption, false);
							m_rd.mttdv(RectangleRD.Empty);
							continue;
						}
						// Start value of the newest part; in the example, 95 - 100 + 10 = 5. Its
						// screen X from mtyav becomes the clip's left edge, and the clip runs to
						// mturc less the right margin.
						double num5 = listXAxis.m_dScrollPos - num3 + num4;
						listXAxis.mudcp.X = MathRoutines.RoundToInt(listXAxis.mtyav(num5, false, null));
						listXAxis.mudcp.Y = m_viewXY.mtxxn.Y;
						listXAxis.mudcp.Height = m_viewXY.mtxxn.Height;
						listXAxis.mudcp.Width = mturc - m_viewXY.m_iMarginRight - listXAxis.mudcp.X;
						if (listXAxis.mudcp.Width > 0f)
						{
							m_rd.mttdv(listXAxis.mudcp);
							mtvqy(listXAxis, listXAxis.m_dMinimum, listXAxis.m_dMaximum, 0, num5, num2, renderOption, false);
							// After drawing, mudcp is widened to the full height mturb and to
							// width mturc, and stays on the axis in that form.
							listXAxis.mudcp.Y = 0f;
							listXAxis.mudcp.Height = mturb;
							listXAxis.mudcp.Width = mturc - listXAxis.mudcp.X;
							m_rd.mttdv(RectangleRD.Empty);
						}
						RectangleRD graphArea = m_viewXY.mtxxn;
						listXAxis.mudcq.X = graphArea.X;
						listXAxis.mudcq.Y = graphArea.Y;
						listXAxis.mudcq.Height = graphArea.Height;
						// The older sweep is drawn with its value range shifted up by one full
						// range, clipped from the graph's left edge to the screen position of
						// scrollPos minus the range.
						int num6 = MathRoutines.RoundToInt(listXAxis.mtyav(listXAxis.m_dScrollPos - num3, false, null));
						// Gap in pixels is the plot width times the gap percent. For example,
						// mturc 800 with margins 50 and 30 gives 720, and 10 percent of that is
						// 72.
						int num7 = MathRoutines.RoundToInt((mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * listXAxis.m_dSweepingGapPercents / 100.0);
						// If the sweep position plus the gap passes the right edge, the left edge
						// moves right by the overshoot. For example, 700 + 72 = 772 against an
						// edge of 770 moves it right by 2.
						if (num6 + num7 > mturc - m_viewXY.m_iMarginRight)
						{
							listXAxis.mudcq.X += num6 + num7 - (mturc - m_viewXY.m_iMarginRight);
						}
						listXAxis.mudcq.Width = num6 - listXAxis.mudcq.X;
						if (listXAxis.mudcq.Width > 0f)
						{
							m_rd.mttdv(listXAxis.mudcq);
							mtvqy(listXAxis, listXAxis.m_dMinimum + num3, listXAxis.m_dMaximum + num3, 1, listXAxis.m_dMinimum + num3, num2, renderOption, false);
							listXAxis.mudcq.Height = mturb;
							m_rd.mttdv(RectangleRD.Empty);
						}
						continue;
					}
					// Non-sweeping axes draw once over the whole graph area, as pass 0 of 1.
					listXAxis.mudcp = m_viewXY.mtxxn;
					m_rd.mttdv(listXAxis.mudcp);
					mtvqy(listXAxis, listXAxis.m_dMinimum, listXAxis.m_dMaximum, 0, listXAxis.m_dMinimum, 1, renderOption, false);
					m_rd.mttdv(RectangleRD.Empty);
				}
			}
			if (!flag)
			{
				return;
			}
			m_rd.mttdv(m_viewXY.mtxxn);
			if (map.mtywz.m_bReversed ^ map.mtywy.m_bReversed)
			{
				m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtrbe);
			}
			else
			{
				m_rd.mtter<global::jjkly>(global::jjklw.mtsca, global::jjkly.mtsft);
			}
			mtvpn(map, num, map.mubla.Length - 1);
			RenderMapHighlight(map);
		}

		/// <summary>
		/// Runs mtvpo, then draws every layer with mtvpn, then the highlight.
		/// </summary>
		private void RenderMapLayers(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
		{
			if (m_viewXY == null || m_rd == null || !m_rd.muduv() || map == null)
			{
				return;
			}
			mtvpo(map);
			mtvpn(map, 0, map.mubla.Length - 1);
			RenderMapHighlight(map);
		}

		/// <summary>
		/// When map.mubkz already holds a target (zero or above), it is only presented through
		/// mudxm. If presenting fails, mubkz is passed by reference to jjkrh.mttkn. Otherwise a new
		/// target of mturc by mturb is created, made current, cleared to transparent, drawn into,
		/// and the previous target is restored before presenting.
		/// </summary>
		private void RenderCombinedLayers(ElvaRo.WPF.ChartingMVVM.Maps.Map map, int firstLayerIndex, int lastLayerIndex)
		{
			if (map == null)
			{
				return;
			}
			// A zero width or height creates no target and draws nothing.
			if (mturc == 0 || mturb == 0)
			{
				return;
			}
			RectangleRD graphArea = new RectangleRD(m_viewXY.mtxxn.Location, m_viewXY.mtxxn.Size);
			if (0 <= map.mubkz)
			{
				if (m_rd.mudxm(map.mubkz, 0, 0, mturc, mturb, ref graphArea))
				{
					RenderMapHighlight(map);
				}
				else
				{
					global::jjkrh.mttkn(this, ref map.mubkz);
				}
				return;
			}
			map.mubkz = m_rd.mudyk(mturc, mturb);
			// The current target index is saved so it can be restored at 726 once the layers are
			// drawn.
			int num = m_rd.mudzi();
			m_rd.mtrqk(0, ref map.mubkz, false);
			m_rd.mtsre(ColorRD.Transparent, 0f, 0);
			RectangleRD savedArea = new RectangleRD(m_viewXY.mtxxm.Location, m_viewXY.mtxxm.Size);
			// mtxxm is moved one unit left and up only while mtvps runs, and is restored right
			// after.
			m_viewXY.mtxxm = new RectangleRD(m_viewXY.mtxxm.X - 1f, m_viewXY.mtxxm.Y - 1f, m_viewXY.mtxxm.Width, m_viewXY.mtxxm.Height);
			mtvps();
			m_viewXY.mtxxm = savedArea;
			mtvpo(map);
			m_rd.mttdv(m_viewXY.mtxxm);
			mtvpn(map, firstLayerIndex, lastLayerIndex);
			// mtvpr runs only in CombinedLayers mode and only when no intensity series split index
			// is set, which is the value -1.
			if (map.m_drawOptimization == RenderingOptimization.CombinedLayers && map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
			{
				mtvpr(map);
			}
			m_rd.mtten(false);
			m_rd.mtrqk(0, ref num, true);
			if (m_rd.mudxm(map.mubkz, 0, 0, mturc, mturb, ref graphArea))
			{
				RenderMapHighlight(map);
			}
			else
			{
				global::jjkrh.mttkn(this, ref map.mubkz);
			}
		}
		
		/// <summary>
		/// Draws the item in map.mublr on top, clipped to the graph area. Under Blink, the counter
		/// mtuqz advances on every call.
		/// </summary>
		private void RenderMapHighlight(ElvaRo.WPF.ChartingMVVM.Maps.Map map)
		{
			if (map.mublr == null)
			{
				return;
			}
			m_rd.mttdv(m_viewXY.mtxxn);
			if (map.mublr is ElvaRo.WPF.ChartingMVVM.Maps.Region)
			{
				if (map.m_mouseOverHighLight == Highlight.Blink)
				{
					// Under Blink the colour comes from mtuqj; under Simple it comes from
					// m_colorSimpleHighlight. Any other mode leaves mtuqv's colour as it was.
					mtuqv.mtsnw = mtuqj;
					mtuqz++;
				}
				else if (map.m_mouseOverHighLight == Highlight.Simple)
				{
					mtuqv.mtsnw = map.m_colorSimpleHighlight;
				}
				mtvpp(map, map.mubls, false, map.mublu, true, map.mublr as ElvaRo.WPF.ChartingMVVM.Maps.Region);
			}
			else
			{
				if (!(map.mublr is ElvaRo.WPF.ChartingMVVM.Maps.Line))
				{
					return;
				}
				if (map.m_mouseOverHighLight == Highlight.Blink)
				{
					mtuqz++;
				}
				ElvaRo.WPF.ChartingMVVM.Maps.Line line = map.mublr as ElvaRo.WPF.ChartingMVVM.Maps.Line;
				// Each line object has its colour set to mtuqv's colour through mudzh, is drawn
				// with mttde, and then gets back the colour that mudzh returned.
				int num = mtuqv.mtsnw.mtssf();
				int num2 = line.mtypg.Length;
				for (int i = 0; i < num2; i++)
				{
					int current = m_rd.mudzh(line.mtypg[i], num);
					m_rd.mttde(line.mtypg[i]);
					m_rd.mudzh(line.mtypg[i], current);
				}
			}
		}
	}
}

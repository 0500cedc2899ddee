/*
 * Draws the XY view's map and its area fills through the render device m_rd: map backgrounds, map
 * layers in priority order, regions with fill, highlight and borders, text shadows and labels, the
 * graph background, the margin border and general rectangle fills. DrawMapLayers sorts the layers
 * by m_iPriority. It then sends each visible layer's region items to DrawMapRegion, or its line
 * items straight to m_rd. DrawMapRegion and the graph background both fill through FillArea.
 * FillArea and DrawFill share one pattern: a color fill, then a bitmap fill, then a second color
 * fill for ColorOverBitmap, with each stage setting the clip and putting the previous clip back.
 * Several steps change shared state, such as the value passed to mcrjl, the sampler filters and
 * the color and gradient of oapcb, and several of these are read or saved first and put back after
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Drawing;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows.Forms;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// LightningChart Ultimate chart control.
	/// </summary>
	public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Draws the map layers in their priority order.
		/// </summary>
		/// <param name="map">Map to draw.</param>
		/// <param name="firstLayer">First map layer which must be drawn.</param>
		/// <param name="lastLayer">Last map layer which must be drawn.</param>
		private void DrawMapLayers(ElvaRo.WinForms.Charting.Maps.Map map, /* Map */
	int firstLayer, /* first map layer which must be drawn */
	int lastLayer)            /* last map layer which must be drawn */
		{
			// Draw map layers to the chart
			if (lastLayer < firstLayer || m_viewXY == null)
			{
				// An empty or reversed range, such as firstLayer 3 with lastLayer 2, or a missing
				// XY view leaves nothing to draw.
				return;
			}
			// m_viewXY.nvjmi is indexed by layer index below to get each layer's items, so without
			// it no layer can be drawn.
			if (m_viewXY.nvjmi == null)
			{
				return;
			}
			// Create layer draw order array
			int layerCount = map.nvkix.Length;
			// Only non-null layers contribute priorities, and duplicates are kept, since each pass
			// below only needs the smallest remaining value.
			List<int> priorities = new List<int>(layerCount);
			for (int layerIndex = 0; layerIndex < layerCount; layerIndex++)
			{
				if (map.nvkix[layerIndex] != null)
				{
					priorities.Add(map.nvkix[layerIndex].m_iPriority);
				}
			}
			// drawOrder is filled from its last slot backward, and each pass takes the lowest
			// remaining priority, so the lowest priority ends up at the end and is drawn last. For
			// example, priorities 2, 1, 3 for layers 0, 1, 2 give drawOrder 2, 0, 1.
			int orderIndex = layerCount - 1;
			// Slots that stay -1 stand for null layers. With one null among three layers only
			// slots 2 and 1 are written, so slot 0 keeps -1 and is skipped when drawing.
			int[] drawOrder = Enumerable.Repeat(-1, layerCount).ToArray();
			// Each pass refills the list with only the priorities above the current minimum, so
			// the loop ends after one pass per distinct priority.
			while (0 < priorities.Count)
			{
				int minPriority = Int32.MaxValue;
				for (int priorityIndex = 0; priorityIndex < priorities.Count; priorityIndex++)
				{
					if (priorities[priorityIndex] < minPriority)
					{
						minPriority = priorities[priorityIndex];
					}
				}
				priorities.Clear();
				for (int layerIndex = 0; layerIndex < map.nvkix.Length; layerIndex++)
				{
					if (map.nvkix[layerIndex] != null)
					{
						int priority = map.nvkix[layerIndex].m_iPriority;
						if (priority == minPriority)
						{
							// Layers that share a priority go into descending slots in index
							// order, so among equals the higher layer index lands earlier and is
							// drawn first; priorities 1, 1 give drawOrder 1, 0.
							drawOrder[orderIndex--] = layerIndex;
						}
						else if (minPriority < priority)
						{
							priorities.Add(priority);
						}
					}
				}
			}
			// Draw map layers
			for (int drawIndex = firstLayer; drawIndex <= lastLayer; drawIndex++)
			{
				// firstLayer and lastLayer are positions in drawOrder, not layer indices, and must
				// lie between 0 and the layer count minus one.
				int layerIndex = drawOrder[drawIndex];
				if (layerIndex >= 0 && map.nvkix[layerIndex] != null && map.nvkix[layerIndex].m_bVisible)
				{
					ElvaRo.WinForms.Charting.Maps.MapLayer layer = map.nvkix[layerIndex];
					bool fillVisible = false, lineVisible = false;
					LineStyle lineStyle = null;
					// The fill flag, line flag and shared line style come from the map's options
					// for the layer type. River and Road layers get no fill and show lines unless
					// their m_lineDrawStyle is Disable.
					switch (layer.m_layerType)
					{
						case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake:
							{
								fillVisible = map.m_lakeOptions.m_bFillVisible;
								lineVisible = map.m_lakeOptions.m_bShowLine;
								lineStyle = map.m_lakeOptions.m_lineStyle;

								break;
							}

						case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land:
							{
								fillVisible = map.m_landOptions.m_bFillVisible;
								lineVisible = map.m_landOptions.m_bShowLine;
								lineStyle = map.m_landOptions.m_lineStyle;

								break;
							}

						case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.River:
							{
								lineVisible = (layer as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle != ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Disable;
								lineStyle = map.m_riverOptions.m_lineStyle;

								break;
							}

						case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Road:
							{
								lineVisible = (layer as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle != ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Disable;
								lineStyle = map.m_roadOptions.m_lineStyle;

								break;
							}

						case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other:
							{
								fillVisible = map.m_otherOptions.m_bFillVisible;
								lineVisible = map.m_otherOptions.m_bShowLine;
								lineStyle = map.m_otherOptions.m_lineStyle;

								break;
							}
					}
					// With the Individual line draw style the options style is dropped and lines
					// are always shown, because each line, or each region border, then brings its
					// own style.
					if (layer is ElvaRo.WinForms.Charting.Maps.RegionLayer)
					{
						if ((layer as ElvaRo.WinForms.Charting.Maps.RegionLayer).m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
						{
							lineStyle = null;
							lineVisible = true;
						}
					}
					else if (layer is ElvaRo.WinForms.Charting.Maps.LineLayer)
					{
						if ((layer as ElvaRo.WinForms.Charting.Maps.LineLayer).m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
						{
							lineStyle = null;
							lineVisible = true;
						}
					}
					// When the first item is a Region, all items are drawn as regions through
					// DrawMapRegion with highlight false, so its highlight fill is never drawn
					// from this path. Otherwise the layer's entries in nvjmj are drawn as lines,
					// but only when lineVisible is set.
					ElvaRo.WinForms.Charting.Maps.MapItem[] items = m_viewXY.nvjmi[layerIndex];
					if (items != null && items.Length > 0 && items[0] is ElvaRo.WinForms.Charting.Maps.Region)
					{
						for (int itemIndex = 0, itemCount = items.Length; itemIndex < itemCount; itemIndex++)
						{
							DrawMapRegion(map, layer, fillVisible, lineVisible, false, items[itemIndex] as ElvaRo.WinForms.Charting.Maps.Region);
						}
					}
					else if (lineVisible && m_viewXY.nvjmj != null && m_viewXY.nvjmj[layerIndex] != null)
					{
						ElvaRo.WinForms.Charting.Maps.Line[] lines = m_viewXY.nvjmj[layerIndex];
						ElvaRo.WinForms.Charting.Maps.LineLayer lineLayer = layer as ElvaRo.WinForms.Charting.Maps.LineLayer;
						if (lines != null)
						{
							// The value read from mcrfy is handed back to mcrjl after the loop, so
							// the anti-aliasing chosen from a layer or line style does not carry
							// over to later drawing.
							bool antialiasing = m_rd.mcrfy();
							if (lineStyle != null)
							{
								m_rd.mcrjl(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
							}
							int lineCount = lines.Length;
							for (int lineIndex = 0; lineIndex < lineCount; lineIndex++)
							{
								ElvaRo.WinForms.Charting.Maps.Line line = lines[lineIndex];
								if (line.nvkis != null)
								{
									// In Individual mode the anti-aliasing is set again for each
									// line from that line's own m_lineStyle.
									if (lineLayer.m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
									{
										lineStyle = line.m_lineStyle;
										m_rd.mcrjl(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
									}
									// Every entry of nvkis is passed to mcrje in order, and a line
									// whose nvkis is null is skipped.
									for (int partCount = line.nvkis.Length, partIndex = 0; partIndex < partCount; partIndex++)
									{
										m_rd.mcrje(line.nvkis[partIndex]);
									}
								}
							}
							m_rd.mcrjl(antialiasing);
						}
					}
				}
			}
		}

		/// <summary>
		/// Draws the background images of the map.
		/// </summary>
		/// <param name="map">Map whose backgrounds are drawn.</param>
		private void DrawMapBackgrounds(ElvaRo.WinForms.Charting.Maps.Map map)
		{
			// Nothing is drawn unless both map axes nvjql and nvjqm exist and there is at least
			// one background.
			if (map == null || map.nvjql == null || map.nvjqm == null || map.m_listBackground == null || map.m_listBackground.Count < 1)
			{
				return;
			}

			ElvaRo.WinForms.Charting.Axes.AxisX axisX = map.nvjql;
			for (int backgroundCount = map.m_listBackground.Count, backgroundIndex = 0; backgroundIndex < backgroundCount; backgroundIndex++)
			{
				ElvaRo.WinForms.Charting.Maps.MapBackground background = map.m_listBackground[backgroundIndex];
				if (background != null && background.m_bVisible && background.nvkkf != null)
				{
					// When oapit is set, nvjej is passed by reference to tcwxo.hqdqd, so the check
					// below sees whatever value that call leaves.
					if (this.oapit)
					{
						global::tcwxo.hqdqd(this, ref background.nvjej);
					}
					// A negative nvjej, or a true result from mcrla, makes mcrhi build a new value
					// from nvkkf and m_iImageAlpha. The value is stored on the background, so
					// later calls reuse it as long as both tests stay false.
					if (background.nvjej < 0 || m_rd.mcrla(background.nvjej))
					{
						background.nvjej = m_rd.mcrhi(background.nvkkf, background.m_iImageAlpha);
					}

					ElvaRo.RenderingDefinitions.RectangleRD area = new ElvaRo.RenderingDefinitions.RectangleRD();
					// Longitudes map through the X axis and latitudes through nvjqm. The swaps
					// below put left before right and top above bottom whatever the axis
					// direction, so left 300 with right 100 becomes left 100 with width 200.
					float left = axisX.ctlmj(background.m_dLongitudeMin, false, null);
					float right = axisX.ctlmj(background.m_dLongitudeMax, false, null);
					float bottom = map.nvjqm.umqef(background.m_dLatitudeMin);
					float top = map.nvjqm.umqef(background.m_dLatitudeMax);
					if (right < left)
					{
						float swap = left;
						left = right;
						right = swap;
					}
					if (bottom < top)
					{
						float swap = bottom;
						bottom = top;
						top = swap;
					}
					area.Size = new ElvaRo.RenderingDefinitions.SizeFloat(right - left, bottom - top);
					area.Location = new ElvaRo.RenderingDefinitions.PointFloat(left, top);

					// Each part is truncated on its own, so location 10.7 with width 20.6 gives x
					// 10 and width 20.
					ElvaRo.RenderingDefinitions.RectangleRD pixelArea = new ElvaRo.RenderingDefinitions.RectangleRD((int)area.Location.X, (int)area.Location.Y, (int)area.Width, (int)area.Height);
					// Linear filtering is set only when the anti-aliasing level is nonzero;
					// otherwise the current sampler filters are used as they stand.
					if (m_renderOptions.m_uiAntiAliasLevel != 0)
					{
						m_rd.mcrop(0, SamplerState.MinFilter, TextureFilter.Linear);
						m_rd.mcrop(0, SamplerState.MagFilter, TextureFilter.Linear);
					}
					// oapej records whether mcrla is false for the value at draw time. The
					// m_bReversed flags of both axes are passed along with the pixel rectangle.
					this.oapej = !m_rd.mcrla(background.nvjej);
					m_rd.mcrjb(background.nvjej, (int)pixelArea.Left, (int)pixelArea.Top, (int)pixelArea.Width, (int)pixelArea.Height, map.nvjql.m_bReversed, map.nvjqm.m_bReversed);
				}
				background = null;
			}
		}

		/// <summary>
		/// Draws the fill, the mouse-over highlight and the border lines of a map region.
		/// </summary>
		/// <param name="map">Map that holds the region.</param>
		/// <param name="layer">Layer of the region.</param>
		/// <param name="fillVisible">Is the region fill drawn.</param>
		/// <param name="lineVisible">Are the border lines drawn.</param>
		/// <param name="highlight">Is the highlight drawn.</param>
		/// <param name="region">Region to draw.</param>
		private void DrawMapRegion(ElvaRo.WinForms.Charting.Maps.Map map, ElvaRo.WinForms.Charting.Maps.MapLayer layer, bool fillVisible, bool lineVisible, bool highlight, ElvaRo.WinForms.Charting.Maps.Region region)
		{
			// The fill part runs when the fill is shown or when this region is the map's nvkjn, so
			// that region can still get the highlight fill while its layer fill is hidden. It also
			// needs nvkkr.
			if ((fillVisible || (map.nvkjn != null && region == map.nvkjn)) && region.nvkkr != null)
			{
				Fill layerFill = null;
				bool antialiasFill = false;
				// River and Road have no case here, so layerFill stays null for them.
				switch (layer.m_layerType)
				{
					case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake:
						{
							layerFill = map.m_lakeOptions.m_fill;
							antialiasFill = map.m_lakeOptions.m_bAntialiasFill;
							break;
						}

					case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land:
						{
							layerFill = map.m_landOptions.m_fill;
							antialiasFill = map.m_landOptions.m_bAntialiasFill;
							break;
						}

					case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other:
						{
							layerFill = map.m_otherOptions.m_fill;
							antialiasFill = map.m_otherOptions.m_bAntialiasFill;
							break;
						}
				}
				m_rd.mcrjl(antialiasFill);
				// oapeu and nvkkr go to mcrgk and mcrim first, then each part flagged in nvkkq is
				// passed to mcrgj. nvkkq and nvkkp are read with the same index, so nvkkp must be
				// at least as long as nvkkq.
				m_rd.mcrgk(this.oapeu, 0);
				region.nvkkr.xblck();
				m_rd.mcrim(region.nvkkr);

				if (region.nvkkq != null && region.nvkkq.Length > 0)
				{
					for (int partIndex = 0; partIndex < region.nvkkq.Length; partIndex++)
					{
						if (region.nvkkq[partIndex])
						{
							m_rd.mcrgj(region.nvkkp[partIndex]);
						}
					}
				}
				ElvaRo.WinForms.Charting.Maps.RegionLayer regionLayer = layer as ElvaRo.WinForms.Charting.Maps.RegionLayer;
				// The bounds come from the region's DrawMin and DrawMax values, so width and
				// height are max minus min in each direction.
				ElvaRo.RenderingDefinitions.RectangleRD bounds = new ElvaRo.RenderingDefinitions.RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX), (float)(region.DrawMaxY - region.DrawMinY));
				m_rd.mcrjl(antialiasFill);
				// oapcb's color and gradient type are saved and the gradient is forced to Solid.
				// Both are restored after the highlight fill, so the shared oapcb keeps its
				// settings for later use.
				ElvaRo.RenderingDefinitions.ColorRD savedColor = oapcb.nvjes;
				GradientFill savedGradient = oapcb.m_enumGradientFillType;
				oapcb.m_enumGradientFillType = GradientFill.Solid;
				if (fillVisible)
				{
					// Individual draws the region's own m_fillArea and Options draws the fill
					// chosen above for the layer type; any other region draw style draws no fill
					// here. xblck is called on the fill's nvjev and nvjex before each FillArea.
					if (regionLayer.m_drawStyleRegion == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
					{
						if (region.m_fillArea.nvjev != null)
						{
							region.m_fillArea.nvjev.xblck();
						}
						if (region.m_fillArea.nvjex != null)
						{
							region.m_fillArea.nvjex.xblck();
						}
						FillArea(bounds, region.m_fillArea, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
					}
					else if (regionLayer.m_drawStyleRegion == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Options)
					{
						if (layerFill.nvjev != null)
						{
							layerFill.nvjev.xblck();
						}
						if (layerFill.nvjex != null)
						{
							layerFill.nvjex.xblck();
						}
						FillArea(bounds, layerFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
					}
				}
				else
				{
					// With the fill hidden, oapcb's color is rebuilt by ColorRD.FromArgb from
					// SWP_HIDEWINDOW and the saved color. It is put back below only in this case,
					// since only this branch changes it.
					oapcb.nvjes = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(SWP_HIDEWINDOW, savedColor);
					oapcb.m_enumGradientFillType = GradientFill.Solid;
				}

				if (oapcb.nvjev != null)
				{
					oapcb.nvjev.xblck();
				}
				if (oapcb.nvjex != null)
				{
					oapcb.nvjex.xblck();
				}
				// The highlight fill needs all three conditions: this region is nvkjn,
				// highlighting is not Disable, and the caller passed highlight true.
				if (map.nvkjn == region && map.m_mouseOverHighLight != Highlight.Disable && highlight)
				{
					FillArea(bounds, oapcb, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty);
				}
				if (!fillVisible)
				{
					oapcb.nvjes = savedColor;
				}
				oapcb.m_enumGradientFillType = savedGradient;
				m_rd.mcrid();
			}
			// nvkko must be non-null here because its Length is read. mcrid runs before the layer
			// check, so non-region layers also reach it before returning.
			if (lineVisible && region.nvkko.Length > 0)
			{
				// Border lines
				m_rd.mcrid();
				if (!(layer is ElvaRo.WinForms.Charting.Maps.RegionLayer))
				{
					return;
				}
				// Border anti-aliasing follows the layer-type line style in Options mode, or the
				// region's own m_lineStyleBorder in Individual mode; any other mode leaves it off.
				bool borderAntialias = false;
				if (layer is ElvaRo.WinForms.Charting.Maps.RegionLayer)
				{
					ElvaRo.WinForms.Charting.Maps.RegionLayer regionLayer = layer as ElvaRo.WinForms.Charting.Maps.RegionLayer;
					if (regionLayer.m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Options)
					{
						switch (layer.m_layerType)
						{
							case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake:
								{
									borderAntialias = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
									break;
								}

							case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land:
								{
									borderAntialias = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
									break;
								}

							case ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other:
								{
									borderAntialias = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
									break;
								}
						}
					}
					else if (regionLayer.m_lineDrawStyle == ElvaRo.WinForms.Charting.Maps.Map.DrawStyle.Individual)
					{
						borderAntialias = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal;
					}
				}
				int borderCount = region.nvkko.Length;
				m_rd.mcrjl(borderAntialias);
				// The borders of the highlighted region use the color of the layer-type line
				// style, or oapcb's color when the type is not Lake, Land or Other. This branch
				// does not depend on the highlight argument.
				if (map.nvkjn == region && map.m_mouseOverHighLight != Highlight.Disable)
				{
					int highlightColor = oapcb.nvjes.vhurj();
					if (layer.m_layerType == ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Lake)
					{
						highlightColor = map.m_lakeOptions.m_lineStyle.nvjes.vhurj();
					}
					else if (layer.m_layerType == ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Land)
					{
						highlightColor = map.m_landOptions.m_lineStyle.nvjes.vhurj();
					}
					else if (layer.m_layerType == ElvaRo.WinForms.Charting.Maps.MapLayer.LayerType.Other)
					{
						highlightColor = map.m_otherOptions.m_lineStyle.nvjes.vhurj();
					}
					for (int borderIndex = 0; borderIndex < borderCount; borderIndex++)
					{
						// mcrgg returns the border's previous color. That color is written back
						// after drawing only when it differs, so the highlight color does not stay
						// on the border.
						int previousColor = m_rd.mcrgg(region.nvkko[borderIndex], highlightColor);
						m_rd.mcrje(region.nvkko[borderIndex]);
						if (previousColor != highlightColor)
						{
							m_rd.mcrgg(region.nvkko[borderIndex], previousColor);
						}
					}
				}
				else
				{
					for (int borderIndex = 0; borderIndex < borderCount; borderIndex++)
					{
						m_rd.mcrje(region.nvkko[borderIndex]);
					}
				}
			}
		}

		/// <summary>
		/// Draws the map labels only when axisX is the map's own X axis, compared by reference. A
		/// Light or Static map whose m_iRenderIntensitySeriesBeforeLayerIndex is -1 draws no labels
		/// here.
		/// </summary>
		private void DrawMapForAxis(ElvaRo.WinForms.Charting.Axes.AxisX axisX)
		{
			ElvaRo.WinForms.Charting.Maps.Map map = m_viewXY.m_map;
			if (map == null)
			{
				return;
			}
			if ((map.m_mapType == ElvaRo.WinForms.Charting.Maps.Map.Type.Light || map.m_drawOptimization == ElvaRo.WinForms.Charting.Maps.Map.DrawOptimization.Static) && map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
			{
				return;
			}

			if (map.nvjql == axisX)
			{
				DrawMapLabels(map);
			}
		}

		/// <summary>
		/// Draws the map text shadows and labels.
		/// </summary>
		/// <param name="map">Map whose labels are drawn.</param>
		private void DrawMapLabels(ElvaRo.WinForms.Charting.Maps.Map map)
		{
			// The current anti-aliasing value is read so the shadows in oapiz can be drawn without
			// it, and it is switched back on for the labels only if it was on before.
			bool antialiasing = m_rd.mcrfy();
			// Map text shadows
			m_rd.mcrjl(false);

			for (int shadowCount = oapiz.Count, shadowIndex = 0; shadowIndex < shadowCount; shadowIndex++)
			{
				m_rd.mcrje(oapiz[shadowIndex]);
			}
			if (antialiasing)
			{
				m_rd.mcrjl(true);
			}
			// oapiu, oapiv, oapiw and oapix are read with the same index, so each must hold one
			// entry per label.
			int labelCount = oapiu.Count;

			if (!map.m_bOverlapLabels)
			{
				// With oapit set, the kept labels and their ufraw output are rebuilt into the
				// map's nvkjr and nvkjs. Otherwise the lists already stored on the map are drawn
				// again.
				if (this.oapit)
				{
					map.nvkjr = new List<global::tcwui>(labelCount);
					map.nvkjs = new List<global::tcwui>(labelCount * 8);

					List<ElvaRo.RenderingDefinitions.RectangleRD> placedRects = new List<ElvaRo.RenderingDefinitions.RectangleRD>(labelCount);
					List<double> placedAngles = new List<double>(labelCount);

					// Labels are placed greedily in oapiu order: each one is tested with
					// MathRoutines.kjlde against the labels already kept, using both rectangles
					// and angles, and the first match drops it. For labels A, B and C, where B
					// hits A and C hits only B, A and C are kept. The number of tests grows with
					// the square of the label count.
					int placedCount = 0;
					for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
					{
						global::tcwui label = oapiu[labelIndex];
						ElvaRo.RenderingDefinitions.RectangleRD labelRect = oapiv[labelIndex];
						double labelAngle = oapiw[labelIndex];

						bool overlaps = false;
						for (int placedIndex = 0; placedIndex < placedCount; placedIndex++)
						{
							ElvaRo.RenderingDefinitions.RectangleRD placedRect = placedRects[placedIndex];
							double placedAngle = placedAngles[placedIndex];
							if (MathRoutines.kjlde(placedRect, placedAngle, labelRect, labelAngle))
							{
								overlaps = true;
								break;
							}
						}
						if (!overlaps)
						{
							map.nvkjr.Add(label);
							placedRects.Add(labelRect);
							placedAngles.Add(labelAngle);

							map.nvkjs.AddRange(this.oapix[labelIndex].ufraw(label));
							placedCount++;
						}
					}
				}
				// nvkjs is drawn before nvkjr, so each label's ufraw output lies beneath the
				// labels.
				if (map.nvkjs != null)
				{
					if (map.nvkjs.Count > 0)
					{
						m_rd.mcriv(map.nvkjs, false);
					}
					m_rd.mcriv(map.nvkjr, false);
				}

			}
			else
			{
				// With overlapping allowed, every label is drawn, again with its ufraw output
				// drawn first.
				List<global::tcwui> shadowTexts = new List<global::tcwui>(labelCount * 8);
				for (int labelIndex = 0; labelIndex < labelCount; labelIndex++)
				{
					global::tcwui label = oapiu[labelIndex];
					shadowTexts.AddRange(this.oapix[labelIndex].ufraw(label));
				}
				if (shadowTexts.Count > 0)
				{
					m_rd.mcriv(shadowTexts, false);
				}
				m_rd.mcriv(oapiu, false);
			}


			// oapcf counts the calls made while a Blink highlight has a region set in nvkjn.
			if (m_viewXY.m_map.m_mouseOverHighLight == Highlight.Blink && m_viewXY.m_map.nvkjn != null)
			{
				this.oapcf++;
			}

			// The anti-aliasing value is left false at the end rather than set back to the value
			// read at the start.
			m_rd.mcrjl(false);
		}

		/// <summary>
		/// Chart background fill
		/// </summary>
		private void DrawGraphBackground()
		{
			// The graph fill covers nvjly and is clipped to nvjlz; a null or Disable fill draws
			// nothing.
			if (m_viewXY != null)
			{
				if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != ElvaRo.WinForms.Charting.RectFillStyle.Disable)
				{
					FillArea(new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.nvjly.X, m_viewXY.nvjly.Y, m_viewXY.nvjly.Width, m_viewXY.nvjly.Height), m_viewXY.m_fillGraph, true, m_viewXY.nvjlz);
				}
			}
		}

		/// <summary>
		/// Draw outermost border for the chart
		/// </summary>
		private void DrawMarginBorder()
		{
			if (m_viewXY.m_tbMarginBorder != null)
			{
				// A false result from xgder skips the border.
				if (!m_viewXY.m_tbMarginBorder.xgder())
				{
					return;
				}

				// Read two at a time, the points give the top, bottom, left and right edges. The
				// offset of 1 moves the right and bottom edges one pixel in from nvjly's Right and
				// Bottom.
				float offset = 1f;
				ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[]
								{
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Left, this.m_viewXY.nvjly.Top),
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Right - offset, this.m_viewXY.nvjly.Top),
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Left, this.m_viewXY.nvjly.Bottom - offset),
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Right, this.m_viewXY.nvjly.Bottom - offset),
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Left, this.m_viewXY.nvjly.Top),
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Left, this.m_viewXY.nvjly.Bottom - offset),
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Right - offset, this.m_viewXY.nvjly.Top),
									new ElvaRo.RenderingDefinitions.PointFloat(this.m_viewXY.nvjly.Right - offset, this.m_viewXY.nvjly.Bottom-offset)
									};
				m_rd.mcrjl(false);
				// The border color comes from nvjiw. The object returned by mcrmc is drawn once
				// through mcrje and then passed to tcwpc.fdmrp.
				global::tcwpc border = m_rd.mcrmc(points, true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, this.m_viewXY.m_tbMarginBorder.nvjiw.vhurj(), global::tcwti.fjdcd, true, false);
				m_rd.mcrje(border);
				global::tcwpc.fdmrp(border);
			}
		}

		/// <summary>
		/// Draw background fill to plot area (ie. chart area)
		/// </summary>
		/// <param name="area"> Chart graphics area to fill </param>
		/// <param name="fill"> Fill information </param>
		/// <param name="clip">Are the fill operations clipped</param>
		/// <param name="clipArea">Area to clip all fill operations</param>
		private void FillArea(ElvaRo.RenderingDefinitions.RectangleRD area, ElvaRo.WinForms.Charting.Fill fill, Boolean clip, ElvaRo.RenderingDefinitions.RectangleRD clipArea)
		{
			// Returns early when there is no device, no fill, or the fill style is Disable.
			if (m_rd == null || fill == null)
			{
				return;
			}
			if (fill.m_enumStyle == RectFillStyle.Disable)
			{
				return;
			}
			// The clip is set before each stage and the previous clip is restored after it, so the
			// caller's clip is unchanged when this returns.
			ElvaRo.RenderingDefinitions.RectangleRD previousClip = RectangleRD.Empty;
			if (clip)
			{
				previousClip = m_rd.mcrjw();
				m_rd.mcroc(clipArea);
			}
			// The stages are a color fill for every style except ColorOverBitmap, then the bitmap
			// for Bitmap and ColorOverBitmap, then for ColorOverBitmap a color fill drawn over the
			// bitmap. The Bitmap style therefore gets the color fill beneath its image.
			if (fill.m_enumStyle != ElvaRo.WinForms.Charting.RectFillStyle.ColorOverBitmap)
			{
				// Color fill rectangle
				qbtsp(area, 0, fill, true, clip);
			}
			if (clip)
			{
				m_rd.mcroc(previousClip);
			}
			if (fill.m_enumStyle == ElvaRo.WinForms.Charting.RectFillStyle.Bitmap || fill.m_enumStyle == ElvaRo.WinForms.Charting.RectFillStyle.ColorOverBitmap)
			{
				ElvaRo.RenderingDefinitions.RectangleRD previousBitmapClip = RectangleRD.Empty;
				if (clip)
				{
					previousBitmapClip = m_rd.mcrjw();
					m_rd.mcroc(clipArea);
				}
				// This is the same rebuild rule as for map backgrounds, but built here from nvjek.
				if (fill.m_bitmapFill.nvjej < 0 || m_rd.mcrla(fill.m_bitmapFill.nvjej))
				{
					fill.m_bitmapFill.nvjej = m_rd.mcrhi(fill.m_bitmapFill.nvjek, fill.m_bitmapFill.m_iImageAlpha);
				}
				ElvaRo.RenderingDefinitions.RectangleRD pixelArea = new ElvaRo.RenderingDefinitions.RectangleRD((int)area.Left, (int)area.Top, (int)area.Width, (int)area.Height);
				// The smoothing filter is applied only when anti-aliasing is on, and in that case
				// the filters are set to None afterwards.
				if (m_renderOptions.m_uiAntiAliasLevel != 0)
				{
					m_rd.mcrop(0, SamplerState.MinFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
					m_rd.mcrop(0, SamplerState.MagFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
				}

				// Both the truncated pixel rectangle and the float area go to mcriy, with the
				// layout cast to tcwth, and the result is kept in oapej.
				this.oapej = m_rd.mcriy(pixelArea, area, fill.m_bitmapFill.nvjej, (global::tcwth)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.nvjeg, fill.m_bitmapFill.nvjeh, fill.m_bitmapFill.nvjef, 0, 0);

				if (m_renderOptions.m_uiAntiAliasLevel != 0)
				{
					m_rd.mcrop(0, SamplerState.MinFilter, TextureFilter.None);
					m_rd.mcrop(0, SamplerState.MagFilter, TextureFilter.None);
				}


				if (clip)
				{
					m_rd.mcroc(previousBitmapClip);
				}
			}
			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				// Color fill rectangle
				qbtsp(area, 0, fill, true, clip);
			}
		}

		/// <summary>
		/// Draw fill area to the 'rect' area.
		/// </summary>
		/// <param name="rect"> Fill this rectangle area </param>
		/// <param name="center"> Relative center point of the fill. </param>
		/// <param name="fill"> Fill background parameters </param>
		/// <param name="clip"> Are the fill operations clipped. </param>
		/// <param name="clipArea"> Bounding area for all fill operations. </param>
		/// <param name="angle">Rotate fill this many degrees around the center point of rect</param>
		/// <param name="borderType">Type of border</param>
		/// <param name="borderWidth">Width of the border that will be drawn</param>
		/// <param name="outerBorderColor">Color for the outer border</param>
		/// <param name="innerBorderColor">Color for the inner border</param>
		/// <param name="clipBorders">Clip the borders of the fill</param>
		internal void DrawFill(ElvaRo.RenderingDefinitions.RectangleRD rect, ElvaRo.RenderingDefinitions.PointFloat center, ElvaRo.WinForms.Charting.Fill fill, Boolean clip, ElvaRo.RenderingDefinitions.RectangleRD clipArea, Double angle, BorderType borderType, float borderWidth, ElvaRo.RenderingDefinitions.ColorRD outerBorderColor, ElvaRo.RenderingDefinitions.ColorRD innerBorderColor, bool clipBorders)
		{
			if (m_rd == null)
			{
				return;
			}
			// fill is read without a null check, so callers must pass one. A Disable fill still
			// continues when there is a border of positive width, and then only the border is
			// drawn.
			if (fill.m_enumStyle == RectFillStyle.Disable)
			{
				if (borderType == BorderType.Disable || borderWidth <= 0)
				{
					return;
				}
			}
			ElvaRo.RenderingDefinitions.RectangleRD previousClip = RectangleRD.Empty;
			if (clip)
			{
				previousClip = m_rd.mcrjw();
				m_rd.mcroc(clipArea);
			}
			// The color fill receives the inverse of clipBorders.
			if (fill.m_enumStyle != RectFillStyle.Disable && fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
			{
				// Color fill rectangle
				qbtso(rect, center, angle, fill, true, !clipBorders);
			}
			// With an inner border of positive width, each side below 1 is raised to 1 for the
			// bitmap size: a 0.4 by 30 rect gives 1 by 30, and 0.4 by 0.2 gives 1 by 1.
			ElvaRo.RenderingDefinitions.SizeFloat bitmapSize = new SizeFloat(rect.Width, rect.Height);
			// With an inner border, the bitmap size is at least 1 in both directions
			if (borderType != BorderType.Disable && 0 < borderWidth && borderType == BorderType.Inner)
			{
				if (rect.Width < 1 && rect.Height < 1)
				{
					bitmapSize = new SizeFloat(1, 1);
				}
				else if (rect.Width < 1)
				{
					bitmapSize = new SizeFloat(1, rect.Height);
				}
				else
				{
					if (rect.Height < 1)
					{
						bitmapSize = new SizeFloat(rect.Width, 1);
					}
				}
			}
			// The clip is restored here, before the bitmap stage sets it again.
			if (clip)
			{
				m_rd.mcroc(previousClip);
			}
			if (fill.m_enumStyle == ElvaRo.WinForms.Charting.RectFillStyle.Bitmap || fill.m_enumStyle == ElvaRo.WinForms.Charting.RectFillStyle.ColorOverBitmap)
			{
				// A null m_bitmapFill skips only the bitmap stage; the ColorOverBitmap color fill
				// and the border still follow.
				if (fill.m_bitmapFill != null)
				{
					ElvaRo.RenderingDefinitions.RectangleRD previousBitmapClip = RectangleRD.Empty;
					if (clip)
					{
						previousBitmapClip = m_rd.mcrjw();
						m_rd.mcroc(clipArea);
					}
					if (fill.m_bitmapFill.nvjej < 0 || m_rd.mcrla(fill.m_bitmapFill.nvjej))
					{
						fill.m_bitmapFill.nvjej = m_rd.mcrhi(fill.m_bitmapFill.nvjek, fill.m_bitmapFill.m_iImageAlpha);
					}

					// Without a smoothing filter, or with anti-aliasing off, Point filtering is
					// set. Only the smoothing case is reset to None afterwards.
					if (fill.m_bitmapSmoothingFilter != Axis.TickBitmapFilter.None && m_renderOptions.m_uiAntiAliasLevel != 0)
					{
						m_rd.mcrop(0, SamplerState.MinFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
						m_rd.mcrop(0, SamplerState.MagFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
					}
					else
					{
						m_rd.mcrop(0, SamplerState.MinFilter, TextureFilter.Point);
						m_rd.mcrop(0, SamplerState.MagFilter, TextureFilter.Point);
					}

					// Only an inner border passes its width on to mcriy; every other border type
					// passes 0.
					float innerBorderWidth = 0f;
					if (borderType == BorderType.Inner)
					{
						innerBorderWidth = borderWidth;
					}
					// For the Free layout the relative center becomes a pixel shift from the
					// rect's middle: ((0.5 - center.X) * width, (center.Y - 0.5) * height). For a
					// 100 by 50 rect with center (0.25, 0.5) the shift is (25, 0). The shift goes
					// through MathRoutines.kjldk with the angle in radians, is truncated to whole
					// pixels, added to X and subtracted from Y, and mcriy then gets the anchor
					// (0.5, 0.5).
					if (fill.m_bitmapFill.m_enumLayout == Axis.TickBitmapLayout.Free)
					{
						ElvaRo.RenderingDefinitions.PointFloat rectCenter = new ElvaRo.RenderingDefinitions.PointFloat((rect.X + rect.Width / 2f), (rect.Y + rect.Height / 2f));
						ElvaRo.RenderingDefinitions.PointFloat offset = new ElvaRo.RenderingDefinitions.PointFloat((0.5f - center.X) * rect.Width, (center.Y - 0.5f) * rect.Height);
						ElvaRo.RenderingDefinitions.PointFloat rotatedOffset = MathRoutines.kjldk(new ElvaRo.RenderingDefinitions.PointFloat(offset.X, offset.Y), MathRoutines.DegreesAsRadians(angle));
						rectCenter.X = rectCenter.X + (int)rotatedOffset.X;
						rectCenter.Y = rectCenter.Y - (int)rotatedOffset.Y;
						this.oapej = m_rd.mcriy(new PointFloat(0.5f, 0.5f), rectCenter, bitmapSize, fill.m_bitmapFill.nvjej, (global::tcwth)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.nvjeg, fill.m_bitmapFill.nvjeh, fill.m_bitmapFill.nvjef, angle, innerBorderWidth);
					}
					else
					{
						// Other layouts pass the relative center to mcriy unchanged, with the
						// rect's middle as the position.
						ElvaRo.RenderingDefinitions.PointFloat rectCenter = new ElvaRo.RenderingDefinitions.PointFloat((rect.X + rect.Width / 2f), (rect.Y + rect.Height / 2f));
						this.oapej = m_rd.mcriy(new PointFloat(center.X, center.Y), rectCenter, bitmapSize, fill.m_bitmapFill.nvjej, (global::tcwth)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.nvjeg, fill.m_bitmapFill.nvjeh, fill.m_bitmapFill.nvjef, angle, innerBorderWidth);
					}
					if (fill.m_bitmapSmoothingFilter != Axis.TickBitmapFilter.None && m_renderOptions.m_uiAntiAliasLevel != 0)
					{
						m_rd.mcrop(0, SamplerState.MinFilter, TextureFilter.None);
						m_rd.mcrop(0, SamplerState.MagFilter, TextureFilter.None);
					}


					if (clip)
					{
						m_rd.mcroc(previousBitmapClip);
					}
				}
			}
			// For ColorOverBitmap the color fill is drawn after the bitmap, and so over it.
			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				// Color fill rectangle
				qbtso(rect, center, angle, fill, true, !clipBorders);
			}
			// The border is drawn last through mcrir, with the same center and angle. The clip has
			// already been restored by then, so clipArea does not apply to it.
			if (borderType != BorderType.Disable && 0 < borderWidth)
			{
				// Border
				m_rd.mcrir(rect, new ElvaRo.RenderingDefinitions.PointFloat(center.X, center.Y), angle, (global::tcwtj)borderType, borderWidth, outerBorderColor, innerBorderColor);
			}
		}
	}
}

/*
 * Draws the map parts of an XY view: background images placed by longitude and latitude, map
 * layers in priority order with their regions and lines, and map labels with optional overlap
 * culling. mtvpn sorts layers by priority, picks fill and line settings per layer type, and sends
 * regions to mtvpp or draws line segments itself. mtvpq calls mtvpr for the map's own X axis, and
 * mtvpr draws mtuyi items, then labels and their shadows. mtvpt and mtvpu fill rectangles with
 * color and/or bitmap, restoring any clip rectangle they set; mtvpu adds origin, rotation, an
 * inner border inset and a border.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Maps;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Methods for Rendering Engine internal use

		/// <summary>
		/// firstLayer and lastLayer are inclusive positions in the sorted draw order, not layer
		/// indices, so both must lie within 0..mubla.Length-1.
		/// </summary>
		private void mtvpn(Map map, int firstLayer, int lastLayer)
		{
			// An empty range or a missing XY view means there is nothing to draw.
			if (lastLayer < firstLayer || m_viewXY == null)
				return;

			// mtxxx holds the cached item array of each layer, indexed by layer index; without it
			// no layer can be drawn.
			if (m_viewXY.mtxxx == null)
				return;

			int layerCount = map.mubla.Length;
			List<int> priorities = new List<int>(layerCount);
			for (int i = 0; i < layerCount; i++)
			{
				if (map.mubla[i] != null)
					priorities.Add(map.mubla[i].m_iPriority);
			}
			// Slots are filled from the top down, so the layer with the smallest priority number
			// lands at the highest position. Example: priorities 5,2,5 for layers 0,1,2 give
			// order[2]=1 on the first pass, then order[1]=0 and order[0]=2, so order is [2,0,1].
			int slot = layerCount - 1;
			int[] order = new int[layerCount];
			while (0 < priorities.Count)
			{
				int lowest = int.MaxValue; // Find the smallest priority number.
				for (int i = 0; i < priorities.Count; i++)
				{
					if (priorities[i] < lowest)
						lowest = priorities[i];
				}
				// The list is rebuilt below with only the priorities greater than the current
				// minimum, so each pass places every layer sharing that minimum and the loop ends
				// once every non-null layer has a slot.
				priorities.Clear();

				for (int i = 0; i < map.mubla.Length; i++)
				{
					if (map.mubla[i] == null)
						continue;
					int priority = map.mubla[i].m_iPriority;
					if (priority == lowest) //!< Has this priority
						order[slot--] = i; //!< Put the index on top of the array.
					else if (lowest < priority)
						priorities.Add(priority);
				}
			}

			for (int position = firstLayer; position <= lastLayer; position++) //!< Go through all visible layers.
			{
				int layerIndex = order[position];
				if (map.mubla[layerIndex] == null || !map.mubla[layerIndex].m_bVisible)
					continue;
				MapLayer layer = map.mubla[layerIndex];
				bool fillVisible = false, showLine = false;
				LineStyle lineStyle = null;
				// Lake, Land and Other take fill and line flags from their option sets; River and
				// Road have no fill and show lines unless the layer's own draw style is None.
				switch (layer.m_layerType)
				{
				case MapLayer.LayerType.Lake:
					fillVisible = map.m_lakeOptions.m_bFillVisible;
					showLine = map.m_lakeOptions.m_bShowLine;
					lineStyle = map.m_lakeOptions.m_lineStyle;
					break;
				case MapLayer.LayerType.Land:
					fillVisible = map.m_landOptions.m_bFillVisible;
					showLine = map.m_landOptions.m_bShowLine;
					lineStyle = map.m_landOptions.m_lineStyle;
					break;
				case MapLayer.LayerType.River:
					showLine = (((layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.None));
					lineStyle = map.m_riverOptions.m_lineStyle;
					break;
				case MapLayer.LayerType.Road:
					showLine = (((layer as LineLayer).m_lineDrawStyle != Map.DrawStyle.None));
					lineStyle = map.m_roadOptions.m_lineStyle;
					break;
				case MapLayer.LayerType.Other:
					fillVisible = map.m_otherOptions.m_bFillVisible;
					showLine = map.m_otherOptions.m_bShowLine;
					lineStyle = map.m_otherOptions.m_lineStyle;
					break;
				default:
					break;
				}
				// Individual draw style forces lines on and clears the shared style, so each
				// region or line later uses its own style.
				if (layer is RegionLayer)
				{
					if ((layer as RegionLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
					{
						lineStyle = null;
						showLine = true;
					}
				}
				else
					if (layer is LineLayer)
					if ((layer as LineLayer).m_lineDrawStyle == Map.DrawStyle.Individual)
					{
						lineStyle = null;
						showLine = true;
					}
				// Only the first item is tested: if it is a Region, every item goes to mtvpp with
				// highlight false; otherwise the layer's line geometry from mtxxy is drawn when
				// lines are shown.
				MapItem[] items = m_viewXY.mtxxx[layerIndex];
				if (items != null && 0 < items.Length && items[0] is Region)
				{
					for (int itemCount = items.Length, k = 0; k < itemCount; k++)
						mtvpp(map, layer, fillVisible, showLine, false, items[k] as Region);
				}
				else if (showLine && m_viewXY.mtxxy != null)
				{
					Line[] lines = m_viewXY.mtxxy[layerIndex];
					if (lines != null)
					{
						LineLayer lineLayer = layer as LineLayer;
						if (lines != null)
						{
							// The value read here is passed back to mtten at 142, after the loop,
							// because the loop may change it per line.
							bool antialias = m_rd.mttem();

							// With a shared style one antialias setting covers all lines; in
							// Individual mode lineStyle is null here and each line sets its own at
							// 136.
							if (lineStyle != null)
								m_rd.mtten(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
							int lineCount = lines.Length;
							for (int k = 0; k < lineCount; k++)
							{
								Line line = lines[k];
								// Lines without a segment array are skipped.
								if (line.mtypg != null)
								{
									if (lineLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
									{
										lineStyle = line.m_lineStyle;
										m_rd.mtten(lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
									}
									for (int segmentCount = line.mtypg.Length, s = 0; s < segmentCount; s++) //!< Draw all line segments.
										m_rd.mttde(line.mtypg[s]);
								}
							}
							m_rd.mtten(antialias);
						}
					}
				}
			}
		}
		/// <summary>
		/// Each visible background image is stretched over its longitude/latitude box. Nothing is
		/// drawn unless the map, both its axes (mtywy for X, mtywz for Y) and a non-empty
		/// background list exist.
		/// </summary>
		private void mtvpo(Map map)
		{
			if (map == null || map.mtywy == null || map.mtywz == null || map.m_listBackground == null ||
				map.m_listBackground.Count < 1)
				return;

			AxisX axisX = map.mtywy;
			for (int count = map.m_listBackground.Count, i = 0; i < count; i++)
			{
				MapBackground background = map.m_listBackground[i];
				if (background == null || !background.m_bVisible || background.mtxce == null)
					continue;
				// When mtuyc is set, jjkrh.mttkn receives the cached image handle by reference
				// before it is checked.
				if (mtuyc)
					jjkrh.mttkn(this, ref background.mtqro);
				// A negative handle means none exists yet; it is also recreated from the image and
				// alpha when mtrqc returns true, and stored back on the background for later
				// frames.
				if (background.mtqro < 0 || m_rd.mtrqc(background.mtqro)) //!< Specific bitmap context.
					background.mtqro = m_rd.mtqig(background.mtxce, background.m_iImageAlpha);

				RectangleRD rect;
				rect = new RectangleRD();

				// Map coordinates are turned into screen values, then swapped so that left <=
				// right and top <= bottom. Example: if min latitude maps to y=300 and max to
				// y=100, bottom=300 and top=100 need no swap, giving height 200.
				float left = axisX.mtyav(background.m_dLongitudeMin, false, null);
				float right = axisX.mtyav(background.m_dLongitudeMax, false, null);
				float bottom = map.mtywz.mtyav(background.m_dLatitudeMin);
				float top = map.mtywz.mtyav(background.m_dLatitudeMax);
				if (right < left)
				{
					float temp = left;
					left = right;
					right = temp;
				}
				if (bottom < top)
				{
					float temp = bottom;
					bottom = top;
					top = temp;
				}
				rect.Size = new SizeFloat(right - left, bottom - top);
				rect.Location = new PointFloat(left, top);
				// Coordinates are truncated to whole pixels, e.g. left 10.7 becomes 10 and width
				// 50.9 becomes 50.
				RectangleRD pixelRect = new RectangleRD((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
				// Linear filtering is requested only when an antialias level is set.
				if (m_renderOptions.m_uiAntiAliasLevel != 0)
				{
					m_rd.mudvb(0, SamplerState.MinFilter, TextureFilter.Linear);
					m_rd.mudvb(0, SamplerState.MagFilter, TextureFilter.Linear);
				}

				// Both axes' reversal flags are passed so the image is mirrored along a reversed
				// axis.
				mtutr = !m_rd.mtrqc(background.mtqro);
				m_rd.mtqhs(background.mtqro, (int)pixelRect.Left, (int)pixelRect.Top, (int)pixelRect.Width, (int)pixelRect.Height,
					map.mtywy.m_bReversed, map.mtywz.m_bReversed);
			}
		}
		/// <summary>
		/// Draws one region: its fill or highlight first, then its borderlines. mtvpn passes
		/// highlight as false.
		/// </summary>
		private void mtvpp(Map map, MapLayer layer, bool fillVisible, bool showLine, bool highlight,
			Region region)
		{
			// The fill part runs when fills are shown or when this region is the map's mublr
			// region.
			if (fillVisible || (map.mublr      != null && region == map.mublr))
			{
				if (region.mubrw != null)
				{
					Fill fill = null;
					bool antialiasFill = false;
					// fill stays null for River, Road and other types; the Options branch at 256
					// uses it.
					switch (layer.m_layerType)
					{
					case MapLayer.LayerType.Lake:
						fill = map.m_lakeOptions.m_fill;
						antialiasFill = map.m_lakeOptions.m_bAntialiasFill;
						break;
					case MapLayer.LayerType.Land:
						fill = map.m_landOptions.m_fill;
						antialiasFill = map.m_landOptions.m_bAntialiasFill;
						break;
					case MapLayer.LayerType.Other:
						fill = map.m_otherOptions.m_fill;
						antialiasFill = map.m_otherOptions.m_bAntialiasFill;
						break;
					}

					// The calls from here to mttdk at 279 bracket the fill draws; flagged entries
					// of mubru, the region's holes per the comment below, are passed to mtteq.
					m_rd.mtten(antialiasFill);
					m_rd.mttdh(mtuuc, 0);

					region.mubrw.muect();
					m_rd.mttdg(region.mubrw);

					if (region.mubrv != null && 0 < region.mubrv.Length)
					{
						for (int i = 0; i < region.mubrv.Length; i++)
						{
							if (region.mubrv[i]) //extra holes
								m_rd.mtteq(region.mubru[i]);
						}
					}
					RegionLayer regionLayer = layer as RegionLayer;
					// area is the region's drawing bounding box, with width and height taken as
					// max minus min.
					RectangleRD area = new RectangleRD((float)region.DrawMinX, (float)region.DrawMinY, (float)(region.DrawMaxX - region.DrawMinX),
						(float)(region.DrawMaxY - region.DrawMinY));
					m_rd.mtten(antialiasFill);
					// mtuqv's color and gradient are saved because the branch at 265 overwrites
					// them; they are put back at 274 only when that branch ran.
					ColorRD savedColor = mtuqv.mtsnw;
					GradientFill savedGradient = mtuqv.m_enumGradientFillType;
					mtuqv.m_enumGradientFillType = GradientFill.Solid;
					if (fillVisible)
					{
						// Individual style fills with the region's own m_fillArea; Options style
						// uses the fill picked by layer type above.
						if (regionLayer.m_drawStyleRegion == Map.DrawStyle.Individual)
						{
							if (region.m_fillArea.mtuos != null)
								region.m_fillArea.mtuos.muect();
							if (region.m_fillArea.mtuou != null)
								region.m_fillArea.mtuou.muect();
							mtvpt(area, region.m_fillArea, false, RectangleRD.Empty);
						}
						else if (regionLayer.m_drawStyleRegion == Map.DrawStyle.Options)
						{
							if (fill.mtuos != null)
								fill.mtuos.muect();
							if (fill.mtuou != null)
								fill.mtuou.muect();
							mtvpt(area, fill, false, RectangleRD.Empty);
						}
					}
					else
					{
						// Reached only for the mublr region when fills are off: mtuqv gets a color
						// built from SWP_HIDEWINDOW and its current color, with a solid gradient,
						// for the highlight draw at 273.
						mtuqv.mtsnw = ColorRD.FromArgb(SWP_HIDEWINDOW, mtuqv.mtsnw);
						mtuqv.m_enumGradientFillType = GradientFill.Solid;
					}
					if (mtuqv.mtuos != null)
						mtuqv.mtuos.muect();
					if (mtuqv.mtuou != null)
						mtuqv.mtuou.muect();
					// The highlight fill is drawn only for the mublr region, with a highlight mode
					// set and highlight requested by the caller.
					if (map.mublr == region && map.m_mouseOverHighLight != Highlight.None && highlight)
						mtvpt(area, mtuqv, false, RectangleRD.Empty);
					if (!fillVisible)
					{
						mtuqv.mtsnw = savedColor;
						mtuqv.m_enumGradientFillType = savedGradient;
					}
					m_rd.mttdk();
				}
			}
			// Borderlines are the region's mubrt line arrays; layers that are not RegionLayers
			// stop after mttdk.
			if (showLine && 0 < region.mubrt.Length)
			{
				m_rd.mttdk();
				if ((layer as RegionLayer) == null)
					return;
				bool antialias = false;
				if ((layer as RegionLayer) != null)
				{
					RegionLayer regionLayer = layer as RegionLayer;
					// Antialias comes from the layer type's line style in Options mode, from the
					// region's border style in Individual mode, and is false otherwise.
					if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Options)
					{
						switch (layer.m_layerType)
						{
						case MapLayer.LayerType.Lake:
							antialias = map.m_lakeOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
							break;
						case MapLayer.LayerType.Land:
							antialias = map.m_landOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
							break;
						case MapLayer.LayerType.Other:
							antialias = map.m_otherOptions.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
							break;
						default:
							break;
						}
					}
					else if (regionLayer.m_lineDrawStyle == Map.DrawStyle.Individual)
						antialias = region.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal;
				}
				int borderCount = region.mubrt.Length;
				m_rd.mtten(antialias);
				// For the mublr region each border is drawn in the layer type's line color
				// (mtuqv's color for other types), then its previous color is put back if it
				// differed; the return keeps the borders from being drawn twice.
				if (map.mublr == region && map.m_mouseOverHighLight != Highlight.None) // if this is focused object.
				{
					int borderColor = mtuqv.mtsnw.mtssf(); //border color.
					if (layer.m_layerType == MapLayer.LayerType.Lake)
						borderColor = map.m_lakeOptions.m_lineStyle.mtsnw.mtssf();
					else if (layer.m_layerType == MapLayer.LayerType.Land)
						borderColor = map.m_landOptions.m_lineStyle.mtsnw.mtssf();
					else if (layer.m_layerType == MapLayer.LayerType.Other)
						borderColor = map.m_otherOptions.m_lineStyle.mtsnw.mtssf();
					for (int i = 0; i < borderCount; i++) //!< Draw a highlighted borderline of region.
					{
						// mudzh returns the color the border had before, which is used to restore
						// it after drawing.
						int previousColor = m_rd.mudzh(region.mubrt[i], borderColor); //!< Set color
						m_rd.mttde(region.mubrt[i]);
						if (previousColor != borderColor)
							m_rd.mudzh(region.mubrt[i], previousColor);
					}
					return;
				}
				for (int i = 0; i < borderCount; i++)
					m_rd.mttde(region.mubrt[i]);//!< Draw all borderline of region.
			}
		}
		/// <summary>
		/// Draws only for the map's own X axis. Line maps, or maps whose optimization is not
		/// Display, draw only when m_iRenderIntensitySeriesBeforeLayerIndex is not -1.
		/// </summary>
		private void mtvpq(AxisX axisX)
		{
			Map map = m_viewXY.m_map;
			if (map != null)
			{
				if ((map.m_mapType == Map.MapTypes.Line) || (map.m_drawOptimization != Map.DrawOptimization.Display))
				{
					if (map.m_iRenderIntensitySeriesBeforeLayerIndex == -1)
						return;
				}
				if (map.mtywy == axisX) // This is the horizontal axis of map.
				{
					mtvpr(map);
				}
			}
		}
		/// <summary>
		/// mtuyd, mtuye, mtuyf and mtuyg are read in step by index, so each needs at least
		/// mtuyd.Count entries.
		/// </summary>
		private void mtvpr(Map map)
		{
			// The items are drawn with antialiasing off; true is restored only if it was on, and
			// 426 turns it off at the end either way.
			bool antialias = m_rd.mttem();
			m_rd.mtten(false); //!< Draw without antialiasing.

			{
				int itemCount = mtuyi.Count;
				for (int i = 0; i < itemCount; i++)
					m_rd.mttde(mtuyi[i]);
			}
			if (antialias)
				m_rd.mtten(true);

			int labelCount = mtuyd.Count;
			if (!map.m_bOverlapLabels)
			{
				// Culling is recomputed only when mtuyc is set; otherwise the lists kept in
				// map.mublv and map.mublw are drawn again. It is greedy, first label wins: for
				// labels A, B, C where B overlaps A and C overlaps only B, A and C are placed
				// because B never was.
				if (mtuyc)
				{
					map.mublv = new List<jjkoa>(labelCount);
					map.mublw = new List<jjkoa>(labelCount * 8);

					List<RectangleRD> placedRects = new List<RectangleRD>(labelCount);
					List<double> placedAngles = new List<double>(labelCount);
					int placedCount = 0;
					for (int i = 0; i < labelCount; i++)
					{
						jjkoa label = mtuyd[i];
						RectangleRD labelRect = mtuye[i];
						double labelAngle = mtuyf[i];

						bool overlaps = false;
						for (int k = 0; k < placedCount; k++)
						{
							RectangleRD placedRect = placedRects[k];
							double placedAngle = placedAngles[k];
							// Each candidate is compared with every label already placed, using
							// both rectangles and their angles.
							if (MathRoutines.mtwkk(placedRect, placedAngle, labelRect, labelAngle))
							{
								overlaps = true;
								break;
							}
						}
						if (!overlaps)
						{
							map.mublv.Add(label);
							placedRects.Add(labelRect);
							placedAngles.Add(labelAngle);
							// Only placed labels contribute shadow items, taken from the matching
							// mtuyg entry.
							map.mublw.AddRange(mtuyg[i].mtxcn(label));
							placedCount++;
						}
					}

				}

				// mublw is null until culling has run once; shadows are drawn before labels so the
				// labels appear on top.
				if (map.mublw != null)
				{
					if (0 < map.mublw.Count)
						m_rd.mttdr(map.mublw, false);
					m_rd.mttdr(map.mublv, false);
				}
			}
			else
			{
				// With overlapping allowed, every label and its shadows are drawn with no culling.
				List<jjkoa> shadows = new List<jjkoa>(labelCount * 8);
				for (int i = 0; i < labelCount; i++)
				{
					jjkoa label = mtuyd[i];
					shadows.AddRange(mtuyg[i].mtxcn(label));
				}
				if (0 < shadows.Count)
					m_rd.mttdr(shadows, false);
				m_rd.mttdr(mtuyd, false);
			}
			// mtuqz is advanced once per render while a blinking highlight has a target region.
			if (m_viewXY.m_map.m_mouseOverHighLight == Highlight.Blink && m_viewXY.m_map.mublr != null)
				mtuqz++;

			m_rd.mtten(false);
		}

		/// <summary>
		/// Fills the graph area mtxxm with m_fillGraph, clipped to mtxxn, unless there is no fill
		/// or its style is None.
		/// </summary>
		private void mtvps()
		{
			if (m_viewXY != null)
			{
				if (m_viewXY.m_fillGraph != null && m_viewXY.m_fillGraph.m_enumStyle != RectFillStyle.None)
					mtvpt(m_viewXY.mtxxm, m_viewXY.m_fillGraph, true, m_viewXY.mtxxn);
			}
		}
		/// <summary>
		/// Plain styles draw only the color part through mtvdb; Bitmap adds the image after it, and
		/// ColorOverBitmap draws the image first and the color at 487 on top. When clip is set, the
		/// clip rectangle is set and restored around each part separately.
		/// </summary>
		private void mtvpt(RectangleRD rect, Fill fill, bool clip, RectangleRD clipRect)
		{
			if (m_rd == null || fill == null)
				return;

			if (fill.m_enumStyle == RectFillStyle.None)
				return;

			RectangleRD previousClip = RectangleRD.Empty;
			if (clip) // has clipping
			{
				previousClip = m_rd.mttdu();
				m_rd.mttdv(clipRect);
			}

			if (fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
				mtvdb(rect, 0d, fill, true, clip);

			if (clip)
				m_rd.mttdv(previousClip);

			if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				RectangleRD previousBitmapClip = RectangleRD.Empty;
				if (clip)
				{
					previousBitmapClip = m_rd.mttdu();
					m_rd.mttdv(clipRect);
				}
				// The image handle is cached on the bitmap fill the same way as for map
				// backgrounds.
				if (fill.m_bitmapFill.mtqro < 0 || m_rd.mtrqc(fill.m_bitmapFill.mtqro)) //!< Specific bitmap context.
					fill.m_bitmapFill.mtqro = m_rd.mtqig(fill.m_bitmapFill.mtubm, fill.m_bitmapFill.m_iImageAlpha);
				RectangleRD pixelRect = new RectangleRD((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);

				// The fill's smoothing filter is applied only with antialiasing, and reset to None
				// after the draw.
				if (m_renderOptions.m_uiAntiAliasLevel != 0)
				{
					m_rd.mudvb(0, SamplerState.MinFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
					m_rd.mudvb(0, SamplerState.MagFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
				}

				mtutr = m_rd.mtteh(pixelRect, rect, fill.m_bitmapFill.mtqro, (jjkmz)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.mtubj, fill.m_bitmapFill.mtubk, fill.m_bitmapFill.mtubi, 0d, 0f);

				if (m_renderOptions.m_uiAntiAliasLevel != 0)
				{
					m_rd.mudvb(0, SamplerState.MinFilter, TextureFilter.None);
					m_rd.mudvb(0, SamplerState.MagFilter, TextureFilter.None);
				}
				if (clip)
					m_rd.mttdv(previousBitmapClip);
			}

			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
				mtvdb(rect, 0d, fill, true, clip);
		}
		/// <summary>
		/// fill is dereferenced without a null check, so callers must pass one. flag is negated
		/// before being passed to mtvdb.
		/// </summary>
		internal void mtvpu(RectangleRD rect, PointFloat origin, Fill fill, bool clip, RectangleRD clipRect, double angle, BorderType borderType, float borderWidth, ColorRD borderColor, ColorRD borderColor2, bool flag)
		{
			if (m_rd == null)
				return;
			// With no fill and no visible border, nothing is drawn and no clip is touched.
			if (fill.m_enumStyle == RectFillStyle.None)
			{
				if (borderType == BorderType.None || borderWidth <= 0f)
					return;
			}

			RectangleRD previousClip = RectangleRD.Empty;
			if (clip) // has clipping
			{
				previousClip = m_rd.mttdu();
				m_rd.mttdv(clipRect);
			}

			// borderRect keeps the full rectangle for the border at 585, while an inner border
			// shrinks the fill by its width on each side. Example: 100x40 with width 5 gives a
			// 90x30 fill at +5,+5; 50x40 with width 30 gives -10x-20, so the bitmap size becomes
			// 1x1.
			RectangleRD borderRect = rect;
			SizeFloat bitmapSize = new SizeFloat(rect.Width, rect.Height);
			if (borderType != BorderType.None && 0f < borderWidth && borderType == BorderType.Inner)
			{
				rect.X += borderWidth;
				rect.Y += borderWidth;
				rect.Width -= borderWidth * 2.0F;
				rect.Height -= borderWidth * 2.0F;
				// If the border thickness is too large the fill might not even be visible.
				if (rect.Width < 1f && rect.Height < 1f)
					bitmapSize = new SizeFloat(1, 1);
				else if (rect.Width < 1f)
					bitmapSize = new SizeFloat(1, rect.Height);
				else if (rect.Height < 1f)
					bitmapSize = new SizeFloat(rect.Width, 1);
			}

			if (fill.m_enumStyle != RectFillStyle.None && fill.m_enumStyle != RectFillStyle.ColorOverBitmap)
				mtvdb(rect, origin, angle, fill, true, !flag);

			if (clip)
				m_rd.mttdv(previousClip);

			if (fill.m_enumStyle == RectFillStyle.Bitmap || fill.m_enumStyle == RectFillStyle.ColorOverBitmap) // From images
			{
				if (fill.m_bitmapFill != null)
				{
					RectangleRD previousBitmapClip = RectangleRD.Empty;
					if (clip)
					{
						previousBitmapClip = m_rd.mttdu();
						m_rd.mttdv(clipRect);
					}
					if (fill.m_bitmapFill.mtqro < 0 || m_rd.mtrqc(fill.m_bitmapFill.mtqro)) //!< Specific bitmap context.
						fill.m_bitmapFill.mtqro = m_rd.mtqig(
							fill.m_bitmapFill.mtubm, fill.m_bitmapFill.m_iImageAlpha);

					// Without a smoothing filter or antialiasing, Point sampling is used; the
					// reset to None at 571 happens only in the first case.
					if ((TextureFilter)fill.m_bitmapSmoothingFilter != TextureFilter.None && m_renderOptions.m_uiAntiAliasLevel != 0)
					{
						m_rd.mudvb(0, SamplerState.MinFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
						m_rd.mudvb(0, SamplerState.MagFilter, (TextureFilter)fill.m_bitmapSmoothingFilter);
					}
					else
					{
						m_rd.mudvb(0, SamplerState.MinFilter, TextureFilter.Point);
						m_rd.mudvb(0, SamplerState.MagFilter, TextureFilter.Point);
					}
					float innerBorder = 0f;
					if (borderType == BorderType.Inner)
						innerBorder = borderWidth;
					// Stretch moves the center by an origin offset, e.g. origin.X 0 on width 100
					// gives X offset 50, passed through mtsmt with the angle in radians and
					// truncated to whole pixels, then anchors the image at its middle.
					if (fill.m_bitmapFill.m_enumLayout == BitmapLayout.Stretch)
					{
						PointFloat center = new PointFloat(rect.X + rect.Width / 2.0F, rect.Y + rect.Height / 2.0F);
						PointFloat offset = new PointFloat((0.5f - origin.X) * rect.Width, (origin.Y - 0.5f) * rect.Height);
						PointFloat rotated = MathRoutines.mtsmt(new PointFloat(offset.X, offset.Y), MathRoutines.DegreesAsRadians(angle));
						center.X += (int)rotated.X;
						center.Y -= (int)rotated.Y;
						mtutr = m_rd.mtteh(new PointFloat(0.5f, 0.5f), center, bitmapSize, fill.m_bitmapFill.mtqro, (jjkmz)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.mtubj, fill.m_bitmapFill.mtubk, fill.m_bitmapFill.mtubi, angle, innerBorder);
					}
					else
					{
						// Other layouts keep the geometric center and pass the origin through as
						// the anchor.
						PointFloat center = new PointFloat(rect.X + rect.Width / 2.0F, rect.Y + rect.Height / 2.0F);
						mtutr = m_rd.mtteh(new PointFloat(origin.X, origin.Y), center, bitmapSize, fill.m_bitmapFill.mtqro, (jjkmz)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.mtubj, fill.m_bitmapFill.mtubk, fill.m_bitmapFill.mtubi, angle, innerBorder);
					}
					if ((TextureFilter)fill.m_bitmapSmoothingFilter != TextureFilter.None && m_renderOptions.m_uiAntiAliasLevel != 0)
					{
						m_rd.mudvb(0, SamplerState.MinFilter, TextureFilter.None);
						m_rd.mudvb(0, SamplerState.MagFilter, TextureFilter.None);
					}
					if (clip)
						m_rd.mttdv(previousBitmapClip);
				}
			}
			if (fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
			{
				mtvdb(rect, origin, angle, fill, true, !flag);
			}
			// The border is drawn last, over the fill, using the unshrunk rectangle.
			if (borderType != BorderType.None && 0f < borderWidth)
				m_rd.mttdx(borderRect, new PointFloat(origin.X, origin.Y), angle, (jjknb)borderType, borderWidth, borderColor, borderColor2);
		}

		#endregion // Methods for Rendering Engine internal use
	}
}

/*
 * Draws one XY legend box. It places and frames the box, then builds a flat list of entries whose
 * makeup depends on the box's categorization. Horizontal layouts lay the entries out row by row
 * and other layouts column by column, and the resulting draw items are rendered in one clipped
 * batch. Two parallel lists drive the layout: items holds every entry, including heading entries,
 * while itemObjects holds only the series or layers behind non-heading entries. qbukx draws a
 * filled, bordered box with an optional shadow; it widens the view's nvjlz rectangle while drawing
 * and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : global::System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, global::System.IDisposable
    {
		private void qbukw(int legendBoxIndex)
		{
			// legendBoxIndex must be a valid index into m_listLegendBoxes. An invisible box draws
			// nothing at all, not even its frame.
			LegendBoxXY legendBox = this.m_viewXY.m_listLegendBoxes[legendBoxIndex];
			if (!legendBox.m_bVisible)
			{
				return;
			}
			// qbtsr is called before any nvjjy field is read, so every position and size below is
			// read after that call.
			this.qbtsr(legendBox);
			int left = legendBox.nvjjy.ixmud;
			int top = legendBox.nvjjy.ixmue;
			// The offset is added only when nvjfy is false and an offset exists. For example,
			// nvjjy at (100, 50) with an offset of (10, -5) gives left 110 and top 45.
			if (!legendBox.nvjfy && legendBox.m_offset != null)
			{
				left += legendBox.m_offset.X;
				top += legendBox.m_offset.Y;
			}
			// Inset from the box edge to the cell grid. For example, a border width of 2 and an
			// ixmuh of 4 put the first cell 6 pixels in.
			int contentOffset = legendBox.m_iBorderWidth + legendBox.nvjjy.ixmuh;
			this.qbttu(legendBox, left, top, legendBox.nvjjy.ixmuf, legendBox.nvjjy.ixmug, contentOffset, true);
			// Past the frame, nothing is drawn unless ixmvh or ixmvi holds at least one entry.
			if ((legendBox.nvjjy.ixmvh != null && legendBox.nvjjy.ixmvh.Count > 0) || (legendBox.nvjjy.ixmvi != null && legendBox.nvjjy.ixmvi.Count > 0))
			{
				// Stays true unless some non-intensity series in ixmvh is shown in this box. Only
				// the column-major path passes it on, to qbtsv.
				bool onlyIntensitySeries = true;
				if (legendBox.nvjjy.ixmvh != null)
				{
					foreach (SeriesBaseXY series in legendBox.nvjjy.ixmvh)
					{
						if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
						{
							onlyIntensitySeries = false;
							break;
						}
					}
				}
				// Entries created with a true third argument are headings and have no object in
				// itemObjects. All other entries add one object, so itemObjects is shorter than
				// items by the number of headings.
				List<tcwzf> items = new List<tcwzf>();
				List<object> itemObjects = new List<object>();
				string seriesTitle = "";
				if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
				{
					// With SeriesType categorization, qbuhn fills both lists and receives nvjjy by
					// reference.
					this.qbuhn(ref legendBox.nvjjy, items, itemObjects, legendBoxIndex);
				}
				else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
				{
					// axisIndex counts Y axes in list order and is matched against each series'
					// m_iAssignYAxisIndex.
					int axisIndex = 0;
					if (this.m_viewXY.m_listYAxes != null)
					{
						foreach (AxisY axisY in this.m_viewXY.m_listYAxes)
						{
							if (legendBox.nvjjy.ixmvh != null)
							foreach (SeriesBaseXY series in legendBox.nvjjy.ixmvh)
							{
								// At most one heading, the axis title, is added per axis, and only
								// if a series in ixmvh is assigned to that axis, shown in the
								// legend and placed in this box.
								if (axisIndex == series.m_iAssignYAxisIndex && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
								{
									items.Add(new tcwzf(axisY.m_title.m_strTitleText, RectangleRD.Empty, true));
									break;
								}
							}
							foreach (SeriesBaseXY series in this.m_viewXY.GetSeriesOfAxisY(axisY))
							{
								// A series is listed only when ycjir returns true with its title,
								// and only if it belongs to this box and this axis index. Each one
								// adds an entry and an object together, keeping both lists
								// aligned.
								if (series.ycjir(out seriesTitle) && series.m_iLegendBoxIndex == legendBoxIndex && series.m_iAssignYAxisIndex == axisIndex)
								{
									items.Add(new tcwzf(seriesTitle, RectangleRD.Empty, false));
									itemObjects.Add(series);
								}
							}
							axisIndex++;
						}
					}
					// Intensity layers flagged for legend text are added after all axes, under no
					// heading.
					foreach (PersistentSeriesRenderingLayerBase layer in this.m_viewXY.nvjmb)
					{
						if (layer is PersistentSeriesRenderingIntensityLayer)
						{
							PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
							if (intensityLayer.m_bShowTextInLegendBox)
							{
								items.Add(new tcwzf(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								itemObjects.Add(layer);
							}
						}
					}
				}
				else
				{
					// For any other categorization, every series in ixmvh for which ycjir returns
					// true is listed, with no box-index check here, followed by the same intensity
					// layers.
					if (legendBox.nvjjy.ixmvh != null)
					foreach (SeriesBaseXY series in legendBox.nvjjy.ixmvh)
					{
						if (series.ycjir(out seriesTitle))
						{
							items.Add(new tcwzf(seriesTitle, RectangleRD.Empty, false));
							itemObjects.Add(series);
						}
					}
					foreach (PersistentSeriesRenderingLayerBase layer in this.m_viewXY.nvjmb)
					{
						if (layer is PersistentSeriesRenderingIntensityLayer)
						{
							PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
							if (intensityLayer.m_bShowTextInLegendBox)
							{
								items.Add(new tcwzf(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								itemObjects.Add(layer);
							}
						}
					}
				}
				int itemIndex = 0;
				int objectIndex = 0;
				bool advanceObject;
				bool hasIntensityItems = legendBox.nvjjy.ixmvi != null && legendBox.nvjjy.ixmvi.Count > 0;
				// The intensity scale is shown only if intensity entries exist and the box's scale
				// is visible.
				bool showIntensityScale = hasIntensityItems && legendBox.m_legendBoxIntensityScale.m_bVisible;
				if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// Scroll positions are truncated to whole pixels and are 0 when a scroll bar
					// is absent.
					int scrollX = (legendBox.m_horizontalScrollBar != null) ? ((int)legendBox.m_horizontalScrollBar.Value) : 0;
					int scrollY = (legendBox.m_verticalScrollBar != null) ? ((int)legendBox.m_verticalScrollBar.Value) : 0;
					List<tcwui> drawItems = new List<tcwui>();
					for (int row = 0; row < legendBox.nvjjy.ixmui; row++)
					{
						for (int column = 0; column < legendBox.nvjjy.ixmuk; column++)
						{
							// This break leaves only the column loop. Later rows still run, but
							// each one breaks at its first cell.
							if (itemIndex >= items.Count || objectIndex >= itemObjects.Count)
							{
								break;
							}
							if (items[itemIndex].bephb)
							{
								// Heading cells are handed to qbtth, which decides through
								// advanceObject whether an object is consumed.
								this.qbtth(legendBox, left, top, column, row, legendBox.nvjjy.ixmul, legendBox.nvjjy.ixmuj, scrollX, scrollY, contentOffset, legendBox.nvjjy.ixmuy, legendBox.nvjjx, items, itemIndex, out advanceObject, drawItems);
							}
							else
							{
								advanceObject = true;
								object item = itemObjects[objectIndex];
								ColorRD textColor = legendBox.nvjhp;
								// The text colour defaults to nvjhp. With series title colours
								// enabled, a series uses ylsdv and an intensity layer uses its
								// title's nvjes.
								if (legendBox.m_bUseSeriesTitlesColors)
								{
									if (item is SeriesBaseXY)
									{
										textColor = (item as SeriesBaseXY).ylsdv();
									}
									else if (item is PersistentSeriesRenderingIntensityLayer)
									{
										textColor = (item as PersistentSeriesRenderingIntensityLayer).m_titleItem.nvjes;
									}
								}
								int checkBoxX;
								int checkBoxY;
								int textX;
								int textY;
								int markerX;
								int markerY;
								int scaleX;
								int scaleY;
								this.qbtsu(legendBox, left, top, contentOffset, scrollX, scrollY, row, column, legendBox.nvjjy.ixmuj, legendBox.nvjjy.ixmul, legendBox.nvjjy.ixmum, showIntensityScale, hasIntensityItems, out checkBoxX, out checkBoxY, out textX, out textY, out markerX, out markerY, out scaleX, out scaleY, ref legendBox.nvjjy.ixmvc);
								// Grid and mesh series pass their own visibility, contour width
								// and fill style. Layers instead pass fixed values: visible, width
								// 0.0, White and PalettedByY.
								if (item is IntensityGridSeries || item is IntensityMeshSeries)
								{
									IntensitySeriesBase intensitySeries = item as IntensitySeriesBase;
									this.qbulh(scaleX, scaleY, textX, textY, intensitySeries, legendBox.nvjjy.ixmuz, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.nvjzu, IntensityMeshSeries.tqefr(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strLegendBoxValuesFormat, intensitySeries.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, drawItems, legendBox);
								}
								else if (item is PersistentSeriesRenderingIntensityLayer)
								{
									PersistentSeriesRenderingIntensityLayer intensityLayer = item as PersistentSeriesRenderingIntensityLayer;
									this.qbulh(scaleX, scaleY, textX, textY, intensityLayer, legendBox.nvjjy.ixmuz, true, intensityLayer.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.nvjtw, intensityLayer.m_palette, intensityLayer.m_strLegendBoxValuesFormat, intensityLayer.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, drawItems, legendBox);
								}
								else
								{
									this.qbuls(legendBox, item as SeriesBaseXY, items[itemIndex].bepgz, textColor, legendBox.nvjjy.ixmuz, textX, textY, legendBox.nvjij, markerX, markerY, legendBox.nvjhu, legendBox.nvjhv, checkBoxX, checkBoxY, legendBox.m_bShowCheckboxes, ref drawItems);
								}
							}
							// itemIndex moves on for every cell, but objectIndex moves on only
							// when an object was consumed. For example, with items [H, A, B] and
							// objects [A, B], the indices go from (0,0) to (1,0), then (2,1), then
							// (3,2).
							if (advanceObject)
							{
								objectIndex++;
							}
							itemIndex++;
						}
					}
					// Everything is drawn in one batch, clipped to the rectangle from qbuhp, and
					// the previous clip is restored afterwards. When that rectangle has no area,
					// drawing is skipped.
					RectangleRD clipArea = this.qbuhp(legendBox, true);
					if (clipArea.Height > 0f && clipArea.Width > 0f)
					{
						RectangleRD previousClip = this.oapkn.atqeo();
						this.oapkn.atqep(clipArea);
						this.oapkn.atqen(drawItems);
						this.oapkn.atqep(previousClip);
					}
					// The draw items are disposed whether or not they were drawn. The return keeps
					// the column-major path below from running.
					ExtensionsClass.DisposeAllAndClear<tcwui>(drawItems);
					return;
				}
				int verticalScrollX = (legendBox.m_horizontalScrollBar != null) ? ((int)legendBox.m_horizontalScrollBar.Value) : 0;
				int verticalScrollY = (legendBox.m_verticalScrollBar != null) ? ((int)legendBox.m_verticalScrollBar.Value) : 0;
				List<tcwui> columnDrawItems = new List<tcwui>();
				// Column-major fill: each column is filled top to bottom before moving to the
				// next.
				for (int column = 0; column < legendBox.nvjjy.ixmuk; column++)
				{
					for (int row = 0; row < legendBox.nvjjy.ixmui; row++)
					{
						if (itemIndex >= items.Count || objectIndex >= itemObjects.Count)
						{
							break;
						}
						// A heading item consumes no object, even when its text is empty.
						if (items[itemIndex].bephb)
						{
							advanceObject = false;
							string text = "";
							if (items[itemIndex].bepgz != null)
							{
								text = (items[itemIndex].bepgz ?? "");
							}
							// Header position, for example: left 110, contentOffset 6, column 1,
							// cell width ixmul 80 and no scroll give headerX 196.
							int headerX = left + contentOffset + column * legendBox.nvjjy.ixmul - verticalScrollX;
							int headerY = top + contentOffset + row * legendBox.nvjjy.ixmuj - verticalScrollY;
							RectangleRD textBounds = this.oapfv(text, legendBox.nvjjy.ixmuy);
							RectangleRD headerRect = new RectangleRD((float)headerX, (float)headerY, textBounds.Width, textBounds.Height);
							// The header is drawn only when qbuho returns true. If qbuho narrowed
							// the rectangle below the measured text width, qbuhm shortens the text
							// to fit.
							if (this.qbuho(legendBox, ref headerRect, false))
							{
								if (headerRect.Width < textBounds.Width)
								{
									this.qbuhm(ref text, legendBox.nvjjy.ixmuy, new LightningChart.kerwn(this.oapfv.Invoke), ref headerRect, headerX);
								}
								tcwui headerItem = new tcwui(legendBox, null, text, new PointFloat((float)headerX, (float)headerY), legendBox.nvjjy.ixmuy, legendBox.nvjjx, tcwsy.ucyjj, tcwsy.ucyjj, 0.0, ref items[itemIndex].bepha);
								// fppvw keeps the full measured text size, even when the rectangle
								// was narrowed.
								headerItem.fppvw = textBounds;
								columnDrawItems.Add(headerItem);
							}
						}
						else
						{
							object item = itemObjects[objectIndex];
							advanceObject = true;
							ColorRD textColor = legendBox.nvjhp;
							// Unlike the row-major path, this path recolours only series and never
							// layer titles.
							if (legendBox.m_bUseSeriesTitlesColors && item is SeriesBaseXY)
							{
								textColor = (item as SeriesBaseXY).ylsdv();
							}
							int checkBoxX;
							int checkBoxY;
							int textX;
							int textY;
							int markerX;
							int markerY;
							int scaleX;
							int scaleY;
							// qbtsv receives onlyIntensitySeries where the row-major path passes
							// hasIntensityItems to qbtsu.
							this.qbtsv(legendBox, left, top, contentOffset, verticalScrollX, verticalScrollY, row, column, legendBox.nvjjy.ixmuj, legendBox.nvjjy.ixmul, legendBox.nvjjy.ixmum, showIntensityScale, onlyIntensitySeries, out checkBoxX, out checkBoxY, out textX, out textY, out markerX, out markerY, out scaleX, out scaleY, ref legendBox.nvjjy.ixmvc);
							if (item is IntensityGridSeries || item is IntensityMeshSeries)
							{
								IntensitySeriesBase intensitySeries = item as IntensitySeriesBase;
								// The column-major path calls qbulg, which takes ixmup and false
								// in place of the values format string that qbulh receives.
								this.qbulg(scaleX, scaleY, intensitySeries, legendBox.nvjjy.ixmuz, legendBox.nvjjy.ixmup, false, textX, textY, intensitySeries.m_bVisible, intensitySeries.m_bShowInLegendBox, intensitySeries.m_contourLineStyle.m_dWidth, intensitySeries.nvjzu, IntensityMeshSeries.tqefr(intensitySeries), intensitySeries.m_title, intensitySeries.m_palette, intensitySeries.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, columnDrawItems, legendBox);
							}
							else if (item is PersistentSeriesRenderingIntensityLayer)
							{
								PersistentSeriesRenderingIntensityLayer intensityLayer = item as PersistentSeriesRenderingIntensityLayer;
								this.qbulg(scaleX, scaleY, intensityLayer, legendBox.nvjjy.ixmuz, legendBox.nvjjy.ixmup, false, textX, textY, true, intensityLayer.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer.m_titleItem.nvjtw, intensityLayer.m_palette, intensityLayer.m_strUnitsText, 4, legendBox.nvjjy.ixmun, ref legendBox.nvjjy.ixmvc, ref legendBox.nvjjy.ixmvd, ref legendBox.nvjjy.ixmve, items, columnDrawItems, legendBox);
							}
							else
							{
								this.qbuls(legendBox, item as SeriesBaseXY, items[itemIndex].bepgz, textColor, legendBox.nvjjy.ixmuz, textX, textY, legendBox.nvjij, markerX, markerY, legendBox.nvjhu, legendBox.nvjhv, checkBoxX, checkBoxY, legendBox.m_bShowCheckboxes, ref columnDrawItems);
							}
						}
						if (advanceObject)
						{
							objectIndex++;
						}
						itemIndex++;
					}
				}
				RectangleRD columnClipArea = this.qbuhp(legendBox, true);
				if (columnClipArea.Height > 0f && columnClipArea.Width > 0f)
				{
					RectangleRD previousColumnClip = this.oapkn.atqeo();
					this.oapkn.atqep(columnClipArea);
					this.oapkn.atqen(columnDrawItems);
					this.oapkn.atqep(previousColumnClip);
				}
				ExtensionsClass.DisposeAllAndClear<tcwui>(columnDrawItems);
			}
		}
		internal void qbukx(int x, int y, int width, int height, int margin, ref RectangleRD bounds, Shadow shadow, int borderWidth, ColorRD borderColor, Fill fill)
		{
			// Saves nvjlz truncated to whole pixels. It is put back once the box is drawn, so the
			// temporary value below never outlives this call.
			RectangleRD savedViewArea = new RectangleRD((float)((int)this.m_viewXY.nvjlz.X), (float)((int)this.m_viewXY.nvjlz.Y), (float)((int)this.m_viewXY.nvjlz.Width), (float)((int)this.m_viewXY.nvjlz.Height));
			// Worked example: width 100, height 50, margin 5 and a visible shadow offset of (-3,
			// 4). totalWidth is 110 + 3 = 113, totalHeight is 60 + 4 = 64, and areaLeft moves 3 to
			// the left.
			int totalWidth = width + margin * 2;
			int totalHeight = height + margin * 2;
			int areaLeft = x;
			int areaTop = y;
			if (shadow.m_bVisible)
			{
				totalWidth += Math.Abs(shadow.m_offset.m_iX);
				totalHeight += Math.Abs(shadow.m_offset.m_iY);
				if (shadow.m_offset.m_iX < 0)
				{
					areaLeft += shadow.m_offset.m_iX;
				}
				if (shadow.m_offset.m_iY < 0)
				{
					areaTop += shadow.m_offset.m_iY;
				}
			}
			// nvjlz temporarily covers the box, both margins and the shadow's reach, so that the
			// shadow drawn outside the box still falls within it.
			this.m_viewXY.nvjlz = new RectangleRD((float)(areaLeft - margin), (float)(areaTop - margin), (float)totalWidth, (float)totalHeight);
			if (shadow.m_bVisible)
			{
				// The shadow is drawn first, as a solid colour-only fill, so the box drawn next
				// covers the overlapping part. Its Fill is disposed immediately after use.
				Fill shadowFill = new Fill(null);
				shadowFill.nvjes = shadow.nvjes;
				shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
				shadowFill.m_enumGradientFillType = GradientFill.Solid;
				this.qbukt(new RectangleRD((float)(x + shadow.m_offset.m_iX), (float)(y + shadow.m_offset.m_iY), (float)width, (float)height), shadowFill, true);
				shadowFill.Dispose();
			}
			PointFloat fillCenter = new PointFloat(0.5f, 0.5f);
			RectangleRD boxRect = new RectangleRD((float)x, (float)y, (float)width, (float)height);
			// The box is filled with its gradient centre at (0.5, 0.5) and gets an inner border,
			// using one colour for both border colour arguments.
			this.qbukn(boxRect, fillCenter, fill, true, RectangleRD.Empty, 0.0, BorderType.Inner, borderWidth, borderColor, borderColor);
			this.m_viewXY.nvjlz = savedViewArea;
			// The returned bounds exclude margin and shadow, and the renderer clip is left set to
			// those bounds.
			bounds = new RectangleRD((float)x, (float)y, (float)width, (float)height);
			this.oapkn.atqep(bounds);
		}
	}
}

/*
 * Draws one legend box of an XY view and provides the framed-rectangle helper that draws its
 * frame. RenderLegendBox updates the box layout and draws the frame. It then builds two lists,
 * entries and sources, according to the categorization mode, and walks the layout grid to turn
 * them into render text items. Those items are drawn in one batch clipped to the box and then
 * disposed. It temporarily changes shared view state: m_viewXY.m_bApplyZIndex during Y-axis
 * enumeration, and the mtuzw clip rectangle while drawing. DrawFramedRectangle swaps
 * m_viewXY.m_renderArea while drawing the shadow and border, restores it, and leaves the clip set
 * to the drawn rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode
    {
        #region Private functions
		/// <summary>
		/// Entries and sources run in step but are not one-to-one. Title entries (Y-axis headers)
		/// have no source, so sourceIndex advances only for non-title entries while entryIndex
		/// advances for every entry.
		/// </summary>
		private void RenderLegendBox(int legendBoxIndex)
		{
			LegendBoxXY legendBoxXY = m_viewXY.m_listLegendBoxes[legendBoxIndex];
			// The check box size is recomputed before the visibility test, so a hidden box still
			// gets a current size. Example: base 12 with mtuui 1.5 gives 18; the int cast
			// truncates, so 12 × 1.3 = 15.6 gives 15.
			legendBoxXY.m_iLegendBoxCheckBoxSize = (int)(legendBoxXY.m_iLegendBoxCheckBoxSizeBase * mtuui);
			if (!legendBoxXY.m_bVisible)
			{
				return;
			}
			// The layout must be refreshed first, because every position, size, row and column
			// count below is read from m_layoutData.
			this.UpdateLegendBoxLayout(legendBoxXY);
			int left = legendBoxXY.m_layoutData.m_iX;
			int top = legendBoxXY.m_layoutData.m_iY;
			// The user offset applies only to non-table boxes and only when one is set.
			if (!legendBoxXY.m_bIsTable && legendBoxXY.m_offset != null)
			{
				left += legendBoxXY.m_offset.X;
				top += legendBoxXY.m_offset.Y;
			}
			// Every item position is inset by this amount. Example: border width 1 and padding 4
			// give a margin of 5.
			int margin = legendBoxXY.m_iBorderWidth + legendBoxXY.m_layoutData.m_iPadding;
			this.DrawLegendBoxFrame(legendBoxXY, left, top, legendBoxXY.m_layoutData.m_iWidth, legendBoxXY.m_layoutData.m_iHeight, margin, true);
			// When the box has neither regular nor intensity series, only the frame is drawn.
			if ((legendBoxXY.m_layoutData.m_series != null && legendBoxXY.m_layoutData.m_series.Count > 0) || (legendBoxXY.m_layoutData.m_intensitySeries != null && legendBoxXY.m_layoutData.m_intensitySeries.Count > 0))
			{
				// Stays true unless a non-intensity series shown in this box is found. The value
				// is used only by the vertical position calculation.
				bool onlyIntensitySeries = true;
				if (legendBoxXY.m_layoutData.m_series != null)
				{
					foreach (SeriesBaseXY series in legendBoxXY.m_layoutData.m_series)
					{
						if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
						{
							onlyIntensitySeries = false;
							break;
						}
					}
				}
				List<LegendBoxEntry> entries = new List<LegendBoxEntry>();
				List<object> sources = new List<object>();
				string text = "";
				bool advanceSource;
				ColorRD textColor;
				if (legendBoxXY.m_enumCategorization == LegendBoxCategorization.SeriesType)
				{
					// In SeriesType mode the helper fills entries and sources itself.
					this.CollectSeriesTypeEntries(ref legendBoxXY.m_layoutData, entries, sources, legendBoxIndex);
				}
				else if (legendBoxXY.m_enumCategorization == LegendBoxCategorization.YAxes)
				{
					if (m_viewXY.m_listYAxes != null)
					{
						// Z-index application is switched off while the axes are enumerated and
						// restored afterwards, so the view keeps its previous setting once the
						// entries are built.
						bool applyZIndex = m_viewXY.m_bApplyZIndex;
						m_viewXY.m_bApplyZIndex = false;
						int axisIndex = 0;
						foreach (AxisY axisY in m_viewXY.m_listYAxes)
						{
							// A title entry with the axis title is added when at least one series
							// in this box is assigned to this axis by index. The break keeps it to
							// one title per axis. Title entries add nothing to sources.
							foreach (SeriesBaseXY axisSeries in from x in legendBoxXY.m_layoutData.m_series
							where x.m_bShowInLegendBox && x.m_iLegendBoxIndex == legendBoxIndex
							orderby x.Get_SeriesZIndex()
							select x)
							{
								if (axisSeries.m_iLegendBoxIndex == legendBoxIndex && axisIndex == axisSeries.m_iAssignYAxisIndex)
								{
									entries.Add(new LegendBoxEntry(axisY.m_title.m_strTitleText, RectangleRD.Empty, true));
									break;
								}
							}
							// The axis's own series follow its title, ordered by z index. Only
							// series that yield legend text become entries, each paired with its
							// source object.
							foreach (SeriesBaseXY seriesOfAxis in from x in m_viewXY.GetSeriesOfAxisY(axisY)
							where x.m_bShowInLegendBox && x.m_iLegendBoxIndex == legendBoxIndex
							orderby x.Get_SeriesZIndex()
							select x)
							{
								if (seriesOfAxis.TryGetLegendText(out text))
								{
									entries.Add(new LegendBoxEntry(text, RectangleRD.Empty, false));
									sources.Add(seriesOfAxis);
								}
							}
							axisIndex++;
						}
						m_viewXY.m_bApplyZIndex = applyZIndex;
					}
					// Intensity layers that show text in the legend are appended after all axis
					// groups, with the layer object as their source.
					foreach (PersistentSeriesRenderingLayerBase layer in m_viewXY.m_persistentLayers)
					{
						if (layer is PersistentSeriesRenderingIntensityLayer)
						{
							PersistentSeriesRenderingIntensityLayer intensityLayer = layer as PersistentSeriesRenderingIntensityLayer;
							if (intensityLayer.m_bShowTextInLegendBox)
							{
								entries.Add(new LegendBoxEntry(intensityLayer.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								sources.Add(layer);
							}
						}
					}
				}
				else
				{
					// In any other mode, every series in the layout data is taken in z-index order
					// and kept only if it yields legend text. Intensity layers are then appended
					// as in the Y-axis mode.
					foreach (SeriesBaseXY series in from x in legendBoxXY.m_layoutData.m_series
					orderby x.Get_SeriesZIndex()
					select x)
					{
						if (series.TryGetLegendText(out text))
						{
							entries.Add(new LegendBoxEntry(text, RectangleRD.Empty, false));
							sources.Add(series);
						}
					}
					foreach (PersistentSeriesRenderingLayerBase layer2 in m_viewXY.m_persistentLayers)
					{
						if (layer2 is PersistentSeriesRenderingIntensityLayer)
						{
							PersistentSeriesRenderingIntensityLayer intensityLayer2 = layer2 as PersistentSeriesRenderingIntensityLayer;
							if (intensityLayer2.m_bShowTextInLegendBox)
							{
								entries.Add(new LegendBoxEntry(intensityLayer2.m_titleItem.m_strTitleText, RectangleRD.Empty, false));
								sources.Add(layer2);
							}
						}
					}
				}
				int entryIndex = 0;
				int sourceIndex = 0;
				// The intensity scale is shown only when the layout has intensity series and the
				// box's intensity scale is visible.
				bool hasIntensitySeries = legendBoxXY.m_layoutData.m_intensitySeries != null && legendBoxXY.m_layoutData.m_intensitySeries.Count > 0;
				bool showIntensityScale = hasIntensitySeries && legendBoxXY.m_legendBoxIntensityScale.m_bVisible;
				// Horizontal layouts fill the grid row by row. Every other layout goes on to the
				// column-by-column loop below.
				if (legendBoxXY.m_layout == LegendBoxLayout.HorizontalColumnSpan || legendBoxXY.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// Scroll positions shift items against the box origin; when a scroll bar is
					// absent the offset is 0.
					int scrollX = (legendBoxXY.m_horizontalScrollBar != null) ? ((int)legendBoxXY.m_horizontalScrollBar.Value) : 0;
					int scrollY = (legendBoxXY.m_verticalScrollBar != null) ? ((int)legendBoxXY.m_verticalScrollBar.Value) : 0;
					List<RenderTextItem> textItems = new List<RenderTextItem>();
					for (int row = 0; row < legendBoxXY.m_layoutData.m_iRows; row++)
					{
						for (int column = 0; column < legendBoxXY.m_layoutData.m_iColumns; column++)
						{
							// This break leaves only the column loop, and each later row breaks at
							// once. Example: 5 entries in 3 columns fill row 0 with 3 items and
							// row 1 with 2.
							if (entryIndex >= entries.Count || sourceIndex >= sources.Count)
							{
								break;
							}
							if (entries[entryIndex].m_bIsTitle)
							{
								// The title helper sets advanceSource itself.
								this.AddLegendTitleItem(legendBoxXY, left, top, column, row, legendBoxXY.m_layoutData.m_iWidthColumn, legendBoxXY.m_layoutData.m_iHeightRow, scrollX, scrollY, margin, legendBoxXY.m_layoutData.m_titleFont, legendBoxXY.m_titleTextFormat, entries, entryIndex, out advanceSource, textItems);
							}
							else
							{
								advanceSource = true;
								object source = sources[sourceIndex];
								// The default text color is replaced by the series title color, or
								// the layer's title color, when series title colors are enabled.
								textColor = legendBoxXY.m_rgbaLegendBoxTextColor;
								if (legendBoxXY.m_bUseSeriesTitlesColors)
								{
									if (source is SeriesBaseXY)
									{
										textColor = (source as SeriesBaseXY).GetTitleColor();
									}
									else if (source is PersistentSeriesRenderingIntensityLayer)
									{
										textColor = (source as PersistentSeriesRenderingIntensityLayer).m_titleItem.m_rgba;
									}
								}
								int itemX;
								int itemY;
								int textX;
								int textY;
								int symbolX;
								int symbolY;
								int scaleX;
								int scaleY;
								this.GetHorizontalItemPositions(legendBoxXY, left, top, margin, scrollX, scrollY, row, column, legendBoxXY.m_layoutData.m_iHeightRow, legendBoxXY.m_layoutData.m_iWidthColumn, legendBoxXY.m_layoutData.m_bCheckboxVisibility, showIntensityScale, hasIntensitySeries, out itemX, out itemY, out textX, out textY, out symbolX, out symbolY, out scaleX, out scaleY, ref legendBoxXY.m_layoutData.m_scaleRuler);
								// Grid and mesh intensity series draw as a palette scale item
								// using the series' own visibility, contour and fill settings.
								if (source is IntensityGridSeries || source is IntensityMeshSeries)
								{
									IntensitySeriesBase intensitySeriesBase = source as IntensitySeriesBase;
									this.AddIntensityItemHorizontal(scaleX, scaleY, textX, textY, intensitySeriesBase, legendBoxXY.m_layoutData.m_fLegendBoxSeriesTextInnerSpacing, intensitySeriesBase.m_bVisible, intensitySeriesBase.m_bShowInLegendBox, intensitySeriesBase.m_contourLineStyle.m_dWidth, intensitySeriesBase.ContourLineColor, IntensityMeshSeries.GetFillStyle(intensitySeriesBase), intensitySeriesBase.m_title, intensitySeriesBase.m_palette, intensitySeriesBase.m_strUnitsText, 4, legendBoxXY.m_layoutData.m_rgbaEdited, ref legendBoxXY.m_layoutData.m_scaleRuler, ref legendBoxXY.m_layoutData.m_scaleUnits, ref legendBoxXY.m_layoutData.m_scaleTextColor, entries, textItems, legendBoxXY, false);
								}
								else if (source is PersistentSeriesRenderingIntensityLayer)
								{
									PersistentSeriesRenderingIntensityLayer intensityLayer3 = source as PersistentSeriesRenderingIntensityLayer;
									// Layers have no contour or fill settings, so fixed values are
									// passed: always visible, zero contour width, white,
									// PalettedByY.
									this.AddIntensityItemHorizontal(scaleX, scaleY, textX, textY, intensityLayer3, legendBoxXY.m_layoutData.m_fLegendBoxSeriesTextInnerSpacing, true, intensityLayer3.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer3.m_titleItem.m_title, intensityLayer3.m_palette, intensityLayer3.m_strUnitsText, 4, legendBoxXY.m_layoutData.m_rgbaEdited, ref legendBoxXY.m_layoutData.m_scaleRuler, ref legendBoxXY.m_layoutData.m_scaleUnits, ref legendBoxXY.m_layoutData.m_scaleTextColor, entries, textItems, legendBoxXY, false);
								}
								else
								{
									// Every other source draws as a regular series item with
									// symbol, text and optional check box.
									this.AddSeriesLegendItem(legendBoxXY, source as SeriesBaseXY, entries[entryIndex].m_strItemText, textColor, legendBoxXY.m_layoutData.m_fLegendBoxSeriesTextInnerSpacing, textX, textY, legendBoxXY.m_iLegendBoxCheckBoxSize, symbolX, symbolY, legendBoxXY.m_checkedSeries, legendBoxXY.m_uncheckedSeries, itemX, itemY, legendBoxXY.m_layoutData.m_iHeightRow, legendBoxXY.m_bShowCheckboxes, ref textItems);
								}
							}
							if (advanceSource)
							{
								sourceIndex++;
							}
							entryIndex++;
						}
					}
					// The clip covers the legend box. When its width or height is zero nothing is
					// drawn, but the items are still disposed. The previous clip is restored after
					// drawing.
					RectangleRD clipRect = this.GetLegendBoxClipRectangle(legendBoxXY, true);
					if (clipRect.Height > 0f && clipRect.Width > 0f)
					{
						RectangleRD previousClip = mtuzw.GetClipRectangle();
						mtuzw.SetClipRectangle(clipRect);
						mtuzw.DrawTextItems(textItems);
						mtuzw.SetClipRectangle(previousClip);
					}
					ExtensionsClass.DisposeAllAndClear<RenderTextItem>(textItems);
					return;
				}
				// Non-horizontal layouts fill the grid column by column, so consecutive entries
				// run down a column first.
				int scrollX2 = (legendBoxXY.m_horizontalScrollBar != null) ? ((int)legendBoxXY.m_horizontalScrollBar.Value) : 0;
				int scrollY2 = (legendBoxXY.m_verticalScrollBar != null) ? ((int)legendBoxXY.m_verticalScrollBar.Value) : 0;
				List<RenderTextItem> textItems2 = new List<RenderTextItem>();
				for (int column2 = 0; column2 < legendBoxXY.m_layoutData.m_iColumns; column2++)
				{
					for (int row2 = 0; row2 < legendBoxXY.m_layoutData.m_iRows; row2++)
					{
						if (entryIndex >= entries.Count || sourceIndex >= sources.Count)
						{
							// This break leaves only the row loop, so each later column breaks at
							// once.
							break;
						}
						if (entries[entryIndex].m_bIsTitle)
						{
							// Titles here are positioned inline rather than through the title
							// helper, and they consume no source. Example: left 10, margin 5,
							// column 1, column width 80 and no scroll give titleX 95. titleY gets
							// one extra pixel.
							advanceSource = false;
							string titleText = "";
							if (entries[entryIndex].m_strItemText != null)
							{
								titleText = (entries[entryIndex].m_strItemText ?? "");
							}
							int titleX = left + margin + column2 * legendBoxXY.m_layoutData.m_iWidthColumn - scrollX2;
							int titleY = top + margin + row2 * legendBoxXY.m_layoutData.m_iHeightRow - scrollY2 + 1;
							RectangleRD titleSize = this.mtuvd.Invoke(titleText, legendBoxXY.m_layoutData.m_titleFont);
							RectangleRD titleRect = new RectangleRD((float)titleX, (float)titleY, titleSize.Width, titleSize.Height);
							// Empty titles, and titles that ClipToLegendBox rejects, are skipped.
							// A title narrower after clipping than its measured width is shortened
							// by FitTextToWidth to fit the clipped rectangle.
							if (titleText.Length > 0 && this.ClipToLegendBox(legendBoxXY, ref titleRect, false))
							{
								if (titleRect.Width < titleSize.Width)
								{
									this.FitTextToWidth(ref titleText, legendBoxXY.m_layoutData.m_titleFont, new MeasureTextHandler(this.mtuvd.Invoke), ref titleRect, titleX);
								}
								RenderTextItem titleItem = new RenderTextItem(legendBoxXY, null, titleText, new PointFloat((float)titleX, (float)titleY), legendBoxXY.m_layoutData.m_titleFont, legendBoxXY.m_titleTextFormat, TextAlignmentRD.Near, TextAlignmentRD.Near, 0.0, ref entries[entryIndex].m_titleColor);
								// The item keeps the full measured size, not the clipped
								// rectangle.
								titleItem.m_textRect = titleSize;
								textItems2.Add(titleItem);
							}
						}
						else
						{
							object source2 = sources[sourceIndex];
							advanceSource = true;
							textColor = legendBoxXY.m_rgbaLegendBoxTextColor;
							// Only series take their title color here. Intensity layers keep the
							// default text color in this layout.
							if (legendBoxXY.m_bUseSeriesTitlesColors && source2 is SeriesBaseXY)
							{
								textColor = (source2 as SeriesBaseXY).GetTitleColor();
							}
							int itemX2;
							int itemY2;
							int textX2;
							int textY2;
							int symbolX2;
							int symbolY2;
							int scaleX2;
							int scaleY2;
							// The vertical variant receives onlyIntensitySeries where the
							// horizontal one receives hasIntensitySeries.
							this.GetVerticalItemPositions(legendBoxXY, left, top, margin, scrollX2, scrollY2, row2, column2, legendBoxXY.m_layoutData.m_iHeightRow, legendBoxXY.m_layoutData.m_iWidthColumn, legendBoxXY.m_layoutData.m_bCheckboxVisibility, showIntensityScale, onlyIntensitySeries, out itemX2, out itemY2, out textX2, out textY2, out symbolX2, out symbolY2, out scaleX2, out scaleY2, ref legendBoxXY.m_layoutData.m_scaleRuler);
							// Shifts series items down by one pixel, matching the one-pixel offset
							// added to title rows.
							itemY2++;
							if (source2 is IntensityGridSeries || source2 is IntensityMeshSeries)
							{
								IntensitySeriesBase intensitySeriesBase2 = source2 as IntensitySeriesBase;
								this.AddIntensityItemVertical(scaleX2, scaleY2, intensitySeriesBase2, legendBoxXY.m_layoutData.m_fLegendBoxSeriesTextInnerSpacing, legendBoxXY.m_layoutData.m_iLegendBoxSeriesTextOuterSpacing, false, textX2, textY2, intensitySeriesBase2.m_bVisible, intensitySeriesBase2.m_bShowInLegendBox, intensitySeriesBase2.m_contourLineStyle.m_dWidth, intensitySeriesBase2.ContourLineColor, IntensityMeshSeries.GetFillStyle(intensitySeriesBase2), intensitySeriesBase2.m_title, intensitySeriesBase2.m_palette, intensitySeriesBase2.m_strUnitsText, 4, legendBoxXY.m_layoutData.m_rgbaEdited, ref legendBoxXY.m_layoutData.m_scaleRuler, ref legendBoxXY.m_layoutData.m_scaleUnits, ref legendBoxXY.m_layoutData.m_scaleTextColor, entries, textItems2, legendBoxXY);
							}
							else if (source2 is PersistentSeriesRenderingIntensityLayer)
							{
								PersistentSeriesRenderingIntensityLayer intensityLayer4 = source2 as PersistentSeriesRenderingIntensityLayer;
								this.AddIntensityItemVertical(scaleX2, scaleY2, intensityLayer4, legendBoxXY.m_layoutData.m_fLegendBoxSeriesTextInnerSpacing, legendBoxXY.m_layoutData.m_iLegendBoxSeriesTextOuterSpacing, false, textX2, textY2, true, intensityLayer4.m_bShowTextInLegendBox, 0.0, ColorRD.White, SurfaceFillStyle.PalettedByY, intensityLayer4.m_titleItem.m_title, intensityLayer4.m_palette, intensityLayer4.m_strUnitsText, 4, legendBoxXY.m_layoutData.m_rgbaEdited, ref legendBoxXY.m_layoutData.m_scaleRuler, ref legendBoxXY.m_layoutData.m_scaleUnits, ref legendBoxXY.m_layoutData.m_scaleTextColor, entries, textItems2, legendBoxXY);
							}
							else
							{
								this.AddSeriesLegendItem(legendBoxXY, source2 as SeriesBaseXY, entries[entryIndex].m_strItemText, textColor, legendBoxXY.m_layoutData.m_fLegendBoxSeriesTextInnerSpacing, textX2, textY2, legendBoxXY.m_iLegendBoxCheckBoxSize, symbolX2, symbolY2, legendBoxXY.m_checkedSeries, legendBoxXY.m_uncheckedSeries, itemX2, itemY2, legendBoxXY.m_layoutData.m_iHeightRow, legendBoxXY.m_bShowCheckboxes, ref textItems2);
							}
						}
						if (advanceSource)
						{
							sourceIndex++;
						}
						entryIndex++;
					}
				}
				// Same batch draw as the horizontal path: clipped to the box, previous clip
				// restored, items disposed.
				RectangleRD clipRect2 = this.GetLegendBoxClipRectangle(legendBoxXY, true);
				if (clipRect2.Height > 0f && clipRect2.Width > 0f)
				{
					RectangleRD previousClip2 = mtuzw.GetClipRectangle();
					mtuzw.SetClipRectangle(clipRect2);
					mtuzw.DrawTextItems(textItems2);
					mtuzw.SetClipRectangle(previousClip2);
				}
				ExtensionsClass.DisposeAllAndClear<RenderTextItem>(textItems2);
			}
		}
		/// <summary>
		/// Draws an optional shadow and a bordered, filled rectangle. On return clipRect holds the
		/// rectangle and is set as the active clip, so later drawing by the caller is confined to
		/// it.
		/// </summary>
		internal void DrawFramedRectangle(int x, int y, int width, int height, int margin, ref ElvaRo.RenderingDefinitions.RectangleRD clipRect, Shadow shadow, int borderWidth, ElvaRo.RenderingDefinitions.ColorRD borderColor, Fill fill)
		{
			// The saved render area has its coordinates truncated to whole numbers, so the value
			// restored at the end is the truncated one.
			ElvaRo.RenderingDefinitions.RectangleRD previousRenderArea = new ElvaRo.RenderingDefinitions.RectangleRD((float)((int)m_viewXY.m_renderArea.X), (float)((int)m_viewXY.m_renderArea.Y), (float)((int)m_viewXY.m_renderArea.Width), (float)((int)m_viewXY.m_renderArea.Height));
			// The temporary area covers the rectangle plus the margin on both sides plus the
			// shadow offset. Example: width 100 and margin 5 give 110; a shadow offset of (-3, 4)
			// makes it 113 wide and 4 taller, and moves its left edge 3 further left.
			int areaWidth = width + margin * 2;
			int areaHeight = height + margin * 2;
			int areaX = x;
			int areaY = y;
			if (shadow.m_bVisible)
			{
				areaWidth += Math.Abs(shadow.m_offset.m_iX);
				areaHeight += Math.Abs(shadow.m_offset.m_iY);
				if (shadow.m_offset.m_iX < 0)
				{
					areaX += shadow.m_offset.m_iX;
				}
				if (shadow.m_offset.m_iY < 0)
				{
					areaY += shadow.m_offset.m_iY;
				}
			}
			// The area origin is moved out by the margin so that the frame and shadow lie inside
			// the render area while they are drawn.
			m_viewXY.m_renderArea = new ElvaRo.RenderingDefinitions.RectangleRD((float)(areaX - margin), (float)(areaY - margin), (float)areaWidth, (float)areaHeight);
			if (shadow.m_bVisible)
			{
				Fill shadowFill = new Fill(null);
				shadowFill.m_rgba = shadow.m_rgba;
				shadowFill.m_enumStyle = RectFillStyle.ColorOnly;
				shadowFill.m_enumGradientFillType = GradientFill.Solid;
				// The shadow is the same size as the rectangle, shifted by the offset, and is
				// filled before the rectangle so the rectangle covers it. The temporary fill is
				// disposed right after use.
				this.FillRectangle(new ElvaRo.RenderingDefinitions.RectangleRD((float)(x + shadow.m_offset.m_iX), (float)(y + shadow.m_offset.m_iY), (float)width, (float)height), shadowFill, true);
				shadowFill.Dispose();
			}
			// The half-pixel origin is passed to DrawRectangle along with the rectangle.
			ElvaRo.RenderingDefinitions.PointFloat pointOrigin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
			ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD((float)x, (float)y, (float)width, (float)height);
			// The border is drawn as an inner border, with the same color passed for both border
			// color arguments.
			this.DrawRectangle(rect, pointOrigin, fill, true, ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0.0, BorderType.Inner, borderWidth, borderColor, borderColor);
			// Restored only after both the shadow and the rectangle are drawn.
			m_viewXY.m_renderArea = previousRenderArea;
			clipRect = new ElvaRo.RenderingDefinitions.RectangleRD((float)x, (float)y, (float)width, (float)height);
			mtuzw.SetClipRectangle(clipRect);
		}
		#endregion
	}
}

/*
 * Measures, positions and reserves space for the legend boxes of an XY view. Arrange runs the
 * flow: MeasureLegendBox gives each box fresh rendering variables, a size, a row/column grid and
 * intensity-scale anchor points; UpdateAutoSpacing turns those sizes into edge and per-graph
 * spaces; PositionLegendBox works out screen coordinates; then the spaces are gathered again. The
 * instance methods share the view in m_view, the chart size fields and the last-size fields, which
 * decide whether a box is re-anchored or keeps its dragged position. Static helpers measure
 * palette scales, format palette values and compute anchored positions; UpdateChartLegendBox uses
 * them to size, scroll and place one chart-level box.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using PointInt = ElvaRo.WinForms.Charting.PointInt;
using System;
using System.Collections.Generic;

internal class LegendBoxXYLayout
{
	/// <summary>
	/// The view being laid out. Arrange sets it and Clear drops it. UpdateAutoSpacing,
	/// MeasureLegendBox and PositionLegendBox all dereference it, so Arrange must run before any of
	/// them.
	/// </summary>
	private ViewXY m_view;

	internal const string FreeformLinesText = "Freeform lines";

	internal const string PointLinesText = "Point lines";

	internal const string SampleDataText = "Sample data";

	internal const string SampleDataBlockText = "Sample data block";

	internal const string ConstantLinesText = "Constant lines";

	internal const string BarsText = "Bars";

	internal const string BandsText = "Bands";

	internal const string AreasText = "Areas";

	internal const string HighLowsText = "High/Low's";

	internal const string IntensityGridsText = "Intensity grids";

	internal const string IntensityMeshesText = "Intensity meshes";

	internal const string PolygonsText = "Polygons";

	internal const string PersistenceLayersText = "Persistence layers";

	internal const string StockText = "Stock";

	internal const string LineCollectionText = "Line Collection";

	internal const int Spacing = 4;

	/// <summary>
	/// The chart width and height, truncated to whole pixels by the most recent measure or position
	/// call. MeasureItems uses this width or height as the space that a spanning layout must wrap
	/// into.
	/// </summary>
	private int m_chartWidth;

	private int m_chartHeight;

	/// <summary>
	/// Both last-size fields start at double.MinValue, so the first PositionLegendBox call always
	/// sees a size change and computes the box's anchored position instead of reusing stored
	/// coordinates.
	/// </summary>
	private double m_lastHeight = double.MinValue;

	private double m_lastWidth = double.MinValue;

	/// <summary>
	/// The largest box height at the top edge. RightSpace, BottomSpace and LeftSpace do the same
	/// for their edges, using height at the top and bottom edges and width at the sides.
	/// UpdateAutoSpacing rebuilds all four only when the view's auto-spacing flag is set; otherwise
	/// they keep their earlier values.
	/// </summary>
	internal float TopSpace;

	internal float RightSpace;

	internal float BottomSpace;

	internal float LeftSpace;

	/// <summary>
	/// One reserved height per graph slot: one slot for Layered, one per Y segment for Segmented,
	/// one per Y axis for Stacked. UpdateAutoSpacing reallocates these arrays on every run where
	/// graph slots apply, so earlier values never carry over.
	/// </summary>
	internal float[] GraphTopSpaces;

	internal float[] GraphBottomSpaces;

	internal float ExtraSpace;

	/// <summary>
	/// Entry point for one layout pass. It returns at once when the view has no legend boxes,
	/// leaving the space fields untouched. Measuring must finish for every box before spacing is
	/// gathered, because UpdateAutoSpacing reads the sizes that MeasureLegendBox writes into each
	/// box's rendering variables.
	/// </summary>
	public void Arrange(ViewXY view, LightningChart.dgjsu measureText, double width, double height, int margin, float scale)
	{
		m_view = view;
		if (m_view.m_listLegendBoxes == null || m_view.m_listLegendBoxes.Count < 1)
		{
			return;
		}
		for (int i = 0; i < m_view.m_listLegendBoxes.Count; i++)
		{
			if (m_view.m_listLegendBoxes[i] != null)
			{
				// Rebinds the box to this view before anything is measured, so that later reads
				// through the box's parent refer to the current view.
				m_view.m_listLegendBoxes[i].ChangeParentChartNode(m_view);
			}
			if (m_view.m_listLegendBoxes[i] != null)
			{
				// Scales the base checkbox size into nvjij. For example, a base of 12 at scale 1.5
				// gives 18; the cast truncates, so 13 × 1.5 = 19.5 becomes 19. Row height, item
				// widths and title offsets all read nvjij.
				m_view.m_listLegendBoxes[i].nvjij = (int)((float)m_view.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSizeBase * scale);
			}
			// Called for null entries too. MeasureLegendBox returns false for them without doing
			// any work.
			MeasureLegendBox(i, measureText, width, height, margin, scale);
		}
		// The first spacing pass runs once every box has its measured size.
		UpdateAutoSpacing();
		// Positions are computed only after all sizes are known, because the anchored coordinates
		// depend on each box's measured width and height.
		for (int i = 0; i < m_view.m_listLegendBoxes.Count; i++)
		{
			PositionLegendBox(i, measureText, width, height, margin);
		}
		// Gathers the spaces again after positioning, using the same rendering variables that the
		// boxes now hold.
		UpdateAutoSpacing();
	}

	public void Clear()
	{
		m_view = null;
	}

	public void UpdateAutoSpacing()
	{
		// With auto-spacing off, the method returns before touching any field, so the edge and
		// graph spaces keep their previous values.
		if (!m_view.m_bAutoSpaceLegendBoxes)
		{
			return;
		}
		TopSpace = 0f;
		RightSpace = 0f;
		BottomSpace = 0f;
		LeftSpace = 0f;
		bool hasGraphSpaces = false;
		// Defaults to Layered, but that default only matters when an axis layout exists; without
		// one, the else branch clears the arrays and graph slots stay disabled.
		YAxesLayout yAxesLayout = YAxesLayout.Layered;
		if (m_view.m_axisLayout != null)
		{
			yAxesLayout = m_view.m_axisLayout.m_YAxesLayout;
			// A Segmented layout with a null or empty segment list matches none of the three
			// branches. In that case the arrays keep whatever they held, hasGraphSpaces stays
			// false, and graph-anchored boxes reserve nothing.
			if (yAxesLayout == YAxesLayout.Segmented && m_view.m_axisLayout.m_listYAxisSegments != null && 0 < m_view.m_axisLayout.m_listYAxisSegments.Count)
			{
				GraphTopSpaces = new float[m_view.m_axisLayout.m_listYAxisSegments.Count];
				GraphBottomSpaces = new float[m_view.m_axisLayout.m_listYAxisSegments.Count];
				hasGraphSpaces = true;
			}
			else if (yAxesLayout == YAxesLayout.Layered)
			{
				GraphTopSpaces = new float[1];
				GraphBottomSpaces = new float[1];
				hasGraphSpaces = true;
			}
			else if (yAxesLayout == YAxesLayout.Stacked && m_view.m_listYAxes != null && 0 < m_view.m_listYAxes.Count)
			{
				GraphTopSpaces = new float[m_view.m_listYAxes.Count];
				GraphBottomSpaces = new float[m_view.m_listYAxes.Count];
				hasGraphSpaces = true;
			}
		}
		else
		{
			// With no axis layout, the graph arrays are dropped. The graph-anchored cases below
			// then skip because hasGraphSpaces is false.
			GraphTopSpaces = null;
			GraphBottomSpaces = null;
		}
		// Checked after the array setup, so the reset arrays are left in place even when there are
		// no boxes.
		if (m_view.m_listLegendBoxes == null)
		{
			return;
		}
		foreach (LegendBoxXY legendBox in m_view.m_listLegendBoxes)
		{
			if (legendBox == null)
			{
				continue;
			}
			// The reserved height adds the border on both sides to cyjlg, which MeasureLegendBox
			// fills with the box height. For example, cyjlg 60 with border 2 gives 64. The width
			// comes from the rendering variable m_iHeight, which MeasureLegendBox fills with the
			// box width.
			int height = legendBox.m_renderingVariables.cyjlg + legendBox.m_iBorderWidth * 2;
			int width = legendBox.m_renderingVariables.m_iHeight;
			// Each edge keeps the maximum over all boxes anchored to it. Two top boxes of heights
			// 40 and 64 give TopSpace 64, not 104.
			switch (legendBox.m_position)
			{
			case LegendBoxPosition.TopLeft:
			case LegendBoxPosition.TopCenter:
			case LegendBoxPosition.TopRight:
				if (TopSpace < height)
				{
					TopSpace = height;
				}
				break;
			case LegendBoxPosition.BottomLeft:
			case LegendBoxPosition.BottomCenter:
			case LegendBoxPosition.BottomRight:
				if (BottomSpace < height)
				{
					BottomSpace = height;
				}
				break;
			case LegendBoxPosition.LeftCenter:
				if (LeftSpace < width)
				{
					LeftSpace = width;
				}
				break;
			// Boxes in the graph's margin center count toward the side space only when graph slots
			// exist, unlike LeftCenter and RightCenter, which always count.
			case LegendBoxPosition.GraphLeftMarginCenter:
				if (hasGraphSpaces && LeftSpace < width)
				{
					LeftSpace = width;
				}
				break;
			case LegendBoxPosition.RightCenter:
				if (RightSpace < width)
				{
					RightSpace = width;
				}
				break;
			case LegendBoxPosition.GraphRightMarginCenter:
				if (hasGraphSpaces && RightSpace < width)
				{
					RightSpace = width;
				}
				break;
			// Graph-anchored boxes reserve height per slot. GetSegmentIndex maps the box's segment
			// index into the array, and any index outside the slot list uses slot 0.
			case LegendBoxPosition.GraphTopLeft:
			case LegendBoxPosition.GraphTopCenter:
			case LegendBoxPosition.GraphTopRight:
				if (hasGraphSpaces)
				{
					int index = GetSegmentIndex(yAxesLayout, legendBox);
					if (GraphTopSpaces[index] < height)
					{
						GraphTopSpaces[index] = height;
					}
				}
				break;
			case LegendBoxPosition.GraphBottomLeft:
			case LegendBoxPosition.GraphBottomCenter:
			case LegendBoxPosition.GraphBottomRight:
				if (hasGraphSpaces)
				{
					int index = GetSegmentIndex(yAxesLayout, legendBox);
					if (GraphBottomSpaces[index] < height)
					{
						GraphBottomSpaces[index] = height;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Layered layouts always use slot 0. For stacked layouts an index outside the Y axis list
	/// falls back to 0. For segmented layouts an index outside the segment list falls back to 0.
	/// </summary>
	private int GetSegmentIndex(YAxesLayout yAxesLayout, LegendBoxXY legendBox)
	{
		if (yAxesLayout == YAxesLayout.Layered)
		{
			return 0;
		}
		if (yAxesLayout == YAxesLayout.Stacked)
		{
			if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_view.m_listYAxes.Count)
			{
				return legendBox.m_iSegmentIndex;
			}
		}
		else if (yAxesLayout == YAxesLayout.Segmented)
		{
			if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_view.m_axisLayout.m_listYAxisSegments.Count)
			{
				return legendBox.m_iSegmentIndex;
			}
		}
		return 0;
	}

	/// <summary>
	/// Computes one box's size, grid and scale anchors, and stores them in freshly created
	/// rendering variables. It returns false for a null or hidden box. Rendering variables are
	/// replaced before the visibility check, so a hidden box still gets new, unfilled variables;
	/// the fields at the end are written only for visible boxes.
	/// </summary>
	private bool MeasureLegendBox(int legendBoxIndex, LightningChart.dgjsu measureText, double width, double height, int margin, float scale)
	{
		// Stored on the instance so that MeasureItems can receive the chart extent it wraps
		// spanning layouts into.
		m_chartWidth = (int)width;
		m_chartHeight = (int)height;
		LegendBoxXY legendBox = m_view.m_listLegendBoxes[legendBoxIndex];
		if (legendBox == null)
		{
			return false;
		}
		// A new tcwzu is built on every measure, so values from an earlier pass never leak into
		// this one.
		legendBox.m_renderingVariables = new tcwzu(legendBox, measureText, scale);
		if (!legendBox.m_bVisible)
		{
			return false;
		}
		int titleHeight = 0;
		int unitsHeight = 0;
		int labelHeight = 0;
		float itemWidth = 0f;
		int itemHeight = 0;
		int titleLineCount = 0;
		PointInt titlePosition = default(PointInt);
		PointInt scalePosition = default(PointInt);
		PointInt unitsPosition = default(PointInt);
		SharedFont itemFont = legendBox.nvjip;
		SharedFont categoryFont = legendBox.nvjkb;
		SharedFont unitsFont = legendBox.nvjir;
		SharedFont valueFont = legendBox.nvjiq;
		// Text heights come from tcwzt.yfelm for the item and category fonts, and they seed the
		// row height below.
		int itemTextHeight = tcwzt.yfelm(itemFont, measureText);
		int categoryTextHeight = tcwzt.yfelm(categoryFont, measureText);
		// The row height is the item text height. Categorized layouts also take the category font
		// height into account, and checkboxes need nvjij + 4. For example, item 14, category 16
		// and checkbox 18 give max(14, 16, 22) = 22.
		int rowHeight = itemTextHeight;
		if (legendBox.m_enumCategorization != LegendBoxCategorization.Explicit)
		{
			rowHeight = Math.Max(itemTextHeight, categoryTextHeight);
		}
		if (legendBox.m_bShowCheckboxes)
		{
			rowHeight = Math.Max(rowHeight, legendBox.nvjij + 4);
		}
		// Created on demand so that the ToArray and foreach calls over the view's layers never
		// meet null.
		if (m_view.nvjmb == null)
		{
			m_view.nvjmb = new List<PersistentSeriesRenderingLayerBase>();
		}
		// Intensity items are the intensity series returned by rovmp for this box, followed by
		// every layer in nvjmb. The layers are not filtered by legend box index here.
		List<IntensitySeriesBase> intensitySeries = new List<IntensitySeriesBase>(m_view.rovmp(legendBoxIndex));
		List<object> intensityItems = new List<object>(intensitySeries.Count + m_view.nvjmb.Count);
		intensityItems.AddRange(intensitySeries.ToArray());
		intensityItems.AddRange(m_view.nvjmb.ToArray());
		int layerCount = 0;
		// A palette scale is drawn only if the box has a visible intensity scale and there is at
		// least one intensity item.
		bool showScale = legendBox.m_legendBoxIntensityScale != null && legendBox.m_legendBoxIntensityScale.m_bVisible && 0 < intensityItems.Count;
		// True when the box shows no series other than intensity ones. MeasureIntensityItemWidth
		// only adds icon width in vertical layouts when other series exist.
		bool noOtherSeries = true;
		IList<SeriesBaseXY> seriesList = m_view.rovmq(legendBoxIndex);
		foreach (SeriesBaseXY series in seriesList)
		{
			if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox)
			{
				noOtherSeries = false;
				break;
			}
		}
		// The ref variables below accumulate maxima across all intensity items, so one wide title
		// or label widens the scale area for every item.
		if (0 < intensityItems.Count)
		{
			int titleWidth = 0;
			int unitsWidth = 0;
			int maxMinLabelWidth = 0;
			int minLabelWidth = 0;
			int maxLastLabelWidth = 0;
			int minLabelHeight = 0;
			int lastLabelWidth = 0;
			// The scale border counts twice, once on each side of the scale bar.
			int scaleBorder = legendBox.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;
			bool hasLabels = false;
			foreach (object item in intensityItems)
			{
				ValueRangePalette palette = null;
				BorderedFilledTitle title = null;
				string unitsText = "";
				if (item is IntensitySeriesBase)
				{
					IntensitySeriesBase series = item as IntensitySeriesBase;
					// Series hidden from the legend contribute nothing to the scale measurement.
					if (!series.m_bShowInLegendBox)
					{
						continue;
					}
					palette = series.m_palette;
					title = series.m_title;
					unitsText = series.m_strUnitsText;
				}
				else
				{
					// Only intensity layers are handled. layerCount counts each one even when its
					// text is hidden, and MeasureItems later uses that count to add a category
					// row.
					if (!(item is PersistentSeriesRenderingIntensityLayer))
					{
						continue;
					}
					layerCount++;
					PersistentSeriesRenderingIntensityLayer layer = item as PersistentSeriesRenderingIntensityLayer;
					if (!layer.m_bShowTextInLegendBox)
					{
						continue;
					}
					palette = layer.m_palette;
					title = layer.m_titleItem.nvjtw;
					unitsText = layer.m_strUnitsText;
				}
				// With a scale shown, the full scale measurement runs. Otherwise only the title
				// line count is tracked, and it is used for title placement.
				if (showScale)
				{
					MeasureIntensityScale(legendBox, legendBox.m_legendBoxIntensityScale, noOtherSeries, legendBox.m_layout, 4, itemFont, unitsFont, valueFont, scaleBorder, item, palette, title, unitsText, measureText, ref titleWidth, ref titleHeight, ref unitsWidth, ref unitsHeight, ref maxMinLabelWidth, ref labelHeight, ref minLabelWidth, ref maxLastLabelWidth, ref minLabelHeight, ref lastLabelWidth, ref itemWidth, ref itemHeight, ref titleLineCount);
					hasLabels |= HasPaletteLabels(palette);
				}
				else
				{
					// Splits on '\n' only. A title "Level\nHigh" counts as two lines, and
					// titleLineCount keeps the largest count over all items.
					string[] lines = title.m_strTitleText.Split(new char[]
					{
						'\n'
					});
					if (titleLineCount < lines.Length)
					{
						titleLineCount = lines.Length;
					}
				}
			}
			// Runs once, after every item has been measured, and turns the accumulated maxima into
			// the title, scale and units anchor points.
			if (showScale)
			{
				LayoutIntensityScale(legendBox, legendBox.m_legendBoxIntensityScale, titleWidth, titleHeight, unitsWidth, unitsHeight, maxMinLabelWidth, labelHeight, minLabelWidth, maxLastLabelWidth, minLabelHeight, lastLabelWidth, (int)itemWidth, itemHeight, hasLabels, unitsFont, scaleBorder, measureText, ref titlePosition, ref scalePosition, ref unitsPosition);
			}
			else if (legendBox.m_bShowCheckboxes)
			{
				// With no scale, the title sits right of the checkbox and is centered vertically
				// in the row. For example, nvjij 18, row 22 and text 14 give X = 26 and Y = 11 − 7
				// = 4.
				titlePosition.X = legendBox.nvjij + 8;
				titlePosition.Y = rowHeight / 2 - itemTextHeight / 2;
			}
		}
		// The row height has a floor of 5 plus twice the caller's margin (margin 3 gives 11), and
		// it must also fit the tallest intensity item measured above.
		rowHeight = Math.Max(rowHeight, 5 + margin * 2);
		rowHeight = Math.Max(rowHeight, itemHeight);
		// The grid defaults to 1×1 with a column width of 1. MeasureItems only raises these values
		// or replaces them with the computed grid.
		int columns = 1;
		int rows = 1;
		int columnWidth = 1;
		MeasureItems(legendBox, m_view, m_chartWidth, m_chartHeight, seriesList, measureText, (int)itemWidth, itemFont, categoryFont, rowHeight, intensityItems, layerCount, legendBoxIndex, ref columns, ref rows, ref columnWidth);
		// From here on, margin is the inner padding of the box (border + 5). The change is local
		// and does not affect the margin that Arrange passes to PositionLegendBox.
		margin = legendBox.m_iBorderWidth + 5;
		// Dragging switches the box to Manual positioning. A mouse resize of an auto-sized box
		// turns auto-size off, calls xychf, and replaces the spanning layouts with their fixed
		// forms, so later passes keep the size the user set.
		if (legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
		{
			legendBox.wugeu(LegendBoxPosition.Manual);
		}
		else if (legendBox.m_bAllowMouseResize && legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
		{
			legendBox.m_bAutoSize = false;
			legendBox.xychf();
			if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				legendBox.m_layout = LegendBoxLayout.Horizontal;
			}
			else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
			{
				legendBox.m_layout = LegendBoxLayout.Vertical;
			}
		}
		int boxHeight;
		int boxWidth;
		// Auto-size uses the grid size plus padding. For example, 3 rows × 20 plus 2 × 7 gives 74.
		// Setting nvjie and nvjid means that if auto-size is later turned off, the stored
		// m_iHeight and m_iWidth are used instead of being recomputed.
		if (legendBox.m_bAutoSize)
		{
			boxHeight = rows * rowHeight + 2 * margin;
			boxWidth = columns * columnWidth + 2 * margin;
			legendBox.nvjie = true;
			legendBox.nvjid = true;
		}
		else
		{
			int currentHeight;
			// The first fixed-size measure, where nvjie is still false, adopts the content height
			// once. Later passes use the stored height.
			if (!legendBox.nvjie)
			{
				boxHeight = rows * rowHeight + 2 * margin;
				currentHeight = boxHeight;
				legendBox.nvjie = true;
			}
			else
			{
				currentHeight = legendBox.m_iHeight;
			}
			int currentWidth;
			if (!legendBox.nvjid)
			{
				boxWidth = columns * columnWidth + 2 * margin;
				currentWidth = boxWidth;
				legendBox.nvjid = true;
			}
			else
			{
				currentWidth = legendBox.m_iWidth;
			}
			// Content extents are always the full grid. They are compared with the current fixed
			// size to decide whether scrolling is needed.
			int contentHeight = rows * rowHeight + 2 * margin;
			int contentWidth = columns * columnWidth + 2 * margin;
			int horizontalBarHeight;
			int verticalBarWidth;
			// A bar's thickness is its size plus twice its border width, and it is counted only
			// for the bars the visibility setting shows. It shrinks the visible area in the other
			// dimension.
			switch (legendBox.m_scrollBarVisibility)
			{
			case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
				horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
				verticalBarWidth = 0;
				break;
			case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
				horizontalBarHeight = 0;
				verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
				break;
			case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
				horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
				verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
				break;
			default:
				horizontalBarHeight = 0;
				verticalBarWidth = 0;
				break;
			}
			// Vertical scrolling is needed when the inner content is taller than the visible inner
			// height minus the horizontal bar. For example, content 200, border 2, current 100 and
			// bar 12 give 196 > 84, so Maximum becomes 195 and LargeChange 84.
			if (contentHeight - 2 * legendBox.m_iBorderWidth > currentHeight - (2 * legendBox.m_iBorderWidth + horizontalBarHeight))
			{
				legendBox.m_verticalScrollBar.m_dMaximum = (ulong)((long)(contentHeight - 2 * legendBox.m_iBorderWidth - 1));
				legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)((long)(currentHeight - (2 * legendBox.m_iBorderWidth + horizontalBarHeight)));
			}
			else
			{
				// When everything fits, the scroll position resets to 0 and LargeChange is set to
				// Maximum + 1, so one page covers the whole range.
				legendBox.m_verticalScrollBar.m_dValue = 0.0;
				legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1.0;
			}
			// The same test runs horizontally, with the vertical bar's width taken off the visible
			// inner width.
			if (contentWidth - 2 * legendBox.m_iBorderWidth > currentWidth - (2 * legendBox.m_iBorderWidth + verticalBarWidth))
			{
				legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)((long)(contentWidth - 2 * legendBox.m_iBorderWidth - 1));
				legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)((long)(currentWidth - (2 * legendBox.m_iBorderWidth + verticalBarWidth)));
			}
			else
			{
				legendBox.m_horizontalScrollBar.m_dValue = 0.0;
				legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1.0;
			}
			boxHeight = currentHeight;
			boxWidth = currentWidth;
		}
		// Both dimensions are clamped to the LegendBoxBase minimums, whether the size came from
		// auto-size or from stored values.
		if (boxWidth < LegendBoxBase.MinWidth)
		{
			boxWidth = LegendBoxBase.MinWidth;
		}
		if (boxHeight < LegendBoxBase.MinHeight)
		{
			boxHeight = LegendBoxBase.MinHeight;
		}
		legendBox.m_iHeight = boxHeight;
		legendBox.m_iWidth = boxWidth;
		// The rendering field m_iHeight receives the box width and cyjlg receives the height.
		// UpdateAutoSpacing and PositionLegendBox read them in that sense.
		legendBox.m_renderingVariables.m_iHeight = boxWidth;
		legendBox.m_renderingVariables.cyjlg = boxHeight;
		legendBox.m_renderingVariables.ixmuk = columns;
		legendBox.m_renderingVariables.ixmui = rows;
		legendBox.m_renderingVariables.ixmuj = rowHeight;
		legendBox.m_renderingVariables.ixmul = columnWidth;
		legendBox.m_renderingVariables.ixmum = itemTextHeight;
		legendBox.m_renderingVariables.ixmun = titleLineCount;
		legendBox.m_renderingVariables.ixmup = titleHeight;
		legendBox.m_renderingVariables.ixmvd = scalePosition;
		legendBox.m_renderingVariables.ixmvc = titlePosition;
		legendBox.m_renderingVariables.ixmve = unitsPosition;
		return true;
	}

	/// <summary>
	/// Computes the box's top-left corner and stores it, together with the series lists and fonts
	/// the renderer needs. Null and hidden boxes are skipped. A box is re-anchored unless it was
	/// dragged. Each time it also converts the corner to axis values for m_dragValue.
	/// </summary>
	private void PositionLegendBox(int legendBoxIndex, LightningChart.dgjsu measureText, double width, double height, int margin)
	{
		m_chartWidth = (int)width;
		m_chartHeight = (int)height;
		LegendBoxXY legendBox = m_view.m_listLegendBoxes[legendBoxIndex];
		if (legendBox == null)
		{
			return;
		}
		if (!legendBox.m_bVisible)
		{
			return;
		}
		IList<SeriesBaseXY> seriesList = m_view.rovmq(legendBoxIndex);
		SharedFont itemFont = legendBox.nvjip;
		SharedFont categoryFont = legendBox.nvjkb;
		if (m_view.nvjmb == null)
		{
			m_view.nvjmb = new List<PersistentSeriesRenderingLayerBase>();
		}
		// Rebuilds the same intensity item list as MeasureLegendBox, so that the renderer receives
		// series and layers in the order they were measured.
		List<IntensitySeriesBase> intensitySeries = new List<IntensitySeriesBase>(m_view.rovmp(legendBoxIndex));
		List<object> intensityItems = new List<object>(intensitySeries.Count + m_view.nvjmb.Count);
		intensityItems.AddRange(intensitySeries.ToArray());
		intensityItems.AddRange(m_view.nvjmb.ToArray());
		int x = 0;
		int y = 0;
		// A chart size change since the last call, or the first call, takes this branch. The
		// last-size fields are updated inside it, so within one Arrange only the first visible box
		// sees the change; later boxes go to the branches below.
		if (m_lastHeight != height || m_lastWidth != width)
		{
			// A user-dragged box keeps its last stored position even when the chart is resized.
			if (legendBox.m_bDraggedByUser)
			{
				x = legendBox.nvjia;
				y = legendBox.nvjhz;
			}
			else
			{
				// Anchored with zero offset and zero margin. The width and height come from the
				// rendering variables that MeasureLegendBox filled.
				PointInt position = GetLegendBoxPosition(legendBox.m_position, m_view, 0, 0, 0, legendBox.m_shadow, legendBox.m_renderingVariables.m_iHeight, legendBox.m_renderingVariables.cyjlg, m_chartWidth, m_chartHeight);
				x = position.X;
				y = position.Y;
				LightningChart chart = m_view.m_Parent as LightningChart;
				// A visible chart title pushes top-anchored boxes down by nvjuc when the title is
				// top-aligned, and pushes bottom-anchored boxes up when it is bottom-aligned. Both
				// range checks rely on the declared order of TitleAlignment values.
				if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
				{
					if (legendBox.m_position == LegendBoxPosition.TopLeft || legendBox.m_position == LegendBoxPosition.TopCenter || legendBox.m_position == LegendBoxPosition.TopRight)
					{
						if (0 <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= TitleAlignment.TopRight)
						{
							y += (int)chart.m_title.nvjuc;
						}
					}
					else if (legendBox.m_position == LegendBoxPosition.BottomLeft || legendBox.m_position == LegendBoxPosition.BottomCenter || legendBox.m_position == LegendBoxPosition.BottomRight)
					{
						if (TitleAlignment.BottomLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= TitleAlignment.BottomRight)
						{
							y -= (int)chart.m_title.nvjuc;
						}
					}
				}
			}
			m_lastHeight = height;
			m_lastWidth = width;
		}
		else if (legendBox.m_bDraggedByUser)
		{
			// During a drag, the position is the stored start point plus the mouse delta. nvjfq
			// and nvjfu are set to nvjhs divided by the chart extent minus the right or bottom
			// margin; for example, X 300 in an 800 chart with right margin 100 gives 300 / 700 ≈
			// 0.43. The three flags record where nvjhs lies relative to the margins.
			if (legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
			{
				PointInt dragPosition = new PointInt(legendBox.natkb + legendBox.m_iMouseXDiffer, legendBox.natkc + legendBox.m_iMouseYDiffer);
				legendBox.nvjfq = (float)legendBox.nvjhs.X / (float)(m_chartWidth - m_view.m_iMarginRight);
				legendBox.nvjfu = (float)legendBox.nvjhs.Y / (float)(m_chartHeight - m_view.m_iMarginBottom);
				legendBox.nvjfr = (legendBox.nvjhs.X <= m_view.m_iMarginLeft);
				legendBox.nvjfs = (m_chartWidth - m_view.m_iMarginRight <= legendBox.nvjhs.X);
				legendBox.nvjft = (m_view.m_iMarginTop <= legendBox.nvjhs.Y && legendBox.nvjhs.Y <= m_chartHeight - m_view.m_iMarginBottom);
				x = dragPosition.X;
				y = dragPosition.Y;
			}
			else
			{
				x = legendBox.nvjia;
				y = legendBox.nvjhz;
			}
			// The dragged or stored position is written back to the box offset.
			legendBox.m_offset.m_iX = x;
			legendBox.m_offset.m_iY = y;
		}
		else
		{
			// Same anchoring and title shift as the size-change branch, but the view passed to
			// GetLegendBoxPosition is the box's parent rather than m_view.
			PointInt position = GetLegendBoxPosition(legendBox.m_position, legendBox.m_Parent as ViewBase, 0, 0, 0, legendBox.m_shadow, legendBox.m_renderingVariables.m_iHeight, legendBox.m_renderingVariables.cyjlg, m_chartWidth, m_chartHeight);
			x = position.X;
			y = position.Y;
			LightningChart chart = m_view.m_Parent as LightningChart;
			if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
			{
				if (legendBox.m_position == LegendBoxPosition.TopLeft || legendBox.m_position == LegendBoxPosition.TopCenter || legendBox.m_position == LegendBoxPosition.TopRight)
				{
					if (0 <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= TitleAlignment.TopRight)
					{
						y += (int)chart.m_title.nvjuc;
					}
				}
				else if (legendBox.m_position == LegendBoxPosition.BottomLeft || legendBox.m_position == LegendBoxPosition.BottomCenter || legendBox.m_position == LegendBoxPosition.BottomRight)
				{
					if (TitleAlignment.BottomLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= TitleAlignment.BottomRight)
					{
						y -= (int)chart.m_title.nvjuc;
					}
				}
			}
		}
		// The result is kept in nvjia and nvjhz, which a dragged box reuses on the next chart
		// resize.
		legendBox.nvjia = x;
		legendBox.nvjhz = y;
		// Only when the box size differs from the last remembered size does it call the view's
		// sdrmf and record the new size, so this happens once per size change.
		if (legendBox.m_renderingVariables.m_iHeight != legendBox.natnb || legendBox.m_renderingVariables.cyjlg != legendBox.natnc)
		{
			m_view.sdrmf();
			legendBox.natnb = legendBox.m_renderingVariables.m_iHeight;
			legendBox.natnc = legendBox.m_renderingVariables.cyjlg;
		}
		// The box's own axes are used when set; otherwise the first X or Y axis of the view is
		// used. The pixel corner is then converted to axis values through ctlmm and umqdy.
		AxisX axisX = legendBox.m_axisX;
		AxisY axisY = legendBox.nvjga;
		if (axisX == null)
		{
			axisX = ((m_view.m_listXAxes != null) ? m_view.m_listXAxes[0] : null);
		}
		if (axisY == null)
		{
			axisY = ((m_view.m_listYAxes != null) ? m_view.m_listYAxes[0] : null);
		}
		double valueX;
		axisX.ctlmm(x, out valueX, false);
		double valueY;
		axisY.umqdy(y, out valueY);
		legendBox.m_dragValue = new PointDouble2D(valueX, valueY);
		// The rendering field m_iPosY holds x and ixmue holds y; the renderer reads these fields
		// under these names.
		legendBox.m_renderingVariables.m_iPosY = x;
		legendBox.m_renderingVariables.ixmue = y;
		legendBox.m_renderingVariables.ixmuh = margin;
		legendBox.m_renderingVariables.ixmvh = seriesList;
		legendBox.m_renderingVariables.ixmvi = intensityItems;
		legendBox.m_renderingVariables.ixmuy = categoryFont;
		legendBox.m_renderingVariables.ixmuz = itemFont;
	}

	/// <summary>
	/// Returns true at the first series that is shown in the legend and assigned to the given box.
	/// A null list returns false.
	/// </summary>
	private static bool HasSeriesInLegendBox(IEnumerable<SeriesBaseXY> seriesList, int legendBoxIndex)
	{
		if (seriesList == null)
		{
			return false;
		}
		foreach (SeriesBaseXY series in seriesList)
		{
			if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == legendBoxIndex)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Like HasSeriesInLegendBox, but the series must also be assigned to the given Y axis index.
	/// It reads the public properties rather than the fields.
	/// </summary>
	private static bool IsAssignedToYAxis(IEnumerable<SeriesBaseXY> seriesList, int yAxisIndex, int legendBoxIndex)
	{
		if (seriesList == null)
		{
			return false;
		}
		foreach (SeriesBaseXY series in seriesList)
		{
			if (series.AssignYAxisIndex == yAxisIndex && series.ShowInLegendBox && series.LegendBoxIndex == legendBoxIndex)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks each series list of the view in turn and stops at the first match. Adding a new
	/// series list to the view needs a line here too, or its Y axis will not get a category title.
	/// </summary>
	private static bool HasSeriesOnYAxis(ViewXY view, int yAxisIndex, int legendBoxIndex)
	{
		return IsAssignedToYAxis(view.m_listPointLineSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listFreeformPointLineSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listSampleDataSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listSampleDataBlockSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listConstantLineSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listBands, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listBarSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listAreaSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listHighLowSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listIntensityGridSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listIntensityMeshSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listPolygonSeries, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listLineCollections, yAxisIndex, legendBoxIndex)
			|| IsAssignedToYAxis(view.m_listStockStickSeries, yAxisIndex, legendBoxIndex);
	}

	/// <summary>
	/// Counts the Y axes that have at least one series shown in this box, and raises maxTitleWidth
	/// to the widest such axis title in the given font. A null axis list gives 0 with maxTitleWidth
	/// unchanged. The index is incremented before the test, so the first axis is index 0.
	/// </summary>
	private static int CountYAxisTitles(ViewXY view, LightningChart.dgjsu measureText, SharedFont font, int legendBoxIndex, ref int maxTitleWidth)
	{
		int count = 0;
		int yAxisIndex = -1;
		if (view.m_listYAxes == null)
		{
			return count;
		}
		foreach (AxisY axisY in view.m_listYAxes)
		{
			yAxisIndex++;
			if (HasSeriesOnYAxis(view, yAxisIndex, legendBoxIndex))
			{
				RectangleRD titleRect = measureText(axisY.m_title.m_strTitleText, font);
				count++;
				if (titleRect.Width > maxTitleWidth)
				{
					maxTitleWidth = (int)titleRect.Width;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Computes the item grid for one box: the column count, row count and column width. Horizontal
	/// layouts give one column per item and return early. Vertical layouts sum row heights instead.
	/// In the spanning layouts, the grid is wrapped to fit the chart width or height.
	/// </summary>
	private static void MeasureItems(LegendBoxXY legendBox, ViewXY view, int width, int height, IList<SeriesBaseXY> seriesList, LightningChart.dgjsu measureText, int scaleItemWidth, SharedFont itemFont, SharedFont categoryFont, int rowHeight, List<object> intensityItems, int layerCount, int legendBoxIndex, ref int columns, ref int rows, ref int columnWidth)
	{
		// Both maxima start at int.MinValue, so with no items the Math.Max calls leave columnWidth
		// as the caller passed it.
		float maxItemWidth = int.MinValue;
		int maxTitleWidth = int.MinValue;
		string text = "";
		SharedFont valueFont = legendBox.nvjiq;
		bool noOtherSeries = true;
		foreach (SeriesBaseXY series in seriesList)
		{
			if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox)
			{
				noOtherSeries = false;
				break;
			}
		}
		int itemCount = 0;
		// Series-type categorization adds one caption for each type that has a shown series in
		// this box. ViewBase.sdrly counts the caption in itemCount and writes a per-type value
		// into the rendering variables through the ref field.
		if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
		{
			if (HasSeriesInLegendBox(view.m_listFreeformPointLineSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44301), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvj, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listPointLineSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44412), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvk, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listSampleDataSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44392), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvl, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listSampleDataBlockSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44388), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvm, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listConstantLineSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44362), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvn, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listBarSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44357), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvo, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listBands, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44478), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvp, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listAreaSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44464), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvq, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listHighLowSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44458), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvr, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listIntensityGridSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44449), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvs, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listIntensityMeshSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44433), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvt, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listPolygonSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44422), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvu, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listStockStickSeries, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44543), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvv, ref itemCount);
			}
			if (HasSeriesInLegendBox(view.m_listLineCollections, legendBoxIndex))
			{
				ViewBase.sdrly(measureText, tcxcn.pwimw(44529), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvy, ref itemCount);
			}
			// Intensity layers add at most one caption, on the first layer that shows text,
			// because of the break.
			foreach (PersistentSeriesRenderingLayerBase layerBase in view.nvjmb)
			{
				if (layerBase is PersistentSeriesRenderingIntensityLayer && (layerBase as PersistentSeriesRenderingIntensityLayer).m_bShowTextInLegendBox)
				{
					ViewBase.sdrly(measureText, tcxcn.pwimw(44513), legendBox.m_renderingVariables, ref legendBox.m_renderingVariables.ixmvw, ref itemCount);
					break;
				}
			}
		}
		// Horizontal layouts put every item, caption and axis title in its own column of a single
		// row, unless RowSpan wrapping applies below.
		if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
		{
			foreach (SeriesBaseXY series in seriesList)
			{
				// ycjir decides whether the series has a legend entry and supplies its text. Only
				// entries assigned to this box are counted.
				if (series.ycjir(out text) && series.m_iLegendBoxIndex == legendBoxIndex)
				{
					itemCount++;
					RectangleRD textRect = measureText(text, itemFont);
					if (series is IntensitySeriesBase)
					{
						IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
						MeasureIntensityItemWidth(legendBox, legendBox.m_legendBoxIntensityScale, noOtherSeries, 4, measureText, ref maxItemWidth, intensitySeries, intensitySeries.m_palette, intensitySeries.m_strUnitsText, ref textRect);
					}
					else
					{
						// A plain entry's width is 4, plus checkbox + 4, plus icon + 4, plus text
						// + 4. For example, checkbox 18, icon 16 and text 60 give 4 + 22 + 20 + 64
						// = 110.
						int itemWidth = 4;
						if (legendBox.m_bShowCheckboxes)
						{
							itemWidth += legendBox.nvjij + 4;
						}
						if (legendBox.m_bShowIcons)
						{
							itemWidth += legendBox.nvjhu + 4;
						}
						itemWidth += (int)(textRect.Width + 4f);
						if (maxItemWidth < itemWidth)
						{
							maxItemWidth = itemWidth;
						}
					}
				}
			}
			foreach (PersistentSeriesRenderingLayerBase layerBase in view.nvjmb)
			{
				if (layerBase is PersistentSeriesRenderingIntensityLayer)
				{
					PersistentSeriesRenderingIntensityLayer layer = layerBase as PersistentSeriesRenderingIntensityLayer;
					if (layer.m_bShowTextInLegendBox)
					{
						itemCount++;
						RectangleRD titleRect = measureText(layer.m_titleItem.m_strTitleText, itemFont);
						int layerWidth = 4;
						int widestLabel = 0;
						int minLabelWidth = 0;
						int lastLabelWidth = 0;
						MeasurePaletteLabels(measureText, layerBase, layer.m_palette, valueFont, ref minLabelWidth, ref lastLabelWidth, ref widestLabel);
						// In horizontal layouts the scale length is the first scale dimension.
						int scaleLength = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim1;
						if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
						{
							// With a top title, a checkbox replaces the starting 4 with nvjij + 4.
							// The title width is then compared with the scale plus its widest
							// label, and the larger one plus 4 is added.
							if (legendBox.m_bShowCheckboxes)
							{
								layerWidth = legendBox.nvjij + 4;
							}
							if (titleRect.Width < (float)(scaleLength + widestLabel))
							{
								layerWidth += scaleLength + widestLabel + 4;
							}
							else
							{
								layerWidth += (int)titleRect.Width + 4;
							}
						}
						else
						{
							if (legendBox.m_bShowCheckboxes)
							{
								layerWidth += legendBox.nvjij;
							}
							// With a side title, the width is the title height, half of the min
							// label on the left, the scale, half of the last label on the right,
							// and 4. For example, 15 + 10 + 100 + 12 + 4 = 141, plus 4 at the
							// start.
							layerWidth += (int)titleRect.Height + minLabelWidth / 2 + scaleLength + lastLabelWidth / 2 + 4;
						}
						if (maxItemWidth < layerWidth)
						{
							maxItemWidth = layerWidth;
						}
					}
				}
			}
			// Y axis categorization adds one column per Y axis that has series in this box.
			if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes && view.m_listYAxes != null && view.m_listYAxes.Count != 0)
			{
				itemCount += CountYAxisTitles(view, measureText, categoryFont, legendBoxIndex, ref maxTitleWidth);
			}
			// The title width is at least the ixmux value held in the rendering variables.
			if (maxTitleWidth < legendBox.m_renderingVariables.ixmux)
			{
				maxTitleWidth = legendBox.m_renderingVariables.ixmux;
			}
			columnWidth = Math.Max(columnWidth, (int)maxItemWidth);
			columnWidth = Math.Max(columnWidth, maxTitleWidth);
			columnWidth = Math.Max(columnWidth, scaleItemWidth);
			columns = itemCount;
			rows = 1;
			// RowSpan wrapping: rows = ceil(total width / available width), capped at itemCount,
			// and columns = floor(items / rows); rows then grow until the grid holds every item.
			// For example, 10 items of width 120 in a width of 500 give rows 3 and columns 3; 9 <
			// 10, so rows become 4.
			if (columnWidth * itemCount > width && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				rows = (int)Math.Ceiling((double)((float)columnWidth * (float)itemCount / width));
				if (rows > itemCount)
				{
					rows = itemCount;
				}
				columns = (int)Math.Floor((double)((float)itemCount / (float)rows));
				while (columns > 0)
				{
					if (columns * rows >= itemCount)
					{
						break;
					}
					rows++;
				}
			}
			return;
		}
		// Vertical layouts add one row height per entry and per category caption.
		int itemsHeight = 0;
		foreach (SeriesBaseXY series in seriesList)
		{
			if (series.ycjir(out text) && series.m_iLegendBoxIndex == legendBoxIndex)
			{
				RectangleRD textRect = measureText(text, itemFont);
				itemsHeight += rowHeight;
				if (series is IntensitySeriesBase)
				{
					IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
					MeasureIntensityItemWidth(legendBox, legendBox.m_legendBoxIntensityScale, noOtherSeries, 4, measureText, ref maxItemWidth, intensitySeries, intensitySeries.m_palette, intensitySeries.m_strUnitsText, ref textRect);
				}
				else
				{
					// A vertical entry adds 4 for a category indent when categorized, and the
					// checkbox and icon widths when they are shown. Text 60 with checkbox 18 and
					// no icon gives 4 + 60 + 4 + 22 = 90.
					int itemWidth = 4;
					itemWidth += (int)textRect.Width;
					if (legendBox.m_enumCategorization != LegendBoxCategorization.Explicit)
					{
						itemWidth += 4;
					}
					if (legendBox.m_bShowCheckboxes)
					{
						itemWidth += legendBox.nvjij + 4;
					}
					if (legendBox.m_bShowIcons)
					{
						itemWidth += legendBox.nvjhu + 4;
					}
					if (maxItemWidth < itemWidth)
					{
						maxItemWidth = itemWidth;
					}
				}
			}
		}
		foreach (PersistentSeriesRenderingLayerBase layerBase in view.nvjmb)
		{
			if (layerBase is PersistentSeriesRenderingIntensityLayer)
			{
				PersistentSeriesRenderingIntensityLayer layer = layerBase as PersistentSeriesRenderingIntensityLayer;
				if (layer.m_bShowTextInLegendBox)
				{
					itemsHeight += rowHeight;
					RectangleRD titleRect = measureText(layer.m_titleItem.m_strTitleText, itemFont);
					int layerWidth = 4;
					int maxLabelWidth = 0;
					// The labels are the palette minimum and each step's maximum, formatted with
					// the layer's legend value format. The widest of the inner step labels, the
					// min label and the last label sets the label column.
					string minText = layer.m_palette.m_dMinValue.ToString(layer.m_strLegendBoxValuesFormat);
					RectangleRD labelRect = measureText(minText, valueFont);
					int minLabelWidth = (int)labelRect.Width;
					int stepCount = layer.m_palette.m_listSortedPaletteStepsForLegendBox.Count;
					for (int i = 0; i < stepCount - 1; i++)
					{
						labelRect = measureText(layer.m_palette.m_listSortedPaletteStepsForLegendBox[i].m_dMaxValue.ToString(layer.m_strLegendBoxValuesFormat), valueFont);
						if (maxLabelWidth < labelRect.Width)
						{
							maxLabelWidth = (int)labelRect.Width;
						}
					}
					int lastLabelWidth = 0;
					if (0 < stepCount)
					{
						labelRect = measureText(layer.m_palette.m_listSortedPaletteStepsForLegendBox[stepCount - 1].m_dMaxValue.ToString(layer.m_strLegendBoxValuesFormat), valueFont);
						lastLabelWidth = (int)labelRect.Width;
					}
					if (maxLabelWidth < minLabelWidth)
					{
						maxLabelWidth = minLabelWidth;
					}
					if (maxLabelWidth < lastLabelWidth)
					{
						maxLabelWidth = lastLabelWidth;
					}
					int scaleWidth = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim2;
					// A top title with a vertical scale uses the second scale dimension as the bar
					// width. A checkbox sets the base to the larger of nvjij and half the min
					// label, plus 4.
					if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
					{
						if (legendBox.m_bShowCheckboxes)
						{
							layerWidth = Math.Max(legendBox.nvjij, minLabelWidth / 2) + 4;
						}
						// If the title is narrower than the bar, the bar, the label and two gaps
						// are needed. If it is only narrower than bar plus label, one gap fewer is
						// needed. Otherwise the title width is used.
						if (titleRect.Width < (float)scaleWidth)
						{
							layerWidth += scaleWidth + 4 + maxLabelWidth + 4;
						}
						else if (titleRect.Width < (float)(scaleWidth + maxLabelWidth))
						{
							layerWidth += scaleWidth + maxLabelWidth + 4;
						}
						else
						{
							layerWidth += (int)titleRect.Width + 4;
						}
					}
					else
					{
						// A side title occupies the largest of its text height, half the min label
						// width and the checkbox size. The bar, the labels and two gaps follow it.
						int titleExtent = (int)titleRect.Height;
						titleExtent = Math.Max(titleExtent, minLabelWidth / 2);
						if (legendBox.m_bShowCheckboxes)
						{
							titleExtent = Math.Max(titleExtent, legendBox.nvjij);
						}
						layerWidth += titleExtent + scaleWidth + 4 + maxLabelWidth + 4;
					}
					if (maxItemWidth < layerWidth)
					{
						maxItemWidth = layerWidth;
					}
				}
			}
		}
		// Category rows: one row per series type with shown series, plus one row when any
		// intensity layer exists, or one row per Y axis title.
		int categoriesHeight = 0;
		if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
		{
			if (HasSeriesInLegendBox(view.m_listPointLineSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listFreeformPointLineSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listSampleDataSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listSampleDataBlockSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listConstantLineSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listBands, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listBarSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listAreaSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listHighLowSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listIntensityGridSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listIntensityMeshSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listPolygonSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listStockStickSeries, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (HasSeriesInLegendBox(view.m_listLineCollections, legendBoxIndex))
			{
				categoriesHeight += rowHeight;
			}
			if (layerCount > 0)
			{
				categoriesHeight += rowHeight;
			}
		}
		else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
		{
			categoriesHeight += CountYAxisTitles(view, measureText, categoryFont, legendBoxIndex, ref maxTitleWidth) * rowHeight;
		}
		int totalHeight = itemsHeight + categoriesHeight;
		int checkBoxWidth = 0;
		// The checkbox width is added to the title width only when the box has intensity items.
		if (legendBox.m_bShowCheckboxes && 0 < intensityItems.Count)
		{
			checkBoxWidth = legendBox.nvjij + 4;
		}
		if (maxTitleWidth < legendBox.m_renderingVariables.ixmux)
		{
			maxTitleWidth = legendBox.m_renderingVariables.ixmux;
		}
		columnWidth = (int)Math.Max((float)columnWidth, maxItemWidth);
		columnWidth = Math.Max(columnWidth, scaleItemWidth);
		columnWidth = Math.Max(columnWidth, maxTitleWidth + checkBoxWidth);
		// Exact, because totalHeight is a whole multiple of rowHeight.
		rows = (int)((float)totalHeight / (float)rowHeight);
		// ColumnSpan wrapping: columns = ceil(total height / chart height), rows = total / columns
		// / rowHeight, and columns grow until the grid fits. For example, 31 rows of 20 in a
		// height of 250 give 3 columns of 10 rows; 30 < 31, so columns become 4.
		if (totalHeight > height && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
		{
			columns = (int)Math.Ceiling((double)((float)totalHeight / (float)height));
			rows = (int)((float)totalHeight / (float)columns / (float)rowHeight);
			while (rows > 0)
			{
				if (columns * rows >= totalHeight / rowHeight)
				{
					break;
				}
				columns++;
			}
		}
	}

	/// <summary>
	/// Measures one intensity item's title, units, palette labels and item size. Every ref value is
	/// a running maximum across items, except minLabelWidth, minLabelHeight and lastLabelWidth,
	/// which keep the value of the last item that set them. The caller must start all of them at 0.
	/// </summary>
	internal static void MeasureIntensityScale(LegendBoxBase legendBox, LegendBoxSurfaces scale, bool noOtherSeries, LegendBoxLayout layout, int spacing, SharedFont titleFont, SharedFont unitsFont, SharedFont valueFont, int scaleBorder, object series, ValueRangePalette palette, BorderedFilledTitle title, string unitsText, LightningChart.dgjsu measureText, ref int titleWidth, ref int titleHeight, ref int unitsWidth, ref int unitsHeight, ref int maxMinLabelWidth, ref int labelHeight, ref int minLabelWidth, ref int maxLastLabelWidth, ref int minLabelHeight, ref int lastLabelWidth, ref float itemWidth, ref int itemHeight, ref int titleLineCount)
	{
		string[] titleLines = title.m_strTitleText.Split(new char[]
		{
			'\n'
		});
		if (titleLineCount < titleLines.Length)
		{
			titleLineCount = titleLines.Length;
		}
		// With a top title, the height is the first line's height times the line count, and the
		// width is the widest line. For example, two lines with a 15 pixel first line give 30.
		if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
		{
			int lineHeight = (int)measureText(titleLines[0], titleFont).Height;
			if (titleHeight < lineHeight * titleLines.Length)
			{
				titleHeight = lineHeight * titleLines.Length;
			}
			foreach (string line in titleLines)
			{
				int lineWidth = (int)measureText(line, titleFont).Width;
				if (titleWidth < lineWidth)
				{
					titleWidth = lineWidth;
				}
			}
		}
		else
		{
			// A side title swaps the roles: the width comes from line height times line count, and
			// the height comes from the widest line.
			int lineHeight = (int)measureText(titleLines[0], titleFont).Height;
			if (titleWidth < lineHeight * titleLines.Length)
			{
				titleWidth = lineHeight * titleLines.Length;
			}
			foreach (string line in titleLines)
			{
				int lineWidth = (int)measureText(line, titleFont).Width;
				if (titleHeight < lineWidth)
				{
					titleHeight = lineWidth;
				}
			}
		}
		bool scaleVisible = scale.m_bVisible;
		// Units are measured only when the scale is visible and units text exists, in the same way
		// as a top title.
		if (scaleVisible && !string.IsNullOrEmpty(unitsText))
		{
			string[] unitsLines = unitsText.Split(new char[]
			{
				'\n'
			});
			int lineHeight = (int)measureText(unitsLines[0], unitsFont).Height;
			if (unitsHeight < lineHeight * unitsLines.Length)
			{
				unitsHeight = lineHeight * unitsLines.Length;
			}
			foreach (string line in unitsLines)
			{
				int lineWidth = (int)measureText(line, unitsFont).Width;
				if (unitsWidth < lineWidth)
				{
					unitsWidth = lineWidth;
				}
			}
		}
		// A polar series uses its palette only when its color style is LineStyle; other series
		// always use it.
		bool useLineStyle = true;
		if (series is PointLineSeriesPolar)
		{
			useLineStyle = ((series as PointLineSeriesPolar).m_ColorStyle == PolarColorStyle.LineStyle);
		}
		if (palette != null && useLineStyle)
		{
			// The palette's sorted step lists are rebuilt through ysrip when either is missing or
			// its count differs from m_listSteps. The loops below index into the legend-sorted
			// list.
			int stepCount = (palette.m_listSteps != null) ? palette.m_listSteps.Count : 0;
			if (palette.m_listSortedScaledPaletteSteps == null || palette.m_listSortedScaledPaletteSteps.Count != stepCount || palette.m_listSortedPaletteStepsForLegendBox == null || palette.m_listSortedPaletteStepsForLegendBox.Count != stepCount)
			{
				palette.ysrip();
			}
			if (scaleVisible && HasPaletteLabels(palette))
			{
				RectangleRD labelRect = RectangleRD.Empty;
				// Step index −1 selects the palette minimum. If FormatPaletteValue returns an
				// empty or null label, labelRect stays Empty and the min label widths become 0.
				string label = FormatPaletteValue(series, palette, -1);
				if (!string.IsNullOrEmpty(label))
				{
					labelRect = measureText(label, valueFont);
				}
				if (palette.m_bShowMinValueLegendLabel)
				{
					minLabelWidth = (int)labelRect.Width;
					if (maxMinLabelWidth < labelRect.Width)
					{
						maxMinLabelWidth = (int)labelRect.Width;
					}
					if (labelHeight < labelRect.Height)
					{
						labelHeight = (int)labelRect.Height;
					}
					minLabelHeight = (int)labelRect.Height;
				}
				// Every shown step label raises the label height, but only the final step's label
				// width is recorded, as the last label.
				for (int i = 0; i < palette.m_listSortedPaletteStepsForLegendBox.Count; i++)
				{
					if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
					{
						label = FormatPaletteValue(series, palette, i);
						labelRect = measureText(label, valueFont);
						if (labelHeight < labelRect.Height)
						{
							labelHeight = (int)labelRect.Height;
						}
						if (i == palette.m_listSortedPaletteStepsForLegendBox.Count - 1)
						{
							if (maxLastLabelWidth < labelRect.Width)
							{
								maxLastLabelWidth = (int)labelRect.Width;
							}
							lastLabelWidth = (int)labelRect.Width;
						}
					}
				}
			}
		}
		// The title and palette are read again according to the item's type. This palette decides
		// whether labels count toward the height, while the palette parameter drives the
		// measurements above.
		string seriesTitle = "";
		ValueRangePalette seriesPalette = null;
		if (series is IntensitySeriesBase)
		{
			IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
			seriesTitle = intensitySeries.m_title.m_strTitleText;
			seriesPalette = intensitySeries.m_palette;
		}
		else if (series is SurfaceSeries3DBase)
		{
			SurfaceSeries3DBase surfaceSeries = series as SurfaceSeries3DBase;
			seriesTitle = surfaceSeries.m_title.m_strTitleText;
			seriesPalette = surfaceSeries.m_palette;
		}
		else if (series is PersistentSeriesRenderingIntensityLayer)
		{
			PersistentSeriesRenderingIntensityLayer layer = series as PersistentSeriesRenderingIntensityLayer;
			seriesTitle = layer.m_titleItem.m_strTitleText;
			seriesPalette = layer.m_palette;
		}
		else if (series is PointLineSeriesPolar)
		{
			PointLineSeriesPolar polarSeries = series as PointLineSeriesPolar;
			seriesTitle = polarSeries.m_title.m_strTitleText;
			seriesPalette = polarSeries.m_palette;
		}
		bool hasLabels = scaleVisible && HasPaletteLabels(seriesPalette);
		bool showLabels = seriesPalette != null && hasLabels;
		RectangleRD titleRect = measureText(seriesTitle, titleFont);
		// The item width is computed separately and only raises itemWidth.
		MeasureIntensityItemWidth(legendBox, scale, noOtherSeries, spacing, measureText, ref itemWidth, series, palette, unitsText, ref titleRect);
		if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
		{
			// Horizontal with a top title: 2 × spacing + title, then the bar and the taller of
			// labels and units, then spacing. For example, spacing 4, title 15, bar 20, border 2
			// and label 12 give 8 + 15 + 22 + 12 + 4 = 61.
			if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
			{
				itemHeight = spacing * 2;
				itemHeight += titleHeight;
				if (showLabels)
				{
					itemHeight += scale.m_iScaleSizeDim2 + scaleBorder;
					if (labelHeight < unitsHeight)
					{
						itemHeight += unitsHeight;
					}
					else
					{
						itemHeight += labelHeight;
					}
				}
				else if (scale.m_iScaleSizeDim2 + scaleBorder < unitsHeight)
				{
					itemHeight += unitsHeight;
				}
				else if (scaleVisible)
				{
					itemHeight += scale.m_iScaleSizeDim2 + scaleBorder;
				}
				itemHeight += spacing;
			}
			else
			{
				// Horizontal with a side title: spacing + max(title, bar + label or units) +
				// spacing. Without labels, extent still includes labelHeight, which may have been
				// set by an earlier item.
				itemHeight = spacing;
				int scaleExtent = scale.m_iScaleSizeDim2 + scaleBorder;
				if (showLabels)
				{
					if (labelHeight < unitsHeight)
					{
						if (titleHeight < scaleExtent + unitsHeight)
						{
							itemHeight += scaleExtent + unitsHeight;
						}
						else
						{
							itemHeight += titleHeight;
						}
					}
					else if (titleHeight < scaleExtent + labelHeight)
					{
						itemHeight += scaleExtent + labelHeight;
					}
					else
					{
						itemHeight += titleHeight;
					}
				}
				else
				{
					int extent = scaleExtent + spacing + labelHeight;
					if (titleHeight < extent)
					{
						if (extent < unitsHeight)
						{
							itemHeight += unitsHeight;
						}
						else
						{
							itemHeight += extent;
						}
					}
					else if (titleHeight < unitsHeight)
					{
						itemHeight += unitsHeight;
					}
					else
					{
						itemHeight += titleHeight;
					}
				}
				itemHeight += spacing;
			}
		}
		else if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
		{
			// Vertical with a top title: at least 4 × spacing for the title, plus half the min
			// label height and half the last label width, plus 4 × spacing; a visible scale adds
			// units, the bar length and the border.
			itemHeight = Math.Max(titleHeight, spacing * 4) + minLabelHeight / 2 + lastLabelWidth / 2 + spacing * 4;
			if (scaleVisible)
			{
				itemHeight += unitsHeight + scale.m_iScaleSizeDim1 + scaleBorder;
			}
		}
		else
		{
			// Vertical with a side title uses the same sum with 4 × spacing, then raises it to the
			// height the title and units need in a single column.
			itemHeight = spacing + spacing + minLabelHeight / 2 + lastLabelWidth / 2 + spacing + spacing;
			if (scaleVisible)
			{
				itemHeight += scale.m_iScaleSizeDim1 + scaleBorder + unitsHeight;
			}
			int minHeight = spacing + titleHeight + spacing + minLabelHeight / 2 + lastLabelWidth / 2 + spacing + unitsHeight + spacing;
			if (itemHeight < minHeight)
			{
				itemHeight = minHeight;
			}
		}
		// With checkboxes shown, the item is always at least the checkbox size plus spacing above
		// and below.
		if (legendBox.m_bShowCheckboxes && itemHeight < legendBox.nvjij + spacing * 2)
		{
			itemHeight = legendBox.nvjij + spacing * 2;
		}
	}

	/// <summary>
	/// Turns the measured maxima into title, scale and units anchor points relative to the box. The
	/// horizontal and vertical layouts use different fixed offsets. Every point is finally shifted
	/// by the box border width.
	/// </summary>
	internal static void LayoutIntensityScale(LegendBoxBase legendBox, LegendBoxSurfaces scale, int titleWidth, int titleHeight, int unitsWidth, int unitsHeight, int maxMinLabelWidth, int labelHeight, int minLabelWidth, int maxLastLabelWidth, int minLabelHeight, int lastLabelWidth, float itemWidth, int itemHeight, bool hasLabels, SharedFont unitsFont, int scaleBorder, LightningChart.dgjsu measureText, ref PointInt titlePosition, ref PointInt scalePosition, ref PointInt unitsPosition)
	{
		LegendBoxLayout layout = legendBox.m_layout;
		int scaleHeight = 0;
		int scaleWidth = 0;
		if (layout == LegendBoxLayout.Horizontal || layout == LegendBoxLayout.HorizontalRowSpan)
		{
			// A hidden scale leaves both bar extents at 0, so the units anchor sits next to the
			// scale start.
			if (scale.m_bVisible)
			{
				scaleHeight = scale.m_iScaleSizeDim2;
				scaleWidth = scale.m_iScaleSizeDim1;
			}
			bool minLabelOffsetApplied = false;
			bool checkBoxOffsetApplied = false;
			if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
			{
				// A top title starts at (8, 8), or at (8, 7) when the scale is hidden. wkqjl moves
				// only the title 8 to the right. The scale starts 12 below the top plus the title
				// height.
				titlePosition = new PointInt(8, 8 - ((!scale.m_bVisible) ? 1 : 0));
				if (legendBox.wkqjl())
				{
					titlePosition.X += 8;
				}
				scalePosition = new PointInt(8, 12);
				scalePosition.Y += titleHeight;
			}
			else
			{
				// A side title is anchored at the bottom left of the item. The scale starts after
				// the title and half the min label, and the flag records that this offset is
				// already applied.
				titlePosition = new PointInt(4, itemHeight - 4);
				scalePosition = new PointInt(4 + titleWidth + 4 + minLabelWidth / 2, 8);
				minLabelOffsetApplied = true;
			}
			// With labels, a checkbox pushes both points by the larger of nvjij + 4 and half the
			// min label + 4. The flags prevent the same offset from being applied twice. For
			// example, nvjij 18 and min label 20 shift by 22.
			if (hasLabels)
			{
				if (legendBox.m_bShowCheckboxes)
				{
					if (minLabelWidth / 2 < legendBox.nvjij)
					{
						titlePosition.X += legendBox.nvjij + 4;
						scalePosition.X += legendBox.nvjij + 4;
						checkBoxOffsetApplied = true;
					}
					else
					{
						titlePosition.X += minLabelWidth / 2 + 4;
						scalePosition.X += minLabelWidth / 2 + 4;
						minLabelOffsetApplied = true;
					}
				}
				if (legendBox.m_bShowIcons)
				{
					if (minLabelWidth / 2 < legendBox.nvjij)
					{
						if (!checkBoxOffsetApplied && legendBox.m_bShowCheckboxes)
						{
							scalePosition.X += legendBox.nvjhu + 4;
						}
					}
					else if (!minLabelOffsetApplied)
					{
						scalePosition.X += minLabelWidth / 2 + 4;
					}
				}
				else if (!legendBox.m_bShowCheckboxes && !minLabelOffsetApplied)
				{
					scalePosition.X += minLabelWidth / 2;
				}
				// Units sit right of the scale end plus half the last label, and below the bar by
				// 4 plus the border.
				unitsPosition = new PointInt(scalePosition.X + scaleWidth + scaleBorder + maxLastLabelWidth / 2 + 4, scalePosition.Y + scaleHeight + 4 + scaleBorder);
			}
			else
			{
				// Without labels, only the checkbox offset applies, and units sit directly right
				// of the bar at its top.
				if (legendBox.m_bShowCheckboxes && !checkBoxOffsetApplied)
				{
					titlePosition.X += legendBox.nvjij + 4;
					scalePosition.X += legendBox.nvjij + 4;
				}
				unitsPosition = new PointInt(scalePosition.X + scaleWidth + scaleBorder + 4, scalePosition.Y);
			}
		}
		else
		{
			if (scale.m_bVisible)
			{
				// In vertical layouts the scale dimensions swap: the first becomes the bar height
				// and the second the bar width.
				scaleHeight = scale.m_iScaleSizeDim1;
				scaleWidth = scale.m_iScaleSizeDim2;
			}
			if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
			{
				titlePosition = new PointInt(4, 9);
				scalePosition = new PointInt(4, 12);
				// The scale drops below the title, or below half the last label when that is
				// taller and labels exist.
				if (titleHeight < lastLabelWidth / 2 & hasLabels)
				{
					scalePosition.Y += lastLabelWidth / 2;
				}
				else
				{
					scalePosition.Y += titleHeight;
				}
				titlePosition.X += 4;
				scalePosition.X += 4;
				if (legendBox.m_bShowCheckboxes)
				{
					titlePosition.X += legendBox.nvjij + 4;
					scalePosition.X += legendBox.nvjij + 4;
				}
				if (legendBox.wkqjl())
				{
					titlePosition.X += 12;
					scalePosition.X += 12;
				}
			}
			else
			{
				// A side title starts right of the checkbox. The scale starts after the checkbox,
				// a gap and the title width.
				titlePosition = new PointInt(16, 0);
				scalePosition = new PointInt(4, 8);
				if (legendBox.m_bShowCheckboxes)
				{
					scalePosition.X += legendBox.nvjij + 8 + titleWidth;
					titlePosition.X += legendBox.nvjij + 4;
				}
				else
				{
					scalePosition.X += titleWidth + 4;
				}
				// The bar is bottom-aligned with a taller title, kept at least half a label height
				// from the top, and the title's Y is set to the bar's bottom.
				if (scaleHeight < titleHeight)
				{
					scalePosition.Y += titleHeight - scaleHeight;
				}
				if (scalePosition.Y < labelHeight / 2)
				{
					scalePosition.Y = labelHeight / 2;
				}
				titlePosition.Y = scalePosition.Y + scaleHeight;
				if (legendBox.wkqjl())
				{
					titlePosition.X += 8;
					unitsPosition.X += 8;
					scalePosition.X += 8;
				}
			}
			// Units go right of the bar and below it. With labels, they also drop by half the min
			// label height.
			if (hasLabels)
			{
				unitsPosition = new PointInt(scalePosition.X + scaleWidth + scaleBorder + 4, scalePosition.Y + scaleHeight + scaleBorder + 4 + minLabelHeight / 2);
			}
			else
			{
				unitsPosition = new PointInt(scalePosition.X + scaleBorder + 4, scalePosition.Y + scaleHeight + 4 + scaleBorder);
			}
			// Added after the units anchor is set, so units keep their position while only the
			// scale moves down 8.
			scalePosition.Y += 8;
		}
		int borderWidth = legendBox.m_iBorderWidth;
		titlePosition.X += borderWidth;
		titlePosition.Y += borderWidth;
		scalePosition.X += borderWidth;
		scalePosition.Y += borderWidth;
		unitsPosition.X += borderWidth;
		unitsPosition.Y += borderWidth;
	}

	/// <summary>
	/// Returns the top-left corner for a box of the given size at a named anchor, with the offsets
	/// added last. When a visible shadow points toward the anchored edge, the box moves inward by
	/// the shadow offset so the shadow stays inside the chart. Positions not listed return just the
	/// offsets.
	/// </summary>
	internal static PointInt GetLegendBoxPosition(LegendBoxPosition position, ViewBase view, int offsetX, int offsetY, int margin, Shadow shadow, int width, int height, int chartWidth, int chartHeight)
	{
		bool shadowVisible = shadow.m_bVisible;
		int x = 0;
		int y = 0;
		switch (position)
		{
		// Manual is placed like TopLeft before the offsets are added. A shadow offset toward the
		// top or left pushes the box right or down.
		case LegendBoxPosition.Manual:
		case LegendBoxPosition.TopLeft:
			x = margin;
			y = margin;
			if (shadowVisible)
			{
				if (shadow.m_offset.m_iX < 0)
				{
					x -= shadow.m_offset.m_iX;
				}
				if (shadow.m_offset.m_iY < 0)
				{
					y -= shadow.m_offset.m_iY;
				}
			}
			break;
		case LegendBoxPosition.TopCenter:
			// Centered horizontally. For example, chart 800 and box 150 give 400 − 75 = 325; a
			// positive shadow X moves it left.
			x = chartWidth / 2 - width / 2;
			y = margin;
			if (shadowVisible)
			{
				if (0 < shadow.m_offset.m_iX)
				{
					x -= shadow.m_offset.m_iX;
				}
				if (shadow.m_offset.m_iY < 0)
				{
					y -= shadow.m_offset.m_iY;
				}
			}
			break;
		case LegendBoxPosition.TopRight:
			// For example, chart 800, box 150, margin 0 and shadow X 5 give 800 − 150 − 5 = 645.
			x = chartWidth - width - margin;
			y = margin;
			if (shadowVisible)
			{
				if (0 < shadow.m_offset.m_iX)
				{
					x -= shadow.m_offset.m_iX;
				}
				if (shadow.m_offset.m_iY < 0)
				{
					y -= shadow.m_offset.m_iY;
				}
			}
			break;
		case LegendBoxPosition.BottomLeft:
			x = margin;
			y = chartHeight - height - margin;
			if (shadowVisible)
			{
				if (shadow.m_offset.m_iX < 0)
				{
					x -= shadow.m_offset.m_iX;
				}
				if (0 < shadow.m_offset.m_iY)
				{
					y -= shadow.m_offset.m_iY;
				}
			}
			break;
		case LegendBoxPosition.BottomCenter:
			x = chartWidth / 2 - width / 2;
			y = chartHeight - height - margin;
			if (shadowVisible)
			{
				if (0 < shadow.m_offset.m_iX)
				{
					x -= shadow.m_offset.m_iX;
				}
				if (0 < shadow.m_offset.m_iY)
				{
					y -= shadow.m_offset.m_iY;
				}
			}
			break;
		case LegendBoxPosition.BottomRight:
			x = chartWidth - width - margin;
			y = chartHeight - height - margin;
			if (shadowVisible)
			{
				if (0 < shadow.m_offset.m_iX)
				{
					x -= shadow.m_offset.m_iX;
				}
				if (0 < shadow.m_offset.m_iY)
				{
					y -= shadow.m_offset.m_iY;
				}
			}
			break;
		case LegendBoxPosition.LeftCenter:
			x = margin;
			y = chartHeight / 2 - height / 2;
			if (shadowVisible && shadow.m_offset.m_iX < 0)
			{
				x -= shadow.m_offset.m_iX;
			}
			break;
		case LegendBoxPosition.RightCenter:
			x = chartWidth - width - margin;
			y = chartHeight / 2 - height / 2;
			if (shadowVisible && 0 < shadow.m_offset.m_iX)
			{
				x -= shadow.m_offset.m_iX;
			}
			break;
		case LegendBoxPosition.GraphTopLeft:
			// Graph-anchored positions are computed only for views other than ViewXY; for a
			// ViewXY, x and y stay 0 before the offsets. They sit 4 inside the plot margins. With
			// auto-size margins, top boxes move above the plot by height + 8, so a box of height
			// 40 at margin top 60 ends at y 64 − 48 = 16.
			if (!(view is ViewXY))
			{
				x = view.m_iMarginLeft + 4;
				y = view.m_iMarginTop + 4;
				if (view.m_bAutoSizeMargins)
				{
					x -= 4;
					y -= height + 8;
				}
			}
			break;
		case LegendBoxPosition.GraphTopCenter:
			if (!(view is ViewXY))
			{
				x = view.m_iMarginLeft + (chartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - width / 2;
				y = view.m_iMarginTop + 4;
				if (view.m_bAutoSizeMargins)
				{
					y -= height + 8;
				}
			}
			break;
		case LegendBoxPosition.GraphTopRight:
			if (!(view is ViewXY))
			{
				x = chartWidth - view.m_iMarginRight - width - 4;
				y = view.m_iMarginTop + 4;
				if (view.m_bAutoSizeMargins)
				{
					x += 4;
					y -= height + 8;
				}
			}
			break;
		case LegendBoxPosition.GraphLeftMarginCenter:
			if (!(view is ViewXY))
			{
				x = view.m_iMarginLeft + 4;
				// Vertically centered on the plot area between the top and bottom margins. With
				// auto-size margins, the box moves to x = 4 at the chart edge.
				y = view.m_iMarginTop + (chartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - height / 2;
				if (view.m_bAutoSizeMargins)
				{
					x = 4;
				}
			}
			break;
		case LegendBoxPosition.GraphRightMarginCenter:
			if (!(view is ViewXY))
			{
				x = chartWidth - view.m_iMarginRight - width - 4;
				y = view.m_iMarginTop + (chartHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - height / 2;
				if (view.m_bAutoSizeMargins)
				{
					// With auto-size margins, the box moves past the right margin line by its own
					// width + 4, out of the plot.
					x += width + 4;
				}
			}
			break;
		case LegendBoxPosition.GraphBottomLeft:
			if (!(view is ViewXY))
			{
				x = view.m_iMarginLeft + 4;
				// Bottom boxes sit 4 above the bottom margin. With auto-size margins, they move
				// down by height + 8, below the plot.
				y = chartHeight - view.m_iMarginBottom - height - 4;
				if (view.m_bAutoSizeMargins)
				{
					x -= 4;
					y += height + 8;
				}
			}
			break;
		case LegendBoxPosition.GraphBottomCenter:
			if (!(view is ViewXY))
			{
				x = view.m_iMarginLeft + (chartWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - width / 2;
				y = chartHeight - view.m_iMarginBottom - height - 4;
				if (view.m_bAutoSizeMargins)
				{
					y += height + 8;
				}
			}
			break;
		case LegendBoxPosition.GraphBottomRight:
			if (!(view is ViewXY))
			{
				x = chartWidth - view.m_iMarginRight - width - 4;
				y = chartHeight - view.m_iMarginBottom - height - 4;
				if (view.m_bAutoSizeMargins)
				{
					x += 4;
					y += height + 8;
				}
			}
			break;
		}
		x += offsetX;
		y += offsetY;
		return new PointInt(x, y);
	}

	/// <summary>
	/// Computes the width of one intensity item and raises maxWidth when it is wider. The scale
	/// length is the first scale dimension in horizontal layouts and the second in vertical ones,
	/// and it is 0 when the scale is hidden. Labels and units count only when the scale is visible.
	/// </summary>
	internal static void MeasureIntensityItemWidth(LegendBoxBase legendBox, LegendBoxSurfaces scale, bool noOtherSeries, int spacing, LightningChart.dgjsu measureText, ref float maxWidth, object series, ValueRangePalette palette, string unitsText, ref RectangleRD titleRect)
	{
		int width = spacing;
		SharedFont valueFont = legendBox.nvjiq;
		SharedFont unitsFont = legendBox.nvjir;
		int scaleLength = 0;
		bool horizontal = legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan;
		if (scale != null && scale.m_bVisible)
		{
			if (horizontal)
			{
				scaleLength = scale.m_iScaleSizeDim1;
			}
			else
			{
				scaleLength = scale.m_iScaleSizeDim2;
			}
		}
		int minLabelWidth = 0;
		int lastLabelWidth = 0;
		int widestLabel = 0;
		bool hasLabels = false;
		if (scale.m_bVisible)
		{
			hasLabels = MeasurePaletteLabels(measureText, series, palette, valueFont, ref minLabelWidth, ref lastLabelWidth, ref widestLabel);
		}
		int unitsWidth = 0;
		if (scale != null && scale.m_bVisible && !string.IsNullOrEmpty(unitsText))
		{
			unitsWidth = (int)measureText(unitsText, unitsFont).Width;
		}
		if (scale != null && scale.m_bVisible && scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
		{
			// Top title, horizontal: spacing, checkbox, the title's height, the bar with a gap on
			// each side, half the min and last labels, units, and trailing spacing. For example, 4
			// + 22 + 15 + 108 + 16 + 20 + 4 = 189.
			if (horizontal)
			{
				if (legendBox.m_bShowCheckboxes)
				{
					width += legendBox.nvjij + spacing;
				}
				width += (int)titleRect.Height;
				width += spacing + scaleLength + spacing;
				if (hasLabels)
				{
					width += minLabelWidth / 2 + lastLabelWidth / 2 + spacing;
				}
				width += unitsWidth;
			}
			else
			{
				// Top title, vertical: the title height, the bar, and the wider of the labels and
				// units follow the checkbox. wkqjl adds 2 × spacing.
				if (legendBox.m_bShowCheckboxes)
				{
					width += legendBox.nvjij + spacing;
				}
				width += (int)titleRect.Height + spacing;
				width += scaleLength + spacing;
				if (hasLabels)
				{
					if (unitsWidth < widestLabel)
					{
						width += widestLabel;
					}
					else
					{
						width += unitsWidth;
					}
					width += spacing;
				}
				if (legendBox.wkqjl())
				{
					width += spacing * 2;
				}
			}
			width += spacing;
		}
		else
		{
			// Side or no title. In horizontal layouts the leading space is the larger of the
			// checkbox and half the min label, each plus spacing. In vertical layouts only the
			// checkbox counts.
			if (horizontal)
			{
				if (legendBox.m_bShowCheckboxes)
				{
					if (minLabelWidth / 2 < legendBox.nvjij)
					{
						width += legendBox.nvjij + spacing;
					}
					else
					{
						width += minLabelWidth / 2 + spacing;
					}
				}
				else
				{
					width += minLabelWidth / 2 + spacing;
				}
			}
			else if (legendBox.m_bShowCheckboxes)
			{
				width += legendBox.nvjij + spacing;
			}
			// A title narrower than the scale leaves the bar, labels and units to set the width.
			// Horizontal layouts add half the last label and units after the bar; vertical layouts
			// add the wider of the labels and units.
			if (titleRect.Width < (float)scaleLength)
			{
				if (hasLabels)
				{
					width += scaleLength;
					if (horizontal)
					{
						width += lastLabelWidth / 2 + spacing + unitsWidth;
					}
					else if (unitsWidth < widestLabel)
					{
						width += widestLabel;
					}
					else
					{
						width += unitsWidth;
					}
				}
				else if (horizontal)
				{
					width += scaleLength + spacing + unitsWidth;
				}
				else if (scaleLength < unitsWidth)
				{
					width += unitsWidth;
				}
				else
				{
					width += scaleLength;
				}
			}
			else if (0 < scaleLength)
			{
				if (hasLabels)
				{
					int extent = scaleLength + spacing;
					if (horizontal)
					{
						extent += lastLabelWidth / 2 + unitsWidth;
					}
					else if (unitsWidth < widestLabel)
					{
						extent += widestLabel;
					}
					else
					{
						extent += unitsWidth;
					}
					if (extent < titleRect.Width)
					{
						width += (int)titleRect.Width;
					}
					else
					{
						width += extent;
					}
				}
				else
				{
					width += (int)titleRect.Width;
				}
			}
			else
			{
				width += (int)titleRect.Width;
			}
			// Icons widen vertical items only when the box also shows non-intensity series.
			if (!horizontal && legendBox.m_bShowIcons && !noOtherSeries)
			{
				width += legendBox.nvjhu + spacing;
			}
			width += spacing;
		}
		if (maxWidth < width)
		{
			maxWidth = width;
		}
	}

	/// <summary>
	/// Measures the min label, the last step label and the widest shown label, and returns whether
	/// the palette shows any labels. Each ref is written only for labels that are shown, and
	/// widestLabel only grows, so callers start them at 0. A palette with no sorted steps measures
	/// nothing but can still return true.
	/// </summary>
	internal static bool MeasurePaletteLabels(LightningChart.dgjsu measureText, object series, ValueRangePalette palette, SharedFont font, ref int minLabelWidth, ref int lastLabelWidth, ref int widestLabel)
	{
		bool hasLabels = HasPaletteLabels(palette);
		if (hasLabels && palette != null && 0 < palette.m_listSortedPaletteStepsForLegendBox.Count)
		{
			int count = palette.m_listSortedPaletteStepsForLegendBox.Count;
			if (palette.m_bShowMinValueLegendLabel)
			{
				minLabelWidth = (int)measureText(FormatPaletteValue(series, palette, -1), font).Width;
			}
			// The last step is measured separately so that its half-width can pad the far end of
			// the scale.
			if (palette.m_listSortedPaletteStepsForLegendBox[count - 1].m_bShowLegendLabel)
			{
				lastLabelWidth = (int)measureText(FormatPaletteValue(series, palette, count - 1), font).Width;
			}
			if (widestLabel < minLabelWidth)
			{
				widestLabel = minLabelWidth;
			}
			if (widestLabel < lastLabelWidth)
			{
				widestLabel = lastLabelWidth;
			}
			for (int i = 0; i < count - 1; i++)
			{
				if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
				{
					int labelWidth = (int)measureText(FormatPaletteValue(series, palette, i), font).Width;
					if (widestLabel < labelWidth)
					{
						widestLabel = labelWidth;
					}
				}
			}
		}
		return hasLabels;
	}

	/// <summary>
	/// True when any step shows its label or the palette shows its min label. The final OR means a
	/// palette with no steps but the min flag set returns true. A null palette returns false.
	/// </summary>
	internal static bool HasPaletteLabels(ValueRangePalette palette)
	{
		bool result = false;
		if (palette != null)
		{
			int count = palette.m_listSortedPaletteStepsForLegendBox.Count;
			result = (palette.m_bShowMinValueLegendLabel && 0 < count);
			for (int i = 0; i < count; i++)
			{
				if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
				{
					result = true;
					break;
				}
			}
			result |= palette.m_bShowMinValueLegendLabel;
		}
		return result;
	}

	/// <summary>
	/// Formats a palette value for the legend. Step index −1 means the palette minimum; any other
	/// index means that sorted step's maximum. A non-empty result from ysril is used as it is.
	/// Otherwise the text is formatted by value type, and any exception yields the fallback string
	/// from tcxcn.pwimw.
	/// </summary>
	internal static string FormatPaletteValue(object series, ValueRangePalette palette, int stepIndex)
	{
		string text = palette.ysril((stepIndex < 0) ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[stepIndex].m_dMaxValue);
		if (!string.IsNullOrEmpty(text))
		{
			return text;
		}
		try
		{
			// Returns null for the min label when the palette hides it. Callers treat null or
			// empty as a zero-size label.
			if (!palette.m_bShowMinValueLegendLabel && stepIndex < 0)
			{
				return null;
			}
			double value = (stepIndex < 0) ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[stepIndex].m_dMaxValue;
			// Surface series format through their axis: rimyl first, then FormatAxisValue with the
			// axis label formats when that returns nothing.
			if (series is SurfaceSeries3DBase)
			{
				AxisBase axis = (series as SurfaceSeries3DBase).natwb;
				text = axis.rimyl(value);
				if (text == null || text.Length == 0)
				{
					text = axis.FormatAxisValue(value, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, true);
				}
			}
			else
			{
				AxisValueType valueType = AxisValueType.Number;
				string format = tcxcn.pwimw(40615);
				// Other series default to numbers with a format string from tcxcn.pwimw. Intensity
				// series and layers supply their own value type and format; polar series supply
				// only the format.
				if (series is IntensitySeriesBase)
				{
					IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
					valueType = intensitySeries.m_valueType;
					format = intensitySeries.m_strLegendBoxValuesFormat;
				}
				else if (series is PersistentSeriesRenderingIntensityLayer)
				{
					PersistentSeriesRenderingIntensityLayer layer = series as PersistentSeriesRenderingIntensityLayer;
					valueType = layer.m_valueType;
					format = layer.m_strLegendBoxValuesFormat;
				}
				else if (series is PointLineSeriesPolar)
				{
					format = (series as PointLineSeriesPolar).m_strLegendBoxValuesFormat;
				}
				switch (valueType)
				{
				case AxisValueType.Number:
					text = value.ToString(format);
					break;
				case AxisValueType.Time:
				case AxisValueType.DateTime:
				{
					// Negative times get a prefix string and are formatted by magnitude. The value
					// counts seconds from DateTime.MinValue, so 90 gives a time of 1 minute 30
					// seconds on the first day.
					if (value < 0.0)
					{
						text = tcxcn.pwimw(40584);
						value = -value;
					}
					DateTime dateTime = new DateTime(TimeSpan.FromSeconds(value).Ticks);
					// A format of one character or fewer is ignored, and the default DateTime text
					// is used.
					if (1 < format.Length)
					{
						text += dateTime.ToString(format);
					}
					else
					{
						text += dateTime.ToString();
					}
					break;
				}
				case AxisValueType.MapCoordsDegrees:
				case AxisValueType.MapCoordsDegNESW:
				case AxisValueType.MapCoordsDegMinSecNESW:
				case AxisValueType.MapCoordsDegPadMinSecNESW:
					// Map coordinate types format through the shared axis routine as Y values.
					text = AxisBase.rimyj(value, format, AxisDimension.Y, 1E-300, valueType);
					break;
				}
			}
		}
		catch (Exception)
		{
			text = tcxcn.pwimw(40590);
		}
		return text;
	}

	/// <summary>
	/// Chart-level version of measuring and placing one box. It handles drag and resize the same
	/// way, picks an auto or fixed size with the same scroll setup, and returns the position and
	/// size. Auto-sized heights are 8 less than the grid plus padding. There is no minimum-size
	/// clamp here.
	/// </summary>
	internal static void UpdateChartLegendBox(LightningChart chart, LegendBoxBase legendBox, int columns, int columnWidth, int rows, int rowHeight, out int x, out int y, out int width, out int height, int margin)
	{
		if (legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
		{
			legendBox.wugeu(LegendBoxPosition.Manual);
		}
		else if (legendBox.m_bAllowMouseResize && legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
		{
			legendBox.m_bAutoSize = false;
			legendBox.xychf();
			if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				legendBox.m_layout = LegendBoxLayout.Horizontal;
			}
			else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
			{
				legendBox.m_layout = LegendBoxLayout.Vertical;
			}
		}
		if (legendBox.m_bAutoSize)
		{
			// For example, 3 rows × 20 with margin 7 give 60 + 14 − 8 = 66.
			height = rows * rowHeight + 2 * margin - 8;
			width = columns * columnWidth + 2 * margin;
			legendBox.nvjie = true;
			legendBox.nvjid = true;
		}
		else
		{
			int currentHeight;
			if (!legendBox.nvjie)
			{
				height = rows * rowHeight + 2 * margin - 8;
				currentHeight = height;
				legendBox.nvjie = true;
			}
			else
			{
				currentHeight = legendBox.m_iHeight;
			}
			int currentWidth;
			if (!legendBox.nvjid)
			{
				width = columns * columnWidth + 2 * margin;
				currentWidth = width;
				legendBox.nvjid = true;
			}
			else
			{
				currentWidth = legendBox.m_iWidth;
			}
			int contentHeight = rows * rowHeight + 2 * margin;
			int contentWidth = columns * columnWidth + 2 * margin;
			int horizontalBarHeight;
			int verticalBarWidth;
			switch (legendBox.m_scrollBarVisibility)
			{
			case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
				horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
				verticalBarWidth = 0;
				break;
			case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
				horizontalBarHeight = 0;
				verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
				break;
			case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
				horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2.0 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
				verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2.0 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
				break;
			default:
				horizontalBarHeight = 0;
				verticalBarWidth = 0;
				break;
			}
			// The same scroll range rule as in MeasureLegendBox, applied to the chart-level box.
			if (contentHeight - 2 * legendBox.m_iBorderWidth > currentHeight - (2 * legendBox.m_iBorderWidth + horizontalBarHeight))
			{
				legendBox.m_verticalScrollBar.m_dMaximum = (ulong)((long)(contentHeight - 2 * legendBox.m_iBorderWidth - 1));
				legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)((long)(currentHeight - (2 * legendBox.m_iBorderWidth + horizontalBarHeight)));
			}
			else
			{
				legendBox.m_verticalScrollBar.m_dValue = 0.0;
				legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1.0;
			}
			if (contentWidth - 2 * legendBox.m_iBorderWidth > currentWidth - (2 * legendBox.m_iBorderWidth + verticalBarWidth))
			{
				legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)((long)(contentWidth - 2 * legendBox.m_iBorderWidth - 1));
				legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)((long)(currentWidth - (2 * legendBox.m_iBorderWidth + verticalBarWidth)));
			}
			else
			{
				legendBox.m_horizontalScrollBar.m_dValue = 0.0;
				legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1.0;
			}
			height = currentHeight;
			width = currentWidth;
		}
		legendBox.m_iHeight = height;
		legendBox.m_iWidth = width;
		// The box is re-anchored when the chart size differs from the size stored in oapco and
		// oapcn. The new size is stored afterwards, so only the first call after a resize takes
		// this branch.
		if (chart.oapco != chart.Height || chart.oapcn != chart.Width)
		{
			if (legendBox.m_bDraggedByUser)
			{
				x = legendBox.nvjia;
				y = legendBox.nvjhz;
			}
			else
			{
				ViewBase view = legendBox.m_Parent as ViewBase;
				// With auto-size margins, the view's sdrlz receives the box size plus 8 in each
				// direction before the position is computed.
				if (view.m_bAutoSizeMargins)
				{
					int spaceX = width + 8;
					int spaceY = height + 8;
					view.sdrlz(spaceX, spaceY, legendBox);
				}
				// Unlike PositionLegendBox, this anchoring adds the box's stored offset and uses
				// lmtct and lmtcs from the chart as the chart extent.
				PointInt position = GetLegendBoxPosition(legendBox.m_position, legendBox.m_Parent as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, width, height, chart.lmtct, chart.lmtcs);
				x = position.X;
				y = position.Y;
			}
			chart.oapco = chart.Height;
			chart.oapcn = chart.Width;
		}
		else if (legendBox.m_bDraggedByUser)
		{
			if (legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
			{
				// During a drag, the position is the start point plus the mouse delta, and lmtcq
				// on the chart is incremented on each such call.
				PointInt dragPosition = new PointInt(legendBox.natkb + legendBox.m_iMouseXDiffer, legendBox.natkc + legendBox.m_iMouseYDiffer);
				if (legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
				{
					chart.lmtcq++;
				}
				x = dragPosition.X;
				y = dragPosition.Y;
			}
			else
			{
				x = legendBox.nvjia;
				y = legendBox.nvjhz;
			}
			legendBox.m_offset.X = x;
			legendBox.m_offset.Y = y;
		}
		else
		{
			ViewBase view = legendBox.m_Parent as ViewBase;
			if (view.m_bAutoSizeMargins)
			{
				int spaceX = width + 8;
				int spaceY = height + 8;
				view.sdrlz(spaceX, spaceY, legendBox);
			}
			PointInt position = GetLegendBoxPosition(legendBox.m_position, legendBox.m_Parent as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, width, height, chart.lmtct, chart.lmtcs);
			x = position.X;
			y = position.Y;
		}
		legendBox.nvjia = x;
		legendBox.nvjhz = y;
		// A size change calls xychl once and records the new size, so repeated calls with the same
		// size skip it.
		if (width != legendBox.natnb || height != legendBox.natnc)
		{
			legendBox.xychl();
			legendBox.natnb = width;
			legendBox.natnc = height;
		}
	}
}

/*
 * Sizes, lays out and places chart legend boxes, and computes the view margins those boxes take
 * up. MeasureLegendBox measures a box's rows, intensity scale items and column grid, handles its
 * scroll bars, and stores the box size and inner offsets in the box's natnk record.
 * UpdateLegendMargins and UpdatePosition (through CalculatePosition) then read that stored size,
 * so a box must be measured before its margins or position are current. The scale items are
 * measured by MeasureScaleItem and MeasureScaleItemWidth and laid out by CalculateScalePositions.
 * The palette label helpers are shared by those steps.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Holds state only in the margin fields filled by UpdateLegendMargins; the other methods work
	/// on the legend box passed in and write their results into that box.
	/// </summary>
	internal class LegendBoxLayoutCalculator
	{
		internal const string FreeformLinesTitle = "Freeform lines";

		internal const string PointLinesTitle = "Point lines";

		internal const string SampleDataTitle = "Sample data";

		internal const string SampleDataBlockTitle = "Sample data block";

		internal const string ConstantLinesTitle = "Constant lines";

		internal const string BarsTitle = "Bars";

		internal const string BandsTitle = "Bands";

		internal const string AreasTitle = "Areas";

		internal const string HighLowsTitle = "High/Low's";

		internal const string IntensityGridsTitle = "Intensity grids";

		internal const string IntensityMeshesTitle = "Intensity meshes";

		internal const string PolygonsTitle = "Polygons";

		internal const string PersistenceLayersTitle = "Persistence layers";

		internal const string StockTitle = "Stock";

		internal const string LineCollectionTitle = "Line Collection";

		internal const string ImageLayerTitle = "ImageLayer";

		internal const string LiteLineSeriesTitle = "Lite line series";

		internal const string LiteFreeformLineSeriesTitle = "Lite freeform line series";

		internal const string DigitalLineSeriesTitle = "Digital line series";

		internal const string SectorTitle = "Sector";

		internal const string RectangleTitle = "Rectangle";

		internal const string SurfaceGridTitle = "Surface grid";

		internal const string SurfaceMeshTitle = "Surface mesh";

		internal const string WaterfallTitle = "Waterfall";

		/// <summary>
		/// Largest extent of the visible legend boxes docked on each outer side of the view,
		/// rebuilt on every auto-sized margin update and left at 0 for a side with no box.
		/// </summary>
		internal float LegendMarginTop;

		internal float LegendMarginRight;

		internal float LegendMarginBottom;

		internal float LegendMarginLeft;

		/// <summary>
		/// One entry per graph slot: one per Y axis segment in Segmented layout, one per Y axis in
		/// Stacked layout, and a single entry in Layered layout. Each entry holds the tallest box
		/// docked at that slot's top or bottom graph edge.
		/// </summary>
		internal float[] GraphTopMargins;

		internal float[] GraphBottomMargins;

		internal float LegendMarginExtra;

		private double m_dCachedValue1 = double.MinValue;

		private double m_dCachedValue2 = double.MinValue;

		public LegendBoxLayoutCalculator()
		{
		}

		/// <summary>
		/// Does nothing when margins are not auto-sized, so earlier values remain. Otherwise it
		/// zeroes the four side margins and keeps, per side and per graph slot, the largest size of
		/// any visible box. For example, visible boxes 40 and 55 high at TopLeft and TopRight give
		/// LegendMarginTop 55.
		/// </summary>
		internal void UpdateLegendMargins(ViewXY view)
		{
			if (!view.m_bAutoSizeMargins)
			{
				return;
			}

			LegendMarginTop = 0f;
			LegendMarginRight = 0f;
			LegendMarginBottom = 0f;
			LegendMarginLeft = 0f;

			// Graph-edge positions count only when the slot arrays were just sized for the current
			// layout. A Segmented view without segments, or a Stacked view without Y axes, leaves
			// this false and keeps the old arrays unread.
			bool graphMarginsAvailable = false;
			YAxesLayout layout = YAxesLayout.Layered;
			if (view.m_axisLayout != null)
			{
				layout = view.m_axisLayout.m_YAxesLayout;
				if (layout == YAxesLayout.Segmented && view.m_axisLayout.m_listYAxisSegments != null && 0 < view.m_axisLayout.m_listYAxisSegments.Count)
				{
					GraphTopMargins = new float[view.m_axisLayout.m_listYAxisSegments.Count];
					GraphBottomMargins = new float[view.m_axisLayout.m_listYAxisSegments.Count];
					graphMarginsAvailable = true;
				}
				else if (layout == YAxesLayout.Layered)
				{
					GraphTopMargins = new float[1];
					GraphBottomMargins = new float[1];
					graphMarginsAvailable = true;
				}
				else if (layout == YAxesLayout.Stacked && view.m_listYAxes != null && 0 < view.m_listYAxes.Count)
				{
					GraphTopMargins = new float[view.m_listYAxes.Count];
					GraphBottomMargins = new float[view.m_listYAxes.Count];
					graphMarginsAvailable = true;
				}
			}
			else
			{
				// With no axis layout the slot arrays are cleared; graphMarginsAvailable stays
				// false, so they are never indexed below.
				GraphTopMargins = null;
				GraphBottomMargins = null;
			}

			if (view.m_listLegendBoxes == null)
			{
				return;
			}

			foreach (LegendBoxXY legendBox in view.m_listLegendBoxes)
			{
				if (!legendBox.m_bVisible)
				{
					continue;
				}

				// The box size is the one MeasureLegendBox stored in natnk; twice the border width
				// is added to the height only.
				int height = legendBox.natnk.MarginBottom + legendBox.m_iBorderWidth * 2;
				int width = legendBox.natnk.MarginRight;

				switch (legendBox.m_position)
				{
					case LegendBoxPosition.TopLeft:
					case LegendBoxPosition.TopCenter:
					case LegendBoxPosition.TopRight:
						if (LegendMarginTop < height)
						{
							LegendMarginTop = height;
						}
						break;
					case LegendBoxPosition.BottomLeft:
					case LegendBoxPosition.BottomCenter:
					case LegendBoxPosition.BottomRight:
						if (LegendMarginBottom < height)
						{
							LegendMarginBottom = height;
						}
						break;
					case LegendBoxPosition.LeftCenter:
						if (LegendMarginLeft < width)
						{
							LegendMarginLeft = width;
						}
						break;
					// Boxes centred on the graph's side margins widen the same outer margin as
					// LeftCenter and RightCenter, but only when graph slots exist.
					case LegendBoxPosition.GraphLeftMarginCenter:
						if (graphMarginsAvailable && LegendMarginLeft < width)
						{
							LegendMarginLeft = width;
						}
						break;
					case LegendBoxPosition.RightCenter:
						if (LegendMarginRight < width)
						{
							LegendMarginRight = width;
						}
						break;
					case LegendBoxPosition.GraphRightMarginCenter:
						if (graphMarginsAvailable && LegendMarginRight < width)
						{
							LegendMarginRight = width;
						}
						break;
					case LegendBoxPosition.GraphTopLeft:
					case LegendBoxPosition.GraphTopCenter:
					case LegendBoxPosition.GraphTopRight:
						if (graphMarginsAvailable)
						{
							// GetSegmentIndex checks the index against the same count used to size
							// the arrays, so this access stays in range.
							int segment = GetSegmentIndex(layout, legendBox, view);
							if (GraphTopMargins[segment] < height)
							{
								GraphTopMargins[segment] = height;
							}
						}
						break;
					case LegendBoxPosition.GraphBottomLeft:
					case LegendBoxPosition.GraphBottomCenter:
					case LegendBoxPosition.GraphBottomRight:
						if (graphMarginsAvailable)
						{
							int segment = GetSegmentIndex(layout, legendBox, view);
							if (GraphBottomMargins[segment] < height)
							{
								GraphBottomMargins[segment] = height;
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Maps a legend box to the index of its graph margin slot. Layered always maps to 0.
		/// Stacked and Segmented fall back to 0 when the index is out of range.
		/// </summary>
		private int GetSegmentIndex(YAxesLayout layout, LegendBoxXY legendBox, ViewXY view)
		{
			if (layout == YAxesLayout.Layered)
			{
				return 0;
			}
			if (layout == YAxesLayout.Stacked)
			{
				// An index such as 5 with three Y axes, or any negative index, drops to slot 0
				// below.
				if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < view.m_listYAxes.Count)
				{
					return legendBox.m_iSegmentIndex;
				}
			}
			else if (layout == YAxesLayout.Segmented)
			{
				if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < view.m_axisLayout.m_listYAxisSegments.Count)
				{
					return legendBox.m_iSegmentIndex;
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns false and leaves the stored layout unchanged when the box is null or hidden, or
		/// when the view returns no legend groups for viewIndex. Otherwise it works out the row
		/// height, item width, grid and final box size, then writes them to natnk for drawing,
		/// margin updates and positioning.
		/// </summary>
		internal bool MeasureLegendBox(LightningChart.dgjsu measureText, double availableWidth, double availableHeight, int gap, ViewBase view, LegendBoxBase legendBox, int viewIndex)
		{
			if (legendBox == null || !legendBox.m_bVisible)
			{
				return false;
			}

			List<LegendItemGroup> groups = view.wsnvz(viewIndex);
			if (groups == null || groups.Count < 1)
			{
				return false;
			}

			SharedFont font = legendBox.nvjip;
			float fontHeight = global::LegendBoxLayout.MeasureTextHeight(font, measureText);
			SharedFont categoryFont = legendBox.natmm;
			// Every row is as tall as the tallest of these: the item text, the category text (when
			// categories are shown), the checkbox size nvjij and the icon size natmt.
			float rowHeight = fontHeight;
			if (legendBox.LegendBoxCategorizationIsShown())
			{
				rowHeight = Math.Max(rowHeight, global::LegendBoxLayout.MeasureTextHeight(categoryFont, measureText));
			}
			if (legendBox.m_bShowCheckboxes)
			{
				rowHeight = Math.Max(rowHeight, legendBox.nvjij);
			}
			if (legendBox.m_bShowIcons)
			{
				rowHeight = Math.Max(rowHeight, legendBox.natmt);
			}

			bool hasScaleItems = false;
			LegendBoxSurfaces surfaces = legendBox.GetLegendBoxIntensityScales();
			bool surfacesVisible = surfaces != null && surfaces.m_bVisible;
			List<ILegendBoxItem> scaleItems = new List<ILegendBoxItem>();
			float itemWidth = 0f;

			foreach (LegendItemGroup group in groups)
			{
				foreach (ILegendBoxItem item in group.Items)
				{
					// Items drawn with a scale are set aside for scale measuring only while the
					// intensity scale block is visible; otherwise they are measured as plain title
					// rows.
					if (item.RenderWithScale & surfacesVisible)
					{
						scaleItems.Add(item);
						hasScaleItems = true;
					}
					else
					{
						RectangleRD titleRect = measureText.Invoke(item.Title.m_strTitleText, font);
						if (rowHeight < titleRect.Height)
						{
							rowHeight = titleRect.Height;
						}
						if (itemWidth < titleRect.Width)
						{
							itemWidth = titleRect.Width;
						}
					}
				}
			}

			// Checkbox and icon widths, each with one gap, are added once after the loop because
			// every text row carries them. For example, text 80, checkbox 12, icon 16 and gap 4
			// give 116.
			if (legendBox.m_bShowCheckboxes)
			{
				itemWidth += legendBox.nvjij + gap;
			}
			if (legendBox.m_bShowIcons)
			{
				itemWidth += legendBox.natms + gap;
			}

			PointInt titlePosition = default(PointInt);
			PointInt scalePosition = default(PointInt);
			PointInt labelsPosition = default(PointInt);
			float scaleItemHeight = 0f;
			// Scale sizes use the DPI X factor only for master/slave charts; otherwise the factor
			// is 1.
			float dpiFactor = legendBox.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1f;

			if (hasScaleItems)
			{
				float titleWidth = 0f;
				float unitsWidth = 0f;
				float firstLabelWidth = 0f;
				float labelHeight = 0f;
				float lastLabelWidth = 0f;
				float titleHeight = 0f;
				float unitsHeight = 0f;
				SharedFont unitsFont = legendBox.nvjir;
				SharedFont labelFont = legendBox.nvjiq;
				// Twice the scale border width, and never negative.
				int borderSize = Math.Max(0, surfaces.GetScaleBorderWidth(dpiFactor) * 2);
				bool hasLabels = false;
				foreach (ILegendBoxItem item in scaleItems)
				{
					MeasureScaleItem(legendBox, gap, font, unitsFont, labelFont, borderSize, item, measureText, ref titleWidth, ref titleHeight, ref unitsWidth, ref unitsHeight, ref firstLabelWidth, ref labelHeight, ref lastLabelWidth, ref itemWidth, ref scaleItemHeight);
					// Label layout is used when the palette of any scale item shows labels.
					hasLabels |= HasPaletteLabels(item.Palette);
				}
				CalculateScalePositions(legendBox, titleWidth, titleHeight, unitsWidth, unitsHeight, firstLabelWidth, labelHeight, lastLabelWidth, itemWidth, scaleItemHeight, hasLabels, gap, borderSize, ref titlePosition, ref scalePosition, ref labelsPosition);
			}

			// Rows are never shorter than 5 plus two gaps (13 for gap 4). A taller scale item
			// raises the height of every row.
			rowHeight = Math.Max(rowHeight, (float)(5 + gap * 2));
			rowHeight = Math.Max(rowHeight, scaleItemHeight);

			// columnWidth starts at 1 and CalculateColumnsAndRows can only raise it.
			int columns = 1;
			int rows = 1;
			float columnWidth = 1f;
			CalculateColumnsAndRows(legendBox, view, (int)availableWidth, (int)availableHeight, groups, measureText, itemWidth, font, categoryFont, rowHeight, viewIndex, gap, ref columns, ref rows, ref columnWidth);

			// A drag switches the box to manual position. Starting a resize on an auto-sized box
			// turns auto size off and changes the span layouts to their plain forms, so from this
			// point the size comes from m_iWidth and m_iHeight. The grid for this pass was already
			// computed with the old layout.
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

			// Width is two outer gaps plus the columns and the gaps between them. For example, 3
			// columns of 100 with gap 4 give 8 + 300 + 8 = 316. Height is 2 rows of 20 with natmf
			// 2 gives 8 + 40 + 2 = 50.
			float contentWidth = gap * 2 + columns * columnWidth + (columns - 1) * gap;
			float contentHeight = gap * 2 + rows * rowHeight + (rows - 1) * legendBox.natmf;
			// An outer border adds its width on both sides in each direction.
			if (legendBox.m_borderType == BorderType.Outer)
			{
				contentHeight += legendBox.m_iBorderWidth * 2;
				contentWidth += legendBox.m_iBorderWidth * 2;
			}

			float boxWidth;
			float boxHeight;
			// An auto-sized box takes exactly its content size and marks both nvjie and nvjid as
			// set.
			if (legendBox.m_bAutoSize)
			{
				boxWidth = contentWidth;
				boxHeight = contentHeight;
				legendBox.nvjie = true;
				legendBox.nvjid = true;
			}
			else
			{
				float height;
				// For a fixed-size box, nvjie and nvjid work as first-time flags. While a flag is
				// false, the content size seeds that dimension and the flag is set; after that,
				// the stored m_iHeight or m_iWidth is kept.
				if (!legendBox.nvjie)
				{
					height = contentHeight;
					legendBox.nvjie = true;
				}
				else
				{
					height = legendBox.m_iHeight;
				}

				float width;
				if (!legendBox.nvjid)
				{
					width = contentWidth;
					legendBox.nvjid = true;
				}
				else
				{
					width = legendBox.m_iWidth;
				}

				int horizontalBarHeight;
				int verticalBarWidth;
				// Each visible scroll bar takes up its thickness plus its border on both sides.
				switch (legendBox.m_scrollBarVisibility)
				{
					case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
						horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2d * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
						verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2d * legendBox.m_verticalScrollBar.m_border.m_dWidth);
						break;
					case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
						horizontalBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2d * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
						verticalBarWidth = 0;
						break;
					case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
						horizontalBarHeight = 0;
						verticalBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2d * legendBox.m_verticalScrollBar.m_border.m_dWidth);
						break;
					default:
						horizontalBarHeight = 0;
						verticalBarWidth = 0;
						break;
				}

				// When the content is taller than the height left above the horizontal bar, the
				// vertical bar's range is the content height minus one and its page is the visible
				// height. For example, content 300, box 200 and bar 16 give a maximum of 299 and a
				// large change of 184. Otherwise the bar is reset to the top and its page covers
				// the whole range.
				if (contentHeight > height - horizontalBarHeight)
				{
					legendBox.m_verticalScrollBar.m_dMaximum = (ulong)contentHeight - 1ul;
					legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(height - horizontalBarHeight);
				}
				else
				{
					legendBox.m_verticalScrollBar.m_dValue = 0d;
					legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1d;
				}

				if (contentWidth > width - verticalBarWidth)
				{
					legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)contentWidth - 1ul;
					legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(width - verticalBarWidth);
				}
				else
				{
					legendBox.m_horizontalScrollBar.m_dValue = 0d;
					legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1d;
				}

				boxHeight = height;
				boxWidth = width;
			}

			// Both branches are clamped to the minimum box size.
			if (boxWidth < LegendBoxBase.MinWidth)
			{
				boxWidth = LegendBoxBase.MinWidth;
			}
			if (boxHeight < LegendBoxBase.MinHeight)
			{
				boxHeight = LegendBoxBase.MinHeight;
			}

			// MarginRight and MarginBottom carry the box width and height that UpdateLegendMargins
			// and CalculatePosition read. ColumnSpacing, ItemSpacing and TitleSpacing carry the
			// column count, row count and column width. ItemOffset, TitleOffset and ShadowOffset
			// carry the scale, title and label positions.
			legendBox.m_iHeight = MathRoutines.RoundToInt(boxHeight);
			legendBox.m_iWidth = MathRoutines.RoundToInt(boxWidth);
			legendBox.natnk.MarginRight = MathRoutines.RoundToInt(boxWidth);
			legendBox.natnk.MarginBottom = MathRoutines.RoundToInt(boxHeight);
			legendBox.natnk.ColumnSpacing = columns;
			legendBox.natnk.ItemSpacing = rows;
			legendBox.natnk.RowHeight = MathRoutines.RoundToInt(rowHeight);
			legendBox.natnk.TitleSpacing = MathRoutines.RoundToInt(columnWidth);
			legendBox.natnk.TextHeight = MathRoutines.RoundToInt(fontHeight);
			legendBox.natnk.ItemOffset = scalePosition;
			legendBox.natnk.TitleOffset = titlePosition;
			legendBox.natnk.ShadowOffset = labelsPosition;
			return true;
		}

		/// <summary>
		/// Counts one entry per item, plus one header entry for each group whose Kind is not 0,
		/// then chooses the column and row counts. columns, rows and columnWidth are in/out values,
		/// and columnWidth only grows.
		/// </summary>
		private void CalculateColumnsAndRows(LegendBoxBase legendBox, ViewBase view, int maxWidth, int maxHeight, List<LegendItemGroup> groups, LightningChart.dgjsu measureText, float itemWidth, SharedFont font, SharedFont categoryFont, float rowHeight, int viewIndex, int gap, ref int columns, ref int rows, ref float columnWidth)
		{
			int itemCount = 0;
			float totalHeight = 0f;
			float maxCategoryWidth = 0f;
			foreach (LegendItemGroup group in groups)
			{
				foreach (ILegendBoxItem item in group.Items)
				{
					itemCount++;
					totalHeight += rowHeight;
				}
				if (group.Kind != 0)
				{
					itemCount++;
					RectangleRD categoryRect = measureText.Invoke(group.Title, legendBox.natmm);
					totalHeight += rowHeight;
					float categoryWidth = categoryRect.Width;
					if (categoryWidth > maxCategoryWidth)
					{
						maxCategoryWidth = categoryWidth;
					}
				}
			}

			// When category headers exist but are narrower than the items, the items get two extra
			// gaps. For example, item 90, header 60 and gap 4 give 98; a header of 120 would win
			// instead.
			columnWidth = Math.Max(columnWidth, itemWidth + (0f < maxCategoryWidth && maxCategoryWidth < itemWidth ? gap * 2 : 0));
			columnWidth = Math.Max(columnWidth, maxCategoryWidth);

			// Horizontal layouts put every entry in one row. HorizontalRowSpan wraps when the
			// total width exceeds maxWidth. For example, 10 entries of width 50 with gap 4 need
			// 544; with maxWidth 200 that gives rows = 3 and columns = 3, and since 9 < 10 the
			// rows grow to 4.
			if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				columns = itemCount;
				rows = 1;
				float totalWidth = columnWidth * itemCount + (itemCount + 1) * gap;
				if (totalWidth > maxWidth && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					rows = (int)Math.Ceiling((double)(totalWidth / maxWidth));
					if (rows > itemCount)
					{
						rows = itemCount;
					}
					columns = (int)Math.Floor((double)(itemCount / (float)rows));
					while (columns > 0 && columns * rows < itemCount)
					{
						rows++;
					}
				}
			}
			else
			{
				// Vertical layouts use one row per entry, with columns left as passed in. For
				// VerticalColumnSpan with 10 entries of height 20 and maxHeight 70, columns = 3
				// and rows = 3; since 9 < 10 columns becomes 4, and rows is then rounded up from
				// 2.5 to 3.
				rows = (int)(totalHeight / rowHeight);
				if (totalHeight > maxHeight && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					columns = (int)Math.Ceiling((double)(totalHeight / maxHeight));
					rows = (int)(totalHeight / columns / rowHeight);
					while (rows > 0 && columns * rows < totalHeight / rowHeight)
					{
						columns++;
					}
					rows = (int)Math.Ceiling((double)(totalHeight / columns / rowHeight));
				}
			}
		}

		/// <summary>
		/// Accumulates, across all scale items through its ref arguments, the title, units and
		/// label extents and the tallest item height. Most values are only raised, but
		/// firstLabelWidth, lastLabelWidth and the min-label labelHeight are overwritten from this
		/// item's palette.
		/// </summary>
		private void MeasureScaleItem(LegendBoxBase legendBox, int gap, SharedFont titleFont, SharedFont unitsFont, SharedFont labelFont, int borderSize, ILegendBoxItem item, LightningChart.dgjsu measureText, ref float titleWidth, ref float titleHeight, ref float unitsWidth, ref float unitsHeight, ref float firstLabelWidth, ref float labelHeight, ref float lastLabelWidth, ref float itemWidth, ref float itemHeight)
		{
			LegendBoxSurfaces surfaces = legendBox.GetLegendBoxIntensityScales();
			BorderedFilledTitle title = item.Title;
			string unitsText = item.UnitsText;
			legendBox.m_Chart.lmtgt.Invoke(title.m_strTitleText, titleFont);
			RectangleRD titleRect = measureText.Invoke(title.m_strTitleText, titleFont);
			// With the title on top, the measured width and height are used as they are; in any
			// other title position the measured height is treated as the width and the width as
			// the height.
			if (surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
			{
				if (titleWidth < titleRect.Width)
				{
					titleWidth = (int)titleRect.Width;
				}
				if (titleHeight < titleRect.Height)
				{
					titleHeight = (int)titleRect.Height;
				}
			}
			else
			{
				if (titleWidth < titleRect.Height)
				{
					titleWidth = (int)titleRect.Height;
				}
				if (titleHeight < titleRect.Width)
				{
					titleHeight = (int)titleRect.Width;
				}
			}

			if (!string.IsNullOrEmpty(unitsText))
			{
				RectangleRD unitsRect = measureText.Invoke(unitsText, unitsFont);
				if (unitsHeight < unitsRect.Height)
				{
					unitsHeight = (int)unitsRect.Height;
				}
				if (unitsWidth < unitsRect.Width)
				{
					unitsWidth = (int)unitsRect.Width;
				}
			}

			bool isPaletted = item.IsPaletted;
			ValueRangePalette palette = item.Palette;
			if (palette != null & isPaletted)
			{
				int stepCount = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
				// The sorted step lists are rebuilt when they are missing or their counts differ
				// from m_listSteps, because they are indexed below.
				if (palette.m_listSortedScaledPaletteSteps == null || palette.m_listSortedScaledPaletteSteps.Count != stepCount || palette.m_listSortedPaletteStepsForLegendBox == null || palette.m_listSortedPaletteStepsForLegendBox.Count != stepCount)
				{
					palette.UpdateStepsActual();
				}
				if (HasPaletteLabels(palette))
				{
					RectangleRD labelRect = RectangleRD.Empty;
					// Index -1 selects the min-value label.
					string labelText = GetPaletteLabelText(item, palette, -1);
					if (!string.IsNullOrEmpty(labelText))
					{
						labelRect = measureText.Invoke(labelText, labelFont);
					}
					if (palette.m_bShowMinValueLegendLabel)
					{
						firstLabelWidth = (int)labelRect.Width;
						labelHeight = (int)labelRect.Height;
					}
					for (int i = 0; i < palette.m_listSortedPaletteStepsForLegendBox.Count; i++)
					{
						if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
						{
							labelText = GetPaletteLabelText(item, palette, i);
							labelRect = measureText.Invoke(labelText, labelFont);
							if (labelHeight < labelRect.Height)
							{
								labelHeight = labelRect.Height;
							}
							// The first step sets the first label width only when no min-value
							// label is shown; the last step always sets the last label width.
							if (i == 0 && !palette.m_bShowMinValueLegendLabel)
							{
								firstLabelWidth = labelRect.Width;
							}
							if (i == palette.m_listSortedPaletteStepsForLegendBox.Count - 1)
							{
								lastLabelWidth = labelRect.Width;
							}
						}
					}
				}
			}

			// Carries the title extents accumulated so far, including those of earlier items.
			RectangleRD titleBounds = new RectangleRD(0f, 0f, titleWidth, titleHeight);
			MeasureScaleItemWidth(legendBox, gap, measureText, ref itemWidth, item, ref titleBounds);

			float height = 0f;
			float dpiFactor = legendBox.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1f;
			// Horizontal height is scale thickness + border + gap + taller of labels and units,
			// with the title and a gap above it when the title is on top. For example, 20 + 2 + 4
			// + 12 = 38, which becomes 14 + 4 + 38 = 56 with a 14-high title on top.
			if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				float textHeight = Math.Max(labelHeight, unitsHeight);
				float scaleAreaHeight = surfaces.Dim2Size_to_pixelSize(dpiFactor) + borderSize + gap + textHeight;
				if (surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					height = titleHeight + gap + scaleAreaHeight;
				}
				else
				{
					height = Math.Max(scaleAreaHeight, titleHeight);
				}
			}
			else
			{
				// Vertical height is the scale length plus a margin at each end, big enough for
				// half a centred end label or the border.
				bool hasLabels = HasPaletteLabels(palette);
				if (surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					float margin = Math.Max(hasLabels ? labelHeight / 2f : 0f, surfaces.GetScaleBorderWidth(dpiFactor));
					height = titleHeight + gap + margin + surfaces.Dim1Size_to_pixelSize(dpiFactor) + margin;
				}
				else
				{
					float margin = Math.Max(borderSize, hasLabels ? labelHeight : 0f);
					height = Math.Max(surfaces.Dim1Size_to_pixelSize(dpiFactor) + margin / 2f, titleHeight) + margin / 2f;
				}
				height += unitsHeight;
			}

			// An item is never shorter than its checkbox.
			if (legendBox.m_bShowCheckboxes)
			{
				int checkboxSize = legendBox.nvjij;
				if (height < checkboxSize)
				{
					height = checkboxSize;
				}
			}

			itemHeight = Math.Max(itemHeight, height);
		}

		/// <summary>
		/// Computes the title, scale and label offsets inside one scale item, for the same layout
		/// and title position that MeasureScaleItem used. All three start at (0, gap / 2 - 1),
		/// which is (0, 1) for gap 4.
		/// </summary>
		internal void CalculateScalePositions(LegendBoxBase legendBox, float titleWidth, float titleHeight, float unitsWidth, float unitsHeight, float firstLabelWidth, float labelHeight, float lastLabelWidth, float itemWidth, float itemHeight, bool hasLabels, int gap, int borderSize, ref PointInt titlePosition, ref PointInt scalePosition, ref PointInt labelsPosition)
		{
			LegendBoxLayout layout = legendBox.m_layout;
			LegendBoxSurfaces surfaces = legendBox.GetLegendBoxIntensityScales();
			float halfLabelHeight = labelHeight / 2f;
			int scaleHeight = 0;
			int scaleWidth = 0;
			int checkboxSize = legendBox.nvjij;
			int halfBorder = borderSize / 2;
			bool indent = legendBox.LegendBoxCategorizationIsShown();

			titlePosition = new PointInt(0, gap / 2 - 1);
			scalePosition = new PointInt(0, gap / 2 - 1);
			labelsPosition = new PointInt(0, gap / 2 - 1);

			// A top title moves past the checkbox and rises to Y = -2.
			if (surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top && legendBox.m_bShowCheckboxes)
			{
				titlePosition.X += checkboxSize + gap;
				titlePosition.Y = -2;
			}

			float dpiFactor = legendBox.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1f;
			if (layout == LegendBoxLayout.Horizontal || layout == LegendBoxLayout.HorizontalRowSpan)
			{
				scaleHeight = surfaces.Dim2Size_to_pixelSize(dpiFactor);
				scaleWidth = surfaces.Dim1Size_to_pixelSize(dpiFactor);
				if (surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					// The scale moves right by half the first label, or half the border if larger,
					// so the centred first label fits; with the title on top it also sits below
					// the title and a gap.
					scalePosition.X = (int)(titlePosition.X + Math.Max(firstLabelWidth / 2f, halfBorder));
					scalePosition.Y += (int)(titleHeight + gap);
				}
				else
				{
					if (legendBox.m_bShowCheckboxes)
					{
						titlePosition.X += checkboxSize + gap;
						scalePosition.X += checkboxSize + gap;
					}
					// With a side title, the title drops by the full item height and the scale
					// starts after the title width, a gap, the first-label overhang and another
					// gap.
					titlePosition.Y += (int)itemHeight;
					scalePosition.X += (int)(titleWidth + gap + Math.Max(firstLabelWidth / 2f, halfBorder) + gap);
				}
				scalePosition.Y += halfBorder;
				// Labels start past the scale's end and last-label overhang, and sit one gap below
				// the scale and its border.
				labelsPosition.X = (int)(scalePosition.X + scaleWidth + gap + Math.Max(halfBorder, lastLabelWidth / 2f));
				labelsPosition.Y = scalePosition.Y + scaleHeight + halfBorder + gap;
			}
			else
			{
				scaleHeight = surfaces.Dim1Size_to_pixelSize(dpiFactor);
				scaleWidth = surfaces.Dim2Size_to_pixelSize(dpiFactor);
				// Room above and below the scale for half a label, or half the border when that is
				// larger.
				int labelMargin = (int)Math.Max(halfBorder, hasLabels ? halfLabelHeight : 0f);
				if (surfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					scalePosition.X = titlePosition.X + halfBorder;
					scalePosition.Y = (int)(titlePosition.Y + titleHeight + labelMargin + gap);
				}
				else
				{
					if (legendBox.m_bShowCheckboxes)
					{
						titlePosition.X += checkboxSize + gap;
					}
					scalePosition.X = (int)(titlePosition.X + titleWidth + gap * 2);
					// With a side title, the title's baseline and the scale's bottom edge meet at
					// the larger of the scale's full height and the title height; the scale's Y is
					// then worked back up from there.
					int titleBottom = (int)Math.Max((float)(labelMargin + scaleHeight + halfBorder), titleHeight);
					titlePosition.Y = titleBottom;
					scalePosition.Y = titlePosition.Y - halfBorder - scaleHeight;
					scalePosition.X += halfBorder;
				}
				labelsPosition.X = scalePosition.X + scaleWidth + halfBorder + gap;
				labelsPosition.Y = scalePosition.Y + scaleHeight + labelMargin;
			}

			// When categories are shown, items are indented by two gaps.
			if (indent)
			{
				titlePosition.X += gap * 2;
				labelsPosition.X += gap * 2;
				scalePosition.X += gap * 2;
			}
		}

		/// <summary>
		/// Places a docked box in chart coordinates and writes the result to natnk.MarginLeft and cyjle.
		/// width and height are the chart's drawing area, and the box size must already be in
		/// natnk.
		/// </summary>
		private void CalculatePosition(LegendBoxBase legendBox, int width, int height, int margin)
		{
			LegendBoxPosition position = legendBox.m_position;
			ViewBase view = legendBox.m_Parent as ViewBase;
			float dpiFactor = legendBox.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1f;
			// The user offset is divided by the DPI factor. For example, offset 30 with factor 1.5
			// becomes 20.
			int offsetX = MathRoutines.RoundToInt(legendBox.m_offset.m_iX / dpiFactor);
			int offsetY = MathRoutines.RoundToInt(legendBox.m_offset.m_iY / dpiFactor);
			Shadow shadow = legendBox.m_shadow;
			int boxWidth = legendBox.natnk.MarginRight;
			int boxHeight = legendBox.natnk.MarginBottom;
			bool shadowVisible = shadow.m_bVisible;
			int x = 0;
			int y = 0;
			int titleOffset = 0;

			LightningChart chart = legendBox.m_Chart;
			// With auto-sized margins, a box on the upper side moves below a visible chart title
			// whose align value is 0 to 4, and a box on the bottom side moves above one aligned 7
			// to 11. The height comes from natzw when positive, otherwise from m_rectDraw.
			if (chart != null && chart.m_title != null && chart.m_title.m_bVisible && view.m_bAutoSizeMargins)
			{
				ChartTitle title = chart.m_title;
				if (legendBox.IsPositionUpperSideOfView() && 0 <= (int)title.m_enumAlign && (int)title.m_enumAlign <= 4)
				{
					if (0f < title.natzw.Height)
					{
						titleOffset = (int)title.natzw.Height;
					}
					else if (0f < title.m_rectDraw.Height)
					{
						titleOffset = (int)title.m_rectDraw.Height;
					}
				}
				else if (legendBox.IsPositionBottomSideOfView() && 7 <= (int)title.m_enumAlign && (int)title.m_enumAlign <= 11)
				{
					if (0f < title.natzw.Height)
					{
						titleOffset = (int)title.natzw.Height;
					}
					else if (0f < title.m_rectDraw.Height)
					{
						titleOffset = (int)title.m_rectDraw.Height;
					}
				}
			}

			// On each docked edge, a shadow offset that points toward that edge moves the box
			// inward by the offset, keeping the shadow within the area. For example, TopRight with
			// shadow X 5 moves 5 to the left.
			switch (position)
			{
				case LegendBoxPosition.Manual:
					x = 0;
					y = 0;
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
				case LegendBoxPosition.TopLeft:
					x = 0;
					y = titleOffset;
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
					// The box is centred horizontally; only a positive shadow X shifts it, to the
					// left.
					x = width / 2 - boxWidth / 2;
					y = titleOffset;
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
					x = width - boxWidth;
					y = titleOffset;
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
					x = 0;
					y = height - boxHeight - titleOffset;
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
					x = width / 2 - boxWidth / 2;
					y = height - boxHeight - titleOffset;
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
					x = width - boxWidth;
					y = height - boxHeight - titleOffset;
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
					x = 0;
					y = height / 2 - boxHeight / 2;
					if (shadowVisible && shadow.m_offset.m_iX < 0)
					{
						x -= shadow.m_offset.m_iX;
					}
					break;
				case LegendBoxPosition.RightCenter:
					x = width - boxWidth;
					y = height / 2 - boxHeight / 2;
					if (shadowVisible && 0 < shadow.m_offset.m_iX)
					{
						x -= shadow.m_offset.m_iX;
					}
					break;
				// Graph-edge positions are placed here only for non-XY views; an XY view keeps the
				// base (0, 0), so only the user offset applies.
				case LegendBoxPosition.GraphTopLeft:
					if (!(view is ViewXY))
					{
						x = view.m_iMarginLeft + margin;
						y = view.m_iMarginTop + margin;
					}
					break;
				case LegendBoxPosition.GraphTopCenter:
					if (!(view is ViewXY))
					{
						// The box is centred between the view's left and right margins. For
						// example, width 800 with margins 60 and 40 gives 60 + 350 minus half the
						// box width.
						x = view.m_iMarginLeft + (width - view.m_iMarginLeft - view.m_iMarginRight) / 2 - boxWidth / 2;
						y = view.m_iMarginTop + margin;
					}
					break;
				case LegendBoxPosition.GraphTopRight:
					if (!(view is ViewXY))
					{
						x = width - view.m_iMarginRight - boxWidth - margin;
						y = view.m_iMarginTop + margin;
					}
					break;
				case LegendBoxPosition.GraphLeftMarginCenter:
					if (!(view is ViewXY))
					{
						x = view.m_iMarginLeft + margin;
						y = view.m_iMarginTop + (height - view.m_iMarginTop - view.m_iMarginBottom) / 2 - boxHeight / 2;
					}
					break;
				case LegendBoxPosition.GraphRightMarginCenter:
					if (!(view is ViewXY))
					{
						x = width - view.m_iMarginRight - boxWidth - margin;
						y = view.m_iMarginTop + (height - view.m_iMarginTop - view.m_iMarginBottom) / 2 - boxHeight / 2;
					}
					break;
				case LegendBoxPosition.GraphBottomLeft:
					if (!(view is ViewXY))
					{
						x = view.m_iMarginLeft + margin;
						y = height - view.m_iMarginBottom - boxHeight - margin;
					}
					break;
				case LegendBoxPosition.GraphBottomCenter:
					if (!(view is ViewXY))
					{
						x = view.m_iMarginLeft + (width - view.m_iMarginLeft - view.m_iMarginRight) / 2 - boxWidth / 2;
						y = height - view.m_iMarginBottom - boxHeight - margin;
					}
					break;
				case LegendBoxPosition.GraphBottomRight:
					if (!(view is ViewXY))
					{
						x = width - view.m_iMarginRight - boxWidth - margin;
						y = height - view.m_iMarginBottom - boxHeight - margin;
					}
					break;
			}

			// The user offset applies after every case, including Manual.
			x += offsetX;
			y += offsetY;
			// The box's top-left corner is stored in natnk MarginLeft and MarginTop.
			legendBox.natnk.MarginLeft = x;
			legendBox.natnk.MarginTop = y;
		}

		/// <summary>
		/// Raises itemWidth to the width one scale item needs: checkbox, title, colour scale with
		/// its border or end-label overhang, and labels or units, arranged according to layout and
		/// title position.
		/// </summary>
		private void MeasureScaleItemWidth(LegendBoxBase legendBox, int gap, LightningChart.dgjsu measureText, ref float itemWidth, ILegendBoxItem item, ref RectangleRD titleBounds)
		{
			LegendBoxSurfaces surfaces = legendBox.GetLegendBoxIntensityScales();
			ValueRangePalette palette = item.Palette;
			SharedFont labelFont = legendBox.nvjiq;
			SharedFont unitsFont = legendBox.nvjir;
			float dpiFactor = legendBox.IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1f;
			bool horizontal = legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan;
			int border = Math.Max(0, surfaces.GetScaleBorderWidth(dpiFactor));
			// The scale's length along the layout direction: Dim1 for horizontal layouts, Dim2 for
			// vertical ones.
			int scaleLength = horizontal ? surfaces.Dim1Size_to_pixelSize(dpiFactor) : surfaces.Dim2Size_to_pixelSize(dpiFactor);
			int scaleWithBorder = scaleLength + border * 2;
			float firstLabelWidth = 0f;
			float lastLabelWidth = 0f;
			float maxLabelWidth = 0f;
			float maxLabelHeight = 0f;
			bool hasLabels = MeasurePaletteLabels(measureText, item, palette, labelFont, ref firstLabelWidth, ref lastLabelWidth, ref maxLabelWidth, ref maxLabelHeight);
			RectangleRD unitsRect = measureText.Invoke(item.UnitsText, unitsFont);
			float unitsWidth = unitsRect.Width;
			float width = 0f;

			if (legendBox.m_bShowCheckboxes)
			{
				width = legendBox.nvjij + gap;
			}

			if (surfaces.m_surfaceScaleTitlePosition != SurfaceLegendBoxTitlePosition.Top)
			{
				if (horizontal)
				{
					// For a horizontal layout with a side title, the width is title + gap, then
					// the scale with overhangs, then gap + units. For example, checkbox 12 + 4,
					// title 60 + 4, labels 20 and 30, border 2, scale 100 and units 10 give 16 +
					// 64 + 125 + 14 = 219.
					width += titleBounds.Width + gap;
					if (hasLabels)
					{
						width += Math.Max(border, firstLabelWidth / 2f) + scaleLength + Math.Max(border, lastLabelWidth / 2f);
					}
					else
					{
						width += scaleWithBorder;
					}
					if (0f < unitsWidth)
					{
						width += gap + unitsWidth;
					}
				}
				else
				{
					// For a vertical layout with a side title, the width is title + two gaps +
					// bordered scale, then a gap and the wider of labels and units.
					width += titleBounds.Width + gap * 2 + scaleWithBorder;
					if (hasLabels)
					{
						width += gap + Math.Max(maxLabelWidth, unitsWidth);
					}
					else if (0f < unitsWidth)
					{
						width += gap + unitsWidth;
					}
				}
			}
			else
			{
				float scaleAreaWidth = 0f;
				if (horizontal)
				{
					if (hasLabels)
					{
						scaleAreaWidth = Math.Max(firstLabelWidth / 2f, border) + scaleLength + Math.Max(lastLabelWidth / 2f, border) + gap + unitsWidth;
					}
					else
					{
						scaleAreaWidth = scaleWithBorder + (0f < unitsWidth ? gap + unitsWidth : 0f);
					}
				}
				else
				{
					scaleAreaWidth = scaleWithBorder + gap * 2;
					if (hasLabels)
					{
						scaleAreaWidth += Math.Max(maxLabelWidth, unitsWidth);
					}
					else
					{
						scaleAreaWidth += unitsWidth;
					}
				}
				// With the title on top, the wider of the title and the scale area sets the width.
				width += Math.Max(scaleAreaWidth, titleBounds.Width);
			}

			if (itemWidth < width)
			{
				itemWidth = width;
			}
		}

		/// <summary>
		/// Measures the first, last and widest label widths and the tallest label height, and
		/// returns HasPaletteLabels whether or not any step was measured. firstLabelWidth changes
		/// only when the min-value label is shown.
		/// </summary>
		private bool MeasurePaletteLabels(LightningChart.dgjsu measureText, ILegendBoxItem item, ValueRangePalette palette, SharedFont labelFont, ref float firstLabelWidth, ref float lastLabelWidth, ref float maxLabelWidth, ref float maxLabelHeight)
		{
			bool hasLabels = HasPaletteLabels(palette);
			if (hasLabels && palette != null && 0 < palette.m_listSortedPaletteStepsForLegendBox.Count)
			{
				int stepCount = palette.m_listSortedPaletteStepsForLegendBox.Count;
				if (palette.m_bShowMinValueLegendLabel)
				{
					firstLabelWidth = measureText.Invoke(GetPaletteLabelText(item, palette, -1), labelFont).Width;
				}
				if (palette.m_listSortedPaletteStepsForLegendBox[stepCount - 1].m_bShowLegendLabel)
				{
					lastLabelWidth = measureText.Invoke(GetPaletteLabelText(item, palette, stepCount - 1), labelFont).Width;
				}
				if (maxLabelWidth < firstLabelWidth)
				{
					maxLabelWidth = firstLabelWidth;
				}
				if (maxLabelWidth < lastLabelWidth)
				{
					maxLabelWidth = lastLabelWidth;
				}
				// The last step is measured above, so the loop stops before it.
				for (int i = 0; i < stepCount - 1; i++)
				{
					if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
					{
						RectangleRD labelRect = measureText.Invoke(GetPaletteLabelText(item, palette, i), labelFont);
						float labelWidth = labelRect.Width;
						if (maxLabelWidth < labelWidth)
						{
							maxLabelWidth = labelWidth;
						}
						if (maxLabelHeight < labelRect.Height)
						{
							maxLabelHeight = labelRect.Height;
						}
					}
				}
			}
			return hasLabels;
		}

		/// <summary>
		/// True when the palette shows its min-value label or any legend-box step shows a label;
		/// false for a null palette. It expects the sorted legend-box step list to exist.
		/// </summary>
		internal bool HasPaletteLabels(ValueRangePalette palette)
		{
			bool hasLabels = false;
			if (palette != null)
			{
				int stepCount = palette.m_listSortedPaletteStepsForLegendBox.Count;
				hasLabels = palette.m_bShowMinValueLegendLabel && 0 < stepCount;
				for (int i = 0; i < stepCount; i++)
				{
					if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
					{
						hasLabels = true;
						break;
					}
				}
				hasLabels |= palette.m_bShowMinValueLegendLabel;
			}
			return hasLabels;
		}

		/// <summary>
		/// Index -1 selects the palette's minimum value; any other index selects that step's
		/// maximum value. Text from the palette's own formatter wins. Otherwise the order is: null
		/// for a hidden min label, the step's custom text, the Y axis formatting for surface
		/// series, and finally the item's value type and format.
		/// </summary>
		internal string GetPaletteLabelText(ILegendBoxItem item, ValueRangePalette palette, int stepIndex)
		{
			string text = palette.GetFormattedStepValueText(stepIndex < 0 ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[stepIndex].m_dMaxValue);
			if (!string.IsNullOrEmpty(text))
			{
				return text;
			}

			try
			{
				if (!palette.m_bShowMinValueLegendLabel && stepIndex < 0)
				{
					return null;
				}

				if (stepIndex >= 0)
				{
					string customText = palette.m_listSortedPaletteStepsForLegendBox[stepIndex].m_sCustomLegendLabelText;
					if (customText != null)
					{
						return customText;
					}
				}

				double value = stepIndex < 0 ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[stepIndex].m_dMaxValue;
				if (item is SurfaceSeries3DBase)
				{
					AxisBase axis = (item as SurfaceSeries3DBase).m_YAxis;
					bool formatted;
					text = axis.DoFormatLabelValue(value, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, out formatted);
				}
				else
				{
					AxisValueType valueType = AxisValueType.Number;
					// The default format comes from the string table; intensity series,
					// persistence layers and round items each supply their own.
					string format = gtbbp.ljpln(2119);
					if (item is IntensitySeriesBase)
					{
						IntensitySeriesBase intensitySeries = item as IntensitySeriesBase;
						valueType = intensitySeries.m_valueType;
						format = intensitySeries.m_strLegendBoxValuesFormat;
					}
					else if (item is PersistentSeriesRenderingIntensityLayer)
					{
						PersistentSeriesRenderingIntensityLayer layer = item as PersistentSeriesRenderingIntensityLayer;
						valueType = layer.m_valueType;
						format = layer.m_strLegendBoxValuesFormat;
					}
					else if (item is RoundItemBase)
					{
						format = (item as RoundItemBase).m_strLegendBoxValuesFormat;
					}

					switch (valueType)
					{
						case AxisValueType.Number:
							text = value.ToString(format);
							break;
						case AxisValueType.Time:
						case AxisValueType.DateTime:
							// Time values are seconds. A negative value gets a prefix from the
							// string table and is formatted by its magnitude, so -90 gives the
							// prefix and then the time 00:01:30 on the first day. The format is
							// used only when it is longer than one character.
							if (value < 0d)
							{
								text = gtbbp.ljpln(2117);
								value = -value;
							}
							TimeSpan timeSpan = TimeSpan.FromSeconds(value);
							DateTime dateTime = new DateTime(timeSpan.Ticks);
							if (1 < format.Length)
							{
								text += dateTime.ToString(format);
							}
							else
							{
								text += dateTime.ToString();
							}
							break;
						case AxisValueType.MapCoordsDegrees:
						case AxisValueType.MapCoordsDegNESW:
						case AxisValueType.MapCoordsDegMinSecNESW:
						case AxisValueType.MapCoordsDegPadMinSecNESW:
							text = AxisBase.FormatValueToMapCoordinate(value, format, AxisDimension.Y, 1e-300, valueType);
							break;
					}
				}
			}
			catch (Exception)
			{
				// Any error while formatting gives a fixed fallback text from the string table.
				text = gtbbp.ljpln(2123);
			}
			return text;
		}

		/// <summary>
		/// Sets the box's top-left corner in natnk from the drag state, the stored position or
		/// CalculatePosition, and reads the size MeasureLegendBox stored. Hidden boxes are skipped.
		/// </summary>
		internal void UpdatePosition(LightningChart chart, LegendBoxBase legendBox, int margin)
		{
			if (!legendBox.m_bVisible)
			{
				return;
			}

			bool scaleByDpi = legendBox.IsChartMasterSlave();

			// The same drag and resize switching as in MeasureLegendBox, applied again here.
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

			// lmtdb and lmtda hold the chart height and width seen at the last update. On a size
			// change, a user-dragged box returns to its stored nvjia/nvjhz position scaled by DPI,
			// while other boxes are placed again; the stored size is then refreshed.
			if (chart.lmtdb != chart.Height || chart.lmtda != chart.Width)
			{
				if (legendBox.m_bDraggedByUser)
				{
					float dpiFactor = scaleByDpi ? DpiHelper.DpiXFactor : 1f;
					legendBox.natnk.MarginLeft = legendBox.nvjia;
					legendBox.natnk.MarginTop = legendBox.nvjhz;
					legendBox.natnk.MarginLeft = MathRoutines.RoundToInt(legendBox.natnk.MarginLeft / dpiFactor);
					legendBox.natnk.MarginTop = MathRoutines.RoundToInt(legendBox.natnk.MarginTop / dpiFactor);
				}
				else
				{
					CalculatePosition(legendBox, chart.lmtct, chart.lmtcs, margin);
				}
				chart.lmtdb = chart.Height;
				chart.lmtda = chart.Width;
			}
			else if (legendBox.m_bDraggedByUser)
			{
				if (legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
				{
					// During a drag, the position is the paddle start plus the mouse movement, and
					// lmtcq is incremented on each such update.
					PointInt dragPosition = new PointInt(legendBox.m_iStartItemPaddleXPos + legendBox.m_iMouseXDiffer, legendBox.m_iStartItemPaddleYPos + legendBox.m_iMouseYDiffer);
					if (legendBox.m_eInteraction == UserInteractiveObject.InteractionState.Drag)
					{
						chart.lmtcq++;
					}
					legendBox.natnk.MarginLeft = dragPosition.X;
					legendBox.natnk.MarginTop = dragPosition.Y;
				}
				else
				{
					legendBox.natnk.MarginLeft = legendBox.nvjia;
					legendBox.natnk.MarginTop = legendBox.nvjhz;
				}

				// The position is divided by the DPI factor, so 150 at factor 1.5 becomes 100.
				// Without master/slave scaling the factor is 1 and the result also becomes the
				// user offset.
				float dpiFactor = scaleByDpi ? DpiHelper.DpiXFactor : 1f;
				legendBox.natnk.MarginLeft = MathRoutines.RoundToInt(legendBox.natnk.MarginLeft / dpiFactor);
				legendBox.natnk.MarginTop = MathRoutines.RoundToInt(legendBox.natnk.MarginTop / dpiFactor);
				if (!scaleByDpi)
				{
					legendBox.m_offset.X = legendBox.natnk.MarginLeft;
					legendBox.m_offset.Y = legendBox.natnk.MarginTop;
				}
			}
			else
			{
				CalculatePosition(legendBox, chart.lmtct, chart.lmtcs, margin);
			}

			// The placement is kept in nvjia and nvjhz only when no DPI scaling applies.
			if (!scaleByDpi)
			{
				legendBox.nvjia = legendBox.natnk.MarginLeft;
				legendBox.nvjhz = legendBox.natnk.MarginTop;
			}

			// natnb and natnc hold the last known box size; when it changes, xychl is called once
			// and the new size is recorded.
			if (legendBox.natnk.MarginRight != legendBox.natnb || legendBox.natnk.MarginBottom != legendBox.natnc)
			{
				legendBox.xychl();
				legendBox.natnb = legendBox.natnk.MarginRight;
				legendBox.natnc = legendBox.natnk.MarginBottom;
			}
		}
	}
}

/*
 * Computes the size, inner layout and screen position of chart legend boxes, and the extra view
 * margins and per-segment gaps those boxes reserve. For a ViewXY, CalculateLegendBoxesLayouts
 * first sizes every box through CalculateSizeOfXYLegendBox, which measures the text and palette
 * scales and calls CalculateXYLegendBoxSize for the row and column grid. It then derives the
 * margins from those sizes, places each box with CalculateLayout, and derives the margins again.
 * The results are written into each box's rendering specs, size fields and dependency properties.
 * The static helpers for intensity palettes, position anchoring and value formatting are shared
 * with the non-ViewXY path, CalculateNonViewXYLegendBoxLocationAndSize, which sizes and places a
 * single box in one call.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using ElvaRo.RenderingDefinitions;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;

namespace ElvaRo.WPF.BindableCharting.Views
{
	/// <summary>
	/// LegendBoxLayoutCalculator does the layouting for all legend boxes in ViewXY.
	/// </summary>
	internal class LegendBoxLayoutCalculator
	{
		/// <summary>
		/// Category header texts. CalculateXYLegendBoxSize passes them to
		/// ViewBase.UpdateCategoryWidthMax when a box is categorized by series type, so the widest
		/// header can widen the box's columns.
		/// </summary>
		internal const string FreeformPointLineSeriesCategoryTitle = "Freeform lines";
		internal const string PointLineSeriesCategoryTitle = "Point lines";
		internal const string SampleDataSeriesCategoryTitle = "Sample data";
		internal const string SampleDataBlockSeriesCategoryTitle = "Sample data block";
		internal const string ConstantLineSeriesCategoryTitle = "Constant lines";
		internal const string BarSeriesCategoryTitle = "Bars";
		internal const string BandsCategoryTitle = "Bands";
		internal const string AreasCategoryTitle = "Areas";
		internal const string HighLowsCategoryTitle = "High/Low's";
		internal const string IntesityGridSeriesCategoryTitle = "Intensity grids";
		internal const string IntesityMeshSeriesCategoryTitle = "Intensity meshes";
		internal const string PolygonCategoryTitle = "Polygons";
		internal const string PersistenceIntensityCategoryTitle = "Persistence layers";
		internal const string StockCategoryTitle = "Stock";
		internal const string LineCollectionCategoryTitle = "Line Collection";
		internal const string ImageLayerCategoryTitle = "ImageLayer";


		/// <summary>
		/// View whose legend boxes are processed. It is replaced on every
		/// CalculateLegendBoxesLayouts call, and the instance methods read it. Those methods
		/// therefore need that call to have run first.
		/// </summary>
		private ViewXY.ViewXY m_viewXY;

		/// <summary>
		/// Client area size in whole pixels. It is truncated from the double width and height on
		/// each sizing and layout call, and used for span wrapping and for anchoring boxes to the
		/// right and bottom edges.
		/// </summary>
		private int m_iClientSizeW = 0;
		private int m_iClientSizeH = 0;

		#region Legend box layout calculation
		/// <summary>
		/// Base spacing unit in pixels, used for padding between checkbox, icon, title and scale
		/// and for insets from the graph margins.
		/// </summary>
		internal const int ciSpace = 4;

		/// <summary>
		/// Client size seen by the previous CalculateLayout. Starting at double.MinValue makes the
		/// first layout take the "size changed" branch. Because the value is stored per calculator
		/// and not per box, the first visible box after a resize updates it, and later boxes in the
		/// same pass take the unchanged-size branch.
		/// </summary>
		private double m_dChartPreviousHeight = double.MinValue;
		private double m_dChartPreviousWidth = double.MinValue;

		/// <summary>
		/// Total margin of ViewXY top. Affected by legend boxes. 
		/// </summary>
		internal float m_fMarginTop;
		/// <summary>
		/// Total margin of ViewXY right. Affected by legend boxes. 
		/// </summary>
		internal float m_fMarginRight;
		/// <summary>
		/// Total margin of ViewXY bottom. Affected by legend boxes. 
		/// </summary>
		internal float m_fMarginBottom;
		/// <summary>
		/// Total margin of ViewXY left. Affected by legend boxes. 
		/// </summary>
		internal float m_fMarginLeft;
		/// <summary>
		/// Total top margin of ViewXY segments. Bigger of total margin top and Y axis area top. 
		/// Affected by legend boxes. 
		/// </summary>
		internal float[] m_aGapsTop;
		/// <summary>
		/// Total bottom margin of ViewXY segments. Bigger of total margin bottom and Y axis area bottom. 
		/// Affected by legend boxes. 
		/// </summary>
		internal float[] m_aGapsBottom;
		/// <summary>
		/// Total height of x axis areas.
		/// </summary>
		internal float m_fTotalXAxisHeight;


		public LegendBoxLayoutCalculator()
		{

		}

		/// <summary>
		/// Calculates layouts for all legend boxes in ViewXY.
		/// </summary>
		public void CalculateLegendBoxesLayouts(ViewXY.ViewXY viewXY, LightningChart.delegateMeasureString measureString,
			double width, double height, int bounds, float dpiCoeff)
		{
			// Runs in a fixed order: size every box, derive margins and gaps from those sizes,
			// position every box, then derive margins again. CalculateMarginsAndGaps reads
			// m_renderingSpecs.iW and iH, which only the sizing pass writes, so the first margin
			// pass must follow the sizing loop.
			m_viewXY = viewXY;

			// check that the legend box list exists
			if (m_viewXY.m_listLegendBoxes == null)
				return;

			// Sizing loop. Null entries are skipped inside CalculateSizeOfXYLegendBox, which
			// returns false for them. The checkbox size is rescaled by dpiCoeff here, before
			// measuring, because the row height and item widths include it. For example, a base of
			// 13 at dpiCoeff 1.5 gives 19 after int truncation.
			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				if (m_viewXY.m_listLegendBoxes[i] != null)
				{
					m_viewXY.m_listLegendBoxes[i].SetSubNodeOwners(m_viewXY);
				}
				// apply element position
				if (m_viewXY.m_listLegendBoxes[i] != null)
					m_viewXY.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSize = (int)(m_viewXY.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSizeBase * dpiCoeff);
				// calculate the size of the xy legend box in pixels.
				CalculateSizeOfXYLegendBox(i, measureString, width, height, bounds, dpiCoeff);
			}
			// Margins reflect the sizes from the loop above. Placement below uses
			// m_renderingSpecs.iW and iH and the view margins, so the margins must be computed
			// before CalculateLayout runs.
			CalculateMarginsAndGaps();
			// Positions each box. Null or hidden boxes return early inside CalculateLayout.
			for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
			{
				// determine the location and size of the legend box.
				CalculateLayout(i, measureString, width, height, bounds);
			}
			// Recomputes margins and gaps once more after placement, so the stored values match
			// the state left by this pass.
			CalculateMarginsAndGaps();
		}

		/// <summary>
		/// Drops the view reference. Any later call into an instance method other than
		/// CalculateLegendBoxesLayouts would then dereference null.
		/// </summary>
		public void Dispose()
		{
			m_viewXY = null;
		}

		/// <summary>
		/// "CalculateMarginsAndGaps". Updates the extra margins reserved for legendboxes. Must be called
		/// at each paint.
		/// </summary>
		public void CalculateMarginsAndGaps()
		{
			// Clear and reset all margins and gaps. (We need to check MarginTop etc. for all boxes to 
			// be positioned, as we cannot update each box individually, in case the other box's top and this box's
			// top are on top of each other).
			if (m_viewXY.m_bAutoSpaceLegendBoxes)
			{
				// Margins and gaps are rebuilt from scratch only when the view auto-spaces legend
				// boxes. When it does not, every field keeps whatever the last auto-spacing pass
				// left.
				m_fMarginTop = 0;
				m_fMarginRight = 0;
				m_fMarginBottom = 0;
				m_fMarginLeft = 0;
				bool bGaps = false;
				// Layered is the default when the view has no axis layout. In that case the gap
				// arrays are nulled below and bGaps stays false, so graph-anchored boxes reserve
				// nothing.
				YAxesLayout layout = YAxesLayout.Layered;
				if (m_viewXY.m_axisLayout != null)
				{
					layout = m_viewXY.m_axisLayout.m_YAxesLayout;
					// One gap slot is kept per area that can hold a graph-anchored box: one per
					// segment in Segmented, a single slot in Layered, one per Y axis in Stacked. A
					// Segmented or Stacked layout with an empty list keeps the previous arrays and
					// leaves bGaps false.
					if (layout == YAxesLayout.Segmented && m_viewXY.m_axisLayout.m_listYAxisSegments != null && 0 < m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
					{
						this.m_aGapsTop = new float[m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
						this.m_aGapsBottom = new float[m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
						bGaps = true;
					}
					else if (layout == YAxesLayout.Layered)
					{
						this.m_aGapsTop = new float[1];
						this.m_aGapsBottom = new float[1];
						bGaps = true;
					}
					else if (layout == YAxesLayout.Stacked && m_viewXY.m_listYAxes != null && 0 < m_viewXY.m_listYAxes.Count)
					{
						this.m_aGapsTop = new float[m_viewXY.m_listYAxes.Count];
						this.m_aGapsBottom = new float[m_viewXY.m_listYAxes.Count];
						bGaps = true;
					}
				}
				else
				{
					// Without an axis layout there are no gap arrays. Readers of m_aGapsTop and
					// m_aGapsBottom must allow null.
					this.m_aGapsTop = null;
					this.m_aGapsBottom = null;
				}


				if (m_viewXY.m_listLegendBoxes != null)
					foreach (LegendBoxXY box in m_viewXY.m_listLegendBoxes)
					{
						if (box == null)
							continue;
						// Vertical reservations use the box height plus both borders. Side
						// reservations below use the width alone. Example: iH 40 and border 2
						// reserve 44 at the top.
						int iHeight = box.m_renderingSpecs.iH + box.m_iBorderWidth * 2;

						switch (box.m_position)
						{
							// These types of legendboxes reserve some extra space on top of the ViewXY margins.
							case LegendBoxPosition.TopLeft:
							case LegendBoxPosition.TopCenter:
							case LegendBoxPosition.TopRight:
								// Each margin keeps the largest box on that side, not the sum. Two
								// TopLeft and TopRight boxes 44 and 30 high reserve 44, because
								// they sit side by side.
								if (m_fMarginTop < iHeight) m_fMarginTop = iHeight;
								break;
							case LegendBoxPosition.BottomLeft:
							case LegendBoxPosition.BottomCenter:
							case LegendBoxPosition.BottomRight:
								if (m_fMarginBottom < iHeight) m_fMarginBottom = iHeight;
								break;
							case LegendBoxPosition.LeftCenter:
								if (m_fMarginLeft < box.m_renderingSpecs.iW) m_fMarginLeft = box.m_renderingSpecs.iW;
								break;
							case LegendBoxPosition.GraphLeftMarginCenter:
								// Graph-margin-centred boxes widen the side margin only when a gap
								// array was created. They share the same maximum with LeftCenter
								// and RightCenter boxes.
								if (bGaps && m_fMarginLeft < box.m_renderingSpecs.iW) m_fMarginLeft = box.m_renderingSpecs.iW;
								break;
							case LegendBoxPosition.RightCenter:
								if (m_fMarginRight < box.m_renderingSpecs.iW) m_fMarginRight = box.m_renderingSpecs.iW;
								break;
							case LegendBoxPosition.GraphRightMarginCenter:
								if (bGaps && m_fMarginRight < box.m_renderingSpecs.iW) m_fMarginRight = box.m_renderingSpecs.iW;
								break;
							// These reserve some extra space inside of the plotting area of one viewxy segment.
							case LegendBoxPosition.GraphTopLeft:
							case LegendBoxPosition.GraphTopCenter:
							case LegendBoxPosition.GraphTopRight:
								if (bGaps)
								{
									// Graph-top and graph-bottom boxes reserve space inside one
									// plotting area. GetSegmentIndex picks the slot, so boxes in
									// different segments do not enlarge each other's gaps.
									int index = GetSegmentIndex(layout, box);
									if (this.m_aGapsTop[index] < iHeight) this.m_aGapsTop[index] = iHeight;
								}
								break;
							case LegendBoxPosition.GraphBottomLeft:
							case LegendBoxPosition.GraphBottomCenter:
							case LegendBoxPosition.GraphBottomRight:
								if (bGaps)
								{
									int index = GetSegmentIndex(layout, box);
									if (this.m_aGapsBottom[index] < iHeight) this.m_aGapsBottom[index] = iHeight;
								}
								break;
						}
					}
			}
		}

		private int GetSegmentIndex(YAxesLayout yAxesLayout, LegendBoxXY legendBox)
		{
			// Maps a box to its gap slot. Layered always returns 0. Stacked and Segmented return
			// the box's own segment index when it is inside the Y axis list or the segment list,
			// and 0 otherwise, so an out-of-range index reserves space in the first slot.
			if (yAxesLayout == YAxesLayout.Layered)
			{
				return 0;
			}
			else if (yAxesLayout == YAxesLayout.Stacked)
			{
				// In the Stacked layout the index is checked against the Y axis count, matching
				// the Stacked gap arrays, which are sized by m_listYAxes.Count.
				if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_viewXY.m_listYAxes.Count)
					return legendBox.m_iSegmentIndex;
			}
			else if (yAxesLayout == YAxesLayout.Segmented)
			{
				// In the Segmented layout, an index outside the segment list falls back to 0.
				if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
					return legendBox.m_iSegmentIndex;
			}

			return 0;
		}

		/// <summary>
		/// Calculates the whole height and width and rendering specs of the XYLegendBox and stores them to the legend box.
		/// </summary>
		private bool CalculateSizeOfXYLegendBox(int index, LightningChart.delegateMeasureString measureString,
			double width, double height, int bounds, float dpiCoeff)
		{
			// Builds fresh rendering specs for the box and, when it is visible, computes its row
			// height, the grid from CalculateXYLegendBoxSize and the intensity-scale offsets. It
			// then writes the final width and height into the box, its dependency properties and
			// its specs. It returns false for a null or hidden box and true otherwise.
			m_iClientSizeW = (int)width;
			m_iClientSizeH = (int)height;
			LegendBoxXY xyBox = m_viewXY.m_listLegendBoxes[index];
			if (xyBox == null)
				return false;

			// Maximum title text height of the series shown in legend boxes.
			int itemTextHeight = 0;
			// The item text height is the tallest title among all 2D series shown in any legend
			// box, not only this one. Boxes sharing a font therefore get equal row heights.
			IList<SeriesBaseXY> listAll2DSeries = m_viewXY.GetAll2DSeries();
			ElvaRo.RenderingDefinitions.SharedFont fontSeriesTitle = xyBox.m_fontSeriesTitle;
			for (int i = 0; i < listAll2DSeries.Count; i++)
			{
				if (listAll2DSeries[i].m_bShowInLegendBox)
				{
					int textHeight = LegendBoxRenderingSpecsBase.TextHeight(fontSeriesTitle, measureString, listAll2DSeries[i].GetTitleText());
					if (itemTextHeight < textHeight)
						itemTextHeight = textHeight;
				}
			}

			// Specs are rebuilt before the visibility check, so a hidden box still has fresh
			// specs. Its iW and iH, which CalculateMarginsAndGaps reads, are not updated below.
			xyBox.m_renderingSpecs = new LegendBoxXYRenderingSpecs(xyBox, measureString, dpiCoeff, itemTextHeight);

			// Nothing more to calculate for a hidden legend box.
			if (!xyBox.m_bVisible)
				return false;
			// Accumulators filled by the intensity helpers through ref parameters. They stay 0 and
			// default when the box shows no intensity or persistence items.
			int titleBoxMinHeight = 0;
			int unitBoxMinHeight = 0;
			int valueTextMinHeight = 0;
			float seriesLBWidth = 0;
			int seriesLBHeight = 0;
			int titleRowMaxCount = 0;
			PointInt pointTitleStartOffset = default(PointInt);
			PointInt pointScaleBoxStartOffset = default(PointInt);
			PointInt pointUnitTextStartOffset = default(PointInt);
			ElvaRo.RenderingDefinitions.SharedFont fontCategory = xyBox.m_fontCategory;
			ElvaRo.RenderingDefinitions.SharedFont fontUnitsText = xyBox.m_fontUnitsText;
			ElvaRo.RenderingDefinitions.SharedFont fontValueText = xyBox.m_fontValueText;
			int rowH = LegendBoxRenderingSpecsBase.TextHeight(fontCategory, measureString);
			// Uncategorized rows are the item text plus ciSpace above and below: text 14 gives 22.
			// With categorization the row becomes the larger of the item text and the category
			// font height, for example max(14, 16) = 16, without the padding.
			int rowItemHeight = itemTextHeight + ciSpace * 2;
			if (xyBox.m_enumCategorization != LegendBoxCategorization.None)
			{
				// Category title height must be included in row height.
				rowItemHeight = Math.Max(itemTextHeight, rowH);
			}
			// With checkboxes the row must also fit the box plus one spacing unit. A 19-pixel box
			// raises a 16-pixel row to 23.
			if (xyBox.m_bShowCheckboxes)
			{
				// Check box size must be included.
				rowItemHeight = Math.Max(rowItemHeight, xyBox.m_iLegendBoxCheckBoxSize + ciSpace);
			}
			#region Add the subelements:

			// ********************************************************************************
			// (2) Determine location of scale, number of rows and columns      
			// ********************************************************************************

			int iColumnWidthMax = 1;
			// The grid defaults to a single 1-pixel cell. CalculateXYLegendBoxSize raises the
			// values by ref from these starting points.
			int iColumnCount = 1;
			int iRowCount = 1;

			// The persistent-layer list is created on demand, because the code below enumerates
			// and copies it without null checks.
			if (m_viewXY.m_listPersistentRenderingLayers == null)
			{
				m_viewXY.m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
			}

			// Combines the intensity series the view returns for this box with every persistent
			// rendering layer of the view. The layers are not filtered by legend box index.
			List<IntensitySeriesBase> listIntensityAndPersistentSeries = new List<IntensitySeriesBase>(m_viewXY.GetAllIntensitySeries(index));
			// Intensity series types: IntensityGridSeries, IntensityMeshSeries
			List<object> listCombined = new List<object>(listIntensityAndPersistentSeries.Count + m_viewXY.m_listPersistentRenderingLayers.Count);
			listCombined.AddRange(listIntensityAndPersistentSeries);
			listCombined.AddRange(m_viewXY.m_listPersistentRenderingLayers.ToArray());
			int persistenceIntensityCount = 0;
			// The palette scale is laid out only when the box has a visible intensity scale and at
			// least one combined item. Otherwise only title row counts are gathered.
			bool hasIntensity = xyBox.m_legendBoxIntensityScale != null && xyBox.m_legendBoxIntensityScale.m_bVisible && 0 < listCombined.Count;
			// Becomes false once any non-intensity series for this box is shown in a legend. The
			// width helper adds the icon width only in that case.
			bool hasOnlyIntensitySeries = true;
			IList<SeriesBaseXY> allSeries = m_viewXY.GetAll2DSeries(index);
			foreach (SeriesBaseXY series in allSeries)
			{
				if (!(series is IntensitySeriesBase))
				{
					if (series.m_bShowInLegendBox)
					{
						hasOnlyIntensitySeries = false;
						break;
					}
				}
			}

			// Gathers, over every shown intensity series and text-showing intensity layer, the
			// largest title, unit and palette-label extents. These then fix where the title, scale
			// and unit text start inside each item.
			if (0 < listCombined.Count)
			{
				int titleBoxMinWidth = 0;
				int unitBoxMinWidth = 0;
				int valueTextMinWidth = 0;
				int valueTextLeftWidth = 0;
				int valueTextRightWidth = 0;
				int valueMinTextHeight = 0;
				int valueMaxTextHeight = 0;
				// Both borders of the scale box, added to the scale extent in the size and offset
				// helpers.
				int iSurfaceScaleBorderWidth_2 = xyBox.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;
				bool visibleLabelsFound = false;
				foreach (object item in listCombined)
				{
					ValueRangePalette palette = null;
					BorderedFilledTitle title = null;
					string unitText = "";
					// Only intensity series and intensity-type persistent layers contribute. Other
					// persistent layer types are skipped by the final else.
					if (item is IntensitySeriesBase)
					{
						IntensitySeriesBase iSeries = item as IntensitySeriesBase;
						if (!iSeries.m_bShowInLegendBox)
							continue;
						palette = iSeries.m_palette;
						title = iSeries.m_title;
						unitText = iSeries.m_strUnitsText;
					}
					else if (item is PersistentSeriesRenderingIntensityLayer)
					{
						// The count is raised before the show-text check, so it counts every
						// intensity layer, shown or not. A non-zero count adds a category header
						// row in vertical series-type layouts.
						persistenceIntensityCount++;
						PersistentSeriesRenderingIntensityLayer pIntLayer = item as PersistentSeriesRenderingIntensityLayer;
						if (!pIntLayer.m_bShowTextInLegendBox)
							continue;
						palette = pIntLayer.m_palette;
						title = pIntLayer.m_titleItem.m_borderedFilledTitle;
						unitText = pIntLayer.m_strUnitsText;
					}
					else
					{
						continue;
					}

					// Accumulates the maxima and the item size, and records whether any palette
					// has visible labels. The offset calculation uses that to reserve space for
					// left and right scale texts.
					if (hasIntensity)
					{
						CalculateLegendBoxItemSizesForIntensityAndPersistence(xyBox, xyBox.m_legendBoxIntensityScale,
							hasOnlyIntensitySeries, xyBox.m_layout, ciSpace, fontSeriesTitle, fontUnitsText, fontValueText,
							iSurfaceScaleBorderWidth_2, item, palette, title, unitText,
							measureString,
							ref titleBoxMinWidth, ref titleBoxMinHeight, ref unitBoxMinWidth, ref unitBoxMinHeight, ref valueTextMinWidth, ref valueTextMinHeight, ref valueTextLeftWidth, ref valueTextRightWidth, ref valueMinTextHeight, ref valueMaxTextHeight, ref seriesLBWidth, ref seriesLBHeight, ref titleRowMaxCount);
						visibleLabelsFound |= VisibleLabelsOnPalette(palette);
					}
					else
					{
						// Without a visible scale, only the number of title lines matters. A title
						// containing one '\n' counts as 2 rows.
						string[] titleRows = title.m_strTitleText.Split('\n');
						if (titleRowMaxCount < titleRows.Length)
							titleRowMaxCount = titleRows.Length;
					}
				}

				// The offsets are computed once, from the maxima over all items, so every
				// intensity item in the box uses the same title, scale and unit anchors.
				if (hasIntensity)
				{
					CalculateLegendBoxOffsetForTitleScaleAndLabels(xyBox, xyBox.m_legendBoxIntensityScale,
					titleBoxMinWidth, titleBoxMinHeight, unitBoxMinWidth, unitBoxMinHeight, valueTextMinWidth, valueTextMinHeight, valueTextLeftWidth, valueTextRightWidth, valueMinTextHeight, valueMaxTextHeight, (int)seriesLBWidth, seriesLBHeight, visibleLabelsFound,
					fontUnitsText, iSurfaceScaleBorderWidth_2, measureString,
					ref pointTitleStartOffset, ref pointScaleBoxStartOffset, ref pointUnitTextStartOffset);
				}
				else
				{
					// Without a scale, the title only moves right past the checkbox and is centred
					// vertically in the row. Example: checkbox 13, row 22, text 14 gives (21, 4).
					if (xyBox.m_bShowCheckboxes)
					{
						pointTitleStartOffset = new PointInt(xyBox.m_iLegendBoxCheckBoxSize + ciSpace * 2, rowItemHeight / 2 - itemTextHeight / 2);
					}
				}
			}

			// Rows are at least 5 plus twice the caller's bounds, and at least as tall as an
			// intensity item. Bounds 5 gives a 15-pixel floor. An item 76 pixels high makes every
			// row 76.
			rowItemHeight = Math.Max(rowItemHeight, 5 + bounds * 2);
			rowItemHeight = Math.Max(rowItemHeight, seriesLBHeight);

			// Returns the column count, row count and widest column through ref. The grid depends
			// on layout, categorization and the client size used for span wrapping.
			CalculateXYLegendBoxSize(xyBox, m_viewXY, m_iClientSizeW, m_iClientSizeH, allSeries, measureString, (int)seriesLBWidth,
				fontSeriesTitle, fontCategory, rowItemHeight, listCombined, persistenceIntensityCount,
				index, ref iColumnCount, ref iRowCount, ref iColumnWidthMax);

			#endregion
			// ********************************************************************************
			// (4) Add the remaining common legend box properties ...
			// ********************************************************************************

			bounds = xyBox.m_iBorderWidth + 5;

			// Determine the new position of the legendbox if it had been dragged by the user
			if (xyBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				// A drag switches the box to manual positioning. CalculateLayout then places it
				// from the drag offsets and not from an anchor.
				xyBox.SetPosition(LegendBoxPosition.Manual);
			}
			else if (xyBox.m_bAllowMouseResize && xyBox.m_interactionState == UserInteractiveObject.InteractionState.Resize && xyBox.m_bAutoSize)
			{
				// The first mouse resize of an auto-sized box freezes it at a fixed size, creates
				// its scroll bars, and turns the spanning layouts into their plain forms, so the
				// content no longer rewraps to the window.
				xyBox.m_bAutoSize = false;
				xyBox.CreateScrollBars();
				if (xyBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					xyBox.m_layout = LegendBoxLayout.Horizontal;
				}
				else if (xyBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					xyBox.m_layout = LegendBoxLayout.Vertical;
				}
				// The skip flag is raised only around the SetCurrentValue write and lowered right
				// after it. The layout change is made during measurement.
				xyBox.m_bSkipDependencyPropertyChangedCallback = true;
				xyBox.SetCurrentValue(LegendBoxXY.LayoutProperty, xyBox.m_layout);
				xyBox.m_bSkipDependencyPropertyChangedCallback = false;
			}

			int iHeight;
			int iWidth;

			// If the legendBox size is dynamically calculated set the height and width accordingly (normal situation)
			if (xyBox.m_bAutoSize)
			{
				// Auto size is the grid plus an inner padding, where bounds is now the border
				// width plus 5 and no longer the caller's value. Example: 3 rows of 22, 2 columns
				// of 109, border 1, bounds 6: height 78, width 230.
				iHeight = iRowCount * rowItemHeight + 2 * bounds;
				iWidth = iColumnCount * iColumnWidthMax + 2 * bounds;
				xyBox.m_bInitialHeightSet = true;
				xyBox.m_bInitialWidthSet = true;
			}
			else
			{
				// Otherwise set the predefined sizes. But only when this is called the first time
				// as other situations (dragging and resizing) change the true sizes and the legendbox specs
				// will be re-initialized after that anyway.
				int maxHeight; // Maximum total visible height of the item box
				int maxWidth;  // Maximum total visible width of the item box
				// A fixed-size box takes its content size once, on the first pass. After that the
				// stored m_iHeight and m_iWidth, for instance from a mouse resize, are kept.
				if (!xyBox.m_bInitialHeightSet)
				{
					iHeight = iRowCount * rowItemHeight + 2 * bounds;
					maxHeight = iHeight;
					xyBox.m_bInitialHeightSet = true;
				}
				else
				{
					maxHeight = xyBox.m_iHeight;
				}
				if (!xyBox.m_bInitialWidthSet)
				{
					iWidth = iColumnCount * iColumnWidthMax + 2 * bounds;
					maxWidth = iWidth;
					xyBox.m_bInitialWidthSet = true;
				}
				else
				{
					maxWidth = xyBox.m_iWidth;
				}


				// Change the visibility of the scroll bars
				int currHeight = iRowCount * rowItemHeight + 2 * bounds;
				// The content size, from the same formula as the auto size. Comparing it with the
				// visible size decides whether each scroll bar has range.
				int currWidth = iColumnCount * iColumnWidthMax + 2 * bounds;
				int height_scrollbar;
				int width_scrollbar;
				// The horizontal bar's thickness reduces the vertical viewport and the vertical
				// bar's thickness reduces the horizontal one. Each is the bar size plus both of
				// its borders.
				switch (xyBox.m_scrollBarVisibility)
				{
					case LegendBoxXY.LegendBoxScrollBarVisibility.Both:
						height_scrollbar = (int)(xyBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * xyBox.m_horizontalScrollBar.m_border.m_dWidth);
						width_scrollbar = (int)(xyBox.m_verticalScrollBar.m_size.m_dWidth + 2 * xyBox.m_verticalScrollBar.m_border.m_dWidth);
						break;
					case LegendBoxXY.LegendBoxScrollBarVisibility.Horizontal:
						height_scrollbar = (int)(xyBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * xyBox.m_horizontalScrollBar.m_border.m_dWidth);
						width_scrollbar = 0;
						break;
					case LegendBoxXY.LegendBoxScrollBarVisibility.Vertical:
						height_scrollbar = 0;
						width_scrollbar = (int)(xyBox.m_verticalScrollBar.m_size.m_dWidth + 2 * xyBox.m_verticalScrollBar.m_border.m_dWidth);
						break;
					case LegendBoxXY.LegendBoxScrollBarVisibility.None:
					default:
						height_scrollbar = 0;
						width_scrollbar = 0;
						break;
				}
				// Check that the scroll is needed
				if (currHeight - 2 * xyBox.m_iBorderWidth > maxHeight - (2 * xyBox.m_iBorderWidth + height_scrollbar))
				{
					// Vertical scrolling is needed when the inner content height exceeds the inner
					// visible height minus the horizontal bar. Example: content 200, border 1, box
					// 100, bar 12: 198 > 86, so Maximum becomes 197 and LargeChange becomes 86.
					xyBox.m_verticalScrollBar.m_dMaximum = (ulong)(currHeight - 2 * xyBox.m_iBorderWidth - 1);
					xyBox.m_verticalScrollBar.m_dLargeChange = (ulong)(maxHeight - (2 * xyBox.m_iBorderWidth + height_scrollbar));
				}
				else
				{
					// When everything fits, the scroll position is reset to 0 and LargeChange is
					// set to Maximum + 1, so the page covers the whole range.
					xyBox.m_verticalScrollBar.m_dValue = 0;
					xyBox.m_verticalScrollBar.m_dLargeChange = xyBox.m_verticalScrollBar.m_dMaximum + 1;
				}
				if (currWidth - 2 * xyBox.m_iBorderWidth > maxWidth - (2 * xyBox.m_iBorderWidth + width_scrollbar))
				{
					xyBox.m_horizontalScrollBar.m_dMaximum = (ulong)(currWidth - 2 * xyBox.m_iBorderWidth - 1);
					xyBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(maxWidth - (2 * xyBox.m_iBorderWidth + width_scrollbar));
				}
				else
				{
					xyBox.m_horizontalScrollBar.m_dValue = 0;
					xyBox.m_horizontalScrollBar.m_dLargeChange = xyBox.m_horizontalScrollBar.m_dMaximum + 1;
				}

				// Assign predefined sizes
				iHeight = maxHeight;
				iWidth = maxWidth;
			}

			// The final size never goes below the box type's minimum, which covers an empty box
			// whose grid produced width or height 0.
			if (iWidth < LegendBoxXY.MinWidth)
			{
				iWidth = LegendBoxXY.MinWidth;
			}
			if (iHeight < LegendBoxXY.MinHeight)
			{
				iHeight = LegendBoxXY.MinHeight;
			}

			// Update sizes
			xyBox.m_iHeight = iHeight;
			// The size is written in three places: the box fields, the Height and Width dependency
			// properties under the skip flag, and the specs used for drawing.
			xyBox.m_iWidth = iWidth;
			xyBox.m_bSkipDependencyPropertyChangedCallback = true;
			xyBox.SetCurrentValue(LegendBoxXY.HeightProperty, iHeight);
			xyBox.SetCurrentValue(LegendBoxXY.WidthProperty, iWidth);
			xyBox.m_bSkipDependencyPropertyChangedCallback = false;
			// Specs later read by CalculateLayout, CalculateMarginsAndGaps and the renderer: outer
			// size, grid, row and column size, text metrics and intensity offsets.
			xyBox.m_renderingSpecs.iW = iWidth;
			xyBox.m_renderingSpecs.iH = iHeight;
			xyBox.m_renderingSpecs.iColumnCount = iColumnCount;
			xyBox.m_renderingSpecs.iRowCount = iRowCount;
			xyBox.m_renderingSpecs.iRowH = rowItemHeight;
			xyBox.m_renderingSpecs.iColumnW = iColumnWidthMax;
			xyBox.m_renderingSpecs.iItemTextH = itemTextHeight;
			xyBox.m_renderingSpecs.iTitleRowMaxCount = titleRowMaxCount;
			xyBox.m_renderingSpecs.iTitleBoxMinHeight = titleBoxMinHeight;
			xyBox.m_renderingSpecs.pointScaleBoxStartOffset = pointScaleBoxStartOffset;
			xyBox.m_renderingSpecs.pointTitleStartOffset = pointTitleStartOffset;
			xyBox.m_renderingSpecs.pointUnitTextStartOffset = pointUnitTextStartOffset;
			return true;


		}

		/// <summary>
		/// Calculates positions and sizes.
		/// </summary>
		private void CalculateLayout(int index, LightningChart.delegateMeasureString measureString,
					double width, double height, int bounds)
		{
			// Places one sized, visible box. It chooses between the stored position, drag offsets
			// and an anchor computed from the client size. It then frees cached icon data when the
			// box size changed, converts the top-left corner into axis values, and fills the specs
			// the renderer needs.
			m_iClientSizeW = (int)width;
			m_iClientSizeH = (int)height;
			LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[index];
			if (legendBox == null)
				return;
			if (!legendBox.m_bVisible)
				return;

			// ********************************************************************************
			// (3) Set the location co-ordinates of the legendbox
			// ********************************************************************************
			IList<SeriesBaseXY> listAllSeries = m_viewXY.GetAll2DSeries(index);
			// The same lists as in sizing are rebuilt here, so the specs refer to the current
			// series and layers of this box.
			ElvaRo.RenderingDefinitions.SharedFont fontSeriesTitle = legendBox.m_fontSeriesTitle;
			ElvaRo.RenderingDefinitions.SharedFont fontCategory = legendBox.m_fontCategory;
			if (m_viewXY.m_listPersistentRenderingLayers == null)
			{
				m_viewXY.m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
			}

			List<IntensitySeriesBase> listIntensityAndPersistentSeries = new List<IntensitySeriesBase>(m_viewXY.GetAllIntensitySeries(index));
			// Intensity series types: IntensityGridSeries, IntensityMeshSeries
			List<object> listCombined = new List<object>(listIntensityAndPersistentSeries.Count + m_viewXY.m_listPersistentRenderingLayers.Count);
			listCombined.AddRange(listIntensityAndPersistentSeries);
			listCombined.AddRange(m_viewXY.m_listPersistentRenderingLayers.ToArray());

			// legendbox's position
			int positionX = 0;
			int positionY = 0;

			// On a client resize a user-dragged box keeps its last pixel position. Any other box
			// is re-anchored with CalculateLegendBoxPosition, using this view and zero offset and
			// border.
			if (this.m_dChartPreviousHeight != height ||
				this.m_dChartPreviousWidth != width)
			{
				if (legendBox.m_bDraggedByUser)
				{
					positionX = legendBox.m_iLeft;
					positionY = legendBox.m_iTop;
				}
				else
				{
					// For a ViewXY the Graph* anchors leave the position at 0,0, because
					// CalculateLegendBoxPosition computes them only for other view types.
					PointInt pts = CalculateLegendBoxPosition(legendBox.m_position, m_viewXY, 0, 0, 0, legendBox.m_shadow,
						legendBox.m_renderingSpecs.iW, legendBox.m_renderingSpecs.iH,
						 m_iClientSizeW, m_iClientSizeH);
					positionX = pts.X;
					positionY = pts.Y;
					// Top-anchored boxes are pushed down, and bottom-anchored boxes up, by the
					// chart title size, when a visible title is aligned on the same edge.
					LightningChart chart = m_viewXY.m_owner as LightningChart;
					if (chart != null)
					{
						if (chart.m_title != null && chart.m_title.m_bVisible)
						{
							// Move away from title, if in the same position.
							if (legendBox.m_position == LegendBoxPosition.TopLeft
								|| legendBox.m_position == LegendBoxPosition.TopCenter
								|| legendBox.m_position == LegendBoxPosition.TopRight)
							{
								// Should also check that alignment is top. (ChartTitle.Align.Get()).
								if ((int)ChartTitleAlignment.TopLeft <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight)
								{
									// A visible chart title at a top alignment pushes top-anchored
									// boxes down by the title size. The range check relies on the
									// declared order of the ChartTitleAlignment values, from TopLeft
									// through TopRight.
									positionY += (int)chart.m_title.m_fAxisTitleSize;
								}
							}
							else if (legendBox.m_position == LegendBoxPosition.BottomLeft
								|| legendBox.m_position == LegendBoxPosition.BottomCenter
								|| legendBox.m_position == LegendBoxPosition.BottomRight)
							{
								// Should also check that alignment is bottom.
								if ((int)ChartTitleAlignment.BottomLeft <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
								{
									// Bottom-anchored boxes are moved up by the title size when
									// the title alignment falls between BottomLeft and BottomRight in
									// the enum order.
									positionY -= (int)chart.m_title.m_fAxisTitleSize;
								}
							}
						}
					}

				}
				// Remembered so later calls with the same size go to the steady-state branch
				// below.
				this.m_dChartPreviousHeight = height;
				this.m_dChartPreviousWidth = width;
			}
			else
			{
				// Size unchanged: a dragged box follows the mouse or keeps its position. Other
				// boxes are re-anchored through their owner view each call.
				if (legendBox.m_bDraggedByUser)
				{
					if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
					{
						// During a drag the position is the drag start plus the mouse offset since
						// the button went down. Starting at (100, 50) and moving by (+30, −10)
						// gives (130, 40).
						PointInt pts = new PointInt(legendBox.m_iDragStartItemPositionX + legendBox.m_iMouseMoveOffsetFromDownX,
							legendBox.m_iDragStartItemPositionY + legendBox.m_iMouseMoveOffsetFromDownY);
						// Records where the border rectangle sits relative to the graph area: the
						// fraction of the width left of the right margin, the fraction of the
						// height above the bottom margin, and the side and inside flags.
						legendBox.m_fMouseXRatioOutsideGraph = (float)legendBox.m_borderRect.X / (float)(m_iClientSizeW - m_viewXY.m_iMarginRight);
						legendBox.m_fMouseYRatioOutsideGraph = (float)legendBox.m_borderRect.Y / (float)(m_iClientSizeH - m_viewXY.m_iMarginBottom);
						legendBox.m_bMouseXAtLeftOfGraph = legendBox.m_borderRect.X <= m_viewXY.m_iMarginLeft;
						legendBox.m_bMouseXAtRightOfGraph = m_iClientSizeW - m_viewXY.m_iMarginRight <= legendBox.m_borderRect.X;
						legendBox.m_bMouseYInsideGraph = m_viewXY.m_iMarginTop <= legendBox.m_borderRect.Y && legendBox.m_borderRect.Y <= m_iClientSizeH - m_viewXY.m_iMarginBottom;

						positionX = pts.X;
						positionY = pts.Y;
					}
					else
					{
						positionX = legendBox.m_iLeft;
						positionY = legendBox.m_iTop;
					}
					// A dragged box's position is stored as its offset, both in the field and in
					// the Offset dependency properties under the skip flag, so the placement
					// persists as a manual position.
					legendBox.m_offset.m_iX = positionX;
					legendBox.m_offset.m_iY = positionY;
					legendBox.m_bSkipDependencyPropertyChangedCallback = true;
					legendBox.Offset.SetCurrentValue(PointIntXY.XProperty, positionX);
					legendBox.Offset.SetCurrentValue(PointIntXY.YProperty, positionY);
					legendBox.m_bSkipDependencyPropertyChangedCallback = false;
				}
				else
				{
					// Same anchoring and title shift as the resize branch, but the view comes from
					// the box's owner.
					PointInt pts = CalculateLegendBoxPosition(legendBox.m_position, legendBox.m_owner as ViewBase, 0, 0, 0, legendBox.m_shadow,
						legendBox.m_renderingSpecs.iW, legendBox.m_renderingSpecs.iH,
						 m_iClientSizeW, m_iClientSizeH);
					positionX = pts.X;
					positionY = pts.Y;
					LightningChart chart = m_viewXY.m_owner as LightningChart;
					if (chart != null)
					{
						if (chart.m_title != null && chart.m_title.m_bVisible)
						{
							// Move away from title, if in the same position.
							if (legendBox.m_position == LegendBoxPosition.TopLeft
								|| legendBox.m_position == LegendBoxPosition.TopCenter
								|| legendBox.m_position == LegendBoxPosition.TopRight)
							{
								// Should also check that alignment is top. (ChartTitle.Align.Get()).
								if ((int)ChartTitleAlignment.TopLeft <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= (int)ChartTitleAlignment.TopRight)
								{
									positionY += (int)chart.m_title.m_fAxisTitleSize;
								}
							}
							else if (legendBox.m_position == LegendBoxPosition.BottomLeft
								|| legendBox.m_position == LegendBoxPosition.BottomCenter
								|| legendBox.m_position == LegendBoxPosition.BottomRight)
							{
								// Should also check that alignment is bottom.
								if ((int)ChartTitleAlignment.BottomLeft <= (int)chart.m_title.m_enumAlign && (int)chart.m_title.m_enumAlign <= (int)ChartTitleAlignment.BottomRight)
								{
									positionY -= (int)chart.m_title.m_fAxisTitleSize;
								}
							}
						}
					}
				}

			}
			// m_iLeft and m_iTop hold the final position. The resize branch reuses them for
			// dragged boxes.
			legendBox.m_iLeft = positionX;
			legendBox.m_iTop = positionY;

			// Cached icon data is freed for the whole view when this box's rendered size differs
			// from the size last seen, and the new size is remembered.
			if (legendBox.m_renderingSpecs.iW != legendBox.m_iPreviousLegendBoxWidth || legendBox.m_renderingSpecs.iH != legendBox.m_iPreviousLegendBoxHeight)
			{
				m_viewXY.FreeAllLegendBoxIconData();
				legendBox.m_iPreviousLegendBoxWidth = legendBox.m_renderingSpecs.iW;
				legendBox.m_iPreviousLegendBoxHeight = legendBox.m_renderingSpecs.iH;
			}
			// Converts the box's top-left pixel into axis values. The box's own axes are used, or
			// the first X and Y axis of the view when the box has none.
			AxisX axisX = legendBox.m_axisX;
			AxisY axisY = legendBox.m_axisY;
			if (axisX == null)
				axisX = this.m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
			if (axisY == null)
				axisY = this.m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;
			axisX.CoordToValueNonDPI(positionX, out double x1Value, false);
			axisY.CoordToValueNonDPI(positionY, out double y1Value);
			legendBox.m_pointMouseMoveValuePosition = new PointDouble2D(x1Value, y1Value);



			// Write renderingInfo
			//
			legendBox.m_renderingSpecs.iX = positionX;
			// The renderer draws the box at the final position stored in its specs.
			legendBox.m_renderingSpecs.iY = positionY;
			//
			// ********************************************************************************
			// (4) Add the common legend box properties
			// ********************************************************************************

			legendBox.m_renderingSpecs.iBounds = bounds;
			// Gives the renderer the exact series and layer lists used for sizing, together with
			// the row bounds and fonts.
			legendBox.m_renderingSpecs.listAllSeries = listAllSeries;
			legendBox.m_renderingSpecs.listIntensityAndPersistentSeries = listCombined;
			//
			// add the text font
			legendBox.m_renderingSpecs.fontCategory = fontCategory;
			legendBox.m_renderingSpecs.fontSeriesTitle = fontSeriesTitle;
		}


		/// <summary>
		/// SeriesXY's and it's subclasse's legend box calculations.
		/// </summary>
		private static void CalculateXYLegendBoxSize(LegendBoxXY legendBox, ViewXY.ViewXY viewXY, int clientSizeWidth, int clientSizeHeight,
			IList<SeriesBaseXY> listAllSeries, LightningChart.delegateMeasureString measureString, int seriesLBWidth,
			ElvaRo.RenderingDefinitions.SharedFont fontSeriesTitle, ElvaRo.RenderingDefinitions.SharedFont fontCategory, int rowH, List<object> listIntensityAndPersistentSeries, int iPersistenceIntensityCount,
			int lbIndex, ref int columnCount, ref int rowCount, ref int columnWidth)
		{
			// Calculate rowHeight as maximum height of the titles in the list (all 2D series)
			float maxTextItemWidth = int.MinValue;
			// The maxima start at int.MinValue, so with no shown items they stay negative and the
			// later Math.Max calls keep the caller's column width.
			int categoryWidth = int.MinValue;
			string seriesTitle = "";
			ElvaRo.RenderingDefinitions.SharedFont fontValueText = legendBox.m_fontValueText;


			// Any shown non-intensity series makes this false. The width helper adds icon space to
			// intensity items only when it is false.
			bool hasOnlyIntensitySeries = true;
			foreach (SeriesBaseXY item in listAllSeries)
			{
				if (!(item is IntensitySeriesBase))
				{
					if (item.m_bShowInLegendBox)
					{
						hasOnlyIntensitySeries = false;
						break;
					}
				}
			}

			// Number of grid cells in horizontal layouts: one per shown series, one per shown
			// intensity layer, one per Y axis group, plus whatever UpdateCategoryWidthMax adds for
			// category headers.
			int itemCount = 0;
			// For series-type categorization, each type list is scanned for its first shown series
			// in this box. UpdateCategoryWidthMax then runs once for that category, with its
			// title, the category's show flag and itemCount passed by reference. The break keeps
			// one call per category.
			if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
			{
				if (viewXY.m_listFreeformPointLineSeries != null)
					foreach (FreeformPointLineSeries item in viewXY.m_listFreeformPointLineSeries)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, FreeformPointLineSeriesCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowFreeformPointLineSeriesCategory, ref itemCount);
							break;
						}
					}
				foreach (PointLineSeries item in viewXY.m_listPointLineSeries)
				{
					if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
					{
						ViewBase.UpdateCategoryWidthMax(measureString, PointLineSeriesCategoryTitle,
							legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowPointLineSeriesCategory, ref itemCount);
						break;
					}
				}
				if (viewXY.m_listSampleDataSeries != null)
					foreach (SampleDataSeries item in viewXY.m_listSampleDataSeries)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, SampleDataSeriesCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowSampleDataSeriesCategory, ref itemCount);
							break;
						}
					}
				if (viewXY.m_listSampleDataBlockSeries != null)
					foreach (SampleDataBlockSeries item in viewXY.m_listSampleDataBlockSeries)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, SampleDataBlockSeriesCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowSampleDataBlockSeriesCategory, ref itemCount);
							break;
						}
					}
				foreach (ConstantLine item in viewXY.m_listConstantLineSeries)
				{
					if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
					{
						ViewBase.UpdateCategoryWidthMax(measureString, ConstantLineSeriesCategoryTitle,
							legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowConstantLinesCategory, ref itemCount);
						break;
					}
				}
				if (viewXY.m_listBarSeries != null)
					foreach (BarSeries item in viewXY.m_listBarSeries)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, BarSeriesCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowBarSeriesCategory, ref itemCount);
							break;
						}
					}
				if (viewXY.m_listBands != null)
					foreach (Band item in viewXY.m_listBands)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, BandsCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowBandsCategory, ref itemCount);
							break;
						}
					}
				foreach (AreaSeries item in viewXY.m_listAreaSeries)
				{
					if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
					{
						ViewBase.UpdateCategoryWidthMax(measureString, AreasCategoryTitle,
							legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowAreasCategory, ref itemCount);
						break;
					}
				}
				foreach (HighLowSeries item in viewXY.m_listHighLowSeries)
				{
					if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
					{
						ViewBase.UpdateCategoryWidthMax(measureString, HighLowsCategoryTitle,
							legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowHighLowsCategory, ref itemCount);
						break;
					}
				}
				if (viewXY.m_listIntensityGridSeries != null)
					foreach (IntensityGridSeries item in viewXY.m_listIntensityGridSeries)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, IntesityGridSeriesCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowIntensityGridSeriesCategory, ref itemCount);
							break;
						}
					}
				foreach (IntensityMeshSeries item in viewXY.m_listIntensityMeshSeries)
				{
					if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
					{
						ViewBase.UpdateCategoryWidthMax(measureString, IntesityMeshSeriesCategoryTitle,
							legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowIntensityMeshSeriesCategory, ref itemCount);
						break;
					}
				}
				if (viewXY.m_listPolygonSeries != null)
					foreach (PolygonSeries item in viewXY.m_listPolygonSeries)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, PolygonCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowPolygonSeriesCategory, ref itemCount);
							break;
						}
					}
				if (viewXY.m_listStockStickSeries != null)
					foreach (StockSeries item in viewXY.m_listStockStickSeries)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, StockCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowStockSeriesCategory, ref itemCount);
							break;
						}
					}
				if (viewXY.m_listLineCollections != null)
					foreach (LineCollection item in viewXY.m_listLineCollections)
					{
						if (item.m_bShowInLegendBox && item.m_iLegendBoxIndex == lbIndex)
						{
							ViewBase.UpdateCategoryWidthMax(measureString, LineCollectionCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowLineCollectionCategory, ref itemCount);
							break;
						}
					}
				// Intensity persistent layers have no legend box index, so the persistence
				// category is considered for every box once any such layer shows text.
				foreach (PersistentSeriesRenderingLayerBase item in viewXY.m_listPersistentRenderingLayers)
				{
					if (item is PersistentSeriesRenderingIntensityLayer && (item as PersistentSeriesRenderingIntensityLayer).m_bShowTextInLegendBox)
					{
						ViewBase.UpdateCategoryWidthMax(measureString, PersistenceIntensityCategoryTitle,
								legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowPersistenceLayerCategory, ref itemCount);
						break;
					}
				}
			}

			// Horizontal layouts put each item in its own column of one row. The widest item,
			// category header or intensity item sets a common column width.
			if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				foreach (SeriesBaseXY item in listAllSeries)
				{
					if (item.IsTitleShownInLegendBox(out seriesTitle) && item.m_iLegendBoxIndex == lbIndex)
					{
						itemCount++;
						RectangleRD sizeTitle = measureString(seriesTitle, fontSeriesTitle);

						if (item is IntensitySeriesBase)
						{
							IntensitySeriesBase series = item as IntensitySeriesBase;
							CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, legendBox.m_legendBoxIntensityScale, hasOnlyIntensitySeries, ciSpace, measureString,
								ref maxTextItemWidth, series, series.m_palette, series.m_strUnitsText, ref sizeTitle);
						}
						else
						{
							// A plain item is padding, optional checkbox, optional icon, title and
							// trailing spacing, each followed by ciSpace. Checkbox 13, icon 20 and
							// title 60 give 4 + 17 + 24 + 64 = 109.
							int iWidth = ciSpace;
							if (legendBox.m_bShowCheckboxes)
							{
								iWidth += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
							}
							if (legendBox.m_bShowIcons)
							{
								iWidth += legendBox.m_iLegendBoxIconWidth + ciSpace;
							}
							iWidth += (int)(sizeTitle.Width + ciSpace);

							if (maxTextItemWidth < iWidth)
								maxTextItemWidth = iWidth;
						}
					}
				}
				// Each text-showing intensity layer is an extra cell whose width comes from its
				// palette scale and its title.
				foreach (PersistentSeriesRenderingLayerBase item in viewXY.m_listPersistentRenderingLayers)
				{
					if (item is PersistentSeriesRenderingIntensityLayer)
					{
						PersistentSeriesRenderingIntensityLayer pIntLayer = item as PersistentSeriesRenderingIntensityLayer;
						if (pIntLayer.m_bShowTextInLegendBox)
						{
							itemCount++;
							RectangleRD sizeTitle = measureString(pIntLayer.m_titleItem.m_strTitleText, fontSeriesTitle);

							int iWidth = ciSpace;

							int scaleWidth = 0;
							int scaleTextLeftWidth = 0;
							int scaleTextRightWidth = 0;
							CalculatePaletteStepLabelWidths(measureString, item, pIntLayer.m_palette, fontValueText,
								ref scaleTextLeftWidth, ref scaleTextRightWidth, ref scaleWidth);
							// With the title on top, the item is as wide as the larger of the
							// title and the scale plus its widest label. With the title at the
							// side, its height, because it is turned, sits next to the scale with
							// half of each end label.
							int scaleSize = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim1;
							if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
							{
								if (legendBox.m_bShowCheckboxes)
								{
									iWidth = legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
								}
								if (sizeTitle.Width < scaleSize + scaleWidth)
								{
									iWidth += scaleSize + scaleWidth + ciSpace;
								}
								else
								{
									iWidth += (int)sizeTitle.Width + ciSpace;
								}
							}
							else
							{
								if (legendBox.m_bShowCheckboxes)
								{
									iWidth += legendBox.m_iLegendBoxCheckBoxSize;
								}
								iWidth += (int)sizeTitle.Height + scaleTextLeftWidth / 2 + scaleSize + scaleTextRightWidth / 2 + ciSpace;
							}

							if (maxTextItemWidth < iWidth)
								maxTextItemWidth = iWidth;
						}
					}
				}
				// For Y-axis categorization one cell is counted per Y axis that has at least one
				// shown series in this box, and the axis title width can widen the columns.
				if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes && viewXY.m_listYAxes != null && viewXY.m_listYAxes.Count != 0)
				{
					// Axis indexes follow list order, starting at 0, and are compared with each
					// series' AssignYAxisIndex.
					int iAssignYAxisIndex = -1;
					if (viewXY.m_listYAxes != null)
						foreach (AxisY axisY in viewXY.m_listYAxes)
						{
							iAssignYAxisIndex++;
							bool found = false;
							// The series types are searched in a fixed order, and the search stops
							// at the first match, so an axis is counted once however many of its
							// series are shown.
							if (viewXY.m_listPointLineSeries != null)
								for (int i = 0; i < viewXY.m_listPointLineSeries.Count; i++)
								{
									if (viewXY.m_listPointLineSeries[i].AssignYAxisIndex == iAssignYAxisIndex
										&& viewXY.m_listPointLineSeries[i].ShowInLegendBox && viewXY.m_listPointLineSeries[i].LegendBoxIndex == lbIndex)
									{
										RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
										itemCount++;
										if (rect.Width > categoryWidth)
										{
											categoryWidth = (int)rect.Width;
										}
										found = true;
										break;
									}
								}
							if (!found)
							{
								if (viewXY.m_listFreeformPointLineSeries != null)
									for (int i = 0; i < viewXY.m_listFreeformPointLineSeries.Count; i++)
									{
										if (viewXY.m_listFreeformPointLineSeries[i].AssignYAxisIndex == iAssignYAxisIndex
											&& viewXY.m_listFreeformPointLineSeries[i].ShowInLegendBox && viewXY.m_listFreeformPointLineSeries[i].LegendBoxIndex == lbIndex)
										{
											RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
											itemCount++;
											if (rect.Width > categoryWidth)
											{
												categoryWidth = (int)rect.Width;
											}
											found = true;
											break;
										}
									}
								if (!found)
								{
									if (viewXY.m_listSampleDataSeries != null)
										for (int i = 0; i < viewXY.m_listSampleDataSeries.Count; i++)
										{
											if (viewXY.m_listSampleDataSeries[i].AssignYAxisIndex == iAssignYAxisIndex
												&& viewXY.m_listSampleDataSeries[i].ShowInLegendBox && viewXY.m_listSampleDataSeries[i].LegendBoxIndex == lbIndex)
											{
												RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
												itemCount++;
												if (rect.Width > categoryWidth)
												{
													categoryWidth = (int)rect.Width;
												}
												found = true;
												break;
											}
										}
									if (!found)
									{
										if (viewXY.m_listSampleDataBlockSeries != null)
											for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
											{
												if (viewXY.m_listSampleDataBlockSeries[i].AssignYAxisIndex == iAssignYAxisIndex
													&& viewXY.m_listSampleDataBlockSeries[i].ShowInLegendBox && viewXY.m_listSampleDataBlockSeries[i].LegendBoxIndex == lbIndex)
												{
													RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
													itemCount++;
													if (rect.Width > categoryWidth)
													{
														categoryWidth = (int)rect.Width;
													}
													found = true;
													break;
												}
											}
										if (!found)
										{
											if (viewXY.m_listConstantLineSeries != null)
												for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
												{
													if (viewXY.m_listConstantLineSeries[i].AssignYAxisIndex == iAssignYAxisIndex
														&& viewXY.m_listConstantLineSeries[i].ShowInLegendBox && viewXY.m_listConstantLineSeries[i].LegendBoxIndex == lbIndex)
													{
														RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
														itemCount++;
														if (rect.Width > categoryWidth)
														{
															categoryWidth = (int)rect.Width;
														}
														found = true;
														break;
													}
												}
											if (!found)
											{
												if (viewXY.m_listBands != null)
													for (int i = 0; i < viewXY.m_listBands.Count; i++)
													{
														if (viewXY.m_listBands[i].AssignYAxisIndex == iAssignYAxisIndex
															&& viewXY.m_listBands[i].ShowInLegendBox && viewXY.m_listBands[i].LegendBoxIndex == lbIndex)
														{
															RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
															itemCount++;
															if (rect.Width > categoryWidth)
															{
																categoryWidth = (int)rect.Width;
															}
															found = true;
															break;
														}
													}
												if (!found)
												{
													if (viewXY.m_listBarSeries != null)
														for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
														{
															if (viewXY.m_listBarSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																&& viewXY.m_listBarSeries[i].ShowInLegendBox && viewXY.m_listBarSeries[i].LegendBoxIndex == lbIndex)
															{
																RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																itemCount++;
																if (rect.Width > categoryWidth)
																{
																	categoryWidth = (int)rect.Width;
																}
																found = true;
																break;
															}
														}
													if (!found)
													{
														if (viewXY.m_listAreaSeries != null)
															for (int i = 0; i < viewXY.m_listAreaSeries.Count; i++)
															{
																if (viewXY.m_listAreaSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																	&& viewXY.m_listAreaSeries[i].ShowInLegendBox && viewXY.m_listAreaSeries[i].LegendBoxIndex == lbIndex)
																{
																	RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																	itemCount++;
																	if (rect.Width > categoryWidth)
																	{
																		categoryWidth = (int)rect.Width;
																	}
																	found = true;
																	break;
																}
															}
														if (!found)
														{
															if (viewXY.m_listHighLowSeries != null)
																for (int i = 0; i < viewXY.m_listHighLowSeries.Count; i++)
																{
																	if (viewXY.m_listHighLowSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																		&& viewXY.m_listHighLowSeries[i].ShowInLegendBox && viewXY.m_listHighLowSeries[i].LegendBoxIndex == lbIndex)
																	{
																		RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																		itemCount++;
																		if (rect.Width > categoryWidth)
																		{
																			categoryWidth = (int)rect.Width;
																		}
																		found = true;
																		break;
																	}
																}
															if (!found)
															{
																if (viewXY.m_listIntensityGridSeries != null)
																	for (int i = 0; i < viewXY.m_listIntensityGridSeries.Count; i++)
																	{
																		if (viewXY.m_listIntensityGridSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																			&& viewXY.m_listIntensityGridSeries[i].ShowInLegendBox && viewXY.m_listIntensityGridSeries[i].LegendBoxIndex == lbIndex)
																		{
																			RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																			itemCount++;
																			if (rect.Width > categoryWidth)
																			{
																				categoryWidth = (int)rect.Width;
																			}
																			found = true;
																			break;
																		}
																	}
																if (!found)
																{
																	if (viewXY.m_listIntensityMeshSeries != null)
																		for (int i = 0; i < viewXY.m_listIntensityMeshSeries.Count; i++)
																		{
																			if (viewXY.m_listIntensityMeshSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																				&& viewXY.m_listIntensityMeshSeries[i].ShowInLegendBox && viewXY.m_listIntensityMeshSeries[i].LegendBoxIndex == lbIndex)
																			{
																				RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																				itemCount++;
																				if (rect.Width > categoryWidth)
																				{
																					categoryWidth = (int)rect.Width;
																				}
																				found = true;
																				break;
																			}
																		}
																	if (!found)
																	{
																		if (viewXY.m_listPolygonSeries != null)
																			for (int i = 0; i < viewXY.m_listPolygonSeries.Count; i++)
																			{
																				if (viewXY.m_listPolygonSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																					&& viewXY.m_listPolygonSeries[i].ShowInLegendBox && viewXY.m_listPolygonSeries[i].LegendBoxIndex == lbIndex)
																				{
																					RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																					itemCount++;
																					if (rect.Width > categoryWidth)
																					{
																						categoryWidth = (int)rect.Width;
																					}
																					found = true;
																					break;
																				}
																			}
																		if (!found)
																		{
																			if (viewXY.m_listLineCollections != null)
																				for (int i = 0; i < viewXY.m_listLineCollections.Count; i++)
																				{
																					if (viewXY.m_listLineCollections[i].AssignYAxisIndex == iAssignYAxisIndex
																						&& viewXY.m_listLineCollections[i].ShowInLegendBox && viewXY.m_listLineCollections[i].LegendBoxIndex == lbIndex)
																					{
																						RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																						itemCount++;
																						if (rect.Width > categoryWidth)
																						{
																							categoryWidth = (int)rect.Width;
																						}
																						found = true;
																						break;
																					}
																				}
																			if (!found)
																				if (viewXY.m_listStockStickSeries != null)
																					for (int i = 0; i < viewXY.m_listStockStickSeries.Count; i++)
																					{
																						if (viewXY.m_listStockStickSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																							&& viewXY.m_listStockStickSeries[i].ShowInLegendBox && viewXY.m_listStockStickSeries[i].LegendBoxIndex == lbIndex)
																						{
																							RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																							itemCount++;
																							if (rect.Width > categoryWidth)
																							{
																								categoryWidth = (int)rect.Width;
																							}
																							found = true;
																							break;
																						}
																					}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
				}

				// The column must also fit the widest category title that UpdateCategoryWidthMax
				// recorded in the specs.
				if (categoryWidth < legendBox.m_renderingSpecs.iCategoryWidthMax)
				{
					categoryWidth = legendBox.m_renderingSpecs.iCategoryWidthMax;
				}

				// Column width is the largest of the caller's value, the widest item, the category
				// title and the intensity item width.
				columnWidth = Math.Max(columnWidth, (int)maxTextItemWidth);
				columnWidth = Math.Max(columnWidth, categoryWidth);
				columnWidth = Math.Max(columnWidth, seriesLBWidth);
				// Without spanning, every item takes its own column in a single row, even when the
				// row is wider than the client area.
				columnCount = itemCount;
				rowCount = 1;
				// Limit to one row, if not too wide.
				if (columnWidth * itemCount > clientSizeWidth
					&& legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					// HorizontalRowSpan wraps the row when it overflows. Width 100, 10 items and
					// client 450 give ceil(1000/450) = 3 rows and floor(10/3) = 3 columns. Since 9
					// < 10, a fourth row is added, for a 3 × 4 grid.
					rowCount = (int)Math.Ceiling(columnWidth * (float)itemCount / clientSizeWidth);
					if (rowCount > itemCount)
						rowCount = itemCount;
					columnCount = (int)Math.Floor(itemCount / (float)rowCount);
					while (columnCount > 0)
					{
						if (columnCount * rowCount >= itemCount)
							break;
						rowCount++;
					}
				}
			}
			else
			{
				// Vertical layouts stack items. iRowHeight sums one row per item and category
				// header, and the row count is later derived from that total.
				int iRowHeight = 0;
				foreach (SeriesBaseXY item in listAllSeries)
				{
					if (item.IsTitleShownInLegendBox(out seriesTitle) && item.m_iLegendBoxIndex == lbIndex)
					{
						RectangleRD sizeTitle = measureString(seriesTitle, fontSeriesTitle);
						// Each shown series with this box index adds one full row height.
						iRowHeight += rowH;

						if (item is IntensitySeriesBase)
						{
							IntensitySeriesBase series = item as IntensitySeriesBase;
							CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, legendBox.m_legendBoxIntensityScale, hasOnlyIntensitySeries, ciSpace, measureString,
								ref maxTextItemWidth, series, series.m_palette, series.m_strUnitsText, ref sizeTitle);
						}
						else
						{
							// A plain row is spacing, title, an extra space when categorized, then
							// the optional checkbox and icon with their spacing.
							int iWidth = ciSpace;
							iWidth += (int)sizeTitle.Width;
							if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
							{
								iWidth += ciSpace;
							}
							if (legendBox.m_bShowCheckboxes)
							{
								iWidth += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
							}
							if (legendBox.m_bShowIcons)
							{
								iWidth += legendBox.m_iLegendBoxIconWidth + ciSpace;
							}
							if (maxTextItemWidth < iWidth)
								maxTextItemWidth = iWidth;
						}
					}
				}
				// Each text-showing intensity layer adds a row. Its width is computed locally from
				// the layer's own value format, not through FormatLegendBoxScaleValue.
				foreach (PersistentSeriesRenderingLayerBase item in viewXY.m_listPersistentRenderingLayers)
				{
					if (item is PersistentSeriesRenderingIntensityLayer)
					{
						PersistentSeriesRenderingIntensityLayer pIntLayer = item as PersistentSeriesRenderingIntensityLayer;
						if (pIntLayer.m_bShowTextInLegendBox)
						{
							iRowHeight += rowH;

							RectangleRD sizeTitle = measureString(pIntLayer.m_titleItem.m_strTitleText, fontSeriesTitle);

							int iWidth = ciSpace;

							int scaleTextLeftWidth = 0;
							int scaleWidth = 0;
							int scaleTextRightWidth = 0;
							// Scale width for a persistence layer uses the layer's own format
							// string on the minimum value and on each step maximum. The last step
							// is measured only when the palette has at least one legend step.
							string strB1Text = pIntLayer.m_palette.m_dMinValue.ToString(pIntLayer.m_strLegendBoxValuesFormat);
							RectangleRD size2 = measureString(strB1Text, fontValueText);
							scaleTextLeftWidth = (int)size2.Width;
							// The step count drives the label measurement below. The last step's
							// maximum gives the right-hand label, and earlier steps only widen the
							// widest label.
							int iColumnCount = pIntLayer.m_palette.m_listSortedPaletteStepsForLegendBox.Count;

							for (int j = 0; j < iColumnCount - 1; j++)
							{
								size2 = measureString(pIntLayer.m_palette.m_listSortedPaletteStepsForLegendBox[j].m_dMaxValue.ToString(pIntLayer.m_strLegendBoxValuesFormat), fontValueText);
								if (scaleWidth < size2.Width)
									scaleWidth = (int)size2.Width;
							}
							if (0 < iColumnCount)
							{
								size2 = measureString(pIntLayer.m_palette.m_listSortedPaletteStepsForLegendBox[iColumnCount - 1].m_dMaxValue.ToString(pIntLayer.m_strLegendBoxValuesFormat), fontValueText);
								scaleTextRightWidth = (int)size2.Width;
							}
							if (scaleWidth < scaleTextLeftWidth)
								scaleWidth = scaleTextLeftWidth;
							if (scaleWidth < scaleTextRightWidth)
								scaleWidth = scaleTextRightWidth;
							// The variable now holds the scale's second dimension, which is the
							// scale length used in the width sums below.
							iColumnCount = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim2;
							if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
							{
								if (legendBox.m_bShowCheckboxes)
								{
									iWidth = Math.Max(legendBox.m_iLegendBoxCheckBoxSize, scaleTextLeftWidth / 2) + ciSpace;
								}
								// Title on top: a title shorter than the scale adds scale, spacing
								// and label. A title shorter than scale plus label adds those two.
								// A longer title sets the width alone.
								if (sizeTitle.Width < iColumnCount)
								{
									iWidth += iColumnCount + ciSpace + scaleWidth + ciSpace;
								}
								else if (sizeTitle.Width < iColumnCount + scaleWidth)
								{
									iWidth += iColumnCount + scaleWidth + ciSpace;
								}
								else
								{
									iWidth += (int)sizeTitle.Width + ciSpace;
								}
							}
							else
							{
								// Title at the side: the turned title takes its text height, at
								// least half the left label and at least the checkbox, and sits
								// before the scale and its labels.
								int spaceForTitle = (int)sizeTitle.Height;
								spaceForTitle = Math.Max(spaceForTitle, scaleTextLeftWidth / 2);
								if (legendBox.m_bShowCheckboxes)
								{
									spaceForTitle = Math.Max(spaceForTitle, legendBox.m_iLegendBoxCheckBoxSize);
								}
								iWidth += spaceForTitle + iColumnCount + ciSpace + scaleWidth + ciSpace;
							}

							if (maxTextItemWidth < iWidth)
								maxTextItemWidth = iWidth;
						}
					}
				}
				int iLabelHeights = 0;
				// With series-type categorization each series type present in this box adds one
				// header row. The break counts a type once however many of its series match.
				if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
				{
					if (viewXY.m_listPointLineSeries != null)
						for (int i = 0; i < viewXY.m_listPointLineSeries.Count; i++)
						{
							if (viewXY.m_listPointLineSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listPointLineSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listFreeformPointLineSeries != null)
						for (int i = 0; i < viewXY.m_listFreeformPointLineSeries.Count; i++)
						{
							if (viewXY.m_listFreeformPointLineSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listFreeformPointLineSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listSampleDataSeries != null)
						for (int i = 0; i < viewXY.m_listSampleDataSeries.Count; i++)
						{
							if (viewXY.m_listSampleDataSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listSampleDataSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listSampleDataBlockSeries != null)
						for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
						{
							if (viewXY.m_listSampleDataBlockSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listSampleDataBlockSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listConstantLineSeries != null)
						for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
						{
							if (viewXY.m_listConstantLineSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listConstantLineSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listBands != null)
						for (int i = 0; i < viewXY.m_listBands.Count; i++)
						{
							if (viewXY.m_listBands[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listBands[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listBarSeries != null)
						for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
						{
							if (viewXY.m_listBarSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listBarSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listAreaSeries != null)
						for (int i = 0; i < viewXY.m_listAreaSeries.Count; i++)
						{
							if (viewXY.m_listAreaSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listAreaSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listHighLowSeries != null)
						for (int i = 0; i < viewXY.m_listHighLowSeries.Count; i++)
						{
							if (viewXY.m_listHighLowSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listHighLowSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listIntensityGridSeries != null)
						for (int i = 0; i < viewXY.m_listIntensityGridSeries.Count; i++)
						{
							if (viewXY.m_listIntensityGridSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listIntensityGridSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listIntensityMeshSeries != null)
						for (int i = 0; i < viewXY.m_listIntensityMeshSeries.Count; i++)
						{
							if (viewXY.m_listIntensityMeshSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listIntensityMeshSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listPolygonSeries != null)
						for (int i = 0; i < viewXY.m_listPolygonSeries.Count; i++)
						{
							if (viewXY.m_listPolygonSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listPolygonSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listStockStickSeries != null)
						for (int i = 0; i < viewXY.m_listStockStickSeries.Count; i++)
						{
							if (viewXY.m_listStockStickSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listStockStickSeries[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					if (viewXY.m_listLineCollections != null)
						for (int i = 0; i < viewXY.m_listLineCollections.Count; i++)
						{
							if (viewXY.m_listLineCollections[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listLineCollections[i].m_bShowInLegendBox)
							{
								iRowHeight += rowH;
								break;
							}
						}
					// Persistence layers get one header row when any intensity layer exists,
					// whether or not it shows text.
					if (iPersistenceIntensityCount > 0)
					{
						iRowHeight += rowH;
					}
				}
				else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
				{
					// With Y-axis categorization one header row is counted per Y axis that has at
					// least one shown series in this box.
					int iLegendBoxHeightHelper = 0;
					int iAssignYAxisIndex = -1;
					if (viewXY.m_listYAxes != null)
						foreach (AxisY axisY in viewXY.m_listYAxes)
						{
							iAssignYAxisIndex++;
							bool found = false;
							if (viewXY.m_listPointLineSeries != null)
								for (int i = 0; i < viewXY.m_listPointLineSeries.Count; i++)
								{
									if (viewXY.m_listPointLineSeries[i].AssignYAxisIndex == iAssignYAxisIndex
										&& viewXY.m_listPointLineSeries[i].ShowInLegendBox && viewXY.m_listPointLineSeries[i].LegendBoxIndex == lbIndex)
									{
										RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
										iLegendBoxHeightHelper++;
										if (rect.Width > categoryWidth)
										{
											categoryWidth = (int)rect.Width;
										}
										found = true;
										break;
									}
								}
							if (!found)
							{
								if (viewXY.m_listFreeformPointLineSeries != null)
									for (int i = 0; i < viewXY.m_listFreeformPointLineSeries.Count; i++)
									{
										if (viewXY.m_listFreeformPointLineSeries[i].AssignYAxisIndex == iAssignYAxisIndex
											&& viewXY.m_listFreeformPointLineSeries[i].ShowInLegendBox && viewXY.m_listFreeformPointLineSeries[i].LegendBoxIndex == lbIndex)
										{
											RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
											iLegendBoxHeightHelper++;
											if (rect.Width > categoryWidth)
											{
												categoryWidth = (int)rect.Width;
											}
											found = true;
											break;
										}
									}
								if (!found)
								{
									if (viewXY.m_listSampleDataSeries != null)
										for (int i = 0; i < viewXY.m_listSampleDataSeries.Count; i++)
										{
											if (viewXY.m_listSampleDataSeries[i].AssignYAxisIndex == iAssignYAxisIndex
												&& viewXY.m_listSampleDataSeries[i].ShowInLegendBox && viewXY.m_listSampleDataSeries[i].LegendBoxIndex == lbIndex)
											{
												RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
												iLegendBoxHeightHelper++;
												if (rect.Width > categoryWidth)
												{
													categoryWidth = (int)rect.Width;
												}
												found = true;
												break;
											}
										}
									if (!found)
									{
										if (viewXY.m_listSampleDataBlockSeries != null)
											for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
											{
												if (viewXY.m_listSampleDataBlockSeries[i].AssignYAxisIndex == iAssignYAxisIndex
													&& viewXY.m_listSampleDataBlockSeries[i].ShowInLegendBox && viewXY.m_listSampleDataBlockSeries[i].LegendBoxIndex == lbIndex)
												{
													RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
													iLegendBoxHeightHelper++;
													if (rect.Width > categoryWidth)
													{
														categoryWidth = (int)rect.Width;
													}
													found = true;
													break;
												}
											}
										if (!found)
										{
											if (viewXY.m_listConstantLineSeries != null)
												for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
												{
													if (viewXY.m_listConstantLineSeries[i].AssignYAxisIndex == iAssignYAxisIndex
														&& viewXY.m_listConstantLineSeries[i].ShowInLegendBox && viewXY.m_listConstantLineSeries[i].LegendBoxIndex == lbIndex)
													{
														RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
														iLegendBoxHeightHelper++;
														if (rect.Width > categoryWidth)
														{
															categoryWidth = (int)rect.Width;
														}
														found = true;
														break;
													}
												}
											if (!found)
											{
												if (viewXY.m_listBands != null)
													for (int i = 0; i < viewXY.m_listBands.Count; i++)
													{
														if (viewXY.m_listBands[i].AssignYAxisIndex == iAssignYAxisIndex
															&& viewXY.m_listBands[i].ShowInLegendBox && viewXY.m_listBands[i].LegendBoxIndex == lbIndex)
														{
															RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
															iLegendBoxHeightHelper++;
															if (rect.Width > categoryWidth)
															{
																categoryWidth = (int)rect.Width;
															}
															found = true;
															break;
														}
													}
												if (!found)
												{
													if (viewXY.m_listBarSeries != null)
														for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
														{
															if (viewXY.m_listBarSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																&& viewXY.m_listBarSeries[i].ShowInLegendBox && viewXY.m_listBarSeries[i].LegendBoxIndex == lbIndex)
															{
																RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																iLegendBoxHeightHelper++;
																if (rect.Width > categoryWidth)
																{
																	categoryWidth = (int)rect.Width;
																}
																found = true;
																break;
															}
														}
													if (!found)
													{
														if (viewXY.m_listAreaSeries != null)
															for (int i = 0; i < viewXY.m_listAreaSeries.Count; i++)
															{
																if (viewXY.m_listAreaSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																	&& viewXY.m_listAreaSeries[i].ShowInLegendBox && viewXY.m_listAreaSeries[i].LegendBoxIndex == lbIndex)
																{
																	RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																	iLegendBoxHeightHelper++;
																	if (rect.Width > categoryWidth)
																	{
																		categoryWidth = (int)rect.Width;
																	}
																	found = true;
																	break;
																}
															}
														if (!found)
														{
															if (viewXY.m_listHighLowSeries != null)
																for (int i = 0; i < viewXY.m_listHighLowSeries.Count; i++)
																{
																	if (viewXY.m_listHighLowSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																		&& viewXY.m_listHighLowSeries[i].ShowInLegendBox && viewXY.m_listHighLowSeries[i].LegendBoxIndex == lbIndex)
																	{
																		RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																		iLegendBoxHeightHelper++;
																		if (rect.Width > categoryWidth)
																		{
																			categoryWidth = (int)rect.Width;
																		}
																		found = true;
																		break;
																	}
																}
															if (!found)
															{
																if (viewXY.m_listIntensityGridSeries != null)
																	for (int i = 0; i < viewXY.m_listIntensityGridSeries.Count; i++)
																	{
																		if (viewXY.m_listIntensityGridSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																			&& viewXY.m_listIntensityGridSeries[i].ShowInLegendBox && viewXY.m_listIntensityGridSeries[i].LegendBoxIndex == lbIndex)
																		{
																			RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																			iLegendBoxHeightHelper++;
																			if (rect.Width > categoryWidth)
																			{
																				categoryWidth = (int)rect.Width;
																			}
																			found = true;
																			break;
																		}
																	}
																if (!found)
																{
																	if (viewXY.m_listIntensityMeshSeries != null)
																		for (int i = 0; i < viewXY.m_listIntensityMeshSeries.Count; i++)
																		{
																			if (viewXY.m_listIntensityMeshSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																				&& viewXY.m_listIntensityMeshSeries[i].ShowInLegendBox && viewXY.m_listIntensityMeshSeries[i].LegendBoxIndex == lbIndex)
																			{
																				RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																				iLegendBoxHeightHelper++;
																				if (rect.Width > categoryWidth)
																				{
																					categoryWidth = (int)rect.Width;
																				}
																				found = true;
																				break;
																			}
																		}
																	if (!found)
																	{
																		if (viewXY.m_listPolygonSeries != null)
																			for (int i = 0; i < viewXY.m_listPolygonSeries.Count; i++)
																			{
																				if (viewXY.m_listPolygonSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																					&& viewXY.m_listPolygonSeries[i].ShowInLegendBox && viewXY.m_listPolygonSeries[i].LegendBoxIndex == lbIndex)
																				{
																					RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																					iLegendBoxHeightHelper++;
																					if (rect.Width > categoryWidth)
																					{
																						categoryWidth = (int)rect.Width;
																					}
																					found = true;
																					break;
																				}
																			}
																		if (!found)
																		{
																			if (viewXY.m_listLineCollections != null)
																				for (int i = 0; i < viewXY.m_listLineCollections.Count; i++)
																				{
																					if (viewXY.m_listLineCollections[i].AssignYAxisIndex == iAssignYAxisIndex
																						&& viewXY.m_listLineCollections[i].ShowInLegendBox && viewXY.m_listLineCollections[i].LegendBoxIndex == lbIndex)
																					{
																						RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																						iLegendBoxHeightHelper++;
																						if (rect.Width > categoryWidth)
																						{
																							categoryWidth = (int)rect.Width;
																						}
																						found = true;
																						break;
																					}
																				}
																			if (!found)
																				if (viewXY.m_listStockStickSeries != null)
																					for (int i = 0; i < viewXY.m_listStockStickSeries.Count; i++)
																					{
																						if (viewXY.m_listStockStickSeries[i].AssignYAxisIndex == iAssignYAxisIndex
																							&& viewXY.m_listStockStickSeries[i].ShowInLegendBox && viewXY.m_listStockStickSeries[i].LegendBoxIndex == lbIndex)
																						{
																							RectangleRD rect = measureString(axisY.m_title.m_strTitleText, fontCategory);
																							iLegendBoxHeightHelper++;
																							if (rect.Width > categoryWidth)
																							{
																								categoryWidth = (int)rect.Width;
																							}
																							found = true;
																							break;
																						}
																					}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					// The Y-axis header rows all have the row height.
					iLabelHeights = iLegendBoxHeightHelper * rowH;
				}

				// The total content height in pixels. rowCount below divides it back into rows.
				int single = iRowHeight + iLabelHeights;
				// Checkbox width in front of category titles, when intensity items are shown.
				int insertTitleMaxWidth = 0;
				// When intensity items are present and checkboxes are on, category headers get
				// room for a checkbox in front.
				if (legendBox.m_bShowCheckboxes && 0 < listIntensityAndPersistentSeries.Count)
				{
					insertTitleMaxWidth = legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
				}
				if (categoryWidth < legendBox.m_renderingSpecs.iCategoryWidthMax)
				{
					categoryWidth = legendBox.m_renderingSpecs.iCategoryWidthMax;
				}
				// The column must fit the widest item, any intensity item width from the caller,
				// and the category title plus the checkbox room.
				columnWidth = (int)Math.Max(columnWidth, maxTextItemWidth);
				columnWidth = Math.Max(columnWidth, seriesLBWidth);
				columnWidth = Math.Max(columnWidth, categoryWidth + insertTitleMaxWidth);

				// With a plain vertical layout everything stays in one column, whatever the client
				// height.
				rowCount = single / rowH;

				if (single > clientSizeHeight && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					// VerticalColumnSpan splits overflowing content into columns. Total 240 (12
					// rows of 20) in a 100-pixel client gives 3 columns of (240/3)/20 = 4 rows. 12
					// ≥ 12 ends the loop.
					columnCount = (int)Math.Ceiling((float)single / clientSizeHeight);
					rowCount = (int)((single / (float)columnCount) / rowH);
					while (rowCount > 0)
					{
						if (columnCount * rowCount >= single / rowH)
							break;
						columnCount++;
					}
				}
			}
		}
		/// <summary>
		/// Calculates intensity and persistence legend box layouts.
		/// </summary>
		internal static void CalculateLegendBoxItemSizesForIntensityAndPersistence(LegendBoxBase legendBox, LegendBoxSurfaces legendBoxSurfaces, bool hasOnlyIntensitySeries,
					LegendBoxLayout lbLayout, int space,
					ElvaRo.RenderingDefinitions.SharedFont fontSeriesTitle, ElvaRo.RenderingDefinitions.SharedFont fontUnitsText,
					ElvaRo.RenderingDefinitions.SharedFont fontValueText, int iSurfaceScaleBorderWidth_2,
					object series, ValueRangePalette palette, BorderedFilledTitle seriesTitle, string strUnitText,
					LightningChart.delegateMeasureString measureString,
					ref int titleBoxMinWidth, ref int titleBoxMinHeight,
					ref int unitBoxMinWidth, ref int unitBoxMinHeight,
					ref int valueTextMinWidth, ref int valueTextMinHeight,
					ref int valueTextLeftWidth, ref int valueTextRightWidth,
					ref int valueMinTextHeight, ref int valueMaxTextHeight,
					ref float seriesLBWidth, ref int seriesLBHeight, ref int titleRowMaxCount)
		{
			// Raises the ref maxima with one intensity or persistence item: title box, unit box,
			// palette label extents and title line count. It then computes this item's width and
			// height into seriesLBWidth and seriesLBHeight. Because the values are refs, calling
			// it for each item in turn leaves the maxima over all items.
			int titleHeight = 0;
			string[] titleRows = seriesTitle.m_strTitleText.Split('\n');
			if (titleRowMaxCount < titleRows.Length)
				titleRowMaxCount = titleRows.Length;
			if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
			{
				RectangleRD rmax = measureString.Invoke(titleRows[0], fontSeriesTitle);
				titleHeight = (int)rmax.Height;
				if (titleBoxMinHeight < titleHeight * titleRows.Length)
					titleBoxMinHeight = titleHeight * titleRows.Length;

				foreach (string row in titleRows)
				{
					RectangleRD rowRect = measureString.Invoke(row, fontSeriesTitle);
					int rowWidth = (int)rowRect.Width;
					if (titleBoxMinWidth < rowWidth)
						titleBoxMinWidth = rowWidth;
				}
			}
			else
			{
				// A side title is turned: the box width is the line height times the line count
				// and the height is the widest line width. The same title gives 28 wide × 80 high.
				RectangleRD rmax = measureString.Invoke(titleRows[0], fontSeriesTitle);
				int titleWidth = (int)rmax.Height;
				if (titleBoxMinWidth < titleWidth * titleRows.Length)
					titleBoxMinWidth = titleWidth * titleRows.Length;
				foreach (string row in titleRows)
				{
					RectangleRD rowRect = measureString.Invoke(row, fontSeriesTitle);
					titleHeight = (int)rowRect.Width;
					if (titleBoxMinHeight < titleHeight)
						titleBoxMinHeight = titleHeight;
				}
			}

			bool surfaceLegendVisible = legendBoxSurfaces.m_bVisible;
			// Title under palette
			if (surfaceLegendVisible && !string.IsNullOrEmpty(strUnitText))
			{
				// Unit text, measured only when the scale is visible, is a stack of lines. Its
				// height is the first line's height times the line count and its width is the
				// widest line.
				string[] unitRows = strUnitText.Split('\n');
				RectangleRD rowRect = measureString.Invoke(unitRows[0], fontUnitsText);
				int rowWidth = (int)rowRect.Height;
				if (unitBoxMinHeight < rowWidth * unitRows.Length)
					unitBoxMinHeight = rowWidth * unitRows.Length;
				foreach (string row in unitRows)
				{
					rowRect = measureString.Invoke(row, fontUnitsText);
					int unitBoxWidth = (int)rowRect.Width;
					if (unitBoxMinWidth < unitBoxWidth)
						unitBoxMinWidth = unitBoxWidth;
				}
			}

			// A polar point-line series coloured from its line style (not paletted) contributes no
			// palette labels. Every other type shown here does.
			bool pointLineSeriesIsOK = true;
			if (series is PointLineSeriesPolar)
			{
				pointLineSeriesIsOK = (series as PointLineSeriesPolar).m_ColorStyle != PolarColorStyle.LineStyle;
			}
			else if (series is IntensityGridSeriesPolar)
			{
				pointLineSeriesIsOK = true;
			}
			else if (series is SurfaceSeries3DBase)
			{
				pointLineSeriesIsOK = true;
			}
			else if (series is IntensitySeriesBase)
			{
				pointLineSeriesIsOK = true;
			}
			else if (series is PersistentSeriesRenderingIntensityLayer)
			{
				pointLineSeriesIsOK = true;
			}

			if (palette != null && pointLineSeriesIsOK)
			{
				// The sorted step lists are rebuilt when either is missing or its length differs
				// from the palette's step count, because the label loops below index into them.
				int paletteCount = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
				if (palette.m_listSortedScaledPaletteSteps == null || paletteCount != palette.m_listSortedScaledPaletteSteps.Count
					|| palette.m_listSortedPaletteStepsForLegendBox == null || paletteCount != palette.m_listSortedPaletteStepsForLegendBox.Count)
				{
					palette.UpdateSortedScaledPalette();
				}

				if (surfaceLegendVisible && VisibleLabelsOnPalette(palette))
				{
					// Title over palette
					string strB1Text = "";
					RectangleRD size2 = RectangleRD.Empty;
					strB1Text = FormatLegendBoxScaleValue(series, palette, -1);

					if (!string.IsNullOrEmpty(strB1Text))
						size2 = measureString.Invoke(strB1Text, fontValueText);

					if (palette.m_bShowMinValueLegendLabel)
					{
						if (valueTextLeftWidth < size2.Width)
							valueTextLeftWidth = (int)size2.Width;

						valueTextLeftWidth = (int)size2.Width;
						if (valueTextMinWidth < size2.Width)
							valueTextMinWidth = (int)size2.Width;
						if (valueTextMinHeight < size2.Height)
							valueTextMinHeight = (int)size2.Height;
						valueMinTextHeight = (int)size2.Height;
					}
					// Label height is tracked over every shown step. Only the last step's label
					// sets the right-hand width, because it sits at the end of the scale.
					for (int i = 0; i < palette.m_listSortedPaletteStepsForLegendBox.Count; i++)
					{
						if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
						{
							strB1Text = FormatLegendBoxScaleValue(series, palette, i);
							size2 = measureString.Invoke(strB1Text, fontValueText);
							if (valueTextMinHeight < size2.Height)
								valueTextMinHeight = (int)size2.Height;
							if (i == palette.m_listSortedPaletteStepsForLegendBox.Count - 1)
							{
								if (valueTextRightWidth < size2.Width)
									valueTextRightWidth = (int)size2.Width;

								valueMaxTextHeight = (int)size2.Width;
							}
						}
					}
				}
			}

			// Item width might be identified from palette
			string seriesTitleString = "";
			// Identifies the palette and title of the item by type. Only these five types supply
			// them. Any other object leaves vrp null, so it counts as having no labelled palette.
			bool hasIntensityPalette = true;
			ValueRangePalette vrp = null;
			if (series is IntensitySeriesBase)
			{
				IntensitySeriesBase iSeries = series as IntensitySeriesBase;
				seriesTitleString = iSeries.m_title.m_strTitleText;
				vrp = iSeries.m_palette;
			}
			else if (series is SurfaceSeries3DBase)
			{
				SurfaceSeries3DBase iSeries = series as SurfaceSeries3DBase;
				seriesTitleString = iSeries.m_title.m_strTitleText;
				vrp = iSeries.m_palette;
			}
			else if (series is PersistentSeriesRenderingIntensityLayer)
			{
				PersistentSeriesRenderingIntensityLayer iSeries = series as PersistentSeriesRenderingIntensityLayer;
				seriesTitleString = iSeries.m_titleItem.m_strTitleText;
				vrp = iSeries.m_palette;
			}
			else if (series is PointLineSeriesPolar)
			{
				PointLineSeriesPolar iSeries = series as PointLineSeriesPolar;
				seriesTitleString = iSeries.m_title.m_strTitleText;
				vrp = iSeries.m_palette;
			}
			else if (series is IntensityGridSeriesPolar)
			{
				IntensityGridSeriesPolar iSeries = series as IntensityGridSeriesPolar;
				seriesTitleString = iSeries.m_title.m_strTitleText;
				vrp = iSeries.m_palette;
			}

			hasIntensityPalette = surfaceLegendVisible && VisibleLabelsOnPalette(vrp);
			bool hasPaletteWithLabels = vrp != null && hasIntensityPalette;
			RectangleRD sizeTitle = measureString.Invoke(seriesTitleString, fontSeriesTitle);
			// Item width is computed here through the shared width helper and stored into
			// seriesLBWidth when wider.
			CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, legendBoxSurfaces, hasOnlyIntensitySeries, space, measureString,
				ref seriesLBWidth, series, palette, strUnitText,
				ref sizeTitle);

			// For Horizontal layouts the scale runs across the item and its second dimension adds
			// height. With the title on top the stack is padding, title, scale, labels or units,
			// padding.
			if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					// Example: space 4, title 28, scale 20 plus a 2-pixel border, labels 12 and
					// units 14: 8 + 28 + 22 + 14 + 4 = 76.
					seriesLBHeight = space * 2;
					seriesLBHeight += titleBoxMinHeight;
					if (hasPaletteWithLabels)
					{
						seriesLBHeight += legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2;
						if (valueTextMinHeight < unitBoxMinHeight)
							seriesLBHeight += unitBoxMinHeight;
						else
							seriesLBHeight += valueTextMinHeight;
					}
					else
					{
						if (legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2 < unitBoxMinHeight)
						{
							seriesLBHeight += unitBoxMinHeight;
						}
						else if (surfaceLegendVisible)
						{
							seriesLBHeight += legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2;
						}
					}
					seriesLBHeight += space;
				}
				else
				{
					// Side title: the item is as tall as the taller of the title and the scale
					// with its labels or units, plus padding above and below.
					seriesLBHeight = space;
					int surfaceTotalHeight = legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2;
					if (hasPaletteWithLabels)
					{
						if (valueTextMinHeight < unitBoxMinHeight)
						{
							if (titleBoxMinHeight < surfaceTotalHeight + unitBoxMinHeight)
							{
								seriesLBHeight += surfaceTotalHeight + unitBoxMinHeight;
							}
							else
							{
								seriesLBHeight += titleBoxMinHeight;
							}
						}
						else
						{
							if (titleBoxMinHeight < surfaceTotalHeight + valueTextMinHeight)
							{
								seriesLBHeight += surfaceTotalHeight + valueTextMinHeight;
							}
							else
							{
								seriesLBHeight += titleBoxMinHeight;
							}
						}
					}
					else
					{
						int unitOrValueHeight = surfaceTotalHeight + space + valueTextMinHeight;
						if (titleBoxMinHeight < unitOrValueHeight)
						{
							if (unitOrValueHeight < unitBoxMinHeight)
							{
								seriesLBHeight += unitBoxMinHeight;
							}
							else
							{
								seriesLBHeight += unitOrValueHeight;
							}
						}
						else
						{
							if (titleBoxMinHeight < unitBoxMinHeight)
							{
								seriesLBHeight += unitBoxMinHeight;
							}
							else
							{
								seriesLBHeight += titleBoxMinHeight;
							}
						}
					}
					seriesLBHeight += space;
				}
			}
			else
			{
				// For Vertical layouts the scale runs down the item along its first dimension,
				// with half of each end label over-hanging the ends.
				if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					seriesLBHeight = Math.Max(titleBoxMinHeight, space * 4);
					seriesLBHeight += valueMinTextHeight / 2 + valueMaxTextHeight / 2 + space * 4;
					if (surfaceLegendVisible)
						seriesLBHeight += unitBoxMinHeight + legendBoxSurfaces.m_iScaleSizeDim1 + iSurfaceScaleBorderWidth_2;
				}
				else
				{
					seriesLBHeight = space + space;

					seriesLBHeight += valueMinTextHeight / 2;
					seriesLBHeight += valueMaxTextHeight / 2;
					seriesLBHeight += space + space;
					if (surfaceLegendVisible)
						seriesLBHeight += legendBoxSurfaces.m_iScaleSizeDim1 + iSurfaceScaleBorderWidth_2 + unitBoxMinHeight;

					// Check that at least title fits.
					if (seriesLBHeight < space + titleBoxMinHeight + space + valueMinTextHeight / 2 + valueMaxTextHeight / 2 + space + unitBoxMinHeight + space)
					{
						seriesLBHeight = space + titleBoxMinHeight + space + valueMinTextHeight / 2 + valueMaxTextHeight / 2 + space + unitBoxMinHeight + space;
					}

				}
			}

			if (legendBox.m_bShowCheckboxes)
			{
				// Checkbox height a factor too.
				if (seriesLBHeight < legendBox.m_iLegendBoxCheckBoxSize + space * 2)
				{
					// Every intensity item is at least one checkbox tall plus a spacing unit above
					// and below: 13 gives 21.
					seriesLBHeight = legendBox.m_iLegendBoxCheckBoxSize + space * 2;
				}
			}

		}

		/// <summary>
		/// Calculates positions for title and scale.
		/// </summary>
		internal static void CalculateLegendBoxOffsetForTitleScaleAndLabels(LegendBoxBase legendBox, LegendBoxSurfaces legendBoxSurfaces,
			int titleBoxMinWidth, int titleBoxMinHeight,
			int unitBoxMinWidth, int unitBoxMinHeight,
			int scaleTextMinWidth, int scaleTextMinHeight,
			int scaleTextLeftWidth, int scaleTextRightWidth,
			int scaleMinTextHeight, int scaleMaxTextHeight,
			float seriesLBWidth, int seriesLBHeight, bool showLabels,
			ElvaRo.RenderingDefinitions.SharedFont fontUnitsText, int surfaceScaleBorderWidth_2, LightningChart.delegateMeasureString measureString,
			ref PointInt pointTitleStartOffset, ref PointInt pointScaleBoxStartOffset, ref PointInt pointUnitTextStartOffset)
		{
			// Turns the collected maxima into three anchors inside an item: title start, scale box
			// start and unit text start. Each depends on layout, title position, checkbox, icon
			// and label visibility, and all three are finally shifted inside the border.
			LegendBoxLayout lbLayout = legendBox.m_layout;

			// Scale size in the vertical and horizontal direction of the legend box.
			int scaleHeight = 0;
			int scaleWidth = 0;

			bool isVertical;
			// isVertical is true for the Horizontal layouts. Then the scale's second dimension is
			// its height and its first dimension its width.
			if (lbLayout == LegendBoxLayout.Horizontal || lbLayout == LegendBoxLayout.HorizontalRowSpan)
				isVertical = true;
			else
				isVertical = false;
			if (isVertical)
			{
				if (legendBoxSurfaces.m_bVisible)
				{
					scaleHeight = legendBoxSurfaces.m_iScaleSizeDim2;
					scaleWidth = legendBoxSurfaces.m_iScaleSizeDim1;
				}
				bool labelAreaRemoved = false;
				bool checkBoxSpaceAdded = false;
				if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					// Title on top: the title and scale start at fixed pixel offsets, and the
					// scale is pushed below the title box. A categorized box indents the title a
					// further two spacing units.
					pointTitleStartOffset = new PointInt(ciSpace * 2, 8 - (!legendBoxSurfaces.m_bVisible ? 1 : 0));
					if (legendBox.IsCategorized())
					{
						pointTitleStartOffset.X += ciSpace * 2;
					}
					pointScaleBoxStartOffset = new PointInt(ciSpace * 2, 12);
					pointScaleBoxStartOffset.Y += titleBoxMinHeight;
				}
				else
				{
					// Side title: the title anchor is at the bottom of the item, and the scale
					// starts after the title width plus half the left label.
					pointTitleStartOffset = new PointInt(ciSpace, seriesLBHeight - ciSpace);
					pointScaleBoxStartOffset = new PointInt(ciSpace + titleBoxMinWidth + ciSpace + scaleTextLeftWidth / 2, ciSpace + ciSpace);
					labelAreaRemoved = true;
				}

				// With labels, the checkbox moves the content right by the larger of the checkbox
				// and half the left label. The flags record which of these was applied, so the
				// icon step below does not add the same space twice.
				if (showLabels)
				{
					if (legendBox.m_bShowCheckboxes)
					{
						if (scaleTextLeftWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
						{
							pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
							pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
							checkBoxSpaceAdded = true;
						}
						else
						{
							pointTitleStartOffset.X += scaleTextLeftWidth / 2 + ciSpace;
							pointScaleBoxStartOffset.X += scaleTextLeftWidth / 2 + ciSpace;
							labelAreaRemoved = true;
						}
					}
					if (legendBox.m_bShowIcons)
					{
						if (scaleTextLeftWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
						{
							if (checkBoxSpaceAdded == false && legendBox.m_bShowCheckboxes)
							{
								pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxIconWidth + ciSpace;
							}
						}
						else
						{
							if (labelAreaRemoved == false)
								pointScaleBoxStartOffset.X += scaleTextLeftWidth / 2 + ciSpace;
						}
					}
					else
					{
						if (legendBox.m_bShowCheckboxes == false)
						{
							if (labelAreaRemoved == false)
								pointScaleBoxStartOffset.X += scaleTextLeftWidth / 2;
						}
					}
					// The unit text starts right of the scale and its half right label, and below
					// the scale and its border.
					pointUnitTextStartOffset = new PointInt(pointScaleBoxStartOffset.X + scaleWidth + surfaceScaleBorderWidth_2 + scaleTextRightWidth / 2 + ciSpace,
						pointScaleBoxStartOffset.Y + scaleHeight + ciSpace + surfaceScaleBorderWidth_2);
				}
				else
				{
					// Without labels, only the checkbox shifts the content. The unit text then
					// sits right of the scale, level with its top.
					if (legendBox.m_bShowCheckboxes && checkBoxSpaceAdded == false)
					{
						pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
						pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
					}
					pointUnitTextStartOffset = new PointInt(pointScaleBoxStartOffset.X + scaleWidth + surfaceScaleBorderWidth_2 + ciSpace,
						pointScaleBoxStartOffset.Y);
				}
			}
			else
			{
				// Vertical layouts: the scale's first dimension is its height and its second
				// dimension its width.
				if (legendBoxSurfaces.m_bVisible)
				{
					scaleHeight = legendBoxSurfaces.m_iScaleSizeDim1;
					scaleWidth = legendBoxSurfaces.m_iScaleSizeDim2;
				}

				if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
				{
					// Title on top starts at fixed pixel offsets. The scale drops below the title,
					// or below half the top label when that is larger and labels are shown.
					pointTitleStartOffset = new PointInt(ciSpace, 9);
					pointScaleBoxStartOffset = new PointInt(ciSpace, 12);
					if (titleBoxMinHeight < scaleMaxTextHeight / 2 & showLabels)
					{
						pointScaleBoxStartOffset.Y += scaleMaxTextHeight / 2;
					}
					else
					{
						pointScaleBoxStartOffset.Y += titleBoxMinHeight;
					}

					pointTitleStartOffset.X += ciSpace;
					pointScaleBoxStartOffset.X += ciSpace;
					if (legendBox.m_bShowCheckboxes)
					{

						pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
						pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
					}

					if (legendBox.IsCategorized())
					{
						pointTitleStartOffset.X += 12;
						pointScaleBoxStartOffset.X += 12;
					}
				}
				else
				{
					// Side title: the scale starts right of the title box, and of the checkbox
					// when shown. The title anchor is set to the scale bottom.
					pointTitleStartOffset = new PointInt(16, 0);
					pointScaleBoxStartOffset = new PointInt(ciSpace, 8);
					if (legendBox.m_bShowCheckboxes)
					{
						pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 8 + titleBoxMinWidth;
						pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
					}
					else
					{
						pointScaleBoxStartOffset.X += titleBoxMinWidth + ciSpace;
					}
					if (scaleHeight < titleBoxMinHeight)
					{
						// Scroll row up, so that title and scale row are next ot each other.
						pointScaleBoxStartOffset.Y += titleBoxMinHeight - scaleHeight;
					}
					// The scale never starts above half the tallest label, so the top label is not
					// clipped.
					if (pointScaleBoxStartOffset.Y < scaleTextMinHeight / 2)
					{
						pointScaleBoxStartOffset.Y = scaleTextMinHeight / 2;
					}
					pointTitleStartOffset.Y = pointScaleBoxStartOffset.Y + scaleHeight;
					if (legendBox.IsCategorized())
					{
						pointTitleStartOffset.X += 8;
						pointUnitTextStartOffset.X += 8;
						pointScaleBoxStartOffset.X += 8;
					}
				}

				if (showLabels)
				{
					// Scale text free to float over title, if needed.
					pointUnitTextStartOffset = new PointInt(pointScaleBoxStartOffset.X + scaleWidth + surfaceScaleBorderWidth_2 + ciSpace,
						pointScaleBoxStartOffset.Y + scaleHeight + surfaceScaleBorderWidth_2 + ciSpace + scaleMinTextHeight / 2);
				}
				else
				{
					pointUnitTextStartOffset = new PointInt(pointScaleBoxStartOffset.X + surfaceScaleBorderWidth_2 + ciSpace,
						pointScaleBoxStartOffset.Y + scaleHeight + ciSpace + surfaceScaleBorderWidth_2);
				}
				// The scale box moves down a fixed amount after the unit text anchor is computed,
				// so the unit text position does not include this shift.
				pointScaleBoxStartOffset.Y += 8;
			}

			// Offset all content from border.
			int iBorderWidth = legendBox.m_iBorderWidth;
			// All three anchors are relative to the box's outer edge, so each moves right and down
			// by the border width.
			pointTitleStartOffset.X += iBorderWidth;
			pointTitleStartOffset.Y += iBorderWidth;
			pointScaleBoxStartOffset.X += iBorderWidth;
			pointScaleBoxStartOffset.Y += iBorderWidth;
			pointUnitTextStartOffset.X += iBorderWidth;
			pointUnitTextStartOffset.Y += iBorderWidth;
		}

		/// <summary>
		/// Calculates position based on LegendBoxPosition type.
		/// </summary>
		internal static PointInt CalculateLegendBoxPosition(LegendBoxPosition legendBoxPosition, ViewBase view, int offsetX, int offsetY,
			int borderWidth, Shadow shadow, int iW, int iH, int clientWidth, int clientHeight)
		{
			// Returns the top-left pixel for an anchored box of size iW × iH in a client area,
			// plus the given offsets. A visible shadow that points outward at an anchored edge
			// moves the box inward by the shadow offset, so the shadow stays inside the client
			// area.
			bool shadowVisible = shadow.m_bVisible;
			int positionX = 0;
			int positionY = 0;
			switch (legendBoxPosition)
			{
				// Manual starts from the corner, like TopLeft. The caller's offset then moves it
				// to the stored position.
				case LegendBoxPosition.Manual:
					{
						positionX = borderWidth;
						positionY = borderWidth;
						if (shadowVisible)
						{
							if (shadow.m_offset.m_iX < 0)
								positionX -= shadow.m_offset.m_iX;
							if (shadow.m_offset.m_iY < 0)
								positionY -= shadow.m_offset.m_iY;
						}
					}
					break;
				case LegendBoxPosition.TopLeft:
					{
						positionX = borderWidth;
						positionY = borderWidth;
						if (shadowVisible)
						{
							if (shadow.m_offset.m_iX < 0)
								positionX -= shadow.m_offset.m_iX;
							if (shadow.m_offset.m_iY < 0)
								positionY -= shadow.m_offset.m_iY;
						}
					}
					break;
				case LegendBoxPosition.TopCenter:
					{
						// Centred on the client width: client 800 and box 120 give 340. A positive
						// shadow X offset moves it left by that amount.
						positionX = (clientWidth / 2) - (iW / 2);
						positionY = borderWidth;
						if (shadowVisible)
						{
							if (0 < shadow.m_offset.m_iX)
								positionX -= shadow.m_offset.m_iX;
							if (shadow.m_offset.m_iY < 0)
								positionY -= shadow.m_offset.m_iY;
						}
					}
					break;
				case LegendBoxPosition.TopRight:
					{
						// Right edge anchor: client 800, box 120, border 0 give 680. A shadow
						// offset of +5 makes it 675.
						positionX = clientWidth - iW - borderWidth;
						positionY = borderWidth;
						if (shadowVisible)
						{
							if (0 < shadow.m_offset.m_iX)
								positionX -= shadow.m_offset.m_iX;
							if (shadow.m_offset.m_iY < 0)
								positionY -= shadow.m_offset.m_iY;
						}
					}
					break;
				case LegendBoxPosition.BottomLeft:
					{
						positionX = borderWidth;
						positionY = clientHeight - iH - borderWidth;
						if (shadowVisible)
						{
							if (shadow.m_offset.m_iX < 0)
								positionX -= shadow.m_offset.m_iX;
							if (0 < shadow.m_offset.m_iY)
								positionY -= shadow.m_offset.m_iY;
						}
					}
					break;
				case LegendBoxPosition.BottomCenter:
					{
						positionX = (clientWidth / 2) - (iW / 2);
						positionY = clientHeight - iH - borderWidth;
						if (shadowVisible)
						{
							if (0 < shadow.m_offset.m_iX)
								positionX -= shadow.m_offset.m_iX;
							if (0 < shadow.m_offset.m_iY)
								positionY -= shadow.m_offset.m_iY;
						}
					}
					break;
				case LegendBoxPosition.BottomRight:
					{
						positionX = clientWidth - iW - borderWidth;
						positionY = clientHeight - iH - borderWidth;
						if (shadowVisible)
						{
							if (0 < shadow.m_offset.m_iX)
								positionX -= shadow.m_offset.m_iX;
							if (0 < shadow.m_offset.m_iY)
								positionY -= shadow.m_offset.m_iY;
						}
					}
					break;
				case LegendBoxPosition.LeftCenter:
					{
						positionX = borderWidth;
						positionY = (clientHeight / 2) - (iH / 2);
						if (shadowVisible && shadow.m_offset.m_iX < 0)
							positionX -= shadow.m_offset.m_iX;
					}
					break;
				case LegendBoxPosition.RightCenter:
					{
						positionX = clientWidth - iW - borderWidth;
						positionY = (clientHeight / 2) - (iH / 2);
						if (shadowVisible && 0 < shadow.m_offset.m_iX)
							positionX -= shadow.m_offset.m_iX;
					}
					break;
				case LegendBoxPosition.GraphTopLeft:
					{
						// Graph-relative anchors are computed only for non-ViewXY views. For a
						// ViewXY they fall through with position 0 plus the offset.
						if (!(view is ViewXY.ViewXY))
						{
							positionX = view.m_iMarginLeft + ciSpace;
							positionY = view.m_iMarginTop + ciSpace;
							// With automatic margins the box moves out of the graph area into the
							// margin above the plot: up by its own height plus two spacing units.
							if (view.m_bAutoSizeMargins)
							{
								positionX -= ciSpace;
								positionY -= iH + ciSpace * 2;
							}
						}
					}
					break;
				case LegendBoxPosition.GraphTopCenter:
					{
						if (!(view is ViewXY.ViewXY))
						{
							positionX = view.m_iMarginLeft + (clientWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iW / 2;
							positionY = view.m_iMarginTop + ciSpace;
							if (view.m_bAutoSizeMargins)
							{
								positionY -= iH + ciSpace * 2;
							}
						}
					}
					break;
				case LegendBoxPosition.GraphTopRight:
					{
						if (!(view is ViewXY.ViewXY))
						{
							positionX = clientWidth - view.m_iMarginRight - iW - ciSpace;
							positionY = view.m_iMarginTop + ciSpace;
							if (view.m_bAutoSizeMargins)
							{
								positionX += ciSpace;
								positionY -= iH + ciSpace * 2;
							}
						}
					}
					break;
				case LegendBoxPosition.GraphLeftMarginCenter:
					{
						if (!(view is ViewXY.ViewXY))
						{
							positionX = view.m_iMarginLeft + ciSpace;
							positionY = view.m_iMarginTop + (clientHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iH / 2;
							if (view.m_bAutoSizeMargins)
							{
								positionX = ciSpace;
							}
						}
					}
					break;
				case LegendBoxPosition.GraphRightMarginCenter:
					{
						if (!(view is ViewXY.ViewXY))
						{
							positionX = clientWidth - view.m_iMarginRight - iW - ciSpace;
							positionY = view.m_iMarginTop + (clientHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iH / 2;
							if (view.m_bAutoSizeMargins)
							{
								positionX += iW + ciSpace;
							}
						}
					}
					break;
				case LegendBoxPosition.GraphBottomLeft:
					{
						if (!(view is ViewXY.ViewXY))
						{
							positionX = view.m_iMarginLeft + ciSpace;
							positionY = clientHeight - view.m_iMarginBottom - iH - ciSpace;
							if (view.m_bAutoSizeMargins)
							{
								positionX -= ciSpace;
								positionY += iH + ciSpace * 2;
							}
						}
					}
					break;
				case LegendBoxPosition.GraphBottomCenter:
					{
						if (!(view is ViewXY.ViewXY))
						{
							positionX = view.m_iMarginLeft + (clientWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iW / 2;
							positionY = clientHeight - view.m_iMarginBottom - iH - ciSpace;
							if (view.m_bAutoSizeMargins)
							{
								positionY += iH + ciSpace * 2;
							}
						}
					}
					break;
				case LegendBoxPosition.GraphBottomRight:
					{
						if (!(view is ViewXY.ViewXY))
						{
							positionX = clientWidth - view.m_iMarginRight - iW - ciSpace;
							positionY = clientHeight - view.m_iMarginBottom - iH - ciSpace;
							if (view.m_bAutoSizeMargins)
							{
								positionX += ciSpace;
								positionY += iH + ciSpace * 2;
							}
						}
					}
					break;
				default:
					{
						break;
					}
			}

			// Offsets are added after anchoring. The non-ViewXY path passes the box's stored
			// offset, and CalculateLayout passes 0.
			positionX += offsetX;
			positionY += offsetY;


			return new PointInt(positionX, positionY);
		}

		/// <summary>
		/// Calculates sizes of items and item container for intensities.
		/// </summary>
		internal static void CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(LegendBoxBase legendBox, LegendBoxSurfaces lbSurfaces, bool hasOnlyIntensitySeries,
			int ciSpace, LightningChart.delegateMeasureString measureString,
			ref float iItemWidthMax, object series, ValueRangePalette palette, string unitText,
			ref RectangleRD rectTitle)
		{
			// Computes one intensity or surface item's width from the checkbox, the title (turned
			// when at the side), the scale length, half or full end labels and the units. It
			// raises iItemWidthMax when wider, so repeated calls keep the maximum.
			int width = ciSpace;
			ElvaRo.RenderingDefinitions.SharedFont fontValueText = legendBox.m_fontValueText;
			ElvaRo.RenderingDefinitions.SharedFont fontUnitsText = legendBox.m_fontUnitsText;

			int iOtherSize = 0;
			// Horizontal layouts use the scale's first dimension as the across length. Vertical
			// layouts use the second. With no visible scale it is 0.
			bool isVertical = legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan;
			if (lbSurfaces != null && lbSurfaces.m_bVisible)
			{
				if (isVertical)
				{
					iOtherSize = lbSurfaces.m_iScaleSizeDim1;
				}
				else
				{
					iOtherSize = lbSurfaces.m_iScaleSizeDim2;
				}
			}

			int scaleTextLeftWidth = 0;
			int scaleTextRightWidth = 0;
			int scaleWidth = 0;
			bool visibleLabelsFound = false;
			// Label widths are measured only for a visible scale. Otherwise they stay 0 and
			// visibleLabelsFound stays false.
			if (lbSurfaces.m_bVisible)
				visibleLabelsFound = CalculatePaletteStepLabelWidths(measureString, series, palette, fontValueText, ref scaleTextLeftWidth, ref scaleTextRightWidth, ref scaleWidth);

			string strB1Text = unitText;
			int surfaceTextWidth = 0;
			if (lbSurfaces != null && lbSurfaces.m_bVisible)
			{
				if (!string.IsNullOrEmpty(strB1Text))
				{
					RectangleRD size2 = measureString.Invoke(strB1Text, fontUnitsText);
					surfaceTextWidth = (int)size2.Width;
				}
			}

			// Title on top of a visible scale: the horizontal case adds turned title height,
			// scale, half of each end label and units. The vertical case adds the title height,
			// the scale and the wider of labels and units.
			if (lbSurfaces != null && lbSurfaces.m_bVisible &&
				lbSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
			{
				if (isVertical)
				{
					// Title text
					if (legendBox.m_bShowCheckboxes)
					{
						width += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
					}
					width += (int)rectTitle.Height;
					// Scale width
					width += ciSpace + iOtherSize + ciSpace;
					// Scale label widths, if labels visible
					if (visibleLabelsFound)
					{
						width += scaleTextLeftWidth / 2 + scaleTextRightWidth / 2 + ciSpace;
					}
					// Unit box width. 
					width += surfaceTextWidth;
				}
				else
				{
					if (legendBox.m_bShowCheckboxes)
					{
						width += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
					}
					width += (int)rectTitle.Height + ciSpace;
					width += iOtherSize + ciSpace;

					if (visibleLabelsFound)
					{
						if (surfaceTextWidth < scaleWidth)
							width += scaleWidth;
						else
							width += surfaceTextWidth;
						width += ciSpace;
					}
					if (legendBox.IsCategorized())
					{
						width += ciSpace * 2;
					}

				}
				width += ciSpace;
			}
			else
			{
				// Checkbox, if needed.
				if (isVertical)
				{
					if (legendBox.m_bShowCheckboxes)
					{
						if (scaleTextLeftWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
						{
							width += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
						}
						else
						{
							width += scaleTextLeftWidth / 2 + ciSpace;
						}
					}
					else
					{
						width += scaleTextLeftWidth / 2 + ciSpace;
					}
				}
				else
				{
					if (legendBox.m_bShowCheckboxes)
					{
						width += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
					}
				}
				// A title narrower than the scale lets the scale and its labels or units set the
				// width.
				if (rectTitle.Width < iOtherSize)
				{
					if (visibleLabelsFound)
					{
						width += iOtherSize;

						// Scale label width.
						if (isVertical)
						{
							width += scaleTextRightWidth / 2 + ciSpace;
							width += surfaceTextWidth;
						}
						else
						{
							if (surfaceTextWidth < scaleWidth)
								width += scaleWidth;
							else
								width += surfaceTextWidth;
						}
					}
					else
					{
						if (isVertical)
						{
							width += iOtherSize + ciSpace;
							width += surfaceTextWidth;
						}
						else
						{
							if (surfaceTextWidth < iOtherSize)
								width += iOtherSize;
							else
								width += surfaceTextWidth;
						}

					}
				}
				else
				{
					// A title at least as wide as the scale sets the width, unless scale plus
					// labels or units is wider still. Scale 20, spacing 4 and units 30 give 54,
					// which wins over a 40-pixel title.
					if (0 < iOtherSize)
					{
						if (visibleLabelsFound)
						{
							int iPartSum = iOtherSize + ciSpace;
							if (isVertical)
							{
								iPartSum += scaleTextRightWidth / 2;
								iPartSum += surfaceTextWidth;
							}
							else
							{
								if (surfaceTextWidth < scaleWidth)
									iPartSum += scaleWidth;
								else
									iPartSum += surfaceTextWidth;
							}

							if (iPartSum < rectTitle.Width)
								width += (int)rectTitle.Width;
							else
								width += iPartSum;
						}
						else
						{
							width += (int)rectTitle.Width;
						}
					}
					else
					{
						width += (int)rectTitle.Width;
					}
				}
				// In vertical layouts intensity items reserve icon width only when the box also
				// shows other series.
				if (!isVertical && legendBox.m_bShowIcons)
				{
					if (!hasOnlyIntensitySeries)
					{
						width += legendBox.m_iLegendBoxIconWidth + ciSpace;
					}
				}
				width += ciSpace;
			}
			// Only the maximum is kept. A narrower item leaves iItemWidthMax unchanged.
			if (iItemWidthMax < width)
				iItemWidthMax = width;
		}

		/// <summary>
		/// Calculates maximum widths for palette labels.
		/// </summary>
		internal static bool CalculatePaletteStepLabelWidths(LightningChart.delegateMeasureString measureString, object series, ValueRangePalette palette,
			ElvaRo.RenderingDefinitions.SharedFont fontValueText,
			ref int leftLabelWidth, ref int rightLabelWidth, ref int maxLabelWidth)
		{
			// The left label is the palette minimum, the right label the last legend step, and
			// maxLabelWidth the widest of these and of every shown inner step. With no visible
			// labels or no steps, the refs keep their incoming values.
			bool visibleLabelsFound = VisibleLabelsOnPalette(palette);
			if (visibleLabelsFound && palette != null && 0 < palette.m_listSortedPaletteStepsForLegendBox.Count)
			{
				int iColumnCount = palette.m_listSortedPaletteStepsForLegendBox.Count;
				if (palette.m_bShowMinValueLegendLabel)
				{
					leftLabelWidth = (int)measureString.Invoke(FormatLegendBoxScaleValue(series, palette, -1), fontValueText).Width;
				}
				// Right label width is set only when the last step shows its label. Otherwise the
				// incoming value is kept.
				if (palette.m_listSortedPaletteStepsForLegendBox[iColumnCount - 1].m_bShowLegendLabel)
				{
					rightLabelWidth = (int)measureString.Invoke(FormatLegendBoxScaleValue(series, palette, iColumnCount - 1), fontValueText).Width;
				}
				if (maxLabelWidth < leftLabelWidth)
					maxLabelWidth = leftLabelWidth;
				if (maxLabelWidth < rightLabelWidth)
					maxLabelWidth = rightLabelWidth;
				// Inner steps, all except the last, only widen maxLabelWidth. The last step has
				// already been measured as the right label.
				for (int j = 0; j < iColumnCount - 1; j++)
				{
					if (palette.m_listSortedPaletteStepsForLegendBox[j].m_bShowLegendLabel)
					{
						int w = (int)measureString.Invoke(FormatLegendBoxScaleValue(series, palette, j), fontValueText).Width;
						if (maxLabelWidth < w)
							maxLabelWidth = w;
					}
				}
			}
			return visibleLabelsFound;
		}

		internal static bool VisibleLabelsOnPalette(ValueRangePalette vrp)
		{
			// True when the palette shows its minimum label, or when any legend step shows a
			// label. False for a null palette.
			bool visibleLabelsFound = false;
			if (vrp != null)
			{
				int paletteStepCount = vrp.m_listSortedPaletteStepsForLegendBox.Count;
				visibleLabelsFound = (vrp.m_bShowMinValueLegendLabel && 0 < paletteStepCount);
				for (int i = 0; i < paletteStepCount; ++i)
				{
					if (vrp.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
					{
						visibleLabelsFound = true;
						break;
					}
				}
				// The minimum-label flag alone makes the result true, even when the palette has no
				// legend steps.
				visibleLabelsFound |= vrp.m_bShowMinValueLegendLabel;
			}

			return visibleLabelsFound;
		}

		internal static string FormatLegendBoxScaleValue(object series, ValueRangePalette palette, int step)
		{
			// Step −1 means the palette minimum, and any other step means that legend step's
			// maximum. A non-empty text from the palette's formatting event wins over all built-in
			// formatting.
			string valueText = palette.FormatStepTextByEvent(step < 0 ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[step].m_dMaxValue);
			if (!string.IsNullOrEmpty(valueText))
			{
				return valueText;
			}

			try
			{
				// Convert to a value.
				if (!palette.m_bShowMinValueLegendLabel && step < 0)
				{
					// A hidden minimum label yields null. Callers measure only non-empty texts.
					return null;
				}

				double v = step < 0 ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[step].m_dMaxValue;
				// Surface series format through their Y axis: the axis label formatter first, then
				// its time or number format.
				if (series is SurfaceSeries3DBase)
				{
					AxisBase axisInfo = (series as SurfaceSeries3DBase).m_yAxis;
					valueText = axisInfo.DoFormatLabelValue(v);
					if (valueText == null || valueText.Length == 0)
						valueText = axisInfo.FormatAxisValue(v, axisInfo.m_strLabelsTimeFormat, axisInfo.m_strLabelsNumberFormat, true);
				}
				else
				{
					// Series that are neither intensity series nor intensity layers are formatted
					// as plain numbers with format "0". Round items supply only their own format
					// string.
					AxisValueType valueType = AxisValueType.Number;
					string valueFormat = "0";
					if (series is IntensitySeriesBase)
					{
						IntensitySeriesBase iSeries = series as IntensitySeriesBase;
						valueType = iSeries.m_valueType;
						valueFormat = iSeries.m_strLegendBoxValuesFormat;
					}
					else if (series is PersistentSeriesRenderingIntensityLayer)
					{
						PersistentSeriesRenderingIntensityLayer iLayer = series as PersistentSeriesRenderingIntensityLayer;
						valueType = iLayer.m_valueType;
						valueFormat = iLayer.m_strLegendBoxValuesFormat;
					}
					else if (series is RoundItemBase)
					{
						valueFormat = (series as RoundItemBase).m_strLegendBoxValuesFormat;
					}

					switch (valueType)
					{
						case AxisValueType.Number:
							valueText = v.ToString(valueFormat);
							break;
						case AxisValueType.Time:
						case AxisValueType.DateTime:
							// Time values are treated as seconds. A negative value gets a leading
							// "-" and is formatted by its magnitude.
							if (v < 0)
							{
								valueText = "-";
								v = -v;
							}
							TimeSpan ts = TimeSpan.FromSeconds(v);
							DateTime date = new DateTime(ts.Ticks);
							// Format strings of one character or less fall back to DateTime's
							// default text. Longer ones are used as custom formats.
							if (1 < valueFormat.Length)
							{
								valueText += date.ToString(valueFormat);
							}
							else
							{
								valueText += date.ToString();
							}
							break;
						case AxisValueType.MapCoordsDegrees:
						case AxisValueType.MapCoordsDegNESW:
						case AxisValueType.MapCoordsDegMinSecNESW:
						case AxisValueType.MapCoordsDegPadMinSecNESW:
							// Map-coordinate types go through the axis map formatter with Y
							// dimension semantics.
							valueText = AxisBase.FormatValueToMapCoordinate(v, valueFormat, AxisDimension.Y, 1E-300, valueType);
							break;
					}
				}
			}
			catch (Exception)
			{
				// Any exception during formatting, such as a bad format string, yields this fixed
				// text, so a label can always be measured.
				valueText = "<invalid format>";
			}

			return valueText;
		}

		/// <summary>
		/// Does legend box layouting for non-viewxy's.
		/// </summary>
		internal static void CalculateNonViewXYLegendBoxLocationAndSize(LightningChart chart, LegendBoxBase legendBox, int iColumnCount, int iColumnW, int iRowCount, int iRowH, out int iX, out int iY, out int iW, out int iH, int iBounds)
		{

			// Sizes and places one box of a view other than ViewXY from a row and column grid the
			// caller has already computed, using the same drag, resize, fixed-size and scroll-bar
			// rules as the ViewXY path. Position and size are returned through out parameters and
			// also stored on the box.
			if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
			{
				legendBox.SetPosition(LegendBoxPosition.Manual);
			}
			else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
			{
				legendBox.m_bAutoSize = false;
				legendBox.m_bSkipDependencyPropertyChangedCallback = true;
				legendBox.SetCurrentValue(LegendBoxXY.AutoSizeProperty, false);
				legendBox.m_bSkipDependencyPropertyChangedCallback = false;
				legendBox.CreateScrollBars();
				if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					legendBox.m_layout = LegendBoxLayout.Horizontal;
				}
				else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					legendBox.m_layout = LegendBoxLayout.Vertical;
				}
				legendBox.m_bSkipDependencyPropertyChangedCallback = true;
				legendBox.SetCurrentValue(LegendBoxXY.LayoutProperty, legendBox.m_layout);
				legendBox.m_bSkipDependencyPropertyChangedCallback = false;
			}

			if (legendBox.m_bAutoSize)
			{
				// The auto size is the grid plus padding, less 4 pixels of height. 2 rows of 20
				// with bounds 6 give 40 + 12 − 4 = 48.
				iH = iRowCount * iRowH + 2 * iBounds - 4;
				iW = iColumnCount * iColumnW + 2 * iBounds;

				legendBox.m_bInitialHeightSet = true;
				legendBox.m_bInitialWidthSet = true;
			}
			else
			{
				// Keep the user given or user resized size; the initial size is calculated only once.
				int maxHeight; // Maximum total visible height of the item box
				int maxWidth;  // Maximum total visible width of the item box
				// A fixed-size box takes its content size once. Afterwards the stored size is
				// kept, and scroll bars cover any overflow.
				if (!legendBox.m_bInitialHeightSet)
				{
					iH = iRowCount * iRowH + 2 * iBounds - 4;
					maxHeight = iH;
					legendBox.m_bInitialHeightSet = true;
				}
				else
				{
					maxHeight = legendBox.m_iHeight;
				}
				if (!legendBox.m_bInitialWidthSet)
				{
					iW = iColumnCount * iColumnW + 2 * iBounds;
					maxWidth = iW;
					legendBox.m_bInitialWidthSet = true;
				}
				else
				{
					maxWidth = legendBox.m_iWidth;
				}


				// Change the visibility of the scroll bars
				int currHeight = iRowCount * iRowH + 2 * iBounds;
				// The content size for the scroll check uses the full height without the 4-pixel
				// reduction.
				int currWidth = iColumnCount * iColumnW + 2 * iBounds;
				int height_scrollbar;
				int width_scrollbar;
				switch (legendBox.m_scrollBarVisibility)
				{
					case LegendBoxXY.LegendBoxScrollBarVisibility.Both:
						height_scrollbar = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
						width_scrollbar = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
						break;
					case LegendBoxXY.LegendBoxScrollBarVisibility.Horizontal:
						height_scrollbar = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
						width_scrollbar = 0;
						break;
					case LegendBoxXY.LegendBoxScrollBarVisibility.Vertical:
						height_scrollbar = 0;
						width_scrollbar = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
						break;
					case LegendBoxXY.LegendBoxScrollBarVisibility.None:
					default:
						height_scrollbar = 0;
						width_scrollbar = 0;
						break;
				}
				// Check that the scroll is needed
				if (currHeight - 2 * legendBox.m_iBorderWidth > maxHeight - (2 * legendBox.m_iBorderWidth + height_scrollbar))
				{
					// The same scroll-range rule as the ViewXY path: Maximum is the inner content
					// extent minus one, and LargeChange the visible inner extent minus the other
					// bar's thickness.
					legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(currHeight - 2 * legendBox.m_iBorderWidth - 1);
					legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(maxHeight - (2 * legendBox.m_iBorderWidth + height_scrollbar));
				}
				else
				{
					legendBox.m_verticalScrollBar.m_dValue = 0;
					legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
				}
				if (currWidth - 2 * legendBox.m_iBorderWidth > maxWidth - (2 * legendBox.m_iBorderWidth + width_scrollbar))
				{
					legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(currWidth - 2 * legendBox.m_iBorderWidth - 1);
					legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(maxWidth - (2 * legendBox.m_iBorderWidth + width_scrollbar));
				}
				else
				{
					legendBox.m_horizontalScrollBar.m_dValue = 0;
					legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
				}

				// Assign predefined sizes
				iH = maxHeight;
				iW = maxWidth;
			}

			// Update sizes
			legendBox.m_iHeight = iH;
			legendBox.m_iWidth = iW;
			legendBox.m_bSkipDependencyPropertyChangedCallback = true;
			legendBox.SetCurrentValue(LegendBoxXY.WidthProperty, iW);
			legendBox.SetCurrentValue(LegendBoxXY.HeightProperty, iH);
			legendBox.m_bSkipDependencyPropertyChangedCallback = false;


			// Determine the new position of the legendbox if it has been dragged by the user
			if (chart.m_dChartPreviousHeight != chart.ActualHeight ||
				chart.m_dChartPreviousWidth != chart.ActualWidth)
			{
				// Default is absolute positioning.

				if (legendBox.m_bDraggedByUser)
				{
					iX = legendBox.m_iLeft;
					iY = legendBox.m_iTop;
				}
				else
				{
					// On a chart resize a box that was not dragged is re-anchored. With automatic
					// margins it first asks the owner view to reserve its size plus 8 pixels each
					// way, so CalculateLegendBoxPosition sees the updated margins.
					ViewBase viewBase = legendBox.m_owner as ViewBase;
					if (viewBase.m_bAutoSizeMargins)
					{
						// Reserve margin space for the legend box.
						int marginW = iW + 8;
						int marginH = iH + 8;
						viewBase.AdjustMarginsByLegendBoxPosition(marginW, marginH, legendBox);
					}

					// The box's stored offset is added to the anchor. Unlike the ViewXY path, a
					// manual offset moves an anchored box here.
					PointInt pt = CalculateLegendBoxPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow,
						iW, iH,
						 chart.m_iClientSizeW, chart.m_iClientSizeH);
					iX = pt.X;
					iY = pt.Y;
				}
				// The previous size is stored on the chart, so the next call with an unchanged
				// size uses the branch below.
				chart.m_dChartPreviousHeight = chart.ActualHeight;
				chart.m_dChartPreviousWidth = chart.ActualWidth;


			}
			else
			{
				// Canvas size remains unchanged.
				// Check if legendbox was dragged:
				if (legendBox.m_bDraggedByUser)
				{
					if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
					{
						// During a drag the position is the drag start plus the mouse offset, as
						// in the ViewXY path.
						PointInt pt = new PointInt(legendBox.m_iDragStartItemPositionX + legendBox.m_iMouseMoveOffsetFromDownX,
							legendBox.m_iDragStartItemPositionY + legendBox.m_iMouseMoveOffsetFromDownY);

						// Dragging by user with allowed no mouse movement must be normal movement.
						if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
						{
							// Each drag pass raises the chart's active effect counter.
							chart.m_iActiveEffectCount++;
						}
						iX = pt.X;
						iY = pt.Y;
					}
					else
					{
						iX = legendBox.m_iLeft;
						iY = legendBox.m_iTop;
					}
					//set new position attributes to the scene
					legendBox.m_offset.X = iX;
					// A dragged box keeps its final position as its offset, in both the field and
					// the dependency properties, under the skip flag.
					legendBox.m_offset.Y = iY;
					legendBox.m_bSkipDependencyPropertyChangedCallback = true;
					legendBox.Offset.SetCurrentValue(PointIntXY.XProperty, iX);
					legendBox.Offset.SetCurrentValue(PointIntXY.YProperty, iY);
					legendBox.m_bSkipDependencyPropertyChangedCallback = false;
				}
				else
				{
					ViewBase viewBase = legendBox.m_owner as ViewBase;
					if (viewBase.m_bAutoSizeMargins)
					{
						// Reserve margin space for the legend box.
						int marginW = iW + 8;
						int marginH = iH + 8;
						viewBase.AdjustMarginsByLegendBoxPosition(marginW, marginH, legendBox);
					}

					PointInt pt = CalculateLegendBoxPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow,
						iW, iH,
						 chart.m_iClientSizeW, chart.m_iClientSizeH);
					iX = pt.X;
					iY = pt.Y;
				}
			}

			// The final position is stored for the next call, which reuses it for dragged boxes.
			legendBox.m_iLeft = iX;
			legendBox.m_iTop = iY;

			// When the size changed, this box's cached series icon data is freed and the new size
			// is recorded.
			if (iW != legendBox.m_iPreviousLegendBoxWidth || iH != legendBox.m_iPreviousLegendBoxHeight)
			{
				legendBox.FreeSeriesIconData();
				legendBox.m_iPreviousLegendBoxWidth = iW;
				legendBox.m_iPreviousLegendBoxHeight = iH;
			}
		}
		#endregion Legend box layout calculation
	}
}
